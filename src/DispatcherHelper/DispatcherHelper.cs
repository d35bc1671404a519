using System.Windows.Threading;

namespace IOTClient.DispatcherHelper
{
    public class DispatcherHelper
    {
        /// <summary>
        /// Holds the UI thread's dispatcher, so that worker threads can post UI work to it.
        /// </summary>
        public static class ViewModelUIDispatcherHelper
        {
            public static Dispatcher UIDispatcher { get; private set; }

            /// <summary>
            /// Captures the calling thread's dispatcher on the first call; later calls change
            /// nothing. The first call comes from the UI thread, as the views build their models.
            /// </summary>
            public static void Initialize()
            {
                if (UIDispatcher == null)
                    UIDispatcher = Dispatcher.CurrentDispatcher;
            }
        }
    }
}
