using System.Windows;

namespace IOTClient
{
    public partial class App : Application
    {
    }
}
