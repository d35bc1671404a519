/*
 * Dialog for sharing devices with another user. On confirm it sends the entered user name as a
 * string under the share token, and any exception text goes to the error dialog. Reset empties the
 * name box. It records the window sent under the owner token, and closing only hides it so it can
 * be reused.
 */
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Commen;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.ViewMessengers;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Windows;

namespace IOTClient.View {
    /// <summary>
    /// ShareDevWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ShareDevWindow : Window {
        List<GroupItem> listItem;

        Window showMainWindow;

        public ShareDevWindow() {
            InitializeComponent();

            Sub_View_Messenger();

            btn_Close.Click += Btn_Close_Click;
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            e.Cancel = true;
            Hide();
        }

        void Sub_View_Messenger() {
            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, x => {
                showMainWindow = x;
            });
        }

        #region Event

        void Comfirm_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // The text is sent as it stands, with no trimming or check, and the window stays
                // open afterwards.
                Messenger.Default.Send(Username.Text, ViewMessenger.user_share_user_ret);
            } catch (Exception err) {
                Messenger.Default.Send(err.Message, ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Only clears the box; nothing is sent.
        /// </summary>
        void Reset_Clicl(object sender, System.Windows.RoutedEventArgs e) {
            Username.Text = "";
        }

        #endregion
    }
}
