// Stands in for Prism's INavigationAware (Prism is not served here): a view or view model told of navigation.
namespace Prism.Regions
{
    public interface INavigationAware
    {
        /// <summary>
        /// True when this existing view can be shown again for the request, instead of a new one.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
