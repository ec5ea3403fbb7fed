/*
 * Reads contacts from an address-book SQLite backup into ContactEntity objects. QueryContacts
 * opens the main database through the inherited OpenDBCon and loads one entity per ABPerson row.
 * While that connection is still open, QueryAllValue attaches phones, emails, addresses, dates, IM
 * accounts, URLs and related names from abmultivalue, with QueryAddressDetail and QueryIMService
 * filling sub-fields. Only after CloseDBCon does QueryImage open the separate image database named
 * by ImageDataPath and copy photo bytes onto contacts by row id. GetAllLabel fills the labelList
 * field at the start of QueryAllValue, and the mapping loop that follows reads it.
 */
using GarviVo.CommonEnum;
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_Contact : SqliteBase, IBackupContact
    {
        /// <summary>
        /// Path of the separate image database. OpenImageDBCon opens nothing when this is empty or
        /// names a missing file, and contacts then get no Image.
        /// </summary>
        private string _imageDataPath;
        public string ImageDataPath
        {
            get { return _imageDataPath; }
            set { _imageDataPath = value; }
        }
        #region Public Methods
        /// <summary>
        /// Reads and writes the dbPath inherited from SqliteBase, which OpenDBCon uses to find the
        /// main contacts database.
        /// </summary>
        public string databasePath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        /// <summary>
        /// Returns null when the database can't be opened, ABPerson is missing or the table has no
        /// rows; otherwise it returns a non-empty list. The closing log line is written on every
        /// path.
        /// </summary>
        public List<ContactEntity> QueryContacts()
        {
            List<ContactEntity> list = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("ABPerson"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("select rowid,displayname,first,last,middle,nickname,organization,department,jobtitle,note,birthday from abperson", dbConnection))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                list = new List<ContactEntity>();
                                while (reader.Read())
                                {
                                    ContactEntity contact = new ContactEntity();
                                    // A NULL column comes back from the reader as DBNull rather
                                    // than null, so these tests pass and DBNull's empty text
                                    // becomes the field value.
                                    contact.RowID = reader["rowid"] != null ? Convert.ToInt32(reader["rowid"]) : 0;
                                    contact.DisplayAsCompany = reader["displayname"] != null ? reader["displayname"].ToString() : "";
                                    contact.FirstName = reader["first"] != null ? reader["first"].ToString() : "";
                                    contact.MiddleName = reader["middle"] != null ? reader["middle"].ToString() : "";
                                    contact.LastName = reader["last"] != null ? reader["last"].ToString() : "";
                                    contact.Nickname = reader["nickname"] != null ? reader["nickname"].ToString() : "";
                                    contact.CompanyName = reader["organization"] != null ? reader["organization"].ToString() : "";
                                    contact.Department = reader["department"] != null ? reader["department"].ToString() : "";
                                    contact.JobTitle = reader["jobtitle"] != null ? reader["jobtitle"].ToString() : "";
                                    contact.Notes = reader["note"] != null ? reader["note"].ToString() : "";
                                    // A NULL birthday reads as DBNull, whose text is empty, so
                                    // Birthday stays unset; otherwise the stored number is
                                    // converted by GetDateTimeFromTimeStamp2001.
                                    if (reader["birthday"] != null && !string.IsNullOrEmpty(reader["birthday"].ToString()))
                                    {
                                        double timeStamp = Convert.ToDouble(reader["birthday"]);
                                        contact.Birthday = GetDateTimeFromTimeStamp2001(timeStamp);
                                    }
                                    list.Add(contact);
                                }
                            }

                        }

                    }
                }


                //query value
                if (list != null && list.Count > 0)
                {
                    // Must run before CloseDBCon, because QueryAllValue and its helpers run
                    // further commands on dbConnection.
                    QueryAllValue(list);
                }

                CloseDBCon();
            }

            //query image
            if (list != null && list.Count > 0)
            {
                // Images live in a different file with its own connection, so this step runs after
                // the main connection is closed, and only when contacts were found.
                QueryImage(list);
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo("---------Query Contact Datas End----------");

            return list;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a map from record_id text to image bytes, then gives each contact the bytes whose
        /// key equals its RowID as text; for example, RowID 7 matches record_id "7". Contacts
        /// without a match keep their Image unchanged, and nothing is assigned when the image
        /// database can't be opened or lacks the table.
        /// </summary>
        private void QueryImage(List<ContactEntity> contactList)
        {
            if (contactList != null && contactList.Count() > 0)
            {
                Dictionary<string, byte[]> dic = new Dictionary<string, byte[]>();
                if (OpenImageDBCon())
                {
                    if (CheckImageTableExist("abfullsizeimage"))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("select record_id, data from abfullsizeimage", imagedbConnection))
                        {
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        string record_id = reader["record_id"] != DBNull.Value ? reader["record_id"].ToString() : "";
                                        byte[] imgData = reader["data"] != DBNull.Value ? (byte[])reader["data"] : null;
                                        // Rows with an empty id or NULL data are skipped, and when
                                        // a record_id repeats only the first row read is kept.
                                        if (!string.IsNullOrEmpty(record_id) && imgData != null && !dic.ContainsKey(record_id))
                                        {
                                            dic.Add(record_id, imgData);
                                        }
                                    }
                                }

                            }

                        }
                    }
                    CloseImageDBCon();
                }

                if (dic != null && dic.Count > 0)
                {
                    foreach (ContactEntity contact in contactList)
                    {
                        if (dic.ContainsKey(contact.RowID.ToString()))
                        {
                            contact.Image = dic[contact.RowID.ToString()];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each contact, runs one abmultivalue query by record_id and turns every row into an
        /// entry on one of the contact's lists, chosen by the property number. Every entry gets the
        /// contact's RowID as ContactKey and the resolved label as both Type and Label.
        /// </summary>
        private void QueryAllValue(List<ContactEntity> modelList)
        {
            if (modelList != null && modelList.Count > 0)
            {
                // Reloaded on each call. Positions in this list are what the numeric label column
                // refers to.
                labelList = GetAllLabel();

                int contactId = 0;
                foreach (ContactEntity module in modelList)
                {
                    contactId = module.RowID;
                    using (SQLiteCommand cmd = new SQLiteCommand("select uid, property,identifier,label,value from abmultivalue where record_id=@recordId", dbConnection))
                    {
                        cmd.Parameters.AddWithValue("@recordId", contactId);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    string uid = reader["uid"] != null ? reader["uid"].ToString() : "";
                                    // Used when the label column is empty or its number falls
                                    // outside the label list.
                                    string label = "Other";
                                    if (reader["label"] != null && !string.IsNullOrEmpty(reader["label"].ToString()))
                                    {
                                        int labelIndex = Convert.ToInt32(reader["label"].ToString());
                                        // Label numbers count from 1: label 2 picks labelList[1],
                                        // the second row read from abmultivaluelabel, while 0 or a
                                        // number larger than the list's count leaves "Other".
                                        if (labelList != null && labelIndex > 0 && labelIndex <= labelList.Count)
                                        {
                                            label = labelList[labelIndex - 1];
                                        }
                                    }
                                    string val = reader["value"] != null ? reader["value"].ToString() : "";
                                    int property = reader["property"] != null ? Convert.ToInt32(reader["property"]) : 0;
                                    //MappingValue
                                    switch (property)
                                    {
                                        // Property 3 becomes a phone number entry holding the raw
                                        // value text.
                                        case 3://phonenumber
                                            ContactKeyValueEntity phoneEntity = new ContactKeyValueEntity();
                                            phoneEntity.Type = label;
                                            phoneEntity.Value = val;
                                            phoneEntity.ContactKey = module.RowID.ToString();
                                            phoneEntity.Label = label;
                                            phoneEntity.RecordEntityName = "com.apple.contacts.PhoneNumber";
                                            phoneEntity.ContactCategory = ContactInfoCategoryEnum.Contact_PhoneNumber;
                                            module.PhoneNumberList.Add(phoneEntity);
                                            break;
                                        case 4://email
                                            ContactKeyValueEntity emailEntity = new ContactKeyValueEntity();
                                            emailEntity.Type = label;
                                            emailEntity.Value = val;
                                            emailEntity.ContactKey = module.RowID.ToString();
                                            emailEntity.Label = label;
                                            emailEntity.RecordEntityName = "com.apple.contacts.EmailAddressNumber";
                                            emailEntity.ContactCategory = ContactInfoCategoryEnum.Contact_EmailAddressNumber;
                                            module.EmailAddressList.Add(emailEntity);
                                            break;
                                        // Addresses keep no value here; QueryAddressDetail fills
                                        // their parts from abmultivalueentry rows whose parent_id
                                        // equals this row's uid.
                                        case 5://adress
                                            ContactAddressEntity addressEntity = new ContactAddressEntity();
                                            addressEntity.UID = uid;
                                            addressEntity.Type = label;
                                            addressEntity.Label = label;
                                            addressEntity.ContactKey = module.RowID.ToString();
                                            addressEntity.RecordEntityName = "com.apple.contacts.StreetAddress";
                                            addressEntity.ContactCategory = ContactInfoCategoryEnum.Contact_StreetAddress;
                                            QueryAddressDetail(addressEntity);
                                            module.AddressLit.Add(addressEntity);
                                            break;
                                        case 12://date
                                            ContactDateEntity dateEntity = new ContactDateEntity();
                                            dateEntity.Type = label;
                                            dateEntity.Label = label;
                                            dateEntity.ContactKey = module.RowID.ToString();
                                            dateEntity.RecordEntityName = "com.apple.contacts.Date";
                                            dateEntity.ContactCategory = ContactInfoCategoryEnum.Contact_Date;
                                            // Here the value column is read as a number and turned
                                            // into a date, unlike the other cases, which keep it
                                            // as text.
                                            if (reader["value"] != null)
                                            {
                                                double timeStamp = Convert.ToDouble(reader["value"]);
                                                dateEntity.Value = GetDateTimeFromTimeStamp2001(timeStamp);
                                            }
                                            module.DateList.Add(dateEntity);
                                            break;
                                        // Like addresses, IM entries take their user and service
                                        // from abmultivalueentry by uid.
                                        case 13://IM
                                            ContactIMEntity imEntity = new ContactIMEntity();
                                            imEntity.UID = uid;
                                            imEntity.Type = label;
                                            imEntity.Label = label;
                                            imEntity.ContactKey = module.RowID.ToString();
                                            imEntity.RecordEntityName = "com.apple.contacts.IM";
                                            imEntity.ContactCategory = ContactInfoCategoryEnum.Contact_IM;
                                            QueryIMService(imEntity);
                                            module.IMList.Add(imEntity);
                                            break;
                                        case 22://URL
                                            ContactKeyValueEntity urlEntity = new ContactKeyValueEntity();
                                            urlEntity.Type = label;
                                            urlEntity.Value = val;
                                            urlEntity.Label = label;
                                            urlEntity.ContactKey = module.RowID.ToString();
                                            urlEntity.RecordEntityName = "com.apple.contacts.URL";
                                            urlEntity.ContactCategory = ContactInfoCategoryEnum.Contact_URL;
                                            module.UrlList.Add(urlEntity);
                                            break;
                                        case 23://relatedname
                                            ContactKeyValueEntity relatedEntity = new ContactKeyValueEntity();
                                            relatedEntity.Type = label;
                                            relatedEntity.Value = val;
                                            relatedEntity.Label = label;
                                            relatedEntity.ContactKey = module.RowID.ToString();
                                            relatedEntity.RecordEntityName = "com.apple.contacts.RelatedName";
                                            relatedEntity.ContactCategory = ContactInfoCategoryEnum.Contact_RelatedName;
                                            module.RelatedNameList.Add(relatedEntity);
                                            break;
                                        // A property number not listed above is still kept, filed
                                        // as a phone number with the phone record name.
                                        default:
                                            ContactKeyValueEntity o_phoneEntity = new ContactKeyValueEntity();
                                            o_phoneEntity.Type = label;
                                            o_phoneEntity.Value = val;
                                            o_phoneEntity.Label = label;
                                            o_phoneEntity.ContactKey = module.RowID.ToString();
                                            o_phoneEntity.RecordEntityName = "com.apple.contacts.PhoneNumber";
                                            o_phoneEntity.ContactCategory = ContactInfoCategoryEnum.Contact_PhoneNumber;
                                            module.PhoneNumberList.Add(o_phoneEntity);
                                            break;
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the address parts from key/value rows linked by parent_id to entity.UID. Keys 1,
        /// 2, 3, 4, 5 and 8 map to country, street, postal code, city, state and country code, and
        /// other keys are ignored. If a key repeats, the last row read wins. The table check runs
        /// again on every call.
        /// </summary>
        private void QueryAddressDetail(ContactAddressEntity entity)
        {
            if (entity != null)
            {
                if (CheckTableExist("abmultivalueentry"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("select key,value from abmultivalueentry where parent_id=@parentId", dbConnection))
                    {
                        cmd.Parameters.AddWithValue("@parentId", entity.UID);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    int key = reader["key"] != null ? Convert.ToInt32(reader["key"]) : 0;
                                    string value = reader["value"] != null ? reader["value"].ToString() : "";
                                    switch (key)
                                    {
                                        case 1://country
                                            entity.Country = value;
                                            break;
                                        case 2://street
                                            entity.Street = value;
                                            break;
                                        case 3://postalcode
                                            entity.PostalCode = value;
                                            break;
                                        case 4://city
                                            entity.City = value;
                                            break;
                                        case 5://state
                                            entity.State = value;
                                            break;
                                        case 8://countryCode
                                            entity.CountryCode = value;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the same key/value rows as QueryAddressDetail, but key 6 sets User and every other
        /// key sets Service. With several non-6 rows, Service ends up holding the last one read.
        /// </summary>
        private void QueryIMService(ContactIMEntity entity)
        {
            if (entity != null)
            {
                if (CheckTableExist("abmultivalueentry"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("select key,value from abmultivalueentry where parent_id=@parentId", dbConnection))
                    {
                        cmd.Parameters.AddWithValue("@parentId", entity.UID);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    int key = reader["key"] != null ? Convert.ToInt32(reader["key"]) : 0;
                                    string value = reader["value"] != null ? reader["value"].ToString() : "";
                                    if (key == 6)
                                    {
                                        entity.User = value;
                                    }
                                    else
                                    {
                                        entity.Service = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared between QueryAllValue, which assigns it, and the mapping loop that reads it; null
        /// until the first QueryAllValue call.
        /// </summary>
        private List<string> labelList;
        /// <summary>
        /// Returns the label texts in the order the rows are read, or an empty list when
        /// abmultivaluelabel is missing.
        /// </summary>
        private List<string> GetAllLabel()
        {
            List<string> list = new List<string>();
            if (CheckTableExist("abmultivaluelabel"))
            {
                string label = "";
                using (SQLiteCommand cmd = new SQLiteCommand("select * from abmultivaluelabel ", dbConnection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                label = reader["value"] != null ? reader["value"].ToString() : "Other";
                                // Removes the _$!< and >!$_ markers, so a stored "_$!<Home>!$_"
                                // becomes "Home"; values without the markers are kept as they are.
                                label = label.Replace("_$!<", "").Replace(">!$_", "");
                                list.Add(label);
                            }
                        }
                    }
                }
            }
            return list;
        }

        private SQLiteConnection imagedbConnection;

        /// <summary>
        /// Opens ImageDataPath as a SQLite version 3 database into imagedbConnection. Returns false
        /// without touching the field when the path is empty or the file is missing. On an open
        /// failure, the connection is disposed, the field is set to null and false is returned.
        /// </summary>
        private bool OpenImageDBCon()
        {
            bool flag = false;
            if (string.IsNullOrEmpty(ImageDataPath))
            {
                return false;
            }
            if (!File.Exists(ImageDataPath))
            {
                return false;
            }
            try
            {
                imagedbConnection = new SQLiteConnection("Data Source=" + ImageDataPath + ";Version=3;");
                imagedbConnection.Open();
                flag = true;
            }
            catch
            {
                imagedbConnection.Dispose();
                imagedbConnection = null;
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// Closes and disposes the image connection but leaves the field pointing at it, so
        /// CheckImageTableExist needs a new OpenImageDBCon before it can query again.
        /// </summary>
        private void CloseImageDBCon()
        {
            if (imagedbConnection != null)
            {
                imagedbConnection.Close();
                imagedbConnection.Dispose();
            }
        }
        /// <summary>
        /// Returns true when sqlite_master lists a table whose name contains tableName, because the
        /// pattern is wrapped in %. SQLite's LIKE ignores ASCII case, so "abfullsizeimage" also
        /// matches "ABFullSizeImage". Returns false when no image connection is held.
        /// </summary>
        private bool CheckImageTableExist(string tableName)
        {
            if (imagedbConnection == null)
            {
                return false;
            }
            bool present = false;
            StringBuilder sbSQL = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName");

            using (SQLiteCommand cmd = new SQLiteCommand(sbSQL.ToString(), imagedbConnection))
            {
                cmd.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                // ExecuteScalar gives null when no table name matched.
                if (cmd.ExecuteScalar() != null)
                {
                    present = true;
                }
            }
            return present;
        }

        #endregion
    }
}
