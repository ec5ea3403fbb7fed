/*
 * Holds one street address of a contact as plain get/set properties, one per key of the synced
 * record that the comments beside each field name, such as Country, PostalCode, State and Street.
 * ContactEntity keeps these in its AddressLit list. Every string starts as an empty string rather
 * than null, and the category starts as Contact_StreetAddress. The constructor sets the record
 * entity name, so a new instance already describes an empty street-address record. No setter
 * checks or trims its value, so a null assigned from outside is returned as null.
 */
using System;
using System.Linq;
using GarviVo.CommonEnum;

namespace GarviVo.Parsers.Information
{
    public class ContactAddressEntity
    {
        /// <summary>
        /// Links the address to its owning contact record; nothing here checks that such a contact
        /// exists.
        /// </summary>
        public string ContactKey
        {
            get { return _contactKey; }
            set { _contactKey = value; }
        }
        /// <summary>
        /// Item key of the address within its contact's record, as "item0" in the sample below.
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// Stored beside Key and ContactKey; none is derived from another, so callers must fill
        /// each one they need.
        /// </summary>
        public string UID
        {
            get { return _uID; }
            set { _uID = value; }
        }

        private string _contactKey = "";                                                //pkRecord
        private string _key = "";                                                       //key
        private string _uID = "";                                                       //UID
        /// <summary>
        /// Defaults to the street-address category, so an instance whose category is never set
        /// still counts as an address; the setter accepts any other category value.
        /// </summary>
        private ContactInfoCategoryEnum _contactCategory = ContactInfoCategoryEnum.Contact_StreetAddress;       //ContactCategory
        private string _country = "";                                                     //Country
        private string _postalCode = "";                                                  //PostalCode
        private string _countryCode = "";                                                //CountryCode
        private string _state = "";                                                      //State
        private string _street = "";                                                    //Street
        private string _type = "";                                                      //Type
        private string _label = "";                                                     //Label
        private string _city = "";                                                     //City
        private string _recordEntityName = "";                                         //RecordEntityName

        //from phone
        //some contact address is like this
        //<key>com.apple.syncservices.RecordEntityName</key>
        //<string>com.apple.contacts.Street Address</string>
        //<key>Country</key>
        //<key>Key</key>
        //<string>item0</string>
        //<key>Label</key>
        //<key>PostalCode</key>
        //<key>State</key>
        //<key>Street</key>
        //the value is recordEntityName = "com.apple.contacts.Street Address"
        //                with Country, key, label, PostalCode, State and Street
        public ContactAddressEntity()
        {
            // Same string that ContactEntity holds as STREET_ADDRESS_ENTITY_NAME, so a new address
            // matches that record type without extra setup; a later assignment to RecordEntityName
            // replaces it.
            this.RecordEntityName = "com.apple.contacts.Street Address";
        }

        public ContactInfoCategoryEnum ContactCategory
        {
            get { return _contactCategory; }
            set { _contactCategory = value; }
        }
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }
        public string PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }
        public string CountryCode
        {
            get { return _countryCode; }
            set { _countryCode = value; }
        }
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }
        public string Street
        {
            get { return _street; }
            set { _street = value; }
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
        /// <summary>
        /// City does not appear among the keys in the sample record above; it stays empty unless a
        /// caller sets it.
        /// </summary>
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }

    }
}
