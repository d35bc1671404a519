/*
 * Shows an SSH window for a device modally over the main window. The main window reference arrives
 * through user_main_window_owner. Before showing, the window sends itself on
 * user_ssh_window_owner. UpdateBtn and update_flag follow the update start and end messages, and
 * closing only hides the window.
 */
using IOTClient.DataModels;
using IOTClient.ViewMessengers;
using IOTClient.Controls.Metro;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Renci.SshNet;
using ViewModelUIDispatcherHelper = IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper;

namespace IOTClient.View
{
    public partial class SSHWindow : Controls.Metro.MetroWindow
    {
        System.Windows.Window showMainWindow;
        /// <summary>
        /// True between the update start and end messages; while it is set, clicking UpdateBtn
        /// sends nothing.
        /// </summary>
        bool update_flag = false;

        public SSHWindow()
        {
            InitializeComponent();

            Sub_View_Messenger();
            ViewModelUIDispatcherHelper.Initialize();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        void Sub_View_Messenger()
        {
            Messenger.Default.Register<DevDataModel>(this, ViewMessenger.user_ssh_single_dev, x =>
            {
                //确保ssh窗口在openvpn Log窗口mainwindow前面
                Messenger.Default.Send<MetroWindow>(this, ViewMessenger.user_ssh_window_owner);
                // showMainWindow is still null if the main window reference has not arrived yet,
                // and then the dialog has no owner.
                Owner = showMainWindow;
                this.ShowDialog();
            }, false);

            Messenger.Default.Register<System.Windows.Window>(this, ViewMessenger.user_main_window_owner, x =>
            {
                showMainWindow = x;
            }, false);

            Messenger.Default.Register<string>(this, ViewMessenger.user_ssh_update_over, x =>
            {
                this.Hide();
            }, false);
            
            Messenger.Default.Register<string>(this, ViewMessenger.user_ssh_update_start, x =>
            {
                this.UpdateBtn.IsChecked = true;
                this.update_flag = true;
            }, false);
            Messenger.Default.Register<string>(this, ViewMessenger.user_ssh_update_end, x =>
            {
                this.update_flag = false;
                // Only the button reset is dispatched to the UI thread; update_flag is cleared at
                // once.
                ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                (System.Windows.Forms.MethodInvoker)(() =>
                {
                    this.UpdateBtn.IsChecked = false;
                }));
            }, false);
        }
        /// <summary>
        /// A click outside an update asks for confirmation and unchecks the button at once; the
        /// button becomes checked only when user_ssh_update_start arrives.
        /// </summary>
        private void UpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!this.update_flag)
            {
                Messenger.Default.Send<string>("", ViewMessenger.user_ssh_update_confirm);
                this.UpdateBtn.IsChecked = false;
            }
        }
    }
}
