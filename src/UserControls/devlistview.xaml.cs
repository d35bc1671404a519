/*
 * Most button handlers take the row selected in MyDataGrid, cast it to DevDataModel and broadcast
 * it on MVVM Light's default Messenger. A ViewMessenger token names the action, and the work is
 * left to whoever registered for that token. Key handlers, filter checkboxes and a checkbox click
 * send only a string or an empty payload, so the token alone carries their meaning.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.ViewMessengers;

namespace IOTClient.UserControls
{
    /// <summary>
    /// DevList.xaml 的交互逻辑
    /// </summary>
    public partial class DevListView : UserControl
    {
        /// <summary>
        /// Deletion is only requested here, by sending the row under user_del_single_dev.
        /// SelectedCells.Count above zero guards against having no selection. The cast throws if
        /// the row is not a DevDataModel, and with no try/catch here that exception leaves the
        /// handler.
        /// </summary>
        void user_del_btn_Click(object sender, RoutedEventArgs e)
        {
            if (MyDataGrid.SelectedCells.Count > 0)
            {
                DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                Messenger.Default.Send(model, ViewMessenger.user_del_single_dev);
            }
        }

        /// <summary>
        /// Same pattern as deletion, but with the user_open_editwindow token; it also has no
        /// try/catch.
        /// </summary>
        void user_edti_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (MyDataGrid.SelectedCells.Count > 0)
            {
                DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                Messenger.Default.Send(model, ViewMessenger.user_open_editwindow);
            }
        }




        private void AduDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(MyDataGrid.SelectedCells.Count>0)
            {
               
            }
        }
        /// <summary>
        /// Sends the selected row under user_remote_single_dev; like the two handlers above, it
        /// catches nothing.
        /// </summary>
        private void User_Remote_Click(object sender, RoutedEventArgs e)
        {
            if (MyDataGrid.SelectedCells.Count > 0)
            {
                DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                Messenger.Default.Send(model, ViewMessenger.user_remote_single_dev);
                
            }
        }
        private void AduPathIconButton_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// From here on, handlers wrap the send in try/catch and show any exception's message in an
        /// AduMessageBox. A failed cast or a receiver's exception during Send is therefore reported
        /// instead of propagating; the second argument is only the box caption.
        /// </summary>
        private void NodeRED_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MyDataGrid.SelectedCells.Count > 0)
                {
                    DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                    Messenger.Default.Send(model, ViewMessenger.user_nodered_single_dev);
                }
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "NodeRED_Btn_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Same as the NodeRED handler, but with the user_web_single_dev token.
        /// </summary>
        private void web_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MyDataGrid.SelectedCells.Count > 0)
                {
                    DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                    Messenger.Default.Send(model, ViewMessenger.user_web_single_dev);
                }
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "NodeRED_Btn_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }


        /// <summary>
        /// Sends the selected row under user_vpn_single_dev, with the same error display.
        /// </summary>
        private void OpenVPN_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MyDataGrid.SelectedCells.Count > 0)
                {
                    DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                    Messenger.Default.Send(model, ViewMessenger.user_vpn_single_dev);
                }
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "NodeRED_Btn_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Sends the selected row under user_ssh_single_dev.
        /// </summary>
        private void SSH_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MyDataGrid.SelectedCells.Count > 0)
                {
                    DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                    Messenger.Default.Send(model, ViewMessenger.user_ssh_single_dev);
                }
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "SSH_Btn_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The empty-string payload carries nothing, so only the user_check_single_dev token tells
        /// receivers what happened.
        /// </summary>
        private void AduCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {              
                Messenger.Default.Send("", ViewMessenger.user_check_single_dev);
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "AduCheckBox_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Reacts only to Enter, and any exception from the send is swallowed without notice.
        /// </summary>
        private void goto_inidex_click(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
               
                try
                {
                    Messenger.Default.Send("", ViewMessenger.user_goto_index_list);


                }
                catch
                {

                }
            }
            
        }

        /// <summary>
        /// The share and unshare handlers differ only in token: user_share_user_single_show versus
        /// user_un_share_user_single_req.
        /// </summary>
        private void user_share_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MyDataGrid.SelectedCells.Count > 0)
                {
                    DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                    Messenger.Default.Send(model, ViewMessenger.user_share_user_single_show);
                }
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "user_share_Btn_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        private void user_reshare_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MyDataGrid.SelectedCells.Count > 0)
                {
                    DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                    Messenger.Default.Send(model, ViewMessenger.user_un_share_user_single_req);
                }
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "user_share_Btn_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// InitializeComponent creates MyDataGrid and the checkboxes; every handler above relies on
        /// these fields, which are null before it runs.
        /// </summary>
        public DevListView()
        {
            this.InitializeComponent();
        }



        /// <summary>
        /// Keeps the online and offline filters from both being on, though both may be off. The
        /// refresh message is sent after the other box is updated, so the receiver sees the final
        /// pair of states.
        /// </summary>
        private void onlineCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (onlineCheck.IsChecked == true)
            {
                offlineCheck.IsChecked = false;
            }

            Messenger.Default.Send("", ViewMessenger.user_refresh_group);

        }

        /// <summary>
        /// Mirror of onlineCheck_Checked with the roles swapped.
        /// </summary>
        private void offlineCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (offlineCheck.IsChecked == true)
            {
                onlineCheck.IsChecked = false;

            }

            Messenger.Default.Send("", ViewMessenger.user_refresh_group);

        }

        /// <summary>
        /// Both search boxes send the same user_goto_first_list token on Enter. The payload "SN" or
        /// "Name" is all that tells the receiver which box started the search. Exceptions are
        /// swallowed.
        /// </summary>
        private void SearchKeyDev_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key==Key.Return)
            {
                try
                {
              
                    Messenger.Default.Send("SN", ViewMessenger.user_goto_first_list);


                }
                catch
                {

                }
            }

        }

        private void SearchKeyName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    Messenger.Default.Send("Name", ViewMessenger.user_goto_first_list);

                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Sends the selected row under user_zutai_single_dev, with the same error display as the
        /// other wrapped handlers.
        /// </summary>
        private void ZuiTai_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MyDataGrid.SelectedCells.Count > 0)
                {
                    DevDataModel model = (DevDataModel)MyDataGrid.SelectedItem;
                    Messenger.Default.Send(model, ViewMessenger.user_zutai_single_dev);

                }
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message, "NodeRED_Btn_Click", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }
}
