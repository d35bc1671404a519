/*
 * Runs the logic behind a login screen with three modes: verification-code login,
 * account-and-password login, and setting a new password together with a code. Handlers registered
 * on the MvvmLight Messenger receive control references, the owner window and language changes
 * from the view. The bound command only raises one of four flag fields. A background thread polls
 * those flags about every millisecond and runs the matching request against
 * Properties.Settings.Default.serverPath, some on the worker thread and some posted to the UI
 * dispatcher. Results go back to the view as Messenger notifications or message boxes, and each
 * successful login sends login_successful with the account. All user-facing text is looked up in
 * myresourcedictionary, which is only filled once a language-change message has been handled.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using IOTClient.Controls;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HttpHelper;

namespace IOTClient.ViewModel
{
    /// <summary>
    /// The flag fields and the input properties are shared between the UI thread and the polling
    /// thread. Code_Login and User_Login send their HTTP requests from the worker thread.
    /// User_Req_Code and User_Init_Login post their whole request to the UI dispatcher.
    /// </summary>
    public class LoginViewMode:ViewModelBase
    {
        /// <summary>
        /// Login password box, received through the user_login_password message. It is read on the
        /// UI thread in User_Login and is filled with the remembered password when it arrives. It
        /// stays null until that message is handled.
        /// </summary>
        private IOTClient.Controls.Metro.AduPasswordBox password;
        /// <summary>
        /// New-password box for the set-password mode. User_Init_Login reads its text as the psk
        /// value and compares it with passwordNewConfirm.
        /// </summary>
        private IOTClient.Controls.Metro.AduPasswordBox passwordNew;
        /// <summary>
        /// Confirmation box that must hold exactly the same text as passwordNew before
        /// User_Init_Login sends anything.
        /// </summary>
        private IOTClient.Controls.Metro.AduPasswordBox passwordNewConfirm;
        /// <summary>
        /// Owner passed to every AduMessageBox.Show, set by the user_main_window_owner message.
        /// Boxes shown before that message arrives get a null owner.
        /// </summary>
        private Window faterWindow;

        /// <summary>
        /// Polling thread created and started by the constructor. It loops for the life of the
        /// object.
        /// </summary>
        private Thread thread_RealTime_CheckUserCMD;

        /// <summary>
        /// Command flags. UserClick sets them true, and user_req_code can also be set by a
        /// Messenger message. Each handler clears its own flag when it starts or finishes, and
        /// Reset_ALL_Cmd clears all four after any exception.
        /// </summary>
        private bool user_req_code = false;
        private bool code_login = false;
        private bool user_login = false;
        private bool user_init_login = false;

        #region 属性定义
        /// <summary>
        /// Backing field for Remmenber_Pass_Vis. The Vertify_Mode_Index setter keeps it in step, so
        /// it is Visible only while the index is 1.
        /// </summary>
        private Visibility _Remmenber_Pass_Vis = Visibility.Hidden;
        /// <summary>
        /// Remember-password check state. It is set true when remembered credentials are restored,
        /// and it decides what User_Login stores after a successful login.
        /// </summary>
        private bool _Remmenber_Pass = false;
        /// <summary>
        /// Current mode. Change_Vertify_Mode toggles it between 0 and 1. It is set to 2 by the
        /// Init_Account command and by server code "3" in User_Login.
        /// </summary>
        private int _Vertify_Mode_Index = 0;
        /// <summary>
        /// Text for the current mode. It is picked from myresourcedictionary by mode index, and the
        /// property setter removes its spaces.
        /// </summary>
        private string _Now_Vertify_Lable = "";
        /// <summary>
        /// Text for the mode that Change_Mode switches to. It only distinguishes index 0 from any
        /// other index.
        /// </summary>
        private string _Other_Vertify_Lable = "";
        /// <summary>
        /// Verification code typed by the user. Code_Login requires it to be non-empty, and
        /// User_Init_Login sends it as vCode.
        /// </summary>
        private string _Verification_Code = "";
        /// <summary>
        /// Account typed by the user. It is checked for emptiness before every request and then
        /// sent with all whitespace removed.
        /// </summary>
        private string _User_Account_Code = "";
        private string _User_Pass_word = "";
        private string _User_Init_word = "";
        private string _User_Init_Confirm_word = "";

        /// <summary>
        /// Localized strings used for every tip and notification in this class. It starts empty and
        /// is replaced by Language_Change, so text lookups only yield strings after a
        /// user_change_lang message has been handled.
        /// </summary>
        private ResourceDictionary myresourcedictionary = new ResourceDictionary();
        /// <summary>
        /// Component path of the language file loaded into myresourcedictionary. Language_Change
        /// overwrites it for indexes 0 and 1 only.
        /// </summary>
        private String lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";

        /// <summary>
        /// Language index from the user_change_lang message. 0 maps to zh-cn and 1 to en-us in
        /// Language_Change.
        /// </summary>
        private int language_use = 0;

        private bool _Remember_login_status = false;
        /// <summary>
        /// Initialize is called first, on the constructing thread, before anything in this class
        /// posts to UIDispatcher. The worker is started before the Messenger registrations, but it
        /// only acts once a flag is set, and flags are set only after registration or through the
        /// command.
        /// </summary>
        public LoginViewMode()
        {
            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.Initialize();
            RealTime_CheckUserCMD_Thread_Init();
            Sub_View_Messenger();
        }

        /// <summary>
        /// Each registration is tied to a ViewMessengers token, so a handler only receives messages
        /// of its type that carry that token.
        /// </summary>
        private void Sub_View_Messenger()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<int>(this, ViewMessengers.ViewMessenger.user_change_lang, (x) =>
            {
                // The index is stored before Language_Change runs, because Language_Change reads
                // language_use to choose the file. The labels are assigned after the reload, so
                // they come from the new dictionary.
                language_use = x;
                Language_Change();
                // The labels are set again for the current Vertify_Mode_Index.
                Other_Vertify_Lable = myresourcedictionary[Vertify_Mode_Index == 0 ? "Lang_Account_password_login" : "Lang_Verification_code_login"] as string;
                // Index 0 shows the code-login key, 1 the account-password key, and any other
                // value shows the reset-password key. For example, a change of language while in
                // mode 2 keeps the reset title in the new language.
                Now_Vertify_Lable = myresourcedictionary[Vertify_Mode_Index == 0 ? "Lang_Verification_code_login" : Vertify_Mode_Index == 1 ? "Lang_Account_password_login" : "Lang_Login_reset_password"] as string;
            });

            // The string payload is ignored. The message has the same effect as the User_Req_Code
            // command: the next polling pass sends the code request.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<String>(this, ViewMessengers.ViewMessenger.user_req_vertify_code, (x) =>
            {
                user_req_code = true;
            });

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Window>(this, ViewMessengers.ViewMessenger.user_main_window_owner, (x) =>
            {
                faterWindow = x;
            });

            // Besides keeping the box reference, this handler restores remembered credentials. It
            // does this only when the settings were written on a machine with the same
            // MachineGuid. Any exception in this block is swallowed, and the box stays as the view
            // supplied it.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<IOTClient.Controls.Metro.AduPasswordBox>(this, ViewMessengers.ViewMessenger.user_login_password, (x) =>
            {
                try
                {
                    password = x;

                    // Both the 64-bit and 32-bit views of HKLM are opened, so MachineGuid under
                    // SOFTWARE\Microsoft\Cryptography is read from either registry view.
                    Microsoft.Win32.RegistryKey OpenBaseKey1 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                    Microsoft.Win32.RegistryKey OpenBaseKey2 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                    Microsoft.Win32.RegistryKey RegKey1 = OpenBaseKey1.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
                    Microsoft.Win32.RegistryKey RegKey2 = OpenBaseKey2.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
                    // "default" is the fallback when the value is absent. The checks below treat
                    // it as "no value".
                    object MachineGuid1 = RegKey1.GetValue("MachineGuid", "default");
                    object MachineGuid2 = RegKey2.GetValue("MachineGuid", "default");
                    // All four keys are closed, disposed and cleared before the values are
                    // compared, so no registry handle outlives this block.
                    RegKey1.Close();
                    RegKey2.Close();
                    OpenBaseKey1.Close();
                    OpenBaseKey2.Close();
                    RegKey1.Dispose();
                    RegKey2.Dispose();
                    OpenBaseKey1.Dispose();
                    OpenBaseKey2.Dispose();
                    RegKey1 = null;
                    RegKey2 = null;
                    OpenBaseKey1 = null;
                    OpenBaseKey2 = null;
                    // The 64-bit value wins. The 32-bit value is used only when the first is
                    // missing or "default". When neither is present the string stays empty and the
                    // settings are left untouched.
                    string localmachineGuid = "";
                    if (MachineGuid1 != null && MachineGuid1.ToString() != "default")
                    {
                        localmachineGuid = MachineGuid1.ToString();
                    }
                    else
                    {
                        if (MachineGuid2 != null && MachineGuid2.ToString() != "default")
                        {
                            localmachineGuid = MachineGuid2.ToString();
                        }
                    }
                    if (localmachineGuid.Length > 0)
                    {
                        // A match means the stored settings belong to this machine. The account
                        // and the decrypted password are restored only when ifUserPass was saved
                        // as true.
                        if (Properties.Settings.Default.localKey == localmachineGuid)
                        {
                            if (Properties.Settings.Default.ifUserPass)
                            {
                                Remmenber_Pass = true;
                                // UnprotectPassword turns the stored Base64 DPAPI text back into
                                // the password typed at the last successful remembered login.
                                password.Password = UnprotectPassword(Properties.Settings.Default.userPass);
                                User_Account_Code = Properties.Settings.Default.username;
                            }
                        }
                        else
                        {
                            // On a different or first-seen MachineGuid, the new key is stored and
                            // any remembered account and password are wiped and saved. Credentials
                            // written on another machine are therefore never loaded here.
                            Properties.Settings.Default.localKey = localmachineGuid;
                            Properties.Settings.Default.ifUserPass = false;
                            Properties.Settings.Default.userPass = "";
                            Properties.Settings.Default.username = "";
                            Properties.Settings.Default.Save();
                        }
                    }
                }
                catch { }
            });

            // The box is only stored. Its text is read when the Modify_Login command runs.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<IOTClient.Controls.Metro.AduPasswordBox>(this, ViewMessengers.ViewMessenger.user_login_new_password, (x) =>
            {
                passwordNew = x;
            });

            // Kept so that User_Init_Login can compare it with passwordNew.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<IOTClient.Controls.Metro.AduPasswordBox>(this, ViewMessengers.ViewMessenger.user_login_new_confirm_password, (x) =>
            {
                passwordNewConfirm = x;
            });
        }

        #endregion

        /// <summary>
        /// The worker is a background thread, so it does not keep the process alive after the
        /// foreground threads end.
        /// </summary>
        private void RealTime_CheckUserCMD_Thread_Init()
        {
            thread_RealTime_CheckUserCMD = new Thread(new ThreadStart(() => RealTime_CheckUserCMD()));
            thread_RealTime_CheckUserCMD.SetApartmentState(ApartmentState.STA);    //设置为单线程方式
            thread_RealTime_CheckUserCMD.IsBackground = true;
            thread_RealTime_CheckUserCMD.Start();
        }

        /// <summary>
        /// Each pass calls the four handlers in a fixed order, and each returns at once unless its
        /// flag is set. If two flags are set before a pass, the code request runs before code
        /// login, then password login, then the set-password request. Every handler catches its own
        /// exceptions, so the loop keeps running after a failed request.
        /// </summary>
        public void RealTime_CheckUserCMD()
        {
            while (true)
            {
                User_Req_Code();
                Code_Login();
                User_Login();
                User_Init_Login();

                // Sleeping 1 ms between passes yields the CPU while still picking up a command
                // within about a millisecond.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Null is treated as an empty string. The UTF-8 bytes are encrypted with Windows DPAPI
        /// under the current user scope with no extra entropy, and the result is Base64-encoded to
        /// fit the string setting. Only the same Windows user can reverse it.
        /// </summary>
        private static string ProtectPassword(string plain)
        {
            byte[] data = Encoding.UTF8.GetBytes(plain ?? "");
            return Convert.ToBase64String(ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Null or empty input gives an empty string. Any other value is Base64-decoded and
        /// decrypted with the same scope as ProtectPassword. If the text is not valid Base64, or
        /// cannot be decrypted for this user, the stored string itself is returned.
        /// </summary>
        private static string UnprotectPassword(string stored)
        {
            if (string.IsNullOrEmpty(stored))
            {
                return "";
            }
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        /// <summary>
        /// Cancels every pending command at once. Each catch block calls it, so a command set while
        /// another was failing does not run afterwards.
        /// </summary>
        private void Reset_ALL_Cmd()
        {
            user_req_code = false;
            code_login = false;
            user_login = false;
            user_init_login = false;
        }

        /// <summary>
        /// The flag is cleared and the whole request, including the HTTP call, is posted to the UI
        /// dispatcher, where User_Account_Code is read. Every outcome except server code "0" sends
        /// user_req_vertify_code_over.
        /// </summary>
        private void User_Req_Code()
        {
            try
            {
                if (user_req_code)
                {
                    user_req_code = false;
                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                    {
                        try
                        {
                            // The URL is built before the emptiness check. The account has all
                            // whitespace removed and is escaped; for example, " ab c" becomes
                            // "abc". An empty account then throws "Account NULL", which the catch
                            // below turns into a message box.
                            string req_vertify_code_path = Properties.Settings.Default.serverPath + "/client/terminal/account/?user=" + Uri.EscapeDataString(Regex.Replace(User_Account_Code, @"\s", ""));
                            if (User_Account_Code.Length == 0)
                            {
                                throw new Exception("Account NULL");
                            }
                            // A null response is handled by the final else branch as a request
                            // failure.
                            string res = HttpHelpers.GetHttpResponse(req_vertify_code_path, 6000);
                            if (res != null)
                            {
                                JsonSerializerSettings SetNullValuesAsEmpty = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                };
                                // Missing members and nulls are ignored while parsing. The "code"
                                // field is compared as text, and if it is absent the indexer gives
                                // null and ToString throws into the catch below.
                                JObject obj = (JObject)JsonConvert.DeserializeObject(res, SetNullValuesAsEmpty);
                                // Code "0" shows a success notification and does not send
                                // user_req_vertify_code_over.
                                if (obj["code"].ToString() == "0")
                                {
                                    string tipsTitle = myresourcedictionary["Lang_Code_Req_OK"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Success

                                    };

                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                }
                                else if (obj["code"].ToString() == "1")
                                {
                                    // Code "1" shares its text key with unknown codes and the
                                    // null-response case.
                                    string tipsTitle = myresourcedictionary["Lang_Code_Req_NO_1"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Error

                                    };
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                                }
                                else if (obj["code"].ToString() == "2")
                                {
                                    // Code "2" is the only request failure with its own text key,
                                    // Lang_Code_Req_NO_2.
                                    string tipsTitle = myresourcedictionary["Lang_Code_Req_NO_2"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Error

                                    };
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                                }
                                else
                                {
                                    string tipsTitle = myresourcedictionary["Lang_Code_Req_NO_1"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Error

                                    };
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                                }
                            }
                            else
                            {
                                string tipsTitle = myresourcedictionary["Lang_Code_Req_NO_1"] as string;
                                string tipsContent = DateTime.Now.ToString();
                                Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                {
                                    Title = tipsTitle,
                                    Content = tipsContent,
                                    NotifiactionType = EnumPromptType.Error

                                };
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                            }
                        }
                        catch (Exception xe)
                        {
                            // The view is told the request is over before the flags are reset and
                            // the exception text is shown. The message box is posted again to the
                            // dispatcher rather than shown inline.
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                            Reset_ALL_Cmd();
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                            {
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }));
                        }
                    }));
                    // The flag is cleared again after the post, in case it was set while
                    // BeginInvoke was being queued.
                    user_req_code = false;
                }
            }
            catch (Exception xe)
            {
                // This outer catch only sees failures that happen while the request is being
                // posted, because the posted work has its own catch.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                Reset_ALL_Cmd();
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                    Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                    return;
                }));
            }
        }

        /// <summary>
        /// Runs entirely on the worker thread, including the blocking HTTP GET. Each empty-input
        /// check posts its message box and clears code_login before returning, so the command is
        /// not retried on the next pass.
        /// </summary>
        private void Code_Login()
        {
            try
            {
                if (code_login)
                {
                    // An empty account stops the login before any request, with the "user cannot
                    // be empty" tip.
                    if (User_Account_Code.Length == 0)
                    {
                        DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                        {
                            String tipsTitle = myresourcedictionary["Lang_Tips"] as string;

                            String tipsText = myresourcedictionary["Lang_User_Can_Not_Null"] as string;
                            Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                            return;

                        }));
                        code_login = false;
                        return;
                    }
                    // An empty code gets the same treatment, with the "code cannot be empty" tip.
                    if (Verification_Code.Length == 0)
                    {
                        DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                        {
                            String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                            String tipsText = myresourcedictionary["Lang_Code_Can_Not_Null"] as string;
                            Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                            return;

                        }));
                        code_login = false;
                        return;
                    }
                    // Account and code are stripped of all whitespace and escaped for the query
                    // string.
                    string vertify_code_path = Properties.Settings.Default.serverPath + "/client/terminal/login/?user=" + Uri.EscapeDataString(Regex.Replace(User_Account_Code, @"\s", "")) + "&vCode=" + Uri.EscapeDataString(Regex.Replace(Verification_Code, @"\s", ""));
                    // The verification code travels as the vCode query parameter of a GET. A null
                    // response goes to the Lang_Code_V_OK_2 notification below.
                    string res = HttpHelpers.GetHttpResponse(vertify_code_path, 6000);
                    if (res != null)
                    {
                        JsonSerializerSettings SetNullValuesAsEmpty = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        JObject obj = (JObject)JsonConvert.DeserializeObject(res, SetNullValuesAsEmpty);
                        // Only code "0" counts as success. It sends the notification, then
                        // login_successful with the account as typed, then
                        // user_req_vertify_code_over. Every other code shows the Lang_Code_V_NO_3
                        // notification.
                        if (obj["code"].ToString() == "0")
                        {
                            string tipsTitle = myresourcedictionary["Lang_Code_V_OK"] as string;
                            string tipsContent = DateTime.Now.ToString();
                            Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                            {
                                Title = tipsTitle,
                                Content = tipsContent,
                                NotifiactionType = EnumPromptType.Success

                            };

                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);

                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(User_Account_Code, ViewMessengers.ViewMessenger.login_successful);
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                        }
                        else
                        {
                            string tipsTitle = myresourcedictionary["Lang_Code_V_NO_3"] as string;
                            string tipsContent = DateTime.Now.ToString();
                            Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                            {
                                Title = tipsTitle,
                                Content = tipsContent,
                                NotifiactionType = EnumPromptType.Error

                            };
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                        }
                    }
                    else
                    {
                        string tipsTitle = myresourcedictionary["Lang_Code_V_OK_2"] as string;
                        string tipsContent = DateTime.Now.ToString();
                        Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                        {
                            Title = tipsTitle,
                            Content = tipsContent,
                            NotifiactionType = EnumPromptType.Error

                        };
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                    }
                    // Cleared after both the success and failure branches. An exception skips
                    // this, but Reset_ALL_Cmd in the catch clears it instead.
                    code_login = false;
                }
            }
            catch (Exception xe)
            {
                Reset_ALL_Cmd();
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                    Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                    return;
                }));
            }
        }

        /// <summary>
        /// The flag is cleared first. The inputs are read on the UI thread because the password box
        /// is a control. The worker thread waits for that read, then sends the POST itself. The
        /// busy indicator shown at the start is hidden on every exit path.
        /// </summary>
        private void User_Login()
        {
            try
            {
                if (user_login)
                {
                    // Sends true to show the busy indicator. Each return and catch below sends
                    // false to hide it.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(true, ViewMessengers.ViewMessenger.user_main_busy_show2);
                    user_login = false;
                    string post_body = "";
                    string url = "";
                    string password_Password = "";
                    bool input_failed = false;
                    // The posted block writes url, post_body, password_Password and input_failed,
                    // which are locals shared with the waiting worker thread below.
                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                    {
                        try
                        {
                            // Each validation failure sets input_failed before showing its tip, so
                            // the wait loop below ends and the worker hides the busy indicator.
                            if (User_Account_Code.Length == 0)
                            {
                                input_failed = true;
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                String tipsText = myresourcedictionary["Lang_User_Can_Not_Null"] as string;
                                Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }
                            if (password.Password.Length == 0)
                            {
                                input_failed = true;
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                String tipsText = myresourcedictionary["Lang_Password_Can_Not_Null"] as string;
                                Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }
                            url = Properties.Settings.Default.serverPath + "/client/terminal/login";
                            // Serialized as {"user":"…","psk":"…"}, with all whitespace removed
                            // from both values. For example, a password "p w" is sent as "pw".
                            var postData = new
                            {
                                user = Regex.Replace(User_Account_Code, @"\s", ""),
                                psk = Regex.Replace(password.Password, @"\s", "")
                            };
                            // The exact text that was sent is kept, so the remembered password
                            // matches the one the server accepted.
                            password_Password = postData.psk;
                            post_body = JsonConvert.SerializeObject(postData);
                        }
                        catch (Exception xe)
                        {
                            input_failed = true;
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(false, ViewMessengers.ViewMessenger.user_main_busy_show2);
                            Reset_ALL_Cmd();
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                            {
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }));
                        }
                    }));
                    // Polls every 50 ms until the UI block has produced a body or reported a
                    // failure. A successful read always gives a non-empty JSON body, so one of the
                    // two conditions is always met once the block runs.
                    while (post_body.Length == 0 && !input_failed)
                    {
                        Thread.Sleep(50);
                    }
                    if (input_failed)
                    {
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(false, ViewMessengers.ViewMessenger.user_main_busy_show2);
                        return;
                    }
                    // A null result is reported with the Lang_Code_V_OK_2 notification.
                    string res = HttpHelpers.Postdata(post_body, url);
                    if (res != null)
                    {
                        JsonSerializerSettings SetNullValuesAsEmpty = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        JObject obj = (JObject)JsonConvert.DeserializeObject(res, SetNullValuesAsEmpty);
                        // On code "0" the credentials are remembered before login_successful is
                        // sent, so the settings are saved even if a receiver of that message
                        // fails.
                        if (obj["code"].ToString() == "0")
                        {
                            string tipsTitle = myresourcedictionary["Lang_Code_V_OK"] as string;
                            string tipsContent = DateTime.Now.ToString();
                            Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                            {
                                Title = tipsTitle,
                                Content = tipsContent,
                                NotifiactionType = EnumPromptType.Success

                            };
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);

                            // With the box checked, the DPAPI-protected password and the account
                            // overwrite the stored pair. With it unchecked, the old pair stays in
                            // settings, but ifUserPass becomes false, so it is not restored next
                            // time.
                            if (Remmenber_Pass)
                            {
                                Properties.Settings.Default.userPass = ProtectPassword(password_Password);
                                Properties.Settings.Default.username = User_Account_Code;
                            }
                            Properties.Settings.Default.ifUserPass = Remmenber_Pass;
                            Properties.Settings.Default.Save();

                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(User_Account_Code, ViewMessengers.ViewMessenger.login_successful);
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                        }
                        else if (obj["code"].ToString() == "1")
                        {
                            // Code "1" maps to Lang_Code_V_NO_4 and code "2" to Lang_Code_V_NO_1.
                            string tipsTitle = myresourcedictionary["Lang_Code_V_NO_4"] as string;
                            string tipsContent = DateTime.Now.ToString();
                            Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                            {
                                Title = tipsTitle,
                                Content = tipsContent,
                                NotifiactionType = EnumPromptType.Error

                            };
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                        }
                        else if (obj["code"].ToString() == "2")
                        {
                            string tipsTitle = myresourcedictionary["Lang_Code_V_NO_1"] as string;
                            string tipsContent = DateTime.Now.ToString();
                            Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                            {
                                Title = tipsTitle,
                                Content = tipsContent,
                                NotifiactionType = EnumPromptType.Error

                            };
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                        }
                        else if (obj["code"].ToString() == "3")
                        {
                            // Code "3" shows the Lang_Login_init_password tip and switches to mode
                            // 2, which also hides the remember-password control through the
                            // Vertify_Mode_Index setter.
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                            {
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                String tipsText = myresourcedictionary["Lang_Login_init_password"] as string;
                                Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }));
                            Vertify_Mode_Index = 2;
                        }
                        else
                        {
                            // Other codes append the raw code to the time text, for example
                            // "<time>code:7", so the value can be read from the notification.
                            string tipsTitle = myresourcedictionary["Lang_Code_V_NO_3"] as string;
                            string tipsContent = DateTime.Now.ToString();
                            Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                            {
                                Title = tipsTitle,
                                Content = tipsContent + "code:" + obj["code"].ToString(),
                                NotifiactionType = EnumPromptType.Error

                            };
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                        }
                    }
                    else
                    {
                        string tipsTitle = myresourcedictionary["Lang_Code_V_OK_2"] as string;
                        string tipsContent = DateTime.Now.ToString();
                        Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                        {
                            Title = tipsTitle,
                            Content = tipsContent,
                            NotifiactionType = EnumPromptType.Error

                        };
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                    }
                    // Hides the busy indicator after every server outcome, including a null
                    // response.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(false, ViewMessengers.ViewMessenger.user_main_busy_show2);

                }
            }
            catch (Exception xe)
            {
                // The busy indicator is hidden and all flags are cleared before the exception text
                // is posted to a message box.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(false, ViewMessengers.ViewMessenger.user_main_busy_show2);
                Reset_ALL_Cmd();
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                    Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                    return;
                }));
            }
        }

        /// <summary>
        /// The flag is cleared, and then validation, the POST and the result handling all run on
        /// the UI dispatcher, because both password boxes are read there.
        /// </summary>
        private void User_Init_Login()
        {
            try
            {
                if (user_init_login)
                {
                    user_init_login = false;
                    DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                    {
                        try
                        {
                            // Checks run in order: account not empty, new password not empty, both
                            // boxes equal. The first failing check shows its tip and stops without
                            // a request.
                            if (User_Account_Code.Length == 0)
                            {
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                String tipsText = myresourcedictionary["Lang_User_Can_Not_Null"] as string;
                                Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }
                            if (passwordNew.Password.Length == 0)
                            {
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                String tipsText = myresourcedictionary["Lang_Password_Can_Not_Null"] as string;
                                Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }
                            // Plain string equality, so the two boxes must match exactly,
                            // including case, before the whitespace stripping below.
                            if (passwordNew.Password != passwordNewConfirm.Password)
                            {
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                String tipsText = myresourcedictionary["Lang_The_passwords_entered_twice_are_inconsistent"] as string;
                                Controls.Metro.AduMessageBox.Show(tipsText, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }
                            string url = Properties.Settings.Default.serverPath + "/client/terminal/account";
                            // Serialized as {"user":"…","psk":"…","vCode":"…"}, with all
                            // whitespace removed from each value, and posted to the account
                            // endpoint.
                            var postData = new
                            {
                                user = Regex.Replace(User_Account_Code, @"\s", ""),
                                psk = Regex.Replace(passwordNew.Password, @"\s", ""),
                                vCode = Regex.Replace(Verification_Code, @"\s", "")
                            };
                            string post_body = JsonConvert.SerializeObject(postData);
                            string res = HttpHelpers.Postdata(post_body, url);
                            if (res != null)
                            {
                                JsonSerializerSettings SetNullValuesAsEmpty = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                };
                                JObject obj = (JObject)JsonConvert.DeserializeObject(res, SetNullValuesAsEmpty);
                                // Code "0" is treated as a completed login, with the same three
                                // messages as a successful password login. Credentials are not
                                // stored on this path.
                                if (obj["code"].ToString() == "0")
                                {
                                    string tipsTitle = myresourcedictionary["Lang_Code_V_OK"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Success

                                    };

                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(User_Account_Code, ViewMessengers.ViewMessenger.login_successful);
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", ViewMessengers.ViewMessenger.user_req_vertify_code_over);
                                }
                                else if (obj["code"].ToString() == "1")
                                {
                                    // Code "1" maps to Lang_Code_V_NO_1 and code "2" to
                                    // Lang_Code_V_NO_2.
                                    string tipsTitle = myresourcedictionary["Lang_Code_V_NO_1"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Error

                                    };
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                }
                                else if (obj["code"].ToString() == "2")
                                {
                                    string tipsTitle = myresourcedictionary["Lang_Code_V_NO_2"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Error

                                    };
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                }
                                else if (obj["code"].ToString() == "255")
                                {
                                    // Code "255", any other code and a null response all show the
                                    // Lang_Code_V_NO_3 notification.
                                    string tipsTitle = myresourcedictionary["Lang_Code_V_NO_3"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Error

                                    };
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                }
                                else
                                {
                                    string tipsTitle = myresourcedictionary["Lang_Code_V_NO_3"] as string;
                                    string tipsContent = DateTime.Now.ToString();
                                    Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                    {
                                        Title = tipsTitle,
                                        Content = tipsContent,
                                        NotifiactionType = EnumPromptType.Error

                                    };
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                                }
                            }
                            else
                            {
                                string tipsTitle = myresourcedictionary["Lang_Code_V_NO_3"] as string;
                                string tipsContent = DateTime.Now.ToString();
                                Controls.Metro.NotifiactionModel notify = new Controls.Metro.NotifiactionModel
                                {
                                    Title = tipsTitle,
                                    Content = tipsContent,
                                    NotifiactionType = EnumPromptType.Error

                                };
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(notify, ViewMessengers.ViewMessenger.user_main_notify_show);
                            }
                        }
                        catch (Exception xe)
                        {
                            // Runs on the UI thread inside the posted block. It clears every flag
                            // and posts the exception text as a further message box.
                            Reset_ALL_Cmd();
                            DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                            {
                                String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                                Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                                return;
                            }));
                        }
                    }));
                }
            }
            catch (Exception xe)
            {
                Reset_ALL_Cmd();
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    String tipsTitle = myresourcedictionary["Lang_Tips"] as string;
                    Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                    return;
                }));
            }
        }
        /// <summary>
        /// Each read of the property creates a new RelayCommand. Its string parameter chooses the
        /// action, and unknown values do nothing. Apart from Init_Account and Change_Mode, the
        /// commands only set a flag, which the polling thread handles on its next pass.
        /// </summary>
        public System.Windows.Input.ICommand UserClick
        {
            get
            {
                return new RelayCommand<string>((e) =>
                {
                    switch (e)
                    {
                        case "Init_Account":
                            // Switches to the set-password mode and its title at once, without any
                            // request.
                            Vertify_Mode_Index = 2;
                            Now_Vertify_Lable = myresourcedictionary["Lang_Login_reset_password"] as string;
                            break;
                        case "Code_Login":
                            code_login = true;
                            break;
                        case "User_Req_Code":
                            user_req_code = true;
                            break;
                        case "User_Login":
                            user_login = true;
                            break;
                        case "Modify_Login":
                            user_init_login = true;
                            break;
                        case "Change_Mode":
                            Change_Vertify_Mode();
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Index 0 goes to 1, and any other index, including 2, goes back to 0. The two labels are
        /// swapped to match; for example, from mode 2 the next click shows the code-login text as
        /// the current mode.
        /// </summary>
        private void Change_Vertify_Mode()
        {
            if (Vertify_Mode_Index == 0)
            {
                Vertify_Mode_Index = 1;
                Other_Vertify_Lable = myresourcedictionary["Lang_Verification_code_login"] as string;
                Now_Vertify_Lable = myresourcedictionary["Lang_Account_password_login"] as string;
            }
            else
            {
                Vertify_Mode_Index = 0;
                Other_Vertify_Lable = myresourcedictionary["Lang_Account_password_login"] as string;
                Now_Vertify_Lable = myresourcedictionary["Lang_Verification_code_login"] as string;
            }
        }
        /// <summary>
        /// MvvmLight's Set raises PropertyChanged only when the value changes. The explicit call
        /// raises it again on every assignment.
        /// </summary>
        public Visibility Remmenber_Pass_Vis
        {
            get { return _Remmenber_Pass_Vis; }
            set
            {
                Set(ref _Remmenber_Pass_Vis, value);
                RaisePropertyChanged("Remmenber_Pass_Vis");
            }
        }
        /// <summary>
        /// Read by User_Login after a successful login to decide whether to store the protected
        /// password and the account.
        /// </summary>
        public bool Remmenber_Pass
        {
            get { return _Remmenber_Pass; }
            set
            {
                Set(ref _Remmenber_Pass, value);
                RaisePropertyChanged("Remmenber_Pass");
            }
        }
        /// <summary>
        /// The setter derives the remember-password visibility: only index 1 makes it Visible, and
        /// 0 and 2 hide it. User_Login also assigns it from the worker thread on code "3".
        /// </summary>
        public int Vertify_Mode_Index
        {
            get { return _Vertify_Mode_Index; }
            set
            {
                Set(ref _Vertify_Mode_Index, value);
                if (_Vertify_Mode_Index == 1)
                {
                    Remmenber_Pass_Vis = Visibility.Visible;
                }
                else
                {
                    Remmenber_Pass_Vis = Visibility.Hidden;
                }
                RaisePropertyChanged("Vertify_Mode_Index");
            }
        }

        /// <summary>
        /// Set stores the value first, and then ASCII spaces are removed from the field. The event
        /// raised by Set can carry the unstripped text, so the explicit raise lets bindings read
        /// the stripped one. The value must not be null, because Replace runs on it.
        /// </summary>
        public string Now_Vertify_Lable
        {
            get { return _Now_Vertify_Lable; }
            set
            {
                Set(ref _Now_Vertify_Lable, value);
                _Now_Vertify_Lable = _Now_Vertify_Lable.Replace(" ", "");
                RaisePropertyChanged("Now_Vertify_Lable");
            }
        }

        /// <summary>
        /// Same space stripping as Now_Vertify_Lable, applied to the text of the other mode.
        /// </summary>
        public string Other_Vertify_Lable
        {
            get { return _Other_Vertify_Lable; }
            set
            {
                Set(ref _Other_Vertify_Lable, value);
                _Other_Vertify_Lable = _Other_Vertify_Lable.Replace(" ", "");
                RaisePropertyChanged("Other_Vertify_Lable");
            }
        }

        /// <summary>
        /// Only ASCII spaces are removed here. Tabs and other whitespace are removed later, when
        /// the request builders apply Regex.Replace with \s.
        /// </summary>
        public string Verification_Code
        {
            get { return _Verification_Code; }
            set
            {
                Set(ref _Verification_Code, value);
                _Verification_Code = _Verification_Code.Replace(" ", "");
                RaisePropertyChanged("Verification_Code");
            }
        }

        /// <summary>
        /// For example, typing "user 01" stores "user01". The requests also remove any remaining
        /// whitespace before escaping or serializing.
        /// </summary>
        public string User_Account_Code
        {
            get { return _User_Account_Code; }
            set
            {
                Set(ref _User_Account_Code, value);
                _User_Account_Code = _User_Account_Code.Replace(" ", "");
                RaisePropertyChanged("User_Account_Code");
            }
        }

        /// <summary>
        /// Same pattern: the value is stored by Set, stripped of spaces, and announced again.
        /// </summary>
        public string User_Pass_word
        {
            get { return _User_Pass_word; }
            set
            {
                Set(ref _User_Pass_word, value);
                _User_Pass_word = _User_Pass_word.Replace(" ", "");
                RaisePropertyChanged("User_Pass_word");
            }
        }

        
        /// <summary>
        /// Same space-stripping setter as the other text properties.
        /// </summary>
        public string User_Init_word
        {
            get { return _User_Init_word; }
            set
            {
                Set(ref _User_Init_word, value);
                _User_Init_word = _User_Init_word.Replace(" ", "");
                RaisePropertyChanged("User_Init_word");
            }
        }
        
        /// <summary>
        /// Same space-stripping setter as User_Init_word.
        /// </summary>
        public string User_Init_Confirm_word
        {
            get { return _User_Init_Confirm_word; }
            set
            {
                Set(ref _User_Init_Confirm_word, value);
                _User_Init_Confirm_word = _User_Init_Confirm_word.Replace(" ", "");
                RaisePropertyChanged("User_Init_Confirm_word");
            }
        }

        public bool Remember_login_status
        {
            get { return _Remember_login_status; }
            set
            {
                Set(ref _Remember_login_status, value);
                RaisePropertyChanged("Remember_login_status");
            }
        }

        #region 变更语言
        /// <summary>
        /// Picks the culture file from language_use and swaps it into the application's merged
        /// dictionaries. It then reloads myresourcedictionary, which all lookups in this class use,
        /// from lang_use_path. For an index other than 0 or 1, lang_use_path keeps its previous
        /// value and requestedCulture stays empty.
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

                ResourceDictionary dict = new ResourceDictionary();

                dict.Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml");

                // Takes a snapshot of every merged dictionary whose source path contains "Langs".
                // Removing entries from MergedDictionaries below does not change this list.
                List<ResourceDictionary> dictList
                                               = Application.Current.Resources.MergedDictionaries
                                                            .Where(x => x.Source.OriginalString.Contains("Langs")).ToList();

                // The new dictionary is added only when no existing language dictionary's path
                // contains the culture name. For example, a loaded ".../Langs/en-us.xaml" blocks a
                // second en-us entry.
                if (!dictList.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                {
                    Application.Current.Resources.MergedDictionaries.Add(dict);
                }

                // Every language dictionary whose Source differs from the new one is removed.
                for (int i = (dictList.Count() - 1); i >= 0; i--)
                {
                    var x = dictList[i];
                    // Entries are compared by their original source strings, so only an entry
                    // written in exactly the same pack form as dict survives.
                    if (x.Source.OriginalString != dict.Source.OriginalString)
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(x);
                    }
                }
                // A new instance is created and loaded from the component path, so lookups made
                // after this line see the new language.
                myresourcedictionary = new ResourceDictionary();
                myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception xe)
            {
                // Loading or merging errors are shown in a message box with a fixed title, and the
                // previous dictionaries and strings stay as they were.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    String tipsTitle = "openvpn";
                    Controls.Metro.AduMessageBox.Show(xe.Message, tipsTitle, MessageBoxButton.OK, MessageBoxImage.Warning, faterWindow);
                    return;
                }));
            }
        }

        #endregion
    }
}
