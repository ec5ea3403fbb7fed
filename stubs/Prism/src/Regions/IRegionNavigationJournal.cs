// Stands in for Prism's IRegionNavigationJournal (Prism is not served here).
namespace Prism.Regions
{
    public interface IRegionNavigationJournal
    {
        /// <summary>
        /// Shows again the view navigated to before the current one, if any.
        /// </summary>
        void GoBack();
    }
}
