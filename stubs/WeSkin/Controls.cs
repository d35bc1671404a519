// Stand-in for the WeSkin WPF library (not served by NuGet here): the two controls IOTClient's
// group dialogs use, with the stock button and text box behaviour.
using System.Windows.Controls;

namespace WeSkin.Controls.Metro
{
    public class AduButtonIcon : Button
    {
    }

    public class MetroTextBox : TextBox
    {
    }
}
