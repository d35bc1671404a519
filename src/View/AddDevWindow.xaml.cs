/*
 * Dialog for adding a device, opened by message rather than by a direct call. The main window
 * sends itself under one token to become the owner, and a string under another token shows this
 * window modally over it. Closing is turned into hiding, so the same instance and its
 * registrations stay alive for the next open.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Commen;
using IOTClient.Controls.Metro;
using IOTClient.ViewMessengers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace IOTClient.View {
    /// <summary>
    /// AddDevWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AddDevWindow : Window {
        Window showMainWindow;

        public AddDevWindow() {
            InitializeComponent();

            Sub_View_Messenger();

            btn_Close.Click += Btn_Close_Click;
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // A real close would end the window, and a later ShowDialog on it would throw, so the
            // close is cancelled.
            e.Cancel = true;
            Hide();
        }

        void Sub_View_Messenger() {
            Messenger.Default.Register<string>(this, ViewMessenger.user_open_addwindow, x => {
                Owner = showMainWindow;
                ShowDialog();
            });

            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, x => {
                showMainWindow = x;
            });
        }
    }
}
