/*
 * Collects the fields of the add-device form and registers the device with the server over HTTP,
 * reporting the result through message boxes and messenger notifications. The UserClick command
 * only raises the add_dev_req flag. A background STA thread started in the constructor polls that
 * flag and runs Add_Dev_Req, which looks up the group id by name, posts the form as JSON, maps the
 * reply code to a message and clears the flag. Work for the UI is queued on the dispatcher from
 * DispatcherHelper. The group list, user name, owner window and language arrive through messenger
 * registrations.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using HttpHelper;
using IOTClient.Controls;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.DispatcherHelper;
using IOTClient.Properties;
using IOTClient.ViewMessengers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;

namespace IOTClient.ViewModel
{
    /// <summary>
    /// 添加设备窗口
    /// </summary>
    public class AddDevWindowModel : ViewModelBase
    {
        /// <summary>
        /// 父窗体
        /// </summary>
        Window faterWindow = null;


        #region 实时检测用户的操作指令线程定义
        /// <summary>
        /// 实时检测用户指令线程
        /// </summary>
        private Thread thread_RealTime_CheckUserCMD = null;
        #endregion

        /// <summary>
        /// 群组列表
        /// </summary>
        List<GroupItem> GroupList = new List<GroupItem>();

        #region 定义变量
        /// <summary>
        /// Names for the view's group selector, rebuilt in GroupList's order on each
        /// user_update_group_ret.
        /// </summary>
        private ObservableCollection<string> _Group_Item = new ObservableCollection<string>();
        /// <summary>
        /// 创建窗体数据添加完整性验证标记
        /// </summary>
        bool add_dev_req = false;


        /// <summary>
        /// Add_Dev_Req strips spaces from this value and writes the result back through the bound
        /// property before posting it.
        /// </summary>
        private string _DevSN = "";
        
        /// <summary>
        /// Reset sets this to -1; Add_Dev_Req does not read it, because the group is found through
        /// GroupName.
        /// </summary>
        private int _Group_select = 0;
        private string _DevPSK = "";
        private string _DevName = "";
        /// <summary>
        /// Set from the string sent on login_successful and posted as uid.
        /// </summary>
        private string _Username = "";
        /// <summary>
        /// The selected group's name. Add_Dev_Req matches it against GroupItem.name to find the id
        /// that gets posted.
        /// </summary>
        private string _groupName = "";


        #region 忙动作
        /// <summary>
        /// 忙显示
        /// </summary>
        private bool _Busy_Show = false;

        /// <summary>
        /// 忙显示文字
        /// </summary>
        private string _Busy_ShowText = "请稍候...";
        #endregion

        #endregion

        #region 多国语言定义

        /// <summary>
        /// ResourceDictionary:语言仓库对象
        /// </summary>
        ResourceDictionary myresourcedictionary = new ResourceDictionary();
        //语言库文件路径
        string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        //当前应用程序语言对应的国家序号
        int language_use = 0;

        #endregion

        /// <summary>
        /// The polling thread starts before the registrations, but it does nothing until UserClick
        /// sets add_dev_req.
        /// </summary>
        public AddDevWindowModel()
        {
            RealTime_CheckUserCMD_Thread_Init();
            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.Initialize();
            Sub_View_Messenger();
        }

        #region 订阅视图信息
        /// <summary>
        /// 订阅视图信息
        /// </summary>
        private void Sub_View_Messenger()
        {
            Messenger.Default.Register<string>(this, ViewMessenger.login_successful, x =>
            {
                Username = x;
            });
            //切换语言
            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, x =>
            {
                language_use = x;
                Language_Change();
            });
            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, x =>
            {
                faterWindow = x;
            });
            Messenger.Default.Register<List<GroupItem>>(this, ViewMessenger.user_update_group_ret, x =>
            {
                // Holds the list instance sent by the sender, and Add_Dev_Req later iterates it on
                // the polling thread.
                GroupList = x;
                // A fresh collection is assigned before it is filled, so the view rebinds to it
                // and then gets one Add notification per name; groups A then B give A at index 0
                // and B at index 1.
                Group_Item = new ObservableCollection<string>();
                foreach (GroupItem g in x)
                {
                    Group_Item.Add(g.name);
                }
            });
        }



        public ObservableCollection<string> Group_Item
        {
            get { return _Group_Item; }

            set
            {
                // Set already raises PropertyChanged when the value changes; this extra call also
                // raises it when the same instance is assigned again.
                Set(ref _Group_Item, value);
                RaisePropertyChanged("Group_Item");
            }
        }



        #endregion
        #region 界面交互操作
        /// <summary>
        /// 视图界面操作
        /// </summary>
        public ICommand UserClick => new RelayCommand<string>((e) =>
        {
            // The getter builds a new RelayCommand each time it is read; the parameter string
            // picks the action, and any other string does nothing.
            switch (e)
            {
                case "Add_Dev":
                    // Only raises the flag, so the command returns at once and the polling thread
                    // does the request. A click during a running request sets a flag that is
                    // already true, and the flag is cleared when that request ends, so no second
                    // request starts.
                    add_dev_req = true;
                    break;
                case "Reset":
                    DevSN = "";
                    DevPSK = "";
                    DevName = "";
                    // Reset leaves GroupName and Username as they are.
                    Group_select = -1;
                    break;
            }
        });
        #endregion
        #region 实时检测用户的操作指令线程初始化
        /// <summary>
        /// 实时检测用户指令线程初始化
        /// </summary>
        private void RealTime_CheckUserCMD_Thread_Init()
        {
            thread_RealTime_CheckUserCMD = new Thread(() => RealTime_CheckUserCMD());
            thread_RealTime_CheckUserCMD.SetApartmentState(ApartmentState.STA);
            // IsBackground lets the process exit while this endless loop is still running.
            thread_RealTime_CheckUserCMD.IsBackground = true;
            thread_RealTime_CheckUserCMD.Start();
        }
        #endregion
        #region 实时检测用户的操作指令
        /// <summary>
        /// 实时检测用户的操作指令
        /// </summary>
        public void RealTime_CheckUserCMD()
        {

            // Runs for the life of the process and checks the flag about once a millisecond
            // through Sleep(1).
            while (true)
            {
                Add_Dev_Req();
                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// 复位所有指令
        /// </summary>
        private void Reset_All_Cmd()
        {
            // Clearing the flag on failure stops the loop from retrying the same failing request
            // on every pass.
            add_dev_req = false;
        }
        #region 添加设备
        /// <summary>
        /// 添加设备
        /// </summary>
        private void Add_Dev_Req()
        {
            try
            {
                if (add_dev_req)
                {
                    // Busy is shown through the messenger, not Busy_Show; the matching false is
                    // sent both after the reply and in the catch.
                    Messenger.Default.Send<bool>(true, ViewMessenger.user_main_busy_show);
                    string groupId = "";
                    // The first group whose name equals GroupName wins; with no match, groupId
                    // stays "" and is posted that way.
                    foreach (GroupItem g in GroupList)
                    {
                        if (g.name == GroupName)
                        {
                            groupId = g.id;
                            break;
                        }
                    }

                    // "AB 12 34" becomes "AB1234"; only space characters are removed.
                    DevSN = DevSN.Replace(" ","");
                    // The anonymous type's property names become the JSON keys: model, sn, psk,
                    // name, uid and groupId.
                    var jsonobj = new
                    {
                        model = Settings.Default.http_dev_model,
                        sn = DevSN,
                        psk = DevPSK,
                        name = DevName,
                        uid = Username,
                        groupId = groupId
                    };
                    string url = Settings.Default.serverPath+"/client/terminal/device/add";
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonobj);
                    string ret = HttpHelpers.Postdata(json, url);
                    // A null reply is treated as a network failure.
                    if (ret == null)
                    {
                        // Message boxes are queued on the UI dispatcher because this method runs
                        // on the polling thread.
                        DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                        {
                            var failStr = myresourcedictionary["Lang_Failed_to_add_device"] as string;
                            string tip = myresourcedictionary["Lang_Please_check_the_network"] as string;
                            AduMessageBox.Show(tip, failStr, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                        }));
                    }
                    else
                    {
                        var settings = new JsonSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        // The cast expects a JSON object: an array reply throws here, a reply
                        // without "code" throws on the next line, and the catch reports either
                        // one.
                        JObject obj = (JObject)JsonConvert.DeserializeObject(ret, settings);
                        string addCode = obj["code"].ToString();
                        // The code is compared as text, so a numeric 0 or a string "0" both match
                        // "0". Codes other than "0" to "4" show nothing, but the flag and busy
                        // state are still cleared.
                        switch (addCode)
                        {
                            case "0":
                                {
                                    // Only groupId is filled in, so receivers on add_dev_result
                                    // learn the new device's group and nothing else about it.
                                    DevDataModel dev = new DevDataModel();
                                    dev.groupId = groupId;
                                    Messenger.Default.Send<DevDataModel>(dev, ViewMessenger.add_dev_result);
                                    var okStr = myresourcedictionary["Lang_AddDev_Ok"] as string;
                                    string tip = "SN:" + DevSN;
                                    // Success is sent as a notification, not a message box, and
                                    // its text is "SN:" plus the stripped serial.
                                    NotifiactionModel model = new NotifiactionModel
                                    {
                                        Title = okStr,
                                        Content = tip,
                                        NotifiactionType = EnumPromptType.Success
                                    };
                                    Messenger.Default.Send(model, ViewMessenger.user_main_notify_show);
                                }
                                break;
                            case "1":
                                {
                                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                                    {
                                        var failStr = myresourcedictionary["Lang_Failed_to_add_device"] as string;
                                        string tip = myresourcedictionary["Lang_Adding_device_No_record"] as string;
                                        // Failure texts are "SN:" + serial + localized reason,
                                        // e.g. "SN:AB1234" followed by the no-record text.
                                        tip = "SN:" + DevSN + tip;
                                        AduMessageBox.Show(tip, failStr, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                    }));
                                }
                                break;
                            case "2":
                                {
                                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                                    {
                                        var failStr = myresourcedictionary["Lang_Failed_to_add_device"] as string;
                                        string tip = myresourcedictionary["Lang_Adding_device_Password_error"] as string;
                                        tip = "SN:" + DevSN + tip;
                                        AduMessageBox.Show(tip, failStr, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                    }));
                                }
                                break;
                            case "3":
                                {
                                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                                    {
                                        var failStr = myresourcedictionary["Lang_Failed_to_add_device"] as string;
                                        string tip = myresourcedictionary["Lang_Adding_device_Has_been_registered_by_this_account"] as string;

                                        tip = "SN:" + DevSN + tip;
                                        AduMessageBox.Show(tip, failStr, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                    }));
                                }
                                break;
                            case "4":
                                {
                                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                                    {
                                        var failStr = myresourcedictionary["Lang_Failed_to_add_device"] as string;
                                        string tip = myresourcedictionary["Lang_Adding_device_Has_been_registered_by_other_users"] as string;
                                        // Only code 4 also appends a line break and "code:4" after
                                        // the reason.
                                        tip += "\r\ncode:" + addCode;
                                        tip = "SN:" + DevSN + tip;
                                        AduMessageBox.Show(tip, failStr, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                                    }));
                                }
                                break;
                        }
                    }
                    // Clearing the flag ends this request, and the loop idles until the next
                    // Add_Dev click.
                    add_dev_req = false;
                    Messenger.Default.Send<bool>(false, ViewMessenger.user_main_busy_show);
                }
            }
            catch (Exception e)
            {
                Reset_All_Cmd();
                Messenger.Default.Send<bool>(false, ViewMessenger.user_main_busy_show);
                // Shown on the UI dispatcher with the exception text and a localized caption.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    var caption = myresourcedictionary["Lang_Tips"] as string;
                    AduMessageBox.Show(e.Message, caption, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                }));
            }
        }
        #endregion
        #endregion
        public string DevSN
        {
            get { return _DevSN; }

            set { Set(ref _DevSN, value); }
        }


        public int Group_select
        {
            get { return _Group_select; }

            set { Set(ref _Group_select, value); }
        }

        public string DevPSK
        {
            get { return _DevPSK; }

            set { Set(ref _DevPSK, value); }
        }

        public string DevName
        {
            get { return _DevName; }

            set { Set(ref _DevName, value); }
        }

        public string Username
        {
            get { return _Username; }

            set { Set(ref _Username, value); }
        }
        public string GroupName
        {
            get { return _groupName; }

            set { Set(ref _groupName, value); }
        }


        #region 忙动作

        /// <summary>
        /// 忙显示
        /// </summary>
        public bool Busy_Show
        {
            get
            {
                return _Busy_Show;
            }
            set
            {
                // Set raises PropertyChanged only on a change; the following call raises it every
                // time.
                Set(ref _Busy_Show, value);
                RaisePropertyChanged("Busy_Show");
            }
        }

        /// <summary>
        /// 忙显示文字
        /// </summary>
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
        #endregion

        #region 多国语言

        /// <summary>
        /// 语言选择
        /// </summary>
        private void Language_Change()
        {
            try
            {
                // The culture and file of the chosen language
                string requestedCulture = "";
                // Only 0 and 1 are mapped; any other value leaves requestedCulture empty and
                // lang_use_path at its previous value.
                switch (language_use)
                {
                    case 0:
                        requestedCulture = "zh-cn";
                        lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml"; ;
                        break;
                    case 1:
                        requestedCulture = "en-us";
                        lang_use_path = "/IOTClient;component/Langs/en-us.xaml";
                        break;
                }
                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri(
                    "pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml");
                // Snapshot of the language dictionaries, so the loop below can remove entries from
                // the live collection.
                List<ResourceDictionary> langDictionaries = System.Windows.Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();

                // Merge the chosen language dictionary
                if (!langDictionaries.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(dict);

                // Remove the other language dictionaries
                for (int i = langDictionaries.Count() - 1; i >= 0; i--)
                {
                    ResourceDictionary dic = langDictionaries[i];
                    // Only a dictionary whose source string exactly equals the new pack URI is
                    // kept.
                    if (dic.Source.OriginalString != dict.Source.OriginalString)
                        System.Windows.Application.Current.Resources.MergedDictionaries.Remove(dic);
                }

                //初始化对象
                this.myresourcedictionary = new ResourceDictionary();
                // Add_Dev_Req looks up all of its texts in this local dictionary.
                this.myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                // Queued on the UI dispatcher because the language message may arrive on any
                // thread.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    string caption = "2313131";
                    AduMessageBox.Show(ex.Message, caption, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, faterWindow);
                }));
            }
        }
        #endregion
    }
}
