using System.Windows;
using System.Windows.Controls;

namespace IOTClient.Controls.Metro
{
    /// <summary>
    /// Mask that covers its parent while IsBusy is true and shows BusyContent. Its look comes from
    /// defaultBusyIndicatorStyle in App.xaml, which hides it while IsBusy is false.
    /// </summary>
    public class BusyIndicator : Control
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata(null));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }
    }
}
