/*
 * Collects a device's serial, name and key, plus the logged-in user name, from messenger
 * broadcasts, and sends a rename request to the server when the user triggers the Edit_Dev
 * command. The command only raises a flag. A background thread started in the constructor polls
 * that flag and makes the HTTP call, so the UI thread never waits on the network. Results go back
 * as messenger notices to the main window, or as warning boxes queued onto the UI dispatcher. Box
 * texts come from a language dictionary that Language_Change rebuilds whenever a language message
 * arrives.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using MQTTnet.Adapter;
using IOTClient.DispatcherHelper;
using IOTClient.ViewMessengers;
using IOTClient.DataModels;
using IOTClient.Controls.Metro;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using HttpHelper;
using ViewModelUIDispatcherHelper = IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper;


namespace IOTClient.ViewModel
{
    /// <summary>
    /// Holds a byte payload together with a topic string.
    /// </summary>
    public class MyMqttSend : ViewModelBase
    {
        public byte[] send { get; set; }
        public string topic { get; set; }

    }



    public class EditDevWindowModel : ViewModelBase
    {
       
       
      
        /// <summary>
        /// Owner window passed to every message box; it stays null until the main window announces
        /// itself through user_main_window_owner.
        /// </summary>
        private Window faterWindow = null;
        /// <summary>
        /// Worker that polls for pending commands. It is a background thread, so it does not keep
        /// the process alive on exit.
        /// </summary>
        private Thread thread_RealTime_CheckUserCMD;

        //Edit Dev
        private bool edit_dev_req = false;


        /// <summary>
        /// Values sent in the rename request; the first three are filled from the
        /// user_open_editwindow broadcast and Username from login_successful.
        /// </summary>
        private string _DevSN = "";
        private string _DevName = "";
        private string _DevPsk = "";
        private string _Username = "";

        /// <summary>
        /// Busy overlay state; it is true while a rename request is in flight.
        /// </summary>
        private bool _Busy_Show = false;
        private string _Busy_ShowText = "请稍候...";



        //Lang
        ResourceDictionary myresourcedictionary = new ResourceDictionary();
        /// <summary>
        /// Pack path of the language dictionary loaded into myresourcedictionary; language_use 0
        /// selects zh-cn and 1 selects en-us.
        /// </summary>
        string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        int language_use = 0;


        /// <summary>
        /// 构造函数
        /// </summary>
        public EditDevWindowModel()
        {
          
            //实时判断+执行用户CMD命令（独立线程）
            RealTime_CheckUserCMD_Thread_Init();
            //Dispatcher
            ViewModelUIDispatcherHelper.Initialize();
            //订阅消息
            Sub_View_Messenger();
           

        }


        private void Sub_View_Messenger()
        {
            // Psk is copied along with sn and name because the rename request sends all three.
            Messenger.Default.Register<DevDataModel>(this, ViewMessenger.user_open_editwindow, (x) =>
            {
                DevSN = x.sn;
                DevName = x.name;
                DevPsk = x.psk;
            });
            // Language index broadcast app-wide; Language_Change maps it to a dictionary.
            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, (x) =>
            {
                language_use = x;
                Language_Change();
            });

            Messenger.Default.Register<string>(this, ViewMessenger.login_successful, (x) => {
                Username = x;
            });

            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, (x) =>
            {
                faterWindow = x;
            });
        }

        public ICommand UserClick
        {
            // Only the parameter Edit_Dev does anything, and all it does is set the flag, so the
            // command returns at once and the worker thread picks the request up on its next poll.
            // Any other parameter is ignored.
            get => new RelayCommand<string>((e) => {
                switch (e)
                {
                    case "Edit_Dev":
                        edit_dev_req = true;
                        break;
                }

            });
        }





        private void RealTime_CheckUserCMD_Thread_Init()
        {

            // The apartment state must be set before Start. The thread is marked background so it
            // ends with the application.
            thread_RealTime_CheckUserCMD = new Thread(new ThreadStart(() => RealTime_CheckUserCMD()));
            thread_RealTime_CheckUserCMD.SetApartmentState(ApartmentState.STA);
            thread_RealTime_CheckUserCMD.IsBackground = true;
            thread_RealTime_CheckUserCMD.Start();
           
        }

        public void RealTime_CheckUserCMD()
        {
             // Runs for the life of the process. Each pass checks the rename flag, then sleeps
             // about a millisecond so the loop does not spin a core.
             while (true)
            {

                Edit_Dev_Req();
               
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Clears every pending command flag. The failure path uses it so a request that threw is
        /// not retried on the next poll.
        /// </summary>
        private void Reset_All_Cmd()
        {
            edit_dev_req = false;


        }


        /// <summary>
        /// Performs one rename when the flag is set: it shows busy, posts JSON to serverPath plus
        /// /client/terminal/device/rename, then reacts to the reply. A null reply shows the network
        /// warning. Code 0 notifies the main window of the new name and asks for a group refresh.
        /// Code 1 shows a failure box naming the SN. Any other code shows nothing. The flag and
        /// busy state are cleared afterwards in every non-throwing case.
        /// </summary>
        private void Edit_Dev_Req()
        {
            try
            {
                if (edit_dev_req == true)
                {
                    Busy_Show = true;
                    Messenger.Default.Send<bool>(true, ViewMessenger.user_main_busy_show);





                  
                    ///发送http请求
                    var data = new
                    {
                        model = Properties.Settings.Default.http_dev_model,
                        sn = DevSN,
                        name = DevName,
                        psk = DevPsk,
                        username = Username,
                    };
                    var url = Properties.Settings.Default.serverPath + "/client/terminal/device/rename";//用户中心修改设备名称地址
                    var dataJson = JsonConvert.SerializeObject(data);
                   
                    var rsp = HttpHelpers.Postdata(dataJson, url);
                    if (rsp == null)
                    {
                        // Message boxes must run on the UI thread, so they are queued with
                        // BeginInvoke rather than shown from the worker.
                        ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                        {
                            string title = myresourcedictionary["Lang_Rename_device_failed"] as string;
                            string content = myresourcedictionary["Lang_Please_check_the_network"] as string;
                            AduMessageBox.Show(content, title, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                        }));


                    }
                    else
                    {
                        JsonSerializerSettings sertting = new JsonSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        // A reply that is not a JSON object fails the cast. A reply without a code
                        // member makes the indexer return null and ToString throw. Both cases land
                        // in the catch below.
                        JObject jsonRsp = (JObject)JsonConvert.DeserializeObject(rsp, sertting);
                        string rspcode = jsonRsp["code"].ToString();
                        switch (rspcode)
                        {
                            case "0":
                                //成功，刷新主界面(发送消息，让主界面更改设备名称）
                                DevDataModel dev = new DevDataModel();
                                // Only sn and name are filled in the notice sent to the main
                                // window.
                                dev.sn = DevSN;
                                dev.name = DevName;
                                //发送一个改名消息
                                Messenger.Default.Send<DevDataModel>(dev, ViewMessenger.user_edit_dev_result);

                                //发送刷新组消息
                                Messenger.Default.Send<string>("", ViewMessenger.user_refresh_group);
                              
                                break;
                            case "1":
                                //错误
                                ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                                {
                                    string title = myresourcedictionary["Lang_Rename_device_failed"] as string;
                                    AduMessageBox.Show("SN:" + DevSN, title, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                }));
                                break;
                        }



                    }





                    // The flag is cleared only after the reply is handled, so a click during the
                    // request sets an already-set flag and is absorbed rather than queued.
                    edit_dev_req = false;
                    Messenger.Default.Send<bool>(false, ViewMessenger.user_main_busy_show);
                    Busy_Show = false;
                }

            }
            catch (Exception e)
            {
                // Clearing the flag here stops the polling loop from repeating the failing request
                // every millisecond.
                Reset_All_Cmd();
                Messenger.Default.Send<bool>(false, ViewMessenger.user_main_busy_show);
                Busy_Show = false;


                // The exception text itself is shown, titled with the localized tips string.
                ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    string title = myresourcedictionary["Lang_Tips"] as string;
                    AduMessageBox.Show(e.Message, title, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                }));


            }


        }



        public string DevSN
        {
            get { return _DevSN; }
            set
            {
                Set(ref _DevSN, value);
               
            }
        }
        public string DevName
        {
            get { return _DevName; }
            set
            {
                Set(ref _DevName, value);
              
            }
        }
        public string DevPsk
        {
            get { return _DevPsk; }
            set
            {
                Set(ref _DevPsk, value);
               
            }
        }

        public string Username
        {
            get { return _Username; }
            set
            {
                Set(ref _Username, value);
                RaisePropertyChanged("Username");
            }
        }

        public bool Busy_Show
        {
            get { return _Busy_Show; }
            set
            {
                Set(ref _Busy_Show, value);
                RaisePropertyChanged("Busy_Show");
            }
        }
        public string Busy_ShowText
        {
            get { return _Busy_ShowText; }
            set
            {
                Set(ref _Busy_ShowText, value);
                RaisePropertyChanged("Busy_ShowText");
            }
        }

        /// <summary>
        /// Switches the application-wide language dictionary and reloads the private copy used for
        /// message box texts. Index 0 gives zh-cn and 1 gives en-us; any other value leaves
        /// requestedCulture empty and lang_use_path unchanged.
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
                }

                var ResourceDic = new ResourceDictionary { Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml") };
                // The snapshot is taken before the add below, so the newly added dictionary is not
                // in the list and cannot be removed by the loop.
                var langDictionaries = System.Windows.Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();
                if (!langDictionaries.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(ResourceDic);
                }
                // Walks backwards and drops each earlier Langs dictionary whose source string
                // differs from the new pack URI. Example: switching from zh-cn to en-us adds
                // en-us, then removes the zh-cn entry.
                for (int i = langDictionaries.Count() - 1; i >= 0; i--)
                {
                    var dic = langDictionaries[i];
                    if (dic.Source.OriginalString != ResourceDic.Source.OriginalString)
                    {
                        System.Windows.Application.Current.Resources.MergedDictionaries.Remove(dic);
                    }
                }
                // This is a copy separate from the one merged into the application resources; the
                // message box lookups in Edit_Dev_Req read from it.
                myresourcedictionary = new ResourceDictionary();
                myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);

            }
            catch (Exception e)
            {

                // Errors here are reported on the UI thread with a fixed title rather than a
                // localized one.
                ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    string title = "edit";
                    AduMessageBox.Show(e.Message, title, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                }));
            }

        }



    }
}
