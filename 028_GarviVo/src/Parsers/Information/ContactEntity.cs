using System;
using System.Collections.Generic;
using System.Linq;
using GarviVo.CommonEnum;

namespace GarviVo.Parsers.Information
{
    /// <summary>
    /// Contact record as sent over sync: flat scalar fields, plus child lists for multi-valued
    /// fields, each typed by its entity name.
    /// </summary>
    public class ContactEntity
    {
        /// <summary>
        /// Despite the trailing note, this backs Key, which is separate from RecordEntityName.
        /// </summary>
        private string _key = "";              //com.apple.syncservices.RecordEntityName
        private int _rowID;                     //ROWID                             
        private string _firstName = "";        //FirstName
        private string _lastName = "";         //LastName
        private string _displayAsCompany = ""; //DisplayAsCompany
        private byte[] _image;                  //Image
        private string _jobTitle = "";         //JobTitle
        private string _companyName = "";      //CompanyName
        private string _department = "";       //Department
        private DateTime? _birthday;             //Birthday
        private string _nickname = "";         //Nickname
        private string _notes = "";            //Note
        private string _middleName = "";       //MiddleName
        private string _firstNameYomi = "";    //FirstNameYomi
        private string _lastNameYomi = "";     //LastNameYomi
        private string _suffix = "";           //Suffix
        private string _title = "";            //Title
        private string _recordEntityName = "";

        //after phone
        //some contactKeyvalue is like this
        //<key>com.apple.syncservices.RecordEntityName</key>
        //<string>com.apple.contacts.Phone Number</string>
        //<key>Key</key>
        //<string>item0</string>
        //<key>Label</key>
        //<string>Google Voice</string>
        //<key>PhoneNumber</key>
        //<string>(the phone number)</string>
        //the value is recordEntityName = "com.apple.contacts.Phone Number"
        //                key=item0
        //                label=Google Voice
        //                phonenumber=(the phone number)

        //some contactKeyValue is like this
        //<key>com.apple.syncservices.RecordEntityName</key>
        //<string>com.apple.contacts.Email Address</string>
        //<key>EmailAddress</key>
        //<string>(the email address)</string>
        //<key>Key</key>
        //<string>item0</string>
        //<key>Label</key>
        //<string>Google Voice</string>
        //the value is recordEntityName = "com.apple.contacts.Email Address"
        //                emailAddress=(the email address)
        //                key=item0
        //                label=Google Voice
        private const string PHONE_NUMBER_ENTITY_NAME = "com.apple.contacts.Phone Number";
        /// <summary>
        /// These entity names are matched as exact strings, spaces included.
        /// </summary>
        private const string EMAIL_ADDRESS_ENTITY_NAME = "com.apple.contacts.Email Address";
        private const string STREET_ADDRESS_ENTITY_NAME = "com.apple.contacts.Street Address";
        private const string RELATED_NAME_ENTITY_NAME = "com.apple.contacts.Related Name";
        private const string IM_ENTITY_NAME = "com.apple.contacts.IM";
        private const string DATE_ENTITY_NAME = "com.apple.contacts.Date";
        private const string URL_ENTITY_NAME = "com.apple.contacts.Url";

        #region Properties 

        /// <summary>
        /// RecordEntityName, used to match and get the accurate record from The 
        /// com.apple.contacts.contact table in contacts sqlitedb. It used to be "Key" in the original table.
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Get or set the ROWID key from the com.apple.contacts.contact table of contact sqlitedb.
        /// This value is a must for identify the specific contact.
        /// </summary>
        /// <remarks>
        /// * This key indicates the ROWID in acutal table of com.apple.contacts.contact.
        /// * The value of this key cannot be equal to 0, because it's in the stored database.
        /// </remarks>
        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the FirstName key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * Push operation will enable this tag only when this tag is not empty.
        /// </remarks>
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                // Name setters trim but keep null, so a null assigned here reads back as null, not
                // "".
                _firstName = value;
                if (_firstName != null)
                {
                    _firstName = _firstName.Trim();
                }
            }
        }
        /// <summary>
        /// The default vaule will be ""
        /// Get or set the LastName key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * Push operation will enable this tag only when this tag is not empty.
        /// </remarks>
        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                if (_lastName != null)
                {
                    _lastName = _lastName.Trim();
                }
            }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the DisplayAsCompany key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string DisplayAsCompany
        {
            get { return _displayAsCompany; }
            set { _displayAsCompany = value; }
        }

        /// <summary>
        /// The default vaule will be null
        /// Get or set the Image key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public byte[] Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the JobTitle key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string JobTitle
        {
            get { return _jobTitle; }
            set { _jobTitle = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the CompanyName key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the Department key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string Department
        {
            get { return _department; }
            set { _department = value; }
        }

        /// <summary>
        /// The default vaule will be null
        /// Get or set the Birthday key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public DateTime? Birthday
        {
            get { return _birthday; }
            set { _birthday = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the Nickname key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string Nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the Notes key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the MiddleName key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string MiddleName
        {
            get { return _middleName; }
            set
            {
                _middleName = value;
                if (_middleName != null)
                {
                    _middleName = _middleName.Trim();
                }
            }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the FirstNameYomi key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string FirstNameYomi
        {
            get { return _firstNameYomi; }
            set { _firstNameYomi = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the LastNameYomi key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string LastNameYomi
        {
            get { return _lastNameYomi; }
            set { _lastNameYomi = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the Suffix key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string Suffix
        {
            get { return _suffix; }
            set { _suffix = value; }
        }

        /// <summary>
        /// The default vaule will be ""
        /// Get or set the Title key from the com.apple.contacts.contact table of contact sqlitedb.
        /// </summary>
        /// <remarks>
        /// * New operation will append the specific tag only when this tag is not empty.
        /// </remarks>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        //RecordEntityName
        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }

        /// <summary>
        /// add contactkeyvalue phone number.
        /// </summary>
        public List<ContactKeyValueEntity> PhoneNumberList { get; set; } = new List<ContactKeyValueEntity>();

        /// <summary>
        /// add contactkeyvalue email address.
        /// </summary>
        public List<ContactKeyValueEntity> EmailAddressList { get; set; } = new List<ContactKeyValueEntity>();

        /// <summary>
        /// add contactkeyvalue related name.
        /// </summary>
        public List<ContactKeyValueEntity> RelatedNameList { get; set; } = new List<ContactKeyValueEntity>();

        /// <summary>
        /// add contact url
        /// </summary>
        public List<ContactKeyValueEntity> UrlList { get; set; } = new List<ContactKeyValueEntity>();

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

        /// <summary>
        /// add the contact date.
        /// </summary>
        public List<ContactDateEntity> DateList { get; set; } = new List<ContactDateEntity>();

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

        // add the streetaddressentity
        public List<ContactAddressEntity> AddressLit { get; set; } = new List<ContactAddressEntity>();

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

        // add the im list
        public List<ContactIMEntity> IMList { get; set; } = new List<ContactIMEntity>();
        #endregion

        /// <summary>
        /// Every new contact starts as the Contact entity, which tells it apart from its child
        /// records.
        /// </summary>
        public ContactEntity()
        {
            this.RecordEntityName = "com.apple.contacts.Contact";
        }
    }
}
