// Stands in for Prism's RegionNavigationJournal (Prism is not served here): the navigation history of one region.
using System.Collections.Generic;

namespace Prism.Regions
{
    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        // Module.Base's ModuleBase.OnBack reads this field by name through reflection.
        private readonly Stack<IRegionNavigationJournalEntry> backStack = new Stack<IRegionNavigationJournalEntry>();

        private readonly RegionNavigationService _navigationService;

        internal RegionNavigationJournal(RegionNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        internal IRegionNavigationJournalEntry CurrentEntry { get; private set; }

        /// <summary>
        /// Makes the entry current; the former current entry goes on the back stack.
        /// </summary>
        internal void RecordNavigation(IRegionNavigationJournalEntry entry)
        {
            if (CurrentEntry != null)
            {
                backStack.Push(CurrentEntry);
            }
            CurrentEntry = entry;
        }

        public void GoBack()
        {
            if (backStack.Count == 0)
            {
                return;
            }
            IRegionNavigationJournalEntry entry = backStack.Pop();
            CurrentEntry = entry;
            _navigationService.Navigate(entry.Uri, entry.Parameters, false);
        }
    }
}
