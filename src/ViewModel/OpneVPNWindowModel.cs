/*
 * Drives a single OpenVPN client connection for a device chosen elsewhere in the UI, and shows the
 * connection's log. Other views talk to it through MVVM Light messenger tokens and the UserClick
 * command, and both of these only set flags. A background worker started in the constructor polls
 * those flags about every millisecond and, in a fixed order, toggles the connection, clears the
 * log, checks and prepares the OpenVPN installation and config, and waits for a launched
 * installer. Preparing the environment rewrites the remote line of the bundled client.ovpn, copies
 * it and the certificates into OpenVPN's config directory, and builds the connection. Log lines
 * and state changes from that connection flow back into the rich text box and the button image.
 * Dialogs and log writes are posted to the UI dispatcher, and their text comes from the language
 * dictionary loaded by Language_Change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using OpenVPNUtils;
using OpenVPNUtils.States;
using Microsoft.VisualBasic;
using System.Runtime.InteropServices;
using System.Windows;
using Newtonsoft.Json;
using System.IO;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IOTClient.DataModels;
using IOTClient.ViewMessengers;
using IOTClient.DispatcherHelper;
using System.Data;
using System.Windows.Threading;


namespace IOTClient.ViewModel
{
    /// <summary>
    /// All state is kept in plain fields shared by the UI thread, the messenger callbacks and the
    /// worker thread. The bool fields act as one-shot requests that the worker clears once it has
    /// handled them.
    /// </summary>
    public class OpneVPNWindowModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// faterWindow and mainWindow are both filled from the user_main_window_owner message.
        /// Error dialogs use one or the other as their owner.
        /// </summary>
        private Window faterWindow;
        private Window mainWindow;
        private Thread thread_RealTime_CheckUserCMD;
        /// <summary>
        /// Stays null until an environment check succeeds and OpenVPN_Init builds the connection.
        /// Each later successful check replaces it with a new object.
        /// </summary>
        private OpenVPNUtils.Connection m_vpn;
        private string m_file;
        private string m_bin;
        /// <summary>
        /// Not assigned anywhere in this class, so 0 is passed to the connection. m_smartCard
        /// likewise stays false.
        /// </summary>
        private int m_dbglevel; 
        /// <summary>
        /// Set by the userRichTextBox message. addLog skips logging while this is null.
        /// </summary>
        public System.Windows.Controls.RichTextBox logrichTextBox;
        /// <summary>
        /// Starts at the enum's default value. setState compares against it, so the button changes
        /// only on a real state transition.
        /// </summary>
        private VPNConnectionState lastConnectionState;

        /// <summary>
        /// The worker starts before the handlers are registered and before the dispatcher helper is
        /// initialized. Every request flag starts false, so the worker posts nothing to the
        /// dispatcher until a message or a click sets one.
        /// </summary>
        public OpneVPNWindowModel()
        {
            RealTime_CheckUserCMD_Thread_Init();
            Sub_View_Messenger();
            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.Initialize();
        }

        /// <summary>
        /// Win32 imports for finding windows, sending them messages and bringing a window to the
        /// foreground.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, uint hwndChildAfter, string lpszClass, string lpszWindow);
        //定义SendMessage函数
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int SendMessage(IntPtr hwnd, uint wMsg, int wParam, int lParam);
        //定义SetForegroundWindow函数设置活动窗口
        [DllImport("user32.dll", SetLastError = true)]
        static extern void SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// The device whose frpAddr and vpnPort are written into the config, and which is sent with
        /// the remote-open request. Each user_vpn_single_dev message replaces it.
        /// </summary>
        private DevDataModel devDataModel = new DevDataModel();

        /// <summary>
        /// Both the connect and the disconnect button set this flag. Connect_To_Des_OpenVPN_Server
        /// chooses the action from the current connection state and then resets the flag.
        /// </summary>
        private bool connect_vpn = false;
        private bool m_smartCard = false;

        private bool clear_log = false;

        private bool _Busy_Show = false;
        private string _Busy_Show_Text = "";
        /// <summary>
        /// Reply to the remote-open request: 0 means pending, 1 success and 2 failure. The
        /// user_open_remote_ret handler sets it.
        /// </summary>
        private int open_remote_ret = 0;

        /// <summary>
        /// Requests for the worker: the first rebuilds the environment, and the second waits for a
        /// launched installer to finish.
        /// </summary>
        private bool check_openvpn_environment = false;
        private bool check_user_install_OpenVPN = false;

        private string _VPN_EXE_Path = "";
        private string _VPN_Config_Path = "";

        private string _Connect_Btn_Source = "/IOTClient;component/Resources/connect.png";
        private string _Connect_Btn_Tip = "连接";

        /// <summary>
        /// Stays empty until Language_Change loads a language file, so lookups such as Lang_Tips
        /// yield null text before the first user_change_lang message.
        /// </summary>
        private ResourceDictionary myresourcedictionary = new ResourceDictionary();
        private string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        /// <summary>
        /// 0 selects zh-cn and 1 selects en-us in Language_Change. Any other value leaves the
        /// language path unchanged.
        /// </summary>
        private int language_use = 0;

        private void Sub_View_Messenger()
        {
            // Selecting a device stores it and asks the worker to rebuild the environment and
            // clear the log on its next pass. Nothing connects at this point.
            Messenger.Default.Register<DevDataModel>(this, ViewMessenger.user_vpn_single_dev, (x) =>
            {
                devDataModel = x;
                check_openvpn_environment = true;
                clear_log = true;
            });
            // Runs on the sender's thread. If no connection has been built yet it does nothing,
            // and it disconnects only from CONNECTED or CONNECTING.
            Messenger.Default.Register<string>(this, ViewMessenger.user_close_vpn_single_dev, (x) =>
            {
                if (m_vpn == null) return;
                VPNConnectionState vpn_state = m_vpn.State.CreateSnapshot().ConnectionState;
                if (vpn_state == VPNConnectionState.CONNECTED || vpn_state == VPNConnectionState.CONNECTING)
                {
                    m_vpn.Disconnect();
                }
            }); 
            Messenger.Default.Register<System.Windows.Controls.RichTextBox>(this, ViewMessenger.userRichTextBox, (x) => { logrichTextBox = x; });
            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, (x) => { language_use = x; Language_Change(); });
            // Both handlers use the same token, so one message sets faterWindow and mainWindow to
            // the same window.
            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, (x) => { faterWindow = x; });
            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, (x) => { mainWindow = x; });
            // Maps the bool reply onto open_remote_ret, which the wait loop in
            // Connect_To_Des_OpenVPN_Server polls.
            Messenger.Default.Register<bool>(this, ViewMessenger.user_open_remote_ret, (x) => { if (x) { open_remote_ret = 1; } else { open_remote_ret = 2; } });
        }

        //用户按键
        public ICommand UserClick => new RelayCommand<string>((e) =>
        {
            // The expression-bodied property builds a new RelayCommand each time it is read. Each
            // button only raises a flag for the worker. Connect and disconnect share one flag
            // because the action is decided later from the connection state. Unknown parameters
            // are ignored.
            switch (e)
            {
                case "connect":
                    connect_vpn = true;
                    break;
                case "disconnect":
                    connect_vpn = true;
                    break;
                case "clearlog":
                    clear_log = true;
                    break;
                default: break;
            }
        }, false);

        /// <summary>
        /// A background thread, so it does not keep the process alive after the UI closes.
        /// </summary>
        private void RealTime_CheckUserCMD_Thread_Init()
        {
            thread_RealTime_CheckUserCMD = new Thread(new ThreadStart(() => RealTime_CheckUserCMD()));
            thread_RealTime_CheckUserCMD.SetApartmentState(ApartmentState.STA);
            thread_RealTime_CheckUserCMD.IsBackground = true;
            thread_RealTime_CheckUserCMD.Start();
        }
        /// <summary>
        /// Each pass runs the four handlers in a fixed order. A handler that blocks, such as the
        /// remote wait of up to 20 seconds or the installer wait, delays all the others. The 1 ms
        /// sleep yields the CPU between polls.
        /// </summary>
        public void RealTime_CheckUserCMD()
        {
            while (true)
            {
                Connect_To_Des_OpenVPN_Server();
                User_Clear_Log();
                Check_OpenVPN_Environment();
                Check_User_Install_OpenVPN();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Parameterless delegate that wraps every block posted to the UI dispatcher.
        /// </summary>
        private delegate void MethodInvoker();//没有参数的委托

        /// <summary>
        /// Receives each log line from the connection on the library's thread and posts the write
        /// to the UI thread. Errors inside the posted block are swallowed.
        /// </summary>
        private void addLog(object sender, LogEventArgs e)
        {
            // This null check runs on the caller's thread, before the write is posted.
            if (logrichTextBox != null)
            {
                string str = e.Message;
                str = str.Insert(0, Environment.NewLine);
                // Replaces every occurrence of OpenVPN with IOTClient, ignoring case, starting at
                // the first character; -1 means there is no limit on replacements. For example,
                // "openvpn started" becomes a newline followed by "IOTClient started".
                str = Strings.Replace(str, "OpenVPN", "IOTClient", 1, -1, Microsoft.VisualBasic.CompareMethod.Text);
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                new MethodInvoker(
                    delegate ()
                    {
                        try
                        {
                            // An empty range at the end of the document. Setting its Text appends
                            // the line, and the range then covers just that text, so the colour
                            // applies only to the new line.
                            TextRange textRange = new TextRange(logrichTextBox.Document.ContentEnd, logrichTextBox.Document.ContentEnd);
                            textRange.Text = str;
                            SolidColorBrush foreground = new SolidColorBrush(Color.FromRgb(50, 108, 243));

                            // INFO is shown in blue, PROCESS in green, WARNING in orange, and any
                            // other type in dark gray.
                            switch (e.MessageType)
                            {
                                case LogType.INFO:
                                    foreground = new SolidColorBrush(Color.FromRgb(50, 108, 243));
                                    break;
                                case LogType.PROCESS:
                                    foreground = new SolidColorBrush(Color.FromRgb(46, 214, 109));
                                    break;
                                case LogType.WARNING:
                                    foreground = new SolidColorBrush(Color.FromRgb(208, 95, 0));
                                    break;
                                default:
                                    foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                                    break;
                            }

                            textRange.ApplyPropertyValue(TextElement.ForegroundProperty, foreground);
                            logrichTextBox.ScrollToEnd();
                            // Once the whole document, including the line just added, exceeds
                            // 1048576 characters, every block is dropped and logging starts again
                            // from an empty box.
                            TextRange textRange1 = new TextRange(logrichTextBox.Document.ContentStart, logrichTextBox.Document.ContentEnd);
                            if (textRange1.Text.Length > 1048576)
                            {
                                FlowDocument fd = logrichTextBox.Document;
                                fd.Blocks.Clear();
                            }
                        }
                        catch
                        {
                        }
                    }));
            }
        }

        /// <summary>
        /// m_file points to client.ovpn in OpenVPN's own config directory, the copy made in
        /// Check_OpenVPN_Environment. Call this only after VPN_Config_Path has been set there. Each call
        /// builds a new connection object and subscribes to its state changes.
        /// </summary>
        private void OpenVPN_Init()
        {
            try
            {
                m_bin = VPN_EXE_Path;
                m_file = VPN_Config_Path + "\\client.ovpn";
                // The library calls addLog for each log line. It also receives the debug level and
                // smart-card flag from the fields above.
                m_vpn = new OpenVPNUtils.UserSpaceConnection(m_bin, m_file, new EventHandler<LogEventArgs>(addLog), m_dbglevel, m_smartCard);
                // Each new connection gets its own subscription, and the handler updates the
                // button image through setState.
                m_vpn.State.StateChanged += new EventHandler<StateChangedEventArgs>(State_StateChanged);
            }
            catch (Exception ex)
            {
                // Construction errors appear in a warning dialog owned by mainWindow.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            string dialog_text = myresourcedictionary["Lang_Tips"] as string;

                            IOTClient.Controls.Metro.AduMessageBox.Show(ex.Message, dialog_text, MessageBoxButton.OK, MessageBoxImage.Warning, mainWindow);
                        }));
            }
        }

        /// <summary>
        /// Runs on whichever thread the connection raises the event from. Only the new snapshot is
        /// used.
        /// </summary>
        private void State_StateChanged(object sender, OpenVPNUtils.States.StateChangedEventArgs e)
        {
            setState(e.NewState);
        }

        /// <summary>
        /// Written from the worker thread around the remote-open wait. Set raises PropertyChanged
        /// only when the value changes, while the extra RaisePropertyChanged notifies even when the
        /// value is the same.
        /// </summary>
        public bool Busy_Show
        {
            get => _Busy_Show;
            set
            {
                Set(ref _Busy_Show, value);
                RaisePropertyChanged("Busy_Show");
            }
        }

        public string Busy_Show_Text
        {
            get => _Busy_Show_Text;
            set
            {
                Set(ref _Busy_Show_Text, value);
                RaisePropertyChanged("Busy_Show_Text");
            }
        }

        /// <summary>
        /// The disconnect icon is shown for CONNECTING, CONNECTED and DISCONNECTING. The connect
        /// icon is shown for DISCONNECTED, DISCONNECTING_WAITING and any other state.
        /// </summary>
        private void setState(StateSnapshot ss)
        {
            // A repeated state leaves the button unchanged. For example, two CONNECTED snapshots
            // in a row set the image only once.
            if (ss.ConnectionState != lastConnectionState)
            {
                lastConnectionState = ss.ConnectionState;
                switch (ss.ConnectionState)
                {
                    case VPNConnectionState.DISCONNECTING:
                        Connect_Btn_Source = "/IOTClient;component/Resources/disconnect.png";
                        break;
                    case VPNConnectionState.CONNECTED:
                        Connect_Btn_Source = "/IOTClient;component/Resources/disconnect.png";
                        break;
                    case VPNConnectionState.DISCONNECTED:
                        Connect_Btn_Source = "/IOTClient;component/Resources/connect.png";
                        break;
                    case VPNConnectionState.CONNECTING:
                        Connect_Btn_Source = "/IOTClient;component/Resources/disconnect.png";
                        break;
                    case VPNConnectionState.DISCONNECTING_WAITING:
                    default:
                        Connect_Btn_Source = "/IOTClient;component/Resources/connect.png";
                        break;
                }
            }
        }


        /// <summary>
        /// Handles one connect or disconnect request per set flag. A connect first asks another
        /// view to open remote access for the device and connects only after a successful reply.
        /// </summary>
        private void Connect_To_Des_OpenVPN_Server()
        {
            try
            {
                if (connect_vpn)
                {
                    // If no connection has been built yet, m_vpn is null and this line throws. The
                    // catch then clears the flag and shows the exception text.
                    VPNConnectionState vpn_state = m_vpn.State.CreateSnapshot().ConnectionState;
                    if (vpn_state == VPNConnectionState.CONNECTED || vpn_state == VPNConnectionState.CONNECTING)
                    {
                        // CONNECTED and CONNECTING lead to a disconnect. DISCONNECTING takes
                        // neither branch, so the request only clears the flag.
                        m_vpn.Disconnect();
                    }
                    else if (vpn_state == VPNConnectionState.DISCONNECTED || vpn_state == VPNConnectionState.DISCONNECTING_WAITING)
                    {
                        //连接VPN

                        Busy_Show = true;
                        // MessageStr is read here because the failure dialog below uses it as its
                        // title.
                        string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                        string MessageStr1 = myresourcedictionary["Lang_Enabling_remote"] as string;
                        Busy_Show_Text = MessageStr1;

                        // Asks another view to open remote access for the device. The reply
                        // arrives through the user_open_remote_ret handler.
                        Messenger.Default.Send<DevDataModel>(devDataModel, ViewMessenger.user_open_remote_req);
                        // 200 steps of 100 ms each, so the worker waits about 20 seconds for a
                        // reply before giving up.
                        int max_wait_time = 200;
                        open_remote_ret = 0;
                        while (open_remote_ret == 0 && max_wait_time > 0)
                        {
                            Thread.Sleep(100);
                            max_wait_time--;
                        }
                        // The busy indicator is hidden whether the wait ended with a reply or with
                        // a timeout.
                        Busy_Show = false;

                        // A timeout or an explicit failure (2) ends the attempt without
                        // connecting; only a success (1), even one in the last wait step,
                        // connects. The dialog is posted to the UI thread and the worker moves
                        // on.
                        if (open_remote_ret != 1)
                        {
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                            new MethodInvoker(
                                delegate ()
                                {
                                    MessageStr1 = myresourcedictionary["Lang_Enable_remote_failed"] as string;
                                    IOTClient.Controls.Metro.AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                }));
                            //远程端开启远程失败
                        }
                        else
                        {
                            //开启远程成功
                            m_vpn.Connect();
                        }



                    }
                    // Cleared after handling, so one request leads to one action.
                    connect_vpn = false;
                }
            }
            catch (Exception ex)
            {
                // Clearing the flag here stops the same failing request from running again on
                // every pass.
                connect_vpn = false;
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            string dialog_text = myresourcedictionary["Lang_Tips"] as string;

                            IOTClient.Controls.Metro.AduMessageBox.Show(ex.Message, dialog_text, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                        }));
            }
        }

        private void User_Clear_Log()
        {
            try
            {
                if (clear_log)
                {
                    // The clearing runs later on the UI thread, and this try covers only posting
                    // it. The flag is reset right after the post, so one request clears the log
                    // once.
                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            FlowDocument fd = logrichTextBox.Document;
                            fd.Blocks.Clear();
                        }));
                    clear_log = false;
                }
            }
            catch (Exception ex)
            {
                clear_log = false;
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            string dialog_text = myresourcedictionary["Lang_Tips"] as string;

                            IOTClient.Controls.Metro.AduMessageBox.Show(ex.Message, dialog_text, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                        }));
            }
        }

        /// <summary>
        /// Finds the OpenVPN executable, points the bundled config at the current device, copies
        /// the config into OpenVPN's config directory and builds the connection. If OpenVPN is
        /// missing or damaged, it offers to run the bundled installer instead.
        /// </summary>
        private void Check_OpenVPN_Environment()
        {
            try
            {
                if (check_openvpn_environment)
                {
                    // Cleared first, so a failure further down is not retried on every pass. A new
                    // device message or a finished install sets it again.
                    check_openvpn_environment = false;
                    // Shows a mask over the device list with the localized checking text. The
                    // exits below send dev_list_mask_end, and the dialog paths send it from their
                    // UI-thread callback.
                    Messenger.Default.Send<string>(myresourcedictionary["Lang_Cehck_OpenVPN"] as string, ViewMessenger.dev_list_mask_start);//就绪
                    string openvpn_exe_path = OpenVPNUtils.UtilsHelper.LocateOpenVPN();

                    // A null result from LocateOpenVPN means no OpenVPN install was found.
                    if (openvpn_exe_path == null)
                    {
                        //OpenVPN不存在，是否安装，不安装返回///////////////////////////////////
                        string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                        string MessageStr1 = myresourcedictionary["Lang_OpenVPN_is_not_detected_Exe_do_you_want_to_install_OpenVPN"] as string;
                        MessageBoxResult userConfirm = MessageBoxResult.No;

                        // The question is posted and the worker returns at once, and userConfirm
                        // is set only inside the callback. Answering Yes launches the bundled
                        // installer and sets check_user_install_OpenVPN, so the worker waits for
                        // the installer on a later pass.
                        DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                            new MethodInvoker(
                                delegate ()
                                {
                                    userConfirm = IOTClient.Controls.Metro.AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                    if (userConfirm == MessageBoxResult.Yes)
                                    {
                                        Process.Start(System.Windows.Forms.Application.StartupPath + "\\OpenVPN-install-flie\\openvpn-install-2.4.8-I602-Win10.exe");
                                        check_user_install_OpenVPN = true;
                                        Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪
                                    }
                                    else
                                    {
                                        Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪
                                    }
                                }));
                        return;
                    }
                    else
                    {
                        //存在，修改配置文件
                        VPN_EXE_Path = openvpn_exe_path;
                        // The bundled config folder next to the executable holds the template
                        // client.ovpn and the certificate and key files copied below.
                        string app_path = System.Windows.Forms.Application.StartupPath + "\\OpenVPN-install-flie\\config";
                        StreamReader sr = new StreamReader(app_path + "\\client.ovpn");
                        string client_ovpn_str = sr.ReadToEnd();
                        sr.Close();
                        // Replaces the text from the first "remote" up to the next "#" with the
                        // device's address and port. For "remote old 100 # main", sub_string
                        // becomes "remote old 100 " and is replaced by "remote " + frpAddr + " " +
                        // vpnPort + " ", which leaves "# main" in place. If no "#" follows, index1
                        // is -1, Substring throws and the catch reports the error.
                        int index = client_ovpn_str.IndexOf("remote");
                        string sub_string = client_ovpn_str.Substring(index);
                        int index1 = sub_string.IndexOf("#");
                        // sub_string already starts with "remote", so this IndexOf always yields
                        // 0.
                        index = sub_string.IndexOf("remote");
                        sub_string = sub_string.Substring(index, index1 - index);
                        // Replace changes every occurrence of sub_string in the file, not only the
                        // first one.
                        client_ovpn_str = client_ovpn_str.Replace(sub_string, "remote " + devDataModel.frpAddr + " " + devDataModel.vpnPort.ToString() + " ");
                        // The template itself is overwritten, so the next check finds the
                        // rewritten line, which still ends before the same "#", and replaces it
                        // again.
                        StreamWriter sw = new StreamWriter(app_path + "\\client.ovpn", false);
                        sw.WriteLine(client_ovpn_str);
                        sw.Close();

                        // Finds OpenVPN's own config directory for this executable. A null result
                        // is treated as a damaged install.
                        string openvpn_config_dir = OpenVPNUtils.UtilsHelper.LocateOpenVPNConfigDir(openvpn_exe_path);

                        if (openvpn_config_dir == null)
                        {
                            //目录异常，是否安装，不安装返回///////////////////////////////////
                            string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                            string MessageStr1 = myresourcedictionary["Lang_OpenVPN_environment_is_damaged_Do_you_want_to_reinstall_it"] as string;
                            MessageBoxResult userConfirm = MessageBoxResult.No;
                            // Follows the same post-and-return pattern as above, with mainWindow
                            // as the owner. Errors inside the callback are swallowed.
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                new MethodInvoker(
                                    delegate ()
                                    {
                                        try
                                        {
                                            userConfirm = IOTClient.Controls.Metro.AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Warning, mainWindow);
                                            if (userConfirm == MessageBoxResult.Yes)
                                            {
                                                Process.Start(System.Windows.Forms.Application.StartupPath + "\\OpenVPN-install-flie\\openvpn-install-2.4.8-I602-Win10.exe");
                                                check_user_install_OpenVPN = true;
                                                Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪
                                            }
                                            else
                                            {
                                                Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }));
                            return;
                        }
                        else
                        {
                            //目录OK
                            System.IO.File.Copy(app_path + "\\client.ovpn", openvpn_config_dir + "\\client.ovpn", true);
                            System.IO.File.Copy(app_path + "\\ca.crt", openvpn_config_dir + "\\ca.crt", true);
                            System.IO.File.Copy(app_path + "\\client.crt", openvpn_config_dir + "\\client.crt", true);
                            System.IO.File.Copy(app_path + "\\client.key", openvpn_config_dir + "\\client.key", true);

                            // VPN_Config_Path must be set before OpenVPN_Init runs, because
                            // OpenVPN_Init builds m_file from it.
                            VPN_Config_Path = openvpn_config_dir;
                            OpenVPN_Init();
                            // Tells other views that detection succeeded.
                            Messenger.Default.Send<string>("", ViewMessenger.dev_openvpn_decete_result);//解析成功

                            check_openvpn_environment = false;
                            Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Removes the list mask so the list stays usable after a failure, then reports the
                // exception text.
                Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            string dialog_text = myresourcedictionary["Lang_Tips"] as string;

                            IOTClient.Controls.Metro.AduMessageBox.Show(ex.Message, dialog_text, MessageBoxButton.OK, MessageBoxImage.Warning, mainWindow);
                        }));
            }
        }


        //检测OpenVPN//为单个设备检测OpenVPN
        private void OpenVPN_Detect(DevDataModel dev)
        {
            // Runs the same steps as Check_OpenVPN_Environment for a device passed in directly,
            // but the missing-OpenVPN question is shown on the calling thread instead of being
            // posted, and no list-mask messages are sent.
            try
            {
                //检测VPN环境///////////////////////////////////
                string openvpn_exe_path = OpenVPNUtils.UtilsHelper.LocateOpenVPN();

                if (openvpn_exe_path == null)
                {
                    //OpenVPN不存在，是否安装，不安装返回///////////////////////////////////
                    string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                    string MessageStr1 = myresourcedictionary["Lang_OpenVPN_is_not_detected_Exe_do_you_want_to_install_OpenVPN"] as string;
                    MessageBoxResult userConfirm = MessageBoxResult.No;
                    userConfirm = IOTClient.Controls.Metro.AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (userConfirm == MessageBoxResult.Yes)
                    {
                        Process.Start(System.Windows.Forms.Application.StartupPath + "\\OpenVPN-install-flie\\openvpn-install-2.4.8-I602-Win10.exe");
                        check_user_install_OpenVPN = true;
                        return;
                    }
                    return;
                }
                else
                {
                    //存在，修改配置文件
                    VPN_EXE_Path = openvpn_exe_path;
                    string app_path = System.Windows.Forms.Application.StartupPath + "\\OpenVPN-install-flie\\config";
                    StreamReader sr = new StreamReader(app_path + "\\client.ovpn");
                    string client_ovpn_str = sr.ReadToEnd();
                    sr.Close();
                    int index = client_ovpn_str.IndexOf("remote");
                    string sub_string = client_ovpn_str.Substring(index);
                    int index1 = sub_string.IndexOf("#");
                    index = sub_string.IndexOf("remote");
                    sub_string = sub_string.Substring(index, index1 - index);
                    client_ovpn_str = client_ovpn_str.Replace(sub_string, "remote " + dev.frpAddr + " " + dev.vpnPort.ToString() + " ");
                    StreamWriter sw = new StreamWriter(app_path + "\\client.ovpn", false);
                    sw.WriteLine(client_ovpn_str);
                    sw.Close();

                    string openvpn_config_dir = OpenVPNUtils.UtilsHelper.LocateOpenVPNConfigDir(openvpn_exe_path);

                    // The returns inside the posted callback end only the callback. This method
                    // carries on past the if, sets VPN_Config_Path to the null directory and calls
                    // OpenVPN_Init.
                    if (openvpn_config_dir == null)
                    {
                        //目录异常，是否安装，不安装返回///////////////////////////////////
                        DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new MethodInvoker(
                            delegate ()
                            {
                                string MessageStr = myresourcedictionary["Lang_Tips"] as string;
                                string MessageStr1 = myresourcedictionary["Lang_OpenVPN_environment_is_damaged_Do_you_want_to_reinstall_it"] as string;
                                MessageBoxResult userConfirm = MessageBoxResult.No;
                                userConfirm = IOTClient.Controls.Metro.AduMessageBox.Show(MessageStr1, MessageStr, MessageBoxButton.YesNo, MessageBoxImage.Warning, mainWindow);
                                if (userConfirm == MessageBoxResult.Yes)
                                {
                                    Process.Start(System.Windows.Forms.Application.StartupPath + "\\OpenVPN-install-flie\\openvpn-install-2.4.8-I602-Win10.exe");
                                    check_user_install_OpenVPN = true;
                                    return;
                                }
                                else
                                {
                                    return;
                                }
                            }));
                    }
                    else
                    {
                        //目录OK
                        System.IO.File.Copy(app_path + "\\client.ovpn", openvpn_config_dir + "\\client.ovpn", true);
                        System.IO.File.Copy(app_path + "\\ca.crt", openvpn_config_dir + "\\ca.crt", true);
                        System.IO.File.Copy(app_path + "\\client.crt", openvpn_config_dir + "\\client.crt", true);
                        System.IO.File.Copy(app_path + "\\client.key", openvpn_config_dir + "\\client.key", true);
                    }
                    VPN_Config_Path = openvpn_config_dir;
                    OpenVPN_Init();
                    Messenger.Default.Send<string>("", ViewMessenger.dev_openvpn_decete_result);
                }
            }
            catch (Exception ex)
            {
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            string dialog_text = myresourcedictionary["Lang_Tips"] as string;

                            IOTClient.Controls.Metro.AduMessageBox.Show(ex.Message, dialog_text, MessageBoxButton.OK, MessageBoxImage.Warning, mainWindow);
                        }));
            }
        }

        //检测用户是否安装OpenVPN
        private void Check_User_Install_OpenVPN()
        {
            // Waits for the launched installer to exit and removes the OpenVPN GUI shortcuts it
            // created. It then queues a new environment check so that the fresh install gets
            // configured.
            try
            {
                if (check_user_install_OpenVPN)
                {
                    Messenger.Default.Send<string>(myresourcedictionary["Lang_Wait_OpenVPN"] as string, ViewMessenger.dev_list_mask_start);//等待用户安装
                    // Gives the installer process time to appear before polling for it by name.
                    Thread.Sleep(3000);

                    // Blocks the worker, and with it every other request, until no process with
                    // the installer's name remains.
                    while (Process.GetProcessesByName("openvpn-install-2.4.8-I602-Win10").ToList().Count > 0)
                    {
                        Thread.Sleep(50);
                    }



                    //删除桌面快捷方式和开始菜单快捷方式和最近使用快捷方式
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                    // Removes the OpenVPN GUI shortcut from the common desktop, the common Start
                    // menu and the user's recent items. Each shortcut is deleted only if it
                    // exists.
                    path = path + "\\" + "OpenVPN GUI.lnk";
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    path = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);
                    path = path + "\\Programs\\" + "OpenVPN\\" + "OpenVPN GUI.lnk";
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    path = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
                    path = path + "\\" + "OpenVPN GUI.lnk";
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    check_user_install_OpenVPN = false;
                    Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪

                    // On its next pass the worker runs Check_OpenVPN_Environment, which finds the
                    // new install and builds the connection for the stored device.
                    check_openvpn_environment = true;
                }
            }
            catch (Exception ex)
            {
                // If the wait or a deletion fails, the flag is cleared so the wait is not retried,
                // and no environment check is queued.
                check_user_install_OpenVPN = false;
                Messenger.Default.Send<string>("", ViewMessenger.dev_list_mask_end);//就绪
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            string dialog_text = myresourcedictionary["Lang_Tips"] as string;

                            IOTClient.Controls.Metro.AduMessageBox.Show(ex.Message, dialog_text, MessageBoxButton.OK, MessageBoxImage.Warning, mainWindow);
                        }));
            }
        }

        /// <summary>
        /// Set only by the environment checks. OpenVPN_Init reads it as the executable path.
        /// </summary>
        public string VPN_EXE_Path
        {
            get => _VPN_EXE_Path;
            set
            {
                Set(ref _VPN_EXE_Path, value);
            }
        }

        /// <summary>
        /// OpenVPN's config directory, where client.ovpn and the certificates were copied.
        /// OpenVPN_Init reads it.
        /// </summary>
        public string VPN_Config_Path
        {
            get => _VPN_Config_Path;
            set
            {
                Set(ref _VPN_Config_Path, value);
            }
        }

        /// <summary>
        /// Pack URI of the connect button image, switched by setState.
        /// </summary>
        public string Connect_Btn_Source
        {
            get => _Connect_Btn_Source;
            set
            {
                Set(ref _Connect_Btn_Source, value);
            }
        }

        /// <summary>
        /// Only its initial value is used; nothing in this class assigns it.
        /// </summary>
        public string Connect_Btn_Tip
        {
            get => _Connect_Btn_Tip;
            set
            {
                Set(ref _Connect_Btn_Tip, value);
            }
        }

        /// <summary>
        /// Swaps the application's merged language dictionary and reloads the private dictionary
        /// that supplies this class's dialog text.
        /// </summary>
        private void Language_Change()
        {
            //遍历移除本地化字典/////////////////////////////////////
            try
            {
                var requestedCulture = "";
                // For any value other than 0 or 1, requestedCulture stays empty and lang_use_path
                // keeps its previous value.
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

                // Both language files live in the Langs folder of the IOTClient assembly.
                var rd = new ResourceDictionary { Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml") };
                //Lists All MergedDictionaries that have the word "Langs" in their Uri.
                var langDictionaries = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();

                //Check if a Language exists. If  the requestedCulture doesn't exists, the language is added.
                if (!langDictionaries.Exists(x => (x.Source.OriginalString.Contains(requestedCulture))))
                {
                    // The snapshot in langDictionaries was taken before this Add, so the
                    // dictionary added here is never in it and the loop below cannot remove it.
                    Application.Current.Resources.MergedDictionaries.Add(rd);
                }

                // Walks the snapshot backwards and removes from the application resources every
                // language dictionary whose source string differs from the requested pack URI.
                for (var i = langDictionaries.Count() - 1; i >= 0; i--)
                {
                    var dic = langDictionaries[i];
                    if (dic.Source.OriginalString != rd.Source.OriginalString) //删除其余原配置文件
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(dic);
                    }
                }

                //更新本地字典
                myresourcedictionary = new ResourceDictionary();
                // Dialog text in this class comes from this private copy, not from the application
                // resources.
                myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);

            }
            catch (Exception ex)
            {
                // The error dialog uses a fixed title instead of a dictionary lookup.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new MethodInvoker(
                        delegate ()
                        {
                            string dialog_text = "openvpn";

                            IOTClient.Controls.Metro.AduMessageBox.Show(ex.Message, dialog_text, MessageBoxButton.OK, MessageBoxImage.Warning, mainWindow);
                        }));
            }
        }
    }
}
