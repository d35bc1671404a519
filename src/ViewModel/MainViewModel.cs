/*
 * Main-window view model that decides which user control the window shows and which background
 * brush it paints, driven by messenger notifications. The constructor registers its handlers
 * before anything else. Login success switches to the device list, asks for that list and paints
 * the blue brush. Logout returns to the login view with a transparent brush. Other messages set
 * the owner window and two busy flags, and the UserClick command sends button actions through
 * RelayEvent by string parameter.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IOTClient.ViewMessengers;
using System;
using System.Windows;
using System.Windows.Media;

namespace IOTClient.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        
        /// <summary>
        /// Assigned only by the user_main_window_owner message; it stays null until that message
        /// arrives and is used as the owner of the version message box.
        /// </summary>
        Window faterWindow;
        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
            //初始化消息分发器                                   
            Sub_View_Messenger();  //注册视图模块事件                               
            // The Show_Ver command posts its message box through this helper's UIDispatcher.
            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.Initialize();
            // Alpha 0x00 makes the brush fully transparent, so the login screen starts with no
            // coloured background; logout restores the same value.
            MainBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
            // Field initializers run before the constructor body, so the LoginView instance
            // already exists here.
            ViewHandle = _View_LogView;
            exeVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// 订阅视图消息 
        /// </summary>       
        private void Sub_View_Messenger()
        {
            //用户登录成功
            Messenger.Default.Register<string>(this, ViewMessenger.login_successful, (x) =>
            {
                // The same DevListView instance is reused on every login, so its state carries
                // over across logout and login.
                ViewHandle = _View_DevList;
                // The empty string is only a payload; the token is what requests the current
                // user's device list.
                Messenger.Default.Send<string>("", ViewMessenger.req_user_dev_list);
                // This assigns the shared _MainBrushBlue instance rather than a copy.
                MainBrush = _MainBrushBlue;
            });
            //显示用户信息
            Messenger.Default.Register<string>(this, ViewMessenger.show_userinfo_View, (x) =>
            {
                ViewHandle = _View_UserInfo;
            });
            //用户退出登录
            Messenger.Default.Register<string>(this, ViewMessenger.user_logout, (x) =>
            {
                ViewHandle = _View_LogView;
                // Each logout builds a new transparent brush instead of reusing one.
                MainBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
            });
            //获取所属窗口
            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, (x) =>
            {
                faterWindow = x;
            });
            //Busy显示
            Messenger.Default.Register<bool>(this, ViewMessenger.user_main_busy_show, (x) =>
            {
                Busy_Show = x;
            });
            // A second busy flag that is set independently of Busy_Show.
            Messenger.Default.Register<bool>(this, ViewMessenger.user_main_busy_show2, (x) =>
            {
                Busy_Show2 = x;
            });
        }
        
        /// <summary>
        /// 用于显示的视图句柄
        /// </summary>
        private System.Windows.Controls.UserControl _ViewHandle = null;
        /// <summary>
        /// 设备列表视图句柄
        /// </summary>
        private System.Windows.Controls.UserControl _View_DevList = new UserControls.DevListView();
        /// <summary>
        /// 用户信息视图句柄
        /// </summary>
        private System.Windows.Controls.UserControl _View_UserInfo = new UserControls.UserInfoView();

        private System.Windows.Controls.UserControl _View_LogView = new UserControls.LoginView();
        public System.Windows.Controls.UserControl ViewHandle
        {
            get { return _ViewHandle; }
            // Set raises PropertyChanged only when the reference changes, so assigning the view
            // that is already shown does nothing.
            set { Set(ref _ViewHandle, value); }
        }
        private string _Path_show = "";
        public string Path_show
        {
            get { return _Path_show; }
            set { Set(ref _Path_show, value); }

        }      
        /// <summary>
        /// Opaque colour 0x0E, 0x6A, 0xAF, applied after login; the constructor replaces
        /// _MainBrush's matching initial value with a transparent brush.
        /// </summary>
        private SolidColorBrush _MainBrushBlue = new SolidColorBrush(Color.FromRgb(0x0E, 0x6A, 0xAF));
        /// <summary>
        /// 信息详情样式背景刷
        /// </summary>
        private SolidColorBrush _MainBrush = new SolidColorBrush(Color.FromRgb(0x0E, 0x6A, 0xAF));
        /// <summary>
        /// 信息样式详情显示
        /// </summary>
        public SolidColorBrush MainBrush
        {
            get { return _MainBrush; }
            set { Set(ref _MainBrush, value); }

        }
        /// <summary>
        /// OpenVPN显示控件句柄
        /// </summary>
        private View.OpenVPNWindow openVPNWindow = new View.OpenVPNWindow();
        /// <summary>
        /// 添加设备窗口
        /// </summary>
        private View.AddDevWindow addDevWindow = new View.AddDevWindow();
        /// <summary>
        /// 编辑设备窗口
        /// </summary>
        private View.EditDevWindow editDevWindow = new View.EditDevWindow();
        /// <summary>
        /// SSH窗口
        /// </summary>
        private View.SSHWindow sshWindow = new View.SSHWindow();
        /// <summary>
        /// 忙状态显隐
        /// </summary>
        private bool _Busy_Show = false;
        public bool Busy_Show
        {
            get { return _Busy_Show; }
            set
            {
                // Set notifies only on change, and the next line notifies again on every
                // assignment, even an unchanged one.
                Set(ref _Busy_Show, value);
                RaisePropertyChanged("Busy_Show");
            }
        }
        private bool _Busy_Show2 = false;
        public bool Busy_Show2
        {
            get { return _Busy_Show2; }
            set {
                // Same double notification as Busy_Show.
                Set(ref _Busy_Show2, value);
                RaisePropertyChanged("Busy_Show2");
            }
        }

        private string _exeVer = "";
        public string exeVer
        {
            get { return _exeVer; }
            // Set here is followed by an unconditional RaisePropertyChanged, like the busy flags.
            set { Set(ref _exeVer, value);
                RaisePropertyChanged("exeVer");
            }
        }
        public System.Windows.Input.ICommand UserClick
        {
            get
            {
                // Each read builds a new RelayCommand; false is the keepTargetAlive argument of
                // MvvmLight's RelayCommand.
                return new GalaSoft.MvvmLight.Command.RelayCommand<string>(RelayEvent, false);

            }
        }

       
        private void RelayEvent(string e)  //CommandParameter 绑定此函数 MVVM模式事件绑定
        {
            // Parameters that match no case are ignored.
            switch (e)
            {
                case "Change_Lang_To_ZH":
                    // Language code 0 is Chinese and 1 is English. The code is sent to subscribers
                    // and written to the settings.
                    Messenger.Default.Send<int>(0,ViewMessenger.user_change_lang);
                    Properties.Settings.Default.language = 0;
                    break;
                case "Change_Lang_To_EN":
                    Messenger.Default.Send<int>(1, ViewMessenger.user_change_lang);
                    Properties.Settings.Default.language = 1;
                    break;
                case "Show_Ver":
                    // BeginInvoke queues the box on the UI thread at Normal priority, so the
                    // command returns before it appears.
                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker
                    (
                    () =>
                    {                       
                        // Reads the assembly version again instead of exeVer. If no owner message
                        // has arrived, faterWindow is still null when passed here.
                        Controls.Metro.AduMessageBox.Show(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), "Version", MessageBoxButton.OK, MessageBoxImage.Information, faterWindow);
                    }
                    ));
                    break;
            }
        }

        
    }         
}
