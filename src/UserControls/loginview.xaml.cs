/*
 * At construction, the login view hands three password controls to listeners over MVVM Light's
 * Messenger. Two verification-code buttons share one count-up timer: a click requests a code and
 * disables both buttons, and each tick updates their labels. Either 60 ticks or a
 * user_req_vertify_code_over message re-enables them. A user_change_lang message swaps the merged
 * language dictionary and reloads the local one from which every label here is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.ViewMessengers;
using IOTClient.Controls;

namespace IOTClient.UserControls
{
    /// <summary>
    /// Plain data holder; in this file it serves only as the element type of DemoList.
    /// </summary>
    public  class DemoModel
    {
        public string Cover { get; set; }
        public string Link { get; set; }
        public string details { get; set; }
    }
    public partial class LoginView : UserControl
    {
        public ObservableCollection<DemoModel> DemoList { get; set; } = new ObservableCollection<DemoModel>();
        System.Timers.Timer timer;
        /// <summary>
        /// Seconds counted in the running countdown; 0 doubles as the idle state that lets a click
        /// request a new code. It is written on the timer thread and read on the UI thread.
        /// </summary>
        public int currentCount = 0;

        /// <summary>
        /// Order matters: InitializeComponent creates passText and the buttons, and the dispatcher
        /// helper must be ready before any BeginInvoke through it. The timer must also exist before
        /// the first click.
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
            IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.Initialize();
            Sub_View_Messenger();
            // The controls themselves are sent rather than their text, so a receiver can read
            // whatever is typed later.
            Messenger.Default.Send(this.passText, ViewMessenger.user_login_password);
            Messenger.Default.Send(this.passTextNew, ViewMessenger.user_login_new_password);
            Messenger.Default.Send(this.passTextConfrim, ViewMessenger.user_login_new_confirm_password);
            InitTimer();

            string key1 = myresourcedictionary["Lang_Code_Vertify_Text_1"] as string;
            Vertify_Code_Btn.Content = key1;
            Vertify_Code_Btn_1.Content = key1;
            


        }
        /// <summary>
        /// Source of every label this control sets; it starts as the Chinese dictionary and is
        /// replaced in Language_Change.
        /// </summary>
        ResourceDictionary myresourcedictionary = new ResourceDictionary() { Source = new Uri("/IOTClient;component/Langs/zh-cn.xaml", UriKind.RelativeOrAbsolute) };
        string lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
        int language_use = 0;
       

        private void Sub_View_Messenger()
        {
            // After a language switch, both buttons get the idle label; if a countdown is running,
            // its next tick overwrites it.
            Messenger.Default.Register<int>(this, ViewMessenger.user_change_lang, (x) => {
                language_use = x;
               
              
                Language_Change();

                string key1 = myresourcedictionary["Lang_Code_Vertify_Text_1"] as string;
                Vertify_Code_Btn.Content = key1;
                Vertify_Code_Btn_1.Content = key1;

            }
            );

            // Ends a countdown early and zeroes currentCount so the next click can request again.
            // The work is posted to the UI dispatcher so it runs on the UI thread whatever thread
            // sends the message.
            Messenger.Default.Register<String>(this, ViewMessenger.user_req_vertify_code_over, (x) =>
            {
                IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {

                    string key1 = myresourcedictionary["Lang_Code_Vertify_Text_1"] as string;
                    Vertify_Code_Btn.Content = key1;
                    Vertify_Code_Btn.IsChecked = false;
                    Vertify_Code_Btn.IsEnabled = true;

                    Vertify_Code_Btn_1.Content = key1;
                    Vertify_Code_Btn_1.IsChecked = false;
                    Vertify_Code_Btn_1.IsEnabled = true;

                    timer.Stop();
                    currentCount = 0;

                }));


            }
            );




        }
        /// <summary>
        /// 使用定时器，并启动
        /// </summary>
        void InitTimer()
        {
            int timeinterval = 1000;
            // Ticks every 1000 ms with AutoReset, so it keeps firing until stopped. Setting
            // Enabled starts it and Stop halts it at once, leaving it idle until a click calls
            // Start.
            timer = new System.Timers.Timer(timeinterval);
            timer.AutoReset = true;
            timer.Enabled = true;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(TimerUp);
            timer.Stop();
            currentCount = 0;
        }


        /// <summary>
        /// 定时处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerUp(object sender, ElapsedEventArgs e)
        {


            //UI线程
            try
            {

                // The count rises rather than falls. Ticks 1 to 60 show 1s to 60s; the 61st tick
                // finds 60, resets the count, restores the buttons and stops the timer. Any
                // exception in a tick is swallowed.
                if (currentCount == 60)
                {
                    currentCount = 0;


                    IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                    {

                        string key1 = myresourcedictionary["Lang_Code_Vertify_Text_1"] as string;
                        Vertify_Code_Btn.Content = key1;
                        Vertify_Code_Btn.IsChecked = false;
                        Vertify_Code_Btn.IsEnabled = true;
                        Vertify_Code_Btn_1.Content = key1;
                        Vertify_Code_Btn_1.IsChecked = false;
                        Vertify_Code_Btn_1.IsEnabled = true;

                    }));





                    
                    timer.Stop();
                    return;
                }
                currentCount++;
                // The lambda reads currentCount when the dispatcher runs it, not when it is
                // queued.
                IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    string key = myresourcedictionary["Lang_Code_Vertify_Text_2"] as string;
                    Vertify_Code_Btn.Content = key + " " + currentCount.ToString() + "s " ;
                    Vertify_Code_Btn_1.Content = key + " " + currentCount.ToString() + "s ";

                }));
            }
            catch
            { }

        }

        public delegate void SetControlValue(string value);
        private void Vertify_Code_Send_Click(object sender, RoutedEventArgs e)
        {
            // The first label pads the zero to two characters, giving the key text, a space, " 0"
            // and "s".
            if(currentCount==0)
            {
               
                Messenger.Default.Send("", ViewMessenger.user_req_vertify_code);
                timer.Start();

                string key = myresourcedictionary["Lang_Code_Vertify_Text_2"] as string;
                Vertify_Code_Btn.Content = key + " "+currentCount.ToString().PadLeft(2)+"s" ;
                Vertify_Code_Btn.IsChecked = true;
                Vertify_Code_Btn.IsEnabled = false;

                Vertify_Code_Btn_1.Content = key + " " + currentCount.ToString().PadLeft(2)+ "s";
                Vertify_Code_Btn_1.IsChecked = true;
                Vertify_Code_Btn_1.IsEnabled = false;



            }
            else
            {
                // While a countdown runs, a click only reapplies the checked and disabled state;
                // no new code is requested.
                Vertify_Code_Btn.IsChecked = true;
                Vertify_Code_Btn.IsEnabled = false;
                Vertify_Code_Btn_1.IsChecked = true;
                Vertify_Code_Btn_1.IsEnabled = false;
            }


        }
        void Language_Change()
        {
            try
            {
                string requestedCulture="";
                // Only 0 and 1 are mapped; any other index leaves requestedCulture empty and
                // lang_use_path unchanged.
                switch(language_use)
                {
                    case 0:
                        {
                            requestedCulture = "zh-cn";
                            lang_use_path = "/IOTClient;component/Langs/zh-cn.xaml";
                        }
                        break;
                    case 1:
                        {
                            requestedCulture = "en-us";
                            lang_use_path = "/IOTClient;component/Langs/en-us.xaml";
                        }
                        break;
                }

                //读取Langs中本地化语言信息
                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri("pack://application:,,,/IOTClient;component/Langs/" + requestedCulture + ".xaml");

                // The language dictionaries are captured before the new one is added, so the
                // removal loop below never sees it.
                var MergedList = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Langs")).ToList();

                // The new dictionary is added only when none for this culture is already merged.
                if (!MergedList.Exists(x => x.Source.OriginalString.Contains(requestedCulture)))
                {
                    Application.Current.Resources.MergedDictionaries.Add(dict);
                }


                //清除旧的,只留下当前的
                for (int i = MergedList.Count() - 1; i >= 0; i--)
                {
                    ResourceDictionary item = MergedList[i];
                    // Each captured dictionary whose source string differs from the new one is
                    // removed, leaving only the requested culture.
                    if (item.Source.OriginalString != dict.Source.OriginalString)
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(item);
                    }
                }
                myresourcedictionary = null;
                // Reloads the local dictionary so the labels set by this control follow the new
                // language.
                myresourcedictionary = new ResourceDictionary() { Source = new Uri(lang_use_path, UriKind.RelativeOrAbsolute) };

            }
            catch (Exception ex)
            {
              
                IOTClient.DispatcherHelper.DispatcherHelper.ViewModelUIDispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {

                    string caption = myresourcedictionary["Lang_Tips"] as string;
                    

                    AduMessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                }));
            }
        }
    }
}
