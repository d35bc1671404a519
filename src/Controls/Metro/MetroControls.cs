using System.Windows;
using System.Windows.Controls;

namespace IOTClient.Controls.Metro
{
    public class AduComboBox : ComboBox
    {
    }

    public class IconTextBox : TextBox
    {
    }

    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// Masked input. The view hands the control itself to its view model, which reads and sets
    /// Password.
    /// </summary>
    public class AduPasswordBox : ContentControl
    {
        private readonly PasswordBox box = new PasswordBox();

        public AduPasswordBox()
        {
            Content = box;
        }

        public string Password
        {
            get { return box.Password; }
            set { box.Password = value; }
        }
    }
}
