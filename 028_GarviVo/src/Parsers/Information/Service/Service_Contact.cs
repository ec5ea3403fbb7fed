/*
 * Exchanges contact records with a connected device over a mobile sync session, turning
 * ContactEntity objects into nested plist dictionaries and back. QueryContacts starts a query
 * session and stores each main record in AllPersionDic. It keeps pulling replies and files each
 * phone, email, address or other sub-record under its parent contact through the record's
 * "contact" key list, then converts the whole map into entities. InsertContacts, ModifyContacts
 * and DeleteContacts wrap change messages in sessions on the shared mobieSyncInstence that end
 * with EndSession, and PostSingleDomainPlistInContact builds and sends the messages for one domain
 * of one contact. The device handle reaches mobieSyncInstence through devicePod or
 * OpenContactService. The _isModify flag, set by ModifyContacts and read by
 * PostSingleDomainPlistInContact, makes an empty list still send one placeholder record.
 */
using GarviVo.Parsers.Information.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;
using Utilities.Plist;
using System.Threading;

namespace GarviVo.Parsers.Information.Service
{
    /// <summary>
    /// Implements both interfaces on one object; getContactObject hands out this same instance, and
    /// every method sends its device traffic through the single mobieSyncInstence created in the
    /// constructor, so all calls on one instance share its session and field state.
    /// </summary>
    public class Service_Contact : IServiceContact, IContactBase
    {
        /// <summary>
        /// Holds the name of the contact currently being inserted, built from FirstName + LastName
        /// with no separator; it is the argument AddContactEvent receives.
        /// </summary>
        private string _currContactName = "";        
        /// <summary>
        /// Query result built by QueryContacts, keyed by contact key. Each value maps entity names
        /// to data: under DOMAIN_CONTACT sits the main record itself, and under every other entity
        /// name sits a map of sub-record key to record. It is cleared at the start of each query,
        /// so results of two queries never mix.
        /// </summary>
        private Dictionary<string, Object> AllPersionDic = new Dictionary<string, Object>();
        /// <summary>
        /// True only while ModifyContacts is posting; PostSingleDomainPlistInContact reads it to
        /// add one placeholder item to an empty list, so even an empty list produces a record
        /// dictionary in the message.
        /// </summary>
        private bool _isModify = false;
        private bool _isOutputPlist = false;
        /// <summary>
        /// Public stop flag read at the top of each InsertContacts iteration; when it is found
        /// true, it is reset to false, the connection is closed and the remaining contacts are not
        /// sent.
        /// </summary>
        public bool isSkip = false;

        /// <summary>
        /// Device handle; it is assigned through devicePod and copied into mobieSyncInstence there,
        /// and copied again in OpenContactService.
        /// </summary>
        private ZenteVan _zentevan = null;

        /// <summary>
        /// The one sync wrapper used for every session, message and reply in this class; it is
        /// created once in the constructor and never replaced.
        /// </summary>
        private MobieSyncBase mobieSyncInstence = null;

        #region keys

        /// <summary>
        /// Key present in record dictionaries that names the record's entity type; QueryContacts
        /// uses its value to group sub-records under their parent contact.
        /// </summary>
        public const string RECORD_ENTITY_NAME = "com.apple.syncservices.RecordEntityName";
        /// <summary>
        /// RECORD_* values are field keys of the main contact record, read by
        /// ConvertDictionaryToContactEntity and written by ConvertContactEntityToDictionary.
        /// </summary>
        public const string RECORD_DISPLAY_AS_COMPANY = "display as company";
        public const string RECORD_FIRST_NAME = "first name";
        public const string RECORD_FIRST_NAME_YOMI = "first name yomi";
        public const string RECORD_MIDDLE_NAME = "middle name";
        public const string RECORD_LAST_NAME = "last name";
        public const string RECORD_LAST_NAME_YOMI = "last name yomi";
        public const string RECORD_NICK_NAME = "nickname";
        public const string RECORD_BIRTHDAY = "birthday";
        public const string RECORD_COMPANY_NAME = "company name";
        public const string RECORD_DEPARTMENT = "department";
        public const string RECORD_JOB_NAME = "job title";
        public const string RECORD_SUFFIX = "suffix";
        public const string RECORD_TITLE = "title";
        public const string RECORD_NOTES = "notes";
        public const string RECORD_IMAGE = "image";
        /// <summary>
        /// DOMAIN_* values are entity names: they pick the branch in PostSingleDomainPlistInContact
        /// and ConvertDictionaryToContactEntityList and are the second-level keys of AllPersionDic.
        /// </summary>
        public const string DOMAIN_CONTACT = "com.apple.contacts.Contact";
        public const string DOMAIN_DATE = "com.apple.contacts.Date";
        public const string DOMAIN_URL = "com.apple.contacts.URL";
        public const string DOMAIN_STREET_ADDRESS = "com.apple.contacts.Street Address";
        public const string DOMAIN_PHONE_NUMBER = "com.apple.contacts.Phone Number";
        public const string DOMAIN_EMAIL_ADDRESS = "com.apple.contacts.Email Address";
        public const string DOMAIN_RELATED_NAME = "com.apple.contacts.Related Name";
        public const string DOMAIN_IM = "com.apple.contacts.IM";
        /// <summary>
        /// ITEM_* values are field keys inside sub-records; ITEM_CONTACT_KEY holds a list of parent
        /// contact keys, from which the readers take only the first element and into which the
        /// writers put exactly one.
        /// </summary>
        public const string ITEM_CONTACT_KEY = "contact";
        public const string ITEM_LABEL_KEY = "label";
        public const string ITEM_TYPE_KEY = "type";
        public const string ITEM_VALUE_KEY = "value";
        public const string ITEM_CITY_KEY = "city";
        public const string ITEM_COUNTRY_KEY = "country";
        public const string ITEM_COUNTRY_CODE_KEY = "country code";
        public const string ITEM_POSTAL_CODE_KEY = "postal code";
        public const string ITEM_STATE_KEY = "state";
        public const string ITEM_STREET_KEY = "street";
        public const string ITEM_SERVICE_KEY = "service";
        public const string ITEM_USER_KEY = "user";
        #endregion

        /// <summary>
        /// Creates the sync wrapper only; the device handle is not set here and arrives later
        /// through devicePod or OpenContactService.
        /// </summary>
        public Service_Contact()
        {
            mobieSyncInstence = new MobieSyncBase();
        }

        /// <summary>
        /// Delegates to the wrapper's check for the Contacts service type and returns its answer
        /// unchanged.
        /// </summary>
        public bool CheckIsIcloudOpen()
        {
            return mobieSyncInstence.IsICloudOpen(ServiceType.Contacts);

        }

        /// <summary>
        /// Inserts contacts one at a time, opening and closing the connection around each one.
        /// Returns the same list, with each Key replaced by the value read from the device's reply,
        /// or null for a null or empty list. A contact whose main-record post yields no usable
        /// reply keeps the placeholder key set below, and all failures are only logged.
        /// </summary>
        public List<ContactEntity> InsertContacts(List<ContactEntity> contacts)
        {
            // Unlike ModifyContacts, which returns false, an empty request here yields null rather
            // than an empty list.
            if (contacts == null||contacts.Count==0)
            {
                return null;
            }
            Dictionary<string, Object> receiveDict = null;
            for (int i = 0; i < contacts.Count; i++)
            {
                // Checked before each contact, so a stop request takes effect between contacts and
                // never in the middle of one; the flag is cleared so the next call starts
                // normally.
                if(isSkip)
                {
                    isSkip = false;
                    CloseContactService();
                    break;
                } 
                // Each contact gets its own connection and then an insert session on the contact
                // domain and anchor; the session is ended after the try block and the connection
                // is closed at the bottom of the loop, even when opening failed.
                if (OpenContactService())
                {
                    mobieSyncInstence.InsertSession(ServiceParameter.ContactDomain, ServiceParameter.ContactAnchor);
                    // The event name joins first and last name directly: "Ana" and "Lee" give
                    // "AnaLee", and a null part contributes nothing to the concatenation.
                    _currContactName = contacts[i].FirstName + contacts[i].LastName;
                    try
                    {

                        //插入默认个联系人
                        contacts[i].Key = int.MaxValue.ToString();
                        List<Object> ReceiveObj = null;
                        // Because Key was just set to int.MaxValue.ToString(), "2147483647",
                        // ConvertContactEntityToDictionary files the new record under that string
                        // instead of DOMAIN_CONTACT; the reply is then read for the key to use
                        // from here on.
                        ReceiveObj = PostSingleDomainPlistInContact(DOMAIN_CONTACT, null, contacts[i]);
                        //执行添加操作
                        if (ReceiveObj != null)
                        {
                            //获取当前联系人的唯一标识
                            receiveDict = mobieSyncInstence.GetDictionaryFromReply(ReceiveObj);
                            // A missing or empty reply dictionary means no key came back, so no
                            // sub-records are posted and the contact keeps the placeholder key.
                            if (receiveDict != null && receiveDict.Count > 0)
                            {
                                // The event fires as soon as the main record has a non-empty reply
                                // and before any sub-record is posted, so listeners see the
                                // contact even if a later post throws.
                                if (AddContactEvent != null)
                                {
                                    AddContactEvent(_currContactName);
                                }
                                // Each entry's value, as a string, becomes the contact key and the
                                // parent key for every sub-record post; with more than one entry
                                // the sub-records are posted once per entry and the last value is
                                // the one kept.
                                foreach (string key in receiveDict.Keys)
                                {
                                    string strkey = receiveDict[key].ToString();
                                    contacts[i].Key = strkey;

                                    //添加联系人的邮件信息
                                    if (contacts[i].EmailAddressList.Count > 0)
                                    {
                                        // Items are numbered "0", "1", "2" and so on;
                                        // PostSingleDomainPlistInContact assigns the same Key and
                                        // ContactKey values again, so both numberings agree.
                                        for (int j = 0; j < contacts[i].EmailAddressList.Count; j++)
                                        {
                                            contacts[i].EmailAddressList[j].Key = j.ToString();
                                            contacts[i].EmailAddressList[j].ContactKey = strkey;
                                        }
                                        // Each non-empty list goes out as its own change message
                                        // with the new key as parent; empty lists are skipped
                                        // here, and since _isModify is false during insert no
                                        // placeholder is sent for them either.
                                        PostSingleDomainPlistInContact(DOMAIN_EMAIL_ADDRESS, strkey, contacts[i].EmailAddressList);
                                    }

                                    //插入联系人的电话（传真机）信息
                                    if (contacts[i].PhoneNumberList.Count > 0)
                                    {
                                        for (int j = 0; j < contacts[i].PhoneNumberList.Count; j++)
                                        {
                                            contacts[i].PhoneNumberList[j].Key = j.ToString();
                                        }
                                        // Phone numbers, addresses, related names, IM entries,
                                        // dates and URLs follow the same pattern: number the items
                                        // from zero, then post the list under its own domain.
                                        PostSingleDomainPlistInContact(DOMAIN_PHONE_NUMBER, strkey, contacts[i].PhoneNumberList);
                                    }

                                    //插入联系人的地址信息
                                    if (contacts[i].AddressLit.Count > 0)
                                    {
                                        for (int j = 0; j < contacts[i].AddressLit.Count; j++)
                                        {
                                            contacts[i].AddressLit[j].Key = j.ToString();
                                        }
                                        PostSingleDomainPlistInContact(DOMAIN_STREET_ADDRESS, strkey, contacts[i].AddressLit);
                                    }

                                    //插入联系人的关系人
                                    if (contacts[i].RelatedNameList.Count > 0)
                                    {
                                        for (int j = 0; j < contacts[i].RelatedNameList.Count; j++)
                                        {
                                            contacts[i].RelatedNameList[j].Key = j.ToString();
                                        }
                                        PostSingleDomainPlistInContact(DOMAIN_RELATED_NAME, strkey, contacts[i].RelatedNameList);
                                    }

                                    //插入联系人的IM（instant message）
                                    if (contacts[i].IMList.Count > 0)
                                    {
                                        for (int j = 0; j < contacts[i].IMList.Count; j++)
                                        {
                                            contacts[i].IMList[j].Key = j.ToString();
                                        }
                                        PostSingleDomainPlistInContact(DOMAIN_IM, strkey, contacts[i].IMList);
                                    }

                                    //插入联系人的日期信息
                                    if (contacts[i].DateList.Count > 0)
                                    {
                                        for (int j = 0; j < contacts[i].DateList.Count; j++)
                                        {
                                            contacts[i].DateList[j].Key = j.ToString();
                                        }
                                        PostSingleDomainPlistInContact(DOMAIN_DATE, strkey, contacts[i].DateList);
                                    }


                                    //插入联系人的URL
                                    if (contacts[i].UrlList.Count > 0)
                                    {
                                        for (int j = 0; j < contacts[i].UrlList.Count; j++)
                                        {
                                            contacts[i].UrlList[j].Key = j.ToString();
                                        }
                                        PostSingleDomainPlistInContact(DOMAIN_URL, strkey, contacts[i].UrlList);
                                    }
                                    contacts[i].Key = strkey;
                                }

                            }
                            else
                            {
                                LogMessager.WriteInfo("receiveDict is null.");
                            }
                        }
                        else
                        {
                            LogMessager.WriteInfo("ReceiveObj is null.");
                        }
                    }
                    catch (Exception e1)
                    {
                        // Any exception in the posting steps is logged and swallowed; the session
                        // is still ended, the connection still closed, and the loop continues with
                        // the next contact.
                        LogMessager.WriteInfo(string.Format("InsertContacts method , message:{0},Stack:{1}", e1.Message, e1.StackTrace));
                    }

                    mobieSyncInstence.EndSession(ServiceParameter.ContactDomain);
                }
                else
                {
                    LogMessager.WriteInfo("Open contact service failed.");
                }
                CloseContactService();
            }

            // The returned list is the input list itself, changed in place, including contacts
            // skipped after a stop request.
            return contacts;
        }

        /// <summary>
        /// Updates only the first contact of the list. It re-posts that contact's main record and
        /// all seven sub-record lists under its existing Key inside a modify session. Returns false
        /// for a null or empty list and true otherwise, whatever the replies say. It neither opens
        /// nor closes the connection.
        /// </summary>
        public bool ModifyContacts(List<ContactEntity> contacts)
        {
            if (contacts == null || contacts.Count == 0)
            {
                return false;
            }
            // Set for the duration of the posts so that an empty list sends one placeholder item
            // carrying the contact key instead of being left out of the message.
            _isModify = true;
            ContactEntity contact = contacts[0];
            mobieSyncInstence.ModifySession(ServiceParameter.ContactDomain, ServiceParameter.ContactAnchor);
            // Unlike insert, contact.Key is expected to be the device key already, so the main
            // record is filed under it rather than under a placeholder.
            PostSingleDomainPlistInContact(DOMAIN_CONTACT, null, contact);
            // Every list is posted even when empty, and each is changed in place: items are
            // renumbered from zero and an empty list gains the placeholder entity, which stays in
            // the caller's contact afterwards.
            PostSingleDomainPlistInContact(DOMAIN_EMAIL_ADDRESS, contact.Key, contact.EmailAddressList);
            PostSingleDomainPlistInContact(DOMAIN_PHONE_NUMBER, contact.Key, contact.PhoneNumberList);
            PostSingleDomainPlistInContact(DOMAIN_STREET_ADDRESS, contact.Key, contact.AddressLit);
            PostSingleDomainPlistInContact(DOMAIN_RELATED_NAME, contact.Key, contact.RelatedNameList);
            PostSingleDomainPlistInContact(DOMAIN_IM, contact.Key, contact.IMList);
            PostSingleDomainPlistInContact(DOMAIN_DATE, contact.Key, contact.DateList);
            PostSingleDomainPlistInContact(DOMAIN_URL, contact.Key, contact.UrlList);
            mobieSyncInstence.EndSession(ServiceParameter.ContactDomain);

            // Cleared so that later insert calls on this instance do not add placeholders.
            _isModify = false;
            return true;



        }

        /// <summary>
        /// Deletes contacts by key in one change message inside a delete session, pausing before
        /// ending the session; it always returns true and never inspects the reply.
        /// </summary>
        public bool DeleteContacts(List<ContactEntity> contacts)
        {
            string sendMsg = "";
            mobieSyncInstence.DeleteSession(ServiceParameter.ContactDomain, ServiceParameter.ContactAnchor);
            
            List<Object> receive = new List<Object>();

            receive.Add("SDMessageProcessChanges");
            receive.Add(ServiceParameter.ContactDomain);
            // Maps each contact key to the literal marker string; duplicate keys collapse into one
            // entry because the indexer assignment overwrites instead of throwing.
            Dictionary<String, Object> dict = new Dictionary<String, object>();
            foreach (ContactEntity item in contacts)
            {                
                dict[item.Key] = "___EmptyParameterString___";
            }
            // Message layout: command, domain, key map, true, then a dictionary of sync flags
            // naming the contact and group entity types, the same tail that main-record posts use.
            receive.Add(dict);
            receive.Add(true);
            Dictionary<String, Object> temp = new Dictionary<String, Object>();
            temp["SyncDeviceLinkAllRecordsOfPulledEntityTypeSentKey"] = true;

            List<Object> tempEx = new List<object>();
            tempEx.Add(DOMAIN_CONTACT);
            tempEx.Add("com.apple.contacts.Group");
            temp["SyncDeviceLinkEntityNamesKey"] = tempEx;

            receive.Add(temp);
            // Serialized to an XML plist string by PListReadWrite before sending.
            sendMsg = PListReadWrite.writeXml(receive);

            // The reply from this send is discarded.
            mobieSyncInstence.SendMessageGetReply(sendMsg, false);

            // One-second pause between sending and ending the session; for more than 2000 contacts
            // a second pause follows the end, two seconds of sleeping in all.
            Thread.Sleep(1000);

            mobieSyncInstence.EndSession(ServiceParameter.ContactDomain);
            if(contacts.Count>2000)
            {
                Thread.Sleep(1000);
            }
            return true;
        }

        /// <summary>
        /// Counts contacts by starting a query session and taking the size of the last dictionary
        /// found in the reply, or 0 when the reply is null, empty or holds no dictionary. The
        /// session is ended whether or not a dictionary was found.
        /// </summary>
        public int QueryContactsCount()
        {
            List<Object> ReplyRet = mobieSyncInstence.StartQuerySession(ServiceParameter.ContactDomain);
            Dictionary<string, Object> tempDict = null;
            if (ReplyRet != null && ReplyRet.Count > 0)
            {
                // If several dictionaries appear, each overwrites tempDict, so the count comes
                // from the last one: a reply of [text, dictionary of 3, dictionary of 5] gives 5.
                foreach (object parseObj in ReplyRet)
                {
                    if (typeof(Dictionary<string, object>).IsAssignableFrom(parseObj.GetType()))
                    {
                        tempDict = (Dictionary<string, Object>)parseObj;
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("Start Query Session Is Error.");
            }
            int returnInt = tempDict != null ? tempDict.Count : 0;
            mobieSyncInstence.EndSession(ServiceParameter.ContactDomain);
            return returnInt;
        }

        /// <summary>
        /// Setting the handle also pushes it into the wrapper at once, so sessions started without
        /// OpenContactService use the same handle.
        /// </summary>
        public ZenteVan devicePod
        {
            get
            {
                return _zentevan;
            }
            set
            {
                _zentevan = value;
                this.mobieSyncInstence.zentevan = _zentevan;
            }
        }
        /// <summary>
        /// Returns this instance as object; callers can cast it back to either interface it
        /// implements.
        /// </summary>
        public object getContactObject()
        {
            return this;
        }

        /// <summary>
        /// Reads all contacts. It collects main records from the query reply, then gathers
        /// sub-records from further replies into AllPersionDic by parent key, and finally converts
        /// everything to entities. Errors are logged and swallowed, and the entities gathered up to
        /// that point are still returned.
        /// </summary>
        public List<ContactEntity> QueryContacts()
        {
            // Removes results left by an earlier query on this instance.
            if (AllPersionDic.Keys.Count > 0)
            {
                AllPersionDic.Clear();
                LogMessager.WriteInfo("Clear Contacts AllPersionDic.");
            }
            try
            {
                #region 遍历所有的联系人并收集相关联系人的单据
                // A null reply is only logged; processing continues with it and reaches the pull
                // loop.
                List<Object> ReplyRet = mobieSyncInstence.StartQuerySession(ServiceParameter.ContactDomain);
                if (ReplyRet == null)
                {
                    LogMessager.WriteInfo("Contacts StartQuerySession Method Return null.");
                }
                LogMessager.WriteInfo("Save AllContacts DOMAIN_CONTACT Data");
                // The first reply's dictionary maps each contact key to that contact's main
                // record.
                Dictionary<string, Object> tempDict = mobieSyncInstence.GetDictionaryFromReply(ReplyRet);
                if (tempDict!=null && tempDict.Count>0)
                {
                    foreach (string key in tempDict.Keys)
                    {
                        // Each contact starts as a one-entry map from DOMAIN_CONTACT to its main
                        // record; sub-record groups are added to this same map later, one per
                        // entity name.
                        Dictionary<string, Object> tempEContact = new Dictionary<string, object>();
                        tempEContact[DOMAIN_CONTACT] = tempDict[key];
                        AllPersionDic[key] = tempEContact;
                    }
                }
                else
                {
                    if (tempDict == null)
                    {
                        LogMessager.WriteInfo("Contacts dictionary is null!");
                    }
                    else
                    {
                        LogMessager.WriteInfo("Contacts dictionary is empty!");
                    }
                    // When the dictionary is missing or empty, the type of every reply element is
                    // logged to show what arrived instead.
                    if (ReplyRet != null)
                    {
                        LogMessager.WriteInfo("---------------------------Printf list type start---------------------------");
                        foreach (object o in ReplyRet)
                        {
                            LogMessager.WriteInfo(o.GetType().FullName);
                        }
                        LogMessager.WriteInfo("---------------------------Printf list type end---------------------------");
                    }
                }
                LogMessager.WriteInfo("Save AllContacts Other Data");
                int recvCount = 0;
                // Keeps pulling replies until the device reports it is ready to receive changes.
                // Empty replies and replies without a dictionary are tolerated 21 times before
                // giving up; an exception also ends the loop and is logged.
                while (true)
                {
                    // Each pull resends the wrapper's current SendMsg; the text of the first reply
                    // element decides whether to stop.
                    ReplyRet = mobieSyncInstence.SendMessageGetReply(mobieSyncInstence.mobieSync.SendMsg, true);
                    if (ReplyRet != null && ReplyRet.Count > 0)
                    {
                        // Trim makes a ready marker with surrounding whitespace still end the
                        // loop.
                        string recvRet = ReplyRet[0].ToString().Trim();
                        if (recvRet == "SDMessageDeviceReadyToReceiveChanges")
                        {
                            LogMessager.WriteInfo("Quit Query Contacts Other Data Reason:" + recvRet);
                            break;
                        }
                        else
                        {
                            // Each reply entry is keyed by sub-record key and holds a record whose
                            // entity name says which domain it belongs to.
                            Dictionary<string, Object> replyDict = mobieSyncInstence.GetDictionaryFromReply(ReplyRet);
                            if (replyDict == null)
                            {
                                if (recvCount > 20)
                                {
                                    LogMessager.WriteInfo("Get Contacts Other Data Is Null After 20 Times. ********");
                                    break;
                                }
                                recvCount++;
                                continue;
                            }
                            // An empty dictionary moves on to the next pull without advancing
                            // recvCount.
                            if (replyDict.Keys.Count() <= 0)
                            {
                                continue;
                            }
                            foreach (string key in replyDict.Keys)
                            {
                                //第一种是存储相应的数据所需要的表名，第二种为实际数据的列表
                                Dictionary<string, Object> recordList = (Dictionary<string, Object>)replyDict[key];
                                string recordEntimeName = null;
                                if (recordList.ContainsKey(RECORD_ENTITY_NAME))
                                {
                                    // A null entity name becomes "", so such a record is grouped
                                    // under the empty string.
                                    recordEntimeName = recordList[RECORD_ENTITY_NAME] != null ? (string)recordList[RECORD_ENTITY_NAME] : "";
                                }
                                List<Object> listContactKey = null;
                                if (recordList.ContainsKey(ITEM_CONTACT_KEY))
                                {
                                    listContactKey = recordList[ITEM_CONTACT_KEY] != null ? (List<Object>)recordList[ITEM_CONTACT_KEY] : null;
                                }
                                // A record with no contact list, or an empty one, is dropped
                                // without a log entry.
                                if (listContactKey != null && listContactKey.Count > 0)
                                {
                                    foreach (object item in listContactKey)
                                    {
                                        // Worked example: a record "p1" with entity name
                                        // DOMAIN_PHONE_NUMBER and contact list ["12"] lands at
                                        // AllPersionDic["12"][DOMAIN_PHONE_NUMBER]["p1"], provided
                                        // "12" came back in the first reply; a record that lists
                                        // several parents is filed under each of them.
                                        if (AllPersionDic.ContainsKey(item.ToString()))
                                        {
                                            Dictionary<string, Object> tempEContact = (Dictionary<string, Object>)AllPersionDic[item.ToString()];
                                            // The group for this entity name is created on first
                                            // use and reused for later records of the same
                                            // contact; a sub-record key arriving twice overwrites
                                            // the earlier record.
                                            if (tempEContact.ContainsKey(recordEntimeName))
                                            {
                                                tempDict = (Dictionary<string, Object>)tempEContact[recordEntimeName];
                                            }
                                            else
                                            {
                                                tempDict = new Dictionary<string, object>();
                                                tempEContact[recordEntimeName] = tempDict;
                                            }
                                            tempDict[key] = replyDict[key];
                                        }
                                        else
                                        {
                                            // Sub-records whose parent was not in the first reply
                                            // are logged and discarded.
                                            LogMessager.WriteInfo(key + " 's parent key doesn't not exist in contact set.");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // recvCount is never reset, so these misses add up across the whole query
                        // instead of having to come in a row.
                        if (recvCount > 20)
                        {
                            LogMessager.WriteInfo("Get Contacts Other Data Is Null After 20 Times. ********");
                            break;
                        }
                        recvCount++;
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("get contact exception:" + e.Message.ToString());
            }
            finally
            {
                // The session is ended only while the wrapper reports an active sync status, and
                // this also runs after an exception.
                if (mobieSyncInstence.mobieSync.MobileSyncStatus)
                {
                    mobieSyncInstence.EndSession(ServiceParameter.ContactDomain);
                }
            }
            LogMessager.WriteInfo("Convert Contact Dictionary To Contact Entity");
            // Conversion runs outside the try, so data collected before an exception is still
            // converted and returned.
            List<ContactEntity> returnList = ConvertDictionaryToContactEntityList(AllPersionDic);
            LogMessager.WriteInfo("Close Mobile Sync. Read Contacts Completed!");
            return returnList;
        }

        /// <param name="domainName">传入的域名对象</param>
        /// <param name="domainObjectInContact">传入的对象</param>
        public List<Object> PostSingleDomainPlistInContact(string domainName, string relatedContactKey, Object domainObjectInContact)
        {
            // Builds and sends the change messages for one domain of one contact and returns the
            // reply to the last one. For DOMAIN_CONTACT a single message goes out: command,
            // domain, record dictionary, true, entity names. Every other domain sends two
            // messages: first readyObj with 100 wanted identifiers, then postList with the
            // records.
            string msg = null;
            List<Object> readyObj = new List<object>();
            readyObj.Add("SDMessageProcessChanges");
            readyObj.Add(ServiceParameter.ContactDomain);
            List<Object> postList = new List<object>();
            postList.Add("SDMessageProcessChanges");
            postList.Add(ServiceParameter.ContactDomain);
            // Filled below with 100 identifiers built from wantIDkey, each mapped to itself.
            Dictionary<string, Object> wantedIDentifiersSend = new Dictionary<string, Object>();
            string wantIDkey = "";
            // For the list domains, domainObjectInContact must be the matching list type: on a
            // mismatch the "as" cast yields null and the record dictionary is left out of the
            // message.
            if (domainName != null)
            {
                switch (domainName)
                {
                    case DOMAIN_CONTACT:
                        ContactEntity contactEntity = domainObjectInContact as ContactEntity;
                        Dictionary<string, Object> tempDomain = ConvertContactEntityToDictionary(contactEntity);
                        postList.Add(tempDomain);
                        postList.Add(true);
                        break;
                    case DOMAIN_EMAIL_ADDRESS:
                        // Template for the identifiers: prefix, parent key, index; parent "12"
                        // gives "4/12/0" through "4/12/99" in the loop below.
                        wantIDkey = "4/" + relatedContactKey + "/{0}";
                        List<ContactKeyValueEntity> emailAddressList = domainObjectInContact as List<ContactKeyValueEntity>;

                        // Only in modify mode: an empty list gets one new entity holding the
                        // parent key, so the message still carries a record dictionary; the entity
                        // is added to the caller's own list.
                        if (_isModify && emailAddressList != null && emailAddressList.Count == 0)
                        {
                            ContactKeyValueEntity temp = new ContactKeyValueEntity(DOMAIN_EMAIL_ADDRESS);
                            temp.ContactKey = relatedContactKey;
                            emailAddressList.Add(temp);
                        }

                        if (emailAddressList != null && emailAddressList.Count > 0)
                        {
                            // Every item is renumbered from "0" and pointed at the parent,
                            // overwriting any Key and ContactKey it had; the record dictionary is
                            // keyed by these numbers.
                            for (int i = 0; i < emailAddressList.Count;i++ )
                            {
                                emailAddressList[i].ContactKey = relatedContactKey;
                                emailAddressList[i].Key = i.ToString();
                            }
                            Dictionary<string, Object> tempEmail = ConvertContactKeyValueEntityToDictionary(emailAddressList);
                            postList.Add(tempEmail);
                        }

                        break;
                    case DOMAIN_PHONE_NUMBER:
                        // Phone numbers follow the email pattern with their own prefix,
                        // placeholder and writer, and so do the address, related-name, IM, date
                        // and URL branches below.
                        wantIDkey = "3/" + relatedContactKey + "/{0}";
                        List<ContactKeyValueEntity> phoneNumberList = domainObjectInContact as List<ContactKeyValueEntity>;

                        if (_isModify && phoneNumberList != null && phoneNumberList.Count == 0)
                        {
                            ContactKeyValueEntity temp = new ContactKeyValueEntity(DOMAIN_PHONE_NUMBER);
                            temp.ContactKey = relatedContactKey;
                            phoneNumberList.Add(temp);
                        }

                        if (phoneNumberList != null && phoneNumberList.Count > 0)
                        {
                            for (int i = 0; i < phoneNumberList.Count; i++)
                            {
                                phoneNumberList[i].ContactKey = relatedContactKey;
                                phoneNumberList[i].Key = i.ToString();
                            }
                            Dictionary<string, Object> tempPhoneNumber = ConvertContactKeyValueEntityToDictionary(phoneNumberList);
                            postList.Add(tempPhoneNumber);
                        }
                        break;
                    case DOMAIN_STREET_ADDRESS:
                        wantIDkey = "5/" + relatedContactKey + "/{0}";
                        List<ContactAddressEntity> streetAddressList = domainObjectInContact as List<ContactAddressEntity>;

                        if (_isModify && streetAddressList != null && streetAddressList.Count == 0)
                        {
                            ContactAddressEntity temp = new ContactAddressEntity();
                            temp.ContactKey = relatedContactKey;
                            streetAddressList.Add(temp);
                        }

                        if (streetAddressList != null && streetAddressList.Count > 0)
                        {
                            for (int i = 0; i < streetAddressList.Count; i++)
                            {
                                streetAddressList[i].ContactKey = relatedContactKey;
                                streetAddressList[i].Key = i.ToString();
                            }
                            Dictionary<string, Object> tempstreetAddressList = ConvertContactAddressToDictionary(streetAddressList);
                            postList.Add(tempstreetAddressList);
                        }
                        break;
                    case DOMAIN_RELATED_NAME:
                        wantIDkey = "23/" + relatedContactKey + "/{0}";
                        List<ContactKeyValueEntity> relatedName = domainObjectInContact as List<ContactKeyValueEntity>;

                        if (_isModify && relatedName != null && relatedName.Count == 0)
                        {
                            ContactKeyValueEntity temp = new ContactKeyValueEntity(DOMAIN_RELATED_NAME);
                            temp.ContactKey = relatedContactKey;
                            relatedName.Add(temp);
                        }

                        if (relatedName != null && relatedName.Count > 0)
                        {
                            for (int i = 0; i < relatedName.Count; i++)
                            {
                                relatedName[i].ContactKey = relatedContactKey;
                                relatedName[i].Key = i.ToString();
                            }
                            Dictionary<string, Object> relatedNameList = ConvertContactKeyValueEntityToDictionary(relatedName);
                            postList.Add(relatedNameList);
                        }
                        break;
                    case DOMAIN_IM:
                        wantIDkey = "13/" + relatedContactKey + "/{0}";
                        List<ContactIMEntity> imList = domainObjectInContact as List<ContactIMEntity>;

                        if (_isModify && imList != null && imList.Count == 0)
                        {
                            ContactIMEntity temp = new ContactIMEntity();
                            temp.ContactKey = relatedContactKey;
                            imList.Add(temp);
                        }

                        if (imList != null && imList.Count > 0)
                        {
                            for (int i = 0; i < imList.Count; i++)
                            {
                                imList[i].ContactKey = relatedContactKey;
                                imList[i].Key = i.ToString();
                            }
                            Dictionary<string, Object> tempIMList = ConvertIMToDictionary(imList);
                            postList.Add(tempIMList);
                        }
                        break;
                    case DOMAIN_DATE:
                        wantIDkey = "12/" + relatedContactKey + "/{0}";
                        List<ContactDateEntity> dateContactList = domainObjectInContact as List<ContactDateEntity>;

                        if (_isModify && dateContactList != null && dateContactList.Count == 0)
                        {
                            ContactDateEntity temp = new ContactDateEntity();
                            temp.ContactKey = relatedContactKey;
                            dateContactList.Add(temp);
                        }

                        if (dateContactList != null && dateContactList.Count > 0)
                        {
                            for (int i = 0; i < dateContactList.Count; i++)
                            {
                                dateContactList[i].ContactKey = relatedContactKey;
                                dateContactList[i].Key = i.ToString();
                            }
                            Dictionary<string, Object> dateList = ConvertDateToDictionary(dateContactList);
                            postList.Add(dateList);
                        }
                        break;
                    case DOMAIN_URL:

                        wantIDkey = "22/" + relatedContactKey + "/{0}";
                        List<ContactKeyValueEntity> urlList = domainObjectInContact as List<ContactKeyValueEntity>;

                        if (_isModify && urlList != null && urlList.Count == 0)
                        {
                            ContactKeyValueEntity temp = new ContactKeyValueEntity(DOMAIN_URL);
                            temp.ContactKey = relatedContactKey;
                            urlList.Add(temp);
                        }

                        if (urlList != null && urlList.Count > 0)
                        {
                            for (int i = 0; i < urlList.Count; i++)
                            {
                                urlList[i].ContactKey = relatedContactKey;
                                urlList[i].Key = i.ToString();
                            }
                            Dictionary<string, Object> urlKVList = ConvertContactKeyValueEntityToDictionary(urlList);
                            postList.Add(urlKVList);
                        }
                        break;
                    default:
                        break;

                }
            }


            // value is the flag placed after the records: false only for DOMAIN_DATE and true for
            // the other sub-record domains; for DOMAIN_CONTACT it stays false but is never used,
            // because that branch already appended true.
            bool value = false;
            if (domainName != DOMAIN_CONTACT)
            {
                // Always 100 identifiers, indexes 0 to 99, however long the list is.
                for (int i = 0; i < 100; i++)
                {
                    string key = string.Format(wantIDkey, i);
                    wantedIDentifiersSend.Add(key, key);
                }
                readyObj.Add(wantedIDentifiersSend);

                value = (domainName == DOMAIN_DATE) ? false : true;
                
                readyObj.Add(value);
                postList.Add(value);
            }

            // Trailing options dictionary shared by both messages: one flag set to true and the
            // list of entity names involved.
            Dictionary<string, Object> entityNames = new Dictionary<string, Object>();
            entityNames["SyncDeviceLinkAllRecordsOfPulledEntityTypeSentKey"] = true;

            List<Object> tempEx = new List<object>();

            tempEx.Add(domainName);
            // The main contact message also names the group entity type, as the delete message
            // does.
            if (domainName == DOMAIN_CONTACT)
            {
                tempEx.Add("com.apple.contacts.Group");
            }

            entityNames["SyncDeviceLinkEntityNamesKey"] = tempEx;

            // From here, postList for a sub-record domain reads: command, domain, records (absent
            // if the list was null or empty), value, entity names, and value again once the next
            // block runs.
            postList.Add(entityNames);
            {
                //发送
                if (domainName != DOMAIN_CONTACT)
                {
                    postList.Add(value);
                    readyObj.Add(entityNames);

                    msg = PListReadWrite.writeXml(readyObj);

                    mobieSyncInstence.SendMessageGetReply(msg, true);
                }

            }

            //带插入数据
            msg = PListReadWrite.writeXml(postList);
            // Only this reply is returned; InsertContacts reads the new contact key from it when
            // the domain is DOMAIN_CONTACT.
            List<Object> ReceiveObj = mobieSyncInstence.SendMessageGetReply(msg, true);
            return ReceiveObj;
        }

        /// <summary>
        /// Contact实体集合转化为联系人的表对象的集合
        /// </summary>
        /// <param name="contactDict"></param>
        /// <returns></returns>
        public List<ContactEntity> ConvertDictionaryToContactEntityList(Dictionary<string, Object> contactDict)
        {
            // Turns the AllPersionDic layout into entities, one per top-level entry, and returns
            // null for a null map; continueCount counts unexpected value types, which are logged,
            // and is reset to 0 when a contact's value is a dictionary and after each contact is
            // added.
            int continueCount = 0;
            List<ContactEntity> returnList = new List<ContactEntity>();
            if (contactDict == null) { return null; }
            foreach (KeyValuePair<string, Object> item in contactDict)
            {
                ContactEntity contactEntity = new ContactEntity();
                Dictionary<string, Object> chatItem = new Dictionary<string, object>();
                if (item.Value != null && item.Value is Dictionary<string, Object>)
                {
                    continueCount = 0;
                    chatItem = (Dictionary<string, Object>)item.Value;
                }
                else if(item.Value != null) 
                {
                    if (continueCount < 5)
                    {
                        LogMessager.WriteInfo("Convert contact data error:" + item.Value.GetType().FullName);
                        continueCount++;
                        continue;
                    }
                }
                // Each key is an entity name; its value is the group to convert, the main record
                // itself for DOMAIN_CONTACT and a map of sub-record key to record for the others.
                foreach (string key in chatItem.Keys)
                {
                    Dictionary<string, Object> kdict = null;

                    if (chatItem[key] != null && chatItem[key] is Dictionary<string, Object>)
                    {
                        kdict = (Dictionary<string, Object>)chatItem[key];
                    }
                    else if (chatItem[key] != null)
                    {
                        if (continueCount < 5)
                        {
                            LogMessager.WriteInfo("Contact details type is:" + chatItem[key].GetType().FullName);
                            continueCount++;
                            continue;
                        }
                    }
                    if (kdict != null && key != null)
                    {
                        switch (key)
                        {
                            case Service_Contact.DOMAIN_PHONE_NUMBER:
                                //电话
                                contactEntity.PhoneNumberList = ConvertDictionaryToContactKeyValueEntity(kdict);
                                break;
                            case Service_Contact.DOMAIN_CONTACT:
                                //主体信息
                                contactEntity = ConvertDictionaryToContactEntity(kdict);
                                if (contactEntity == null) continue;
                                contactEntity.Key = item.Key;
                                break;
                            case Service_Contact.DOMAIN_EMAIL_ADDRESS:
                                //邮件地址
                                contactEntity.EmailAddressList = ConvertDictionaryToContactKeyValueEntity(kdict);
                                break;
                            case Service_Contact.DOMAIN_STREET_ADDRESS:
                                //街道
                                contactEntity.AddressLit = ConvertDictionaryToStreetAddress(kdict);
                                break;
                            case Service_Contact.DOMAIN_URL:
                                //URL
                                contactEntity.UrlList = ConvertDictionaryToContactKeyValueEntity(kdict);
                                break;
                            case Service_Contact.DOMAIN_RELATED_NAME:
                                //关联原人
                                contactEntity.RelatedNameList = ConvertDictionaryToContactKeyValueEntity(kdict);
                                break;
                            case Service_Contact.DOMAIN_IM:
                                //即时通讯
                                contactEntity.IMList = ConvertDictionaryToIM(kdict);
                                break;
                            case Service_Contact.DOMAIN_DATE:
                                contactEntity.DateList = ConvertDictionaryToDates(kdict);
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Every contact entry that reaches this point is added, including one with no
                // DOMAIN_CONTACT group, whose Key is then not set from the map.
                continueCount = 0;
                returnList.Add(contactEntity);
            }
            return returnList;
        }

        /// <summary>
        /// Converts a date group: each dictionary entry becomes one ContactDateEntity keyed by its
        /// entry key, and non-dictionary entries are skipped. A null value becomes DateTime.Now; a
        /// value that is not a DateTime fails the cast, which is swallowed and leaves Value unset.
        /// </summary>
        private List<ContactDateEntity> ConvertDictionaryToDates(Dictionary<string, Object> tempDict)
        {
            List<ContactDateEntity> returnList = new List<ContactDateEntity>();
            foreach (KeyValuePair<string, Object> item in tempDict)
            {
                ContactDateEntity date = new ContactDateEntity();
                date.Key = item.Key;
                Dictionary<string, Object> tempItem = null;
                if (item.Value != null && item.Value is Dictionary<string, Object>)
                {
                    tempItem = (Dictionary<string, Object>)item.Value;
                }
                if (tempItem != null)
                {
                    foreach (string childKey in tempItem.Keys)
                    {
                        if (childKey != null)
                        {
                            switch (childKey)
                            {
                                case Service_Contact.ITEM_TYPE_KEY:
                                    date.Type = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                    break;
                                case Service_Contact.ITEM_VALUE_KEY:
                                    try
                                    {
                                        date.Value = tempItem[childKey] != null ? (DateTime?)tempItem[childKey] : DateTime.Now;
                                    }
                                    catch { }
                                    break;
                                case Service_Contact.RECORD_ENTITY_NAME:
                                    date.RecordEntityName = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                    break;
                                case Service_Contact.ITEM_CONTACT_KEY:
                                    List<object> tempArray = null;
                                    if (tempItem[childKey] != null && tempItem[childKey] is List<Object>)
                                    {
                                        tempArray = (List<object>)tempItem[childKey];
                                    }
                                    if (tempArray != null && tempArray.Count > 0)
                                    {
                                        foreach (object arrItem in tempArray)
                                        {
                                            // Only the first element of the contact list is used;
                                            // a null element gives "".
                                            string str = arrItem != null ? (string)arrItem : "";
                                            date.ContactKey = str;
                                            break;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    returnList.Add(date);
                }

            }
            return returnList;
        }
        /// <summary>
        /// Converts an IM group with the same layout as dates, reading service, type, entity name,
        /// user and the first parent key; non-dictionary entries produce no entity.
        /// </summary>
        private List<ContactIMEntity> ConvertDictionaryToIM(Dictionary<string, Object> tempDict)
        {
            List<ContactIMEntity> returnList = new List<ContactIMEntity>();
            foreach (KeyValuePair<string, Object> item in tempDict)
            {
                ContactIMEntity iM = new ContactIMEntity();
                iM.Key = item.Key;
                Dictionary<string, Object> tempItem = null;
                if (item.Value != null && item.Value is Dictionary<string, Object>)
                {
                    tempItem = (Dictionary<string, Object>)item.Value;
                }
                if (tempItem != null)
                {
                    foreach (string childKey in tempItem.Keys)
                    {
                        if (childKey != null)
                        {
                            switch (childKey)
                            {
                                case Service_Contact.ITEM_SERVICE_KEY:
                                    iM.Service = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                    break;
                                case Service_Contact.ITEM_TYPE_KEY:
                                    iM.Type = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                    break;
                                case Service_Contact.RECORD_ENTITY_NAME:
                                    iM.RecordEntityName = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                    break;
                                case Service_Contact.ITEM_USER_KEY:
                                    iM.User = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                    break;
                                case Service_Contact.ITEM_CONTACT_KEY:
                                    if (tempItem[childKey] != null && tempItem[childKey] is List<Object>)
                                    {
                                        List<object> tempArr = (List<Object>)tempItem[childKey];
                                        foreach (object tempArrItem in tempArr)
                                        {
                                            string parentContactKey = tempArrItem != null ? (string)tempArrItem : "";
                                            iM.ContactKey = parentContactKey;
                                            break;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    returnList.Add(iM);
                }

            }
            return returnList;
        }
        /// <summary>
        /// Converts an address group: entries that are not dictionaries, or are empty dictionaries,
        /// produce no entity; for the rest, postal code, type, city, entity name, state, parent
        /// key, country and street are copied.
        /// </summary>
        private List<ContactAddressEntity> ConvertDictionaryToStreetAddress(Dictionary<string, Object> tempDict)
        {
            List<ContactAddressEntity> returnList = new List<ContactAddressEntity>();
            foreach (KeyValuePair<string, Object> item in tempDict)
            {
                ContactAddressEntity address = new ContactAddressEntity();

                address.Key = item.Key;
                Dictionary<string, Object> tempItem = new Dictionary<string, object>();
                if (item.Value != null && item.Value is Dictionary<string, Object>)
                {
                    tempItem = (Dictionary<string, Object>)item.Value;
                }
                if (tempItem.Count == 0) continue;
                foreach (string childKey in tempItem.Keys)
                {
                    if (childKey != null)
                    {
                        switch (childKey)
                        {
                            case Service_Contact.ITEM_POSTAL_CODE_KEY:
                                address.PostalCode = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_TYPE_KEY:
                                address.Type = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_CITY_KEY:
                                address.City = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.RECORD_ENTITY_NAME:
                                address.RecordEntityName = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_STATE_KEY:
                                address.State = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_CONTACT_KEY:
                                List<Object> tempArr = null;
                                if (tempItem[childKey] != null && tempItem[childKey] is List<Object>)
                                {
                                    tempArr = (List<Object>)tempItem[childKey];
                                }
                                if (tempArr != null && tempArr.Count > 0)
                                {
                                    foreach (object arrItem in tempArr)
                                    {
                                        string parentKey = arrItem != null ? (string)arrItem : "";
                                        address.ContactKey = parentKey;
                                        break;
                                    }
                                }
                               break;
                            case Service_Contact.ITEM_COUNTRY_KEY:
                                address.Country = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_STREET_KEY:
                                address.Street = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            default:
                                break;
                        }
                    }
                }
                returnList.Add(address);
            }
            return returnList;
        }
        /// <summary>
        /// Used for phone, email, URL and related-name groups. Returns null for a null group;
        /// unlike the date, IM and address readers, an entry that is not a dictionary still yields
        /// an entity carrying only its Key.
        /// </summary>
        private List<ContactKeyValueEntity> ConvertDictionaryToContactKeyValueEntity(Dictionary<string, Object> tempDict)
        {
            List<ContactKeyValueEntity> returnList = new List<ContactKeyValueEntity>();
            if (tempDict == null) { return null; }
            foreach (KeyValuePair<string, Object> item in tempDict)
            {

                ContactKeyValueEntity contactKeyValue = new ContactKeyValueEntity();
                contactKeyValue.Key = item.Key;
                Dictionary<string, Object> tempItem = new Dictionary<string, object>();
                if (item.Value != null && item.Value is Dictionary<string, Object>)
                {
                    tempItem = (Dictionary<string, Object>)item.Value;
                }
                foreach (string childKey in tempItem.Keys)
                {
                    if (childKey != null)
                    {
                        switch (childKey)
                        {
                            case Service_Contact.ITEM_TYPE_KEY:
                                contactKeyValue.Type = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_VALUE_KEY:
                                contactKeyValue.Value = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.RECORD_ENTITY_NAME:
                                contactKeyValue.RecordEntityName = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_LABEL_KEY:
                                contactKeyValue.Label = tempItem[childKey] != null ? (string)tempItem[childKey] : "";
                                break;
                            case Service_Contact.ITEM_CONTACT_KEY:

                                List<Object> tempArr = tempItem[childKey] != null ? (List<Object>)tempItem[childKey] : null;
                                if (tempArr != null && tempArr.Count > 0)
                                {
                                    foreach (object arrItem in tempArr)
                                    {
                                        string parentKey = arrItem != null ? (string)arrItem : "";
                                        contactKeyValue.ContactKey = parentKey;
                                        break;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                returnList.Add(contactKeyValue);
            }
            return returnList;
        }
        /// <summary>
        /// Maps the main record's fields onto a new entity and returns null for a null record;
        /// RecordEntityName is set to DOMAIN_CONTACT whenever that key is present, whatever its
        /// value.
        /// </summary>
        public ContactEntity ConvertDictionaryToContactEntity(Dictionary<string, Object> contactDict)
        {
            ContactEntity mainEntity = new ContactEntity();
            if (contactDict == null) { return null; }
            foreach (string key in contactDict.Keys)
            {
                if (key != null)
                {
                    switch (key)
                    {
                        case Service_Contact.RECORD_DISPLAY_AS_COMPANY:
                            mainEntity.DisplayAsCompany = contactDict[key] != null ? (string)contactDict[key] : "";
                            break;
                        case Service_Contact.RECORD_COMPANY_NAME:
                            mainEntity.CompanyName = contactDict[key] != null ? (string)contactDict[key] : "";
                            break;
                        case Service_Contact.RECORD_NOTES:
                            mainEntity.Notes = contactDict[key] != null ? (string)contactDict[key] : "";
                            break;
                        case Service_Contact.RECORD_ENTITY_NAME:
                            mainEntity.RecordEntityName = Service_Contact.DOMAIN_CONTACT;
                            break;
                        case Service_Contact.RECORD_LAST_NAME:
                            mainEntity.LastName = contactDict[key] != null ? (string)contactDict[key] : "";
                            break;
                        case Service_Contact.RECORD_LAST_NAME_YOMI:
                            mainEntity.LastNameYomi = contactDict[key] != null ? (string)contactDict[key] : "";
                            break;
                        case Service_Contact.RECORD_BIRTHDAY:
                            try
                            {
                                // Same handling as date values: null becomes the current time, and
                                // a value of another type leaves Birthday unset.
                                mainEntity.Birthday = contactDict[key] != null ? (DateTime?)contactDict[key] : DateTime.Now;
                            }
                            catch { }
                            break;
                        case Service_Contact.RECORD_FIRST_NAME:
                            mainEntity.FirstName = contactDict[key] != null ? (string)contactDict[key] : "";
                            break;
                        case Service_Contact.RECORD_FIRST_NAME_YOMI:
                            mainEntity.FirstNameYomi = contactDict[key] != null ? (string)contactDict[key] : "";
                            break;
                        case Service_Contact.RECORD_IMAGE:
                            try
                            {
                                // A value that is not a byte array fails the cast, which is
                                // swallowed and leaves Image unset.
                                mainEntity.Image = contactDict[key] != null ? (Byte[])contactDict[key] : null;
                            }
                            catch { }
                            break;
                    }
                }
            }
            //同步对象转换完成
            return mainEntity;
        }

        /// <summary>
        /// The writers below share one shape: each entity becomes an inner dictionary under its
        /// Key, with null or empty fields left out and the parent key wrapped in a one-element
        /// list. A duplicate Key throws on Add, but PostSingleDomainPlistInContact numbers the
        /// items 0 to n-1 first, so keys are unique on that path.
        /// </summary>
        private Dictionary<string, Object> ConvertDateToDictionary(List<ContactDateEntity> list)
        {
            Dictionary<string, Object> returnDict = new Dictionary<string, object>();
            foreach (ContactDateEntity i in list)
            {

                Dictionary<string, Object> tempDict = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(i.Type))
                {
                    tempDict.Add(ITEM_TYPE_KEY, i.Type);
                }
                if (!string.IsNullOrEmpty(i.Label))
                {
                    tempDict.Add(ITEM_LABEL_KEY, i.Label);
                }
                // A date without a value is sent without ITEM_VALUE_KEY rather than with a null
                // entry.
                if (i.Value.HasValue)
                {
                    tempDict.Add(ITEM_VALUE_KEY, i.Value);
                }
                if (!string.IsNullOrEmpty(i.RecordEntityName))
                {
                    tempDict.Add(Service_Contact.RECORD_ENTITY_NAME, i.RecordEntityName);
                }
                if (!string.IsNullOrEmpty(i.ContactKey))
                {
                    List<Object> tempList = new List<object>();
                    tempList.Add(i.ContactKey);
                    tempDict.Add(Service_Contact.ITEM_CONTACT_KEY, tempList);
                }
                returnDict.Add(i.Key, tempDict);
            }
            return returnDict;
        }
        /// <summary>
        /// IM writer: adds service and user on top of type, label, entity name and parent key.
        /// </summary>
        private Dictionary<string, Object> ConvertIMToDictionary(List<ContactIMEntity> list)
        {
            Dictionary<string, Object> returnDict = new Dictionary<string, object>();
            foreach (ContactIMEntity i in list)
            {

                Dictionary<string, Object> tempDict = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(i.Service))
                {
                    tempDict.Add(ITEM_SERVICE_KEY, i.Service);
                }
                if (!string.IsNullOrEmpty(i.Type))
                {
                    tempDict.Add(ITEM_TYPE_KEY, i.Type);
                }
                if (!string.IsNullOrEmpty(i.Label))
                {
                    tempDict.Add(ITEM_LABEL_KEY, i.Label);
                }
                if (!string.IsNullOrEmpty(i.RecordEntityName))
                {
                    tempDict.Add(Service_Contact.RECORD_ENTITY_NAME, i.RecordEntityName);
                }
                if (!string.IsNullOrEmpty(i.User))
                {
                    tempDict.Add(ITEM_USER_KEY, i.User);
                }
                if (!string.IsNullOrEmpty(i.ContactKey))
                {
                    List<Object> tempList = new List<object>();
                    tempList.Add(i.ContactKey);
                    tempDict.Add(Service_Contact.ITEM_CONTACT_KEY, tempList);
                }
                returnDict.Add(i.Key, tempDict);
            }
            return returnDict;
        }
        /// <summary>
        /// Address writer: besides the fields the address reader maps, it also sends the label.
        /// </summary>
        private Dictionary<string, Object> ConvertContactAddressToDictionary(List<ContactAddressEntity> list)
        {
            Dictionary<string, Object> returnDict = new Dictionary<string, object>();
            foreach (ContactAddressEntity i in list)
            {
                Dictionary<string, Object> tempDict = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(i.PostalCode))
                {
                    tempDict.Add(ITEM_POSTAL_CODE_KEY, i.PostalCode);
                }
                if (!string.IsNullOrEmpty(i.Type))
                {
                    tempDict.Add(ITEM_TYPE_KEY, i.Type);
                }
                if (!string.IsNullOrEmpty(i.Label))
                {
                    tempDict.Add(ITEM_LABEL_KEY, i.Label);
                }
                if (!string.IsNullOrEmpty(i.City))
                {
                    tempDict.Add(ITEM_CITY_KEY, i.City);
                }
                if (!string.IsNullOrEmpty(i.RecordEntityName))
                {
                    tempDict.Add(Service_Contact.RECORD_ENTITY_NAME, i.RecordEntityName);
                }
                if (!string.IsNullOrEmpty(i.State))
                {
                    tempDict.Add(ITEM_STATE_KEY, i.State);
                }
                if (!string.IsNullOrEmpty(i.ContactKey))
                {
                    List<Object> tempList = new List<object>();
                    tempList.Add(i.ContactKey);
                    tempDict.Add(Service_Contact.ITEM_CONTACT_KEY, tempList);
                }
                if (!string.IsNullOrEmpty(i.Country))
                {
                    tempDict.Add(ITEM_COUNTRY_KEY, i.Country);
                }
                if (!string.IsNullOrEmpty(i.Street))
                {
                    tempDict.Add(ITEM_STREET_KEY, i.Street);
                }
                returnDict.Add(i.Key, tempDict);
            }
            return returnDict;
        }
        /// <summary>
        /// Writer for phone, email, URL and related-name lists; a duplicate Key is renamed rather
        /// than rejected, and the new Key is written back to the entity.
        /// </summary>
        private Dictionary<string, Object> ConvertContactKeyValueEntityToDictionary(List<ContactKeyValueEntity> list)
        {
            Dictionary<string, Object> returnDict = new Dictionary<string, object>();
            foreach (ContactKeyValueEntity i in list)
            {
                Dictionary<string, Object> tempDict = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(i.Type))
                {
                    tempDict.Add(ITEM_TYPE_KEY, i.Type);
                }
                if (!string.IsNullOrEmpty(i.Value))
                {
                    tempDict.Add(ITEM_VALUE_KEY, i.Value);
                }
                if (!string.IsNullOrEmpty(i.RecordEntityName))
                {
                    tempDict.Add(Service_Contact.RECORD_ENTITY_NAME, i.RecordEntityName);
                }
                if (!string.IsNullOrEmpty(i.Label))
                {
                    tempDict.Add(ITEM_LABEL_KEY, i.Label);
                }
                if (!string.IsNullOrEmpty(i.ContactKey))
                {
                    List<Object> tempList = new List<object>();
                    tempList.Add(i.ContactKey);
                    tempDict.Add(Service_Contact.ITEM_CONTACT_KEY, tempList);
                }
                try
                {
                    int count = 1;
                    // Worked example: with "0" and "1" already present (Count 2), another item
                    // keyed "1" tries "3" (2+1); if "3" is also taken it tries "4" (2+2), and so
                    // on until a free key is found.
                    while (returnDict.ContainsKey(i.Key))
                    {
                        i.Key = (returnDict.Count + count).ToString();
                        count++;
                    }

                    if (!returnDict.ContainsKey(i.Key))
                    {
                        returnDict.Add(i.Key, tempDict);
                    }
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo(string.Format("Message{0},Stack:{1}", e.Message, e.StackTrace));
                }
            }
            return returnDict;
        }


        /// <summary>
        /// Builds a one-entry map from key to fields for the main record, with only non-empty
        /// fields included; the key is contactEntity.Key, or DOMAIN_CONTACT when Key is null or
        /// empty. A null entity throws on the first property read.
        /// </summary>
        private Dictionary<string, Object> ConvertContactEntityToDictionary(ContactEntity contactEntity)
        {
            Dictionary<string, Object> returnDict = new Dictionary<string, Object>();
            Dictionary<string, Object> tempDict = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(contactEntity.DisplayAsCompany))
            {
                tempDict.Add(Service_Contact.RECORD_DISPLAY_AS_COMPANY, contactEntity.DisplayAsCompany);
            }
            if (!string.IsNullOrEmpty(contactEntity.CompanyName))
            {
                tempDict.Add(Service_Contact.RECORD_COMPANY_NAME, contactEntity.CompanyName);
            }
            if (!string.IsNullOrEmpty(contactEntity.Notes))
            {
                tempDict.Add(Service_Contact.RECORD_NOTES, contactEntity.Notes);
            }
            if (!string.IsNullOrEmpty(contactEntity.RecordEntityName))
            {
                tempDict.Add(Service_Contact.RECORD_ENTITY_NAME, contactEntity.RecordEntityName);
            }
            if (!string.IsNullOrEmpty(contactEntity.LastName))
            {
                tempDict.Add(Service_Contact.RECORD_LAST_NAME, contactEntity.LastName);
            }
            // A null birthday is left out of the record rather than sent empty.
            if (contactEntity.Birthday != null)
            {
                tempDict.Add(Service_Contact.RECORD_BIRTHDAY, contactEntity.Birthday);
            }
            if (!string.IsNullOrEmpty(contactEntity.FirstName))
            {
                tempDict.Add(Service_Contact.RECORD_FIRST_NAME, contactEntity.FirstName);
            }
            if (contactEntity.Image != null)
            {
                tempDict.Add(Service_Contact.RECORD_IMAGE, contactEntity.Image);
            }

            if (!string.IsNullOrEmpty(contactEntity.Key))
            {
                returnDict.Add(contactEntity.Key, tempDict);
            }
            else
            {
                returnDict.Add(Service_Contact.DOMAIN_CONTACT, tempDict);
            }

            return returnDict;
        }


        /// <summary>
        /// Copies the current device handle into the wrapper, then opens the Contacts service and
        /// returns whether that succeeded.
        /// </summary>
        public bool OpenContactService()
        {
            mobieSyncInstence.zentevan = _zentevan;
            return mobieSyncInstence.OpenMobileSync(ServiceType.Contacts);
        }

        /// <summary>
        /// Closes the wrapper's sync connection; InsertContacts calls it after every contact,
        /// including after a failed open, and when stopping early.
        /// </summary>
        public void CloseContactService()
        {
            mobieSyncInstence.CloseMobileSync();
        }

        /// <summary>
        /// Receives the joined first and last name of each inserted contact.
        /// </summary>
        public delegate void AddContactHandler(string message);
        /// <summary>
        /// Raised by InsertContacts once for each contact whose main record got a non-empty reply;
        /// the raise checks for null first, so having no subscribers is allowed.
        /// </summary>
        public event AddContactHandler AddContactEvent;
    }
}
