using System;
using Project.DB.WhatsApp.Entity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// A change of a group's members.
    /// </summary>
    public class WAGroupMembersChange
    {
        public int ChangeType { get; set; }

        public DateTime ChangeDate { get; set; }

        public string GroupJID { get; set; }

        public string[] MemberJIDs { get; set; }

        public string HashBeforeChange { get; set; }

        public ZWAGROUPMEMBERSCHANGE iOSData { get; set; }
    }
}
