/*
 * Drives a WPF device-list screen: it pages and filters devices through HTTP calls to the
 * configured server, manages groups and sharing, and sends control and heartbeat messages to
 * devices over MQTT. Views reach it through MvvmLight Messenger tokens. Some handlers call the
 * HTTP methods at once; others only set flags that a background thread polls in a tight loop to
 * run deletes, logout and remote-open. Search results return through the user_req_dev_list_ret
 * message, whose handler decorates each row and replaces DevList on the UI dispatcher. After login
 * a second thread runs the MQTT loop, which shares the mqttSend, mqttRecv and mqttSubList lists
 * under locks.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Controls;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.DispatcherHelper;
using MQTTnet;
using System.Buffers;
using MQTTnet.Formatter;
using MQTTnet.Packets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace IOTClient.ViewModel
{
    /// <summary>
    /// Two pagers live side by side. The server pager (Refresh_Group_Dev_List and its variants,
    /// driven by now_index, go_to_where and Seek_num) fetches one page per request. The local pager
    /// (Refresh_Node_List, driven by Current_page and ListPageNumIndex) slices the in-memory
    /// OriginNodeList. Both write DevList, so whichever runs last decides what the grid shows.
    /// </summary>
    public class DevListViewModel : ViewModelBase
    {        
        /// <summary>
        /// Assigned only by the constructor that takes a token. That constructor skips every setup
        /// step of the parameterless one, so an instance built with it has no polling thread, timer
        /// or message handlers.
        /// </summary>
        private readonly string _token;
        /// <summary>
        /// Owner window for every dialog and message box raised here. It is filled in by the
        /// user_main_window_owner message, so dialogs opened before that message arrives have no
        /// owner.
        /// </summary>
        private Window faterWindow;              
        /// <summary>
        /// Holds the background loop started by RealTime_CheckUserCMD_Thread_Init, which turns
        /// request flags into work.
        /// </summary>
        private Thread thread_RealTime_CheckUserCMD;
        /// <summary>
        /// Created by Mqtt_Start on the MQTT thread after login. Until then it is null, which is
        /// why TimerUp checks it before reading IsConnected.
        /// </summary>
        private IMqttClient mqttClient;
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        //设置加组显示
        private View.GroupAddView groupAddView = new View.GroupAddView();
        private View.GroupRenameView groupRenameView = new View.GroupRenameView();
        private View.MoveDevWindow moveDevWindow = new View.MoveDevWindow();
        private View.ShareDevWindow shareDevWindow = new View.ShareDevWindow();
        private View.ShareSingleDevWindow shareSingleDevWindow = new View.ShareSingleDevWindow();
        /// <summary>
        /// Set by the user_remote_single_dev handler to the device the user asked about, but only
        /// when that device is reported online; user_enable_dev_remote is raised at the same time.
        /// </summary>
        private DevDataModel remoteDevModele = new DevDataModel();
        /// <summary>
        /// Counts 50 ms waits for a device reply in Open_Node_Red and Open_Node_VPN. With the limit
        /// of 200 below, a request waits at most about 200 × 50 ms = 10 s before its result is
        /// read.
        /// </summary>
        private int enable_remote_result_count = 0;
        private static int enable_remote_result__max_count=200;
        /// <summary>
        /// Serial numbers of devices whose remote page or VPN was opened. TimerUp queues one
        /// heartbeat per entry every 30 s. Callers check Contains before Add, so a serial is listed
        /// once, and the list is locked while it is changed or walked.
        /// </summary>
        private List<string> mqtt_hbt_list = new List<string>();

        /// <summary>
        /// Order matters: the dispatcher helper is initialized before the polling thread, timer and
        /// message handlers start, since all of them post UI work through its UIDispatcher.
        /// </summary>
        public DevListViewModel()
        {
            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.Initialize();
            // Starts the background loop that polls the request flags set by the message handlers
            // below.
            RealTime_CheckUserCMD_Thread_Init();
            
            // Starts the 30 s heartbeat timer. It queues nothing until the MQTT client exists and
            // is connected.
            Remote_Mqtt_Hbt_Timer_Init();
           
            // Registers every Messenger handler; from here on other views can drive this view
            // model.
            Sub_View_Messenger();

            demo_show_list();
        }

        public DevListViewModel(string token)
        {
            _token = token;
           
        }

        /// <summary>
        /// Each handler is registered with this instance as recipient and keepTargetAlive false.
        /// MvvmLight delivers a message on the sender's thread. Handlers that touch UI objects
        /// therefore marshal through UIDispatcher, while flag-setting handlers leave the work to
        /// the polling thread.
        /// </summary>
        private void Sub_View_Messenger()
        {
            // Raised from the MQTT side when the connection drops or a ping fails.
            // show_user_mqtt_dic stays true while this prompt is open, and
            // MqttClient_DisconnectedAsync checks it so a second disconnect does not stack another
            // prompt. Yes asks the MQTT loop to reconnect; No shows a warning and then sends
            // program_exit.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_mqtt_dic, (x) =>
            {

                // The message can arrive on the MQTT thread or in an MQTT client callback, so the
                // dialog is posted to the UI dispatcher.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    show_user_mqtt_dic = true;

                    string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                    string MessageStr1 = myresourcedictionary["Lang_MQTT_Client_isConncted"] as string;
                    MessageBoxResult messageBoxResult = AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, faterWindow);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {

                        // A reconnect is requested only while a user is logged in. After logout
                        // Username is empty and the MQTT loop is already ending.
                        if (Username != "")
                        {
                            
                             reConnect = true;
                        }
                    }
                    else
                    {
                        MessageStr = myresourcedictionary["Lang_Tips"] as string;
                        MessageStr1 = myresourcedictionary["Lang_Program_exit"] as string;
                        messageBoxResult = AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                        if (messageBoxResult == MessageBoxResult.OK)
                        {
                            Messenger.Default.Send<string>("", ViewMessengers.ViewMessenger.program_exit);
                        }
                    }
                    // Cleared after either answer, so the next disconnect can prompt again.
                    show_user_mqtt_dic = false;
                }));
            }, false);

            // The payload is the language index: 0 selects zh-cn and 1 en-us in Language_Change.
            // That method also reloads the local string dictionary used for every message box.
            Messenger.Default.Register<int>(this, ViewMessengers.ViewMessenger.user_change_lang, (x) =>
            {
                language_use = x;
                Language_Change();
            }, false);

            // Login stores the user name, which also becomes the MQTT client id and the user field
            // of most server requests. Mqtt_Start blocks in its own loop, so it gets a dedicated
            // thread. The group list is then loaded on the UI dispatcher, and that load ends with
            // the first page of devices.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.login_successful, (x) =>
            {
                Username = x;
                Thread MqttThread = new Thread(new ThreadStart(Mqtt_Start));
                MqttThread.Start();

                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    Thread.Sleep(100);
                    Refresh_Group();
                }));
            }, false);

            // After a device is added, the groups are reloaded with the new device's group
            // selected, so its page is the one shown.
            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.add_dev_result, (x) =>
            {
                Refresh_Group(x.groupId);
            }, false);

            // Sent by the CurrentShowControl setter when the user picks a group. seek_groupId
            // already holds the new group's id, so this reloads the groups, keeps that group
            // selected and shows its first page.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_refresh_group, (x) =>
            {
                Refresh_Group(seek_groupId);
            }, false);

            // Only stores the device and raises the flag. The polling thread then runs
            // User_Del_Single_Dev, which asks for confirmation and sends the delete.
            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_del_single_dev, (x) =>
            {
                devDataModel_Current = x;
                user_del_single_dev = true;
            }, false);

            // Renames the matching device in the local cache by serial and asks the polling thread
            // to rebuild the local page. The first device with that serial is the one changed; no
            // match leaves everything as it is.
            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_edit_dev_result, (x) =>
            {
                
                DevDataModel NodeTemp = OriginNodeList.Find((Node) => { return Node.sn.Equals(x.sn); });
                if (NodeTemp != null)
                {
                    NodeTemp.name = x.name;
                    DevList_Updae = true;
                }
            }, false);

            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_check_single_dev, (x) =>
            {
                // The payload is ignored. The count is taken over the rows of the visible page.
                _IsSelectNum = 0;
                foreach(DevDataModel model in DevList)
                {
                    if(model.isChecked)
                    {
                        _IsSelectNum++;
                    }
                }
                // With 3 of the 10 visible rows checked, the label becomes "3".
                IsSelectNumStr = _IsSelectNum.ToString();
            }, false);

            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_remote_single_dev, (x) =>
            {
                // online 0 means offline, so the user only gets a notice. Any other value counts
                // as online and raises user_enable_dev_remote for the device.
                if(x.online == 0)
                {
                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                    {
                        string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                        string MessageStr1 = myresourcedictionary["Lang_The_device_is_offline_and_the_remote_function_canno_be_enabled"] as string;
                        AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                    }));
                }
                else
                {
                    remoteDevModele = x;
                    user_enable_dev_remote = true;
                }
            }, false);

            // The zutai, web and nodered handlers share one request slot. Each stores its port and
            // device and raises open_remote, and Open_Node_Red on the polling thread probes that
            // port. Only the last request stored before the thread's next pass is acted on.
            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_zutai_single_dev, (x) =>
            {
                open_remote = true;
                open_remote_port = x.fuxaPort;
                open_remote_model = x;
            }, false);

            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_web_single_dev, (x) =>
            {
                open_remote = true;
                open_remote_port = x.webPort;
                open_remote_model = x;
            }, false);

            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_nodered_single_dev, (x) =>
            {
                open_remote = true;
                open_remote_port = x.noderedPort;
                open_remote_model = x;
            }, false);

            // Stores the VPN port and device and raises open_remote_vpn. Open_Node_VPN answers
            // through user_open_remote_ret with true or false.
            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_open_remote_req, (x) =>
            {
                open_remote_vpn = true;
                open_remote_vpn_port = x.vpnPort;
                open_remote_vpn_model = x;
            }, false);

            Messenger.Default.Register<Window>(this, ViewMessengers.ViewMessenger.user_main_window_owner, (x) =>
            {
                faterWindow = x;
            }, false);

            // The payload is the text shown on the list's busy mask.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.dev_list_mask_start, (x) =>
            {
                Busy_ShowText = x;
                Busy_Show = true;
            }, false);

            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.dev_list_mask_end, (x) =>
            {
                Busy_Show = false;
            }, false);

            // Group add, rename, delete and move requests each go straight to their async HTTP
            // method, which runs on the sender's thread until its first await.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_add_group_req, (x) =>
            {
                Add_Group(x);
            }, false);

            Messenger.Default.Register<View.GroupRenameView>(this, ViewMessengers.ViewMessenger.user_rename_group_req, (x) =>
            {
                Rename_Group(x.groupName.Text, x.groupId);
            }, false);

            // The payload is ignored. Del_Group deletes the group whose id is in seek_groupId.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_del_group_req, (x) =>
            {
                Del_Group();
            }, false);

            // The payload is the target group chosen in the move dialog. Every checked row of the
            // visible page is moved to it.
            Messenger.Default.Register<GroupItem>(this, ViewMessengers.ViewMessenger.user_move_group_ret, (x) =>
            {
                Mov_Dev_Group(x);
            }, false);

            // Final step of every server device search. The list is decorated and swapped in on
            // the UI dispatcher, since the search can complete on any thread; a null list clears
            // the grid.
            Messenger.Default.Register<List<DevDataModel>>(this, ViewMessengers.ViewMessenger.user_req_dev_list_ret, (x) =>
            {

                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    if (x != null)
                    {
                        foreach (var model in x)
                        {
                            // online 0 shows the off icon and disables the web, nodered, fuxa and
                            // VPN buttons. Any other value shows the on icon and enables them.
                            if (model.online == 0)
                            {
                                model.onlineImg = "/IOTClient;component/Resources/DI_OFF.png";
                                model.webBtn_enable = false;
                                model.nodeRedBtn_enable = false;
                                model.fuxaBtn_enable = false;
                                model.vpnBtn_enable = false;
                            }
                            else
                            {
                                model.onlineImg = "/IOTClient;component/Resources/DI_ON.png";
                                model.webBtn_enable = true;
                                model.nodeRedBtn_enable = true;
                                model.fuxaBtn_enable = true;
                                model.vpnBtn_enable = true;
                            }
                            // Share buttons are sized by width. The owner sees the share button
                            // (40) when the device has no sub_user, and the revoke button (40)
                            // when it has one, with the revoke text built from that sub_user. A
                            // device owned by someone else shows neither.
                            if (model.user == Username)
                            {
                                if (model.sub_user == null || model.sub_user.Length == 0)
                                {
                                    model.shareWidth = 40;
                                    model.reshareWidth = 0;
                                }
                                else
                                {
                                    model.shareWidth = 0;
                                    model.reshareWidth = 40;
                                    model.unsub_user = "撤销分享:" + model.sub_user;
                                }
                            }
                            else
                            {
                                model.shareWidth = 0;
                                model.reshareWidth = 0;
                            }
                        }
                        // Unchecks the rows of the old page and resets the selection count to 0
                        // before the new rows replace them, since the IsAllChecked setter walks
                        // the current DevList.
                        IsAllChecked = false;
                        DevList = ListHelper.ListConvertToObservableCollection(x);
                    }
                    else
                    {
                        DevList = new ObservableCollection<DevDataModel>();
                    }

                }));
            }, false);

            // Jumps to the page number held in now_index through go_to_where 3.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_goto_index_list, (x) =>
            {
                go_to_where = 3;
                Refresh_Group_Dev_List();
            }, false);

            // go_to_where 0 starts from the first page. The payload "SN" searches group by group
            // on the serial in SearchKeyDev; any other payload searches on the name in
            // SearchKeyName.
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_goto_first_list, (x) =>
            {
                go_to_where = 0;
                if (x == "SN")
                {
                    Refresh_Group_Dev_List_No_Group_SN();
                }
                else
                {
                    Refresh_Group_Dev_List_No_Group_Name();
                }
            }, false);

            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_share_user_single_ret, (x) =>
            {
                Share_Dev_To_Single_User(x);
            }, false);
            Messenger.Default.Register<string>(this, ViewMessengers.ViewMessenger.user_share_user_ret, (x) =>
            {
                Share_Dev_To_User(x);
            }, false);
            // The model is stored before ShowDialog blocks. The share result handler reads
            // share_single_dev when the user confirms.
            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_share_user_single_show, (x) =>
            {
                share_single_dev = x;
                shareSingleDevWindow.devId.Text = x.sn;
                shareSingleDevWindow.Owner = faterWindow;
                shareSingleDevWindow.ShowDialog();
                
            }, false);
            // Revokes sharing of one device directly, without a confirmation step.
            Messenger.Default.Register<DevDataModel>(this, ViewMessengers.ViewMessenger.user_un_share_user_single_req, (x) =>
            {
                Un_Share_Dev_To_Single_User(x);
            }, false);
        }

        /// <summary>
        /// The property builds a new RelayCommand each time it is read. Every command passes its
        /// string parameter to UserClickFunc.
        /// </summary>
        public ICommand UserClick => new RelayCommand<string>(UserClickFunc);

        /// <summary>
        /// Dispatches on the command parameter, and a value not listed does nothing. Delete and
        /// logout only raise flags for the polling thread, dialogs open modally here, and paging
        /// sets go_to_where before a server refresh.
        /// </summary>
        private void UserClickFunc(string way)
        {
            switch (way)
            {
                case "delMult":
                    user_del_multiple_dev = true;
                    break;
                case "UserLogout":
                    user_try_logout = true;
                    break;
                case "Add_Group":                    
                    groupAddView.Owner = faterWindow;                          
                    groupAddView.ShowDialog();
                    break;
                // The rename dialog is filled with the selected group's id and name before it
                // opens. The rename request later reads both back from the dialog.
                case "RenameGroup":
                    groupRenameView.Owner = faterWindow;
                    groupRenameView.groupId = seek_groupId;
                    groupRenameView.groupName.Text = now_groupname;
                    groupRenameView.ShowDialog();
                    break;
                // Del_Group_Tip asks for confirmation, and a Yes comes back through
                // user_del_group_req.
                case "deleteGroup":
                    Del_Group_Tip();
                    break;
                // Reloads the group list with the current group kept selected; that reload ends on
                // the first page.
                case "GotoFirst":
                    Refresh_Group(seek_groupId);
                    break;
                // go_to_where 2 moves one page forward and 1 one page back from now_index; 3 jumps
                // to the page number now in now_index.
                case "GotoNext":
                    go_to_where = 2;
                    Refresh_Group_Dev_List();
                    break;
                case "GotoPre":
                    go_to_where = 1;
                    Refresh_Group_Dev_List();
                    break;
                case "GotoIndex":
                    go_to_where = 3;
                    Refresh_Group_Dev_List();
                    break;
                case "Add_Dev":
                    Open_AddDevWindow();
                    break;
                case "Mov_Dev":
                    moveDevWindow.Owner = faterWindow;
                    moveDevWindow.ShowDialog();
                    break;
                case "Share_Dev":
                    shareDevWindow.Owner = faterWindow;
                    shareDevWindow.ShowDialog();
                    break;
                // Revokes sharing for every checked row of the visible page.
                case "UnShare_Dev":
                    UnShare_Dev_To_User();
                    break;
                case "Refresh_Group":
                    Refresh_Group();
                    break;
            }
        }

        /// <summary>
        /// The add window is opened by whoever handles user_open_addwindow. An exception thrown by
        /// that handler during the synchronous send is shown here.
        /// </summary>
        private void Open_AddDevWindow()
        {
            try
            {
                Messenger.Default.Send<string>("", ViewMessengers.ViewMessenger.user_open_addwindow);
            }
            catch (Exception ex)
            {
                string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
            }
        }

        /// <summary>
        /// Polled by the background loop on every pass. When a logout was requested, the
        /// confirmation is posted to the UI dispatcher and the flag is cleared right after posting.
        /// One click therefore posts one dialog, even though the answer comes later.
        /// </summary>
        private void User_Confirm_Logout()
        {
            try
            {
                if (user_try_logout)
                {

                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                    {
                        try
                        {
                            string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                            string MessageStr1 = myresourcedictionary["Lang_Log_out_confirm"] as string;
                            MessageBoxResult messageBoxResult = AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, faterWindow);
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                // Raises the main busy mask for the logout steps and lowers it
                                // after them.
                                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);

                                // Logout order matters here. The cache is emptied first. Then
                                // Username is blanked, which makes later list refreshes skip their
                                // request, and the group is cleared, so the next user starts in the
                                // default group. Finally mqtt_run is cleared, which ends the MQTT
                                // loop and disconnects.
                                OriginNodeList = new List<DevDataModel>();
                                Messenger.Default.Send<string>("", ViewMessengers.ViewMessenger.user_logout);

                                Username = "";
                                seek_groupId = "";
                                mqtt_run = false;

                                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                            }
                        }
                        catch
                        {
                        }
                    }));
                    user_try_logout = false;
                }
            }
            catch (Exception ex)
            {
                // On an exception every request flag is cleared, so a failed step is not retried
                // on the next pass.
                Reset_ALL_Cmd();
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);

                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                    AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                }));                
            }
        }

        /// <summary>
        /// Polled on every pass of the background loop. The flag is cleared before the dialog is
        /// posted, so the next pass does not post it again. The confirmation, the HTTP delete and
        /// the refresh then run on the UI dispatcher, and the UI thread waits for Postdata to
        /// return.
        /// </summary>
        private void User_Del_Single_Dev()
        {
            try
            {
                if (user_del_single_dev)
                {
                    user_del_single_dev = false;
                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                    {
                        try
                        {
                            string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                            // The prompt is the localized confirm text followed by the device
                            // serial.
                            string MessageStr1 = (myresourcedictionary["Lang_Confirm_Delete"] as string) + devDataModel_Current.sn;
                            MessageBoxResult messageBoxResult = AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, faterWindow);
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);

                                // The delete body carries the project id from settings, the
                                // device's serial and psk, and the logged-in user.
                                var del_single_dev = new { projectId = Properties.Settings.Default.http_dev_model, sn = devDataModel_Current.sn, psk = devDataModel_Current.psk, user = _Username };
                                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/delete";
                                string devDataStr = JsonConvert.SerializeObject(del_single_dev);

                                string responseStr = HttpHelper.HttpHelpers.Postdata(devDataStr, url);
                                // A null response is handled as no reply from the server and only
                                // produces the network warning.
                                if (responseStr == null)
                                {
                                    MessageStr = myresourcedictionary["Lang_Failed_to_delete_device"] as string;
                                    MessageStr1 = myresourcedictionary["Lang_Please_check_the_network"] as string;
                                    AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                }
                                else
                                {
                                    var jsonSettings = new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore,
                                        MissingMemberHandling = MissingMemberHandling.Ignore
                                    };
                                    JObject jsonObj = (JObject)JsonConvert.DeserializeObject(responseStr, jsonSettings);
                                    // The server's code decides the outcome. "0" reloads the
                                    // groups with the device's group selected, "1" shows the code,
                                    // and any other code does nothing visible. A reply without a
                                    // code field throws into the inner catch.
                                    string retCode = jsonObj["code"].ToString();
                                    switch (retCode)
                                    {
                                        case "0":
                                            Refresh_Group(devDataModel_Current.groupId);
                                            break;
                                        case "1":
                                            MessageStr = myresourcedictionary["Lang_Failed_to_delete_device"] as string;
                                            AduMessageBox.Show("Code:" + retCode, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                            break;
                                    }
                                }
                                user_del_single_dev = false;                                
                                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                            }                       

                        }
                        catch (Exception ex)
                        {
                            Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                            Reset_ALL_Cmd();
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                            {
                                string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                                AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                            }));
                        }
                    }));
                   
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                    AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                }));
            }
        }

        /// <summary>
        /// Polled on every pass like the single delete. The checked rows of the visible page are
        /// copied into devDataModel_Del_Multiple and deleted one request at a time on the UI
        /// dispatcher. The group to show afterwards is taken from the first row of the page.
        /// </summary>
        private void User_Del_Multiple_Dev()
        {
            try
            {
                if (user_del_multiple_dev)
                {
                    user_del_multiple_dev = false;

                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                    {
                        try
                        {
                            string MessageStr = "";
                            string MessageStr1 = "";
                            MessageBoxResult messageBoxResult;
                            string refresh_group_id = "";
                            // The field is reused between runs, so it is emptied before the
                            // checked rows are gathered.
                            devDataModel_Del_Multiple.Clear();
                            foreach (DevDataModel model in DevList)
                            {
                                if (model.isChecked)
                                {
                                    devDataModel_Del_Multiple.Add(model);
                                }
                            }
                            refresh_group_id = DevList[0].groupId;
                            if (devDataModel_Del_Multiple.Count > 0)
                            {
                                MessageStr = myresourcedictionary["Lang_Tips"] as string;
                                MessageStr1 = (myresourcedictionary["Lang_Confirm_Delete"] as string) + " num:" + devDataModel_Del_Multiple.Count.ToString();
                                messageBoxResult = AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, faterWindow);
                                if (messageBoxResult == MessageBoxResult.Yes)
                                {
                                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                                    // noResCount counts failed requests for the current head item;
                                    // successCount counts deletes that returned code 0.
                                    int noResCount = 0;
                                    int successCount = 0;
                                    // The loop always works on the head item. It leaves the list
                                    // on code 0, or once more than two failures are counted. A
                                    // device whose request fails every time is tried three times
                                    // (count 1, 2, 3) and then dropped, and the count restarts at
                                    // 0.
                                    while (devDataModel_Del_Multiple.Count > 0)
                                    {
                                        var del_single_dev = new { projectId = Properties.Settings.Default.http_dev_model, sn = devDataModel_Del_Multiple[0].sn, psk = devDataModel_Del_Multiple[0].psk, user = _Username };
                                        string url = Properties.Settings.Default.serverPath + "/client/terminal/device/delete";
                                        string devDataStr = JsonConvert.SerializeObject(del_single_dev);

                                        string responseStr = HttpHelper.HttpHelpers.Postdata(devDataStr, url);
                                        if (responseStr == null)
                                        {
                                            // This delegate already runs on the UI dispatcher.
                                            // Messages posted from inside the loop are therefore
                                            // queued, and they only appear after the whole loop
                                            // and its refresh have finished.
                                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                            {
                                                MessageStr = myresourcedictionary["Lang_Failed_to_delete_device"] as string;
                                                MessageStr1 = myresourcedictionary["Lang_Please_check_the_network"] as string;
                                                AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                            }));
                                            noResCount++;
                                        }
                                        else
                                        {
                                            var jsonSettings = new JsonSerializerSettings
                                            {
                                                NullValueHandling = NullValueHandling.Ignore,
                                                MissingMemberHandling = MissingMemberHandling.Ignore
                                            };
                                            JObject jsonObj = (JObject)JsonConvert.DeserializeObject(responseStr, jsonSettings);
                                            string addCode = jsonObj["code"].ToString();
                                            switch (addCode)
                                            {
                                                case "0":
                                                    // A confirmed delete also removes the device from
                                                    // the local cache, which flags the local page for a
                                                    // rebuild.
                                                    Remove_Dev_Form_OriginNodeList(devDataModel_Del_Multiple[0].sn);
                                                    devDataModel_Del_Multiple.Remove(devDataModel_Del_Multiple[0]);
                                                    successCount++;
                                                    break;
                                                case "1":
                                                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                                    {
                                                        MessageStr = myresourcedictionary["Lang_Failed_to_delete_device"] as string;
                                                        AduMessageBox.Show("Code:" + addCode, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                                    }));
                                                    noResCount++;
                                                    break;
                                                default:
                                                    noResCount++;
                                                    break;
                                            }
                                        }
                                        if (noResCount > 2)
                                        {
                                            devDataModel_Del_Multiple.Remove(devDataModel_Del_Multiple[0]);
                                            noResCount = 0;
                                        }
                                    }
                                    
                                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                                    // Reloads the groups with the group of the page's first row
                                    // selected, so the counts and the page reflect the deletes.
                                    Refresh_Group(refresh_group_id);
                                }
                            }
                            else
                            {
                                MessageStr = myresourcedictionary["Lang_Tips"] as string;
                                MessageStr1 = myresourcedictionary["Lang_No_device_has_been_selected"] as string;
                                AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                            }

                        }
                        catch (Exception ex)
                        {
                            Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                            Reset_ALL_Cmd();
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                            {
                                string MessageStr = myresourcedictionary["Lang_Failed_to_delete_multiple_devices"] as string;
                                AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                            }));
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    string MessageStr = myresourcedictionary["Lang_Failed_to_delete_multiple_devices"] as string;
                    AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                }));
                
            }
        }

        /// <summary>
        /// Seconds since 1970-01-01 00:00, measured from local time (DateTime.Now), as a decimal
        /// string; 90 s past that moment gives "90". It serves as the message id of MQTT requests,
        /// so two requests in the same second get the same id.
        /// </summary>
        public string GetTimeStamp()
        {
            return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        /// <summary>
        /// Removes the first cached device with the given serial and flags the local page for a
        /// rebuild. An unknown serial changes nothing.
        /// </summary>
        private void Remove_Dev_Form_OriginNodeList(string sn)
        {
            DevDataModel NodeTemp = OriginNodeList.Find((Node) => { return Node.sn.Equals(sn); });
            if (NodeTemp != null)
            {

                OriginNodeList.Remove(NodeTemp);
                DevList_Updae = true;
            }
        }
        /// <summary>
        /// The timer fires every 30000 ms with AutoReset on, raising Elapsed on a thread-pool
        /// thread rather than the UI thread.
        /// </summary>
        private void Remote_Mqtt_Hbt_Timer_Init()
        {
            int hbtLimit = 30000;
            System.Timers.Timer timer = new System.Timers.Timer(hbtLimit);
            timer.AutoReset = true;
            timer.Enabled = true;
            timer.Elapsed += TimerUp;
        }

        /// <summary>
        /// Queues one devHeartbeat message per serial in mqtt_hbt_list while the MQTT client is
        /// connected; the MQTT loop publishes them. Nothing is queued before login or while
        /// disconnected. Any exception is swallowed, so the timer keeps running.
        /// </summary>
        private void TimerUp(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (mqttClient != null)
                {
                    if (mqttClient.IsConnected)
                    {
                        // The heartbeat list stays locked while each message is added to mqttSend
                        // under its own lock.
                        lock (mqtt_hbt_list) foreach (var item in mqtt_hbt_list)
                        {
                            // Messages to a device go to client/device/eg8000/<serial>/data/down;
                            // the remote-open code listens for replies on the matching data/up
                            // topic.
                            var tempTopic = "client/device/eg8000/" + item + "/data/down";
                            var tempMsgId = GetTimeStamp();
                            // The body has the message type, the timestamp id under mesID and an
                            // empty data object. It is sent as ASCII bytes.
                            var messageBody = new { msgType = "devHeartbeat", mesID = tempMsgId, data = new { } };
                            var messageBodyStr = JsonConvert.SerializeObject(messageBody);
                            MyMqttSend myMqttSend = new MyMqttSend();
                            myMqttSend.topic = tempTopic;
                            myMqttSend.send = Encoding.ASCII.GetBytes(messageBodyStr);

                            lock (mqttSend) mqttSend.Add(myMqttSend);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The loop runs on an STA thread marked as background, so it does not keep the process
        /// alive when the UI closes.
        /// </summary>
        private void RealTime_CheckUserCMD_Thread_Init()
        {
            thread_RealTime_CheckUserCMD = new Thread(() => RealTime_CheckUserCMD());
            thread_RealTime_CheckUserCMD.SetApartmentState(ApartmentState.STA);
            thread_RealTime_CheckUserCMD.IsBackground = true;
            thread_RealTime_CheckUserCMD.Start();
        }
        /// <summary>
        /// Each pass runs every handler in order and then sleeps 1 ms. Because the handlers run one
        /// after another, a handler that blocks holds back deletes, logout and list updates until
        /// it returns. A remote-open that waits up to about 10 s for a device reply is one such
        /// handler.
        /// </summary>
        public void RealTime_CheckUserCMD()
        {
            while (true)
            {
                User_Del_Single_Dev();
                User_Del_Multiple_Dev();
                User_Confirm_Logout();
                Refresh_List_UI();
                Open_Node_Red();
                Open_Node_VPN();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Clears the init, delete and logout flags after a failure. The remote-open flags are not
        /// part of this reset; their handlers clear them as soon as they start.
        /// </summary>
        private void Reset_ALL_Cmd()
        {
            user_dev_init = false;
            user_del_single_dev = false;
            user_del_multiple_dev = false;
            user_try_logout = false;
        }
        /// <summary>
        /// Request flags set on other threads and read by the polling loop. The delete, logout and
        /// remote-open handlers clear their flag when they act on it.
        /// </summary>
        bool user_dev_init = false;
        bool user_del_single_dev = false;
        bool user_del_multiple_dev = false;
        bool user_enable_dev_remote = false;
        bool user_try_logout = false;
        /// <summary>
        /// Device chosen by the user_del_single_dev message and read by User_Del_Single_Dev.
        /// </summary>
        DevDataModel devDataModel_Current = new DevDataModel();
        List<DevDataModel> devDataModel_Del_Multiple = new List<DevDataModel>();
        ////////////////////////////
        bool open_remote = false;
        /// <summary>
        /// open_remote, its port and its device form one request for Open_Node_Red. A newer request
        /// overwrites all three before they are read.
        /// </summary>
        int open_remote_port = 0;
        DevDataModel open_remote_model = new DevDataModel();

        /// <summary>
        /// Same request triple for Open_Node_VPN.
        /// </summary>
        bool open_remote_vpn = false;
        int open_remote_vpn_port = 0;
        DevDataModel open_remote_vpn_model = new DevDataModel();

        bool refresh_group = false;
        List<GroupItem> OriGroupList = new List<GroupItem>();
        /// <summary>
        /// refresh_group_process is true while Refresh_Group(string) rebuilds the groups, and
        /// refresh_group_process2 while a device search is in flight. Either one stops the
        /// CurrentShowControl setter from sending user_refresh_group.
        /// </summary>
        bool refresh_group_process = false;
        bool refresh_group_process2 = false;
        bool single_sub_user_req = false;
        DevDataModel share_single_dev = null;

        /// <summary>
        /// Opens a device's web service on the port chosen by one of the open-remote messages. A
        /// TCP connect to frpAddr and that port decides the path. If it connects, the page is
        /// opened at once. If not, a devRemoteCtl request goes out over MQTT, and the page opens
        /// when the device's reply carries nodeRedState "0". A failed connect is swallowed; only
        /// its result matters.
        /// </summary>
        private void Open_Node_Red()
        {
            try
            {
                if (open_remote)
                {
                    open_remote = false;
                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                    //这里先判断高级功能是否已经开启，如果已经开启就直接打开
                    IPAddress[] Dev_ipAddress = Dns.GetHostAddresses(open_remote_model.frpAddr);
                    // Only the first resolved address is tried. A name that resolves to nothing
                    // throws into the outer catch, which lowers the busy mask and shows the error.
                    IPAddress Dev_address = Dev_ipAddress[0];
                    IPEndPoint Dev_endPonit = new IPEndPoint(Dev_address, open_remote_port);
                    using TcpClient DEV_client = new TcpClient();
                    try
                    {
                        DEV_client.Connect(Dev_endPonit);
                    }
                    catch
                    {
                    }

                    if (DEV_client.Connected)
                    {
                        // Passing the URL to explorer.exe hands it to the shell, which opens it in
                        // the default browser.
                        Process.Start("explorer.exe", @"http://" + open_remote_model.frpAddr + ":" + open_remote_port.ToString() + "/");

                        DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                        {
                            string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                            string MessageStr1 = myresourcedictionary["Lang_The_home_page_has_been_opened_through_the_default_browser"] as string;
                            AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Asterisk, faterWindow);
                        }));

                        // An opened device is added to the heartbeat list once, so TimerUp keeps
                        // sending it heartbeats.
                        if (!mqtt_hbt_list.Contains(open_remote_model.sn))
                        {
                            lock (mqtt_hbt_list) mqtt_hbt_list.Add(open_remote_model.sn);
                        }

                    }//if
                    else
                    {
                        Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);

                        var tempTopic = "client/device/eg8000/" + open_remote_model.sn + "/data/down";
                        var tempTopic_up = "client/device/eg8000/" + open_remote_model.sn + "/data/up";
                        var tempMsgId = GetTimeStamp();
                        // The request carries the timestamp id under mesID, and the reply is
                        // matched by comparing its msgID field against that same value.
                        var messageBody = new { msgType = "devRemoteCtl", mesID = tempMsgId, data = new { nodeRedCtl = 1 } };
                        var messageBodyStr = JsonConvert.SerializeObject(messageBody);
                        enable_remote_result_count = 0;

                        MyMqttSend myMqttSend = new MyMqttSend();
                        myMqttSend.topic = tempTopic;
                        myMqttSend.send = Encoding.ASCII.GetBytes(messageBodyStr);
                        // Old payloads are dropped before the request goes out, so only messages
                        // received after it are read as the reply. Adding the up topic to
                        // mqttSubList and raising reSub makes the MQTT loop subscribe again on its
                        // next pass.
                        lock (mqttRecv) mqttRecv.Clear();
                        lock (mqttSend) mqttSend.Add(myMqttSend);
                        lock (mqttSubList) mqttSubList.Add(tempTopic_up);
                        reSub = true;
                        // Waits in 50 ms steps until any payload arrives or 200 steps (about 10 s)
                        // pass. With no reply, nothing is shown and only the busy mask is lowered.
                        while (mqttRecv.Count == 0 && enable_remote_result_count < enable_remote_result__max_count)
                        {
                            Thread.Sleep(50);
                            enable_remote_result_count++;
                        }
                        // Only the first payload is examined, because the loop body ends with
                        // break. If it is not the reply to this request, the failure message is
                        // shown.
                        while (mqttRecv.Count > 0)
                        {
                            var jsonSettings = new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                MissingMemberHandling = MissingMemberHandling.Ignore
                            };
                            JObject json;
                            lock (mqttRecv)
                            {
                                json = (JObject)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(mqttRecv[0]), jsonSettings);
                                mqttRecv.Remove(mqttRecv[0]);
                            }
                            if (json["msgID"].ToString() == tempMsgId)
                            {
                                // nodeRedState "0" counts as success: the device joins the
                                // heartbeat list and its page opens. Any other state is shown with
                                // its code.
                                if (json["data"]["nodeRedState"].ToString() == "0")
                                {
                                    if (!mqtt_hbt_list.Contains(open_remote_model.sn))
                                    {
                                        lock (mqtt_hbt_list) mqtt_hbt_list.Add(open_remote_model.sn);
                                    }
                                    System.Diagnostics.Process.Start("explorer.exe", @"http://" + open_remote_model.frpAddr + ":" + open_remote_port.ToString() + "/");
                                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                    {
                                        string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                                        string MessageStr1 = myresourcedictionary["Lang_The_home_page_has_been_opened_through_the_default_browser"] as string;
                                        AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Asterisk, faterWindow);
                                       
                                    }));

                                }
                                else
                                {
                                    //使能失败
                                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                    {
                                        string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                                        string MessageStr1 = (myresourcedictionary["Lang_Enable_remote_failed"] as string) + " code:" + json["data"]["nodeRedState"].ToString();
                                        AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Asterisk, faterWindow);
                                    }));
                                }
                            }
                            else
                            {
                                //使能失败
                                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                {
                                    string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                                    string MessageStr1 = myresourcedictionary["Lang_Enable_remote_failed"] as string;
                                    AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Asterisk, faterWindow);
                                }));
                            }
                            break;
                        }
                    }
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }

            }//try
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Works like Open_Node_Red for the VPN port but opens no page; the result goes back
        /// through user_open_remote_ret. It sends true when the port already accepts connections or
        /// the device replies with vpnState "0". It sends false on a different id, another state or
        /// an exception. With no reply at all, nothing is sent. The request has the same
        /// devRemoteCtl body, with nodeRedCtl set to 1.
        /// </summary>
        private void Open_Node_VPN()
        {
            try
            {
                if (open_remote_vpn)
                {
                    open_remote_vpn = false;
                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                    //这里先判断高级功能是否已经开启，如果已经开启就直接打开
                    IPAddress[] Dev_ipAddress = Dns.GetHostAddresses(open_remote_vpn_model.frpAddr);
                    IPAddress Dev_address = Dev_ipAddress[0];
                    IPEndPoint Dev_endPonit = new IPEndPoint(Dev_address, open_remote_vpn_port);
                    using TcpClient DEV_client = new TcpClient();
                    try
                    {
                        DEV_client.Connect(Dev_endPonit);
                    }
                    catch
                    {
                    }

                    if (DEV_client.Connected)
                    {
                        if (!mqtt_hbt_list.Contains(open_remote_vpn_model.sn))
                        {
                            lock (mqtt_hbt_list) mqtt_hbt_list.Add(open_remote_vpn_model.sn);
                        }
                        Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_open_remote_ret);

                    }//if
                    else
                    {
                        Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                        var tempTopic = "client/device/eg8000/" + open_remote_vpn_model.sn + "/data/down";
                        var tempTopic_up = "client/device/eg8000/" + open_remote_vpn_model.sn + "/data/up";
                        var tempMsgId = GetTimeStamp();
                        var messageBody = new { msgType = "devRemoteCtl", mesID = tempMsgId, data = new { nodeRedCtl = 1 } };
                        var messageBodyStr = JsonConvert.SerializeObject(messageBody);
                        enable_remote_result_count = 0;

                        MyMqttSend myMqttSend = new MyMqttSend();
                        myMqttSend.topic = tempTopic;
                        myMqttSend.send = Encoding.ASCII.GetBytes(messageBodyStr);
                        lock (mqttRecv) mqttRecv.Clear();
                        lock (mqttSend) mqttSend.Add(myMqttSend);
                        lock (mqttSubList) mqttSubList.Add(tempTopic_up);
                        reSub = true;
                        while (mqttRecv.Count == 0 && enable_remote_result_count < enable_remote_result__max_count)
                        {
                            Thread.Sleep(50);
                            enable_remote_result_count++;
                        }
                        while (mqttRecv.Count > 0)
                        {
                            var jsonSettings = new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                MissingMemberHandling = MissingMemberHandling.Ignore
                            };
                            JObject json;
                            lock (mqttRecv)
                            {
                                // The payload is parsed with default serializer settings here,
                                // unlike the Open_Node_Red path.
                                json = (JObject)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(mqttRecv[0]));
                                mqttRecv.Remove(mqttRecv[0]);
                            }
                            if (json["msgID"].ToString() == tempMsgId)
                            {
                                if (json["data"]["vpnState"].ToString() == "0")
                                {
                                    if (!mqtt_hbt_list.Contains(open_remote_vpn_model.sn))
                                    {
                                        lock (mqtt_hbt_list) mqtt_hbt_list.Add(open_remote_vpn_model.sn);
                                    }
                                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_open_remote_ret);
                                }
                                else
                                {
                                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_open_remote_ret);
                                }
                            }
                            else
                            {
                                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_open_remote_ret);
                            }
                            break;
                        }
                    }
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }

            }//try
            catch (Exception ex)
            {
                // Failures report false so the waiting view can end its wait.
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_open_remote_ret);
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }
        
        /// <summary>
        /// Reloads the group list without choosing a selection, then loads the first page for the
        /// current seek_groupId. The default group is built locally from defgrp_online and
        /// defgrp_total and always comes first, followed by the server's groups. The same list goes
        /// to other views through user_update_group_ret.
        /// </summary>
        private async void Refresh_Group()
        {
            try
            {
                // The group list is fetched with a GET carrying the escaped user name. A non-200
                // status or an unparsable body leaves the groups as they were, without any
                // message.
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/group/search/?";
                string param = "user=" + Uri.EscapeDataString(_Username);
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage res = await client.GetAsync(url + param);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonStr = res.Content.ReadAsStringAsync().Result;

                        if (jsonStr != null)
                        {
                            var jsonSettings = new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                MissingMemberHandling = MissingMemberHandling.Ignore
                            };
                            var jsonObj = JsonConvert.DeserializeObject<GroupItemRetModel>(jsonStr, jsonSettings);
                            if (jsonObj != null)
                            {
                                // Awaiting the dispatcher operation lets the method continue only
                                // after the list has been rebuilt on the UI thread.
                                await DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                {
                                    try
                                    {
                                        // num counts the server groups; 0 leaves only the default
                                        // group.
                                        if (jsonObj.num > 0)
                                        {
                                            OriGroupList = new List<GroupItem>();
                                            GroupItem defaultItem = new GroupItem();
                                            string reStr = myresourcedictionary["Lang_Default_Group"] as string;
                                            defaultItem.name = reStr;
                                            defaultItem.online = jsonObj.defgrp_online;
                                            defaultItem.total = jsonObj.defgrp_total;
                                            OriGroupList.Add(defaultItem);
                                          
                                            foreach (GroupItem item in jsonObj.data)
                                            {                                                                                              
                                                OriGroupList.Add(item);
                                            }
                                            AllGroup = OriGroupList;
                                        }
                                        else
                                        {
                                            OriGroupList = new List<GroupItem>();
                                            GroupItem defaultItem = new GroupItem();
                                            string reStr = myresourcedictionary["Lang_Default_Group"] as string;
                                            defaultItem.name = reStr;
                                            defaultItem.online = jsonObj.defgrp_online;
                                            defaultItem.total = jsonObj.defgrp_total;
                                            OriGroupList.Add(defaultItem);
                                            AllGroup = OriGroupList;
                                        }

                                        _SearchGroup.Source = AllGroup;
                                        _SearchGroup.View.Culture = new CultureInfo("zh-CN");
                                        // A group passes the filter when its name followed by
                                        // TitlePinyin, lowercased, contains the lowercased
                                        // SearchKey. For a group named "Lab" and the key "ab", the
                                        // text starts with "lab", so the group is kept.
                                        _SearchGroup.View.Filter = new Predicate<object>(obj => ((obj as GroupItem).name + (obj as GroupItem).TitlePinyin).ToLower().Contains(SearchKey.ToLower()));

                                        Messenger.Default.Send<List<GroupItem>>(OriGroupList, ViewMessengers.ViewMessenger.user_update_group_ret);
                                        // go_to_where 0 makes the device search start at offset 0.
                                        go_to_where = 0;
                                        Refresh_Group_Dev_List();
                               
                                    }
                                    catch
                                    {
                                    }
                                }));
                                
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Same reload as Refresh_Group, but it also selects a group: an empty groupID selects the
        /// default group, and any other id selects the server group with that id. Selecting it sets
        /// seek_groupId and now_groupname through CurrentShowControl before the first page of that
        /// group is requested.
        /// </summary>
        private async void Refresh_Group(string groupID)
        {
            try
            {
                // While this is true, the CurrentShowControl setter does not send
                // user_refresh_group. Without that guard, setting the selection below would
                // request another group refresh, which would set the selection again. The flag is
                // cleared after the awaited dispatcher delegate has run, or when the request fails.
                refresh_group_process = true;
                // As in Refresh_Group, a failed status or unparsable body changes nothing, but the
                // guard flag is still cleared at the end.
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/group/search/?";
                string param = "user=" + Uri.EscapeDataString(_Username);
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage res = await client.GetAsync(url + param);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonStr = res.Content.ReadAsStringAsync().Result;

                        if (jsonStr != null)
                        {
                            var jsonSettings = new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                MissingMemberHandling = MissingMemberHandling.Ignore
                            };
                            var jsonObj = JsonConvert.DeserializeObject<GroupItemRetModel>(jsonStr, jsonSettings);
                            if (jsonObj != null)
                            {
                                await DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                {
                                    try
                                    {
                                        GroupItem selGroup = null;
                                        if (jsonObj.num > 0)
                                        {
                                            OriGroupList = new List<GroupItem>();
                                            GroupItem defaultItem = new GroupItem();
                                            string reStr = myresourcedictionary["Lang_Default_Group"] as string;
                                            defaultItem.name = reStr;
                                            defaultItem.online = jsonObj.defgrp_online;
                                            defaultItem.total = jsonObj.defgrp_total;
                                            OriGroupList.Add(defaultItem);
                                            // An empty id stands for the default group here.
                                            if(groupID == "")
                                            {
                                                selGroup = defaultItem;
                                            }
                                            // Every server group is listed, and the last one whose
                                            // id matches becomes the selection.
                                            foreach (GroupItem item in jsonObj.data)
                                            {
                                                if (item.id == groupID)
                                                {
                                                    selGroup = item;
                                                }
                                                OriGroupList.Add(item);
                                            }
                                            AllGroup = OriGroupList;
                                        }
                                        else
                                        {
                                            OriGroupList = new List<GroupItem>();
                                            GroupItem defaultItem = new GroupItem();
                                            string reStr = myresourcedictionary["Lang_Default_Group"] as string;
                                            defaultItem.name = reStr;
                                            defaultItem.online = jsonObj.defgrp_online;
                                            defaultItem.total = jsonObj.defgrp_total;
                                            // With no server groups, the default group is selected
                                            // whatever id was asked for.
                                            selGroup = defaultItem;
                                            OriGroupList.Add(defaultItem);
                                            AllGroup = OriGroupList;
                                        }
                                       
                                        // Other views get the new list before the selection is
                                        // restored.
                                        Messenger.Default.Send<List<GroupItem>>(OriGroupList, ViewMessengers.ViewMessenger.user_update_group_ret);

                                        _SearchGroup.Source = AllGroup;
                                        _SearchGroup.View.Culture = new CultureInfo("zh-CN");
                                        _SearchGroup.View.Filter = new Predicate<object>(obj => ((obj as GroupItem).name + (obj as GroupItem).TitlePinyin).ToLower().Contains(SearchKey.ToLower()));

                                        Thread.Sleep(100);
                                        // Because refresh_group_process is still true, this setter
                                        // call does not send user_refresh_group, so it does not
                                        // start another reload.
                                        CurrentShowControl = selGroup;
                                        go_to_where = 0;
                                        Refresh_Group_Dev_List();

                                    }
                                    catch
                                    {
                                    }
                                }));

                            }
                        }
                    }

                }
                // Cleared only after the awaited delegate has run, so the selection change above
                // happens while the guard is up.
                refresh_group_process = false;
            }
            catch (Exception ex)
            {
                refresh_group_process = false;
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Creates a group for the logged-in user, and the outcome is always reported through
        /// user_add_group_ret. That is the server's reply when it parses; otherwise it is code 255,
        /// and after an exception code 255 with the exception text in groupId. Except after an
        /// exception, the groups are then reloaded with the current group kept selected.
        /// </summary>
        private async void Add_Group(string groupName)
        {
            try
            {
                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                // The busy mask covers the request; the reload at the end starts after the mask is
                // lowered.
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/group/add";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    var post_body = new
                    {
                        user = Username,
                        groupName = groupName
                    };
                    string param = JsonConvert.SerializeObject(post_body);
                    HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                    HttpResponseMessage res = await client.PostAsync(url, content);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonStr = res.Content.ReadAsStringAsync().Result;
                        var jsonSettings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };

                        var jsonObj = JsonConvert.DeserializeObject<AddGroupRet>(jsonStr, jsonSettings);
                        if (jsonObj != null)
                        {
                            Messenger.Default.Send<AddGroupRet>(jsonObj, ViewMessengers.ViewMessenger.user_add_group_ret);
                        }
                        else
                        {
                            AddGroupRet ret = new AddGroupRet();
                            // 255 is the local code for a request that got no usable reply.
                            ret.code = 255;
                            Messenger.Default.Send<AddGroupRet>(ret, ViewMessengers.ViewMessenger.user_add_group_ret);
                        }
                    }
                    else
                    {
                        AddGroupRet ret = new AddGroupRet();
                        ret.code = 255;
                        Messenger.Default.Send<AddGroupRet>(ret, ViewMessengers.ViewMessenger.user_add_group_ret);
                    }

                }
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Refresh_Group(seek_groupId);
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                AddGroupRet ret = new AddGroupRet();
                ret.groupId = ex.Message;
                ret.code = 255;
                Messenger.Default.Send<AddGroupRet>(ret, ViewMessengers.ViewMessenger.user_add_group_ret);
            }
        }

        /// <summary>
        /// Moves every checked row of the visible page to group x, one POST at a time. An empty
        /// target id sends a body without groupId. Replies are not inspected, so the completion
        /// notice is shown whatever the server answered. The groups are then reloaded with the
        /// target group selected.
        /// </summary>
        private async void Mov_Dev_Group(GroupItem x)
        {
            try
            {
                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/move";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    
                    foreach (DevDataModel item in DevList)
                    {
                        if (item.isChecked)
                        {
                            if (x.id == "")
                            {
                                var post_body = new
                                {
                                    sn = item.sn,
                                    psk = item.psk,
                                    user = Username,
                                    projectId = Properties.Settings.Default.http_dev_model
                                };
                                string param = JsonConvert.SerializeObject(post_body);
                                HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                                HttpResponseMessage res = await client.PostAsync(url, content);
                            }
                            else
                            {
                                var post_body = new
                                {
                                    sn = item.sn,
                                    psk = item.psk,
                                    user = Username,
                                    groupId = x.id,
                                    projectId = Properties.Settings.Default.http_dev_model
                                };
                                string param = JsonConvert.SerializeObject(post_body);
                                HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                                HttpResponseMessage res = await client.PostAsync(url, content);
                            }
                        }
                    }
                    // Selecting the target group means the page shown afterwards is the one the
                    // devices were moved into.
                    Refresh_Group(x.id);
                }
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                string MessageStr = myresourcedictionary["Lang_Move_Complete"] as string;
                string MessageStr1 = System.DateTime.Now.ToString();
                NotifiactionModel notify = new NotifiactionModel
                {
                    Title = MessageStr,
                    Content = MessageStr1,
                    NotifiactionType = EnumPromptType.Success
                };
                Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                moveDevWindow.Hide();
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<string>("Mov_Dev_Group:" + ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
            }
        }

        /// <summary>
        /// This shares the device stored in share_single_dev, set when the dialog was opened, with
        /// shareUser.
        /// </summary>
        private async void Share_Dev_To_Single_User(string shareUser)
        {
            try
            {
                //url: / client / device / share body 设备的sn,psk,user，新用户：subUser，projectId
                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                // One POST to the share endpoint, with the device, its owner and the target user.
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/share";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");

                    var post_body = new
                    {                    
                        sn = share_single_dev.sn,
                        psk = share_single_dev.psk,
                        user =Username,
                        subUser = shareUser,
                        projectId = Properties.Settings.Default.http_dev_model
                    };
                    string param = JsonConvert.SerializeObject(post_body);
                    HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                    HttpResponseMessage res = await client.PostAsync(url, content);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonStr = res.Content.ReadAsStringAsync().Result;
                        var jsonSettings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        var jsonObj = JsonConvert.DeserializeObject<ComRet>(jsonStr, jsonSettings);
                        if (jsonObj != null)
                        {
                            string MessageStr = myresourcedictionary["Lang_Share"] as string;
                            string MessageStr1 = System.DateTime.Now.ToString();
                            NotifiactionModel notify = new NotifiactionModel
                            {
                                Title = MessageStr,
                                Content = MessageStr1,
                                NotifiactionType = EnumPromptType.Success
                            };
                            // Code 0 reloads the groups at the device's group and reports the
                            // result with the serial. Codes 1 to 5 each show their own localized
                            // text plus the serial, and any other code shows nothing. Every notice
                            // uses the Success style.
                            switch (jsonObj.code)
                            {
                                case 0 :
                                    Refresh_Group(share_single_dev.groupId);
                                    MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_0"] as string;
                                    notify.Content = MessageStr1+share_single_dev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 1:
                                    MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_1"] as string;
                                    notify.Content = MessageStr1 + share_single_dev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 2:
                                    MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_2"] as string;
                                    notify.Content = MessageStr1 + share_single_dev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 3:
                                    MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_3"] as string;
                                    notify.Content = MessageStr1 + share_single_dev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 4:
                                    MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_4"] as string;
                                    notify.Content = MessageStr1 + share_single_dev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 5:
                                    MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_5"] as string;
                                    notify.Content = MessageStr1 + share_single_dev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                            }
                            
                        }
                        else
                        {
                            // A reply that does not parse and a non-200 status each get their own
                            // localized error text.
                            Messenger.Default.Send<string>(myresourcedictionary["Share_Dev_To_Single_User_Faile_6"] as string, ViewMessengers.ViewMessenger.show_err_dialog);
                            
                        }
                    }
                    else
                    {
                        Messenger.Default.Send<string>(myresourcedictionary["Share_Dev_To_Single_User_Faile_7"] as string, ViewMessengers.ViewMessenger.show_err_dialog);                      
                    }
                    // The dialog is hidden and the groups are reloaded after any reply, parsed or
                    // not. On code 0 this is a second reload after the one above.
                    shareSingleDevWindow.Hide();
                    Refresh_Group(seek_groupId);
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<string>("Share_Dev_To_Single_User:" + ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
            }
        }

        /// <summary>
        /// Revokes sharing of one device. Code 0 is silent. Codes 1 to 4 and 255 show localized
        /// notices with the serial, with 255 using the _5 text. The groups are then reloaded at the
        /// current selection.
        /// </summary>
        private async void Un_Share_Dev_To_Single_User(DevDataModel unshareDev)
        {
            //撤销分享，传参：设备的sn.psk,user
            try
            {
                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/unshare";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");

                    var post_body = new
                    {
                        sn = unshareDev.sn,
                        psk = unshareDev.psk,
                        user = Username,
                        projectId = Properties.Settings.Default.http_dev_model
                    };
                    string param = JsonConvert.SerializeObject(post_body);
                    HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                    HttpResponseMessage res = await client.PostAsync(url, content);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonStr = res.Content.ReadAsStringAsync().Result;
                        var jsonSettings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        var jsonObj = JsonConvert.DeserializeObject<ComRet>(jsonStr, jsonSettings);
                        if (jsonObj != null)
                        {
                            string MessageStr = myresourcedictionary["Lang_Revoke_Share"] as string;
                            string MessageStr1 = System.DateTime.Now.ToString();
                            NotifiactionModel notify = new NotifiactionModel
                            {
                                Title = MessageStr,
                                Content = MessageStr1,
                                NotifiactionType = EnumPromptType.Success
                            };
                            switch (jsonObj.code)
                            {
                                case 1:
                                    MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_1"] as string;
                                    notify.Content = MessageStr1 + unshareDev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 2:
                                    MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_2"] as string;
                                    notify.Content = MessageStr1 + unshareDev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 3:
                                    MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_3"] as string;
                                    notify.Content = MessageStr1 + unshareDev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 4:
                                    MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_4"] as string;
                                    notify.Content = MessageStr1 + unshareDev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;                                
                                case 255:
                                    MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_5"] as string;
                                    notify.Content = MessageStr1 + unshareDev.sn;
                                    Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    break;
                                case 0:
                                    break;
                            }
                        }
                        else
                        {
                            Messenger.Default.Send<string>(myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_6"] as string, ViewMessengers.ViewMessenger.show_err_dialog);
                        }
                    }
                    else
                    {
                        Messenger.Default.Send<string>(myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_7"] as string, ViewMessengers.ViewMessenger.show_err_dialog);
                    }
                    shareDevWindow.Hide();
                    Refresh_Group(seek_groupId);
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Messenger.Default.Send<string>("Un_Share_Dev_To_Single_User:"+ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Shares every checked row of the visible page with shareUser, one POST per row. shareNum
        /// counts the rows sent and retOK the replies with code 0. The summary shows both; for
        /// example, 3 rows with 2 successes give the share text followed by ":2/3".
        /// </summary>
        private async void Share_Dev_To_User(string shareUser)
        {
            try
            {
                //url: / client / device / share body 设备的sn,psk,user，新用户：subUser，projectId
                int shareNum = 0;
                int retOK = 0;
                string groupID = "";
                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/share";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    groupID = DevList[0].groupId;
                    foreach (DevDataModel item in DevList)
                    {
                        if (item.isChecked)
                        {
                            // Rows are unchecked in place as they are sent, so the check state is
                            // gone after the operation whatever the server answers.
                            item.isChecked = false;
                            shareNum++;
                            var post_body = new
                            {
                                sn = item.sn,
                                psk = item.psk,
                                user = Username,
                                subUser = shareUser,
                                projectId = Properties.Settings.Default.http_dev_model
                            };
                            string param = JsonConvert.SerializeObject(post_body);
                            HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                            HttpResponseMessage res = await client.PostAsync(url, content);
                            if (res.StatusCode == HttpStatusCode.OK)
                            {
                                var jsonStr = res.Content.ReadAsStringAsync().Result;
                                var jsonSettings = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                };
                                var jsonObj = JsonConvert.DeserializeObject<ComRet>(jsonStr, jsonSettings);
                                if (jsonObj != null)
                                {
                                    string MessageStr = myresourcedictionary["Lang_Share"] as string;
                                    string MessageStr1 = System.DateTime.Now.ToString();
                                    NotifiactionModel notify = new NotifiactionModel
                                    {
                                        Title = MessageStr,
                                        Content = MessageStr1,
                                        NotifiactionType = EnumPromptType.Success
                                    };
                                    // Codes 1 to 5 get a per-device notice. Other nonzero codes
                                    // are only reflected in the summary count.
                                    switch (jsonObj.code)
                                    {
                                        case 0:
                                            retOK++;
                                            break;
                                        case 1:
                                            MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_1"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                        case 2:
                                            MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_2"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                        case 3:
                                            MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_3"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                        case 4:
                                            MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_4"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                        case 5:
                                            MessageStr1 = myresourcedictionary["Share_Dev_To_Single_User_Faile_5"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                    }

                                }
                                else
                                {
                                    Messenger.Default.Send<string>(myresourcedictionary["Share_Dev_To_Single_User_Faile_6"] as string, ViewMessengers.ViewMessenger.show_err_dialog);

                                }
                            }
                            else
                            {
                                Messenger.Default.Send<string>(myresourcedictionary["Share_Dev_To_Single_User_Faile_7"] as string, ViewMessengers.ViewMessenger.show_err_dialog);
                            }
                        }
                    }
                }
                // The groups are reloaded before the summary, keeping the current group selected.
                Refresh_Group(seek_groupId);
                shareDevWindow.Hide();
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                // The summary goes through show_err_dialog even when every share succeeded.
                Messenger.Default.Send<string>(myresourcedictionary["Lang_Share"] as string+":" + retOK.ToString()+"/"+ shareNum.ToString(), ViewMessengers.ViewMessenger.show_err_dialog);
            }
            catch (Exception ex)
            {
               
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Messenger.Default.Send<string>("Share_Dev_To_User:" + ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Revokes sharing for every checked row of the visible page, like Share_Dev_To_User. Its
        /// summary has no colon, so 2 successes out of 3 give the revoke text followed by "2/3".
        /// </summary>
        private async void UnShare_Dev_To_User()
        {
            try
            {                
                int shareNum = 0;
                int retOK = 0;
                string groupID = "";
                Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/unshare";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    groupID = DevList[0].groupId;
                    foreach (DevDataModel item in DevList)
                    {
                        if (item.isChecked)
                        {
                            item.isChecked = false;
                            shareNum++;
                            var post_body = new
                            {
                                sn = item.sn,
                                psk = item.psk,
                                user = Username,
                                projectId = Properties.Settings.Default.http_dev_model
                            };
                            string param = JsonConvert.SerializeObject(post_body);
                            HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                            HttpResponseMessage res = await client.PostAsync(url, content);
                            if (res.StatusCode == HttpStatusCode.OK)
                            {
                                var jsonStr = res.Content.ReadAsStringAsync().Result;
                                var jsonSettings = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                };
                                var jsonObj = JsonConvert.DeserializeObject<ComRet>(jsonStr, jsonSettings);
                                if (jsonObj != null)
                                {
                                    string MessageStr = myresourcedictionary["Lang_Revoke_Share"] as string;
                                    string MessageStr1 = System.DateTime.Now.ToString();
                                    NotifiactionModel notify = new NotifiactionModel
                                    {
                                        Title = MessageStr,
                                        Content = MessageStr1,
                                        NotifiactionType = EnumPromptType.Success
                                    };
                                    switch (jsonObj.code)
                                    {
                                        case 0:
                                            retOK++;
                                            break;
                                        case 1:
                                            MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_1"] as string;
                                            notify.Content = MessageStr1+item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                        case 2:
                                            MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_2"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                        case 3:
                                            MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_3"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;
                                        case 4:
                                            MessageStr1 = myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_4"] as string;
                                            notify.Content = MessageStr1 + item.sn;
                                            Messenger.Default.Send<NotifiactionModel>(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                            break;

                                    }
                                }
                                else
                                {
                                    Messenger.Default.Send<string>(myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_6"] as string, ViewMessengers.ViewMessenger.show_err_dialog);
                                }
                            }
                            else
                            {
                                Messenger.Default.Send<string>(myresourcedictionary["Un_Share_Dev_To_Single_User_Faile_7"] as string, ViewMessengers.ViewMessenger.show_err_dialog);
                            }
                        }
                    }
                }
                Refresh_Group(seek_groupId);
                shareDevWindow.Hide();
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Messenger.Default.Send<string>(myresourcedictionary["Lang_Revoke_Share"] as string + retOK.ToString() + "/" + shareNum.ToString(), ViewMessengers.ViewMessenger.show_err_dialog);
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Messenger.Default.Send<string>("UnShare_Dev_To_User:"+ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// The result goes back to the rename dialog through user_rename_group_ret. A value of 255
        /// marks a local failure, with err holding the exception text. Code 0 reloads the group
        /// list and keeps the renamed group selected.
        /// </summary>
        private async void Rename_Group(string groupName,string groupId)
        {
            try
            {
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/group/update";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    // The body carries only the group id and the new name; no user name is sent.
                    var post_body = new
                    {
                        id =groupId,
                        name = groupName
                    };
                    string param = JsonConvert.SerializeObject(post_body);
                    HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                    HttpResponseMessage res = await client.PostAsync(url, content);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonStr = res.Content.ReadAsStringAsync().Result;
                        var jsonSettings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };

                        var jsonObj = JsonConvert.DeserializeObject<ComRet>(jsonStr, jsonSettings);
                        if (jsonObj != null)
                        {
                            Messenger.Default.Send<ComRet>(jsonObj, ViewMessengers.ViewMessenger.user_rename_group_ret);
                            // Only a code-0 reply reloads the groups, keeping the current
                            // selection.
                            if (jsonObj.code == 0) Refresh_Group(seek_groupId);
                        }
                        else
                        {
                            // 255 tells the rename dialog that the reply could not be used.
                            ComRet ret = new ComRet();
                            ret.code = 255;
                            Messenger.Default.Send<ComRet>(ret, ViewMessengers.ViewMessenger.user_rename_group_ret);
                        }
                    }
                    else
                    {
                        ComRet ret = new ComRet();
                        ret.code = 255;
                        Messenger.Default.Send<ComRet>(ret, ViewMessengers.ViewMessenger.user_rename_group_ret);
                    }

                }
            }
            catch (Exception ex)
            {
                ComRet ret = new ComRet();
                ret.err = ex.Message;
                ret.code = 255;
                Messenger.Default.Send<ComRet>(ret, ViewMessengers.ViewMessenger.user_rename_group_ret);
            }
        }
        //用户名
        string seek_username = "";
        //型号，用于搜索
        string seek_model = "eg8000";
        /// <summary>
        /// Name of the selected group, copied from CurrentShowControl; the rename dialog and the
        /// delete confirmation show it.
        /// </summary>
        string now_groupname = "";
        //分组，用于搜索
        string seek_groupId = "";
        //名称，用于搜索
        string seek_name = "";
        //备注，用于搜索
        string seek_remark = "";
        public string TextContent
        {
            get { return textContent; }
            set
            {
                Set(ref textContent, value);
            }
        }
        private string textContent;
        private ICommand enterCommand;
        /// <summary>
        /// Reading this property runs a page jump to now_index (go_to_where 3) whenever
        /// enterCommand is null. Nothing in the class assigns enterCommand, so each read starts
        /// that search and yields null.
        /// </summary>
        public ICommand EnterCommand
        {
            get
            {
                if (enterCommand == null)
                {
                    go_to_where = 3;
                    Refresh_Group_Dev_List();
                }
               
                return enterCommand;
            }
        }
        
        /// <summary>
        /// Row offset of the first device to request, sent as the index parameter. The paging code
        /// computes it from the page number and page size, so page 3 at 50 rows gives 100.
        /// </summary>
        int seek_index = 1;
        public int Seek_index
        {
            get { return seek_index; }
            set
            {
                Set(ref seek_index, value);
            }
        }
        /// <summary>
        /// Rows per request. Each search overwrites it from show_index (10, 50, 100 or 200), so
        /// setting it directly lasts only until the next search.
        /// </summary>
        int seek_num = 10;
        public int Seek_num
        {
            get { return seek_num; }
            set
            {
                Set(ref seek_num, value);
            }
        }
        
        public string Seek_username
        {
            get { return seek_username; }
            set
            {
                Set(ref seek_username, value);
            }
        }
        /// <summary>
        /// Device model filter, lowercased into the model parameter. It starts as "eg8000", and an
        /// empty value sends no model.
        /// </summary>
        public string Seek_model
        {
            get { return seek_model; }
            set
            {
                Set(ref seek_model, value);
            }
        }
        /// <summary>
        /// Group filter for the single-group search, holding the id of the selected group. An empty
        /// value sends no groupId, and Del_Group_Tip treats an empty value as the default group.
        /// </summary>
        public string Seek_groupId
        {
            get { return seek_groupId; }
            set
            {
                Set(ref seek_groupId, value);
            }
        }
        /// <summary>
        /// Sent as the sn parameter by Refresh_Group_Dev_List and Refresh_Group_Dev_List_Bind.
        /// </summary>
        public string Seek_name
        {
            get { return seek_name; }
            set
            {
                Set(ref seek_name, value);
            }
        }
        /// <summary>
        /// Sent as the name parameter by Refresh_Group_Dev_List and
        /// Refresh_Group_Dev_List_No_Group_SN.
        /// </summary>
        public string Seek_remark
        {
            get { return seek_remark; }
            set
            {
                Set(ref seek_remark, value);
            }
        }
        /// <summary>
        /// Total rows and total pages of the last search, kept as text for display. A search with
        /// total 0 sets both to "0".
        /// </summary>
        string seek_ret_total_num = "";
        public string Seek_ret_total_num
        {
            get { return seek_ret_total_num; }
            set
            {
                Set(ref seek_ret_total_num, value);
            }
        }
        /// <summary>
        /// Written only when a jump target is clamped to page 1; the jump itself reads its page
        /// from now_index.
        /// </summary>
        string goto_index = "";
        public string Goto_index
        {
            get { return goto_index; }
            set
            {
                Set(ref goto_index, value);
            }
        }
        /// <summary>
        /// Current server page as 1-based text. Searches parse it with TryParse, so text that does
        /// not parse counts as 0. A successful search writes the page it loaded back here.
        /// </summary>
        string now_index = "1";
        public string Now_index
        {
            get { return now_index; }
            set
            {
                Set(ref now_index, value);
            }
        }
        string seek_ret_total_page = "";
        public string Seek_ret_total_page
        {
            get { return seek_ret_total_page; }
            set
            {
                Set(ref seek_ret_total_page, value);
            }
        }

        /// <summary>
        /// Page-size choice: 0, 1, 2 and any other value map to 10, 50, 100 and 200 rows. The
        /// setter resets Seek_num to 10, and the next search applies the mapped size.
        /// </summary>
        int show_index = 0;
        public int Show_index
        {
            get { return show_index; }
            set
            {
                Set(ref show_index, value);
                Seek_num = 10;
            }
        }

        /// <summary>
        /// Kind of move for the next server search: 0 first page, 1 previous, 2 next, 3 jump to
        /// now_index, 4 reload at now_index without changing Now_index.
        /// </summary>
        int go_to_where = 0;

        /// <summary>
        /// Requests one page of devices for the selected group and filters, then hands the result
        /// to the user_req_dev_list_ret handler. It does nothing while no user is logged in. The
        /// page offset comes from now_index and go_to_where, and Now_index is advanced only when
        /// the server returns rows.
        /// </summary>
        private async void Refresh_Group_Dev_List()
        {
            try
            {
                if (_Username.Length > 0)
                {
                    // The busy mask goes up here and again around the request, and each path that
                    // finishes lowers it.
                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                    int now_index_int = 0;
                    if (show_index == 0)
                    {
                        Seek_num = 10;
                    }
                    else if (show_index == 1)
                    {
                        Seek_num = 50;
                    }
                    else if (show_index == 2)
                    {
                        Seek_num = 100;
                    }
                    else
                    {
                        Seek_num = 200;
                    }
                    // Page text that does not parse becomes 0 here.
                    int.TryParse(now_index,out now_index_int);
                    switch (go_to_where)
                    {
                        case 0:
                            seek_index = 0;
                            break;
                        case 1:
                            if (now_index_int == 1)
                            {
                                now_index_int = 2;
                            }
                            // Previous: page 3 at 50 rows gives offset (3 − 2) × 50 = 50 and, once
                            // rows arrive, Now_index "2". From page 1 the page is first forced to
                            // 2, so the offset is 0 and Now_index then becomes "1".
                            seek_index = (now_index_int - 1 - 1) * Seek_num;
                            break;
                        case 2:
                            // Next: page 3 at 50 rows gives offset 3 × 50 = 150 and Now_index "4".
                            // There is no upper bound here. If the server returns num 0, Now_index
                            // and the grid stay as they were.
                            seek_index = (now_index_int - 1 + 1) * Seek_num;
                            break;
                        case 3:
                            // Jump targets below 1, including an unparsable index (0), are clamped
                            // to page 1, and goto_index is set to match. Now_index takes the
                            // loaded page after a successful load.
                            if (now_index_int <= 1)
                            {
                                now_index_int = 1;
                                goto_index = "1";
                            }
                            // Jump: page 3 at 50 rows gives offset (3 − 1) × 50 = 100.
                            seek_index = (now_index_int - 1) * Seek_num;
                            break;
                        case 4:
                            seek_index = (now_index_int - 1) * Seek_num;
                            break;
                    }

                    string url = Properties.Settings.Default.serverPath + "/client/terminal/device/search/?";
                    string param = "user=" + Uri.EscapeDataString(_Username);
                    if (seek_model.Length > 0)
                    {
                        param += "&model=" + seek_model.ToLower();
                    }
                    // index is the row offset and num the page size.
                    param += "&index=" + seek_index.ToString();
                    param += "&num=" + Seek_num.ToString();
                    if (seek_groupId.Length > 0)
                    {
                        // The group id is appended as is; the user, serial and name values go
                        // through Uri.EscapeDataString.
                        param += "&groupId=" + seek_groupId;
                    }
                    if (seek_name.Length > 0)
                    {
                        param += "&sn=" + Uri.EscapeDataString(seek_name);
                    }
                    if (seek_remark.Length > 0)
                    {
                        param += "&name=" + Uri.EscapeDataString(seek_remark);
                    }
                    // The online parameter is sent only when exactly one of IsOnline and IsOffline
                    // is set. Online alone sends 1 and offline alone sends 0; both or neither send
                    // no filter.
                    if (IsOnline && !IsOffline)
                    {
                        param += "&online=1";
                    }
                    else if (!IsOnline && IsOffline)
                    {
                        param += "&online=0";
                    }
                    using (HttpClient client = new HttpClient())
                    {
                        Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);                        
                        // While the request is in flight, selection changes made by the grid do
                        // not trigger another group reload.
                        refresh_group_process2 = true;
                        try
                        {                            
                            HttpResponseMessage res = await client.GetAsync(url + param);                            
                            if (res.StatusCode == HttpStatusCode.OK)
                            {                                

                                var jsonStr = res.Content.ReadAsStringAsync().Result;
                                if (jsonStr != null)
                                {                                    
                                    var jsonSettings = new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore,
                                        MissingMemberHandling = MissingMemberHandling.Ignore
                                    };
                                    var jsonObj = JsonConvert.DeserializeObject<DevListRetModel>(jsonStr, jsonSettings);
                                    if (jsonObj != null)
                                    {                                        
                                        var retCode = jsonObj.code;
                                        switch (retCode)
                                        {
                                            case 0:
                                                // total is the number of matching rows, and num the
                                                // number of rows in this page.
                                                if (jsonObj.total > 0)
                                                {
                                                    var retTotal = jsonObj.total;
                                                    // Pages are rounded up: 125 rows at 50 per page give
                                                    // 2 full pages plus a remainder of 25, so 3.
                                                    var pageCount = retTotal / Seek_num;
                                                    if (retTotal % Seek_num != 0)
                                                        pageCount++;
                                                    Seek_ret_total_page = pageCount.ToString();
                                                    Seek_ret_total_num = retTotal.ToString();
                                                    if (jsonObj.num > 0)
                                                    {   switch (go_to_where)
                                                        {
                                                            case 0:
                                                                Now_index = "1";
                                                                break;
                                                            case 1:
                                                                Now_index = (now_index_int - 1).ToString();
                                                                break;
                                                            case 2:
                                                                Now_index = (now_index_int + 1).ToString();
                                                                break;
                                                            case 3:
                                                                Now_index = now_index_int.ToString();
                                                                break;
                                                        }
                                                        
                                                        Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                    }
                                                }
                                                else
                                                {
                                                    // With no matches the counters read "0" and the data
                                                    // is still sent; the handler shows an empty grid for
                                                    // null.
                                                    Seek_ret_total_page = "0";
                                                    Seek_ret_total_num = "0";
                                                    Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                }
                                                break;

                                            default:
                                                // Any nonzero code shows a generic error and clears
                                                // the grid by sending null.
                                                Messenger.Default.Send<string>("其它错误", ViewMessengers.ViewMessenger.show_err_dialog);
                                                Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                }
                            }
                            else
                            {
                                Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        // Network and parse failures are swallowed by the catch above, which
                        // leaves the grid unchanged. The guard flag and the busy mask are cleared
                        // either way.
                        refresh_group_process2 = false;
                        Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                    }//using
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }
                
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Searches for the serial in SearchKeyDev group by group, in the order of AllGroup, with
        /// the same paging as Refresh_Group_Dev_List. The first group whose page has rows is shown,
        /// and the method returns. A group with no matches still sends its empty result, so when no
        /// group matches the grid ends up empty.
        /// </summary>
        private async void Refresh_Group_Dev_List_No_Group_SN()
        {
            try
            {
                if (_Username.Length > 0)
                {
                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                    foreach(GroupItem listItem in AllGroup)
                    {
                        // The page offset is recomputed for every group from the same now_index
                        // and go_to_where, so each group is asked for the same page number.
                        int now_index_int = 0;
                        if (show_index == 0)
                        {
                            Seek_num = 10;
                        }
                        else if (show_index == 1)
                        {
                            Seek_num = 50;
                        }
                        else if (show_index == 2)
                        {
                            Seek_num = 100;
                        }
                        else
                        {
                            Seek_num = 200;
                        }
                        int.TryParse(now_index, out now_index_int);
                        switch (go_to_where)
                        {
                            case 0:
                                seek_index = 0;
                                break;
                            case 1:
                                if (now_index_int == 1)
                                {
                                    now_index_int = 2;
                                }
                                seek_index = (now_index_int - 1 - 1) * Seek_num;
                                break;
                            case 2:
                                seek_index = (now_index_int - 1 + 1) * Seek_num;
                                break;
                            case 3:
                                if (now_index_int <= 1)
                                {
                                    now_index_int = 1;
                                    goto_index = "1";
                                }
                                seek_index = (now_index_int - 1) * Seek_num;
                                break;
                            case 4:
                                seek_index = (now_index_int - 1) * Seek_num;
                                break;
                        }

                        string url = Properties.Settings.Default.serverPath + "/client/terminal/device/search/?";
                        string param = "user=" + Uri.EscapeDataString(_Username);
                        if (seek_model.Length > 0)
                        {
                            param += "&model=" + seek_model.ToLower();
                        }
                        param += "&index=" + seek_index.ToString();
                        param += "&num=" + Seek_num.ToString();
                        // A group with an empty id sends no groupId parameter.
                        if (listItem.id.Length > 0)
                        {
                            param += "&groupId=" + listItem.id;
                        }

                        if (SearchKeyDev.Length > 0)
                        {
                            param += "&sn=" + Uri.EscapeDataString(SearchKeyDev);
                        }
                        if (seek_remark.Length > 0)
                        {
                            param += "&name=" + Uri.EscapeDataString(seek_remark);
                        }
                        if (IsOnline && !IsOffline)
                        {
                            param += "&online=1";
                        }
                        else if (!IsOnline && IsOffline)
                        {
                            param += "&online=0";
                        }
                        using (HttpClient client = new HttpClient())
                        {
                            Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                            refresh_group_process2 = true;
                            try
                            {
                                HttpResponseMessage res = await client.GetAsync(url + param);
                                if (res.StatusCode == HttpStatusCode.OK)
                                {

                                    var jsonStr = res.Content.ReadAsStringAsync().Result;
                                    if (jsonStr != null)
                                    {                                        
                                        var jsonSettings = new JsonSerializerSettings
                                        {
                                            NullValueHandling = NullValueHandling.Ignore,
                                            MissingMemberHandling = MissingMemberHandling.Ignore
                                        };
                                        var jsonObj = JsonConvert.DeserializeObject<DevListRetModel>(jsonStr, jsonSettings);
                                        if (jsonObj != null)
                                        {                                            
                                            var retCode = jsonObj.code;
                                            switch (retCode)
                                            {
                                                case 0:
                                                    if (jsonObj.total > 0)
                                                    {
                                                        var retTotal = jsonObj.total;
                                                        var pageCount = retTotal / Seek_num;
                                                        if (retTotal % Seek_num != 0)
                                                            pageCount++;
                                                        Seek_ret_total_page = pageCount.ToString();
                                                        Seek_ret_total_num = retTotal.ToString();
                                                        if (jsonObj.num > 0)
                                                        {
                                                            switch (go_to_where)
                                                            {
                                                                case 0:
                                                                    Now_index = "1";
                                                                    break;
                                                                case 1:
                                                                    Now_index = (now_index_int - 1).ToString();
                                                                    break;
                                                                case 2:
                                                                    Now_index = (now_index_int + 1).ToString();
                                                                    break;
                                                                case 3:
                                                                    Now_index = now_index_int.ToString();
                                                                    break;
                                                            }

                                                            Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                            refresh_group_process2 = false;
                                                            Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                                                            // Returning here skips the remaining groups. The
                                                            // busy mask and guard are cleared first, because the
                                                            // lines after the using block do not run.
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Seek_ret_total_page = "0";
                                                        Seek_ret_total_num = "0";
                                                        // A group with no matches sends its empty result,
                                                        // and the loop goes on to the next group.
                                                        Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                    }
                                                    break;

                                                default:
                                                    Messenger.Default.Send<string>("其它错误", ViewMessengers.ViewMessenger.show_err_dialog);
                                                    Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                    }
                                }
                                else
                                {
                                    Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                            refresh_group_process2 = false;
                            Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                        }//using
                    }//for
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }

            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Same group-by-group search as Refresh_Group_Dev_List_No_Group_SN, but on the name in
        /// SearchKeyName; no serial or remark filter is sent.
        /// </summary>
        private async void Refresh_Group_Dev_List_No_Group_Name()
        {
            try
            {
                if (_Username.Length > 0)
                {
                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                    foreach (GroupItem listItem in AllGroup)
                    {
                        int now_index_int = 0;
                        if (show_index == 0)
                        {
                            Seek_num = 10;
                        }
                        else if (show_index == 1)
                        {
                            Seek_num = 50;
                        }
                        else if (show_index == 2)
                        {
                            Seek_num = 100;
                        }
                        else
                        {
                            Seek_num = 200;
                        }
                        int.TryParse(now_index, out now_index_int);
                        switch (go_to_where)
                        {
                            case 0:
                                seek_index = 0;
                                break;
                            case 1:
                                if (now_index_int == 1)
                                {
                                    now_index_int = 2;
                                }
                                seek_index = (now_index_int - 1 - 1) * Seek_num;
                                break;
                            case 2:
                                seek_index = (now_index_int - 1 + 1) * Seek_num;
                                break;
                            case 3:
                                if (now_index_int <= 1)
                                {
                                    now_index_int = 1;
                                    goto_index = "1";
                                }
                                seek_index = (now_index_int - 1) * Seek_num;
                                break;
                            case 4:
                                seek_index = (now_index_int - 1) * Seek_num;
                                break;
                        }

                        string url = Properties.Settings.Default.serverPath + "/client/terminal/device/search/?";
                        string param = "user=" + Uri.EscapeDataString(_Username);
                        if (seek_model.Length > 0)
                        {
                            param += "&model=" + seek_model.ToLower();
                        }
                        param += "&index=" + seek_index.ToString();
                        param += "&num=" + Seek_num.ToString();
                        if (listItem.id.Length > 0)
                        {
                            param += "&groupId=" + listItem.id;
                        }

                        if (SearchKeyName.Length > 0)
                        {
                            param += "&name=" + Uri.EscapeDataString(SearchKeyName);
                        }
                        if (IsOnline && !IsOffline)
                        {
                            param += "&online=1";
                        }
                        else if (!IsOnline && IsOffline)
                        {
                            param += "&online=0";
                        }
                        using (HttpClient client = new HttpClient())
                        {
                            Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                            refresh_group_process2 = true;
                            try
                            {
                                HttpResponseMessage res = await client.GetAsync(url + param);
                                if (res.StatusCode == HttpStatusCode.OK)
                                {

                                    var jsonStr = res.Content.ReadAsStringAsync().Result;
                                    if (jsonStr != null)
                                    {                                        
                                        var jsonSettings = new JsonSerializerSettings
                                        {
                                            NullValueHandling = NullValueHandling.Ignore,
                                            MissingMemberHandling = MissingMemberHandling.Ignore
                                        };
                                        var jsonObj = JsonConvert.DeserializeObject<DevListRetModel>(jsonStr, jsonSettings);
                                        if (jsonObj != null)
                                        {                                            
                                            var retCode = jsonObj.code;
                                            switch (retCode)
                                            {
                                                case 0:
                                                    if (jsonObj.total > 0)
                                                    {
                                                        var retTotal = jsonObj.total;
                                                        var pageCount = retTotal / Seek_num;
                                                        if (retTotal % Seek_num != 0)
                                                            pageCount++;
                                                        Seek_ret_total_page = pageCount.ToString();
                                                        Seek_ret_total_num = retTotal.ToString();
                                                        if (jsonObj.num > 0)
                                                        {
                                                            switch (go_to_where)
                                                            {
                                                                case 0:
                                                                    Now_index = "1";
                                                                    break;
                                                                case 1:
                                                                    Now_index = (now_index_int - 1).ToString();
                                                                    break;
                                                                case 2:
                                                                    Now_index = (now_index_int + 1).ToString();
                                                                    break;
                                                                case 3:
                                                                    Now_index = now_index_int.ToString();
                                                                    break;
                                                            }

                                                            Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                            refresh_group_process2 = false;
                                                            Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Seek_ret_total_page = "0";
                                                        Seek_ret_total_num = "0";
                                                        Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                    }
                                                    break;

                                                default:
                                                    Messenger.Default.Send<string>("其它错误", ViewMessengers.ViewMessenger.show_err_dialog);
                                                    Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                    }
                                }
                                else
                                {
                                    Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                            refresh_group_process2 = false;
                            Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                        }//using
                    }//for
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }

            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// Single-group search like Refresh_Group_Dev_List, but without the name and online
        /// filters, and without raising refresh_group_process2 while the request is in flight.
        /// </summary>
        private async void Refresh_Group_Dev_List_Bind()
        {
            try
            {
                if (_Username.Length > 0)
                {
                    Messenger.Default.Send<bool>(true, ViewMessengers.ViewMessenger.user_main_busy_show);
                    int now_index_int = 0;
                    if (show_index == 0)
                    {
                        Seek_num = 10;
                    }
                    else if (show_index == 1)
                    {
                        Seek_num = 50;
                    }
                    else if (show_index == 2)
                    {
                        Seek_num = 100;
                    }
                    else
                    {
                        Seek_num = 200;
                    }
                    int.TryParse(now_index, out now_index_int);
                    switch (go_to_where)
                    {
                        case 0:
                            seek_index = 0;
                            break;
                        case 1:
                            if (now_index_int == 1)
                            {
                                now_index_int = 2;
                            }
                            seek_index = (now_index_int - 1 - 1) * Seek_num;
                            break;
                        case 2:
                            seek_index = (now_index_int - 1 + 1) * Seek_num;
                            break;
                        case 3:
                            if (now_index_int <= 1)
                            {
                                now_index_int = 1;
                                goto_index = "1";
                            }
                            seek_index = (now_index_int - 1) * Seek_num;
                            break;
                        case 4:
                            seek_index = (now_index_int - 1) * Seek_num;
                            break;
                    }

                    string url = Properties.Settings.Default.serverPath + "/client/terminal/device/search/?";
                    string param = "user=" + Uri.EscapeDataString(_Username);
                    if (seek_model.Length > 0)
                    {
                        param += "&model=" + seek_model.ToLower();
                    }
                    param += "&index=" + seek_index.ToString();
                    param += "&num=" + Seek_num.ToString();
                    if (seek_groupId.Length > 0)
                    {
                        param += "&groupId=" + seek_groupId;
                    }
                    if (seek_name.Length > 0)
                    {
                        param += "&sn=" + Uri.EscapeDataString(seek_name);
                    }
                    // This search has no inner catch. A failed request goes to the outer catch,
                    // which shows the error and clears the request flags.
                    using (HttpClient client = new HttpClient())
                    {

                        HttpResponseMessage res = await client.GetAsync(url + param);
                        if (res.StatusCode == HttpStatusCode.OK)
                        {

                            var jsonStr = res.Content.ReadAsStringAsync().Result;

                            if (jsonStr != null)
                            {                                
                                var jsonSettings = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                };
                                var jsonObj = JsonConvert.DeserializeObject<DevListRetModel>(jsonStr, jsonSettings);
                                if (jsonObj != null)
                                {                                    
                                    var retCode = jsonObj.code;
                                    switch (retCode)
                                    {
                                        case 0:
                                            if (jsonObj.total > 0)
                                            {
                                                var retTotal = jsonObj.total;
                                                var pageCount = retTotal / Seek_num;
                                                if (retTotal % Seek_num != 0)
                                                    pageCount++;
                                                Seek_ret_total_page = pageCount.ToString();
                                                Seek_ret_total_num = retTotal.ToString();
                                                if (jsonObj.num > 0)
                                                {
                                                    switch (go_to_where)
                                                    {
                                                        case 0:
                                                            Now_index = "1";
                                                            break;
                                                        case 1:
                                                            Now_index = (now_index_int - 1).ToString();
                                                            break;
                                                        case 2:
                                                            Now_index = (now_index_int + 1).ToString();
                                                            break;
                                                        case 3:
                                                            Now_index = now_index_int.ToString();
                                                            break;
                                                    }

                                                    Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                                }
                                            }
                                            else
                                            {
                                                Seek_ret_total_page = "0";
                                                Seek_ret_total_num = "0";
                                                Messenger.Default.Send<List<DevDataModel>>(jsonObj.data, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                            }
                                            break;

                                        default:
                                            Messenger.Default.Send<string>("其它错误", ViewMessengers.ViewMessenger.show_err_dialog);
                                            Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                            }
                        }
                        else
                        {
                            Messenger.Default.Send<List<DevDataModel>>(null, ViewMessengers.ViewMessenger.user_req_dev_list_ret);
                        }
                    }
                    Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                }

            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        /// <summary>
        /// A non-empty seek_groupId means a server group is selected: its name is shown for
        /// confirmation, and a Yes sends user_del_group_req, which this class handles with
        /// Del_Group. An empty id means the default group, which gets the Lang_Delete_Default_Group
        /// notice instead.
        /// </summary>
        private void Del_Group_Tip()
        {
            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
            {
                if (seek_groupId.Length > 0)
                {
                    string MessageStr = myresourcedictionary["Del_Group_Tip"] as string;
                    string MessageStr1 = now_groupname;
                    MessageBoxResult messageBoxResult = AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, faterWindow);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        Messenger.Default.Send<string>("", ViewMessengers.ViewMessenger.user_del_group_req);
                    }
                }
                else
                {
                    string MessageStr = myresourcedictionary["Lang_Delete_Group"] as string;
                    string MessageStr1 = myresourcedictionary["Lang_Delete_Default_Group"] as string;
                    MessageBoxResult messageBoxResult = AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);

                }
            }));
        }

        /// <summary>
        /// This deletes the group whose id is in seek_groupId when the request runs. Code 0 clears
        /// seek_groupId and reloads the group list, so the default group's devices show.
        /// </summary>
        private async void Del_Group()
        {
            try
            {
                string url = Properties.Settings.Default.serverPath + "/client/terminal/device/group/del";
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    var post_body = new
                    {
                        id = seek_groupId
                    };
                    string param = JsonConvert.SerializeObject(post_body);
                    HttpContent content = new StringContent(param, Encoding.UTF8, "application/json");
                    HttpResponseMessage res = await client.PostAsync(url, content);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonStr = res.Content.ReadAsStringAsync().Result;
                        var jsonSettings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };

                        var jsonObj = JsonConvert.DeserializeObject<ComRet>(jsonStr, jsonSettings);
                        if (jsonObj != null)
                        {
                            // Code 1, code 2 and any other nonzero code each map to their own
                            // localized error, shown through show_err_dialog.
                            switch (jsonObj.code)
                            {
                                case 0:
                                    seek_groupId = "";
                                    Refresh_Group();
                                    break;
                                case 1:
                                    string MessageStr1 = myresourcedictionary["Lang_Add_Group_Name_Code_4"] as string;
                                    Messenger.Default.Send<string>(MessageStr1, ViewMessengers.ViewMessenger.show_err_dialog);
                                    break;
                                case 2:
                                    MessageStr1 = myresourcedictionary["Lang_No_Pa"] as string;
                                    Messenger.Default.Send<string>(MessageStr1, ViewMessengers.ViewMessenger.show_err_dialog);
                                    break;
                                default:
                                    MessageStr1 = myresourcedictionary["Lang_Add_Group_Name_Code_3"] as string;
                                    Messenger.Default.Send<string>(MessageStr1, ViewMessengers.ViewMessenger.show_err_dialog);
                                    break;
                            }
                        }
                        else
                        {
                            string MessageStr1 = myresourcedictionary["Lang_Paser_Faile"] as string;
                            Messenger.Default.Send<string>(MessageStr1, ViewMessengers.ViewMessenger.show_err_dialog);
                        }
                    }
                    else
                    {
                        string MessageStr1 = myresourcedictionary["Lang_Req_Faile"] as string;
                        Messenger.Default.Send<string>(MessageStr1, ViewMessengers.ViewMessenger.show_err_dialog);
                    }
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<bool>(false, ViewMessengers.ViewMessenger.user_main_busy_show);
                Reset_ALL_Cmd();
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }

        private void demo_show_list()
        {
        }

        /*
         * 搜索框 用于保存搜索关键词
         */
        private string _SearchKey = "";
        /// <summary>
        /// Serial and name keys used by the group-by-group searches started through
        /// user_goto_first_list.
        /// </summary>
        private string _SearchKeyDev = "";
        private string _SearchKeyName = "";
        /// <summary>
        /// Group filter text. Each change refreshes the group view, so the case-insensitive name
        /// plus TitlePinyin filter is applied again.
        /// </summary>
        public string SearchKey
        {
            get
            {
                return _SearchKey;
            }
            set
            {
                Set(ref _SearchKey, value);
                _SearchGroup.View.Refresh();
            }
        }
        public string SearchKeyDev
        {
            get
            {
                return _SearchKeyDev;
            }
            set
            {
                Set(ref _SearchKeyDev, value);
            }
        }
        public string SearchKeyName
        {
            get
            {
                return _SearchKeyName;
            }
            set
            {
                Set(ref _SearchKeyName, value);
            }
        }
        /*
         * 分组列表 用于保存当前显示的内容
         */

        private GroupItem _CurrentShowControl;
        /// <summary>
        /// Selected group. The setter copies its name and id into now_groupname and seek_groupId.
        /// When the user picks a group, neither guard flag is set, so user_refresh_group is sent;
        /// the groups then reload with that group kept selected and its first page shown. While a
        /// group reload or a device search is running, no message is sent.
        /// </summary>
        public GroupItem CurrentShowControl
        {
            get
            {
                return _CurrentShowControl;
            }
            set
            {
                Set(ref _CurrentShowControl, value);                
                now_groupname = _CurrentShowControl.name;
                seek_groupId = _CurrentShowControl.id;
                if (!refresh_group_process&& !refresh_group_process2)
                {
                    Messenger.Default.Send<string>("", ViewMessengers.ViewMessenger.user_refresh_group);
                }
            }
        }

        /// <summary>
        /// Groups shown in the group list, starting with the locally built default group.
        /// </summary>
        private IEnumerable<GroupItem> _AllGroup;
        public IEnumerable<GroupItem> AllGroup
        {
            get
            {
                return _AllGroup;
            }
            set
            {
                Set(ref _AllGroup, value);
            }
        }

        /// <summary>
        /// View source over AllGroup with the search filter attached. Its Source and Filter are set
        /// again on each group reload.
        /// </summary>
        private CollectionViewSource _SearchGroup=new CollectionViewSource();
        public CollectionViewSource SearchGroup
        {
            get
            {
                return _SearchGroup;
            }
            set
            {
                Set(ref _SearchGroup, value);
            }
        }



        /// <summary>
        /// Runs on the polling thread. Each raised flag performs one local-pager action and is then
        /// cleared. The go-to-page action uses the page number parsed from User_Goto_page_str.
        /// </summary>
        private void Refresh_List_UI()
        {
            if(DevList_Updae)
            {
                Refresh_Node_List();
                DevList_Updae = false;
            }
            if(DevList_Go_NextPage)
            {
                Next_Page();
                DevList_Go_NextPage = false;
            }
            if (DevList_Go_PrePage)
            {
                Previous_Page();
                DevList_Go_PrePage = false;
            }
            if (DevList_Go_ToPage)
            {
                Goto_Page(_User_Goto_page);
                DevList_Go_ToPage = false;
            }
        }
        /// <summary>
        /// In-memory device cache for the local pager. The edit handler renames entries in it,
        /// deletes remove entries, and logout replaces it with an empty list.
        /// </summary>
        public List<DevDataModel> OriginNodeList = new List<DevDataModel>();
        /// <summary>
        /// Raised from any thread to ask the polling thread to rebuild the local page.
        /// </summary>
        private bool DevList_Updae = false;
        private bool DevList_Go_NextPage = false;
        private bool DevList_Go_PrePage = false;
        private bool DevList_Go_ToPage = false;
        /// <summary>
        /// Substring filter on serial for the local pager; empty shows every cached device.
        /// </summary>
        private string _SearchDevSN = "";
        public string SearchDevSN
        {
            get
            {
                return _SearchDevSN;
            }
            set
            {
                Set(ref _SearchDevSN, value);
            }
        }

        /// <summary>
        /// Moves one page only within 1..TotalPage, so at either end the call does nothing.
        /// Goto_Page likewise ignores numbers outside that range.
        /// </summary>
        private void Next_Page()
        {
            if(Current_page < TotalPage)
            {
                Current_page++;
                Refresh_Node_List();
            }
        }
        private void Previous_Page()
        {
            if (Current_page > 1)
            {
                Current_page--;
                Refresh_Node_List();
            }
        }
        private void Goto_Page(int pageIndex)
        {
            if (pageIndex > 0 && pageIndex <= TotalPage)
            {
                Current_page = pageIndex;
                Refresh_Node_List();
            }
        }
        private int _TotalItemNum = 0;
        public int TotalItemNum
        {
            get
            {
                return _TotalItemNum;
            }
            set
            {
                Set(ref _TotalItemNum, value);
            }
        }
        private int _TotalPage = 0;
        public int TotalPage
        {
            get
            {
                return _TotalPage;
            }
            set
            {
                Set(ref _TotalPage, value);
                RaisePropertyChanged("TotalPage");
            }
        }
        /// <summary>
        /// Number of checked rows on the visible page, recomputed by the check handler and by
        /// IsAllChecked.
        /// </summary>
        private int _IsSelectNum = 0;
        private string _IsSelectNumStr = "0";
        public string IsSelectNumStr
        {
            get
            {
                return _IsSelectNumStr;
            }
            set
            {
                Set(ref _IsSelectNumStr, value);
                RaisePropertyChanged("IsSelectNumStr");
            }
        }

        /// <summary>
        /// Page-size choice for the local pager: 0, 1, 2 and 3 map to 10, 50, 100 and 200 rows.
        /// Each change asks the polling thread to rebuild the page.
        /// </summary>
        private int _ListPageNumIndex = 0;
        public int ListPageNumIndex
        {
            get
            {
                return _ListPageNumIndex;
            }
            set
            {
                Set(ref _ListPageNumIndex, value);
                DevList_Updae = true;
            }
        }
        /// <summary>
        /// 1-based page of the local pager. Next_Page and Previous_Page keep it within
        /// 1..TotalPage.
        /// </summary>
        private int _Current_page = 1;
        public int Current_page
        {
            get
            {
                return _Current_page;
            }
            set
            {
                Set(ref _Current_page, value);
            }
        }
        /// <summary>
        /// Page number parsed from User_Goto_page_str. Text that does not parse gives 0, which
        /// Goto_Page ignores.
        /// </summary>
        private int _User_Goto_page = 1;
        private string _User_Goto_page_str = "";
        public string User_Goto_page_str
        {
            get
            {
                return _User_Goto_page_str;
            }
            set
            {
                Set(ref _User_Goto_page_str, value);
                int.TryParse(_User_Goto_page_str, out _User_Goto_page);
            }
        }

        /// <summary>
        /// Rebuilds the local page: it filters the cache by SearchDevSN, cuts out page Current_page
        /// and recomputes TotalPage. With 23 matches at 10 per page and Current_page 3, it skips 20
        /// rows and shows 3. TotalPage becomes 23 / 10 = 2, plus 1 for the remainder, so 3.
        /// </summary>
        private void Refresh_Node_List()
        {
            try
            {
                var pageNumber = 0;
                ObservableCollection<DevDataModel> _NodeListTemp = new ObservableCollection<DevDataModel>();
                if (SearchDevSN != "")
                {
                    // String.Contains compares ordinally, so the serial match is case-sensitive.
                    _NodeListTemp = new ObservableCollection<DevDataModel>(OriginNodeList.FindAll((item) => { return item.sn.Contains(SearchDevSN); }).ToList());
                }
                else
                {
                    _NodeListTemp = new ObservableCollection<DevDataModel>(OriginNodeList);
                }
                // TotalItemNum counts the whole cache, not the filtered rows.
                TotalItemNum = OriginNodeList.Count;
                switch (ListPageNumIndex)
                {
                    case 0:
                        pageNumber = 10;
                        break;
                    case 1:
                        pageNumber = 50;
                        break;
                    case 2:
                        pageNumber = 100;
                        break;
                    case 3:
                        pageNumber = 200;
                        break;
                }
                // DevList is replaced on the UI dispatcher, while TotalPage below is set at once
                // on the calling thread.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    DevList = new ObservableCollection<DevDataModel>(_NodeListTemp.Skip(pageNumber * (Current_page - 1)).Take(pageNumber).ToList());
                }));

                // TotalPage is rounded up, and 0 matches give 0 pages.
                TotalPage = _NodeListTemp.Count / pageNumber;
                if (_NodeListTemp.Count % pageNumber != 0)
                    TotalPage++;
            }
            catch (Exception ex)
            {
                string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
            }
        }

        /// <summary>
        /// Rows of the visible page, whichever pager produced them. Checks, moves, shares and
        /// multi-deletes all act on these rows.
        /// </summary>
        private ObservableCollection<DevDataModel> _DevList = new ObservableCollection<DevDataModel>();
        public ObservableCollection<DevDataModel> DevList
        {
            get
            {
                return _DevList;
            }
            set
            {
                Set(ref _DevList, value);
                RaisePropertyChanged("DevList");
            }
        }

        private bool _IsAllChecked = false;
        /// <summary>
        /// Setting this gives every visible row the same check state. The count becomes the number
        /// of rows when set and 0 when cleared, so 10 checked rows give "10".
        /// </summary>
        public bool IsAllChecked
        {
            get
            {
                return _IsAllChecked;
            }
            set
            {
                Set(ref _IsAllChecked, value);
                _IsSelectNum = 0;
                foreach (DevDataModel model in DevList)
                {
                    model.isChecked = IsAllChecked;
                    if(IsAllChecked)
                    {
                        _IsSelectNum++;
                    }
                }
                IsSelectNumStr = _IsSelectNum.ToString();
            }
        }

        private bool _Busy_Show = false;
        /// <summary>
        /// Default text of the list busy mask, used until dev_list_mask_start supplies one.
        /// </summary>
        private string _Busy_ShowText = "请稍候...";
        public bool Busy_Show
        {
            get
            {
                return _Busy_Show;
            }
            set
            {
                Set(ref _Busy_Show, value);
                RaisePropertyChanged("Busy_Show");
            }
        }
        public string Busy_ShowText
        {
            get
            {
                return _Busy_ShowText;
            }
            set
            {
                Set(ref _Busy_ShowText, value);
                RaisePropertyChanged("Busy_ShowText");
            }
        }

        /// <summary>
        /// Empty means no one is logged in: searches skip their request, and the MQTT reconnect
        /// prompt does not reconnect.
        /// </summary>
        private string _Username = "";

        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                Set(ref _Username, value);
                RaisePropertyChanged("Username");
            }
        }

        private bool _IsOnline = false;
        public bool IsOnline
        {
            get
            {
                return _IsOnline;
            }
            set
            {
                Set(ref _IsOnline, value);
                RaisePropertyChanged("IsOnline");
            }
        }
        private bool _IsOffline = false;
        public bool IsOffline
        {
            get
            {
                return _IsOffline;
            }
            set
            {
                Set(ref _IsOffline, value);
                RaisePropertyChanged("IsOffline");
            }
        }

        /// <summary>
        /// 0 selects zh-cn and 1 en-us. Any other value leaves the culture text empty and keeps the
        /// previous local dictionary path.
        /// </summary>
        private int language_use = 0;
        /// <summary>
        /// Local copy of the selected language's strings, read for every message box and notice. It
        /// starts empty, so lookups before the first language change return null.
        /// </summary>
        ResourceDictionary myresourcedictionary = new ResourceDictionary();
        private string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        /// <summary>
        /// Switches the application's language. The new dictionary is merged first and every other
        /// Langs dictionary is removed afterwards, so the application is not left without a
        /// language dictionary during the swap. Finally the local string dictionary is rebuilt from
        /// lang_use_path.
        /// </summary>
        private void Language_Change()
        {
            try
            {
                string requestedCulture = "";
                switch (language_use)
                {
                    case 0:
                        requestedCulture = "zh-cn";
                        lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
                        break;
                    case 1:
                        requestedCulture = "en-us";
                        lang_use_path = "/IOTClient;component/Langs/en-us.xaml";
                        break;
                    default:
                        break;
                }
                // The pack URI points at the culture's XAML file inside the IOTClient assembly.
                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml");

                // Only merged dictionaries whose source contains "Langs" are treated as language
                // dictionaries. The new one is added only when none of them is already for the
                // requested culture.
                List<ResourceDictionary> dictList = System.Windows.Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();

                if (!dictList.Exists((x) => x.Source.OriginalString.Contains(requestedCulture)))
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(dict);
                }
                for (int i = dictList.Count() - 1; i >= 0; i--)
                {
                    ResourceDictionary item = dictList[i];
                    if (item.Source.OriginalString != dict.Source.OriginalString)
                    {
                        System.Windows.Application.Current.Resources.MergedDictionaries.Remove(item);
                    }
                }
                // The local dictionary is loaded from lang_use_path, which for 0 and 1 names the
                // same file as the merged dictionary.
                myresourcedictionary = new ResourceDictionary();
                myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);

            }
            catch (Exception ex)
            {
                Reset_ALL_Cmd();
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                    AduMessageBox.Show(ex.Message, MessageStr, MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                }));
            }
        }

        /// <summary>
        /// MQTT broker host comes from settings; 1883 is the standard port for unencrypted MQTT.
        /// </summary>
        private string servertext = Properties.Settings.Default.mqttServer;
        private int server_port = 1883;
        private string mqtt_username = "<mqtt-username>";
        private string mqtt_password = "<mqtt-password>";
        private string subTongPei = "client/device/eg8000/#";
        
        


        /// <summary>
        /// mqtt_run keeps the MQTT loop alive and is cleared on logout. reConnect asks the loop to
        /// connect again; the reconnect prompt and failed publishes or subscribes set it. reSub
        /// asks the loop to resubscribe to every topic in mqttSubList; each connect and each
        /// remote-open request set it.
        /// </summary>
        public bool mqtt_run = true;
        public bool reConnect = false;
        public bool reSub = false;

        /// <summary>
        /// Connects with MQTT 3.1.1, the user name as client id and a 60 s keepalive. It then loops
        /// until mqtt_run is cleared, handling a ping about every 60000 passes, requested
        /// reconnects, one queued publish per pass, trimming of received payloads, and
        /// resubscription. Both ways out throw a message that the catch forwards to
        /// show_err_dialog.
        /// </summary>
        private void Mqtt_Start()
        {
            try
            {
                mqtt_run = true;

                MqttClientFactory factory = new MqttClientFactory();
                MqttClientOptions options = new MqttClientOptionsBuilder()
                        .WithTcpServer(servertext, server_port)
                        .WithProtocolVersion(MqttProtocolVersion.V311)
                        .WithClientId(Username)
                        .WithCredentials(mqtt_username, mqtt_password)
                        .WithKeepAlivePeriod(TimeSpan.FromSeconds(60))
                        .Build();
                mqttClient = factory.CreateMqttClient();

                mqttClient.DisconnectedAsync += MqttClient_DisconnectedAsync;
                mqttClient.ConnectedAsync += MqttClient_ConnectedAsync;
                mqttClient.ApplicationMessageReceivedAsync += MqttClient_ApplicationMessageReceivedAsync;

                // waitTimeout is not changed in the loop, so 0 % 1000 == 0 holds and every pass
                // attempts a connect. A failed attempt sleeps 10 ms.
                int waitTimeout = 0;
                int pingTimer = 0;

                while (!mqttClient.IsConnected && mqtt_run)
                {                    
                    try
                    {
                        if (waitTimeout % 1000 == 0)
                        {                            
                            // Wait blocks the MQTT thread until the connect finishes or throws.
                            Task t = mqttClient.ConnectAsync(options, CancellationToken.None);
                            t.Wait();
                        }
                    }
                    catch
                    {
                        Thread.Sleep(10);
                    }                    
                }
                // A logout before the first connect ends the method here.
                if (!mqtt_run)
                {
                    throw new Exception("mqtt con end");
                }
                while (mqtt_run)
                {
                    // pingTimer counts loop passes, each with a 1 ms sleep, so a ping goes out
                    // after more than 60000 passes. A failed ping shows the reconnect prompt; a
                    // successful one clears any pending reconnect request.
                    if (pingTimer > 60000)
                    {
                        pingTimer = 0;
                        try
                        {
                            mqttClient.PingAsync().Wait();
                            reConnect = false;
                        }
                        catch
                        {
                            Messenger.Default.Send<string>("", ViewMessengers.ViewMessenger.user_mqtt_dic);
                        }
                    }
                    // A successful connect clears the request, and a failure leaves it set so the
                    // next pass tries again.
                    if (reConnect)
                    {
                        if (mqttClient.IsConnected)
                        {
                            reConnect = false;
                        }
                        try
                        {
                            Task t = mqttClient.ConnectAsync(options, CancellationToken.None);
                            t.Wait();
                            reConnect = false;
                        }
                        catch                        
                        {
                        }
                    }
                    // One message is published per pass, oldest first. The head is removed whether
                    // or not the publish worked, so a failed message is not resent; the failure
                    // only requests a reconnect.
                    if (mqttSend.Count > 0)
                    {
                        // The message uses the queued topic and bytes, with the builder's default
                        // settings for everything else.
                        var msgBuilder = new MqttApplicationMessageBuilder().WithTopic(mqttSend[0].topic).WithPayload(mqttSend[0].send).Build();
                        try
                        {
                            Task t = mqttClient.PublishAsync(msgBuilder, CancellationToken.None);
                            t.Wait();
                        }
                        catch
                        {
                            reConnect = true;
                        }
                        lock (mqttSend) mqttSend.Remove(mqttSend[0]);
                    }
                    // While 10 or more payloads are queued, one oldest payload is dropped per
                    // pass.
                    lock (mqttRecv) if (mqttRecv.Count >= 10)
                    {
                        mqttRecv.Remove(mqttRecv[0]);
                    }
                    // All topics in mqttSubList are subscribed again in one request. After a
                    // failure reSub stays set, so the next pass retries along with the reconnect.
                    if (reSub)
                    {
                        var topicFilters = new List<MqttTopicFilter>();
                        lock (mqttSubList) foreach (var item in mqttSubList)
                        {
                            topicFilters.Add(new MqttTopicFilter { Topic = item });
                        }
                        MqttClientSubscribeOptions subOptions = new MqttClientSubscribeOptions();
                        subOptions.TopicFilters = topicFilters;
                        try
                        {
                            mqttClient.SubscribeAsync(subOptions, CancellationToken.None).Wait();
                            reSub = false;
                        }
                        catch
                        {
                            reConnect = true;
                        }
                    }
                    pingTimer++;
                    Thread.Sleep(1);
                }
                // After logout the client disconnects and is disposed before the end message is
                // thrown.
                if (mqttClient != null)
                {
                    mqttClient.DisconnectAsync().Wait();
                    mqttClient.Dispose();
                }
                throw new Exception("mqtt normal end");
            }//try
            catch (Exception ex)
            {
                // Both normal exits arrive here as well as real errors, so the error dialog shows
                // after every end of the loop.
                Messenger.Default.Send<string>(ex.Message, ViewMessengers.ViewMessenger.show_err_dialog);
            }
        }


        /// <summary>
        /// Topics to subscribe. Remote-open requests add each device's up topic, and nothing here
        /// removes them.
        /// </summary>
        private List<string> mqttSubList = new List<string>();
        /// <summary>
        /// Raw payloads received on any subscribed topic, oldest first, shared with the remote-open
        /// waits.
        /// </summary>
        private List<byte[]> mqttRecv = new List<byte[]>();
        /// <summary>
        /// Outgoing messages queued by TimerUp and the remote-open handlers and published by the
        /// MQTT loop.
        /// </summary>
        private List<MyMqttSend> mqttSend = new List<MyMqttSend>();


        /// <summary>
        /// Runs in the MQTT client's callback. The payload sequence is copied into a new byte array
        /// with ToArray and added under the lock.
        /// </summary>
        private Task MqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
        {
            lock (mqttRecv) mqttRecv.Add(arg.ApplicationMessage.Payload.ToArray());
            return Task.CompletedTask;
        }
       
        /// <summary>
        /// Each successful connect, reconnects included, asks the loop to resubscribe every known
        /// topic.
        /// </summary>
        private Task MqttClient_ConnectedAsync(MqttClientConnectedEventArgs arg)
        {
            reSub = true;
            
            return Task.CompletedTask;
        }

        private bool show_user_mqtt_dic = false;
        /// <summary>
        /// A drop while the client should still run shows the reconnect prompt unless one is
        /// already open. A disconnect during logout, when mqtt_run is false, is silent.
        /// </summary>
        private Task MqttClient_DisconnectedAsync(MqttClientDisconnectedEventArgs arg)
        {
            if(mqtt_run)
            {
                if(!show_user_mqtt_dic)
                {
                    Messenger.Default.Send<string>("", ViewMessengers.ViewMessenger.user_mqtt_dic);
                }
            }
            return Task.CompletedTask;
        }
    }
}
