/*
 * Sets up the clean module's container: it registers one CleanService object as the IClean
 * implementation and maps each clean page view to its view model under a NavigationName value. The
 * view models request pages by these names, so the registrations must match the names they use.
 */
using Module.Base;
using Module.Clean.View;
using Module.Clean.ViewModel;
using Prism.Ioc;
using Project.Enums.Control;
using Service.Android.Clean;

namespace Module.Clean
{
    public class ModuleContainerClean : ContainerBase
    {
        public override void OnInitialized(IContainerProvider containerProvider)
        {

        }

        public override void OnRegisterTypes()
        {
            // Registered as an instance, so every resolve of IClean, such as the one
            // CleaningViewModel takes in its constructor, gets this same object.
            RegisterInstance<IClean>(new CleanService());
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Clean_Main);
            RegisterForNavigation<CleanHomeView, CleanHomeViewModel>(NavigationName.Clean_Home);
            RegisterForNavigation<NotConnectView, NotConnectViewModel>(NavigationName.Clean_NoConnect);
            RegisterForNavigation<ConnectedView, ConnectedViewModel>(NavigationName.Clean_Connected);
            RegisterForNavigation<DataDisplayView, DataDisplayViewModel>(NavigationName.Clean_DataDisplay);
            // The cleaning page is registered under the Clean_Transfering name and not under a
            // name of its own.
            RegisterForNavigation<CleaningView, CleaningViewModel>(NavigationName.Clean_Transfering);
            RegisterForNavigation<CleanCompleteView, CleanCompleteViewModel>(NavigationName.Clean_Complete);

        }

    }
}
