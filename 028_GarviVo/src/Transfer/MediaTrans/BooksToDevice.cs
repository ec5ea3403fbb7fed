/*
 * Copies selected book tracks from one connected device to another and merges their entries into
 * the target's Books.plist catalogue. PrepareData checks both devices, a non-empty track list and
 * the source book folder, and creates the target folder if it is missing; StartTransfer is meant
 * to follow it. StartTransfer pulls both devices' Books.plist into a local temp folder and parses
 * the source copy into BookPlistModel records. It then loads the target's "Books" array, copies
 * each track and appends a catalogue entry built by CreateBookDict. Finally it writes the merged
 * array as a binary plist and replaces the target's Books.plist with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarviVo.Parsers.iTunesDB;
using IPhoneConnector;
using ToolsHelper;
using Utilities.Plist;
using ToolsHelper.ResultData;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace GarviVo.Transfer.MediaTrans
{
    public class BooksToDevice : AbstractProgress
    {
        /// <summary>
        /// Tracks to copy; their count becomes TotalItem for the progress events.
        /// </summary>
        private List<Track> BookTracks;

        #region 私有属性

        /// <summary>
        /// Source and target connections; the phone objects below are taken from their iPhoneObject
        /// and do the actual device-to-device copy.
        /// </summary>
        private ZenteVan _sourceZentevan;
        private ZenteVan _targetZentevan;
        private IPhone _sourcePhone;
        private IPhone _targetPhone;
        /// <summary>
        /// Device-side paths; _bookPlist is the catalogue file that StartTransfer deletes and
        /// replaces on the target.
        /// </summary>
        private string _bookPath = @"/Books/";
        private string _bookPlist = "/Books/Books.plist";
        /// <summary>
        /// Local temp copies of the source and target catalogues, set by CopyBookPlistToTemp; empty
        /// when copying threw.
        /// </summary>
        string _slocalPath = "";
        string _tlocalPath = "";
        /// <summary>
        /// Entries parsed from the source catalogue, searched by CreateBookDict to reuse a book's
        /// original metadata.
        /// </summary>
        List<BookPlistModel> plistModelList = new List<BookPlistModel>();

        #endregion 私有属性

        #region 构造函数

        /// <summary>
        /// 书籍传输构造函数
        /// </summary>
        /// <param name="sourceZentevan"></param>
        /// <param name="targetZenteVan"></param>
        /// <param name="bookTrack"></param>
        public BooksToDevice(ZenteVan sourceZentevan, ZenteVan targetZenteVan, List<Track> bookTrack)
        {
            // Both arguments are dereferenced here, so they must be non-null when the object is
            // built.
            _sourceZentevan = sourceZentevan;
            _sourcePhone = _sourceZentevan.iPhoneObject;
            _targetZentevan = targetZenteVan;
            _targetPhone = _targetZentevan.iPhoneObject;
            BookTracks = bookTrack;
        }
        #endregion 构造函数

        #region 公共方法

        /// <summary>
        /// 传输数据准备
        /// </summary>
        public override bool PrepareData()
        {
            OnFileProgressMessageEvent("iCloud_id_14");
            if (_sourceZentevan == null) { return false; }
            if (_targetZentevan == null) { return false; }
            if (BookTracks == null || BookTracks.Count == 0) { return false; }
            // Without a book folder on the source there is nothing to copy, so preparation fails.
            if (!_sourceZentevan.FileSystem.DirectoryExists(_bookPath)) { return false; }
            if (!_targetZentevan.FileSystem.DirectoryExists(_bookPath))
            {
                // The target folder is created here so the copies and the rewritten catalogue have
                // a destination.
                _targetZentevan.FileSystem.CreateDirectory(_bookPath);
            }
            return true;
        }

        /// <summary>
        /// 书籍传输
        /// </summary>
        public override void StartTransfer()
        {
            // Progress counters restart for each run; TotalItem counts every track, including ones
            // later skipped.
            CurrentItem = 0;
            TotalItem = BookTracks.Count;
            // Order matters: ReadBookPlist reads _slocalPath, so the source copy must exist before
            // parsing, and the target copy is only needed afterwards for the merge.
            CopyBookPlistToTemp(true);
            ReadBookPlist();
            CopyBookPlistToTemp(false);
            object plObject = null;
            List<object> bbList = null;
            // _tlocalPath may be empty or point at a file that was never created when the target
            // had no catalogue; File.Exists rejects both.
            if (File.Exists(_tlocalPath))
            {
                try
                {
                    plObject = PListReadWrite.readPlist(_tlocalPath);
                }
                catch
                {
                    // An unreadable target catalogue is treated as absent.
                    plObject = null;
                }
            }
            // When no target catalogue could be read, the list starts empty, so the rewritten
            // plist holds only the books copied in this run. When the plist was read but has no
            // "Books" key, the list also starts empty.
            if (plObject != null)
            {
                Dictionary<string, object> BooksDict = plObject as Dictionary<string, object>;
                if (BooksDict.ContainsKey("Books"))
                {
                    bbList = BooksDict["Books"] as List<object>;
                }
            }
            if (bbList == null)
            {
                bbList = new List<object>();
            }
            foreach (Track bookTrack in BookTracks)
            {
                // Name used in result records: the title plus the source file's extension, e.g.
                // title "Novel" with path ending ".epub" gives "Novel.epub".
                string extendStr = Path.GetExtension(bookTrack.FilePath);
                string tFileName = bookTrack.Title + extendStr;
                // Once threadBreak is set, each remaining track is recorded as skipped and nothing
                // more is copied.
                if (threadBreak)
                {
                    ResultDataManager.getInstence().AddSkipToCollection(tFileName);
                    continue;
                }
                string sourcePath = bookTrack.FilePath;
                // Tracks that fail this check are recorded as failed and, because of the continue,
                // do not advance CurrentItem.
                if (!_sourceZentevan.FileSystem.DirectoryExists(sourcePath))
                {
                    ResultDataManager.getInstence().AddFailedToCollection(tFileName, "MSG_TranResult_Skiped_Existed");
                    OnFileErrorMessageEvent("MSG_TranResult_Skiped_Existed", bookTrack.Title);
                    continue;
                }

                OnProgressFileNameEvent(bookTrack.Title);
                OnFileProgressMessageEvent("MSG_COM_Copying", bookTrack.Title);
                // The source phone performs the copy; only a successful copy gets a catalogue
                // entry.
                bool isSuccess = _sourcePhone.CopyBookToDeive(sourcePath, _targetPhone);
                if (isSuccess)
                {
                    OnFileProgressMessageEvent("MSG_COM_Saving", bookTrack.Title);
                    OnTrackCreateCompletedEvent(null);

                    Dictionary<string, object> bookDict = CreateBookDict(bookTrack);

                    if (bookDict != null && bookDict.Count > 0)
                    {
                        bbList.Add(bookDict);
                    }
                }
                else
                {
                    ResultDataManager.getInstence().AddFailedToCollection(tFileName);
                    OnFileErrorMessageEvent("MSG_COM_Copying_Failed", bookTrack.Title);
                }
                // Counted for both successful and failed copies, so progress reaches TotalItem
                // unless tracks were skipped above.
                CurrentItem++;
                OnFileTotalProgressMessageEvent("", CurrentItem, TotalItem);
            }

            // The new root holds only the "Books" key, so other top-level keys of the target
            // catalogue are not carried over.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("Books", bbList);
            try
            {
                // The old local copy is removed before writing; if deletion throws, the write goes
                // to a new path with a time suffix instead.
                File.Delete(_tlocalPath);
            }
            catch
            {
                _tlocalPath = _tlocalPath+"."+DateTime.Now.ToString("yyyyMMDDHHMMss");
            }
            try
            {
                // A failed write is only logged; the File.Exists check below then decides whether
                // the device file is replaced.
                PListReadWrite.writeBinary(dict, _tlocalPath);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            if (File.Exists(_tlocalPath))
            {
                // The device catalogue is deleted and replaced only when a local file exists to
                // upload.
                _targetZentevan.FileSystem.DeleteFile(_bookPlist);
                _targetZentevan.FileSystem.CopyFileToDevice(_tlocalPath, _bookPlist);
            }
            // Raised whether or not individual tracks failed.
            OnFileProgressCompleteEvent("MSG_COM_Transfer_Completed", false, null);
        }

        #endregion 公共方法


        /// <summary>
        /// Both temp copies live in a folder keyed by the source device's serial number and are
        /// told apart by file name. Any earlier copy is deleted first, so a file left from a
        /// previous run is never read. When the device has no catalogue, the path is still stored
        /// but no file exists there; an exception leaves the path empty.
        /// </summary>
        private void CopyBookPlistToTemp(bool isSourcePlist)
        {
            string tempPath = CommonTools.GetProgramTempPath(_sourceZentevan.DeviceInfo.SerialNumber);
            tempPath = Path.Combine(tempPath, "Books");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            string lPath = "";
            if (isSourcePlist)
            {
                lPath = Path.Combine(tempPath, "Source_Books.plist");
            }
            else
            {
                lPath = Path.Combine(tempPath, "Target_Books.plist");
            }
            try
            {
                if (File.Exists(lPath))
                {
                    File.Delete(lPath);
                }
                if (isSourcePlist)
                {
                    if (_sourceZentevan.FileSystem.FileExists(_bookPlist))
                    { _sourceZentevan.FileSystem.CopyFileFromDevice(_bookPlist, lPath); }
                }
                else
                {
                    if (_targetZentevan.FileSystem.FileExists(_bookPlist))
                    { _targetZentevan.FileSystem.CopyFileFromDevice(_bookPlist, lPath); }
                }
            }
            catch
            {
                lPath = "";
            }
            if (isSourcePlist)
            {
                _slocalPath = lPath;
            }
            else
            {
                _tlocalPath = lPath;
            }
        }

        /// <summary>
        /// Turns each dictionary in the source "Books" array into a BookPlistModel. A missing key
        /// leaves the property at its default (null string, false), while a key present with a null
        /// value gives "" or false. Nothing happens when the local copy is absent.
        /// </summary>
        private void ReadBookPlist()
        {
            if (!string.IsNullOrEmpty(_slocalPath) && File.Exists(_slocalPath))
            {
                object plObject = PListReadWrite.readPlist(_slocalPath);
                if (plObject != null)
                {
                    Dictionary<string, object> BooksDict = plObject as Dictionary<string, object>;
                    if (BooksDict.ContainsKey("Books"))
                    {
                        var blist = BooksDict["Books"] as List<object>;
                        foreach (object b in blist)
                        {
                            BookPlistModel bookModel = new BookPlistModel();
                            Dictionary<string, object> bDict = b as Dictionary<string, object>;
                            if (bDict.ContainsKey("Album"))
                            {
                                bookModel.Album = bDict["Album"] != null ? bDict["Album"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Artist"))
                            {
                                bookModel.Artist = bDict["Artist"] != null ? bDict["Artist"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Extension"))
                            {
                                bookModel.Extension = bDict["Extension"] != null ? bDict["Extension"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Genre"))
                            {
                                bookModel.Genre = bDict["Genre"] != null ? bDict["Genre"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Has Artwork"))
                            {
                                bookModel.HasArtwork = bDict["Has Artwork"] != null ? Convert.ToBoolean(bDict["Has Artwork"]) : false;
                            }
                            if (bDict.ContainsKey("Is Protected"))
                            {
                                bookModel.IsProtected = bDict["Is Protected"] != null ? Convert.ToBoolean(bDict["Is Protected"]) : false;
                            }
                            if (bDict.ContainsKey("Kind"))
                            {
                                bookModel.Kind = bDict["Kind"] != null ? bDict["Kind"].ToString() : "";
                            }
                            if (bDict.ContainsKey("MIME Type"))
                            {
                                bookModel.MIMEType = bDict["MIME Type"] != null ? bDict["MIME Type"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Name"))
                            {
                                bookModel.Name = bDict["Name"] != null ? bDict["Name"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Package Hash"))
                            {
                                bookModel.PackageHash = bDict["Package Hash"] != null ? bDict["Package Hash"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Path"))
                            {
                                bookModel.Path = bDict["Path"] != null ? bDict["Path"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Persistent ID"))
                            {
                                bookModel.PersistentID = bDict["Persistent ID"] != null ? bDict["Persistent ID"].ToString() : "";
                            }
                            if (bDict.ContainsKey("Publisher Unique ID"))
                            {
                                bookModel.PublisherUniqueID = bDict["Publisher Unique ID"] != null ? bDict["Publisher Unique ID"].ToString() : "";
                            }
                            plistModelList.Add(bookModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the track in the source catalogue by comparing each stored "Persistent ID"
        /// string with the track's PersistentID as text; List.Find returns the first match. With a
        /// match, the stored name, path, package hash and publisher ID are reused; otherwise the
        /// entry is built from the track, with Path reduced to the file name, e.g.
        /// "/Books/abc.epub" gives "abc.epub", and no hash or publisher ID. In both branches
        /// Extension, Kind and MIME type are fixed EPUB values, and "Has Artwork" and "Is
        /// Protected" are the string "false".
        /// </summary>
        private Dictionary<string, object> CreateBookDict(Track bookTrack)
        {
            Dictionary<string, object> bookDict = new Dictionary<string, object>();
            BookPlistModel plistModel = null;
            if (plistModelList != null && plistModelList.Count > 0)
            {
                plistModel = plistModelList.Find((BookPlistModel p) => { return p.PersistentID == bookTrack.PersistentID.ToString(); });
            }

            if (plistModel == null)
            {
                bookDict.Add("Album", bookTrack.Album);
                bookDict.Add("Artist", bookTrack.Artist);
                bookDict.Add("Extension", "epub");
                bookDict.Add("Genre", bookTrack.Genre);
                bookDict.Add("Has Artwork", "false");
                bookDict.Add("Is Protected", "false");
                bookDict.Add("Kind", "ebook");
                bookDict.Add("MIME Type", "application/epub+zip");
                bookDict.Add("Name", bookTrack.Title);
                string path = Path.GetFileName(bookTrack.FilePath);
                bookDict.Add("Path", path);
                bookDict.Add("Persistent ID", bookTrack.PersistentID);
            }
            else
            {
                bookDict.Add("Album", plistModel.Album);
                bookDict.Add("Artist", plistModel.Artist);
                bookDict.Add("Extension", "epub");
                bookDict.Add("Genre", plistModel.Genre);
                bookDict.Add("Has Artwork", "false");
                bookDict.Add("Is Protected", "false");
                bookDict.Add("Kind", "ebook");
                bookDict.Add("MIME Type", "application/epub+zip");
                bookDict.Add("Name", plistModel.Name);
                bookDict.Add("Package Hash", plistModel.PackageHash);
                bookDict.Add("Path", plistModel.Path);
                bookDict.Add("Persistent ID", plistModel.PersistentID);
                bookDict.Add("Publisher Unique ID", plistModel.PublisherUniqueID);
            }

            return bookDict;
        }
    }

    /// <summary>
    /// Holds one entry of the source catalogue's "Books" array; each property matches a plist key,
    /// with the spaces removed from the key name.
    /// </summary>
    public class BookPlistModel
    {
        public string Album { get; set; }

        public string Artist { get; set; }

        public string Extension { get; set; }

        public string Genre { get; set; }

        public bool HasArtwork { get; set; }

        public bool IsProtected { get; set; }

        public string Kind { get; set; }

        public string MIMEType { get; set; }

        public string Name { get; set; }

        public string PackageHash { get; set; }

        public string Path { get; set; }

        public string PersistentID { get; set; }

        public string PublisherUniqueID { get; set; }
    }
}
