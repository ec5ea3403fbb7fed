/*
 * Carries one dated entry of a contact, such as an anniversary, with its owning contact key, item
 * key, label, type and an optional date. The constructor sets the record entity name to the date
 * record type, and the category defaults to Contact_Date. ContactEntity collects these in
 * DateList. Strings start empty, and no setter validates its input.
 */
using System;
using System.Linq;
using GarviVo.CommonEnum;

namespace GarviVo.Parsers.Information
{
    public class ContactDateEntity
    {
        private string _contactKey = "";
        private string _key = "";
        private ContactInfoCategoryEnum _contactCategory = ContactInfoCategoryEnum.Contact_Date;
        private string _type = "";
        private string _label = "";
        /// <summary>
        /// Nullable, so a record with no date stays null instead of taking DateTime.MinValue.
        /// </summary>
        private DateTime? _value;
        private string _recordEntityName = "";

        public string ContactKey
        {
            get { return _contactKey; }
            set { _contactKey = value; }
        }
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public ContactInfoCategoryEnum ContactCategory
        {
            get { return _contactCategory; }
            set { _contactCategory = value; }
        }

        //from phone
        //some contact date is like this
        //<key>com.apple.syncservices.RecordEntityName</key>
        //<string>com.apple.contacts.Date</string>
        //<key>Key</key>
        //<string>item0</string>
        //<key>Label</key>
        //<string>_$!&lt;Anniversary&gt;!$_</string>
        //<key>Value</key>
        //<date>2015-04-07T00:00:00Z</date>
        //the value is recordEntityName = "com.apple.contacts.Date"
        //                key=item0
        //                label=_$!&lt;Anniversary&gt;!$_
        //                value=2015-04-07T00:00:00Z


        public ContactDateEntity()
        {
            // Same string as DATE_ENTITY_NAME in ContactEntity; a later assignment to
            // RecordEntityName overrides it.
            this.RecordEntityName = "com.apple.contacts.Date";
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Stored verbatim, including any wrapper characters around the label name as in the sample
        /// above, since nothing here strips them.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }
        public DateTime? Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }

    }
}
