// Stands in for Prism's IRegionNavigationJournalEntry (Prism is not served here): one past navigation.
using System;

namespace Prism.Regions
{
    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; }

        NavigationParameters Parameters { get; }
    }
}
