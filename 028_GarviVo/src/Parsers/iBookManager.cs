/*
 * Reads the book library of a connected iOS device into Track objects and groups them into
 * collections for display. It copies the library plists and SQLite databases from the device into
 * a per-device temp folder. It then parses the general, sync and purchase plists into one track
 * list with no repeated persistent IDs, fills in book sizes from the device or the copied asset
 * database, and loads or builds cover thumbnails that are cached on the device under
 * /Books/Thumbnails. RefreshBooksData is the full reload: it wipes the temp folder, rebuilds the
 * local paths and the fixed collections, then re-reads the tracks, which GetCollectionBooks and
 * GetBookTracks later filter. All device access goes through the ZenteVan object passed to the
 * constructor, whose serial number also names the temp folder.
 */
using CalrivioConnector;
using GarviVo.DataTypes;
using GarviVo.Parsers.Books;
using GarviVo.Parsers.iTunesDB;
using DorlaNo.Parsers.Application;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using IPhoneConnector;
using Utilities.Plist;


namespace GarviVo.Parsers
{
    /// <summary>
    /// Holds mutable per-device state: the constructor only prepares local paths and the installed
    /// flag, so BookTracks stays empty until RefreshBooksData or GetiBooksByPlist runs.
    /// </summary>
    public class IBookManager
    {
        /// <summary>
        /// Set by HasInstallediBook; CopyBookDBToPcTemp and ReadBookImageCacheDataBase do nothing
        /// while it is false.
        /// </summary>
        bool _hasInstalled = false;
        /// <summary>
        /// App identifier passed to AppConnection; the two app-container paths below can only be
        /// read between AppConnection and CloseAppConnection.
        /// </summary>
        const string _iBookAppkey = "com.apple.iBooks";
        /// <summary>
        /// Media-area paths on the device, read through FileSystem without opening an app
        /// connection.
        /// </summary>
        const string _iBookPlistOnDevice = "/Books/Books.plist";
        const string _iBookSyncPlistOnDevice = "/Books/Sync/Books.plist";
        const string _PurchasedBookPlistOnDevice = "/Books/Purchases/Purchases.plist";
        const string _iBookSqliteDbOnDevice = "/Books/Sync/Database/OutstandingAssets_4.sqlite";
        const string _iBookAppSqliteDbOnDevice = "/Documents/BKLibrary_database/iBooks_v10252011_2152.sqlite"; 
        /// <summary>
        /// Not const because ReadBookImageCacheDataBase switches it to an alternate cache file name
        /// when this one is missing, and the switch persists for later calls.
        /// </summary>
        string _iBookImageSqlite = "/Library/Caches/BKImageCache/ic-Shared.5.cache";
        /// <summary>
        /// Local copies of the device files; empty until CreateLocalFilePath runs. The copy methods
        /// may redirect them into a fresh GUID subfolder, and RefreshBooksData resets them to the
        /// defaults.
        /// </summary>
        string _iBookPlistOnPc = "";
        string _iBookSyncPlistOnPc = "";
        string _purchasedBookPlistOnPc = "";
        string _iBookSqliteDbOnPc = ""; 
        string _iBookAppSqliteDbOnPc = ""; 
        string _iBookLocalImageSqlite = "";
      
        /// <summary>
        /// Combined track list from all three plists, with no two entries sharing a non-empty
        /// persistent ID; whichever plist is read first supplies the entry.
        /// </summary>
        List<Track> _bookTracks = new List<Track>();
        List<IBookCollection> _bookCollectionList = new List<IBookCollection>();
        ZenteVan _zentevan = null;
        /// <summary>
        /// Set from CopyBookDBToPcTemp's result; when false, CreateBooksCollections adds the
        /// separate PDF collection.
        /// </summary>
        bool _isCollectionEnabled = false;
         
        public List<Track> BookTracks
        {
            get { return _bookTracks; }
            set { _bookTracks = value; } 
        }

        public List<IBookCollection> BookCollectionList
        {
            get { return _bookCollectionList; }
            set { _bookCollectionList = value; }
        }

        public bool HasInstalled
        {
            get { return _hasInstalled; }
            set { _hasInstalled = value; }
        }

        public bool IsCollectionEnabled
        {
            get { return _isCollectionEnabled; }
            set { _isCollectionEnabled = value; }
        }
        /// <summary>
        /// Frees GDI objects such as the HBITMAP that Bitmap.GetHbitmap allocates.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        /// <summary>
        /// Converts a GDI+ Bitmap to a WPF BitmapSource through an HBITMAP. On any exception it
        /// logs the message and returns null.
        /// </summary>
        private static BitmapSource TransForm(Bitmap BitMapImg)
        {
            BitmapSource bsSource  = null;
            try
            {
                IntPtr ip = BitMapImg.GetHbitmap();
                bsSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                // GetHbitmap allocates a GDI handle that the garbage collector does not release,
                // so without this call each conversion would leave a GDI object behind.
                DeleteObject(ip);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Bitmap to BitmapSource Exception:" + ex.Message);
            }
            return bsSource;
        }
        /// <summary>
        /// The temp paths are built before the install check; with a null ZenteVan the temp folder
        /// gets a random name and HasInstalled stays false.
        /// </summary>
        public IBookManager(ZenteVan zentevan)
        {
            _zentevan = zentevan;
            _bookTracks = new List<Track>(); 
            CreateLocalFilePath();
            HasInstallediBook();
        }
        /// <summary>
        /// Refreshes HasInstalled from the device's app list, creating AppTools on first use when
        /// ZenteVan has none.
        /// </summary>
        public void HasInstallediBook()
        { 
           
            // Without a device object the flag keeps its previous value, false for a new instance.
            if (this._zentevan == null)
            {
                return;
            }
            if (this._zentevan.AppTools == null)
            {
                this._zentevan.AppTools = new AppInfoTools(this._zentevan);
            }
            this._zentevan.AppTools.GetDeskTopAppNames(false); 
            this.HasInstalled = this._zentevan.AppTools.CheckInstalliBooksApp();
        }
        /// <summary>
        /// Full reload. The temp folder is deleted first, so CreateLocalFilePath must run next to
        /// recreate it and reset any redirected file paths before CreateBooksCollections and
        /// GetiBooksByPlist copy into it.
        /// </summary>
        public void RefreshBooksData()
        {
            CleanTempFiles();
            CreateLocalFilePath();
            if (_bookCollectionList.Count > 0)
            {
                _bookCollectionList.Clear();
            }
            CreateBooksCollections(); 
            // The track list is cleared so the re-read does not keep entries from the previous
            // load, which would otherwise block re-adding them through the persistent ID check.
            if (BookTracks.Count > 0)
            {
                BookTracks.Clear();
            }
            GetiBooksByPlist( );
        }
        /// <summary>
        /// Rebuilds the fixed collections: All Books and Purchased Books always, plus PDF only when
        /// the app database could not be reached.
        /// </summary>
        public void CreateBooksCollections()
        {
            List<IBookCollection> bookColletions = new List<IBookCollection>();
            IBookCollection bookCollection = new IBookCollection();
            bookCollection.CollectionKey = -1;
            bookCollection.CollectionName = "All Books";
            bookCollection.CollectionType = CollectionEnum.AllBooks;
            bookCollection.SortKey = -3;
            bookColletions.Add(bookCollection);
            IBookCollection purchasedcollection = new IBookCollection();
            purchasedcollection.CollectionKey = -2;
            purchasedcollection.CollectionName = "Purchased Books";
            purchasedcollection.CollectionType = CollectionEnum.Purchased;
            purchasedcollection.SortKey = -1;
            bookColletions.Add(purchasedcollection);
             
            // This also copies the app's library database into the temp folder as a side effect.
            this.IsCollectionEnabled = CopyBookDBToPcTemp();
            if (!IsCollectionEnabled)
            {
                IBookCollection pdfscollection = new IBookCollection();
                pdfscollection.CollectionKey = -3;
                pdfscollection.CollectionName = "PDF";
                pdfscollection.CollectionType = CollectionEnum.PDFs;
                pdfscollection.SortKey = -2;
                bookColletions.Add(pdfscollection);
            }
            // Ordered by SortKey, so the list reads All Books (-3), PDF (-2) when present, then
            // Purchased Books (-1).
            _bookCollectionList = new List<IBookCollection>(bookColletions.OrderBy(p=>p.SortKey));
        }
        /// <summary>
        /// Stops early only when none of the three plists could be copied; each reader below then
        /// checks its own file separately.
        /// </summary>
        public void GetiBooksByPlist() 
        {
            LogMessager.WriteInfo("Get iBooks Plist Data.");
            if (!CopyPlistToPcTemp())
            {
                LogMessager.WriteInfo("Get iBooks Files Is Failed.");
                return;
            }
            // Order matters: a persistent ID seen in an earlier plist is skipped in later ones,
            // and artwork is read last because it walks the finished track list. An exception in
            // any step skips the steps after it.
            try
            {
                LogMessager.WriteInfo("Get Usually Books");
                GetUsuallyBooks();
                LogMessager.WriteInfo("Get Sync Books");
                GetSyncBooks();
                LogMessager.WriteInfo("Get Purchased Books");
                GetPurchasedBooksPlist();
                LogMessager.WriteInfo("Read EPUB book album image");
                ReadBookAlbumImage();
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("get books exception:"+ ex.StackTrace);
            }
        }
        /// <summary>
        /// Parses the general Books.plist copy into tracks. A missing file, an empty file or a top
        /// level that is not a dictionary is logged and adds nothing.
        /// </summary>
        public void GetUsuallyBooks()
        {
            if (File.Exists(_iBookPlistOnPc))
            {
                object plist = null;
                try
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(_iBookPlistOnPc);
                    // A zero-length copy is not parsed; plist stays null and the error branch
                    // below logs it.
                    if (fileInfo.Length > 0)
                    {
                        plist = Utilities.Plist.PListReadWrite.readPlist(_iBookPlistOnPc);
                    }
                }
                catch (System.IO.IOException ioEx)
                {
                    plist = null;
                    LogMessager.WriteInfo("plist corrupted! or IOex:" + ioEx.ToString());
                }
                // Only IOException is caught around the read, so other exceptions from readPlist
                // reach the caller's catch in GetiBooksByPlist.
                if (plist != null && plist is Dictionary<string, object>)
                {
                    try
                    {
                        Dictionary<string, object> plistDict = plist as Dictionary<string, object>;
                        ConvertDictionaryToBookTracks(plistDict,false,false);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Loaded book data exception Message:" + ex.Message + "\r\n StackTrace:" + ex.StackTrace);
                    }
                }
                else
                {
                    LogMessager.WriteInfo("Read iBooks Plist Is Error."); 
                    return;
                }
            }
            else
            {
                LogMessager.WriteInfo("iBooks Plist file doesn't exist!");
            }
        }
        /// <summary>
        /// Same as GetUsuallyBooks for the sync plist, except that it has no zero-length check and
        /// no catch around the conversion, so conversion errors reach GetiBooksByPlist and skip the
        /// purchased books and artwork.
        /// </summary>
        public void GetSyncBooks() //Sync books. plist 
        {
            // Entries from this plist build their path from persistent ID and extension instead of
            // a Path key.
            if (File.Exists(_iBookSyncPlistOnPc))
            {
                object plist = null;
                try
                {
                    plist = PListReadWrite.readPlist(_iBookSyncPlistOnPc);
                }
                catch (System.IO.IOException ioEx)
                {
                    plist = null;
                    LogMessager.WriteInfo("plist corrupted! or IOex:" + ioEx.ToString());
                }
                if (plist != null && plist is Dictionary<string, object>)
                {
                    Dictionary<string, object> plistDict = plist as Dictionary<string, object>;
                    ConvertDictionaryToBookTracks(plistDict, false, true);
                }
                else
                {
                    LogMessager.WriteInfo("Read iBooks Plist Is Error."); 
                    return;
                }
            }
            else
            {
                LogMessager.WriteInfo("iBooks Plist file doesn't exist!");
            }
        }
        /// <summary>
        /// Adds purchased books to BookTracks with IsPurchaseFile set, so GetCollectionBooks can
        /// filter them.
        /// </summary>
        public List<IBookEntity> GetPurchasedBooksPlist()
        {
            List<IBookEntity> purchasedBookList = new List<IBookEntity>();
            if (File.Exists(_purchasedBookPlistOnPc))
            {
                object plist = null;
                try
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(_purchasedBookPlistOnPc);
                    if (fileInfo.Length > 0)
                    {
                        plist = Utilities.Plist.PListReadWrite.readPlist(_purchasedBookPlistOnPc);
                    }
                }
                catch (System.IO.IOException ioEx)
                {
                    plist = null;
                    LogMessager.WriteInfo("plist corrupted! or IOex:" + ioEx.ToString());
                }

                if (plist != null && plist is Dictionary<string, object>)
                {
                    ConvertDictionaryToBookTracks(plist as Dictionary<string, object>,true,false); 
                }
                else
                {
                    LogMessager.WriteInfo("Read iBooks purchase Plist Is Error."); 
                }
            }
            else
            {
                LogMessager.WriteInfo("purchase books plist not exist");
            }
            return purchasedBookList;
        }
        /// <summary>
        /// Appends one Track per dictionary in the plist's "Books" array. It skips any entry whose
        /// persistent ID is already in BookTracks and any entry whose book is missing on the
        /// device.
        /// </summary>
        private void ConvertDictionaryToBookTracks(Dictionary<string,object> plistDict,bool isPurchase,bool isSyncBook)
        {
            if (plistDict == null)
            {
                return;
            }
            List<object> plistBooks = null;
            // When the "Books" key is absent, plistBooks stays null and nothing is added.
            if (plistDict.ContainsKey("Books") && plistDict["Books"] is List<object>)
            {
                plistBooks = plistDict["Books"] != null ? (List<object>)plistDict["Books"] : null;
            }
            if (plistBooks==null || plistBooks.Count==0)
            {
                return;
            }
            foreach (object plistObjcet in plistBooks)
            {
                // Array items that are not dictionaries are ignored.
                Dictionary<string, object> bookDic = null;
                if (plistObjcet is Dictionary<string, object>)
                {
                    bookDic = (Dictionary<string, object>)plistObjcet;
                    if (bookDic!=null)
                    {
                        string bookpid = "";
                        if (bookDic.ContainsKey("Persistent ID"))
                        {
                            bookpid = bookDic["Persistent ID"] != null ? bookDic["Persistent ID"].ToString() : "";
                        }
                        Track bookTrack = null;
                        // An empty persistent ID is never looked up, so every entry without one is
                        // added as long as its file exists.
                        if (!string.IsNullOrEmpty(bookpid))
                        { 
                            bookTrack = BookTracks != null? BookTracks.Find(b => b.PersistentID == bookpid):null;
                        }
                        if (bookTrack == null)
                        {
                            string filePath = "";
                            Track track = new Track();
                            track.PersistentID = bookpid;
                            if (bookDic.ContainsKey("Album"))
                            {
                                track.Album = bookDic["Album"] != null ? bookDic["Album"].ToString() : "";
                            }
                            if (bookDic.ContainsKey("Artist"))
                            {
                                track.Artist = bookDic["Artist"] != null ? bookDic["Artist"].ToString() : "";
                            }
                            if (bookDic.ContainsKey("Genre"))
                            {
                                track.Genre = bookDic["Genre"] != null ? bookDic["Genre"].ToString() : "";
                            }
                            if (bookDic.ContainsKey("Name"))
                            {
                                track.Title = bookDic["Name"] != null ? bookDic["Name"].ToString() : "";
                            }
                            // Sync books are stored by ID: persistent ID "ABC" with Extension
                            // "epub" gives "ABC.epub", which becomes "/Books/ABC.epub" below. A
                            // missing Extension gives "ABC.", which neither suffix test matches.
                            if (isSyncBook)
                            {
                                string bookExtension = "";
                                if (bookDic.ContainsKey("Extension"))
                                {
                                    bookExtension = bookDic["Extension"] != null ? bookDic["Extension"].ToString() : "";
                                }
                                filePath = bookpid + "." + bookExtension;
                            }
                            else
                            {
                                if (bookDic.ContainsKey("Path"))
                                {
                                    filePath = bookDic["Path"] != null ? bookDic["Path"].ToString() : "";
                                }
                            }
                           
                            // Purchased entries get the Purchases folder: Path "x.pdf" becomes
                            // "/Books/Purchases/x.pdf", while the same path from Books.plist
                            // becomes "/Books/x.pdf".
                            if (isPurchase)
                            {
                                filePath = "/Books/Purchases/" + filePath;
                                track.IsPurchaseFile = isPurchase;
                            }
                            else
                            {
                                filePath = "/Books/" + filePath;
                            }
                          
                            // The suffix alone decides the type. PDFs must exist as files and
                            // every other book as a directory; a missing one ends this iteration
                            // before the Add, so the track is dropped.
                            if (filePath.ToLower().EndsWith(".pdf"))//Determine whether, by suffix ahead 
                            {
                                track.MediaType = MediaType.PDFBooks;
                                if (!_zentevan.FileSystem.FileExists(filePath))
                                {
                                    track.FileIsExist = false;
                                    continue;
                                }
                                else
                                {
                                    track.FileIsExist = true;
                                }
                            }
                            else
                            {
                                track.MediaType = MediaType.Books;
                                if (!_zentevan.FileSystem.DirectoryExists(filePath))
                                {
                                    track.FileIsExist = false;
                                    continue;
                                }
                                else
                                {
                                    track.FileIsExist = true;
                                }
                            }
                            if (bookDic.ContainsKey("Package Hash"))
                            {
                                track.PackageHash = bookDic["Package Hash"]?.ToString();
                            }
                            track.PersistentID = bookpid;
                            track.FilePath = filePath;
                            track.IsVideo = false;
                            // The size comes from the device first; when that yields 0, the copied
                            // OutstandingAssets database is queried by persistent ID.
                            track.BookSize = CaculateiBooksSize(track);
                            if (track.BookSize == 0)
                            {
                                track.BookSize = GetiBooksSize(track);
                            }
                            this._bookTracks.Add(track);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Temp root is the program temp path for the device serial number plus "BookTemp". With no
        /// device, a new 32-character GUID is used, so every call returns a different folder.
        /// </summary>
        private string GetTempFilePath()
        {
            string appDataAppNameFolder = "";
            if (_zentevan == null)
            {
                appDataAppNameFolder = Guid.NewGuid().ToString();
                appDataAppNameFolder = appDataAppNameFolder.Replace("-", "");
            }
            else
            {
                appDataAppNameFolder = _zentevan.DeviceInfo.SerialNumber;
            }
            return Path.Combine(CommonTools.GetProgramTempPath(appDataAppNameFolder), "BookTemp");
        }
        /// <summary>
        /// Deletes the whole BookTemp folder recursively; failures are only logged.
        /// </summary>
        private void CleanTempFiles()
        {
            string desktopComputerTempPath = GetTempFilePath();
            if (Directory.Exists(desktopComputerTempPath))
            {
                DeleteTempDirectory(desktopComputerTempPath,true);
            }
        }
        /// <summary>
        /// Any exception, such as a file still held open, is logged and swallowed.
        /// </summary>
        private void DeleteTempDirectory(string directory,bool isRecursive)
        {
            try
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, isRecursive);
                }
            }
            catch
            {
                LogMessager.WriteInfo("Delete File is Failed, File Path:" + directory);
            }
        }
        /// <summary>
        /// Like DeleteTempDirectory, a failed delete is logged and not rethrown.
        /// </summary>
        private void DeleteTempFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch
            {
                LogMessager.WriteInfo("Delete File is Failed, File Path:" + filePath);
            }
        }
        /// <summary>
        /// Filters the loaded tracks for one collection; returns null, not an empty list, when
        /// nothing is loaded.
        /// </summary>
        public List<Track> GetCollectionBooks(int collectionKey, CollectionEnum collectionType)
        {
            List<Track> cBooks = null;
            if (BookTracks != null && BookTracks.Count > 0)
            {
                switch (collectionType)
                {
                    case CollectionEnum.AllBooks:
                        // Returns BookTracks itself, so changes the caller makes to this list
                        // change the manager's list.
                        cBooks = BookTracks;
                        break;
                    case CollectionEnum.Books:
                        // Books and PDFs exclude purchased items, while Purchased includes
                        // purchased items of any media type.
                        cBooks = BookTracks.FindAll(b => b.IsPurchaseFile == false && b.MediaType == MediaType.Books);
                        break;
                    case CollectionEnum.PDFs:
                        cBooks = BookTracks.FindAll(b => b.IsPurchaseFile == false && b.MediaType == MediaType.PDFBooks);
                        break;
                    case CollectionEnum.Purchased:
                        cBooks = BookTracks.FindAll(b => b.IsPurchaseFile == true);
                        break;
                    default:
                        // Any other collection type matches by the track's CollectionKey.
                        cBooks = BookTracks.FindAll(b => b.CollectionKey == collectionKey);
                        break;
                }
            }
            return cBooks;
        }
         
        /// <summary>
        /// Null tracks are ignored; there is no duplicate check here, unlike the plist readers.
        /// </summary>
        public void AddiBooksToAllBooks(Track track)
        {
            if (track != null)
            {
                BookTracks.Add(track);
            }
        }
        /// <summary>
        /// Returns the first track with that persistent ID, or null for a null, empty or unknown
        /// ID.
        /// </summary>
        public Track GetBookTracks(string bookPid)
        {
           if (string.IsNullOrEmpty(bookPid))
           {
               return null;
           }
           return BookTracks.Find(b => b.PersistentID == bookPid);
        }
        /// <summary>
        /// Fills ArtworkByteData for each track. A thumbnail cached on the device at
        /// /Books/Thumbnails/&lt;id&gt;.png is used when present; otherwise, for EPUBs only, a
        /// cover inside the book folder is shrunk and written back to that cache.
        /// </summary>
        private void ReadBookAlbumImage()
        {
            string desktopComputerTempPath = GetTempFilePath();
            string picturePath = Path.Combine(desktopComputerTempPath, "Thumbnails");
            if (!Directory.Exists(picturePath))
            {
                Directory.CreateDirectory(picturePath);
            }
            string devicePicturePath = "/Books/Thumbnails";
            if (!_zentevan.FileSystem.DirectoryExists(devicePicturePath))
            {
                 _zentevan.FileSystem.CreateDirectory(devicePicturePath);
            }
            foreach (Track track in BookTracks)
            {
                string pictureName = track.PersistentID + ".png";
                string targerPath = Path.Combine(devicePicturePath, pictureName);
                // A cached thumbnail wins and no cover is read, so a stale cache entry stays until
                // it is removed from the device.
                if (_zentevan.FileSystem.FileExists(targerPath))
                {
                   track.ArtworkByteData = ReadDeviceFileToBytes(targerPath);
                    continue;
                }
                byte[] artfromStream = null;
                string filePath = track.FilePath;
                if (string.IsNullOrEmpty(filePath))
                {
                    continue;
                }
                
                // Books whose path holds invalid path characters are skipped.
                if (filePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                {
                    continue;
                }
                string coverPath = devicePicturePath + "/" + pictureName;
                // PDFs and other non-EPUB books get no artwork here; the PDF methods further down
                // handle those separately.
                if (filePath.ToLower().EndsWith(".epub"))
                {
                    try
                    {
                        // Device paths are joined with '/', for example
                        // "/Books/x.epub/iTunesArtwork". "iTunesArtwork" is tried first, then
                        // "cover.jpg".
                        string touchPath = filePath + "/iTunesArtwork";
                        if (!_zentevan.FileSystem.FileExists(touchPath))
                        {
                            touchPath = filePath + "/cover.jpg";
                            if (!_zentevan.FileSystem.FileExists(touchPath))
                            {
                                continue;
                            }
                        }
                        artfromStream = ReadDeviceFileToBytes(touchPath);
                    }
                    catch (Exception)
                    {
                        artfromStream = null;
                        LogMessager.WriteInfo("ReadBookAlbumImage method.Combine path error,filePath:"+filePath);
                    }

                    if (artfromStream != null)
                    {
                        byte[] artPhoto = null;
                        try
                        {
                            // Decode failures leave this track without artwork and move on to the
                            // next one.
                            artPhoto = GetThumbnailDataFromStream(artfromStream);
                        }
                        catch
                        {
                            artPhoto = null;
                            LogMessager.WriteInfo("Create Book Thumbnail Error.");
                        }
                        if (artPhoto != null && artPhoto.Count() > 0)
                        {
                            track.ArtworkByteData = artPhoto;
                            try 
                            {
                                // The cache write is best effort: the artwork is already set on
                                // the track even if the device write fails.
                                WirteBookImageThumbnail(coverPath, artPhoto);
                            }
                            catch
                            {
                                LogMessager.WriteInfo("Wirte Book Thumbnail Caches Error.");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads a whole device file into memory. Any failure is logged and gives null, and the
        /// stream is closed in every case.
        /// </summary>
        private byte[] ReadDeviceFileToBytes(string artworkPath)
        {
            byte[] artPhoto = null;
            System.IO.Stream stream = null;
            try
            {
                stream = _zentevan.FileSystem.OpenFile(artworkPath, System.IO.FileAccess.ReadWrite);
                // The length is cast to int, so the buffer size follows the stream's reported
                // length.
                artPhoto = new byte[(int)stream.Length];
                stream.Read(artPhoto, 0, (int)stream.Length);
                stream.Close();
            }
            catch (Exception ex)
            {
                artPhoto = null;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
            return artPhoto;
        }
        /// <summary>
        /// Re-encodes image bytes as a JPEG thumbnail 170 pixels high. An empty buffer returns
        /// null.
        /// </summary>
        private byte[] GetThumbnailDataFromStream(byte[] buffer)
        {
            byte[] thumbArray = null;
            if (buffer.Length != 0)
            {
                BitmapImage bi = new BitmapImage();
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
                {
                    bi.BeginInit();
                    bi.StreamSource = ms;
                    bi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    // With only the height set, WPF keeps the aspect ratio: a 600x900 cover
                    // decodes to about 113x170.
                    bi.DecodePixelHeight = 170;
                    bi.EndInit();
                    BitmapFrame f1 = BitmapFrame.Create(bi);
                    JpegBitmapEncoder Jb = new JpegBitmapEncoder();
                    Jb.Frames.Add(f1);
                    System.IO.MemoryStream newms = new System.IO.MemoryStream();
                    Jb.Save(newms);

                    thumbArray = newms.ToArray();
                }
                // Forces a collection after each thumbnail, which frees decoded bitmaps between
                // covers in the per-track loop.
                GC.Collect();
            }
            return thumbArray;
        }
        /// <summary>
        /// Center-crops a bitmap to a square whose side is the shorter dimension, then encodes it
        /// as JPEG.
        /// </summary>
        private byte[] ConvertThumbnailImage(BitmapImage sourceBitmap)
        {
            System.Windows.Int32Rect cropRect = new System.Windows.Int32Rect();
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                // The subtraction and halving are integer math before the double conversion:
                // 300x200 gives x = 50 and a 200x200 crop at (50, 0); 301x200 also gives 50.
                double x = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                cropRect.X = Convert.ToInt32(x);
                cropRect.Y = 0;
                cropRect.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                cropRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
            }
            else
            {
                double y = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                cropRect.X = 0;
                cropRect.Y = Convert.ToInt32(y);
                cropRect.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                cropRect.Height = Convert.ToInt32(sourceBitmap.PixelWidth);
            }
            // Bytes per row of the crop: a 32-bit format with width 200 gives 32 * 200 / 8 = 800,
            // so the buffer holds 200 * 800 bytes.
            int stride = sourceBitmap.Format.BitsPerPixel * cropRect.Width / 8;
            byte[] pixels = new byte[cropRect.Height * stride];
            sourceBitmap.CopyPixels(cropRect, pixels, stride, 0);
            if (pixels == null || stride == 0)
            {
                return null;
            }
            BitmapFrame frames = BitmapFrame.Create(BitmapSource.Create(cropRect.Width, cropRect.Height, 0, 0, PixelFormats.Bgra32, null, pixels, stride));

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(frames);
            MemoryStream ms = new MemoryStream();
            encoder.Save(ms);
            byte[] thumbImage = ms.ToArray();
            ms.Dispose();
            frames = null;
            ms = null;
            sourceBitmap = null;
            return thumbImage;
             
        }
        /// <summary>
        /// Writes the bytes to the given device path through IPhoneFile; the using block closes the
        /// device file even if Write throws.
        /// </summary>
        private void WirteBookImageThumbnail(string thumbnailPath,byte[] thumbnailBytes) 
        {
            using (IPhoneFile newfile = new IPhoneFile(_zentevan.iPhoneObject, thumbnailPath, OpenMode.Write))
            {
                newfile.Write(thumbnailBytes, 0, thumbnailBytes.Length);
            }
        }

        /// <summary>
        /// Draws the center region of the original at its own pixel size into a new 16-bit bitmap
        /// of the requested size. It does not scale, so the result is a crop.
        /// </summary>
        public Bitmap GenerateResizedImage(Bitmap originalImage, int formatWidth, int formatHeigth)
        {
            try
            {
                int finalwidth = formatWidth;
                int finalHeigth = formatHeigth;

                Bitmap bitmap = new Bitmap(finalwidth, finalHeigth, System.Drawing.Imaging.PixelFormat.Format16bppRgb565);
                Graphics g = Graphics.FromImage(bitmap);
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Black), 0, 0, bitmap.Width, bitmap.Height);
                Rectangle cropRegion = new Rectangle(0, 0, finalwidth, finalHeigth);         // Set Rectangle for cropping
                g.FillRectangle(System.Drawing.Brushes.Black, 0, 0, finalwidth, finalwidth);
                int x, y, w;
                int imageStand = 0;
                // A 400x300 original with a 200x150 target gives source rectangle (100, 75, 200,
                // 150). When the original is smaller, x or y goes negative and the area outside it
                // stays as filled.
                x = (originalImage.Width - finalwidth) / 2;
                y = (originalImage.Height - finalHeigth) / 2;
                imageStand = formatWidth;
                w = finalHeigth;
             
                System.Drawing.Rectangle imageRectangle = new System.Drawing.Rectangle(x, y, imageStand, w);
                g.DrawImage(originalImage, cropRegion, imageRectangle, GraphicsUnit.Pixel);
                // The caller's bitmap is disposed here on success, so the caller must not use it
                // afterwards.
                originalImage.Dispose();
                return bitmap; 
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                 return null;
            }
        }
        public static Bitmap ReadPDFImage(string filePath)
        {
            return null;
        }

        /// <summary>
        /// Returns the cached device thumbnail bytes for a book. It returns null when the local
        /// Thumbnails folder has not yet been created by ReadBookAlbumImage, when the device cache
        /// folder is missing, or when no thumbnail exists.
        /// </summary>
        public byte[] CheckKPDFArtworkImage(Track bookTrack)
        {
            if (bookTrack == null)
            {
                return null;
            }
            string desktopComputerTempPath = GetTempFilePath();
            string picturePath = Path.Combine(desktopComputerTempPath, "Thumbnails");
            if (!Directory.Exists(picturePath))
            {
                return null;
            }
            string devicePicturePath = "/Books/Thumbnails";
            if (!_zentevan.FileSystem.DirectoryExists(devicePicturePath))
            {
                return null;
            }
            byte[] artData = null;
            string pictureName = bookTrack.PersistentID + ".png";
            string savePath = devicePicturePath + "/" + pictureName;
            if (_zentevan.FileSystem.FileExists(savePath))
            {
                artData = ReadDeviceFileToBytes(savePath);
            }
            return artData;
        }
        /// <summary>
        /// Copies the PDF from the device to &lt;temp&gt;/&lt;id&gt;.pdf, passes that copy to
        /// ReadPDFImage and deletes the copy afterwards. It returns null when the copy did not
        /// arrive.
        /// </summary>
        public Bitmap GetPDFArtworkImage(Track bookTrack)
        {
            string sourcePath = bookTrack.FilePath;
            string pdfFileFullPath = Path.Combine(GetTempFilePath(), bookTrack.PersistentID + ".pdf");
            if (_zentevan.FileSystem.FileExists(sourcePath))
            {
                _zentevan.FileSystem.CopyFileFromDevice(sourcePath, pdfFileFullPath);
            }
            if (!File.Exists(pdfFileFullPath))
            {
                return null;
            }
            Bitmap bitmap = null;
            try
            {
                bitmap = ReadPDFImage(pdfFileFullPath);
                // The temp copy is deleted right after reading; a failed delete is logged and the
                // bitmap is still returned.
                if (File.Exists(pdfFileFullPath))
                {
                    File.Delete(pdfFileFullPath);
                }
            }
            catch
            {
                LogMessager.WriteInfo("Delete Caches Books Is Error.");
            }
            return bitmap;
        }
        /// <summary>
        /// Converts the bitmap, saves it as &lt;temp&gt;/&lt;id&gt;.png and uploads it to
        /// /Books/Thumbnails/&lt;id&gt;.png, the cache that ReadBookAlbumImage and
        /// CheckKPDFArtworkImage read. Any failure is logged and the BitmapSource built so far,
        /// possibly null, is returned.
        /// </summary>
        public BitmapSource ConvertBitmapToSourceAndSaveFile(Track bookTrack, Bitmap bitmap)
        {
            string desktopComputerTempPath = GetTempFilePath();
            string thumbnailPath = "/Books/Thumbnails";
            string pictureName = bookTrack.PersistentID + ".png";
            string savePath = Path.Combine(desktopComputerTempPath, pictureName);
            BitmapSource bitmapSource = null;
            try
            {
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                bitmapSource = TransForm(bitmap);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                using (Stream outputStream = File.Create(savePath))
                {
                    encoder.Save(outputStream);
                }
                // The caller's bitmap is disposed here, so it must not be used after this call.
                bitmap.Dispose();
                bitmap = null;
                if (File.Exists(savePath))
                {
                    string targerPath = thumbnailPath + "/" + pictureName;
                    _zentevan.FileSystem.CopyFileToDevice(savePath, targerPath);
                }
            }
            catch(Exception ex)
            {
                LogMessager.WriteInfo("Save File Artwork Image.Exception:" + ex.Message);
            }
            return bitmapSource;
        }
        /// <summary>
        /// Looks up ZCOMPUTEDSIZE for the track's persistent ID in the local copy of
        /// OutstandingAssets_4.sqlite; it returns 0 when the copy is missing or no row matches.
        /// </summary>
        private long GetiBooksSize(Track track)
        {
            long bookSize = 0;
            if (!string.IsNullOrEmpty(_iBookSqliteDbOnPc) && File.Exists(_iBookSqliteDbOnPc))
            {
                try
                {
                    SQLiteConnection strCn = new SQLiteConnection("Data Source=" + _iBookSqliteDbOnPc + ";Version=3;");
                    strCn.Open();
                    using (SQLiteCommand sqlCommand = new SQLiteCommand("select ZCOMPUTEDSIZE from ZBCINSTALLEDASSET where zpersistentid=@pid", strCn))
                    {
                        sqlCommand.Parameters.AddWithValue("@pid", track.PersistentID);
                        SQLiteDataReader sqlReader = sqlCommand.ExecuteReader();
                        // If several rows match, the last one read decides the size. A query or
                        // parse error is logged and the size reached so far is returned.
                        while (sqlReader.Read())
                        {
                            bookSize = sqlReader["ZCOMPUTEDSIZE"] != null ? Int64.Parse(sqlReader["ZCOMPUTEDSIZE"].ToString()) : 0;
                        }
                    }
                    strCn.Close();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Query Book DataBase Exception:" + ex.Message);
                }
            }
            return bookSize;
        }
        /// <summary>
        /// Gets a book's size from the device: the file size for PDFs and the item size for other
        /// books. It also sets DateAdded from the device creation time, and returns 0 with no
        /// device or a missing path.
        /// </summary>
        private long CaculateiBooksSize(Track track)
        {
            long bookSize = 0;
            IPhone phone = _zentevan.iPhoneObject;
            if (phone == null)
            {
                return 0;
            }
            string deviceFilePath = track.FilePath;
            // Relative paths get the Books prefix: "x.epub" becomes "/Books/x.epub", while paths
            // that already start with "/Books" or "Books" are left unchanged.
            if (!deviceFilePath.StartsWith("/Books") && !deviceFilePath.StartsWith("Books"))
            {
                deviceFilePath = "/Books/" + deviceFilePath;
            }
          if (_zentevan.FileSystem.FileExists(deviceFilePath))
          {
              if (track.MediaType == MediaType.PDFBooks)
              {
                  bookSize = phone.GetFileSize(deviceFilePath);
              }
              else
              {
                  phone.GetItemSize(deviceFilePath, ref bookSize);
              }
              try 
              {
                  string ctreateTime = phone.GetFileCreateTime(deviceFilePath).ToString();
                  // The last nine digits are cut off, which for a non-negative value equals
                  // integer division by 1,000,000,000: "1300000000123456789" gives 1300000000.
                  // Values of nine digits or fewer leave DateAdded unset.
                  if (!string.IsNullOrEmpty(ctreateTime) && ctreateTime.Length > 9)
                  {
                      long utc = long.Parse(ctreateTime.Substring(0, ctreateTime.Length - 9));
                      track.DateAdded = new ZenteVanDateTime((uint)utc, this._zentevan.DeviceInfo.TimeZoneOffsetFromUTC, true);
                  }
              }
              catch (Exception ex)
              {
                  LogMessager.WriteInfo("Get iBook create time exception:" + ex.Message);
              }
            }
            return bookSize;
        }
        /// <summary>
        /// Loads cover images from the iBooks image cache database. It copies the database and its
        /// -shm and -wal files out of the app container, then matches cache keys to each track's
        /// plugin asset ID.
        /// </summary>
        private void ReadBookImageCacheDataBase()
        {
            if (!HasInstalled)
            {
                return;
            }
            if (string.IsNullOrEmpty(_iBookAppkey))
            {
                return;
            }
            if (_zentevan.iPhoneObject.AppConnection(_iBookAppkey))
            {
                if (!_zentevan.FileSystem.FileExists(_iBookImageSqlite))
                {
                    // Falls back to the alternate cache file name; the field keeps the new name
                    // for later calls.
                    _iBookImageSqlite = "/Library/Caches/BKImageCache/ic-Shared.4.cache";
                }
                if (_zentevan.FileSystem.FileExists(_iBookImageSqlite))
                {
                    // The -shm and -wal files are copied next to the database because SQLite in
                    // WAL mode keeps recent writes in the -wal file, and the local copy would lack
                    // them otherwise.
                    CopyFileFromDevice(_iBookImageSqlite, _iBookLocalImageSqlite);
                    CopyFileFromDevice(_iBookImageSqlite + "-shm", _iBookLocalImageSqlite + "-shm");
                    CopyFileFromDevice(_iBookImageSqlite + "-wal", _iBookLocalImageSqlite + "-wal");
                }
                // The app connection is closed before querying, because only the local copy is
                // read from here on.
                _zentevan.iPhoneObject.CloseAppConnection();
                if (File.Exists(_iBookLocalImageSqlite))
                {
                    SQLiteConnection strCn = new SQLiteConnection("Data Source=" + _iBookLocalImageSqlite + ";Version=3;");
                    strCn.Open();
                    StringBuilder strDic = new StringBuilder();
                    List<BookArtworkModel> artworkList = new List<BookArtworkModel>();
                    foreach (Track track in BookTracks)
                    {
                        // Tracks without a plugin asset ID fall back to a non-zero DBId written
                        // back as the ID; tracks with neither are skipped.
                        if (string.IsNullOrEmpty(track.PluginassetID))
                        {
                            if (track.DBId == 0)
                            {
                                continue;
                            }
                            else
                            {
                                track.PluginassetID = track.DBId.ToString();
                            }
                        }
                        artworkList.Clear();
                        strDic.Clear();
                        strDic.Append("select key,resourceData,height from items where key like @key order by width");
                        using (SQLiteCommand sqlCommand = new SQLiteCommand(strDic.ToString(), strCn))
                        {
                            // Matches any key that contains the ID, ordered by width, so the Find
                            // calls below pick the narrowest match that fits.
                            sqlCommand.Parameters.AddWithValue("@key", "%" + track.PluginassetID + "%");
                            SQLiteDataReader sqlReader = sqlCommand.ExecuteReader();
                            while (sqlReader.Read())
                            {
                                BookArtworkModel model = new BookArtworkModel();
                                model.ArtworkHeight = sqlReader["height"] != null ? Convert.ToInt32(sqlReader["height"]) : 0;
                                model.ArtworkByte = sqlReader["resourceData"] != DBNull.Value ? (byte[])sqlReader["resourceData"] : null;
                                model.ArtworkKey = sqlReader["key"] != null ? sqlReader["key"].ToString():null;
                                artworkList.Add(model);
                            }
                        }
                        string size = "";
                        // The first key with a dash supplies the fallback artwork and a size
                        // token. For ID "ID" and key "a-ID.big", the text after the first dash is
                        // "ID.big", and removing "ID." leaves "big".
                        BookArtworkModel artModel = artworkList.Find(a => a.ArtworkKey.Contains("-"));
                        if (artModel != null)
                        {
                            int lastIndex = artModel.ArtworkKey.IndexOf("-") + 1;
                            size = artModel.ArtworkKey.Substring(lastIndex, artModel.ArtworkKey.Length - lastIndex);
                            size = size.Replace(track.PluginassetID + ".", "");
                            track.ArtworkByteData = artModel.ArtworkByte;
                        }

                        // A dashless entry taller than 140 pixels takes precedence; otherwise one
                        // containing the size token is used. With no dashed key the token is "",
                        // which every key contains, so the narrowest dashless entry is chosen.
                        List<BookArtworkModel> artModels = artworkList.FindAll(a => !a.ArtworkKey.Contains("-"));
                        if (artModels != null && artModels.Count > 0)
                        {
                            artModel = artModels.Find(a => a.ArtworkHeight > 140);
                            if (artModel == null)
                            {
                                artModel = artModels.Find(a => a.ArtworkKey.Contains(size));
                            }
                        }
                        // When neither lookup finds anything, the artwork set from the dashed key
                        // stays.
                        if (artModel != null)
                        {
                            track.ArtworkByteData = artModel.ArtworkByte;
                        }
                    }
                    strCn.Close();
                }
            }
        }
        /// <summary>
        /// Creates the temp folder and points every local copy path at its default name inside it;
        /// an error is logged and leaves the paths unchanged.
        /// </summary>
        private void CreateLocalFilePath()
        {
            try
            { 
                string filePath = GetTempFilePath();
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                _iBookPlistOnPc = Path.Combine(filePath, "Books.plist");
                _iBookSyncPlistOnPc = Path.Combine(filePath, "Books_Sync.plist");
                _purchasedBookPlistOnPc = Path.Combine(filePath, "Purchases.plist");
                _iBookSqliteDbOnPc = Path.Combine(filePath, "OutstandingAssets_4.sqlite");
                _iBookAppSqliteDbOnPc = Path.Combine(filePath, "iBooks_v10252011_2152.sqlite");
                _iBookLocalImageSqlite= Path.Combine(filePath, "BKImageCache");
            }
            catch (Exception ex)
            {
                LogMessager.Write("CreateDirectory Error: " + ex.Message + " StackTrace:" + ex.StackTrace, LogMessager.LogMessageType.Error);
            }
        }
        /// <summary>
        /// Returns fileName inside a new GUID-named subfolder of the temp root. This lets a retry
        /// avoid a default file that could not be replaced. If creating the folder fails, the path
        /// falls back to the temp root itself.
        /// </summary>
        private string ResetLocalFilePath(string fileName)
        {
            string filePath = GetTempFilePath();
            try
            {
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                string folderName = Guid.NewGuid().ToString().Replace("-", "");
                filePath = Path.Combine(filePath, folderName);
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace)); 
            }
            return Path.Combine(filePath, fileName);
        }
        /// <summary>
        /// Copies the three plists and the asset database, retrying each copy once in a fresh
        /// subfolder. It returns true if any plist arrived; the database result does not affect the
        /// return value.
        /// </summary>
        private bool CopyPlistToPcTemp()
        {
            bool hasUsuallyBook = true;
            bool hasSyncBook = true;
            bool hasPurchaseBooks = true;
            hasUsuallyBook = CopyFileFromDevice(_iBookPlistOnDevice, _iBookPlistOnPc);
            if (!hasUsuallyBook)
            {
                _iBookPlistOnPc = ResetLocalFilePath("Books.plist");
                hasUsuallyBook = CopyFileFromDevice(_iBookPlistOnDevice, _iBookPlistOnPc);
            }
            hasSyncBook = CopyFileFromDevice(_iBookSyncPlistOnDevice, _iBookSyncPlistOnPc);
            if (!hasSyncBook)
            {
                _iBookSyncPlistOnPc = ResetLocalFilePath("Books_Sync.plist");
                hasSyncBook = CopyFileFromDevice(_iBookSyncPlistOnDevice, _iBookSyncPlistOnPc);
            }
            hasPurchaseBooks = CopyFileFromDevice(_PurchasedBookPlistOnDevice, _purchasedBookPlistOnPc);
            if (!hasPurchaseBooks)
            {
                _purchasedBookPlistOnPc = ResetLocalFilePath("Purchases.plist");
                hasPurchaseBooks = CopyFileFromDevice(_PurchasedBookPlistOnDevice, _purchasedBookPlistOnPc);
            }
            bool hasCopybookSqlite = CopyFileFromDevice(_iBookSqliteDbOnDevice, _iBookSqliteDbOnPc);
            if (!hasCopybookSqlite)
            {
                _iBookSqliteDbOnPc = ResetLocalFilePath("OutstandingAssets_4.sqlite");
                hasCopybookSqlite = CopyFileFromDevice(_iBookSqliteDbOnDevice, _iBookSqliteDbOnPc);
            }
            // The -shm and -wal files are copied only when the main database copy succeeded, so
            // that SQLite sees the same data as on the device.
            if (hasCopybookSqlite)
            {
                CopyFileFromDevice("/Books/Sync/Database/OutstandingAssets_4.sqlite-shm", _iBookSqliteDbOnPc + "-shm");
                CopyFileFromDevice("/Books/Sync/Database/OutstandingAssets_4.sqlite-wal", _iBookSqliteDbOnPc + "-wal");
            }
            if (hasUsuallyBook || hasSyncBook || hasPurchaseBooks)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Copies the iBooks app library database and its -shm and -wal files out of the app
        /// container. It returns false without a device object, without the app, or when the app
        /// connection fails.
        /// </summary>
        private bool CopyBookDBToPcTemp()
        {
            bool isHas = false;
            if (_zentevan==null || _zentevan.iPhoneObject==null || !HasInstalled)
            {
                return isHas;
            }
            isHas = _zentevan.iPhoneObject.AppConnection(_iBookAppkey);    
            if (isHas)
            {
                isHas = CopyFileFromDevice(_iBookAppSqliteDbOnDevice, _iBookAppSqliteDbOnPc);
                if (!isHas)
                {
                    _iBookAppSqliteDbOnPc = ResetLocalFilePath("iBooks_v10252011_2152.sqlite");
                    isHas = CopyFileFromDevice(_iBookAppSqliteDbOnDevice, _iBookAppSqliteDbOnPc);
                }
                if (isHas)
                {
                    CopyFileFromDevice("/Documents/BKLibrary_database/iBooks_v10252011_2152.sqlite-shm", _iBookAppSqliteDbOnPc + "-shm");
                    CopyFileFromDevice("/Documents/BKLibrary_database/iBooks_v10252011_2152.sqlite-wal", _iBookAppSqliteDbOnPc + "-wal");
                }
                _zentevan.iPhoneObject.CloseAppConnection();
                // Once the connection has opened, the result is true regardless of whether the
                // database copy succeeded.
                isHas = true;
            }
            else
            {
                LogMessager.WriteInfo("Open iBooks App Is Error.");
            }
            return isHas;
        }
        /// <summary>
        /// Copies one device file to a local path. It returns false when there is no device object,
        /// when the source is missing, or when the copy throws.
        /// </summary>
        private bool CopyFileFromDevice(string sourcePath, string targerPath) 
        {
            bool isCopySuccess = true;
            if (_zentevan==null)
            {
                return false;
            }
            if (_zentevan.FileSystem.FileExists(sourcePath))
            {
                // A leftover local file is deleted first; if it is locked, the failure is only
                // logged and the copy is still attempted.
                if (File.Exists(targerPath))
                {
                    try 
                    {
                        File.Delete(targerPath);
                    }
                    catch 
                    {
                        LogMessager.WriteInfo(targerPath + " file is locked.");
                    }
                }
                try
                {
                    _zentevan.FileSystem.CopyFileFromDevice(sourcePath, targerPath);
                }
                catch
                {
                    LogMessager.WriteInfo("Copy File Plist To PC Is Error.");
                    isCopySuccess = false;
                }
            }
            else
            {
                LogMessager.WriteInfo(sourcePath + "NOT exist");
                isCopySuccess = false;
                return isCopySuccess;
            }
            return isCopySuccess;
        }
    }
}
