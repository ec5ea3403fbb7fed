// Stands in for Prism's IRegionManager (Prism is not served here).
namespace Prism.Regions
{
    public interface IRegionManager
    {
        /// <summary>
        /// Shows in the named region the view registered under source, handing it the parameters.
        /// </summary>
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }
}
