/*
 * Lets the user create a group by name in a dialog that talks to the rest of the program only
 * through the MVVM Light messenger. Clicking Add opens a bottom drawer asking for confirmation.
 * confirm_Click sends the name on user_add_group_req and turns on the busy indicator. The reply
 * arrives later as an AddGroupRet on user_add_group_ret and is shown as a localized tip in the top
 * drawer. Tips are looked up in myresourcedictionary, which Language_Change rebuilds whenever an
 * int arrives on user_change_lang.
 */
using GalaSoft.MvvmLight.Messaging;
using IOTClient.DataModels;
using IOTClient.DispatcherHelper;
using IOTClient.Properties;
using IOTClient.ViewMessengers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

namespace IOTClient.View
{
    /// <summary>
    /// GroupAddView.xaml 的交互逻辑
    /// </summary>
    public partial class GroupAddView : Window
    {
        //载入对窗体父窗体
        Window showMainWindow = null;
        /// <summary>
        /// ResourceDictionary:语言仓库对象
        /// </summary>
        ResourceDictionary myresourcedictionary = new ResourceDictionary();
        //语言库文件路径
        string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        //当前应用程序语言对应的国家序号
        int language_use = 0;
        public GroupAddView()
        {
            InitializeComponent();

            // Registering in the constructor means replies and language changes are received even
            // while the window is hidden.
            Sub_View_Messenger();
        }
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps this instance, its fields and its
            // messenger registrations, so the window can be shown again; Btn_Close_Click also ends
            // up here.
            e.Cancel = true;
            this.Hide();
        }

        #region MVVM模式视图通讯
        private void Sub_View_Messenger()
        {
            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, x =>
            {
                showMainWindow = x;
            });

            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, x =>
            {
                language_use = x;
                Language_Change();
            });
            Messenger.Default.Register<AddGroupRet>(this, ViewMessenger.user_add_group_ret, x =>
            {
                // BeginInvoke queues the update on the UI dispatcher, so the controls are changed
                // on the UI thread whatever thread sends the result.
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    try
                    {
                        string tip = "";
                        // The busy indicator set in confirm_Click is cleared before any branch, so
                        // it goes off for every reply code and also when the catch below runs.
                        isBusy.IsBusy = false;
                        switch (x.code)
                        {
                            case 0://OK
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_0"] as string;
                                TipContent.Text = tip;
                                // Both icons share one slot: width 24 shows an icon and 0 hides
                                // it, so code 0 shows the success icon and every other code shows
                                // the error icon.
                                this.tipImgOk.Width = 24;
                                this.tipImgErr.Width = 0;
                                break;
                            case 1://重复
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_1"] as string;
                                TipContent.Text = tip;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                break;
                            case 2://非法
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_2"] as string;
                                TipContent.Text = tip;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                break;
                            // 255 and any unlisted code both use the Code_3 text; only the default
                            // branch appends x.groupId, e.g. code 7 with groupId "12" shows the
                            // Code_3 text followed by "12".
                            case 255://未知错误
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_3"] as string;
                                TipContent.Text = tip;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                break;
                            default:
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_3"] as string;
                                TipContent.Text = tip + x.groupId;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                break;
                        }

                        this.DrawerHost.IsTopDrawerOpen = true;
                    }
                    catch (Exception ex)
                    {
                        // A failure while building the tip is shown in the same drawer with the
                        // error icon.
                        TipContent.Text = ex.Message;
                        this.tipImgOk.Width = 0;
                        this.tipImgErr.Width = 24;
                        this.DrawerHost.IsTopDrawerOpen = true;
                    }
                }));
            });
        }
        #endregion

        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            // Only the request is sent here; the outcome arrives asynchronously on
            // user_add_group_ret, so the busy indicator stays on until then.
            Messenger.Default.Send<string>(this.groupName.Text, ViewMessenger.user_add_group_req);
            isBusy.IsBusy = true;
            this.DrawerHost.IsBottomDrawerOpen = false;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DrawerHost.IsBottomDrawerOpen = false;
        }
        private void Add(object sender, RoutedEventArgs e)
        {
            this.DrawerHost.IsBottomDrawerOpen = true;
            // Only an empty string counts as missing; a name made of spaces passes and is sent as
            // typed.
            if (this.groupName.Text.Length > 0)
            {
                var tip = myresourcedictionary["Lang_Confirm_Group_Name"] as string;
                TipContent1.Text = tip + this.groupName.Text + " ?";
                // Confirm gets its width and margin back here because the empty-name branch
                // collapses it to zero.
                this.confirm.MaxWidth = 70;
                this.confirm.Width = 70;
                this.confirm.Margin = new Thickness(5, 0, 5, 0);
                this.confirm.Visibility = Visibility.Visible;
            }
            else
            {
                var tip = myresourcedictionary["Lang_NULL_Group_Name"] as string;
                TipContent1.Text = tip;
                // Zero width and margin plus Hidden take the confirm button out of the layout, so
                // for an empty name the drawer offers only cancel.
                this.confirm.MaxWidth = 0;
                this.confirm.Width = 0;
                this.confirm.Margin = new Thickness(0, 0, 0, 0);
                this.confirm.Visibility = Visibility.Hidden;
            }

        }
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
                // Setting Source loads the file at once, so a load failure throws here and the
                // catch below reports it.
                dict.Source = new Uri(
                    "pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml");
                // Snapshot of the merged dictionaries whose source contains "Langs", so the
                // removal loop does not iterate the collection it changes.
                List<ResourceDictionary> langDictionaries = System.Windows.Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();

                // Merge the chosen language dictionary
                if (!langDictionaries.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(dict);

                // Remove the other language dictionaries
                for (int i = langDictionaries.Count() - 1; i >= 0; i--)
                {
                    // Every snapshot entry whose source string differs from the new pack URI is
                    // removed from the application resources; only an exact match stays.
                    ResourceDictionary dic = langDictionaries[i];
                    if (dic.Source.OriginalString != dict.Source.OriginalString)
                        System.Windows.Application.Current.Resources.MergedDictionaries.Remove(dic);
                }

                //初始化对象
                this.myresourcedictionary = new ResourceDictionary();
                // All tip lookups in this window read this local copy, not the application-wide
                // merge.
                this.myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    string caption = "openvpn";
                    Controls.Metro.AduMessageBox.Show(ex.Message, caption, System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation, this);
                }));
            }
        }
    }
}
