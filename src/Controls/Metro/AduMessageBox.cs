using System.Windows;

namespace IOTClient.Controls.Metro
{
    /// <summary>
    /// Modal message box. The owner may be null, or a window of the UI thread that was never
    /// shown; the box then has no owner.
    /// </summary>
    public class AduMessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon, Window owner = null)
        {
            if (owner == null || !owner.CheckAccess())
                return MessageBox.Show(text, caption, button, icon);
            return MessageBox.Show(owner, text, caption, button, icon);
        }
    }
}
