/*
 * Generic label-and-value item of a contact, used by ContactEntity for phone numbers, email
 * addresses, related names and URLs. Unlike the address, date and IM classes, it has no fixed
 * record entity name or category. The one-argument constructor takes the record name. The
 * parameterless one leaves the name empty and the category at the enum's default value.
 */
using System;
using GarviVo.CommonEnum;

namespace GarviVo.Parsers.Information
{
    public class ContactKeyValueEntity
    {
        private string _contactKey = "";                        //pkRecord
        private string _key = "";                               //key
        private ContactInfoCategoryEnum _contactCategory;       //contactCategory
        private string _type = "";                               //Type
        private string _label = "";                              //Label
        /// <summary>
        /// Holds a single string whatever the kind of item, such as a phone number or an email
        /// address.
        /// </summary>
        private string _value = "";                              //Value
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

        /// <summary>
        /// Pass a record name such as "com.apple.contacts.Phone Number"; it is stored without
        /// checks, so a null stays null.
        /// </summary>
        public ContactKeyValueEntity(string recordName)
        {
            this.RecordEntityName = recordName;
        }

        public ContactKeyValueEntity()
        { }

        public ContactInfoCategoryEnum ContactCategory
        {
            get { return _contactCategory; }
            set { _contactCategory = value; }
        }
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }
        public string Value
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
