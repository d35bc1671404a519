using System;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using IOTClient.Controls;
using IOTClient.Controls.Metro;
using IOTClient.ViewMessengers;

namespace IOTClient
{
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<string>(this, ViewMessenger.show_err_dialog, x =>
            {
                Dispatcher.BeginInvoke(new Action(() => AduMessageBox.Show(x, Title, MessageBoxButton.OK, MessageBoxImage.Warning, this)));
            });
            Messenger.Default.Register<NotifiactionModel>(this, ViewMessenger.user_main_notify_show, x =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    NotifyText.Text = x.Title + "  " + x.Content;
                    NotifyText.Foreground = x.NotifiactionType == EnumPromptType.Error ? Brushes.Firebrick : Brushes.DarkGreen;
                }));
            });
            // The MQTT thread is a foreground thread, so closing the windows alone would not end
            // the process.
            Messenger.Default.Register<string>(this, ViewMessenger.program_exit, x => Environment.Exit(0));
        }

        /// <summary>
        /// Once shown, the window hands itself to every view and view model as their owner, then
        /// sets the saved language, which loads every text.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            Messenger.Default.Send<Window>(this, ViewMessenger.user_main_window_owner);
            Messenger.Default.Send<MetroWindow>(this, ViewMessenger.user_main_window_owner);
            Messenger.Default.Send<int>(Properties.Settings.Default.language, ViewMessenger.user_change_lang);
        }

        /// <summary>
        /// Closing the main window ends the program, the MQTT thread included, and keeps the
        /// chosen language.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Properties.Settings.Default.Save();
            Environment.Exit(0);
        }
    }
}
