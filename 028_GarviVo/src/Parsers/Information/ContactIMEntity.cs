/*
 * Describes one instant-messaging entry of a contact: the service, the user name on it, a label
 * and a type, plus the item and contact keys that place it within its record. The constructor sets
 * the IM record entity name, and the category defaults to Contact_IM. ContactEntity holds these in
 * IMList. Every string starts empty, and no setter validates or trims its value.
 */
using System;
using System.Linq;
using GarviVo.CommonEnum;

namespace GarviVo.Parsers.Information
{
    public class ContactIMEntity
    {
        public string ContactKey { get { return _contactKey; } set { _contactKey = value; } }
        public string Key { get { return _key; } set { _key = value; } }
        public string UID { get { return _uID; } set { _uID = value; } }

        private string _contactKey = "";
        private string _key = "";
        private string _uID = "";
        private ContactInfoCategoryEnum _contactCategory = ContactInfoCategoryEnum.Contact_IM;

        /// <summary>
        /// Service name as read from the record, for example AIM_OSCAR in the sample below; it is
        /// kept as free text and not mapped to an enum.
        /// </summary>
        private string _service = "";
        private string _type = "";
        private string _label = "";
        private string _user = "";

        private string _recordEntityName = "";

        // from phone
        // some contact im is like this
        //<key>com.apple.syncservices.RecordEntityName</key>
        //<string>com.apple.contacts.IM</string>
        //<key>Key</key>
        //<string>item0</string>
        //<key>Label</key>
        //<key>Service</key>
        //<string>AIM_OSCAR</string>
        //<key>User</key>
        //the value is recordEntityName = "com.apple.contacts.IM"
        //                with Key, Label, Service and User

        public ContactIMEntity()
        {
            // Same string as IM_ENTITY_NAME in ContactEntity; the RecordEntityName setter can
            // replace it.
            this.RecordEntityName = "com.apple.contacts.IM";
        }

        public ContactInfoCategoryEnum ContactCategory { get { return _contactCategory; } set { _contactCategory = value; } }
        public string Service { get { return _service; } set { _service = value; } }
        public string Type { get { return _type; } set { _type = value; } }
        public string Label { get { return _label; } set { _label = value; } }
        public string User { get { return _user; } set { _user = value; } }
        public string RecordEntityName{ get { return _recordEntityName; } set { _recordEntityName = value; } }
    }
}
