using IOTClient.DispatcherHelper;
using IOTClient.ViewMessengers;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;


namespace IOTClient.View
{
    /// <summary>
    /// EditDevWindow.xaml
    /// </summary>
    public partial class EditDevWindow : Window
    {
        System.Windows.Window showMainWindow;

        /// <summary>
        /// Initializes the <c>EditDevWindow</c>, registers the messenger subscriptions for dialog-open signals
        /// (<c>user_open_editwindow</c> with the selected device, and <c>user_main_window_owner</c> for the main window reference),
        /// and wires the close button.
        /// </summary>
        public EditDevWindow()
        {
            InitializeComponent();
            Sub_View_Messenger();
            btn_Close.Click += Btn_Close_Click;
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The close is cancelled and the window only hidden, so this instance keeps its
            // Messenger registrations and can be shown again. The close button goes through here
            // too.
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Sets up Mvvm messenger subscriptions: one to receive the selected device upon opening this edit dialog
        /// (<c>ViewMessenger.user_open_editwindow</c>), setting the main window as owner and showing this window;
        /// and one to receive the main window reference (<c>ViewMessenger.user_main_window_owner</c>).
        /// </summary>
        void Sub_View_Messenger()
        {
            Messenger.Default.Register<IOTClient.DataModels.DevDataModel>(this, ViewMessenger.user_open_editwindow, x =>
            {
                // The owner is whatever window arrived last on user_main_window_owner. It stays
                // null until that message has been received.
                this.Owner = showMainWindow;
                // ShowDialog blocks this handler, and so the sender, until the window is hidden.
                this.ShowDialog();
            });

            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, x =>
            {
                showMainWindow = x;
            }, false);
        }
    }
}
