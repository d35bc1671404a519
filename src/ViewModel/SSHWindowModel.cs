/*
 * Pushes a device upgrade over SSH and SCP from a background thread that calls upgradeSSH in an
 * endless loop; each call returns at once until UploadFileFlag is set, then runs one whole upgrade
 * and clears the flag. Messenger registrations feed in the target device's address and SSH port,
 * the owner window and the language choice, and a language change reloads myresourcedictionary,
 * which supplies every dialog and button text. The worker reports progress through the bound
 * properties by posting to UIDispatcher. Every exit from a run, whether success or failure, sends
 * user_ssh_update_end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.ViewMessengers;
using Renci.SshNet;
using ScpClient = Renci.SshNet.ScpClient;
using IOTClient.DispatcherHelper;
using static IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Application = System.Windows.Application;
using Renci.SshNet.Sftp;
using IOTClient.Properties;


namespace IOTClient.ViewModel
{
    public class SSHWindowModel : ViewModelBase
    {
        /// <summary>
        /// Owner window for the warning box in the upgrade-confirm handler; it stays null until a
        /// user_main_window_owner message arrives.
        /// </summary>
        Window faterWindow;

        /// <summary>
        /// Runs RealTime_SSH for the life of the view model and is never stopped or joined.
        /// </summary>
        Thread thread_RealTime_SSH;

        /// <summary>
        /// Gate read by the worker thread on every pass; each path out of upgradeSSH sets it back
        /// to false, so a run happens once per setting.
        /// </summary>
        bool UploadFileFlag = false;

        /// <summary>
        /// Default target until a user_ssh_single_dev message overwrites IP_Text; the upgrade
        /// clients are built from IP_Text and SSH_Port.
        /// </summary>
        private string _IP_Text = "192.168.0.139";
        private string _Port_Text = "1234";
        private int _SSH_Port = 22;
        /// <summary>
        /// Initial button text; a language change replaces it with Lang_Update from the loaded
        /// dictionary.
        /// </summary>
        private string _Upgrade_Text = "升级";
        /// <summary>
        /// Progress bar value, raised in fixed steps per stage during a run and reset to 0 at its
        /// end.
        /// </summary>
        private int _UpgradeValue = 0;
        private Visibility _UpgradeProcess = Visibility.Hidden;
        private string _Dev_Name = "";
        private string _Dev_SN = "";

        /// <summary>
        /// Both clients are replaced in upgradeSSH with clients for IP_Text and SSH_Port before any
        /// connection is made.
        /// </summary>
        ScpClient scpClient = new ScpClient("192.168.0.139", 22, Properties.Settings.Default.sshUser, Properties.Settings.Default.sshPassword);
        SshClient sshClient = new SshClient("192.168.0.139", 22, Properties.Settings.Default.sshUser, Properties.Settings.Default.sshPassword);

        /// <summary>
        /// Source of all dialog and button strings in this class; it starts empty, so until the
        /// first user_change_lang message its lookups return null.
        /// </summary>
        ResourceDictionary myresourcedictionary = new ResourceDictionary();
        /// <summary>
        /// Relative pack path for myresourcedictionary, kept in step with the culture chosen in
        /// Language_Change.
        /// </summary>
        string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        /// <summary>
        /// 0 selects zh-cn and 1 selects en-us in Language_Change.
        /// </summary>
        int language_use = 0;



        //构造函数
        public SSHWindowModel()
        {

            // The thread starts before UIDispatcher is initialized; this holds because the loop
            // posts nothing to the dispatcher until UploadFileFlag is set.
            RealTime_SSH_Thread_Init();


            Sub_View_Messenger();

            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.Initialize();
        }

        private void Sub_View_Messenger()
        {

            // A device selection only copies address, port, name and serial. The clients are
            // rebuilt from IP_Text and SSH_Port at the start of each run, so a new selection applies
            // to the next upgrade.
            Messenger.Default.Register<DevDataModel>(this, ViewMessenger.user_ssh_single_dev, x =>
            {
                IP_Text = x.frpAddr;
                SSH_Port = x.sshPort;
                Dev_Name = x.name;
                Dev_SN = x.sn;
            });

            // Only stored for use as a message box owner.
            Messenger.Default.Register<MetroWindow>(this, ViewMessenger.user_main_window_owner, x =>
            {
                faterWindow = x;
            });

            //监听到确认升级。
            Messenger.Default.Register<string>(this, ViewMessenger.user_ssh_update_confirm, x =>
            {
                // Both branches show Lang_remote_upgrade_none; they differ only in the icon and in
                // whether faterWindow owns the box.
                if (UploadFileFlag)
                {
                    UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        string caption = myresourcedictionary["Lang_Tips"] as string;
                        string content = myresourcedictionary["Lang_remote_upgrade_none"] as string;
                        AduMessageBox.Show(content, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                }
                else
                {
                    UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        string caption = myresourcedictionary["Lang_Tips"] as string;
                        string content = myresourcedictionary["Lang_remote_upgrade_none"] as string;
                        AduMessageBox.Show(content, caption, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                    }));
                }

            });


            // Reloads the dictionaries first, so the Lang_Update lookup on the next line reads the
            // newly chosen language.
            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, x =>
            {
                language_use = x;
                Language_Change();
                Upgrade_Text = myresourcedictionary["Lang_Update"] as string;
            });

        }

        #region ---------->绑定命令相关

        public ICommand UserClick
        {
            get
            {
                // A new RelayCommand is built on every read of UserClick; the view passes a string
                // parameter that picks the case.
                return new RelayCommand<string>((e) =>
                {
                    switch (e)
                    {

                        case "upgrade":

                            break;

                    }

                }); //这个ICommand是 RelayCommand定义的，需要放回RelayCommand，这里给一个获取命令方法，命令方法里会根据传来的参数做处理
            }
        }


        #endregion

        //     ---------------------------------------------
        //线程相关

        private void RealTime_SSH_Thread_Init()
        {
            thread_RealTime_SSH = new Thread(new ThreadStart(() => RealTime_SSH()));
            // STA apartment and background status; as a background thread it does not keep the
            // process alive when the UI closes.
            thread_RealTime_SSH.SetApartmentState(ApartmentState.STA);
            thread_RealTime_SSH.IsBackground = true;
            thread_RealTime_SSH.Start();
        }

        private void RealTime_SSH()
        {
            while (true)
            {
                upgradeSSH();
                // Sleeps one millisecond between passes, so the idle loop polls the flag
                // continually rather than waiting on a signal.
                Thread.Sleep(1);
            }
        }

        //     ---------------------------------------------

        #region ---------------------->更新属性

        public string IP_Text
        {
            get => _IP_Text;
            set
            {
                // MvvmLight Set already notifies when the value changes; the extra
                // RaisePropertyChanged notifies again even when it did not.
                Set(ref _IP_Text, value);
                RaisePropertyChanged("IP_Text");
            }
        }

        public string Port_Text
        {
            get => _Port_Text;
            set
            {
                Set(ref _Port_Text, value);
                RaisePropertyChanged("Port_Text");
            }
        }

        public int SSH_Port
        {
            get => _SSH_Port;
            set
            {
                Set(ref _SSH_Port, value);
                RaisePropertyChanged("SSH_Port");
            }
        }



        public string Upgrade_Text
        {
            get => _Upgrade_Text;
            set
            {
                Set(ref _Upgrade_Text, value);
                RaisePropertyChanged("Upgrade_Text");
            }
        }


        public int UpgradeValue
        {
            get => _UpgradeValue;
            set
            {
                Set(ref _UpgradeValue, value);
                RaisePropertyChanged("UpgradeValue");
            }
        }
        public Visibility UpgradeProcess
        {
            get => _UpgradeProcess;
            set
            {
                Set(ref _UpgradeProcess, value);
                RaisePropertyChanged("UpgradeProcess");
            }
        }

        public string Dev_Name
        {
            get => _Dev_Name;
            set
            {
                Set(ref _Dev_Name, value);
                RaisePropertyChanged("Dev_Name");
            }
        }

        public string Dev_SN
        {
            get => _Dev_SN;
            set
            {
                Set(ref _Dev_SN, value);
                RaisePropertyChanged("Dev_SN");
            }
        }
        #endregion

        #region---------->上传文件

        /// <summary>
        /// One full upgrade, in this order: clear old packages and target files, upload the three
        /// zip resources, unzip them, copy the files into place, then mark the app executable. A
        /// failed rm does not stop the run; a failed unzip, cp or chmod throws in ExecuteChecked,
        /// and the catch below reports it like a connection or transfer failure.
        /// </summary>
        private void upgradeSSH()
        {
            // Idle exit taken on almost every pass of the worker loop.
            if (!UploadFileFlag)
                return;
            // New clients for each run, so a device chosen since the previous run takes effect
            // here; the finally block disposes both.
            scpClient = new ScpClient(IP_Text, SSH_Port, Properties.Settings.Default.sshUser, Properties.Settings.Default.sshPassword);
            sshClient = new SshClient(IP_Text, SSH_Port, Properties.Settings.Default.sshUser, Properties.Settings.Default.sshPassword);
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // Posted rather than run here because this method executes on the worker thread
                // and these properties are bound to the UI.
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue = 0;
                    UpgradeProcess = Visibility.Visible;
                    Upgrade_Text = myresourcedictionary["Lang_Updateing"] as string;
                }));
                

                try
                {
                    // Always true at this point, since the client was just constructed; the
                    // connect adds 5 to the progress.
                    if (!sshClient.IsConnected)
                    {
                        sshClient = new SshClient(IP_Text, SSH_Port, Properties.Settings.Default.sshUser, Properties.Settings.Default.sshPassword);
                        sshClient.Connect();
                        UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                        {
                            UpgradeValue += 5;
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // A connect failure shows the message, resets the button, clears the flag and
                    // returns; the return still passes through finally, which disposes both
                    // clients.
                    UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        string caption = myresourcedictionary["Lang_Tips"] as string;
                        AduMessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                        UpgradeProcess = Visibility.Hidden;
                        Upgrade_Text = myresourcedictionary["Lang_Update"] as string;
                    }));
                    UploadFileFlag = false;
                    Messenger.Default.Send(string.Empty, ViewMessenger.user_ssh_update_end);
                    UpgradeValue = 0;
                    return;
                }


                // Clears leftovers from an earlier run in the upgrade directory. Exit status is
                // not checked here, and rm -rf exits normally when the file is absent.
                sshClient.CreateCommand("cd /home/pi/upgrade/;rm -rf node-red-replace.zip").Execute();//删除node-red文件
                sshClient.CreateCommand("cd /home/pi/upgrade/;rm -rf node-red-replace").Execute();//删除node-red文件
                sshClient.CreateCommand("cd /home/pi/upgrade/;rm -rf webserver-replace.zip").Execute();//删除webservice文件
                sshClient.CreateCommand("cd /home/pi/upgrade/;rm -rf webserver-replace").Execute();//删除webservice文件
                sshClient.CreateCommand("cd /home/pi/upgrade/;rm -rf capp-replace.zip").Execute();//删除capp文件
                sshClient.CreateCommand("cd /home/pi/upgrade/;rm -rf capp-replace").Execute();//删除capp文件


                //----------------------------用来解决新旧版本 兼容性

                sshClient.CreateCommand(" cd /usr/local/lib/node_modules/node-red/node_modules/@node-red/nodes;sudo rm -rf core").Execute();//删除node-red文件
                // These six removals match one for one the six cp commands that follow the unzip,
                // so each target is deleted before its replacement is copied in; keep the two
                // lists in step.
                sshClient.CreateCommand(" cd /usr/local/lib/node_modules/node-red/node_modules/@node-red/nodes;sudo rm -rf locales         ").Execute();//删除node-red文件
                sshClient.CreateCommand(" cd /usr/local/lib/node_modules/node-red/node_modules/@node-red/editor-client/locales/zh-CN;sudo rm -rf editor.json").Execute();//删除node-red文件
                sshClient.CreateCommand(" cd /usr/local/lib/node_modules/node-red/node_modules/@node-red/editor-api/lib/editor;sudo rm -rf theme.js").Execute();//删除node-red文件
                sshClient.CreateCommand(" cd /home/pi/.node-red/;sudo rm -rf settings.js").Execute();//删除node-red文件  
                sshClient.CreateCommand(" cd /usr/local/lib/node_modules/node-red/node_modules/@node-red/editor-client/public/red/images;sudo rm -rf title.ico").Execute();//删除node-red文件



                // && runs rm only if cd succeeded, so the wildcard deletes inside the web
                // directory alone.
                sshClient.CreateCommand("cd /home/pi/edge8000/web&&rm -rf *").Execute();//删除websevice文件
                sshClient.CreateCommand("cd /home/pi/edge8000/app&&rm -rf zh_node.app").Execute();//删除capp文件
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 15;
                }));
                // The SSH session is closed before SCP starts and a fresh SshClient is connected
                // after the uploads.
                sshClient.Disconnect();

                try
                {
                    // The SCP client was created at the top of the run and not yet connected, so
                    // this always connects and adds 5.
                    if (!scpClient.IsConnected)
                    {
                        scpClient = new ScpClient(IP_Text, SSH_Port, Properties.Settings.Default.sshUser, Properties.Settings.Default.sshPassword);
                        scpClient.Connect();
                        UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                        {
                            UpgradeValue += 5;
                        }));
                    }
                }
                catch (Exception ex)
                {
                    UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        UpgradeProcess = Visibility.Hidden;
                        Upgrade_Text = myresourcedictionary["Lang_Update"] as string;
                        string caption = myresourcedictionary["Lang_Tips"] as string;
                        AduMessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                    UploadFileFlag = false;
                    Messenger.Default.Send(string.Empty, ViewMessenger.user_ssh_update_end);
                    UpgradeValue = 0;
                    return;
                }
                
                //读取生成资源
                byte[] src1 = Resources.node_red_replace;//读出byte[]字节资源数组
                MemoryStream ms1 = new MemoryStream(src1);//byte[]数组转MemoryStream
                scpClient.Upload(ms1, "/home/pi/upgrade/node-red-replace.zip");
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 15;
                }));

                byte[] src2 = Resources.webserver_replace;//读出byte[]字节资源数组
                MemoryStream ms2 = new MemoryStream(src2);//byte[]数组转MemoryStream
                scpClient.Upload(ms2, "/home/pi/upgrade/webserver-replace.zip");
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 15;
                }));

                byte[] src3 = Resources.capp_replace;//读出byte[]字节资源数组
                MemoryStream ms3 = new MemoryStream(src3);//byte[]数组转MemoryStream
                scpClient.Upload(ms3, "/home/pi/upgrade/capp-replace.zip");

                // The step after the third upload is 10, against 15 after each of the first two.
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 10;
                }));

                scpClient.Disconnect();

                try
                {
                    // sshClient was disconnected before the uploads, so a new client is built and
                    // connected here.
                    if (!sshClient.IsConnected)
                    {
                        sshClient = new SshClient(IP_Text, SSH_Port, Properties.Settings.Default.sshUser, Properties.Settings.Default.sshPassword);
                        sshClient.Connect();
                        UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                        {
                            UpgradeValue += 5;
                        }));
                    }
                }
                catch (Exception ex)
                {
                    UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        UpgradeProcess = Visibility.Hidden;
                        Upgrade_Text = myresourcedictionary["Lang_Update"] as string;
                        string caption = myresourcedictionary["Lang_Tips"] as string;
                        AduMessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                    UploadFileFlag = false;
                    Messenger.Default.Send(string.Empty, ViewMessenger.user_ssh_update_end);
                    UpgradeValue = 0;
                    return;
                }

                // From here every remote command goes through ExecuteChecked, so a non-zero exit
                // aborts the run into the outer catch; unzip -o overwrites existing files without
                // prompting.
                ExecuteChecked("cd /home/pi/upgrade/;unzip -o node-red-replace.zip");//解压node-red压缩包
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 10;
                }));
                ExecuteChecked("cd /home/pi/upgrade/;unzip -o webserver-replace.zip");//解压webservices压缩包
                // No progress is added after the second unzip.
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {

                }));
                ExecuteChecked("cd /home/pi/upgrade/;unzip -o capp-replace.zip");//解压capp压缩包
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 10;
                }));

                //合并node-red文件
                ExecuteChecked("cd /home/pi/upgrade/node-red-replace/;sudo cp -arf  core          /usr/local/lib/node_modules/node-red/node_modules/@node-red/nodes");
                ExecuteChecked("cd /home/pi/upgrade/node-red-replace/;sudo cp -arf locales        /usr/local/lib/node_modules/node-red/node_modules/@node-red/nodes");
                ExecuteChecked("cd /home/pi/upgrade/node-red-replace/;sudo cp -arf editor.json    /usr/local/lib/node_modules/node-red/node_modules/@node-red/editor-client/locales/zh-CN");
                ExecuteChecked("cd /home/pi/upgrade/node-red-replace/;sudo cp -arf theme.js       /usr/local/lib/node_modules/node-red/node_modules/@node-red/editor-api/lib/editor");
                ExecuteChecked("cd /home/pi/upgrade/node-red-replace/;sudo cp -arf settings.js    /home/pi/.node-red");
                ExecuteChecked("cd /home/pi/upgrade/node-red-replace/;sudo cp -arf title.ico      /usr/local/lib/node_modules/node-red/node_modules/@node-red/editor-client/public/red/images");
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 10;
                }));

                //合并webservice文件     覆盖
                ExecuteChecked("cd /home/pi/upgrade/webserver-replace/;cp -arf *  /home/pi/edge8000/web");
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 10;
                }));

                //合并capp文件
                ExecuteChecked("cd /home/pi/upgrade/capp-replace/;cp -arf zh_node.app  /home/pi/edge8000/app");
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeValue += 10;
                }));
                // Marks the copied app as executable; cp above runs without sudo and chmod with
                // it.
                ExecuteChecked("cd /home/pi/edge8000/app/;sudo chmod +x zh_node.app");//本质就是设置权限


                sshClient.Disconnect();
                // Stopped before the dialog is posted, so the time shown covers the transfer only;
                // for example 42350 ms is shown as 42.35 followed by s.
                stopwatch.Stop();


                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeProcess = Visibility.Hidden;
                    Upgrade_Text = myresourcedictionary["Lang_Update"] as string;
                    double seconds = stopwatch.ElapsedMilliseconds / 1000.0;
                    string caption = myresourcedictionary["Lang_Tips"] as string;
                    string content = myresourcedictionary["Lang_Upgrade_completed_total_time"] as string;
                    var result = AduMessageBox.Show(content + seconds.ToString() + "s", caption, MessageBoxButton.OK, MessageBoxImage.Information);
                    if (result == MessageBoxResult.OK)
                    {
                        // user_ssh_update_over goes out only when the user closes the completion
                        // box with OK, after user_ssh_update_end has already been sent.
                        Messenger.Default.Send(string.Empty, ViewMessenger.user_ssh_update_over);
                    }
                }));

                // These run on the worker thread, so Messenger recipients of user_ssh_update_end
                // are called on that thread, and this runs before the posted dialog is seen.
                UploadFileFlag = false;
                Messenger.Default.Send(string.Empty, ViewMessenger.user_ssh_update_end);
                UpgradeProcess = Visibility.Hidden;
                Upgrade_Text = myresourcedictionary["Lang_Update"] as string;
                UpgradeValue = 0;
            }
            catch (Exception ex)
            {
                // Catches upload errors, dropped connections during the rm commands and every
                // non-zero exit from ExecuteChecked, and reports them the same way as the connect
                // failures.
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    UpgradeProcess = Visibility.Hidden;
                    Upgrade_Text = myresourcedictionary["Lang_Update"] as string;
                    string caption = myresourcedictionary["Lang_Tips"] as string;
                    AduMessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
                UploadFileFlag = false;
                Messenger.Default.Send(string.Empty, ViewMessenger.user_ssh_update_end);
                UpgradeValue = 0;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the next run always starts
                // from fresh clients.
                scpClient.Dispose();
                sshClient.Dispose();
            }

        }

        /// <summary>
        /// Runs one remote command and throws when it exits non-zero, so that a failed unzip or
        /// copy is not reported as a completed upgrade.
        /// </summary>
        private void ExecuteChecked(string commandText)
        {
            // Uses whichever sshClient the field holds, so it must only be called after the second
            // SSH connect in upgradeSSH.
            SshCommand command = sshClient.CreateCommand(commandText);
            command.Execute();
            if (command.ExitStatus != 0)
            {
                // For a command exiting with status 1, the message is the command text, " : ",
                // then its standard error output.
                throw new Exception(commandText + " : " + command.Error);
            }
        }
        #endregion

        private void Language_Change()
        {
            try
            {
                string requestedCulture = "";
                // Any other value leaves requestedCulture empty and lang_use_path as it was.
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

                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml", UriKind.Absolute);

                // Captured before the Add below, so the dictionary added there is never in this
                // list and is never removed.
                List<ResourceDictionary> existingResourceDictionaries = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();

                // Adds the requested language only if no loaded language dictionary already names
                // that culture in its source.
                if (!existingResourceDictionaries.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                {
                    Application.Current.Resources.MergedDictionaries.Add(dict);
                }

                for (int i = existingResourceDictionaries.Count() - 1; i >= 0; i--)
                {
                    ResourceDictionary resourceDictionaryToRemove = existingResourceDictionaries[i];
                    // Removes every earlier language dictionary whose source differs from the new
                    // one; switching zh-cn to en-us adds en-us and removes zh-cn, while
                    // reselecting zh-cn keeps the matching zh-cn entry.
                    if (resourceDictionaryToRemove.Source.OriginalString != dict.Source.OriginalString)
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(resourceDictionaryToRemove);
                    }

                }

                //切换语言 的时候 始终保持初始化
                myresourcedictionary = new ResourceDictionary();
                // Loaded on its own, apart from the application resources, because this class
                // reads strings from it by key.
                myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);


            }
            catch (Exception ex)
            {
                // Any failure while swapping dictionaries is shown as a warning and leaves
                // myresourcedictionary as it was before the call.
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    string caption = "ssh";
                    AduMessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                }));
            }
        }

    }
}
