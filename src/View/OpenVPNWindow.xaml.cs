using IOTClient.ViewMessengers;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Threading;
using IOTClient.Controls.Metro;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using MaterialDesignThemes.Wpf;
using ViewModelUIDispatcherHelper = IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper;

namespace IOTClient.View
{
    /// <summary>
    /// OpenVPNWindow.xaml
    /// </summary>
    public partial class OpenVPNWindow : Window
    {
        System.Windows.Window showMainWindow;
        ResourceDictionary myresourcedictionary = new ResourceDictionary() { Source = new Uri("/IOTClient;component/Langs/zh-cn.xaml", UriKind.RelativeOrAbsolute) };
        private string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        int language_use = 0;
        public OpenVPNWindow()
        {
            InitializeComponent();
            // This runs before the handlers that queue work through UIDispatcher are registered.
            ViewModelUIDispatcherHelper.Initialize();
            Sub_View_Messenger();
            // Messenger delivers only to recipients already registered, so the receiver of the log
            // box must exist before this window is constructed.
            Messenger.Default.Send<RichTextBox>(this.LogTextBox, ViewMessenger.userRichTextBox);
            button_MiniSize.Click += Btn_Min_Click;
            button_MaxSize.Click += Btn_Max_Click;
            btn_Close.Click += Btn_Close_Click;
        }

        /// <summary>
        /// Handles the window's Closing event: cancels the close (<c>e.Cancel = true</c>) and shows a confirmation
        /// dialog via AduMessageBox.Show asking whether to exit the OpenVPN session. On Yes, it sends a message to stop
        /// the OpenVPN device session (Messenger.Default.Send user_close_vpn_single_dev) and hides the window; otherwise the
        /// window stays open.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled. The window is hidden only on Yes and stays visible on
            // No. Before any language message, the title and text are the Chinese ones.
            e.Cancel = true;
            string caption = myresourcedictionary["Lang_Tips"] as string;
            string msg = myresourcedictionary["Lang_OpenVPN_Exit"] as string;
            MessageBoxResult ret = AduMessageBox.Show(msg, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, this);
            if (ret == MessageBoxResult.Yes)
            {
                // The stop request is sent before hiding, so the session end is requested even
                // while the log window is still up.
                Messenger.Default.Send<string>("", ViewMessenger.user_close_vpn_single_dev);
                this.Hide();
            }
        }

        /// <summary>
        /// Event handler for the window's close button click. It closes the OpenVPNWindow via this.Close().
        /// </summary>
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // This goes through OnClosing, so the close button also asks for confirmation.
            this.Close();
        }

        /// <summary>
        /// Event handler for maximize/restore. It toggles this window's WindowState between Maximized and Normal
        /// (restoring from maximized switches back to Normal).
        /// </summary>
        private void Btn_Max_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Maximized != this.WindowState ? WindowState.Maximized : WindowState.Normal;
        }

        /// <summary>
        /// Event handler for minimize: sets the window's WindowState to Minimized (Button.Click handler).
        /// </summary>
        private void Btn_Min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        void Sub_View_Messenger()
        {
            Messenger.Default.Register<string>(this, ViewMessenger.dev_openvpn_decete_result, x =>
            {
                // Queueing lets the sender continue instead of waiting on the modal dialog.
                // ShowDialog does not return until the window is hidden.
                ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                (System.Windows.Forms.MethodInvoker)(() =>
                {
                    // A second result while the window is already open leaves it as it is.
                    if (IsVisible) return;
                    Owner = showMainWindow;
                    this.ShowDialog();
                }));
            }, false);

            //main window handle
            Messenger.Default.Register<System.Windows.Window>(this, ViewMessenger.user_main_window_owner, x =>
            {
                showMainWindow = x;
            }, false);

            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, x =>
            {
                this.language_use = x;
                Language_Change();
            }, false);
        }

        /// <summary>
        /// Same rules as the group rename window: only 0 and 1 are mapped, and every other language
        /// dictionary in the merge is removed.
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

                ResourceDictionary res = new ResourceDictionary { Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml") };

                var userDictionary = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();
                if (!userDictionary.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                {
                    Application.Current.Resources.MergedDictionaries.Add(res);
                }
                for (int i = userDictionary.Count() - 1; i >= 0; i--)
                {
                    var item = userDictionary[i];
                    if (item.Source.OriginalString != res.Source.OriginalString)
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(item);
                    }
                }

                myresourcedictionary = new ResourceDictionary();
                myresourcedictionary.Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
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
