// Stands in for Prism's Region (Prism is not served here): a named ContentControl and the views shown in it.
using System.Collections.Generic;
using System.Windows.Controls;

namespace Prism.Regions
{
    public class Region : IRegion
    {
        internal Region(string name, ContentControl host)
        {
            Name = name;
            Host = host;
        }

        public string Name { get; }

        internal ContentControl Host { get; }

        /// <summary>
        /// Each view made for this region, with the navigation name it was made for.
        /// </summary>
        internal List<KeyValuePair<string, object>> Views { get; } = new List<KeyValuePair<string, object>>();

        internal object ActiveView => Host.Content;

        internal RegionNavigationService NavigationService { get; set; }
    }
}
