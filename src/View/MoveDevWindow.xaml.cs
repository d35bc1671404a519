/*
 * Dialog for moving a device into a group. It receives the group list by message, fills the group
 * combo with the names, and on confirm sends back the group whose name equals the combo text. The
 * main window arrives under its own token, and closing only hides the window so it can be shown
 * again.
 */
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Commen;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.ViewMessengers;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace IOTClient.View {
    /// <summary>
    /// MoveDevWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MoveDevWindow : Window {
        List<GroupItem> listItem;

        Window showMainWindow;

        public MoveDevWindow() {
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
            // Each new list replaces the stored one, and the names are rebuilt in list order; for
            // example, groups A and B give the items "A" and "B".
            Messenger.Default.Register<List<GroupItem>>(this, ViewMessenger.user_update_group_ret, x => {
                this.listItem = x;
                ObservableCollection<string> groupNames = new ObservableCollection<string>();
                foreach (var item in x) {
                    groupNames.Add(item.name);
                }
                groupName.ItemsSource = groupNames;
            });

            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, x => {
                showMainWindow = x;
            });
        }

        #region Event

        /// <summary>
        /// Every group whose name equals the text is sent, so duplicate names send more than one
        /// message. If none matches, nothing is sent and the window stays open. If no list has been
        /// received yet, the loop throws and the message is shown in the error dialog.
        /// </summary>
        void Comfirm_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                foreach (var item in listItem) {
                    if (item.name == groupName.Text) {
                        Messenger.Default.Send(item, ViewMessenger.user_move_group_ret);
                        Hide();
                    }
                }

            } catch (Exception err) {
                Messenger.Default.Send(err.Message, ViewMessenger.show_err_dialog);
            }
        }

        #endregion
    }
}
