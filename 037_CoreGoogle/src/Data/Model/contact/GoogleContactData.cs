using System.Collections.Generic;

namespace Core.Google.Data.Model.contact
{
    /// <summary>
    /// The Google account's contacts, as the contacts service answers them (feed.entry).
    /// </summary>
    public class GoogleContactData
    {
        public ContactFeed feed { get; set; } = new ContactFeed();
    }

    public class ContactFeed
    {
        public List<EntryItem> entry { get; set; } = new List<EntryItem>();
    }
}
