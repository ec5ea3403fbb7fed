// Stands in for Prism's NavigationParameters (Prism is not served here).
using Prism.Common;

namespace Prism.Regions
{
    public class NavigationParameters : ParametersBase
    {
    }
}
