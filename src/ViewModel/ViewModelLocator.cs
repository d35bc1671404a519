using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using IOTClient.ViewModel;

namespace IOTClient.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.mvvmlight.net/doc/viewmodellocator.cshtml
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Points ServiceLocator.Current at SimpleIoc.Default, so Main resolves from the same
            // container that the registration below fills.
            ServiceLocator.SetLocatorProvider(() =>
                SimpleIoc.Default);

            // Must run before Main is read. SimpleIoc then returns the same cached instance on
            // every read.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
