// Stands in for Prism's IRegion (Prism is not served here): a named place in the UI that shows one view.
namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }
    }
}
