// Stands in for Prism's RegionNavigationJournalEntry (Prism is not served here).
using System;

namespace Prism.Regions
{
    public class RegionNavigationJournalEntry : IRegionNavigationJournalEntry
    {
        public RegionNavigationJournalEntry(Uri uri, NavigationParameters parameters)
        {
            Uri = uri;
            Parameters = parameters;
        }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }
}
