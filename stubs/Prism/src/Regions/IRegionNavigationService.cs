// Stands in for Prism's IRegionNavigationService (Prism is not served here).
namespace Prism.Regions
{
    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        IRegionNavigationJournal Journal { get; }
    }
}
