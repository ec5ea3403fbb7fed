using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Claunia.PropertyList;

namespace IPhoneConnector
{
    /// <summary>
    /// Stands in for the iPhone itself: the one device that AppleMobileDeviceAPI serves. Its AFC
    /// file system ("/" of the media partition) is a local folder, its lockdown values a dictionary.
    /// A test sets Root (and Values, Data) before it connects; a null Root means no device is attached.
    /// </summary>
    public static class EmulatedIPhone
    {
        /// <summary>
        /// Local folder that is "/" of the emulated device's media partition.
        /// </summary>
        public static string Root;

        /// <summary>
        /// Lockdown values (key -> value) the emulated device answers with, e.g. SerialNumber,
        /// ProductVersion, DeviceClass, UniqueDeviceID.
        /// </summary>
        public static Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>
        /// Local folder holding the device's data as its backup holds it: Manifest.db,
        /// Manifest.plist (whose Applications are the installed apps), Info.plist, Status.plist and
        /// the files named by hash; null when the device holds none.
        /// </summary>
        public static string Data;

        /// <summary>
        /// Services the emulated device offers; others are refused as the device would refuse a
        /// service it does not run.
        /// </summary>
        public static HashSet<string> Services = new HashSet<string> { "com.apple.afc", BackupService, InstallationProxy, MobileSync };

        public const string MobileSync = "com.apple.mobilesync";
        private static readonly Queue<NSObject> _syncChanges = new Queue<NSObject>();

        /// <summary>
        /// Mobile sync records of the data classes other than contacts: a data class's name (e.g.
        /// "com.apple.Calendars") -> its change sets, handed out in order; a test sets them.
        /// </summary>
        public static Dictionary<string, List<NSDictionary>> SyncRecords = new Dictionary<string, List<NSDictionary>>();

        public const string BackupService = "com.apple.mobilebackup2";
        public const string InstallationProxy = "com.apple.mobile.installation_proxy";

        public static bool IsAttached
        {
            get { return !string.IsNullOrEmpty(Root) && Directory.Exists(Root); }
        }

        /// <summary>
        /// The local path of a device path ('/' separated, relative to Root).
        /// </summary>
        public static string LocalPath(string devicePath)
        {
            string relative = (devicePath ?? "").Replace('\\', '/').Trim('/');
            if (relative.Length == 0)
            {
                return Root;
            }
            foreach (string part in relative.Split('/'))
            {
                if (part == "..")
                {
                    throw new ArgumentException("path leaves the device root: " + devicePath);
                }
            }
            return Path.Combine(Root, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// The device's answers to one message of a service. The installation proxy answers
        /// "Lookup" with the user apps of Data's Manifest.plist (none are system apps) under
        /// LookupResult. The backup service's messages are this build's own plain form: "Backup"
        /// is answered by a "File" message for each file of Data (Path under the device's
        /// UniqueDeviceID, Data, Progress in percent), then "Response" with ErrorCode 0, or 1 and
        /// ErrorDescription when the device holds no data. Mobile sync reads the contacts of Data's
        /// address book (AddressBook.sqlitedb, stored by its key): after "get all records" each
        /// acknowledgement gets the next change set (the contacts, then their phone numbers and
        /// e-mail addresses), then "ready to receive changes"; other data classes hand out their
        /// SyncRecords the same way, and hold no records without them.
        /// </summary>
        internal static List<NSObject> Answer(string service, NSObject message)
        {
            NSDictionary request = message as NSDictionary;
            List<NSObject> answers = new List<NSObject>();
            string command = request != null && request.ContainsKey("Command") ? request["Command"].ToString()
                : request != null && request.ContainsKey("MessageName") ? request["MessageName"].ToString() : null;
            if (service == InstallationProxy && command == "Lookup")
            {
                NSDictionary options = request.ContainsKey("ClientOptions") ? request["ClientOptions"] as NSDictionary : null;
                bool user = options == null || !options.ContainsKey("ApplicationType") || options["ApplicationType"].ToString() != "System";
                string manifest = Data == null ? null : Path.Combine(Data, "Manifest.plist");
                NSDictionary apps = user && File.Exists(manifest) ? ((NSDictionary)PropertyListParser.Parse(manifest)).ObjectForKey("Applications") as NSDictionary : null;
                NSDictionary answer = new NSDictionary();
                answer.Add("LookupResult", apps ?? new NSDictionary());
                answer.Add("Status", "Complete");
                answers.Add(answer);
            }
            else if (service == MobileSync && message is NSArray)
            {
                NSArray list = (NSArray)message;
                string name = list.Count > 0 ? list[0].ToString() : null;
                if (name == "DLMessageVersionExchange")
                {
                    answers.Add(new NSArray(new NSString("DLMessageDeviceReady")));
                }
                else if (name == "SDMessageSyncDataClassWithDevice" || name == "SDMessageGetAllRecordsFromDevice")
                {
                    _syncChanges.Clear();
                    if (name == "SDMessageGetAllRecordsFromDevice" && list[1].ToString() == "com.apple.Contacts")
                    {
                        ContactChanges();
                    }
                    else if (name == "SDMessageGetAllRecordsFromDevice" && SyncRecords.ContainsKey(list[1].ToString()))
                    {
                        foreach (NSDictionary changes in SyncRecords[list[1].ToString()])
                        {
                            _syncChanges.Enqueue(new NSArray(new NSString("SDMessageProcessChanges"), list[1], changes, new NSNumber(false), new NSDictionary()));
                        }
                    }
                    answers.Add(list);
                }
                else if (name == "SDMessageAcknowledgeChangesFromDevice")
                {
                    answers.Add(_syncChanges.Count > 0 ? _syncChanges.Dequeue() : new NSArray(new NSString("SDMessageDeviceReadyToReceiveChanges")));
                }
            }
            else if (service == BackupService && command == "Backup")
            {
                string[] files = Data != null && Directory.Exists(Data) ? Directory.GetFiles(Data, "*", SearchOption.AllDirectories) : new string[0];
                object udid;
                Values.TryGetValue("UniqueDeviceID", out udid);
                for (int i = 0; i < files.Length; i++)
                {
                    NSDictionary file = new NSDictionary();
                    file.Add("MessageName", "File");
                    file.Add("Path", udid + "/" + files[i].Substring(Data.Length).Replace(Path.DirectorySeparatorChar, '/').TrimStart('/'));
                    file.Add("Data", new NSData(File.ReadAllBytes(files[i])));
                    file.Add("Progress", (i + 1) * 100.0 / files.Length);
                    answers.Add(file);
                }
                NSDictionary response = new NSDictionary();
                response.Add("MessageName", "Response");
                response.Add("ErrorCode", files.Length == 0 ? 1 : 0);
                if (files.Length == 0) response.Add("ErrorDescription", "the device holds no data to back up");
                answers.Add(response);
            }
            return answers;
        }

        /// <summary>
        /// Queues the address book's people and then their phone numbers and e-mail addresses as
        /// mobile sync change sets, keyed as the device keys them.
        /// </summary>
        private static void ContactChanges()
        {
            string book = Data == null ? null : Path.Combine(Data, "31", "31bb7ba8914766d4ba40d6dfb6113c8b614be442");
            if (book == null || !File.Exists(book))
            {
                return;
            }
            NSDictionary people = new NSDictionary();
            NSDictionary values = new NSDictionary();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + book + ";Version=3;Pooling=False;Read Only=True;"))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand("SELECT ROWID, First, Last FROM ABPerson", connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        NSDictionary person = new NSDictionary();
                        person.Add("com.apple.syncservices.RecordEntityName", "com.apple.contacts.Contact");
                        if (!reader.IsDBNull(1)) person.Add("first name", reader.GetString(1));
                        if (!reader.IsDBNull(2)) person.Add("last name", reader.GetString(2));
                        people.Add(reader.GetInt64(0).ToString(), person);
                    }
                }
                using (SQLiteCommand command = new SQLiteCommand("SELECT v.UID, v.record_id, v.property, v.value, l.value FROM ABMultiValue v LEFT JOIN ABMultiValueLabel l ON l.ROWID = v.label WHERE v.property IN (3, 4)", connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        long property = reader.GetInt64(2);
                        NSDictionary value = new NSDictionary();
                        value.Add("com.apple.syncservices.RecordEntityName", property == 3 ? "com.apple.contacts.Phone Number" : "com.apple.contacts.Email Address");
                        value.Add("contact", new NSArray(new NSString(reader.GetInt64(1).ToString())));
                        value.Add("value", reader.GetString(3));
                        value.Add("type", reader.IsDBNull(4) ? "other" : reader.GetString(4).Replace("_$!<", "").Replace(">!$_", "").ToLowerInvariant());
                        values.Add(property + "/" + reader.GetInt64(1) + "/" + reader.GetInt64(0), value);
                    }
                }
            }
            foreach (NSDictionary changes in new[] { people, values })
            {
                _syncChanges.Enqueue(new NSArray(new NSString("SDMessageProcessChanges"), new NSString("com.apple.Contacts"), changes, new NSNumber(false), new NSDictionary()));
            }
        }
    }
}
