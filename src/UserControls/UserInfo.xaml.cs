/*
 * Code-behind whose constructor only loads the XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;
using IOTClient.Controls.Metro;
using IOTClient.DataModels;
using IOTClient.ViewMessengers;

namespace IOTClient.UserControls
{
    public partial class UserInfoView : UserControl
    {
        public UserInfoView()
        {
            InitializeComponent();
        }
    }
}
