/*
 * Lets the user rename a group. Add checks the typed name and groupId and opens a confirmation
 * drawer. confirm_Click sends the window itself on user_rename_group_req and shows a busy
 * indicator. The user_rename_group_ret reply clears the busy indicator and either hides the window
 * or shows an error in the top drawer. Tip texts come from myresourcedictionary, which
 * Language_Change reloads on each user_change_lang message. Closing is turned into hiding, so the
 * same instance and its messenger registrations are reused for every rename.
 */
using IOTClient.DataModels;
using IOTClient.ViewMessengers;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using MaterialDesignThemes.Wpf;
using System.Windows.Controls.Primitives;
using System.Linq;
using IOTClient.Controls.Metro;
using ViewModelUIDispatcherHelper = IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper;

namespace IOTClient.View
{
    /// <summary>
    /// GroupRenameView.xaml
    /// </summary>
    public partial class GroupRenameView : Window
    {
        System.Windows.Window showMainWindow;
        /// <summary>
        /// Id of the group being renamed, set from outside; while it is empty, Add refuses the
        /// rename and shows the default-group tip.
        /// </summary>
        public string groupId = "";
        /// <summary>
        /// Source of this window's tip texts; it starts with no Source and gets one only in
        /// Language_Change.
        /// </summary>
        ResourceDictionary myresourcedictionary = new ResourceDictionary();
        private string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        /// <summary>
        /// Language index taken from user_change_lang: 0 selects zh-cn and 1 selects en-us.
        /// </summary>
        int language_use = 0;

        public GroupRenameView()
        {
            InitializeComponent();
            Sub_View_Messenger();
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Cancelling and hiding keep the window object, its groupId and its registrations alive
        /// for the next open.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        void Sub_View_Messenger()
        {
            Messenger.Default.Register<Window>(this, ViewMessenger.user_main_window_owner, x =>
            {
                showMainWindow = x;
            }, false);

            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, x =>
            {
                this.language_use = x;
                Language_Change();
            }, false);

            // Handler for the rename-group reply event.
            Messenger.Default.Register<ComRet>(this, ViewMessenger.user_rename_group_ret, x =>
            {
                // Controls are touched only inside this dispatcher callback, so the reply can be
                // sent from any thread.
                ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                (System.Windows.Forms.MethodInvoker)(() =>
                {
                    try
                    {
                        // Busy is cleared on every reply, success or failure, because
                        // confirm_Click set it before sending.
                        this.isBusy.IsBusy = false;
                        string tip = "";
                        switch (x.code)
                        {
                            // Code 0 is success: the ok icon is widened to 24, the error icon is
                            // collapsed to 0 width, and the window is hidden.
                            case 0:
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_0"] as string;
                                this.TipContent.Text = tip;
                                this.tipImgOk.Width = 24;
                                this.tipImgErr.Width = 0;
                                this.Hide();
                                break;
                            // Codes 1, 2 and 255 each map to their own resource text and open the
                            // top drawer with the error icon.
                            case 1:
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_4"] as string;
                                this.TipContent.Text = tip;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                this.DrawerHost.IsTopDrawerOpen = true;
                                break;
                            case 2:
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_2"] as string;
                                this.TipContent.Text = tip;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                this.DrawerHost.IsTopDrawerOpen = true;
                                break;
                            case 255:
                                tip = myresourcedictionary["Lang_Add_Group_Name_Code_3"] as string;
                                this.TipContent.Text = tip;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                this.DrawerHost.IsTopDrawerOpen = true;
                                break;
                            default:
                                // tip is still empty here, so only the server's err text is shown.
                                this.TipContent.Text = tip + x.err;
                                this.tipImgOk.Width = 0;
                                this.tipImgErr.Width = 24;
                                this.DrawerHost.IsTopDrawerOpen = true;
                                break;
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception inside the handler shows its message in the same layout as
                        // a failed code.
                        this.TipContent.Text = ex.Message;
                        this.tipImgOk.Width = 0;
                        this.tipImgErr.Width = 24;
                        this.DrawerHost.IsTopDrawerOpen = true;
                    }
                }));
            }, false);
        }
        /// <summary>
        /// The window instance itself is the request payload; busy stays on until the
        /// user_rename_group_ret reply arrives.
        /// </summary>
        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            //对接修改组名
            Messenger.Default.Send<GroupRenameView>(this, ViewMessenger.user_rename_group_req);
            isBusy.IsBusy = true;
            this.DrawerHost.IsBottomDrawerOpen = false;
        }
        /// <summary>
        /// Closes only the confirmation drawer; the typed name is kept.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DrawerHost.IsBottomDrawerOpen = false;
        }
        /// <summary>
        /// Opens the confirmation drawer in every case and picks its text. An empty name is checked
        /// before an empty groupId, and only when both are set is the confirm button given width 70
        /// and shown. For example, the name Lab gives the confirm text followed by "Lab ?".
        /// </summary>
        private void Add(object sender, RoutedEventArgs e)
        {
            this.DrawerHost.IsBottomDrawerOpen = true;
            string tip = "";
            // 先判断填入的的组名是否合法
            if (!(this.groupName.Text.Length > 0))
            {
                tip = myresourcedictionary["Lang_Rename_Group_Name_Null"] as string;
                this.TipContent1.Text = tip;
                // Width, MaxWidth and margin are zeroed as well as collapsing the button, so no
                // space is left where it was.
                this.confirm.MaxWidth = 0;//默认隐藏
                this.confirm.Width = 0;
                this.confirm.Margin = new Thickness(0, 0, 0, 0);
                this.confirm.Visibility = Visibility.Collapsed;

            }
            else if (!(groupId.Length > 0))
            {
                tip = myresourcedictionary["Lang_Rename_Default_Group"] as string;
                this.TipContent1.Text = tip;
                this.confirm.MaxWidth = 0;//默认隐藏
                this.confirm.Width = 0;
                this.confirm.Margin = new Thickness(0, 0, 0, 0);
                this.confirm.Visibility = Visibility.Collapsed;
            }
            else
            {
                tip = myresourcedictionary["Lang_Confirm_Group_Name"] as string;
                this.TipContent1.Text = tip + this.groupName.Text + " ?";
                this.confirm.MaxWidth = 70;
                this.confirm.Width = 70;
                this.confirm.Margin = new Thickness(5, 0, 5, 0);
                this.confirm.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Switches both the application-wide language dictionary and this window's own tip
        /// dictionary.
        /// </summary>
        void Language_Change()
        {
            try
            {
                string requestedCulture = "";

                switch (this.language_use)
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

                // res is built from the pack URI of the chosen culture, and it is the one language
                // dictionary kept in the merge.
                ResourceDictionary res = new ResourceDictionary { Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml") };

                // Only merged dictionaries whose source contains Langs are touched; all other
                // application resources stay.
                var userDictionary = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();
                // Adding is skipped when a Langs dictionary for this culture is already merged, so
                // the same language is not added twice.
                if (!userDictionary.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                {
                    Application.Current.Resources.MergedDictionaries.Add(res);
                }
                // Every language dictionary but the new one is removed. Example: switching from
                // [zh-cn] to en-us adds en-us and removes zh-cn.
                for (int i = userDictionary.Count() - 1; i >= 0; i--)
                {
                    var item = userDictionary[i];
                    if (item.Source.OriginalString != res.Source.OriginalString)
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(item);
                    }
                }

                // A fresh dictionary is loaded from lang_use_path, so later tip lookups in this
                // window use the new language.
                myresourcedictionary = new ResourceDictionary();
                myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                // A load failure is reported in a message box owned by this window and is not
                // rethrown.
                ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                (System.Windows.Forms.MethodInvoker)(() =>
                {
                    var caption = "openvpn";
                    AduMessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Warning, this);
                }));
            }
        }
    }
}
