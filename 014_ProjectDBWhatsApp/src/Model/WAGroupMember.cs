using Project.DB.WhatsApp.Entity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One member of a group chat.
    /// </summary>
    public class WAGroupMember
    {
        public string ContactIdentifier { get; set; }

        public bool IsActive { get; set; }

        public bool IsAdmin { get; set; }

        public string MemberJID { get; set; }

        public ZWAGROUPMEMBER iOSData { get; set; }
    }
}
