using System;
using Project.DB.WhatsApp.Entity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// The group of a group chat.
    /// </summary>
    public class WAGroupInfo
    {
        public DateTime CreationDate { get; set; }

        public string CreatorJID { get; set; }

        public string PictureID { get; set; }

        public string SubjectOwnerJID { get; set; }

        public DateTime SubJectTimeStamp { get; set; }

        public ZWAGROUPINFO iOSData { get; set; }
    }
}
