/*
 * Builds the binary plist that lists a device photo library's assets and albums, merged with the
 * photos queued for sync. CreatePlistHeadAndContent is the entry point: it reads the library UUID
 * from the photo SQLite database, extracting that database from the device when no path is set.
 * GetPhotoPlistDate then reopens the database and reads the highest sync-folder asset UUID, the
 * albums, each album's members and the library photos, and turns them into plist dictionaries.
 * AddImagesToDataDict adds the queued photos from the PhotoOperateInfo singleton with sequential
 * UUIDs and distinct timestamps, and the combined list is written under the "updates" key. All
 * queries share one connection field that each step opens and closes, and table and column names
 * follow the major number of the device version.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using GarviVo.Parsers.Photo;
using GarviVo.Util;
using DorlaNo.Parsers.Photo;
using ToolsHelper;
using Utilities.Plist;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using CommonTools = ToolsHelper.Tool.CommonTools;

namespace GarviVo.Parsers.iTunesCDB.Sync
{
    /// <summary>
    /// Holds the state of one build: the shared SQLite connection, the UUIDs already emitted, the
    /// timestamps already handed out and the removal lists read at construction.
    /// </summary>
    public class SyncPhotoPlistBuilder
    {
        /// <summary>
        /// Set by GetMaxZ_PKUUID; AddImagesToDataDict counts new photo UUIDs up from its last 12
        /// characters.
        /// </summary>
        private string _maxPhotoUUID = "";
        /// <summary>
        /// Timestamps already given to queued photos in this batch; GetPhotoTimes checks it so that
        /// no two queued photos share a time.
        /// </summary>
        List<double> photoTimes = new List<double>();
        private ZenteVan _zentevan;
        /// <summary>
        /// Asset table used by the newer queries; the constructor switches it to ZASSET when the
        /// major version is 14 or more.
        /// </summary>
        string AssetTable = "ZGENERICASSET";
        /// <summary>
        /// Opened by ConnectionDB and closed and disposed by CloseDB; every private query helper
        /// assumes it is open when called.
        /// </summary>
        protected SQLiteConnection _photoDataBaseConnection;
        /// <summary>
        /// UUIDs already turned into photo entries; CreatePhotoPlistDict skips a photo whose UUID
        /// is here, so a photo found both in an album and in the library is written once.
        /// </summary>
        private List<string> uuidList;
        private string _photoDBPath = "";
        /// <summary>
        /// Get the Photodata's Path, it is in 5S's path. 
        /// </summary>
        public string PhotoDBPath
        {
            get { return _photoDBPath; }
            set { _photoDBPath = value; }
        }

        private string _cachesDBPath = "";
        /// <summary>
        /// When set, it replaces PhotoDBPath for reading photos and albums, but only after the
        /// library UUID has been read from the earlier path.
        /// </summary>
        public string CachesDBPath
        {
            get { return _cachesDBPath; }
            set { _cachesDBPath = value; }
        }

        /// <summary>
        /// Get the MAX Z_PK's UUID's key
        /// </summary>
        public string MaxPhotoUUID
        {
            get { return _maxPhotoUUID; }
            set { _maxPhotoUUID = value; }
        }

        /// <summary>
        /// Set from the constructor's isAdd argument; IsDelete is always its opposite.
        /// </summary>
        private bool IsAdd = false;

        private bool IsDelete = false;

        /// <summary>
        /// Copied from PhotoOperateInfo only when removing; when true, albums whose key is in
        /// RemoveAlbums are dropped before the plist is built.
        /// </summary>
        private bool IsDeleteAlbum = false;

        /// <summary>
        /// True when the major version is 7 or more; it decides which extra keys each photo entry
        /// gets.
        /// </summary>
        private bool _isHighiOS = false;

        /// <summary>
        /// Z_PK values of albums to drop; stays null when the builder was created for adding.
        /// </summary>
        private List<int> RemoveAlbums;

        /// <summary>
        /// Z_PK values of photos to drop; the queries consult it only when IsDelete is set.
        /// </summary>
        private List<int> RemovePhotos;

        /// <summary>
        /// Filled by QueryPhotoLibraryInfo with photo UUID mapped to ZDIRECTORY joined with
        /// ZFILENAME; a later row with the same UUID replaces the earlier path.
        /// </summary>
        private Dictionary<string, string> _libraryDictionary = new Dictionary<string, string>();
        
        /// <summary>
        /// Store all photos in PhotoDataBase's ZGENERICASSET table' UUIds.
        /// </summary>
        public Dictionary<string, string> LibraryDictionary
        {
            get { return _libraryDictionary; }
            set { _libraryDictionary = value; }
        }

        /// <summary>
        /// 创建Photo Library Plist构建对象
        /// </summary>
        public SyncPhotoPlistBuilder(ZenteVan zentevan,bool isAdd)
        {
            _zentevan = zentevan;
            IsAdd = isAdd;
            // Major 14 or more switches the asset queries to ZASSET; older devices keep
            // ZGENERICASSET.
            if (CommonTools.ConverStringToVersion(_zentevan.DeviceInfo.Version).Major>=14)
            {
                AssetTable = "ZASSET";
            }
            // Removal settings are read from the shared PhotoOperateInfo singleton at this point,
            // so they must be set there before the builder is created.
            PhotoOperateInfo PhotoOperateInfo = PhotoOperateInfo.getInstence();
            if (isAdd)
            {
                IsDelete = false;
            }
            else
            {
                IsDelete = true;
                IsDeleteAlbum = PhotoOperateInfo.IsDelAlbum;
                RemoveAlbums = PhotoOperateInfo.GetRemoveAlbums();
                RemovePhotos = PhotoOperateInfo.GetRemovePhotoList();
            }
            // uuidList must exist before CreatePhotoPlistDict runs; ReleaseData sets it back to
            // null at the end of a build.
            uuidList = new List<string>();
            CheckDeviceIsNewSystem();
            
        }

        /// <summary>
        /// Sets _isHighiOS from the major version; any exception during the parse leaves the flag
        /// false, so an unreadable version is handled like an older device.
        /// </summary>
        private void CheckDeviceIsNewSystem()
        {
            try
            {
                if(CommonTools.ConverStringToVersion(_zentevan.DeviceInfo.Version).Major>=7)
                {
                    _isHighiOS = true;
                }
                else
                {
                    _isHighiOS = false;
                }
            }
            catch (Exception)
            {
                _isHighiOS = false;
            }
            
        }

        /// <summary>
        /// Deletes an existing file at filePath. If the delete throws, it returns instead a
        /// CurrentLibraryUUID.plist path inside a new folder, named from the current time, under
        /// the session temp path. When the file does not exist or the delete works, the path comes
        /// back unchanged.
        /// </summary>
        private string DeleteLocalFile(string filePath, string fileName)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception)
                {
                    filePath = Path.Combine(_zentevan.Session.TempFilesPath, DateTime.Now.ToString("yyyyMMddHHMMss"));
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }

                    filePath = Path.Combine(filePath, "CurrentLibraryUUID.plist");

                }
            }
            return filePath;

        }
        #region about mapping

        /// <summary>
        /// 查询PhotoData的UUID
        /// </summary>
        /// <returns></returns>
        private string GetPhotoLibraryUUID()
        {

            // GetSQliteLibraryUUID logs errors and returns an empty string, so a failed query also
            // ends in a fresh random GUID here.
            string UUID = "";
            if (_zentevan != null)
            {
                UUID = GetSQliteLibraryUUID();
                if (string.IsNullOrEmpty(UUID))
                {
                    Guid newUUID = Guid.NewGuid();
                    UUID = newUUID.ToString();
                }
            }

            return UUID;
        }

        /// <summary>
        /// 从PhotoData里查询UUID
        /// </summary>
        /// <returns></returns>
        private string GetSQliteLibraryUUID()
        {
            string UUID = "";

            try
            {
                // With no path set, the photo database is first extracted from the device, and the
                // local copy's path is kept in _photoDBPath so later steps reuse it instead of
                // extracting again.
                if (String.IsNullOrEmpty(_photoDBPath))
                {
                    ExtractDeviceDBFiles extractDB = new ExtractDeviceDBFiles(_zentevan,ExtractType.PhotoData);
                    extractDB.StartExtract();
                    _photoDBPath = extractDB.NativeDbPath;
                }
                // The shared connection is closed again before this method returns, so
                // GetPhotoPlistDate has to open its own.
                if (ConnectionDB(_photoDBPath))
                {
                    StringBuilder QueryAlbumListSql = new StringBuilder();
                    QueryAlbumListSql.Append("SELECT Z_UUID FROM Z_METADATA");
                    using (SQLiteCommand command = new SQLiteCommand(QueryAlbumListSql.ToString(), _photoDataBaseConnection))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                // Only the first row's Z_UUID is used; a NULL value gives an empty
                                // string.
                                if (reader.Read())
                                {
                                    PhotoAlbumInfo Item = new PhotoAlbumInfo();
                                    UUID = reader["Z_UUID"] != DBNull.Value ? reader["Z_UUID"].ToString() : "";
                                }
                            }
                            reader.Close();
                        }
                    }
                    CloseDB();
                }
            }
            catch (System.Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
            return UUID;
        }

        /// <summary>
        /// Opens a new SQLiteConnection on the given path and stores it in the shared field; an
        /// empty path returns false and leaves the field alone. If opening throws, the connection
        /// object is disposed and a second open is tried inside the catch, and false is returned
        /// even when that retry opens, so callers skip their queries.
        /// </summary>
        private bool ConnectionDB(string DataBasePath)
        {
            bool isSuccess = false;
            try
            {
                if (!string.IsNullOrEmpty(DataBasePath))
                {
                    _photoDataBaseConnection = new SQLiteConnection("Data Source=" + DataBasePath + ";Version=3;");
                    _photoDataBaseConnection.Open();
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }
            }
            catch (System.Exception ex)
            {
                isSuccess = false;
                _photoDataBaseConnection.Dispose();
                _photoDataBaseConnection = new SQLiteConnection("Data Source=" + DataBasePath + ";Version=3;");
                _photoDataBaseConnection.Open();
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                    LogMessager.LogMessageType.ERROR);
            }
            return isSuccess;
        }

        /// <summary>
        /// Closes and disposes the shared connection; any later query needs a new ConnectionDB call
        /// first.
        /// </summary>
        private void CloseDB()
        {
            _photoDataBaseConnection.Close();
            _photoDataBaseConnection.Dispose();
        }

        /// <summary>
        /// Get Photo's UUID MAX key
        /// </summary>
        /// <returns></returns>
        private void GetMaxZ_PKUUID()
        {
            // Looks only at assets whose ZDIRECTORY contains Sync (SQLite's LIKE ignores ASCII
            // letter case) and takes the largest ZUUID as SQLite orders the stored values.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand("SELECT max(ZUUID) FROM "+AssetTable+" WHERE Z_PK in ( SELECT z_pk FROM "+AssetTable+" WHERE  ZDIRECTORY LIKE '%Sync%')", _photoDataBaseConnection))
                {
                    object result = command.ExecuteScalar();
                    if (result != null && !string.IsNullOrEmpty(result.ToString()))
                    {
                        // The column may hold text or a blob. A blob becomes a Guid whose text is
                        // uppercased, and new Guid(bytes) reads the first three groups in
                        // little-endian order. A blob that is not 16 bytes long throws, is logged
                        // and leaves MaxPhotoUUID unchanged.
                        if (result is string)
                        {
                            MaxPhotoUUID = result.ToString();
                        }
                        else
                        {
                            byte[] bytes = result as byte[];
                            if (bytes != null && bytes.Length > 0)
                            {
                                try
                                {
                                    Guid gd = new Guid(bytes);
                                    this.MaxPhotoUUID = gd.ToString().ToUpper();
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.Write(
                                        string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                        LogMessager.LogMessageType.ERROR);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no sync asset, this fixed value seeds the counter: its last 12
                        // characters parse to 0x66, so the first new photo UUID ends in 68.
                        this.MaxPhotoUUID = "00000000-0000-0000-0000-000000000066";
                    }
                }
            }
            catch (Exception e)
            {
                // Query errors are only logged and leave MaxPhotoUUID as it was, which on a fresh
                // builder is the empty string.
                LogMessager.WriteInfo("GetMaxZ_PKUUID from mediaLibrary! Message:" + e.Message);
            }
        }
        #endregion


        #region 创建Photo Library Plist
       /// <summary>
        /// 通过Sqlite查询得到Photo Library Plist的Album的信息
       /// </summary>
       /// <returns></returns>
        private List<PhotoAlbumInfo> QueryAlbumList()
        {
            List<PhotoAlbumInfo> AlbumInfoList = new List<PhotoAlbumInfo>();
            StringBuilder QueryAlbumListSql = new StringBuilder();
            // Reads only albums of kind 1550 or 1552 from ZGENERICALBUM, in key order; kind 1552
            // later becomes the subclass 5 My Pictures album and the others become plain albums.
            QueryAlbumListSql.Append(@"SELECT Z_PK,ZTITLE,ZUUID,ZKIND FROM ZGENERICALBUM WHERE ZKIND =1550 OR ZKIND = 1552 order by Z_PK asc");
            using (SQLiteCommand command = new SQLiteCommand(QueryAlbumListSql.ToString(), _photoDataBaseConnection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PhotoAlbumInfo Item = new PhotoAlbumInfo();
                        // NULL keys and kinds become 0; the removal step in GetPhotoPlistDate
                        // ignores a matched album whose key is 0.
                        Item.Zkey = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                        Item.AlbumName = reader["ZTITLE"] != DBNull.Value ? reader["ZTITLE"].ToString() : "";
                        object result = reader["ZUUID"] != DBNull.Value ? reader["ZUUID"] : null;
                        if (result != null)
                        {
                            try
                            {
                                if (result is string)
                                {
                                    Item.PhotoUUID = result.ToString();
                                }
                                else
                                {
                                    // A blob UUID is converted as in GetMaxZ_PKUUID; a conversion
                                    // failure gives this album an empty UUID but keeps the album.
                                    byte[] bytes = result as byte[];
                                    if (bytes != null && bytes.Length > 0)
                                    {
                                        Guid gd = new Guid(bytes);
                                        Item.PhotoUUID = gd.ToString().ToUpper();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Item.PhotoUUID = "";
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                    LogMessager.LogMessageType.ERROR);
                            }
                        }
                        Item.AlbumKIND = reader["ZKIND"] != DBNull.Value ? Convert.ToInt32(reader["ZKIND"]) : 0;
                        AlbumInfoList.Add(Item);
                    }
                    reader.Close();
                }
            }

            return AlbumInfoList;
        }

            /// <summary>
            /// Combine to create the Album data,and plist file format.
            /// 将相册数据和照片数据列表组合成PhotoLibraryPath
            /// </summary>
            /// <returns></returns>
        private List<object> GetPhotoPlistDate()
        {
            // Beyond what GetSQliteLibraryUUID does, an extraction here also hands the new path to
            // the PhotoUUIDTools singleton.
            if (String.IsNullOrEmpty(_photoDBPath))
            {
                ExtractDeviceDBFiles extractDB = new ExtractDeviceDBFiles(_zentevan,ExtractType.PhotoData);
                extractDB.StartExtract();
                _photoDBPath = extractDB.NativeDbPath;
                PhotoUUIDTools.getInstence().PhotoDBPath = _photoDBPath;
            }
            // The returned list holds photo entries first and album entries after them. It stays
            // empty when the database cannot be opened, and CreatePlistHeadAndContent treats that
            // as failure.
            List<object> AlbumPlist = new List<object>();
            List<object> TempAlbumPlist = new List<object>();
            List<object> PhotoPlist = new List<object>();
            if (ConnectionDB(_photoDBPath))
            {
                // The max sync UUID must be read now, while the connection is open, because
                // AddImagesToDataDict runs after CloseDB and counts from it.
                GetMaxZ_PKUUID();
                List<PhotoAlbumInfo> PhotoAlbumList = QueryAlbumList();
                if (PhotoAlbumList != null && PhotoAlbumList.Count > 0)
                {
                    
                    LogMessager.WriteInfo("Query PhotoDataBase Album");
                    // Each key marked for removal is looked up among the queried albums and that
                    // album is dropped; keys that match no album are ignored.
                    if (IsDeleteAlbum)
                    {
                        foreach (int item in RemoveAlbums)
                        {
                            PhotoAlbumInfo temp = PhotoAlbumList.Find(o => o.Zkey == item);
                            if (temp != null && temp.Zkey!=0)
                            {
                                PhotoAlbumList.Remove(temp);
                            }
                        }

                    }
                    Dictionary<string, List<PhotoInfo>> PhotoInfoDic = new Dictionary<string, List<PhotoInfo>>();
                    // Only albums other than kind 1552 get their own member query; the 1552
                    // album's members are assembled later from the library photos and every other
                    // album.
                    List<PhotoAlbumInfo> TempPhotoAlbum = PhotoAlbumList.FindAll(p => p.AlbumKIND != 1552);
                    if (TempPhotoAlbum != null && TempPhotoAlbum.Count > 0)
                    {
                        foreach (PhotoAlbumInfo item in TempPhotoAlbum)
                        {
                            // An empty SQL string means no join table fits this version or
                            // database, and the album then gets no PhotoInfoDic entry and later no
                            // assetUUIDs.
                            string queryKeySql = QueryDevicePhotoKeyList(item.Zkey.ToString());
                            if (!string.IsNullOrEmpty(queryKeySql))
                            {
                                // Entries built here pass through uuidList, so a photo that
                                // belongs to several albums is emitted once.
                                List<PhotoInfo> PhotoInfoList = QueryPhotoInfoList(queryKeySql);
                                if (PhotoInfoList != null && PhotoInfoList.Count > 0)
                                {
                                    PhotoInfoDic.Add(item.Zkey.ToString(), PhotoInfoList);
                                    List<object> PhotoPlistDic = CreatePhotoPlistDict(PhotoInfoList);
                                    if (PhotoPlistDic != null && PhotoPlistDic.Count > 0)
                                    {
                                        PhotoPlist.AddRange(PhotoPlistDic);
                                    }
                                }
                                else  //如果该相册引用不到照片，把相册赋值一个空的列表，避免相册被删除
                                {
                                    PhotoInfoList = new List<PhotoInfo>();
                                    PhotoInfoDic.Add(item.Zkey.ToString(), PhotoInfoList);
                                }
                            }
                        }
                    }
                    LogMessager.WriteInfo ("Query PhotoDataBase Photo Library");                   
                    // 查询照片的数据
                    List<PhotoInfo> PSInfoList = QueryPhotoLibraryInfo();
                    // Library photos go through CreatePhotoPlistDict after the album members, so
                    // any photo already emitted from an album is skipped. PSInfoList itself still
                    // holds every library photo for the 1552 album.
                    if (PSInfoList != null && PSInfoList.Count > 0)
                    {
                        List<object> PsDict = CreatePhotoPlistDict(PSInfoList);
                        if (PsDict != null && PsDict.Count > 0)
                        {
                            PhotoPlist.AddRange(PsDict);
                        }
                    }

                    LogMessager.WriteInfo("Create Album Dictionary");                    
                    // PSInfoList is passed whole, so the 1552 album lists every library photo and
                    // every album's members.
                    TempAlbumPlist = CreateAlbumDictionary(PhotoAlbumList, PhotoInfoDic, PSInfoList);
                }

                // This call uses the still-open connection, so it has to stay before CloseDB.
                PhotoUUIDTools.getInstence().QuickAllPhotosUUIDs(_photoDataBaseConnection, _zentevan);

                CloseDB();
                // Queued photos are merged after the database is closed; this step only edits the
                // two in-memory lists and counts from the MaxPhotoUUID read earlier. With no
                // albums found, TempAlbumPlist is empty and queued photos can only go to newly
                // created albums.
                AddImagesToDataDict(PhotoPlist, TempAlbumPlist);
                AlbumPlist.AddRange(PhotoPlist);
                AlbumPlist.AddRange(TempAlbumPlist);
            }

            return AlbumPlist;
        }

        /// <summary>
        /// 生成查询该相册引用照片的SQL
        /// </summary>
        /// <param name="AlbumKey">相册ID</param>
        /// <returns></returns>
        private string QueryDevicePhotoKeyList(string AlbumKey)
        {
            // Builds a subquery that returns one album's asset keys from the album-to-asset join
            // table. Table and column numbers depend on the major version and, from major 8 on, on
            // which join table exists, tested in the order written, with the first hit winning.
            // For example, major 11 with Z_19ASSETS but no Z_18ASSETS gives SELECT Z_26ASSETS FROM
            // Z_19ASSETS WHERE Z_19ALBUMS= followed by the key.
            StringBuilder sb = new StringBuilder();
            // The result stays empty, and the caller skips the album, for majors below 5 and for
            // majors 10 and up when none of their tables exists.
            Version OSVersion = CommonTools.ConverStringToVersion(_zentevan.DeviceInfo.Version);
            if (OSVersion.Major == 6)
            {
                sb.Append(@"SELECT Z_14ASSETS FROM Z_8ASSETS WHERE Z_8ALBUMS=");
                sb.Append(AlbumKey);
            }          
            else if (OSVersion.Major == 5)
            {
                sb.Append(@"SELECT Z_11ASSETS FROM Z_6ASSETS WHERE Z_6ALBUMS=");
                sb.Append(AlbumKey);
            }
            else if (OSVersion.Major == 7)
            {
                sb.Append(@"SELECT Z_17ASSETS FROM Z_11ASSETS WHERE Z_11ALBUMS=");
                sb.Append(AlbumKey);
            }
            else if (OSVersion.Major == 8)
            {
                // Z_17ASSETS is tried before Z_16ASSETS; the album key is appended after this
                // if/else in either case.
                if (CheckTableNameisExist("Z_17ASSETS"))
                {
                    sb.Append(@"SELECT Z_24ASSETS FROM Z_17ASSETS WHERE Z_17ALBUMS=");
                }
                else if (CheckTableNameisExist("Z_16ASSETS"))
                {
                    sb.Append(@"SELECT Z_23ASSETS FROM Z_16ASSETS WHERE Z_16ALBUMS=");
                }
                sb.Append(AlbumKey);
            }
            else if (OSVersion.Major == 9)
            {
                if (CheckTableNameisExist("Z_16ASSETS"))
                {
                    sb.Append(@"SELECT Z_23ASSETS FROM Z_16ASSETS WHERE Z_16ALBUMS=");
                }
                else if (CheckTableNameisExist("Z_15ASSETS"))
                {
                    sb.Append(@"SELECT Z_22ASSETS FROM Z_15ASSETS WHERE Z_15ALBUMS=");
                }
                else
                {
                    // With neither table found, major 9 still falls back to the Z_16ASSETS form.
                    sb.Append(@"SELECT Z_23ASSETS FROM Z_16ASSETS WHERE Z_16ALBUMS=");
                }
                sb.Append(AlbumKey);
            }
            else if (OSVersion.Major >= 10 && OSVersion.Major < 14)
            {
                // Tables are tried from Z_18ASSETS up to Z_26ASSETS, so a database holding several
                // of them uses the first one in this order.
                if (CheckTableNameisExist("Z_18ASSETS"))
                {
                    sb.Append(@"SELECT Z_25ASSETS FROM Z_18ASSETS WHERE Z_18ALBUMS=");
                    sb.Append(AlbumKey);
                }
                else if (CheckTableNameisExist("Z_19ASSETS"))
                {
                    sb.Append(@"SELECT Z_26ASSETS FROM Z_19ASSETS WHERE Z_19ALBUMS=");
                    sb.Append(AlbumKey);
                }
                else if (CheckTableNameisExist("Z_20ASSETS"))
                {
                    sb.Append(@"SELECT Z_27ASSETS FROM Z_20ASSETS WHERE Z_20ALBUMS=");
                    sb.Append(AlbumKey);
                }
                else if (CheckTableNameisExist("Z_23ASSETS"))
                {
                    sb.Append(@"SELECT Z_30ASSETS FROM Z_23ASSETS WHERE Z_23ALBUMS=");
                    sb.Append(AlbumKey);
                }
                else if (CheckTableNameisExist("Z_25ASSETS"))
                {
                    sb.Append(@"select Z_33ASSETS FROM Z_25ASSETS WHERE Z_25ALBUMS=");
                    sb.Append(AlbumKey);
                }
                else if (CheckTableNameisExist("Z_26ASSETS"))
                {
                    sb.Append(@"select Z_34ASSETS FROM Z_26ASSETS WHERE Z_26ALBUMS=");
                    sb.Append(AlbumKey);
                }
            }
            else if(OSVersion.Major>=14)
            {
                // From major 14 only Z_26ASSETS is checked, read through column Z_3ASSETS.
                if (CheckTableNameisExist("Z_26ASSETS"))
                {
                    sb.Append(@"select Z_3ASSETS FROM Z_26ASSETS WHERE Z_26ALBUMS=");
                    sb.Append(AlbumKey);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the Z_PK of the album whose entity number equals the one Z_PRIMARYKEY records
        /// for PhotoStreamAlbum; no matching row makes ExecuteScalar return null, which becomes 0.
        /// </summary>
        private int QueryPsAlbumKey()
        {
            StringBuilder QueryCrAlbumKeySql = new StringBuilder();
            QueryCrAlbumKeySql.Append(@"SELECT Z_PK FROM ZGENERICALBUM WHERE Z_ENT=(SELECT Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME ='PhotoStreamAlbum')");            
            int PsAlbumKey = 0;
            using (SQLiteCommand CrAlbumKeyCommand = new SQLiteCommand(QueryCrAlbumKeySql.ToString(), _photoDataBaseConnection))
            {
                object result = CrAlbumKeyCommand.ExecuteScalar();
                PsAlbumKey = result != null ? Convert.ToInt32(result) : 0;
            }
            return PsAlbumKey;
        }

        /// <summary>
        /// Returns the Z_PK of the first album of kind 1000, or 0 when there is none.
        /// </summary>
        private int QueryCrAlbumKey()
        {
            StringBuilder QueryCrAlbumKeySql = new StringBuilder();
            QueryCrAlbumKeySql.Append("SELECT Z_PK FROM ZGENERICALBUM WHERE ZKIND =" + "1000");
            int CrAlbumKey = 0;
            using (SQLiteCommand CrAlbumKeyCommand = new SQLiteCommand(QueryCrAlbumKeySql.ToString(), _photoDataBaseConnection))
            {
                object result = CrAlbumKeyCommand.ExecuteScalar();
                CrAlbumKey = result != null ? Convert.ToInt32(result) : 0;
            }
            return CrAlbumKey;
        }
        /// <summary>
        /// Query Photos From PhotoData;
        /// </summary>
        /// <returns></returns>
        private List<PhotoInfo> QueryPhotoLibraryInfo()
        {
            bool HasAdditional = false;
            StringBuilder QueryPhotoListSql = new StringBuilder();
            // Major 7 or more reads from AssetTable and takes the creation date and original file
            // name through the ZADDITIONALASSETATTRIBUTES left join; older devices read
            // ZGENERICASSET with fewer columns. Both queries keep only rows with ZSAVEDASSETTYPE
            // 256 and both a directory and a file name, ordered by creation date.
            if (CommonTools.ConverStringToVersion(_zentevan.DeviceInfo.Version).Major >= 7)
            {
                HasAdditional = true;
            }
            if (HasAdditional)
            {
                // Column order matters. The reader below takes the dates by position, 2 and 3 in
                // this query and 2 in the older one, so changing the select list means changing
                // those indexes too.
                QueryPhotoListSql.Append("select a.Z_PK,ZUUID,ZDATECREATED,ZMODIFICATIONDATE,ZORIGINALFILENAME,ZFILENAME,ZDIRECTORY \r\n                                FROM "+AssetTable+" as a \r\n                                left join ZADDITIONALASSETATTRIBUTES b\r\n                                ON a.zadditionalattributes=b.Z_PK\r\n                                where a.ZSAVEDASSETTYPE=256 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED");
            }
            else
            {
                QueryPhotoListSql.Append("select a.Z_PK,ZUUID,ZMODIFICATIONDATE,ZFILENAME,ZDIRECTORY \r\n                                FROM ZGENERICASSET as a \r\n                                left join ZADDITIONALASSETATTRIBUTES b\r\n                                ON a.zadditionalattributes=b.Z_PK\r\n                                where a.ZSAVEDASSETTYPE=256 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED");
            }
            // The singleton's PhotoUUID list is emptied before the query and refilled with each
            // distinct UUID found, so it reflects only this run.
            PhotoUUIDTools photoBuIDTool = PhotoUUIDTools.getInstence();
            if (photoBuIDTool.PhotoUUID != null)
            {
                photoBuIDTool.PhotoUUID.Clear();
            }

            List<PhotoInfo> PhotoInfoList = new List<PhotoInfo>();
            try
            {
                using (SQLiteCommand command = new SQLiteCommand(QueryPhotoListSql.ToString(), _photoDataBaseConnection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                PhotoInfo photoItem = new PhotoInfo();
                                // Rows whose key is NULL or 0 are dropped.
                                int photoKey = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                                if (photoKey != 0)
                                {
                                    if (IsDelete && RemovePhotos!=null)
                                    {
                                        // List<int>.Find returns 0 when nothing matches, and
                                        // photoKey is nonzero here, so a nonzero result means this
                                        // photo is marked for removal and is skipped.
                                        if (RemovePhotos.Find(p => p == photoKey) != 0)
                                        {
                                            continue;
                                        }
                                    }
                                    photoItem.PhotoKeys = photoKey;
                                    try
                                    {
                                        object result = reader["ZUUID"] != DBNull.Value ? reader["ZUUID"] : null;
                                        if (result != null)
                                        {
                                            if (result is string)
                                            {
                                                photoItem.PhotoUUID = result.ToString();
                                            }
                                            else
                                            {
                                                byte[] bytes = result as byte[];
                                                if (bytes != null && bytes.Length > 0)
                                                {

                                                    Guid gd = new Guid(bytes);
                                                    photoItem.PhotoUUID = gd.ToString().ToUpper();
                                                }
                                            }
                                        }
                                        // Find returns null when the UUID is absent, so each UUID
                                        // enters the singleton list once.
                                        if (string.IsNullOrEmpty(photoBuIDTool.PhotoUUID.Find(p => p == photoItem.PhotoUUID)))
                                        {
                                            photoBuIDTool.PhotoUUID.Add(photoItem.PhotoUUID);
                                        }

                                        // Dates are kept as the stored decimals;
                                        // CreatePhotoPlistDict converts them when it builds the
                                        // entry.
                                        if (HasAdditional)
                                        {
                                            photoItem.CreateDate = reader.GetDecimal(2);
                                            photoItem.ModificationDate = reader.GetDecimal(3);
                                            photoItem.FileName = reader["ZORIGINALFILENAME"] != DBNull.Value
                                                ? reader["ZORIGINALFILENAME"].ToString()
                                                : null;
                                        }
                                        else
                                        {
                                            photoItem.ModificationDate = reader.GetDecimal(2);
                                        }

                                        string _sourceImagePath = reader["ZFILENAME"] != DBNull.Value ? reader["ZFILENAME"].ToString() : null;
                                        string _image_path = reader["ZDIRECTORY"] != DBNull.Value ? reader["ZDIRECTORY"].ToString() : null;

                                        // A path is stored only when both parts are present, and a
                                        // repeated UUID overwrites the earlier path.
                                        if (!string.IsNullOrEmpty(_sourceImagePath) && !string.IsNullOrEmpty(_image_path))
                                        {
                                            string fullPath = Path.Combine(_image_path, _sourceImagePath);
                                            if (!LibraryDictionary.ContainsKey(photoItem.PhotoUUID))
                                            {
                                                LibraryDictionary.Add(photoItem.PhotoUUID, fullPath);
                                            }
                                            else
                                            {
                                                LibraryDictionary[photoItem.PhotoUUID] = fullPath;
                                            }
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // An exception on one row is logged and the photo is still
                                        // added with whatever fields were set; an exception from
                                        // the query itself ends the method with the photos read so
                                        // far.
                                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                            LogMessager.LogMessageType.ERROR);
                                    }
                                    PhotoInfoList.Add(photoItem);
                                }
                            }
                        }

                        reader.Close();
                    }
                }
            }
            catch (System.Exception exp)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", exp.Message, exp.StackTrace));
            }
            
            
            return PhotoInfoList;
        }

        /// <summary>
        /// Reports whether sqlite_master has any object with exactly this name; the name is placed
        /// straight into the SQL text, and QueryDevicePhotoKeyList only passes fixed table names.
        /// </summary>
        private bool CheckTableNameisExist(string tableName)
        {
            using (SQLiteCommand QueryTableNameCommand =
                new SQLiteCommand("select name from sqlite_master where name ='" + tableName + "'", _photoDataBaseConnection))
            {
                string TableName = "";
                SQLiteDataReader reader = QueryTableNameCommand.ExecuteReader();
                while (reader.Read())
                {
                    TableName = reader["name"] != DBNull.Value ? reader["name"].ToString() : "";
                }
                if (!string.IsNullOrEmpty(TableName))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 用统一查询的方法查询符合条件的PK
        /// </summary>
        /// <param name="QueryTableName"></param>
        /// <param name="WhereName"></param>
        /// <param name="AlbumKey"></param>
        /// <param name="PhotoKeyName"></param>
        /// <returns></returns>
        private List<int> QueryPhotoKeyList(string QueryTableName,string WhereName,string AlbumKey,string PhotoKeyName)
        {
            // Builds SELECT * FROM table WHERE column = key from its arguments and collects the
            // integer PhotoKeyName column of each row. Zero or NULL keys are dropped; when
            // removing, keys found in RemovePhotos are dropped as well, relying on Find returning
            // 0 for no match.
            StringBuilder QueryCrAlbumKeySql = new StringBuilder();
            QueryCrAlbumKeySql.Append("SELECT * FROM ");
            QueryCrAlbumKeySql.Append(QueryTableName);
            QueryCrAlbumKeySql.Append(" WHERE ");
            QueryCrAlbumKeySql.Append(WhereName);
            QueryCrAlbumKeySql.Append(" = ");
            QueryCrAlbumKeySql.Append(AlbumKey);
            string SQLStr = QueryCrAlbumKeySql.ToString();
            List<int> CrAlbumPhotoKeyLists = new List<int>();
            using (SQLiteCommand LibraryPhotoKeyCommand = new SQLiteCommand(SQLStr, _photoDataBaseConnection))
            {
                using (SQLiteDataReader PhotoKeyReader = LibraryPhotoKeyCommand.ExecuteReader())
                {
                    if (PhotoKeyReader.HasRows)
                    {
                        while (PhotoKeyReader.Read())
                        {
                            int Photokey = PhotoKeyReader[PhotoKeyName] != DBNull.Value ? Convert.ToInt32(PhotoKeyReader[PhotoKeyName]) : 0;
                            if (Photokey != 0)
                            {
                                if (IsDelete && RemovePhotos!=null)
                                {
                                    if (RemovePhotos.Find(p => p == Photokey) == 0)
                                    {
                                        CrAlbumPhotoKeyLists.Add(Photokey);
                                    }
                                }
                                else
                                {
                                    CrAlbumPhotoKeyLists.Add(Photokey);
                                }
                            }
                        }
                    }
                    PhotoKeyReader.Close();
                }
            }
            return CrAlbumPhotoKeyLists;
        }

        /// <summary>
        /// Reads key, UUID and dates for the assets picked out by the subquery from
        /// QueryDevicePhotoKeyList, leaving out photos marked for removal.
        /// </summary>
        private List<PhotoInfo> QueryPhotoInfoList(string queryKeySql)
        {
            List<PhotoInfo> PhotoInfoList = new List<PhotoInfo>();
            bool HasAdditional = false;
            // HasAdditional requires a version strictly greater than 7.0.0.
            Version OSVersion = CommonTools.ConverStringToVersion(_zentevan.DeviceInfo.Version);
            Version version = new Version("7.0.0");
            if (OSVersion > version)
            {
                HasAdditional = true;
            }
            else
            {
                HasAdditional = false;
            }
            StringBuilder QueryPhotoListSql = new StringBuilder();
            QueryPhotoListSql.Clear();
            if (HasAdditional)
            {
                // The key subquery is embedded as an IN list; this comma join leaves out assets
                // that have no ZADDITIONALASSETATTRIBUTES row, unlike the left join in
                // QueryPhotoLibraryInfo.
                QueryPhotoListSql.Append("SELECT a.Z_PK,ZUUID,ZDATECREATED,ZMODIFICATIONDATE,ZORIGINALFILENAME FROM "+AssetTable+" as a,ZADDITIONALASSETATTRIBUTES as b WHERE a.Z_PK in (");
                QueryPhotoListSql.Append(queryKeySql);
                QueryPhotoListSql.Append(") and a.ZADDITIONALATTRIBUTES=b.Z_PK");
            }
            else
            {
                // The older form reads ZGENERICASSET directly and has only the modification date,
                // at index 2.
                QueryPhotoListSql.Append("SELECT Z_PK,ZUUID,ZMODIFICATIONDATE FROM ZGENERICASSET WHERE Z_PK in (");
                QueryPhotoListSql.Append(queryKeySql);
                QueryPhotoListSql.Append(")");
            }            
            using (SQLiteCommand command = new SQLiteCommand(QueryPhotoListSql.ToString(), _photoDataBaseConnection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int Z_PK = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                        if (IsDelete && RemovePhotos!=null)
                        {
                            // A match returns the key itself, so a positive key listed for removal
                            // gives a result above 0 and is skipped.
                            if (RemovePhotos.Find(p => p == Z_PK) > 0)
                            {
                                continue;
                            }
                        }
                        PhotoInfo Item = new PhotoInfo();
                        Item.PhotoKeys = Z_PK;
                        try
                        {
                            object result = reader["ZUUID"] != DBNull.Value ? reader["ZUUID"] : null;
                            if (result != null)
                            {
                                if (result is string)
                                {
                                    Item.PhotoUUID = result.ToString();
                                }
                                else
                                {
                                    byte[] bytes = result as byte[];
                                    if (bytes != null && bytes.Length > 0)
                                    {
                                        Guid gd = new Guid(bytes);
                                        Item.PhotoUUID = gd.ToString().ToUpper();
                                    }
                                }
                            }
                            // Same positional rule as in QueryPhotoLibraryInfo: indexes 2 and 3 in
                            // the extended query, 2 otherwise.
                            if (HasAdditional)
                            {
                                Item.CreateDate = reader.GetDecimal(2);
                                Item.ModificationDate = reader.GetDecimal(3);
                                Item.FileName = reader["ZORIGINALFILENAME"] != DBNull.Value ? reader["ZORIGINALFILENAME"].ToString() : null;
                            }
                            else
                            {
                                Item.ModificationDate = reader.GetDecimal(2);
                            }

                        }
                        catch (System.Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                LogMessager.LogMessageType.ERROR);
                        }
                        // Added even when reading failed partway, so an item may carry an empty
                        // UUID or zero dates.
                        PhotoInfoList.Add(Item);
                    }
                    reader.Close();
                }
            }
            return PhotoInfoList;
        }
        #endregion


        /// <summary>
        /// Writes a binary plist to sourcePlistPath holding libraryKind Folder, the library UUID
        /// and the updates list, and reports whether it was written. It returns false when no UUID
        /// is found, when GetPhotoPlistDate returns nothing, or when the write throws; ReleaseData
        /// runs in every case.
        /// </summary>
        public bool CreatePlistHeadAndContent(string sourcePlistPath)
        {
            bool isSuccess = false;
            Dictionary<string, object> CurrentLibraryPlistDictionary = new Dictionary<string, object>();
            CurrentLibraryPlistDictionary.Add("libraryKind", "Folder");
            // A missing Z_METADATA UUID is replaced by a new random GUID, so this only stays empty
            // when _zentevan is null.
            string libraryUUID = GetPhotoLibraryUUID();
            if (!string.IsNullOrEmpty(libraryUUID))
            {
                CurrentLibraryPlistDictionary.Add("libraryUUID", libraryUUID);
                // The library UUID has already been read from PhotoDBPath, and only now is the
                // path switched, so photos and albums come from the caches database whenever one
                // is set.
                if (!string.IsNullOrEmpty(CachesDBPath))
                {
                    PhotoDBPath = CachesDBPath;
                }
                List<object> Updates = GetPhotoPlistDate();
                // A failed database open also ends here, because GetPhotoPlistDate then returns an
                // empty list.
                if (Updates == null || Updates.Count == 0)
                {
                    LogMessager.WriteInfo("Updates Data Is Null.");
                    isSuccess = false;
                }
                else
                {
                    try
                    {
                        CurrentLibraryPlistDictionary.Add("updates", Updates);
                        PListReadWrite.writeBinary(CurrentLibraryPlistDictionary,
                            sourcePlistPath);

                        isSuccess = true;
                        // The lists are cleared only after writeBinary has returned.
                        if (Updates != null)
                        {
                            Updates.Clear();
                        }
                        if (CurrentLibraryPlistDictionary != null)
                        {
                            CurrentLibraryPlistDictionary.Clear();
                            CurrentLibraryPlistDictionary = null;
                        }
                    }
                    catch (System.Exception e)
                    {
                        isSuccess = false;
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message),
                            LogMessager.LogMessageType.ERROR);
                    }
                }
            }
            else
            {
                isSuccess = false;
                LogMessager.WriteInfo("Create Plist Dictionary Failed, LibraryUUID is null.");
            }
            ReleaseData();
            return isSuccess;
        }

        /// <summary>
        /// Clears and nulls uuidList, RemoveAlbums and photoTimes. Afterwards CreatePhotoPlistDict
        /// and GetPhotoTimes have no list to use, so this instance is not set up for another
        /// CreatePlistHeadAndContent call.
        /// </summary>
        private void ReleaseData()
        {
            if (uuidList != null)
            {
                uuidList.Clear();
                uuidList = null;
            }

            if (RemoveAlbums != null)
            {
                RemoveAlbums.Clear();
                RemoveAlbums = null;
            }

            if (photoTimes != null)
            {
                photoTimes.Clear();
                photoTimes = null;
            }
        }

        #region create photolibrary plist
        /// <summary>
        /// 
        /// 组合PhotoLibraryPath
        /// </summary>
        /// <param name="PhotosData"></param>
        /// <param name="AlbumsData"></param>
        private void AddImagesToDataDict(List<object> PhotosData, List<object> AlbumsData)
        {
            // Merges the photos being synced into the plist lists that were already built. Each
            // new photo gets a sequential UUID and a timestamp no other photo in this batch uses.
            // It is added to its own album and to the subclass 5 album. If nothing is queued, both
            // lists are left untouched.
            PhotoOperateInfo info = PhotoOperateInfo.getInstence ();
            if(info.SyncPhotoList == null || info.SyncPhotoList.Count == 0 )
            {
				return;
			}
            string newUUID = "";
            string newMaxUUID = "";
            // The last 12 characters of the max sync UUID are read as a hex counter. For the
            // fallback ending 000000000066 this gives 0x66 = 102, incremented to 103 and kept as
            // 67, and each photo increments again before use, so the first new UUID ends in 68.
            // When those characters do not parse as a 32-bit hex number, CreateRandomNumber
            // supplies the starting value.
            string lastMaxUUID = MaxPhotoUUID.Substring(MaxPhotoUUID.Length - 12, 12);
            if (!string.IsNullOrEmpty(lastMaxUUID))
            {
                int uuidnum = 0;
                try
                {
                    uuidnum = Convert.ToInt32(lastMaxUUID, 16);
                }
                catch
                {
                    CreateRandomNumber(uuidList, ref uuidnum);
                }
                uuidnum++;
                newMaxUUID = uuidnum.ToString("X");
            }
            // CrAlbumList gathers existing album dictionaries that will receive new UUIDs;
            // iPhotoList gathers the albums created for this sync.
            List<Dictionary<string, object>> CrAlbumList = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> iPhotoList = new List<Dictionary<string, object>>();
            List<string> albumNameList = new List<string>();
            // AlbumsData holds the dictionaries from CreateAlbumDictionary, which still carry
            // albumKey at this point.
            foreach (object AlbumItem in AlbumsData)
            {
                Dictionary<string, object> AlbumDict = AlbumItem as Dictionary<string, object>;
                if (AlbumDict.ContainsKey("albumName"))
                {
                    albumNameList.Add(AlbumDict["albumName"].ToString());
                }
                // Subclass 5 albums are taken whether or not any sync entry names them, and they
                // skip the key check.
                if (AlbumDict.ContainsKey("subclass") && AlbumDict["subclass"].ToString() == "5")
                {
                    CrAlbumList.Add(AlbumDict);
                    continue;
                }
                if (AlbumDict.ContainsKey("albumKey"))
                {
                    string albumKey = AlbumDict["albumKey"].ToString();
                    // An existing album is also in CrAlbumList when some queued sync entry targets
                    // its database key. It receives only the new photos synced to that key.
                    if (info.SyncPhotoList.Find(s => s.AlbumKey.ToString() == albumKey) != null)
                    {
                        CrAlbumList.Add(AlbumDict);
                    }
                }
            }

            // AlbumKey -1000 always creates a new album, even when the name already exists;
            // otherwise a new album is created only when no existing album has that name.
            // albumNameList is not updated here, so two entries with the same new name give two
            // album dictionaries.
            foreach (PhotoSyncModel photo in info.SyncPhotoList)
            {
                if(photo.AlbumKey == -1000)
                {
                    Dictionary<string, object> newAlbum = CreateAlbumDict (photo.AlbumName);
                    iPhotoList.Add(newAlbum);
                    continue;
                }
                if (string.IsNullOrEmpty (albumNameList.Find (a => a == photo.AlbumName)))
                {
                    Dictionary<string, object> newAlbum = CreateAlbumDict (photo.AlbumName);
                    iPhotoList.Add(newAlbum);
                }
            }

            // Each photo of each sync entry becomes one Asset dictionary with the next sequential
            // UUID; null entries and entries without PhotoLists add nothing.
            for (int iSyncPhoto = 0; iSyncPhoto < info.SyncPhotoList.Count;iSyncPhoto++ )
            {
                PhotoSyncModel album = info.SyncPhotoList [iSyncPhoto];
                if (album != null)
                {
                    int photoCount = album.PhotoLists != null? album.PhotoLists.Count : 0;
                    for (int iPhoto = 0; iPhoto < photoCount; iPhoto++)
                    {
                        PhotoModel photo = album.PhotoLists [iPhoto];
                        if (photo != null)
                        {
                            // The counter is incremented as hex and padded into an all-zero UUID
                            // template, so 68 becomes 00000000-0000-0000-0000-000000000068.
                            newMaxUUID = CreateNewUUID(newMaxUUID);
                            newUUID = CreatePhotoUUID(newMaxUUID);

                            //Photo Data
                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("caption", "");
                            data.Add("isVideo", false);
                            data.Add("itemType", "Asset");
                            data.Add("latitude", Double.PositiveInfinity);
                            data.Add("longitude", Double.PositiveInfinity);
                            // The device's UTC offset is subtracted inside GetTimeStampFromDate.
                            long TimeZone = _zentevan.DeviceInfo.TimeZoneOffsetFromUTC;
                            try
                            {
                                string fileName = Path.GetFileName(photo.PhotoPath);
                                if (!string.IsNullOrEmpty(fileName))
                                {
                                    data.Add("originalFileName", fileName);
                                }

                                // Both dates come from the photo's creation time; GetPhotoTimes
                                // with true moves it one minute later, then past any time already
                                // used in this batch.
                                DateTime modificationDateTime = photo.CreateDateTime;
                                DateTime exposureDateTime = photo.CreateDateTime;
                                if (_isHighiOS)
                                {
                                    double modificationDate = GetPhotoTimes(modificationDateTime, TimeZone, true);
                                    data.Add("modificationDate", modificationDate);

                                    double exposureDate = GetPhotoTimes(exposureDateTime, TimeZone, true);
                                    data.Add("exposureDate", exposureDate);

                                    data.Add("hasVideoComplement", false);
                                    data.Add("isFavorite", false);
                                }
                                else
                                {
                                    double modificationDate = GetPhotoTimes(modificationDateTime, TimeZone, true);
                                    data.Add("modificationDate", modificationDate);
                                }
                            }
                            catch
                            {
                                // If anything in the try throws, the entry is dated from the
                                // current time instead.
                                DateTime modificationDateTime = DateTime.Now;
                                double modificationDate = GetPhotoTimes(modificationDateTime, TimeZone, true);
                                data.Add("modificationDate", modificationDate);
                            }
                            data.Add("uuid", newUUID);
                            // Inserting at index 0 places queued photos before the database
                            // photos, in reverse order of processing. The generated UUID is also
                            // written back to the queued PhotoModel.
                            PhotosData.Insert(0, data);

                            //Create new photo info
                            photo.AssetId = newUUID;

                            //iphoto and custom album
                            if (iPhotoList.Count > 0)
                            {
                                for (int iAlbum = 0;iAlbum < iPhotoList.Count;iAlbum++)
                                {
                                    var list = iPhotoList [iAlbum];
                                    // A new album takes the photo when the album has no name, the
                                    // sync entry has no name, or the two names match. The first
                                    // photo placed in a new album also fills its empty uuid, so
                                    // the album's UUID equals that photo's.
                                    if(!list.ContainsKey("albumName") || album.AlbumName==null || list["albumName"].ToString() == album.AlbumName)
                                    {
                                        if(list.ContainsKey("uuid"))
                                        {
                                            var nullKey = string.IsNullOrEmpty(list["uuid"].ToString());
                                            if (nullKey)
                                            {
                                                list["uuid"] = newUUID;
                                            }
                                        }
                                        if (list.ContainsKey ("assetUUIDs")) {
                                            List<object> objs = list ["assetUUIDs"] as List<object>;
                                            if (objs != null) {
                                                objs.Add (newUUID);
                                            }

                                        } else {
                                            List<object> objs = new List<object> ();
                                            objs.Add (newUUID);
                                            list.Add ("assetUUIDs", objs);
                                        }
                                    }
                                }
                            }
                            // Subclass 5 albums take every queued photo.
                            if (CrAlbumList.Count > 0) {
                                for (int iSmart = 0; iSmart < CrAlbumList.Count; iSmart++) {
                                    var crAlbum = CrAlbumList [iSmart];
                                    // An existing album takes only the photos synced to its key.
                                    if (!(crAlbum.ContainsKey ("subclass") && crAlbum ["subclass"].ToString () == "5") && crAlbum ["albumKey"].ToString () != album.AlbumKey.ToString ()) {
                                        continue;
                                    }
                                    if (crAlbum.ContainsKey ("assetUUIDs")) {
                                        List<object> objs = crAlbum ["assetUUIDs"] as List<object>;
                                        if (objs != null) {
                                            objs.Add (newUUID);
                                        }

                                    } else {
                                        List<object> objs = new List<object> ();
                                        objs.Add (newUUID);
                                        crAlbum.Add ("assetUUIDs", objs);
                                    }

                                }
                            }
                        }
                    }
                }
            }

            // New albums are appended after the existing ones; then albumKey is stripped from
            // every album, since in this code it serves only for matching here.
            AlbumsData.AddRange(iPhotoList);

            //去除列表中相册添加上去的元素
            if (AlbumsData != null && AlbumsData.Count > 0)
            {
                for (int iAlbums = 0; iAlbums < AlbumsData.Count; iAlbums++)
                {
                    Dictionary<string, object> dict = AlbumsData[iAlbums] as Dictionary<string, object>;
                    if (dict.ContainsKey("albumKey"))
                    {
                        dict.Remove("albumKey");
                    }
                }
            }
        }

        /// <summary>
        /// 得到照片的时间,如果同一批次中照片的时间相同则时间后面加1分钟
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="TimeZone"></param>
        /// <returns></returns>
        private double GetPhotoTimes(DateTime dt, long TimeZone,bool firstAddMinutes)
        {
            // Returns a timestamp for dt that no earlier call in this batch returned, and records
            // it. With firstAddMinutes the first candidate is dt plus one minute; on a clash the
            // search restarts at dt plus one minute and steps one minute at a time. Example: dt
            // 10:00 with 10:01 already used gives candidate 10:01, a clash; 10:01 is retried and
            // clashes again, and 10:02 is returned and recorded.
            double modificationDate = 0;
            if (firstAddMinutes)
            {
                DateTime addMinutesDate=dt.AddMinutes(1);
                modificationDate = GetTimeStampFromDate(addMinutesDate, TimeZone);
            }
            else
            {
                modificationDate = GetTimeStampFromDate(dt, TimeZone);
            }
            // Find returns 0 when the value is absent, so a result above 0 means the timestamp is
            // already taken.
            if (photoTimes.Find(p => p == modificationDate)>0)
            {
                DateTime dt1 = dt.AddMinutes(1);
                double newDate = GetTimeStampFromDate(dt1, TimeZone);
                while (true)
                {
                    if (photoTimes.Find(p => p == newDate)<=0)
                    {
                        break;
                    }
                    dt1 = dt1.AddMinutes(1);
                    newDate = GetTimeStampFromDate(dt1, TimeZone);
                }
                photoTimes.Add(newDate);
                return newDate;
            }
            else
            {
                photoTimes.Add(modificationDate);
                return modificationDate;
            }
        }

        /// <summary>
        /// Records the given value and returns it unchanged; firstAddMinutes has no effect.
        /// </summary>
        private double GetPhotoTimes(double modificationDate,bool firstAddMinutes)
        {
            photoTimes.Add(modificationDate);
            return modificationDate;
        }
        /// <summary>
        /// Seconds from 1904-01-01 00:00 to date, minus timeOffset, rounded to a whole number.
        /// Example: a date two hours after that start with offset 3600 gives 7200 - 3600 = 3600.
        /// Only the ticks count; the DateTime Kind is ignored.
        /// </summary>
        public double GetTimeStampFromDate(DateTime date, long timeOffset)
        {
            DateTime temp = new DateTime(1904, 1, 1, 0, 0, 0);
            TimeSpan tick = new TimeSpan(date.Ticks - temp.Ticks);
            double dt = Math.Round(tick.TotalSeconds - timeOffset, 0);
            return dt;
        }

        /// <summary>
        /// Turns database photos into Asset dictionaries, skipping any photo whose UUID is already
        /// in uuidList and recording each new one there. Stored dates are cut to whole numbers by
        /// the long cast before the constant 3061152000 is added.
        /// </summary>
        private List<object> CreatePhotoPlistDict(List<PhotoInfo> PhotoInfoList)
        {
            List<object> PhotoPlistDictList = new List<object>();
            foreach (PhotoInfo item in PhotoInfoList)
            {
                try
                {
                    if (string.IsNullOrEmpty(uuidList.Find(u => u == item.PhotoUUID)))
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>();

                        dict.Add("itemType", "Asset");
                        dict.Add("caption", "");
                        // Newer devices also get originalFileName, exposureDate from the creation
                        // date and two false flags; older ones get only modificationDate.
                        if (_isHighiOS)
                        {
                            dict.Add("modificationDate", (long)item.ModificationDate + 3061152000);
                            dict.Add("originalFileName", item.FileName);
                            dict.Add("exposureDate", (long)item.CreateDate + 3061152000);
                            dict.Add("hasVideoComplement", false);
                            dict.Add("isFavorite", false);
                        }
                        else
                        {
                            dict.Add("modificationDate", (long)item.ModificationDate + 3061152000);
                        }

                        dict.Add("isVideo", false);
                        dict.Add("latitude", Double.PositiveInfinity);
                        dict.Add("longitude", Double.PositiveInfinity);
                        dict.Add("uuid", item.PhotoUUID);
                        uuidList.Add(item.PhotoUUID);
                        PhotoPlistDictList.Add(dict);                        
                    }
                }
                catch (System.Exception e)
                {
                    // A photo that fails is logged and left out, and the loop goes on with the
                    // next one.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message),
                        LogMessager.LogMessageType.ERROR);
                }
            }
            return PhotoPlistDictList;
        }

        /// <summary>
        /// 创建相册数组
        /// </summary>
        /// <param name="PhotoAlbumList"></param>
        /// <param name="PhotoInfoDic"></param>
        /// <returns></returns>
        private List<object> CreateAlbumDictionary(List<PhotoAlbumInfo> PhotoAlbumList, Dictionary<string, List<PhotoInfo>> PhotoInfoDic,List<PhotoInfo> PsList)
        {
            // Builds one Album dictionary per album. Kind 1552 becomes subclass 5, named My
            // Pictures with a fixed UUID, listing the library photos followed by the members of
            // every other album; any other kind becomes subclass 1 with only its own members. An
            // album with no members gets no assetUUIDs key.
            List<object> AlbumPlist = new List<object>();
            if (PhotoAlbumList != null && PhotoAlbumList.Count > 0 && PhotoInfoDic != null)
            {
                // Both branches assign subclassValue, so no value carries over from one album to
                // the next.
                int subclassValue = 0;
                foreach (PhotoAlbumInfo item in PhotoAlbumList)
                {
                    if (item.AlbumKIND == 2)
                        continue;
                    List<PhotoInfo> PhotosUUIDList = new List<PhotoInfo>();
                    Dictionary<string, object> AlbumDic = new Dictionary<string, object>();
                    if (item.AlbumKIND == 1552)
                    {
                        subclassValue = 5;
                        item.AlbumName = "My Pictures";
                        item.PhotoUUID = "00000000-0000-0000-0000-000000000064";
                        if (PsList != null && PsList.Count > 0)
                        {
                            PhotosUUIDList.AddRange(PsList);
                        }                        
                        // Members of the other albums are concatenated as they are, without
                        // removing repeats.
                        List<PhotoAlbumInfo> otherAlbums = PhotoAlbumList.FindAll(p => p.Zkey != item.Zkey);
                        if (otherAlbums != null && otherAlbums.Count > 0)
                        {
                            foreach (PhotoAlbumInfo album in otherAlbums)
                            {
                                string Zkey = album.Zkey.ToString();
                                if (PhotoInfoDic.ContainsKey(Zkey))
                                {
                                    PhotosUUIDList.AddRange(PhotoInfoDic[Zkey]);
                                }
                            }
                        }
                    }
                    else
                    {
                        subclassValue = 1;
                        string key = item.Zkey.ToString();
                        if (PhotoInfoDic.ContainsKey(key))
                        {
                            PhotosUUIDList.AddRange(PhotoInfoDic[key]);
                        }
                    }
                    AlbumDic.Add("albumName", item.AlbumName);
                    AlbumDic.Add("itemType", "Album");
                    AlbumDic.Add("subclass", subclassValue);
                    AlbumDic.Add("uuid", item.PhotoUUID);
                    // albumKey is read by AddImagesToDataDict to match sync entries, and that
                    // method removes it before the plist is written.
                    AlbumDic.Add("albumKey", item.Zkey);
                    if (PhotosUUIDList != null && PhotosUUIDList.Count > 0)
                    {
                        List<object> assetUUIDs = GetPhotoUUID(PhotosUUIDList);
                        AlbumDic.Add("assetUUIDs", assetUUIDs);
                    }

                    AlbumPlist.Add(AlbumDic);
                }
            }
            return AlbumPlist;
        }

        /// <summary>
        /// Returns a list with one empty subclass 5 My Pictures album with key 0, shaped like the
        /// entry CreateAlbumDictionary builds for kind 1552.
        /// </summary>
        private List<object> CreateNullAlbumPlist()
        {
            List<object> AlbumPlist = new List<object>();
            Dictionary<string, object> AlbumDic = new Dictionary<string, object>();
            int subclassValue = 5;
            AlbumDic.Add("albumName", "My Pictures");
            AlbumDic.Add("itemType", "Album");
            AlbumDic.Add("subclass", subclassValue);
            AlbumDic.Add("uuid", "00000000-0000-0000-0000-000000000064");
            AlbumDic.Add("albumKey", 0);
            List<object> assetUUIDs = new List<object>();
            AlbumDic.Add("assetUUIDs", assetUUIDs);
            AlbumPlist.Add(AlbumDic);
            return AlbumPlist;
        }

        /// <summary>
        /// 查询相册引用的照片UUID
        /// </summary>
        /// <param name="PhotoInfoList"></param>
        /// <returns></returns>
        private List<object> GetPhotoUUID(List<PhotoInfo> PhotoInfoList)
        {
            // Copies each photo's UUID in order; null or empty UUIDs are copied as well.
            List<object> PhotoUUIDList = new List<object>();
            for (int i = 0; i < PhotoInfoList.Count; i++)
            {
                PhotoUUIDList.Add(PhotoInfoList[i].PhotoUUID);
            }
            return PhotoUUIDList;
        }

        /// <summary>
        /// Picks a decimal number from 20000 to 89999, prefixes seven zeros and parses the 12
        /// digits as hex; for example 20000 gives 000000020000, which is 0x20000 = 131072. If any
        /// UUID in uuidList already contains that digit string, it draws again recursively.
        /// </summary>
        private void CreateRandomNumber(List<string> uuidList, ref int uuidnum)
        {
            Random rd = new Random();
            int itemp = rd.Next(20000, 90000);
            string RandomNumber = "0000000" + itemp.ToString();
            if (string.IsNullOrEmpty(uuidList.Find(u => u.Contains(RandomNumber))))
            {
                uuidnum = Convert.ToInt32(RandomNumber, 16);
            }
            else
            {
                CreateRandomNumber(uuidList, ref uuidnum);
            }
        }

        /// <summary>
        /// Parses the counter as hex, adds one and returns uppercase hex without padding: 67
        /// becomes 68, and FF becomes 100.
        /// </summary>
        private string CreateNewUUID(string MaxUUID)
        {
            int uuidnum = Convert.ToInt32(MaxUUID, 16);
            uuidnum++;
            return uuidnum.ToString("X");
        }

        /// <summary>
        /// Create Max UUID by exist UUID key
        /// </summary>
        /// <param name="MaxUUID"></param>
        /// <returns></returns>
        private string CreatePhotoUUID(string MaxUUID)
        {
            // Keeps the template up to its length minus the counter's length and appends the
            // counter, so the counter replaces the rightmost characters; 68 gives a UUID ending in
            // 000000000068.
            string temp = "00000000-0000-0000-0000-000000000000";
            temp = temp.Substring(0, temp.Length - MaxUUID.Length);
            temp += MaxUUID;
            return temp;
        }

        /// <summary>
        /// A new plain album (subclass 1) with an empty uuid, which the first photo added to it
        /// fills, and albumKey 0, which is removed before writing.
        /// </summary>
        private Dictionary<string,object> CreateAlbumDict(string albumName)
        {
            return new Dictionary<string, object>() { 
                    { "albumName", albumName}, 
                    { "itemType", "Album" }, 
                    { "subclass", 1 }, 
                    { "uuid", "" },
                    { "albumKey", 0 }
                };
        }


        #endregion

    }


}
