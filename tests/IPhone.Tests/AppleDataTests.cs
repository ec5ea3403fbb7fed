using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Claunia.PropertyList;
using GarviVo.CPod;
using GarviVo.Parsers.Information.Factory;
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.iTunesCDB.Sync;
using GarviVo.Parsers.Photo;
using IPhoneConnector;
using Project.Enums.Data;
using Service.Apple;
using Utilities.Plist;
using Xunit;

namespace IPhone.Tests
{
    /// <summary>
    /// The iPhone's data as the program reads it: the device is found by AppleConnection, kept by
    /// AppleDeviceManager, and its AppleData loads from the device and from its backup.
    /// </summary>
    [Collection("EmulatedIPhone")]
    public class AppleDataTests
    {
        private const string Serial = "TESTSERIAL01";

        private static void Execute(string dbPath, params string[] sql)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;Pooling=False;"))
            {
                connection.Open();
                foreach (string statement in sql)
                {
                    using (SQLiteCommand command = new SQLiteCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the folder as the iPhone and lets the program connect it.
        /// </summary>
        private static AppleDevice Connect(TempFolder device)
        {
            EmulatedIPhone.Root = device.Path;
            EmulatedIPhone.Values = new Dictionary<string, object>
            {
                { "SerialNumber", Serial },
                { "UniqueDeviceID", "00008030-TESTUDID" },
                { "ProductVersion", "12.4" },
                { "ProductType", "iPhone11,2" },
                { "DeviceClass", "iPhone" }
            };
            AppleConnection.Instance.ConnectAppleDevice(IntPtr.Zero);
            IPhoneConnectionListener.CheckDevices();
            return AppleDeviceManager.Instance.GetAppleDevice(Serial);
        }

        /// <summary>
        /// Detaches the iPhone and lets the program see it go; the background watch is stopped
        /// so that it does not connect the devices of the other tests.
        /// </summary>
        private static void Detach(TempFolder device)
        {
            device.Dispose();
            IPhoneConnectionListener.CheckDevices();
            IPhoneConnectionListener.Stop();
        }

        [Fact]
        public void CallHistoryIsReadFromTheBackupAndMissingMessagesGiveNull()
        {
            TempFolder device = new TempFolder();
            using (TempFolder backups = new TempFolder())
            {
                try
                {
                    AppleDevice apple = Connect(device);
                    Assert.NotNull(apple);
                    Assert.Equal(Serial, apple.DeviceInfo.SerialNumber);

                    string backup = Path.Combine(backups.Path, "00008030-TESTUDID");
                    Execute(Path.Combine(backup, "5a", "5a4935c78a5255723f707230a451d79c540d2741"),
                        "CREATE TABLE ZCALLRECORD (Z_PK INTEGER PRIMARY KEY, ZADDRESS, ZDATE REAL, ZDURATION REAL, ZORIGINATED INTEGER, ZANSWERED INTEGER, ZCALLTYPE INTEGER)",
                        "INSERT INTO ZCALLRECORD VALUES (1, '+15550001', 600000000.0, 42, 1, 1, 1)",
                        "INSERT INTO ZCALLRECORD VALUES (2, '+15550002', 600000100.0, 0, 0, 0, 1)");
                    apple.LastBackupSavePath = backup;

                    apple.Data.LoadFromBackupAsync(false).Wait();

                    Assert.Equal(new[] { "+15550001", "+15550002" }, apple.Data.DCallHistory.Select(c => c.Address));
                    Assert.Equal(42, apple.Data.DCallHistory[0].Duration);
                    Assert.Null(apple.Data.DMessage);
                }
                finally
                {
                    Detach(device);
                }
                Assert.Null(AppleDeviceManager.Instance.GetAppleDevice(Serial));
            }
        }

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// Whether this process holds the file open (its descriptors as Linux lists them).
        /// </summary>
        private static bool IsHeldOpen(string file)
        {
            foreach (string descriptor in Directory.GetFileSystemEntries("/proc/self/fd"))
            {
                byte[] target = new byte[4096];
                int length = readlink(descriptor, target, target.Length);
                if (length > 0 && System.Text.Encoding.UTF8.GetString(target, 0, length) == file) return true;
            }
            return false;
        }

        [Fact]
        public void SafariHistoryIsReadFromItsDatabaseWhichIsThenLetGo()
        {
            using (TempFolder backup = new TempFolder())
            {
                string history = Path.Combine(backup.Path, "History.db");
                Execute(history,
                    "CREATE TABLE history_items (id INTEGER PRIMARY KEY, url TEXT, visit_count INTEGER)",
                    "CREATE TABLE history_visits (id INTEGER PRIMARY KEY, history_item INTEGER, visit_time REAL, title TEXT)",
                    "INSERT INTO history_items VALUES (1, 'https://example.org/', 3)",
                    "INSERT INTO history_visits VALUES (1, 1, 600000000.0, 'Example')");
                IBackupSafariHistory reader = InformationFactory.CreateBackupSafariHistory();
                reader.databasePath = history;

                Assert.Equal(new[] { "https://example.org/" }, reader.QuerySafariHistory(true).Select(h => h.Url));
                Assert.False(IsHeldOpen(history));
            }
        }

        [Fact]
        public void MediaOnTheDeviceIsListedByKindAndTracksWithoutFilesAreLeftOut()
        {
            TempFolder device = new TempFolder();
            try
            {
                device.File("iTunes_Control/iTunes/iTunesCDB", "database");
                device.File("iTunes_Control/Music/F01/song.mp3", "music");
                device.File("iTunes_Control/Music/F02/clip.m4v", "video");
                Execute(Path.Combine(device.Path, "iTunes_Control", "iTunes", "MediaLibrary.sqlitedb"),
                    "CREATE TABLE base_location (base_location_id INTEGER PRIMARY KEY, path TEXT)",
                    "CREATE TABLE item (item_pid INTEGER PRIMARY KEY, media_type INTEGER, base_location_id INTEGER)",
                    "CREATE TABLE item_extra (item_pid INTEGER PRIMARY KEY, title TEXT, location TEXT, file_size INTEGER, total_time_ms INTEGER)",
                    "INSERT INTO base_location VALUES (1, 'F01'), (2, 'F02')",
                    "INSERT INTO item VALUES (11, 1, 1), (12, 2, 2), (13, 1, 1)",
                    "INSERT INTO item_extra VALUES (11, 'Song', 'song.mp3', 5, 180000), (12, 'Clip', 'clip.m4v', 5, 60000), (13, 'Gone', 'gone.mp3', 5, 1000)");
                AppleDevice apple = Connect(device);

                apple.Data.LoadFromDeviceAsync(false).Wait();

                Assert.Equal(new[] { "Song" }, apple.Data.DMusic.Select(t => t.Title));
                Assert.Equal(180000u, apple.Data.DMusic[0].Length.MilliSeconds);
                Assert.Equal(new[] { "Clip" }, apple.Data.DVideo.Select(t => t.Title));
            }
            finally
            {
                Detach(device);
            }
        }

        private const string BooksPlist = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>Books</key><array><dict>"
            + "<key>Persistent ID</key><string>B1</string><key>Name</key><string>Book</string><key>Genre</key><string>Fiction</string>"
            + "<key>Path</key><string>a.epub</string></dict></array></dict></plist>";

        [Fact]
        public void BooksOnTheDeviceAreListedWithTheirGenre()
        {
            TempFolder device = new TempFolder();
            try
            {
                device.File("Books/Books.plist", BooksPlist);
                device.File("Books/a.epub/mimetype", "application/epub+zip");
                AppleDevice apple = Connect(device);

                // The first load is stopped once the media are read; a refresh then loads again.
                ManualResetEventSlim stopped = new ManualResetEventSlim();
                Action<DataCategory> stop = c => { if (c == DataCategory.Music) { apple.Data.CancellationByDevice.Cancel(); stopped.Wait(5000); } };
                apple.Data.EventSignleItemCompleted += stop;
                Task first = apple.Data.LoadFromDeviceAsync(false);
                apple.Data.EventSignleItemCompleted -= stop;
                stopped.Set();
                Assert.True(first.IsCanceled);
                apple.Data.LoadFromDeviceAsync(true).Wait();

                Assert.Equal(new[] { "Fiction" }, apple.Data.DBook.Select(t => t.Genre));
            }
            finally
            {
                Detach(device);
            }
        }

        [Fact]
        public void BooksAreListedWhenTheSyncListHoldsNoBooks()
        {
            TempFolder device = new TempFolder();
            try
            {
                device.File("Books/Books.plist", BooksPlist);
                device.File("Books/a.epub/mimetype", "application/epub+zip");
                device.File("Books/Sync/Books.plist", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>Version</key><string>1</string></dict></plist>");
                device.File("Books/Purchases/Purchases.plist", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>Books</key><array><dict>"
                    + "<key>Persistent ID</key><string>P1</string><key>Name</key><string>Bought</string><key>Path</key><string>p.pdf</string></dict></array></dict></plist>");
                device.File("Books/Purchases/p.pdf", "%PDF-1.4");
                AppleDevice apple = Connect(device);

                apple.Data.LoadFromDeviceAsync(false).Wait();

                Assert.Equal(new[] { "Book", "Bought" }, apple.Data.DBook.Select(t => t.Title).OrderBy(t => t, StringComparer.Ordinal));
            }
            finally
            {
                Detach(device);
            }
        }

        [Fact]
        public void AnExportedBookKeepsTheNamesOfItsFiles()
        {
            TempFolder device = new TempFolder();
            using (TempFolder pc = new TempFolder())
            {
                try
                {
                    device.File("Books/a.epub/mimetype", "application/epub+zip");
                    device.File("Books/a.epub/META-INF/container.xml", "<container/>");
                    AppleDevice apple = Connect(device);
                    string zip = Path.Combine(pc.Path, "a.epub");
                    // A larger file of that name is already there.
                    File.WriteAllBytes(zip, new byte[200000]);

                    apple.ExportBook("/Books/a.epub", zip, 32);

                    using (var archive = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
                    {
                        Assert.Equal(new[] { "META-INF/container.xml", "mimetype" },
                            archive.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
                    }
                }
                finally
                {
                    Detach(device);
                }
            }
        }

        [Fact]
        public void AnItemThatFailsToExportLeavesTheOthersExportedAndTheExportFailed()
        {
            TempFolder device = new TempFolder();
            using (TempFolder pc = new TempFolder())
            {
                try
                {
                    device.File("Books/a.epub/mimetype", "application/epub+zip");
                    device.File("Books/b.pdf", "%PDF-1.4");
                    Connect(device);
                    List<GarviVo.Transfer.Entity.FileTransInfo> items = new List<GarviVo.Transfer.Entity.FileTransInfo>
                    {
                        // The folder's archive goes into a folder that is not there.
                        new GarviVo.Transfer.Entity.FileTransInfo { SourcePath = "/Books/a.epub", TargetPath = Path.Combine(pc.Path, "gone", "a.epub") },
                        new GarviVo.Transfer.Entity.FileTransInfo { SourcePath = "/Books/b.pdf", TargetPath = Path.Combine(pc.Path, "b.pdf") }
                    };

                    Assert.False(new GarviVo.Transfer.MediaTrans.ToPC.FileExportWorker(CIPodManager.getInstence().GetCIPodByKey(Serial), items).StartExport(GarviVo.Transfer.Entity.TransTypeEnum.ExportMedia));
                    Assert.Equal("%PDF-1.4", File.ReadAllText(Path.Combine(pc.Path, "b.pdf")));
                }
                finally
                {
                    Detach(device);
                }
            }
        }

        [Fact]
        public void ThePhotoLibraryPlistKeepsTheAlbumsAndPhotosOfTheDevice()
        {
            TempFolder device = new TempFolder();
            try
            {
                Connect(device);
                string photos = Path.Combine(device.Path, "Photos.sqlite");
                Execute(photos,
                    "CREATE TABLE Z_METADATA (Z_UUID TEXT)",
                    "INSERT INTO Z_METADATA VALUES ('LIBRARY')",
                    "CREATE TABLE ZGENERICALBUM (Z_PK INTEGER PRIMARY KEY, ZKIND INTEGER, ZTITLE TEXT, ZUUID TEXT)",
                    "INSERT INTO ZGENERICALBUM VALUES (1, 1552, NULL, 'ALL'), (2, 1550, 'Trip', 'TRIP'), (3, 1550, 'Home', 'HOME')",
                    "CREATE TABLE ZGENERICASSET (Z_PK INTEGER PRIMARY KEY, ZKIND INTEGER, ZTITLE TEXT, ZUUID TEXT, ZDATECREATED INTEGER, ZMODIFICATIONDATE INTEGER, ZFILENAME TEXT, ZDIRECTORY TEXT, ZSAVEDASSETTYPE INTEGER, ZADDITIONALATTRIBUTES INTEGER)",
                    "INSERT INTO ZGENERICASSET VALUES (1, 0, NULL, '00000000-0000-0000-0000-000000000067', 600000000, 600000000, 'IMG_0001.JPG', 'PhotoData/Sync/100SYNCD', 256, 1),"
                    + " (2, 0, NULL, '00000000-0000-0000-0000-000000000068', 600000000, 600000000, 'IMG_0002.JPG', 'PhotoData/Sync/100SYNCD', 256, 2)",
                    "CREATE TABLE ZADDITIONALASSETATTRIBUTES (Z_PK INTEGER PRIMARY KEY, ZORIGINALFILENAME TEXT)",
                    "INSERT INTO ZADDITIONALASSETATTRIBUTES VALUES (1, 'a.jpg'), (2, 'b.jpg')",
                    "CREATE TABLE Z_26ASSETS (Z_26ALBUMS INTEGER, Z_34ASSETS INTEGER)",
                    "INSERT INTO Z_26ASSETS VALUES (2, 1), (3, 2)");
                SyncPhotoPlistBuilder builder = new SyncPhotoPlistBuilder(CIPodManager.getInstence().GetCIPodByKey(Serial), true) { PhotoDBPath = photos };
                string plist = Path.Combine(device.Path, "CurrentLibrary.plist");
                PhotoOperateInfo.getInstence().AddSyncPhotos(2, "Trip", new PhotoModel { PhotoPath = "c.jpg" });
                PhotoOperateInfo.getInstence().AddSyncPhotos(3, "Home", new PhotoModel { PhotoPath = "d.jpg" });

                Assert.True(builder.CreatePlistHeadAndContent(plist));

                List<Dictionary<string, object>> updates = ((List<object>)((Dictionary<string, object>)PListReadWrite.readPlist(plist))["updates"]).Cast<Dictionary<string, object>>().ToList();
                Assert.Equal(new[] { "00000000-0000-0000-0000-000000000067", "00000000-0000-0000-0000-000000000068", "00000000-0000-0000-0000-00000000006A", "00000000-0000-0000-0000-00000000006B" },
                    updates.Where(u => (string)u["itemType"] == "Asset").Select(u => (string)u["uuid"]).OrderBy(u => u, StringComparer.Ordinal));
                Dictionary<string, List<object>> albums = updates.Where(u => (string)u["itemType"] == "Album").ToDictionary(u => (string)u["albumName"], u => (List<object>)u["assetUUIDs"]);
                Assert.Equal(new List<object> { "00000000-0000-0000-0000-000000000067", "00000000-0000-0000-0000-00000000006A" }, albums["Trip"]);
                Assert.Equal(new List<object> { "00000000-0000-0000-0000-000000000068", "00000000-0000-0000-0000-00000000006B" }, albums["Home"]);
            }
            finally
            {
                PhotoOperateInfo.getInstence().SyncPhotoList.Clear();
                Detach(device);
            }
        }

        private static NSDictionary Record(string entity, string key, string value, string listKey, string listValue)
        {
            NSDictionary record = new NSDictionary();
            record.Add("com.apple.syncservices.RecordEntityName", entity);
            record.Add(key, value);
            if (listKey != null) record.Add(listKey, new NSArray(new NSString(listValue)));
            return record;
        }

        [Fact]
        public void CalendarEventsOnTheDeviceKeepTheirOwnRepeatRules()
        {
            TempFolder device = new TempFolder();
            try
            {
                NSDictionary calendars = new NSDictionary(), events = new NSDictionary(), rules = new NSDictionary();
                calendars.Add("C0", Record("com.apple.calendars.Calendar", "title", "Empty", null, null));
                calendars.Add("C1", Record("com.apple.calendars.Calendar", "title", "Home", null, null));
                NSDictionary gym = Record("com.apple.calendars.Event", "summary", "Gym", "calendar", "C1");
                DateTime start = new DateTime(2024, 5, 6, 7, 0, 0, DateTimeKind.Utc);
                gym.Add("start date", new NSDate(start));
                gym.Add("end date", new NSDate(start.AddHours(1)));
                events.Add("E1", gym);
                events.Add("E2", Record("com.apple.calendars.Event", "summary", "Standup", "calendar", "C1"));
                // The last batch holds an event beside the repeat rules.
                rules.Add("E3", Record("com.apple.calendars.Event", "summary", "Dentist", "calendar", "C1"));
                rules.Add("R1", Record("com.apple.calendars.Recurrence", "frequency", "weekly", "owner", "E1"));
                rules.Add("R2", Record("com.apple.calendars.Recurrence", "frequency", "daily", "owner", "E2"));
                EmulatedIPhone.SyncRecords["com.apple.Calendars"] = new List<NSDictionary> { calendars, events, rules };
                AppleDevice apple = Connect(device);
                // The device's clock is an hour ahead of UTC.
                GarviVo.ZenteVan pod = CIPodManager.getInstence().GetCIPodByKey(Serial);
                pod.iPhoneObject.IPhoneProperty["TimeZoneOffsetFromUTC"] = "3600";
                pod.RefreshDeviceInfo();

                apple.Data.LoadFromDeviceAsync(false).Wait();

                Dictionary<string, GarviVo.Parsers.Information.Model.Recurrent> repeats = apple.Data.DCalendar.ToDictionary(e => e.Summary, e => e.Recurrence);
                Assert.Equal(new[] { "Dentist", "Gym", "Standup" }, repeats.Keys.OrderBy(k => k, StringComparer.Ordinal));
                Assert.Equal("weekly", repeats["Gym"].Frequency);
                Assert.Equal(new[] { "E1" }, repeats["Gym"].Owner);
                Assert.Equal("daily", repeats["Standup"].Frequency);
                Assert.Equal(new[] { "E2" }, repeats["Standup"].Owner);
                Assert.Null(repeats["Dentist"]);
                // Saved back unchanged, the event keeps the times the device gave it.
                GarviVo.Parsers.Information.Model.CalendarEvent read = apple.Data.DCalendar.Single(e => e.Summary == "Gym");
                Assert.Equal(start.AddHours(1), read.TimeStarted);
                Dictionary<string, object> saved = (Dictionary<string, object>)((Dictionary<string, object>)new GarviVo.Parsers.Information.Service.Service_Calendar { devicePod = pod }
                    .PrepareCalendarPlist(new List<GarviVo.Parsers.Information.Model.CalendarEvent> { read }, GarviVo.CommonEnum.InformationOperationType.Modify)[2])["E1"];
                Assert.Equal(start, saved["start date"]);
                Assert.Equal(start.AddHours(1), saved["end date"]);
                // The count takes the events of every batch, and only the events.
                GarviVo.Parsers.Information.Service.Service_Calendar counter = new GarviVo.Parsers.Information.Service.Service_Calendar { devicePod = pod };
                Assert.True(counter.OpenCalendarService());
                Assert.Equal(3, counter.QueryCalendarsCount());
                counter.CloseCalendarService();
            }
            finally
            {
                EmulatedIPhone.SyncRecords.Clear();
                Detach(device);
            }
        }

        private class RingtoneImporter : GarviVo.Transfer.MediaTrans.FileImporter
        {
            public RingtoneImporter(GarviVo.ZenteVan pod) : base(pod, GarviVo.SyncCtrType.AddFile, GarviVo.CommonEnum.Nodes.Category_Ringtone, new List<GarviVo.Parsers.iTunesDB.NewTrack>())
            {
                currPod = pod;
            }

            public void Save(GarviVo.Parsers.iTunesDB.Track track)
            {
                SaveRingtonePlist(new List<GarviVo.Parsers.iTunesDB.Track> { track });
            }
        }

        [Fact]
        public void AnImportedRingtoneJoinsTheRingtonesOnTheDevice()
        {
            TempFolder device = new TempFolder();
            try
            {
                device.File("iTunes_Control/iTunes/Ringtones.plist", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>Ringtones</key><dict>"
                    + "<key>OLD1.m4r</key><dict><key>Name</key><string>Old</string></dict></dict></dict></plist>");
                Connect(device);

                new RingtoneImporter(CIPodManager.getInstence().GetCIPodByKey(Serial)).Save(new GarviVo.Parsers.iTunesDB.Track
                    { DBId = 255, Title = "New", MediaType = GarviVo.Parsers.iTunesDB.MediaType.Ringtone, FilePath = @"iTunes_Control\Ringtones\NEW1.m4r" });

                Dictionary<string, object> ringtones = (Dictionary<string, object>)((Dictionary<string, object>)PListReadWrite.readPlist(Path.Combine(device.Path, "iTunes_Control", "iTunes", "Ringtones.plist")))["Ringtones"];
                Assert.Equal(new[] { "NEW1.m4r", "OLD1.m4r" }, ringtones.Keys.OrderBy(k => k, StringComparer.Ordinal));
            }
            finally
            {
                Detach(device);
            }
        }

        [Fact]
        public void ADamagedMediaLibraryGivesEmptyMediaLists()
        {
            TempFolder device = new TempFolder();
            try
            {
                device.File("iTunes_Control/iTunes/iTunesCDB", "database");
                device.File("iTunes_Control/iTunes/MediaLibrary.sqlitedb", "this is not a database");
                AppleDevice apple = Connect(device);

                apple.Data.LoadFromDeviceAsync(false).Wait();

                Assert.Empty(apple.Data.DMusic);
                Assert.Empty(apple.Data.DVideo);
            }
            finally
            {
                Detach(device);
            }
        }
    }
}
