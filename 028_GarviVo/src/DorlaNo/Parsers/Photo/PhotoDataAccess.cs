/*
 * Reads an iOS photo library database copied from a connected device and turns it into album and
 * photo objects for the rest of the program. LoadDevicePhotoData must run first: it fixes the iOS
 * version, picks the asset table (ZASSET from iOS 14, ZGENERICASSET before), obtains the local
 * database path and connection string, then fills PhotoAlbumList with device albums plus built-in
 * virtual albums and fills the AllPhotos/AllPhotoKeys cache from one query over all assets. Later
 * album requests run a version-specific SQLite query that returns only member keys, look each key
 * up in that cache, and fill thumbnail and edit paths lazily through the device connection. The
 * same branching on iOS version, and on which link tables exist, is repeated for counts and for
 * key lists, and most query methods open the shared connection and close it when done. A separate
 * path builds JPEG thumbnails by decoding, center-cropping and re-encoding images read from the
 * device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using IPhoneConnector;
using GarviVo;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;
namespace DorlaNo.Parsers.Photo
{
    /// <summary>
    /// Each instance owns one SQLiteConnection plus the album list and the photo cache;
    /// LoadDevicePhotoData refills them and OnDisposable empties them, so one instance serves one
    /// device database at a time.
    /// </summary>
    public class PhotoDataAccess
    {
        #region public variables
        /// <summary>
        /// Local file path of the copied photo database. When it already holds a value at load
        /// time, CopyPhotoDbFromDevice uses it unchanged and fetches nothing; OnDisposable resets
        /// it to empty so the next load fetches again.
        /// </summary>
        public string PhotoNativeDbPath = "";
        /// <summary>
        /// Device wrapper stored by LoadDevicePhotoData. It supplies the iOS version text, the
        /// time-zone offset used by GetDate, and the IPhone object used to test, list and read
        /// files on the device.
        /// </summary>
        public ZenteVan _zentevan;
        #endregion
        #region private variables
        private SQLiteConnection _photoConnection;
        /// <summary>
        /// Device iOS version text. Empty means no device has been loaded, and GetAlbumsInfo
        /// returns at once in that case. Many branches parse it with new Version(...), which
        /// accepts only texts of two to four numeric parts, such as 9.3 or 14.2.1.
        /// </summary>
        private string _iosVersion = "";
        /// <summary>
        /// Built by CopyPhotoDbFromDevice from the database path; OpenConnection returns false
        /// while it is empty, so no query can run before a load.
        /// </summary>
        private string _connStr = "";
        /// <summary>
        /// Stays -1 until a camera-roll album passes through GetPhotoInfoByAlbumCount or
        /// GetAlbumSql, which store that album's key here. The Bursts virtual album is only counted
        /// or listed once this is no longer -1, so the camera roll has to be requested first on the
        /// same instance.
        /// </summary>
        private int _cameraBurstKey = -1;//camera burst id
        /// <summary>
        /// Albums offered to callers: device albums read by GetAlbumsInfo, followed by the built-in
        /// virtual albums it appends after them.
        /// </summary>
        private List<NewPhotoAlbum> _photoAlbumList = new List<NewPhotoAlbum>();
        /// <summary>
        /// Photo cache filled by ReadAllPhotoDetailedInfo. Album requests return these same objects
        /// rather than copies, so a change made to a photo while listing one album is seen from
        /// every album and from AllPhotos.
        /// </summary>
        private List<NewPhoto> _allPhotos = new List<NewPhoto>();
        /// <summary>
        /// Kept in step with AllPhotos: each new row adds its key here and its photo there, so
        /// position i of both lists describes the same asset. FindCacheNewPhotoItem uses that
        /// position and DeletePhotos removes from both lists to keep it.
        /// </summary>
        private List<int> _allPhotoKeys = new List<int>();
        /// <summary>
        /// Listing of one thumbnail directory, overwritten on each GetPhotoThumbnialPath call and
        /// read inside that call.
        /// </summary>
        List<IPhoneFileInfo> thumbnailFiles;
        /// <summary>
        /// Parsed device version. LoadDevicePhotoData and GetPhotoSql set it, and GetUUidResult
        /// reads its major number to pick the table name, which is why GetPhotoSql refreshes it
        /// before calling GetUUidResult.
        /// </summary>
        private Version currentVersion;
        /// <summary>
        /// Asset table used by queries built from this field: LoadDevicePhotoData sets ZASSET for
        /// major version 14 and later and ZGENERICASSET otherwise. Several older-version queries
        /// name ZGENERICASSET directly instead of using this field.
        /// </summary>
        private string assetTable = "ZGENERICASSET";
        #endregion
        /// <summary>
        /// Raised by CopyPhotoDbFromDevice with a fixed message text when the database model could
        /// not be obtained or the free-space check fails; nothing is raised when no handler is
        /// attached.
        /// </summary>
        public event PhotoDBErrorMsgHandler PhotoDBErrorMsgEvent;
        public delegate void PhotoDBErrorMsgHandler(string message);
        /// <summary>
        /// Raised by GetNewPhotoInfoByAlbum, only when its useEvent argument is true, once per
        /// photo found, with the running count 1, 2, 3 and so on, so a listener can report progress
        /// for that album.
        /// </summary>
        public event PhotoFromAlbumNumberHandler PhotoFromAlbumNumberEvent;
        public delegate void PhotoFromAlbumNumberHandler(NewPhotoAlbum photoAlbum,int albumPhotos);
        #region properties
        public List<NewPhotoAlbum> PhotoAlbumList
        {
            get { return _photoAlbumList; }
            set { _photoAlbumList = value; }
        }
        public List<NewPhoto> AllPhotos
        {
            get { return _allPhotos; }
            set { _allPhotos = value; }
        }
        public List<int> AllPhotoKeys
        {
            get { return _allPhotoKeys; }
            set { _allPhotoKeys = value; }
        }
        #endregion
        /// <summary>
        /// load device photo datas
        /// </summary>
        /// <param name="zentevan"></param>
        public void LoadDevicePhotoData(ZenteVan zentevan)
        {
            // Order matters here: the device, version and asset table are set before the database
            // copy so the connection string and every later query see them, and albums are read
            // before the photo cache is filled. A null device or an empty version returns before
            // anything is cleared, so the lists from an earlier load stay in place.
            if (zentevan == null)
            {
                return;
            }
            this._zentevan = zentevan;
            this._iosVersion = _zentevan.DeviceInfo.Version;
            if (string.IsNullOrEmpty(this._iosVersion))
            {
                LogMessager.WriteInfo("Get Device iOS Version Error.");
                return;
            }
            this.currentVersion = CommonTools.ConverStringToVersion(this._iosVersion);
            // Only the major number decides the table name: for example 14.0 or 15.1 give ZASSET,
            // while 13.7 gives ZGENERICASSET.
            if (currentVersion.Major >= 14)
            {
                this.assetTable = "ZASSET";
            }
            else
            {
                this.assetTable = "ZGENERICASSET";
            }
            // Clearing is needed because ReadAllPhotoDetailedInfo skips any key already in
            // AllPhotoKeys; without it a reload would keep the old photo objects and add only keys
            // it has not seen before.
            PhotoAlbumList.Clear();
            AllPhotos.Clear();
            AllPhotoKeys.Clear();
            CopyPhotoDbFromDevice();
            LogMessager.WriteInfo("LoadDevicePhotoData GetAlbumsInfo method.");
            GetAlbumsInfo();
            LogMessager.WriteInfo("LoadDevicePhotoData LoadAllPhoto method.");
            LoadAllPhoto();
        }
        /// <summary>
        /// Copy DataBase from Device 
        /// </summary>
        /// <returns></returns>
        private void CopyPhotoDbFromDevice()
        {
            // Only fetches a database when PhotoNativeDbPath is empty. PhotoUUIDTools supplies a
            // model whose LocalDBPath becomes the path; a failed free-space check raises the error
            // event but still keeps that path, while a null model raises the load error and leaves
            // the path empty. The connection string is rebuilt at the end in every case.
            LogMessager.WriteInfo("-----------------Start Copy Photo DataBase-------------------");
            if (string.IsNullOrEmpty(PhotoNativeDbPath))
            {
                PhotoUUIDTools uuidTools = PhotoUUIDTools.getInstence();
                DBPathModel dbModel = uuidTools.GetDataBaseObject(_zentevan);
                if (dbModel != null)
                {
                    PhotoNativeDbPath = dbModel.LocalDBPath;
                    if (!uuidTools.IsFreeSpace)
                    {
                        if (PhotoDBErrorMsgEvent != null)
                        {
                            PhotoDBErrorMsgEvent("Export_NoEnough_Space_Txt");
                        }
                    }
                }
                else
                {
                    if (PhotoDBErrorMsgEvent != null)
                    {
                        PhotoDBErrorMsgEvent("Load_PhotoDataBase");
                    }
                }
            }
            this._connStr = "Data Source=" + PhotoNativeDbPath + ";Version=3;";
            LogMessager.WriteInfo("PhotoDataBase Path:" + PhotoNativeDbPath);
        }
        /// <summary>
        /// get photo album info use new sql synatax
        /// </summary>
        public void GetAlbumsInfo()
        {
            // Reads album rows from ZGENERICALBUM into PhotoAlbumList, then appends a camera-roll
            // placeholder when needed and ten built-in albums. Errors in the database part are
            // logged and swallowed, so the built-in albums are still appended after a failed
            // query.
            if (string.IsNullOrEmpty(this._iosVersion))
            {
                return;
            }
            try
            {
                if (OpenConnection())
                {
                    Version currentVersion = CommonTools.ConverStringToVersion(this._iosVersion);
                    // Devices below 5.0.0 return from the whole method here, so they get neither
                    // device albums nor the built-in albums added after the try block.
                    if (currentVersion < new Version("5.0.0"))
                    {
                        LogMessager.WriteInfo("device ios version <5.0.0");
                        return;
                    }
                    // The table check is a LIKE substring match on sqlite_master, so any table
                    // whose name contains ZGENERICALBUM passes it.
                    if (this.CheckTableNameisExist("ZGENERICALBUM"))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(this._photoConnection))
                        {
                            bool queryResult = false;
                            SQLiteDataReader reder = null;
                            // From 7.0.0 the first attempt also selects the iCloud sharing owner
                            // columns. Earlier versions skip it, leaving queryResult false so the
                            // plain select below runs; an extended select that throws also lands
                            // there.
                            if (currentVersion >= new Version("7.0.0"))
                            {
                                cmd.CommandText = @"select Z_PK,ZKIND,ZCACHEDPHOTOSCOUNT,ZCACHEDVIDEOSCOUNT,ZTITLE,ZUUID,zcloudownerfirstname,
                                                zcloudownerlastname,zcloudownerfullname,zcloudownerhashedpersonid 
                                                FROM ZGENERICALBUM  
                                                where zkind in (1000,1500,1552,1505,2,1550)";
                                // CheckIOSVersion is true only above 7.1.2, so 7.1.2 gives false
                                // and 8.0 gives true; only then are albums with ZTRASHEDSTATE 1
                                // left out.
                                if (this.CheckIOSVersion())
                                {
                                    cmd.CommandText += " and ZTRASHEDSTATE!=1";
                                }
                                try
                                {
                                    reder = cmd.ExecuteReader();
                                    queryResult = true;
                                }
                                catch (Exception ex)
                                {
                                    queryResult = false;
                                    LogMessager.WriteInfo("GetAlbumsInfo Photo Exception:" + ex.Message);
                                }
                            }
                            // Fallback select without the owner columns. If this also throws,
                            // reder stays null and no device albums are read.
                            if (queryResult == false)
                            {
                                cmd.CommandText = "select Z_PK,ZKIND,ZCACHEDPHOTOSCOUNT,ZCACHEDVIDEOSCOUNT,ZTITLE,ZUUID FROM ZGENERICALBUM where zkind in (1000,1500,1552,1505,2,1550)";
                                try
                                {
                                    reder = cmd.ExecuteReader();
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo("GetAlbumsInfo Photo Exception:" + ex.Message);
                                    reder = null;
                                }
                            }
                            if (reder != null)
                            {
                                // The list is emptied only once a reader exists, so a failed query
                                // leaves whatever albums were already in the list before the
                                // built-ins are appended.
                                if (PhotoAlbumList != null && PhotoAlbumList.Count > 0)
                                {
                                    PhotoAlbumList.Clear();
                                }
                                while (reder.Read())
                                {
                                    NewPhotoAlbum photoAlbum = new NewPhotoAlbum();
                                    // A null or zero Z_PK becomes key 0, and such rows are
                                    // skipped, so no device album is stored with key 0.
                                    photoAlbum.Key = reder["Z_PK"] != DBNull.Value ? Convert.ToInt32(reder["Z_PK"]) : 0;
                                    if (photoAlbum.Key == 0)
                                    {
                                        LogMessager.WriteInfo("Read PhotoAlbum Is Error. Album Key Is 0.");
                                        continue;
                                    }
                                    string title = reder["ZTITLE"] != DBNull.Value ? (string)reder["ZTITLE"] : "";
                                    photoAlbum.AlbumKind = reder["ZKIND"] != DBNull.Value ? Convert.ToInt32(reder["ZKIND"]) : 0;
                                    // SetAlbumType maps ZKIND to the album type and title; for
                                    // example kind 1000 becomes CameraRoll titled Camera roll,
                                    // while a user album keeps its ZTITLE.
                                    this.SetAlbumType(photoAlbum, title);
                                    // CheckicloudShareInfo reads the owner columns by name. When
                                    // the fallback select was used those columns are absent; the
                                    // indexer then throws inside CheckicloudShareInfo, which logs
                                    // it and leaves the owner empty.
                                    if (new Version(this._iosVersion) >= new Version("7.0"))
                                    {
                                        CheckicloudShareInfo(photoAlbum, reder);
                                    }
                                    PhotoAlbumList.Add(photoAlbum);
                                }
                                reder.Close();
                                reder.Dispose();
                            }
                        }
                    }
                    CloseConnection();
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("GetAlbumsInfo failed,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }

            // If no row mapped to CameraRoll, a placeholder with key and kind 1000 is added. Its
            // positive key sends it down the same path as device albums in
            // GetPhotoInfoByAlbumCount and GetAlbumSql, where from iOS 10 the camera-roll query
            // does not use the key at all.
            NewPhotoAlbum cameraRoll = PhotoAlbumList.Find(p => p.AlbumType == AlbumTypeEnum.CameraRoll);
            if (cameraRoll == null)
            {
                cameraRoll = new NewPhotoAlbum();
                cameraRoll.AlbumType = AlbumTypeEnum.CameraRoll;
                cameraRoll.CustomerType = CustomerTypeEnum.Other;
                cameraRoll.Key = 1000;
                cameraRoll.AlbumKind = 1000;
                cameraRoll.IsDeviceAlbum = true;
                cameraRoll.Title = "CameraRoll";
                PhotoAlbumList.Add(cameraRoll);
            }
            // The built-in albums use negative keys from -20 to -110. GetPhotoInfoByAlbumCount and
            // GetAlbumSql send any negative key to the branch that filters by CustomerType, so
            // each built-in album needs a negative key and a matching CustomerType case in both
            // methods.
            NewPhotoAlbum videos = new NewPhotoAlbum();
            videos.AlbumType = AlbumTypeEnum.CustomerAlbum;
            videos.CustomerType = CustomerTypeEnum.PhotoVideo;
            videos.Key = -20;
            videos.AlbumKind = -20;
            videos.IsDeviceAlbum = true;
            videos.Title = "Videos";
            PhotoAlbumList.Add(videos);

            NewPhotoAlbum timelapse = new NewPhotoAlbum();
            timelapse.AlbumType = AlbumTypeEnum.CustomerAlbum;
            timelapse.CustomerType = CustomerTypeEnum.PhotoTimeLapse;
            timelapse.Key = -30;
            timelapse.AlbumKind = -30;
            timelapse.IsDeviceAlbum = true;
            timelapse.Title = "Time-lapse";
            PhotoAlbumList.Add(timelapse);

            NewPhotoAlbum Panoramas = new NewPhotoAlbum();
            Panoramas.AlbumType = AlbumTypeEnum.CustomerAlbum;
            Panoramas.CustomerType = CustomerTypeEnum.Panoramas;
            Panoramas.Key = -40;
            Panoramas.AlbumKind = -40;
            Panoramas.IsDeviceAlbum = true;
            Panoramas.Title = "Panoramas";
            PhotoAlbumList.Add(Panoramas);

            NewPhotoAlbum SlowMovie = new NewPhotoAlbum();
            SlowMovie.AlbumType = AlbumTypeEnum.CustomerAlbum;
            SlowMovie.CustomerType = CustomerTypeEnum.SlowMovie;
            SlowMovie.Key = -50;
            SlowMovie.AlbumKind = -50;
            SlowMovie.IsDeviceAlbum = true;
            SlowMovie.Title = "Slo-mo";
            PhotoAlbumList.Add(SlowMovie);

            // Live Photo
            NewPhotoAlbum albumCustomsLivePhoto = new NewPhotoAlbum();
            albumCustomsLivePhoto.AlbumType = AlbumTypeEnum.CustomerAlbum;
            albumCustomsLivePhoto.CustomerType = CustomerTypeEnum.LivePhoto;
            albumCustomsLivePhoto.Key = -70;
            albumCustomsLivePhoto.AlbumKind = -70;
            albumCustomsLivePhoto.IsDeviceAlbum = true;
            albumCustomsLivePhoto.Title = "LivePhoto";
            PhotoAlbumList.Add(albumCustomsLivePhoto);
            // Bursts
            NewPhotoAlbum burstPhoto = new NewPhotoAlbum();
            burstPhoto.AlbumType = AlbumTypeEnum.CustomerAlbum;
            burstPhoto.CustomerType = CustomerTypeEnum.Burst;
            burstPhoto.Key = -60;
            burstPhoto.AlbumKind = -60;
            burstPhoto.IsDeviceAlbum = true;
            burstPhoto.Title = "Bursts";
            PhotoAlbumList.Add(burstPhoto);


            // Screenshot
            NewPhotoAlbum albumScreenshot = new NewPhotoAlbum();
            albumScreenshot.AlbumType = AlbumTypeEnum.CustomerAlbum;
            albumScreenshot.CustomerType = CustomerTypeEnum.Screenshot;
            albumScreenshot.Key = -80;
            albumScreenshot.AlbumKind = -80;
            albumScreenshot.IsDeviceAlbum = true;
            albumScreenshot.Title = "Screenshot";
            PhotoAlbumList.Add(albumScreenshot);

            // Selfies
            NewPhotoAlbum albumCustomsSelfies = new NewPhotoAlbum();
            albumCustomsSelfies.AlbumType = AlbumTypeEnum.CustomerAlbum;
            albumCustomsSelfies.CustomerType = CustomerTypeEnum.Selfies;
            albumCustomsSelfies.Key = -90;
            albumCustomsSelfies.AlbumKind = -90;
            albumCustomsSelfies.IsDeviceAlbum = true;
            albumCustomsSelfies.Title = "Selfies";
            PhotoAlbumList.Add(albumCustomsSelfies);

            // Location
            NewPhotoAlbum albumCustomsLocation = new NewPhotoAlbum();
            albumCustomsLocation.AlbumType = AlbumTypeEnum.CustomerAlbum;
            albumCustomsLocation.CustomerType = CustomerTypeEnum.Location;
            albumCustomsLocation.Key = -100;
            albumCustomsLocation.AlbumKind = -100;
            albumCustomsLocation.IsDeviceAlbum = true;
            albumCustomsLocation.Title = "Location";
            PhotoAlbumList.Add(albumCustomsLocation);

            // Favorite
            NewPhotoAlbum favroitePhoto = new NewPhotoAlbum();
            favroitePhoto.AlbumType = AlbumTypeEnum.CustomerAlbum;
            favroitePhoto.CustomerType = CustomerTypeEnum.Favorite;
            favroitePhoto.Key = -110;
            favroitePhoto.AlbumKind = -110;
            favroitePhoto.IsDeviceAlbum = true;
            favroitePhoto.Title = "Favorite";
            PhotoAlbumList.Add(favroitePhoto);
        }
        /// <summary>
        /// Get Photo Info By Album
        /// </summary>
        /// <param name="photoAlbum"></param>
        /// <returns></returns>
        public int GetPhotoInfoByAlbumCount(NewPhotoAlbum photoAlbum)
        {
            // Returns how many assets belong to an album, or 0 when the connection cannot be
            // opened, no query applies to the album, or a query fails. This first part only
            // chooses a membership query by iOS version; whether it runs depends on the key checks
            // further down.
            Version currentVersion = CommonTools.ConverStringToVersion(this._iosVersion);
            int count = 0;
            if (this.OpenConnection())
            {
                string sql = "";
                try
                {
                    // Versions 5 to 7 link albums to assets through differently named many-to-many
                    // tables; each subquery selects the asset keys whose album column equals
                    // @albumKey.
                    if (currentVersion >= new Version("5.0.0") && currentVersion < new Version("6.0.0"))
                    {
                        sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK 
                                where a.Z_PK IN(select Z_11ASSETS FROM Z_6ASSETS WHERE Z_6ALBUMS=@albumKey)
                                AND ZDIRECTORY IS NOT NULL AND a.ZFILENAME IS NOT NULL order by ZDATECREATED";
                    }
                    else if (currentVersion >= new Version("6.0.0") && currentVersion < new Version("7.0.0"))
                    {
                        sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK 
                                where a.Z_PK IN(select Z_14ASSETS FROM Z_8ASSETS WHERE Z_8ALBUMS=@albumKey)
                                AND ZDIRECTORY IS NOT NULL AND a.ZFILENAME IS NOT NULL order by ZDATECREATED";
                    }
                    else if (currentVersion >= new Version("7.0.0") && currentVersion < new Version("8.0.0"))
                    {
                        sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where a.Z_PK IN(select Z_17ASSETS FROM Z_11ASSETS WHERE Z_11ALBUMS=@albumKey) 
                                AND ZDIRECTORY IS NOT NULL AND a.ZFILENAME IS NOT NULL order by ZDATECREATED";
                    }
                    else if (currentVersion >= new Version("8.0.0") && currentVersion < new Version("9.0.0"))
                    {
                        // iOS 8 changes link tables at 8.2: for example 8.3 is greater than 8.2.0
                        // and uses Z_17ASSETS, while 8.2.0, and 8.2 which System.Version orders
                        // below 8.2.0, use Z_16ASSETS.
                        Version version2 = new Version("8.2.0");
                        Version deviceVersion = new Version(_zentevan.DeviceInfo.Version);
                        string querySubSql = "";
                        if (deviceVersion > version2)
                        {
                            querySubSql = @"select Z_24ASSETS FROM Z_17ASSETS WHERE Z_17ALBUMS=@albumKey";
                        }
                        else
                        {
                            querySubSql = @"select Z_23ASSETS FROM Z_16ASSETS WHERE Z_16ALBUMS=@albumKey";
                        }
                        sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                AND ZDIRECTORY IS NOT NULL AND a.ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                        sql = String.Format(sql, querySubSql);
                    }
                    else if (currentVersion >= new Version("9.0.0") && currentVersion < new Version("10.0.0"))
                    {
                        string querySubSql = "";
                        // For iOS 9 the presence of a Z_15ASSETS table decides the link table;
                        // otherwise Z_16ASSETS is assumed without a check.
                        if (CheckTableNameisExist("Z_15ASSETS"))
                        {
                            querySubSql = @"select Z_22ASSETS FROM Z_15ASSETS WHERE Z_15ALBUMS=@albumKey";
                        }
                        else
                        {
                            querySubSql = @"select Z_23ASSETS FROM Z_16ASSETS WHERE Z_16ALBUMS=@albumKey";
                        }
                        sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                AND ZDIRECTORY IS NOT NULL AND a.ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                        sql = String.Format(sql, querySubSql);
                    }
                    else if (currentVersion >= new Version("10.0.0") && currentVersion < new Version("14.0.0"))
                    {
                        string querySubSql = "";
                        // The camera roll count on iOS 10 and later uses saved asset type 3 or 6
                        // and ZKIND 0, the same filter as GetAlbumSql.
                        if (photoAlbum.AlbumType == AlbumTypeEnum.CameraRoll)
                        {
                            sql = @"SELECT Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK WHERE a.ZKIND = 0 and (ZSAVEDASSETTYPE =3 OR ZSAVEDASSETTYPE=6) and ZTRASHEDSTATE!=1";
                        }
                        else
                        {
                            // The candidate link tables are probed in this order and the first one
                            // found wins. When none exists querySubSql stays empty and the
                            // formatted query has an empty IN list.
                            if (CheckTableNameisExist("Z_18ASSETS"))
                            {
                                querySubSql = @"select Z_25ASSETS FROM Z_18ASSETS WHERE Z_18ALBUMS=@albumKey";
                            }
                            else if (CheckTableNameisExist("Z_19ASSETS"))
                            {
                                querySubSql = @"select Z_26ASSETS FROM Z_19ASSETS WHERE Z_19ALBUMS=@albumKey";
                            }
                            else if (CheckTableNameisExist("Z_20ASSETS"))
                            {
                                querySubSql = @"SELECT Z_27ASSETS FROM Z_20ASSETS WHERE Z_20ALBUMS=@albumKey";
                            }
                            else if (CheckTableNameisExist("Z_23ASSETS"))
                            {
                                querySubSql = @"select Z_30ASSETS FROM Z_23ASSETS WHERE Z_23ALBUMS=@albumKey";
                            }
                            else if (CheckTableNameisExist("Z_25ASSETS"))
                            {
                                querySubSql = @"select Z_33ASSETS FROM Z_25ASSETS WHERE Z_25ALBUMS=@albumKey";
                            }
                            else if (CheckTableNameisExist("Z_26ASSETS"))
                            {
                                querySubSql = @"select Z_34ASSETS FROM Z_26ASSETS WHERE Z_26ALBUMS=@albumKey";
                            }
                            sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                AND ZDIRECTORY IS NOT NULL AND a.ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                            sql = String.Format(sql, querySubSql);
                        }
                    }
                    else if (currentVersion >= new Version("14.0.0"))
                    {
                        string querySubSql = "";
                        // iOS 14 and later read from ZASSET, and only the Z_26ASSETS link table is
                        // probed for albums other than the camera roll.
                        if (photoAlbum.AlbumType == AlbumTypeEnum.CameraRoll)
                        {
                            sql = @"SELECT Count(a.Z_PK) FROM ZASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK WHERE a.ZKIND = 0 and (ZSAVEDASSETTYPE =3 OR ZSAVEDASSETTYPE=6) and ZTRASHEDSTATE!=1";
                        }
                        else
                        {
                            if (CheckTableNameisExist("Z_26ASSETS"))
                            {
                                querySubSql = @"select Z_3ASSETS FROM Z_26ASSETS WHERE Z_26ALBUMS=@albumKey";
                            }
                            sql = @"select Count(a.Z_PK) FROM ZASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                AND ZDIRECTORY IS NOT NULL AND a.ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                            sql = String.Format(sql, querySubSql);
                        }
                    }
                    // Albums with a positive key, other than the photo library, run the membership
                    // query with their key bound as albumKey. An album with key 0 and a kind other
                    // than 1552, such as the burst albums from GetPhotoBurstsAlbums, matches
                    // neither branch and counts 0.
                    if (photoAlbum.Key > 0 && photoAlbum.AlbumType != AlbumTypeEnum.PhotoLibrary)
                    {
                        if (currentVersion > new Version("4.0"))
                        {
                            try
                            {
                                if (!String.IsNullOrEmpty(sql))
                                {
                                    using (SQLiteCommand query = new SQLiteCommand(sql, this._photoConnection))
                                    {
                                        if (photoAlbum.AlbumType == AlbumTypeEnum.CameraRoll)
                                        {
                                            // Remembering the camera-roll key here is what later
                                            // lets the Bursts album be counted and listed.
                                            this._cameraBurstKey = photoAlbum.Key;
                                        }
                                        query.Parameters.AddWithValue("albumKey", photoAlbum.Key);
                                        object result = query.ExecuteScalar();
                                        // A COUNT without GROUP BY yields one row, so the scalar
                                        // is normally the count itself; a null result becomes 0.
                                        count = result != null ? Convert.ToInt32(result) : 0;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogMessager.WriteInfo("Read PhotoAlbum Exception:" + ex.Message);
                            }
                        }
                        else
                        {
                            LogMessager.WriteInfo("Cannot Read <5.0 ios Device!");
                        }
                    }
                    else if (photoAlbum.Key < 0 || photoAlbum.AlbumKind == 1552)
                    {
                        // Negative keys and the photo-library kind 1552 land here. The photo
                        // library counts assets with ZSAVEDASSETTYPE 256 from assetTable.
                        if (photoAlbum.AlbumType == AlbumTypeEnum.PhotoLibrary)
                        {
                            sql = "select Count(a.Z_PK) FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where a.ZSAVEDASSETTYPE=256 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED";
                        }
                        else if (photoAlbum.AlbumType == AlbumTypeEnum.CustomerAlbum)
                        {
                            // Clearing sql drops the membership query built above for every
                            // built-in album except Bursts, so each type below must set its own
                            // query; a type whose version condition fails keeps an empty query and
                            // counts 0.
                            if (photoAlbum.CustomerType != CustomerTypeEnum.Burst)
                            {
                                sql = "";
                            }
                            if (photoAlbum.CustomerType == CustomerTypeEnum.PhotoVideo)
                            {
                                sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL and zsavedassettype!=4 and ZFILENAME IS NOT NULL order by ZDATECREATED";
                                // Videos are ZKIND 1 assets excluding saved asset type 4. From 9.0
                                // the query also drops trashed items using assetTable; 8.x uses
                                // ZGENERICASSET with the same filter; below 8 the first,
                                // unfiltered query stays.
                                if (currentVersion >= new Version("9.0.0"))
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND a.ztrasheddate is null and zsavedassettype!=4 and ZFILENAME IS NOT NULL order by ZDATECREATED";
                                }
                                else if (currentVersion >= new Version("8.0.0"))
                                {
                                    sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND a.ztrasheddate is null and zsavedassettype!=4 and ZFILENAME IS NOT NULL order by ZDATECREATED";
                                }

                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.Panoramas)
                            {
                                // Panoramas are ZKINDSUBTYPE 1. 7.x has no trashed-state filter,
                                // 9.0 and later use assetTable, and 8.x falls to the third case;
                                // below 7.0 no query is set and the count is 0.
                                if (currentVersion < new Version("8.0.0") && currentVersion >= new Version("7.0.0"))
                                {
                                    sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKINDSUBTYPE=1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED";
                                }
                                else if (currentVersion >= new Version("9.0.0"))
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKINDSUBTYPE=1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND ZTRASHEDSTATE=0 order by ZDATECREATED";
                                }
                                else if (new Version(this._iosVersion) >= new Version("8.0.0"))
                                {
                                    sql = @"select Count(a.Z_PK) FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKINDSUBTYPE=1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND ZTRASHEDSTATE=0 order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.PhotoTimeLapse)
                            {
                                // Time-lapse (subtype 102) and, below, slow-motion (subtype 101)
                                // counts need major version 8 or higher; older devices count 0.
                                if (currentVersion.Major > 7)
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=102 order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.SlowMovie)
                            {
                                if (currentVersion.Major > 7)
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=101 order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.LivePhoto)
                            {
                                // Live photos (subtype 2) are counted from 9.0; older devices
                                // leave sql empty and count 0.
                                if (currentVersion >= new Version("9.0.0"))
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=2 order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.Screenshot)
                            {
                                // Screenshots (subtype 10) and, below, selfies (attribute
                                // ZCAMERACAPTUREDEVICE 1) are counted from 9.3.0.
                                if (currentVersion >= new Version("9.3.0"))
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=10 order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.Selfies)
                            {
                                if (currentVersion >= new Version("9.3.0"))
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and b.ZCAMERACAPTUREDEVICE = 1 order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.Favorite)
                            {
                                if (currentVersion.Major > 7)
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and a.zfavorite = 1 order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.Location)
                            {
                                if (currentVersion >= new Version("10.0.0"))
                                {
                                    sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and b.ZREVERSELOCATIONDATA not null order by ZDATECREATED";
                                }
                            }
                            else if (photoAlbum.CustomerType == CustomerTypeEnum.Burst && new Version(this._iosVersion) > new Version("7.0"))
                            {
                                // Bursts count frames with pick type 2 or 20 that are neither
                                // trashed nor carry a trashed date. This branch runs its own
                                // command, needs _cameraBurstKey to be set and a version above
                                // 7.0, and is skipped by the general block below so it does not
                                // run twice.
                                if (_cameraBurstKey != -1)
                                {
                                    try
                                    {
                                        sql = "select Count(a.Z_PK) FROM " + assetTable + @"  as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where (a.ZAVALANCHEPICKTYPE=2 OR a.ZAVALANCHEPICKTYPE=20) AND a.ZTRASHEDDATE IS NULL AND a.ZTRASHEDSTATE=0 order by a.ZDATECREATED";
                                        using (SQLiteCommand query = new SQLiteCommand(sql, this._photoConnection))
                                        {
                                            object result = query.ExecuteScalar();
                                            count = result != null ? Convert.ToInt32(result) : 0;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogMessager.WriteInfo("Read PhotoAlbum Exception:" + ex.Message);
                                    }
                                }
                            }
                        }
                        // Runs the per-type query for every built-in album except Bursts, which
                        // counted itself above.
                        if (!String.IsNullOrEmpty(sql) && photoAlbum.CustomerType != CustomerTypeEnum.Burst)
                        {
                            using (SQLiteCommand query = new SQLiteCommand(sql, this._photoConnection))
                            {
                                object result = query.ExecuteScalar();
                                count = result != null ? Convert.ToInt32(result) : 0;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.ToString());
                }
                finally
                {
                    // The finally block closes the shared connection even after an error, so the
                    // next caller reopens it through OpenConnection.
                    this.CloseConnection();
                }
            }
            return count;
        }
        /// <summary>
        /// get photo albums
        /// </summary>
        /// <returns></returns>
        public List<NewPhoto> GetPhotoInfoByAlbum(NewPhotoAlbum photoAlbum)
        {
            // Same as GetNewPhotoInfoByAlbum without progress events: returns the cached photo
            // objects for the album's member keys, or null when there are none.
            return GetNewPhotoInfoByAlbum(photoAlbum);
        }
        bool CheckCloudMaster()
        {
            // Checks whether the CREATE statement of the asset table mentions ZMASTER. Callers
            // then select a.ZMASTER when it does and b.ZCLOUDMASTER from the attributes table
            // otherwise, and the readers pick the matching cloud lookup. It uses the connection as
            // it is and does not open it.
            string checkSql = @"select name from sqlite_master where name = '"+ this.assetTable + "' and sql like '%ZMASTER%'";
            using (SQLiteCommand cloudMasterQuery = new SQLiteCommand(this._photoConnection))
            {
                cloudMasterQuery.CommandText = checkSql;
                object cloudMasterReader = cloudMasterQuery.ExecuteScalar();
                if (cloudMasterReader == null)
                {
                    return false;
                }
                return true;
            }
        }
        public List<NewPhoto> GetPhotoInfoByPhotoBurstsAlbum(NewPhotoAlbum photoAlbum)
        {
            // Lists the frames of one burst, matched by the album's PhotoBurstsID against
            // ZAVALANCHEUUID and ordered by creation date. Returns an empty list when the
            // connection cannot be opened or the query fails.
            string querySql = "";
            List<NewPhoto> thumbnails = new List<NewPhoto>();
            if (this.OpenConnection())
            {
                // From 9.0.0 the cloud column follows CheckCloudMaster and the table follows
                // assetTable; earlier versions read b.ZCLOUDMASTER from ZGENERICASSET.
                if (new Version(this._iosVersion) >= new Version("9.0.0"))
                {
                    string zmaster = "";
                    if (CheckCloudMaster())
                    {
                        zmaster = "a.ZMASTER";
                    }
                    else
                    {
                        zmaster = "b.ZCLOUDMASTER";
                    }
                    querySql = "select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME,ZAVALANCHEUUID,a.ZKINDSUBTYPE,b.ZORIGINALFILENAME,a.ZDURATION,a.ZCLOUDLOCALSTATE," + zmaster + " FROM " + this.assetTable + " as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where (a.ZAVALANCHEPICKTYPE=2 OR a.ZAVALANCHEPICKTYPE=20 OR ZAVALANCHEPICKTYPE=52) AND a.ZTRASHEDDATE IS NULL AND a.ZTRASHEDSTATE=0 AND a.ZAVALANCHEUUID= @burstId order by a.ZDATECREATED";
                }
                else
                {
                    querySql = "select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME,ZAVALANCHEUUID,a.ZKINDSUBTYPE,b.ZORIGINALFILENAME,a.ZDURATION,a.ZCLOUDLOCALSTATE,b.ZCLOUDMASTER FROM ZGENERICASSET as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where (a.ZAVALANCHEPICKTYPE=2 OR a.ZAVALANCHEPICKTYPE=20 OR ZAVALANCHEPICKTYPE=52) AND a.ZTRASHEDDATE IS NULL AND a.ZTRASHEDSTATE=0 AND a.ZAVALANCHEUUID= @burstId order by a.ZDATECREATED";

                }
                try
                {
                    using (SQLiteCommand query = new SQLiteCommand(this._photoConnection))
                    {
                        query.CommandText = querySql;
                        // A null burst id is bound as an empty string rather than as null.
                        query.Parameters.AddWithValue("burstId", photoAlbum.PhotoBurstsID ?? "");
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            // ReadPhotoDetailedInfo decides which optional columns to read from
                            // the SQL text passed in; an empty text makes every check false, so
                            // for burst frames the subtype, burst id and cloud fields are not
                            // read.
                            thumbnails = this.ReadPhotoDetailedInfo(photoAlbum, reader, true, "");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("query photoBursts error:" + ex.Message.ToString());
                }
            }
            // Closing runs whether or not the open succeeded; CloseConnection does nothing when no
            // connection object exists.
            this.CloseConnection();
            return thumbnails;
        }
        public int GetPhotoBurstsAlbumCount(NewPhotoAlbum photoAlbum)
        {
            // Counts the frames of one burst with the same pick-type and trash filter as the
            // listing query, reading ZGENERICASSET. Returns 0 when the connection cannot be opened
            // or the query fails.
            string querySql = "";
            int count = 0;
            if (this.OpenConnection())
            {
                querySql = "select Count(a.Z_PK) FROM ZGENERICASSET as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where (a.ZAVALANCHEPICKTYPE=2 OR a.ZAVALANCHEPICKTYPE=20 OR ZAVALANCHEPICKTYPE=52) AND a.ZTRASHEDDATE IS NULL AND a.ZTRASHEDSTATE=0 AND a.ZAVALANCHEUUID= @burstId order by a.ZDATECREATED";
                try
                {
                    using (SQLiteCommand query = new SQLiteCommand(this._photoConnection))
                    {
                        query.CommandText = querySql;
                        query.Parameters.AddWithValue("burstId", photoAlbum.PhotoBurstsID ?? "");
                        object result = query.ExecuteScalar();
                        count = result != null ? Convert.ToInt32(result) : 0;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("query photoBursts error:" + ex.Message.ToString());
                }
            }
            this.CloseConnection();
            return count;
        }
        #region private 
        /// <summary>
        /// check DataBase the Table is exists
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private bool CheckTableNameisExist(string tableName)
        {
            // Returns true when sqlite_master has a table whose name contains tableName, since the
            // pattern is wrapped in % wildcards and SQLite's LIKE ignores ASCII case by default.
            // ZSIDECARFILE also needs at least one row, so an empty sidecar table counts as
            // missing. The connection is opened if closed and left open.
            bool result = false;
            StringBuilder queryString = new StringBuilder(@"SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%");
            queryString.Append(tableName);
            queryString.Append("%'");
            if (this._photoConnection.State == ConnectionState.Closed)
            {
                this.OpenConnection();
            }
            using (SQLiteCommand cmd = new SQLiteCommand(queryString.ToString(), this._photoConnection))
            {
                object resultTableName = cmd.ExecuteScalar();
                if (resultTableName != null)
                {
                    if (tableName == "ZSIDECARFILE")
                    {
                        using (SQLiteCommand cmd2 = new SQLiteCommand(string.Format("SELECT COUNT(*) as num FROM {0}", tableName), this._photoConnection))
                        {
                            resultTableName = cmd2.ExecuteScalar();
                            if (resultTableName != null && Convert.ToInt32(resultTableName) > 0)
                            {
                                result = true;
                            }
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// check DataBase the Field is exists
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private bool CheckTableFieldIsExist(string tableName, string fieldName)
        {
            // Reads the CREATE statement of the first table whose name contains tableName and
            // reports whether its lowercased text contains the lowercased field name, for example
            // ztrasheddate. Empty arguments or no matching table give false.
            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(tableName))
            {
                return false;
            }
            StringBuilder queryString = new StringBuilder(@"SELECT sql FROM sqlite_master WHERE type='table' and tbl_name like '%");
            queryString.Append(tableName);
            queryString.Append("%'");
            if (this._photoConnection.State == ConnectionState.Closed)
            {
                this.OpenConnection();
            }
            string sql = "";
            using (SQLiteCommand cmd = new SQLiteCommand(queryString.ToString(), this._photoConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        sql = (reader["sql"] != DBNull.Value) ? reader["sql"].ToString() : "";
                        // Only the first matching table's definition is examined; break stops
                        // after one row.
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(sql))
            {
                sql = sql.ToLower();
                if (sql.Contains(fieldName.ToLower()))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #region Read iOS5-7 Photo
        /// <summary>
        /// Read iOS5-iOS7 PhotoDetails 
        /// </summary>
        /// <param name="photoAlbum"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        private List<NewPhoto> ReadPhotoDetailedInfo(NewPhotoAlbum photoAlbum, SQLiteDataReader reader, bool IsExistUUID, string sqlText)
        {
            // Builds photo objects from a reader over one album's rows. The optional columns are
            // detected from the SQL text, not from the reader, so the text must be the query that
            // produced the reader for those fields to be read. Ordinals 0, 1 and 2 must be Z_PK,
            // ZDATECREATED and ZKIND.
            List<NewPhoto> newPhotos = new List<NewPhoto>();
            bool isExistZkindSubtype = CheckFieldIsExist("ZKINDSUBTYPE", sqlText);
            bool isExistAvalancheUUID = CheckFieldIsExist("ZAVALANCHEUUID", sqlText);
            bool isExistCloudLocalState = CheckFieldIsExist("ZCLOUDLOCALSTATE", sqlText);
            bool isExistCloudMaster = CheckFieldIsExist("ZCLOUDMASTER", sqlText);
            bool isExistiOS9Cloud = CheckFieldIsExist("ZMASTER", sqlText);

            int zkindsubtype = 0;
            Version sqlVersion = new Version(_iosVersion);
            while (reader.Read())
            {
                NewPhoto newPhoto = new NewPhoto();
                newPhoto.Key = reader.GetInt32(0);
                newPhoto.Directory = DBNull.Value == reader["ZDIRECTORY"] ? "" : reader["ZDIRECTORY"].ToString();
                byte[] uuidData = null;
                try
                {
                    // From 8.0 ZUUID is read as text and parsed as a GUID; earlier versions pass
                    // the blob bytes to the Guid constructor, which needs exactly 16 bytes. A
                    // value that does not convert throws, is logged, and leaves Uuid at its
                    // default.
                    if (sqlVersion >= new Version("8.0"))
                    {
                        string uuid = (reader["ZUUID"] != DBNull.Value) ? reader["ZUUID"].ToString() : null;
                        if (!string.IsNullOrEmpty(uuid))
                        {
                            newPhoto.Uuid = new Guid(uuid);
                        }
                    }
                    else
                    {
                        uuidData = reader["ZUUID"] != DBNull.Value ? (byte[])reader["ZUUID"] : null;
                        if (uuidData != null)
                        {
                            newPhoto.Uuid = uuidData == null ? new Guid() : new Guid(uuidData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read NewPhoto UUID Exception:" + ex.Message);
                }
                if (photoAlbum != null)
                {
                    newPhoto.AlbumKey = photoAlbum.Key;
                    newPhoto.AlbumTitle = photoAlbum.Title;
                    newPhoto.AlbumType = photoAlbum.AlbumType;
                }
                // GetDate runs under the static SqlLocker, so date conversions by this method
                // happen one at a time across threads and instances.
                lock (SqlLocker)
                {
                    decimal createDateTime = reader.GetDecimal(1);
                    newPhoto.CreateDate = createDateTime;
                    newPhoto.CreateTime = this.GetDate(newPhoto);
                }
                try
                {
                    // Ordinal 2 is ZKIND, where 1 marks a video. Play time is read only for the
                    // video, time-lapse and slow-motion albums, and a null or non-positive
                    // duration becomes 0. A Live Photo album then forces IsVideo true with type
                    // LivePhoto.
                    if (reader.GetInt32(2) == 1)
                    {
                        if (photoAlbum.CustomerType == CustomerTypeEnum.PhotoVideo || photoAlbum.CustomerType == CustomerTypeEnum.PhotoTimeLapse || photoAlbum.CustomerType == CustomerTypeEnum.SlowMovie)
                        {
                            double duration = reader["ZDURATION"] != DBNull.Value ? Convert.ToDouble(reader["ZDURATION"]) : 0;
                            newPhoto.PlayTime = duration > 0 ? duration : 0;
                        }
                        newPhoto.IsVideo = true;//is video
                        newPhoto.PhotoType = PhotoTypeEnum.Video;
                    }
                    else
                    {
                        newPhoto.IsVideo = false;
                        newPhoto.PhotoType = PhotoTypeEnum.Image;
                    }
                    if (photoAlbum.CustomerType == CustomerTypeEnum.LivePhoto)
                    {
                        newPhoto.IsVideo = true;
                        newPhoto.PhotoType = PhotoTypeEnum.LivePhoto;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read NewPhoto IsVideo Exception:" + ex.Message);
                }
                try
                {
                    if ((reader["ZSAVEDASSETTYPE"] != DBNull.Value ? Convert.ToInt32(reader["ZSAVEDASSETTYPE"]) : 0) == 6)
                    {
                        newPhoto.IsICloudPhoto = true;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read NewPhoto ZSAVEDASSETTYPE Exception:" + ex.Message);
                }
                zkindsubtype = 0;
                // From 7.0 a ZKINDSUBTYPE value overrides the type chosen above: 102 time-lapse,
                // 101 slow motion, 1 panorama, 2 live photo. Because this runs after the ZKIND
                // check, a subtype-1 row ends as a panorama image even when ZKIND had marked it as
                // a video.
                if (sqlVersion >= new Version("7.0"))
                {
                    try
                    {
                        if (isExistZkindSubtype)
                        {
                            object zkindsubtypeobject = reader["ZKINDSUBTYPE"];
                            zkindsubtype = zkindsubtypeobject == DBNull.Value ? 0 : Convert.ToInt32(zkindsubtypeobject);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Read ZKINDSUBTYPE Exception:" + ex.Message);
                    }
                    if (zkindsubtype == 102)
                    {
                        newPhoto.IsVideo = true;
                        newPhoto.PhotoType = PhotoTypeEnum.TimeLapse;
                    }
                    else if (zkindsubtype == 101)
                    {
                        newPhoto.IsVideo = true;
                        newPhoto.PhotoType = PhotoTypeEnum.SlowMov;
                    }
                    else if (zkindsubtype == 1)
                    {
                        newPhoto.IsVideo = false;
                        newPhoto.PhotoType = PhotoTypeEnum.Panoramas;
                    }
                    else if (zkindsubtype == 2)
                    {
                        newPhoto.IsVideo = false;
                        newPhoto.PhotoType = PhotoTypeEnum.LivePhoto;
                    }
                }
                if (zkindsubtype == 2)
                {
                    if (CheckTableNameisExist("ZSIDECARFILE"))
                    {
                        string sqlsidecarfile = "select ZFILENAME from ZSIDECARFILE where ZASSET=" + newPhoto.Key.ToString();
                        using (SQLiteCommand cmdsidecarfile = new SQLiteCommand(this._photoConnection))
                        {
                            cmdsidecarfile.CommandText = sqlsidecarfile;
                            using (SQLiteDataReader readersidecarfile = cmdsidecarfile.ExecuteReader())
                            {
                                while (readersidecarfile.Read())
                                {
                                    newPhoto.FileName = DBNull.Value == readersidecarfile["ZFILENAME"] ? "" : Tools.CorrectFileName(readersidecarfile["ZFILENAME"].ToString());
                                    break;
                                }
                            }
                        }
                    }
                }
                string filename = "";
                // Rows in a Live Photo album take the file name from a column named DirFILENAME,
                // so a query feeding such an album must select a column with that name; other
                // albums use ZFILENAME.
                if (photoAlbum.CustomerType == CustomerTypeEnum.LivePhoto)
                {
                    filename = DBNull.Value == reader["DirFILENAME"] ? "" : Tools.CorrectFileName(reader["DirFILENAME"].ToString());
                    newPhoto.FileName = filename;
                }
                else
                {
                    filename = DBNull.Value == reader["ZFILENAME"] ? "" : Tools.CorrectFileName(reader["ZFILENAME"].ToString());
                    newPhoto.FileName = filename;
                }
                newPhoto.FileName = filename;
                newPhoto.FileExtension = Tools.TryGetExtension(newPhoto.FileName);
                newPhoto.FileNameNoExtension = Tools.TryGetFileNameWithoutExtension(newPhoto.FileName);
                // Paths are built from directory and name: directory DCIM/100APPLE with name
                // IMG_0001.JPG gives /DCIM/100APPLE/IMG_0001.JPG and the thumbnail directory
                // /PhotoData/Thumbnails/V2/DCIM/100APPLE/IMG_0001.JPG.
                newPhoto.FilePath = "/" + newPhoto.Directory + "/" + filename;
                // A null width, height or size becomes 0, and a null original file name becomes a
                // single space, which gives an empty name without extension.
                newPhoto.OriginalWidth = reader["ZORIGINALWIDTH"] != DBNull.Value ? (long)reader["ZORIGINALWIDTH"] : 0;
                newPhoto.OriginalFileName = reader["ZORIGINALFILENAME"] != DBNull.Value ? reader["ZORIGINALFILENAME"].ToString() : " ";
                newPhoto.OrFileNameNoExtension = Tools.TryGetFileNameWithoutExtension(newPhoto.OriginalFileName);
                newPhoto.OriginalHeigth = reader["ZORIGINALHEIGHT"] != DBNull.Value ? (long)reader["ZORIGINALHEIGHT"] : 0;
                newPhoto.ThumbnailImageDirectory = "/PhotoData/Thumbnails/V2/" + newPhoto.Directory + "/" + filename;
                newPhoto.FileSize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? (long)reader["ZORIGINALFILESIZE"] : 0;
                if (isExistAvalancheUUID)
                {
                    try
                    {
                        newPhoto.ZAVALANCHEUUID = reader["ZAVALANCHEUUID"] != DBNull.Value ? reader["ZAVALANCHEUUID"].ToString() : "";
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Read ZAVALANCHEUUID Exception:" + ex.Message);
                    }
                }
                // Assets whose ZCLOUDLOCALSTATE is 1 get candidate local cloud paths: through the
                // ZCLOUDMASTER table when that column was selected, otherwise through
                // ZCLOUDRESOURCE when ZMASTER was selected.
                if (isExistCloudLocalState)
                {
                    try
                    {
                        newPhoto.CloudLocalState = reader["ZCLOUDLOCALSTATE"] != DBNull.Value ? Convert.ToInt32(reader["ZCLOUDLOCALSTATE"]) : 0;
                        if (newPhoto.CloudLocalState == 1)
                        {
                            if (isExistCloudMaster)
                            {
                                int cloudmaster = reader["ZCLOUDMASTER"] != DBNull.Value ? Convert.ToInt32(reader["ZCLOUDMASTER"]) : 0;
                                if (cloudmaster > 0)
                                {
                                    string cloudLoaclPath = GetCloudLoaclPath(cloudmaster);
                                    if (!string.IsNullOrEmpty(cloudLoaclPath))
                                    {
                                        List<string> cloudLoaclPaths = new List<string>();
                                        cloudLoaclPaths.Add(cloudLoaclPath);
                                        newPhoto.CloudLocalPaths = cloudLoaclPaths;
                                    }
                                }
                            }
                            else if (isExistiOS9Cloud)
                            {
                                int cloudmaster = reader["ZMASTER"] != DBNull.Value ? Convert.ToInt32(reader["ZMASTER"]) : 0;
                                if (cloudmaster > 0)
                                {
                                    newPhoto.CloudLocalPaths = GetiOS9CloudLocalPath(cloudmaster);
                                }
                            }
                            // When the file at FilePath is not on the device, the first candidate
                            // that exists replaces it. The name and extension fields are updated
                            // only when that candidate's extension differs; a matching extension
                            // keeps the old file name with the new path.
                            if (this._zentevan != null)
                            {
                                IPhone phone = _zentevan.iPhoneObject;
                                if (phone != null && !phone.ItemExists(newPhoto.FilePath))
                                {
                                    if (newPhoto.CloudLocalPaths != null && newPhoto.CloudLocalPaths.Count > 0)
                                    {
                                        foreach (string item in newPhoto.CloudLocalPaths)
                                        {
                                            if (item != newPhoto.FilePath && phone.ItemExists(item))
                                            {
                                                newPhoto.FilePath = item;
                                                string extension = Tools.TryGetExtension(newPhoto.FilePath);
                                                if (newPhoto.FileExtension.Equals(extension))
                                                {
                                                    break;
                                                }
                                                newPhoto.FileExtension = extension;
                                                newPhoto.FileName = Tools.TryGetFileName(newPhoto.FilePath);
                                                newPhoto.FileNameNoExtension = Tools.TryGetFileNameWithoutExtension(newPhoto.FileName);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Read ZKINDSUBTYPE Exception:" + ex.Message);
                    }

                }
                // Thumbnail and edit paths are looked up on the device for each row here, at least
                // one directory listing per photo; ReadAllPhotoDetailedInfo leaves this to
                // GetNewPhotoInfoByAlbum instead.
                GetPhotoThumbnialPath(newPhoto);
                GetPhotoMutationsPath(newPhoto);
                newPhotos.Add(newPhoto);
            }
            return newPhotos;
        }

        /// <summary>
        /// Get Single Photo ThumbnailPath
        /// </summary>
        /// <param name="photoItem"></param>
        private void GetPhotoThumbnialPath(NewPhoto photoItem)
        {
            // Sets ThumFilePath to the largest file in the photo's thumbnail directory on the
            // device; with no device nothing changes.
            if (_zentevan != null)
            {
                IPhone phone = _zentevan.iPhoneObject;
                try
                {
                    thumbnailFiles = phone.GetItemsInDirectory(photoItem.ThumbnailImageDirectory, DirectoryItems.Files);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("ReadSingleThumbnailsDirectory:GetItemsInDirectory Error. Exception:" + ex.Message);
                }
                if (thumbnailFiles != null && thumbnailFiles.Count > 0)
                {
                    IPhoneFileInfo fileInfo = null;
                    // A single file is taken directly; with several, the largest Size wins, for
                    // example sizes 12000, 48000 and 30000 pick the 48000-byte file, and on equal
                    // sizes Find returns the first one listed.
                    if (thumbnailFiles.Count == 1)
                    {
                        fileInfo = this.thumbnailFiles.First();
                    }
                    else
                    {
                        long theSize = thumbnailFiles.Max(t => t.Size);
                        fileInfo = this.thumbnailFiles.Find(t => t.Size == theSize);
                    }
                    if (fileInfo != null)
                    {
                        photoItem.ThumFilePath = fileInfo.Path;
                    }
                }
                else
                {
                    // When the listing is null or empty, the path falls back to a fixed file name,
                    // 1020.JPG, inside that directory, without checking that it exists.
                    photoItem.ThumFilePath = photoItem.ThumbnailImageDirectory + "/1020.JPG";
                }
            }
        }
        /// <summary>
        /// Get Photo Mutations(AdjustmentsList) Path
        /// </summary>
        /// <param name="photoItem"></param>
        private void GetPhotoMutationsPath(NewPhoto photoItem)
        {
            // Fills AdjustmentsList with edited versions found under /PhotoData/Mutations for a
            // still image or live photo. Plain videos, a missing device or an empty path return
            // before the list is created and leave AdjustmentsList as it was.
            if (photoItem == null || _zentevan == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(photoItem.FilePath))
            {
                return;
            }
            if (photoItem.IsVideo && photoItem.PhotoType != PhotoTypeEnum.LivePhoto)
            {
                return;
            }
            // From here on AdjustmentsList is non-null even if nothing is found;
            // GetNewPhotoInfoByAlbum tests it for null to decide whether to search, so a cached
            // photo is normally searched once.
            photoItem.AdjustmentsList = new List<string>();
            string mutationsDir = "/PhotoData/Mutations";
            string extension = Path.GetExtension(photoItem.FilePath);
            if (string.IsNullOrEmpty(extension))
            {
                return;
            }
            // The mutations directory mirrors the photo's path without extension:
            // /DCIM/100APPLE/IMG_0001.JPG gives /PhotoData/Mutations/DCIM/100APPLE/IMG_0001. For a
            // live photo only the upper-case text .MOV is removed.
            string fileNameNoExtension = photoItem.FilePath.Replace(extension, "");
            if (photoItem.PhotoType == PhotoTypeEnum.LivePhoto)
            {
                fileNameNoExtension = photoItem.FilePath.Replace(".MOV", "");
            }
            string path = mutationsDir + fileNameNoExtension;
            IPhone phone = _zentevan.iPhoneObject;
            if (phone == null)
            {
                return;
            }
            List<string> filePaths = new List<string>();
            // GetItemPaths fills filePaths from the device for that directory; a null or empty
            // result leaves AdjustmentsList empty.
            phone.GetItemPaths(path, ref filePaths);
            if (filePaths != null && filePaths.Count > 0)
            {
                string LivePhotoName = "";
                foreach (string item in filePaths)
                {
                    string itemLower = item.ToLower();
                    // Still images keep every listed path containing .jpg, .png or .gif, compared
                    // in lower case.
                    if (photoItem.PhotoType != PhotoTypeEnum.LivePhoto)
                    {
                        if (itemLower.Contains(".jpg") || itemLower.Contains(".png") || itemLower.Contains(".gif"))
                        {
                            photoItem.AdjustmentsList.Add(item);
                        }
                    }
                    else
                    {
                        // For live photos each .mov path is kept, followed by the first listed
                        // non-.mov path whose lower-cased text contains that movie's base name and
                        // which exists on the device.
                        if (itemLower.Contains(".mov"))
                        {
                            LivePhotoName = Path.GetFileNameWithoutExtension(itemLower);
                            photoItem.AdjustmentsList.Add(item);
                            if (!string.IsNullOrEmpty(LivePhotoName))
                            {
                                string thumbnailPath = filePaths.FirstOrDefault(p => p.ToLower().Contains(LivePhotoName) && !p.ToLower().Contains(".mov"));
                                if (!string.IsNullOrEmpty(thumbnailPath))
                                {
                                    if (phone.ItemExists(thumbnailPath))
                                    {
                                        photoItem.AdjustmentsList.Add(thumbnailPath);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // When the first adjustment has a different extension, FileName takes that extension:
            // FileName IMG_0001.HEIC with first adjustment .../x.jpg becomes IMG_0001.jpg, while
            // FilePath stays unchanged.
            if (photoItem.AdjustmentsList != null && photoItem.AdjustmentsList.Count > 0)
            {
                string filePath = photoItem.AdjustmentsList.First();
                if (filePath != null && !filePath.EndsWith(extension))
                {
                    photoItem.FileName = photoItem.FileName.Replace(extension, Path.GetExtension(filePath));
                }
            }
        }
        private string GetCloudLoaclPath(int cloudmaster)
        {
            // Builds the cached cloud file path for a ZCLOUDMASTER row from its GUID and type
            // identifier. Returns an empty string when the row is missing or either value, or the
            // derived format, is empty; only the first row is used.
            string dir = "";
            if (this._photoConnection.State == ConnectionState.Closed)
            {
                this.OpenConnection();
            }
            using (SQLiteCommand query2 = new SQLiteCommand(this._photoConnection))
            {
                query2.CommandText = @"SELECT ZCLOUDMASTERGUID,ZUNIFORMTYPEIDENTIFIER FROM ZCLOUDMASTER where z_pk=@z_pk";
                query2.Parameters.AddWithValue("z_pk", cloudmaster);
                using (SQLiteDataReader reader = query2.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string ZCLOUDMASTERGUID = reader["ZCLOUDMASTERGUID"] != DBNull.Value ? reader["ZCLOUDMASTERGUID"].ToString() : "";
                        if (string.IsNullOrEmpty(ZCLOUDMASTERGUID))
                        {
                            break;
                        }
                        string ZUNIFORMTYPEIDENTIFIER = reader["ZUNIFORMTYPEIDENTIFIER"] != DBNull.Value ? reader["ZUNIFORMTYPEIDENTIFIER"].ToString() : "";
                        if (string.IsNullOrEmpty(ZUNIFORMTYPEIDENTIFIER))
                        {
                            break;
                        }
                        string fileformat = this.MatchPhotoFormat(ZUNIFORMTYPEIDENTIFIER);
                        if (string.IsNullOrEmpty(fileformat))
                        {
                            break;
                        }
                        // Slashes in the GUID become underscores and its first three characters
                        // name the subfolder: GUID AbC/xyz with type public.jpeg gives
                        // /PhotoData/CPL/storage/filecache/AbC/cplAbC_xyz.jpeg. A GUID shorter
                        // than three characters makes Substring throw, which the reading methods
                        // catch and log.
                        ZCLOUDMASTERGUID = ZCLOUDMASTERGUID.Replace("/", "_");
                        string dir2 = ZCLOUDMASTERGUID.Substring(0, 3);
                        dir = string.Format("/PhotoData/CPL/storage/filecache/{0}/cpl{1}.{2}", dir2, ZCLOUDMASTERGUID, fileformat);
                        break;
                    }
                }
            }
            return dir;
        }
        private List<string> GetiOS9CloudLocalPath(int cloudmaster)
        {
            // Collects every non-empty ZFILEPATH of the ZCLOUDRESOURCE rows linked to the master
            // key, in the order read. The /var/mobile/Media prefix is removed so the paths match
            // the form used for FilePath, for example /var/mobile/Media/PhotoData/a.JPG becomes
            // /PhotoData/a.JPG.
            List<string> clouds = new List<string>();
            if (this._photoConnection.State == ConnectionState.Closed)
            {
                this.OpenConnection();
            }
            using (SQLiteCommand query2 = new SQLiteCommand(this._photoConnection))
            {
                query2.CommandText = @"SELECT ZFILEPATH FROM ZCLOUDRESOURCE WHERE ZCLOUDMASTER=@z_pk";
                query2.Parameters.AddWithValue("z_pk", cloudmaster);
                using (SQLiteDataReader reader = query2.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string ZFILEPATH = reader["ZFILEPATH"] != DBNull.Value ? reader["ZFILEPATH"].ToString() : "";
                        if (!string.IsNullOrEmpty(ZFILEPATH))
                        {
                            ZFILEPATH = ZFILEPATH.Replace("/var/mobile/Media", "");
                            clouds.Add(ZFILEPATH);
                        }
                    }
                }
            }
            return clouds;
        }
        private string MatchPhotoFormat(string identifier)
        {
            // Turns a uniform type identifier into a file extension: the QuickTime movie
            // identifier gives mov, otherwise the second dot-separated part is used, so
            // public.jpeg gives jpeg and a.b.c gives b; an identifier without a dot gives an empty
            // string.
            if (string.IsNullOrEmpty(identifier))
            {
                return "";
            }
            if (identifier == "com.apple.quicktime-movie")
            {
                return "mov";
            }
            string[] strs = identifier.Split('.');
            if (strs != null && strs.Count() > 1)
            {
                return strs[1];
            }
            return "";
        }
        public List<NewPhotoAlbum> GetPhotoBurstsAlbums()
        {
            // Builds one album per burst from the asset table. Nothing is returned unless the
            // table has a ZTRASHEDDATE column; errors are logged, the list built so far is
            // returned, and the connection is closed in every case.
            List<NewPhotoAlbum> albums = new List<NewPhotoAlbum>();
            try
            {
                if (this.OpenConnection() && CheckTableFieldIsExist(this.assetTable, "ZTRASHEDDATE"))
                {
                    using (SQLiteCommand query = new SQLiteCommand(_photoConnection))
                    {
                        // Every frame row of every burst comes back, with pick type 2, 20 or 52
                        // and no trashed date; duplicates are removed below by burst id, so the
                        // first row read for a burst sets that album's date title.
                        query.CommandText = "select ZAVALANCHEUUID,ZDATECREATED from " + this.assetTable + " where (ZAVALANCHEPICKTYPE=20 OR ZAVALANCHEPICKTYPE=2 OR ZAVALANCHEPICKTYPE=52) AND ZTRASHEDDATE IS NULL";
                        using (SQLiteDataReader reader = query.ExecuteReader())
                        {
                            int photoCount = 1;
                            int title = -4;
                            while (reader.Read())
                            {
                                NewPhotoAlbum photoAlbum = new NewPhotoAlbum();
                                photoAlbum.Key = 0;
                                photoAlbum.Title = "Burst ( Photos)";
                                photoAlbum.PhotoBurstsID = reader["ZAVALANCHEUUID"] != DBNull.Value ? reader["ZAVALANCHEUUID"].ToString() : "";
                                // ZDATECREATED is seconds from 2001-01-01, shown here from a base
                                // of 08:00 that day: 3600 seconds gives the title 2001-01-01
                                // 09:00.
                                DateTime orginal = new DateTime(2001, 1, 1, 8, 0, 0);
                                double time = reader.GetDouble(1);
                                DateTime dtcreated = orginal.AddSeconds(time);
                                string title2 = dtcreated.ToString("yyyy-MM-dd HH:mm");
                                photoAlbum.Title = title2;
                                // With title -4 and photoCount 1 every burst album gets AlbumKind
                                // -5, key 0 and IsDeviceAlbum true; SetAlbumType then takes its
                                // default case, making it a CustomerAlbum and keeping the date
                                // title.
                                photoAlbum.AlbumKind = title - photoCount;
                                photoAlbum.IsDeviceAlbum = true;
                                // Find scans the albums built so far, so a burst id seen before
                                // adds nothing.
                                if (albums.Find(p => p.PhotoBurstsID == photoAlbum.PhotoBurstsID) == null)
                                {
                                    SetAlbumType(photoAlbum, photoAlbum.Title);
                                    albums.Add(photoAlbum);
                                }
                            }
                        }
                    }
                    // A second pass counts each burst's frames with one reused command;
                    // Parameters.Clear removes the previous burst's id before the next is bound. A
                    // null count leaves PhotoCount unchanged.
                    using (SQLiteCommand querNum = new SQLiteCommand(_photoConnection))
                    {
                        for (int i = 0; i < albums.Count; i++)
                        {
                            querNum.CommandText = "SELECT COUNT(ZAVALANCHEUUID) as count FROM " + this.assetTable + " WHERE (ZAVALANCHEPICKTYPE=20 OR ZAVALANCHEPICKTYPE=2 OR ZAVALANCHEPICKTYPE=52) AND ZTRASHEDDATE IS NULL AND ZAVALANCHEUUID=@burstId";
                            querNum.Parameters.Clear();
                            querNum.Parameters.AddWithValue("burstId", albums[i].PhotoBurstsID ?? "");
                            using (SQLiteDataReader reader = querNum.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    if (DBNull.Value != reader["count"])
                                    {
                                        albums[i].PhotoCount = Convert.ToInt32(reader["count"]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (SQLiteException e)
            {
                LogMessager.WriteInfo("get photo Bursts albums error:" + e.Message.ToString());
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("get photo Bursts albums error:" + e.Message.ToString());
            }
            finally
            {
                this.CloseConnection();
            }
            return albums;
        }
        private bool CheckFieldIsExist(string fieldName, string checkText)
        {
            // Plain case-sensitive substring test on the query text, used to learn which optional
            // columns a query selected; for example a.ZKINDSUBTYPE in the text makes the
            // ZKINDSUBTYPE check true.
            if (checkText.Contains(fieldName))
            {
                return true;
            }
            return false;
        }
        #endregion
        #region New Read Device image and Convert to byte[]
        /// <summary>
        /// get device photo date 
        /// </summary>
        /// <returns></returns>
        public byte[] GetPhotoThumbnailData(string photoPath, string thumbPath, bool isPanoramas)
        {
            // Returns JPEG thumbnail bytes for a photo, preferring the device thumbnail file and
            // falling back to the photo file itself. Returns null with no device, when neither
            // file exists, when only a .mov file exists, or when reading or decoding fails.
            byte[] buffer = null;
            if (_zentevan != null)
            {
                IPhone phone = _zentevan.iPhoneObject;
                if (phone.ItemExists(thumbPath))
                {
                    try
                    {
                        using (Stream imageStream = new IPhoneFile(phone, thumbPath, OpenMode.Open))
                        {
                            if (imageStream != null && imageStream.Length > 0)
                            {
                                // The whole file is read into a buffer of the stream's length with
                                // one Read call before decoding.
                                byte[] data = new byte[imageStream.Length];
                                imageStream.Read(data, 0, data.Length);
                                buffer = GetThumbnailDataFromStream(data, isPanoramas);
                                data = null;
                            }
                        }
                    }
                    catch (IOException e)
                    {
                        LogMessager.WriteInfo("read device photo error" + e.ToString());
                    }
                }
                else if (phone.ItemExists(photoPath))
                {
                    try
                    {
                        // Movie files are not decoded: the lowercased path is tested for a mov
                        // ending, so an original IMG_0001.MOV yields null.
                        if (!photoPath.ToLower().EndsWith("mov"))
                        {
                            using (Stream imageStream = new IPhoneFile(phone, photoPath, OpenMode.Open))
                            {
                                if (imageStream != null && imageStream.Length > 0)
                                {
                                    byte[] data = new byte[imageStream.Length];
                                    imageStream.Read(data, 0, data.Length);
                                    buffer = GetThumbnailDataFromStream(data, isPanoramas);
                                    data = null;
                                }
                            }
                        }
                    }
                    catch (IOException e)
                    {
                        LogMessager.WriteInfo("get device file fail" + e.ToString());
                    }
                }
                else
                {
                    LogMessager.WriteInfo("file not exist" + photoPath);
                }
            }
            return buffer;
        }
        /// <summary>
        /// Get BitmapImage to byte[]
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public byte[] GetThumbnailDataFromStream(byte[] buffer, bool isPanoramas)
        {
            // Decodes the bytes at reduced size, then crops and re-encodes through
            // ConvertThumbnailImage. Setting only one decode dimension keeps the aspect ratio:
            // normal images are decoded 460 pixels wide, panoramas 140 pixels high. Any failure is
            // logged and gives null.
            byte[] thumbnial = null;
            BitmapImage bitmap = new BitmapImage();
            try
            {
                using (MemoryStream ms = new MemoryStream(buffer))
                {
                    bitmap.BeginInit();
                    bitmap.StreamSource = ms;
                    if (isPanoramas)
                    {
                        bitmap.DecodePixelHeight = 140;
                    }
                    else
                    {
                        bitmap.DecodePixelWidth = 460;
                    }
                    bitmap.EndInit();
                    bitmap.Freeze();
                    thumbnial = this.ConvertThumbnailImage(bitmap, isPanoramas);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Convert ThumbnailImage Exception:" + ex.Message);
            }
            return thumbnial;
        }
        /// <summary>
        /// BitmapImage to byte[]
        /// </summary>
        /// <param name="sourceBitmap"></param>
        /// <returns></returns>
        private byte[] ConvertThumbnailImage(BitmapImage sourceBitmap, bool isPanoramas)
        {
            // Cuts a centered region from the decoded bitmap and encodes it as JPEG. Landscape
            // non-panoramas and all portrait or square images get the largest centered square;
            // landscape panoramas get a centered strip at most 460 pixels wide at full height.
            Int32Rect cropArea = new Int32Rect();
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                if (isPanoramas)
                {
                    if (sourceBitmap.PixelWidth > 460)
                    {

                        // Example: a panorama decoded to 560 by 140 gives startX (560 - 460) / 2 =
                        // 50 and a 460 by 140 crop; a panorama 400 pixels wide keeps its full
                        // width from X 0.
                        double startX = (sourceBitmap.PixelWidth - 460) / 2;
                        cropArea.X = Convert.ToInt32(startX);
                        cropArea.Y = 0;
                        cropArea.Width = Convert.ToInt32(460);
                        cropArea.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
                    }
                    else
                    {
                        cropArea.X = 0;
                        cropArea.Y = 0;
                        cropArea.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                        cropArea.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
                    }
                }
                else
                {
                    // Example: a 4000 by 3000 photo decoded to 460 by 345 gives integer (460 -
                    // 345) / 2 = 57, so the 345 by 345 square starts at X 57.
                    double startX = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                    cropArea.X = Convert.ToInt32(startX);
                    cropArea.Y = 0;
                    cropArea.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                    cropArea.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
                }
            }
            else
            {
                // Portrait example: 460 by 613 gives (613 - 460) / 2 = 76, so the 460 by 460
                // square starts at Y 76. A square image gives offset 0 and the whole image.
                double startY = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                cropArea.X = 0;
                cropArea.Y = Convert.ToInt32(startY);
                cropArea.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                cropArea.Height = Convert.ToInt32(sourceBitmap.PixelWidth);

            }
            // Bytes per row of the cropped area: with a 32-bit pixel format a 345-pixel crop needs
            // 32 * 345 / 8 = 1380 bytes, and the buffer holds Height times that.
            int stride = sourceBitmap.Format.BitsPerPixel * cropArea.Width / 8;
            byte[] pixelData = new byte[cropArea.Height * stride];
            byte[] buffer = null;
            try
            {
                sourceBitmap.CopyPixels(cropArea, pixelData, stride, 0);
                if (pixelData == null || stride == 0)
                {
                    return null;
                }

                // The copied pixels are rebuilt at 96 DPI as Bgra32 and encoded with
                // JpegBitmapEncoder; any exception in copying or encoding is logged and gives
                // null.
                BitmapSource bitmapSource = BitmapSource.Create(cropArea.Width, cropArea.Height, 96, 96, PixelFormats.Bgra32, null, pixelData, stride);
                JpegBitmapEncoder bitmapEncoder = new JpegBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    bitmapEncoder.Save(memoryStream);
                    buffer = memoryStream.ToArray();
                }
                bitmapSource = null;
                bitmapEncoder = null;
                sourceBitmap = null;
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("get photo data error:" + e.ToString());
                buffer = null;
            }
            return buffer;
        }
        #endregion
        #region Common Function
        /// <summary>
        /// get photo size
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private long GetFileSize(string filePath)
        {
            // Size of a device file in bytes from IPhone.GetFileInfo, or 0 when there is no
            // device, the path is empty, the file system reports no such file, or no info comes
            // back.
            if (_zentevan == null)
            {
                return 0;
            }
            if (string.IsNullOrEmpty(filePath))
            {
                return 0;
            }
            if (_zentevan.FileSystem.FileExists(filePath))
            {
                IPhoneFileInfo info = _zentevan.iPhoneObject.GetFileInfo(filePath);
                if (info != null)
                {
                    return info.Size;
                }
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// get datetime
        /// </summary>
        /// <param name="newPhoto"></param>
        /// <returns></returns>
        private string GetDate(NewPhoto newPhoto)
        {
            // Converts ZDATECREATED, seconds since 2001-01-01 00:00, to device-local time text and
            // also stores the DateTime in CreateDateTime. A negative value returns the current PC
            // time text and leaves CreateDateTime unset; an exception, such as from a missing
            // device, returns an empty string.
            decimal dt = newPhoto.CreateDate;
            if (dt < 0)
            {
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            String result = "";
            try
            {
                long zone = _zentevan.DeviceInfo.TimeZoneOffsetFromUTC;
                DateTime orginal = new DateTime(2001, 1, 1, 0, 0, 0);
                // The device offset from UTC is added in seconds: 86400 seconds with an offset of
                // -18000 gives 2001-01-01 19:00:00.
                DateTime dtcreated = orginal.AddSeconds((double)dt + zone);
                newPhoto.CreateDateTime = dtcreated;
                result = dtcreated.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo(string.Format("Get Photo Date Exception:\r\n StackTrace:{0}\r\nMessage:{1}", e.StackTrace, e.Message));
            }
            return result;
        }

        private void SetAlbumType(NewPhotoAlbum photoAlbum, string title)
        {
            // Maps ZKIND to type and title: 1000 CameraRoll, 1500 PhotoStream and 1552
            // PhotoLibrary get fixed titles, 1501 only gets a title, 1505 PhotoShare and -4 keep
            // the given title. Every other kind becomes a CustomerAlbum with the given title, and
            // kind 2 is also marked as a device album.
            switch (photoAlbum.AlbumKind)
            {
                case 1000:
                    photoAlbum.AlbumType = AlbumTypeEnum.CameraRoll;
                    photoAlbum.Title = "Camera roll";
                    break;
                case 1500:
                    photoAlbum.AlbumType = AlbumTypeEnum.PhotoStream;
                    photoAlbum.Title = "Photo Stream";
                    break;
                case 1552:
                    photoAlbum.AlbumType = AlbumTypeEnum.PhotoLibrary;
                    photoAlbum.Title = "Photo Library";
                    break;
                case 1501:
                    photoAlbum.Title = "Wall Paper";
                    break;
                case 1505:
                    photoAlbum.AlbumType = AlbumTypeEnum.PhotoShare;
                    photoAlbum.Title = title;
                    break;
                case -4:
                    photoAlbum.Title = title;
                    break;
                default:
                    photoAlbum.AlbumType = AlbumTypeEnum.CustomerAlbum;
                    if (photoAlbum.AlbumKind == 2)
                    {
                        photoAlbum.IsDeviceAlbum = true;
                    }
                    photoAlbum.Title = title;
                    break;
            }
        }

        private void CheckicloudShareInfo(NewPhotoAlbum photoAlbum, SQLiteDataReader reader)
        {
            try
            {
                if (reader != null)
                {
                    // Owner name precedence: full name unless its text contains null in any case,
                    // then first and last joined by a space, then first alone, then last alone.
                    // The owner is stored only when non-empty, and a read error, such as a column
                    // missing from the fallback select, is logged.
                    string owner = "";
                    if (reader["zcloudownerfullname"] != DBNull.Value && !reader["zcloudownerfullname"].ToString().ToLower().Contains("null"))
                    {
                        owner = reader["zcloudownerfullname"].ToString();
                    }
                    else if (reader["zcloudownerfirstname"] != DBNull.Value)
                    {
                        if (reader["zcloudownerlastname"] != DBNull.Value)
                        {
                            owner = reader["zcloudownerfirstname"].ToString() + " " + reader["zcloudownerlastname"].ToString();
                        }
                        else
                        {
                            owner = reader["zcloudownerfirstname"].ToString();
                        }
                    }
                    else if (reader["zcloudownerlastname"] != DBNull.Value)
                    {
                        owner = reader["zcloudownerlastname"].ToString();
                    }
                    if (!string.IsNullOrEmpty(owner))
                    {
                        photoAlbum.iCloudShareOwner = owner;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Query iCloud Share Error, Message:" + ex.Message);
            }
        }
        #region Connection Operation
        /// <summary>
        /// Open DataBase Connection
        /// </summary>
        private bool OpenConnection()
        {
            // Creates the connection on first use from _connStr and opens it when not already
            // open, under a lock on the connection object. A failure is logged and drops the
            // connection object, so the next call builds a new one. Returns false when _connStr is
            // empty.
            bool isOpen = false;
            try
            {
                if (String.IsNullOrEmpty(this._connStr))
                {
                    return false;
                }
                if (this._photoConnection == null)
                {
                    this._photoConnection = new SQLiteConnection(_connStr);
                }
                lock (this._photoConnection)
                {
                    if (this._photoConnection.State != ConnectionState.Open)
                    {
                        this._photoConnection.Open();
                    }
                    isOpen = true;
                }
            }
            catch (Exception ex)
            {
                this._photoConnection = null;
                isOpen = false;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return isOpen;
        }
        /// <summary>
        /// Close DataBase Connection
        /// </summary>
        private void CloseConnection()
        {
            // Closes but keeps the connection object, so OpenConnection reopens the same instance;
            // close errors are only logged.
            if (this._photoConnection != null)
            {
                lock (this._photoConnection)
                {
                    try
                    {
                        this._photoConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Close Photo DataBase Exception:" + ex.Message);
                    }
                }
            }
        }
        #endregion
        #region Check Ios Version
        /// <summary>
        /// Check Ios Version
        /// </summary>
        private bool CheckIOSVersion()
        {
            // True only for a device version strictly above 7.1.2, read directly from the device
            // info rather than from _iosVersion.
            Version version = new Version("7.1.2");
            if (new Version(_zentevan.DeviceInfo.Version) > version)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        #endregion
        #endregion
        public void OnDisposable()
        {
            // Resets the instance to its unloaded state: path, connection string and version are
            // emptied and the connection reference dropped, so queries cannot open until
            // LoadDevicePhotoData runs again, which then also fetches the database anew.
            PhotoNativeDbPath = "";
            this._connStr = "";
            this._photoConnection = null;
            this._iosVersion = "";
            if (PhotoAlbumList != null)
            {
                PhotoAlbumList.Clear();
            }
            if (AllPhotos != null)
            {
                AllPhotos.Clear();
            }
            if (AllPhotoKeys != null)
            {
                AllPhotoKeys.Clear();
            }
        }
        #region
        public List<NewPhoto> GetPhotosByAlbum(int AlbumKey, AlbumTypeEnum albumType)
        {
            // Filters the cache by the AlbumKey and AlbumType stored on each photo; returns null
            // only when the cache list itself is null.
            if (AllPhotos == null)
            {
                return null;
            }
            return AllPhotos.FindAll(p => p.AlbumKey == AlbumKey && p.AlbumType == albumType);
        }
        public List<int> GetPhotoKeysByAlbum(int AlbumKey, AlbumTypeEnum albumType)
        {
            // Looks the album up by key in PhotoAlbumList and returns the keys of the photos
            // GetPhotoInfoByAlbum finds for it, in the same order. An unknown album or an album
            // without photos gives null, not an empty list.
            List<int> keys = null;
            NewPhotoAlbum album = PhotoAlbumList.Find(p => p.Key == AlbumKey);
            if (album == null)
            {
                return null;
            }
            List<NewPhoto> photos = GetPhotoInfoByAlbum(album);
            if (photos != null && photos.Count() > 0)
            {
                keys = new List<int>();
                foreach (NewPhoto item in photos)
                {
                    keys.Add(item.Key);
                }
            }
            return keys;
        }
        public void DeletePhotos(int PhotoId)
        {
            // Removes the photo from the cache and its key from AllPhotoKeys together, keeping
            // both lists aligned. The database copy is not touched, and an unknown key changes
            // nothing.
            NewPhoto photoInfo = AllPhotos.Find(p => p.Key == PhotoId);
            if (photoInfo != null)
            {
                AllPhotos.Remove(photoInfo);
                AllPhotoKeys.Remove(PhotoId);
            }
        }
        public void DeleteAlbums(int AlbumKey)
        {
            // Removes the album from PhotoAlbumList only; cached photos and the database stay as
            // they are.
            NewPhotoAlbum album = GetAlbum(AlbumKey);
            if (album != null)
            {
                PhotoAlbumList.Remove(album);
            }
            PhotoAlbumList.Remove(album);
        }
        public NewPhotoAlbum GetAlbum(int AlbumKey)
        {
            // First album with the given key, or null; built-in albums are found by their negative
            // keys.
            if (PhotoAlbumList == null)
            {
                return null;
            }
            return PhotoAlbumList.Find(p => p.Key == AlbumKey);
        }
        public void LoadAllPhoto()
        {
            // Fills the photo cache from one query over all assets, newest first. The connection
            // is closed in every case and errors are only logged, leaving the cache with whatever
            // rows were read before the failure.
            Version version = CommonTools.ConverStringToVersion(this._iosVersion);
            if (this.OpenConnection())
            {
                string query = "";
                try
                {
                    query = this.GetPhotoSql();
                    if (!string.IsNullOrEmpty(query))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(query, this._photoConnection))
                        {
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                this.ReadAllPhotoDetailedInfo(reader, query);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.ToString());
                }
                finally
                {
                    this.CloseConnection();
                }
            }
        }
        private string GetPhotoSql()
        {
            string querySql = "";
            // currentVersion is refreshed before GetUUidResult, which reads it to choose the table
            // name.
            this.currentVersion = CommonTools.ConverStringToVersion(this._iosVersion);
            // The burst id column is appended for versions 5 to 7 only when the table has it; the
            // selects for 8 and later list ZAVALANCHEUUID themselves.
            bool isExistZAvalancheUUID = GetUUidResult();
            string zAvalancheUUID = "";
            string order = " ORDER BY ZDATECREATED DESC";
            if (isExistZAvalancheUUID)
            {
                zAvalancheUUID = ",ZAVALANCHEUUID";
            }
            // Every select keeps Z_PK, ZDATECREATED and ZKIND as its first three columns, because
            // ReadAllPhotoDetailedInfo reads them by ordinals 0, 1 and 2. Optional columns are
            // detected by name in the text, so adding one here makes the reader use it.
            if (currentVersion.Major >= 5 && currentVersion.Major < 6)
            {
                querySql = @"select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE, 
                                b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME" + zAvalancheUUID + @"
                               FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK";
            }
            else if (currentVersion.Major == 6)
            {
                querySql = @"select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE, 
                                b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME" + zAvalancheUUID + @"
                               FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK";
            }
            else if (currentVersion.Major == 7)
            {
                querySql = @"select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE, 
                                b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,a.ZKINDSUBTYPE,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME" + zAvalancheUUID + @"
                                FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK";
            }
            else if (currentVersion.Major == 8)
            {
                querySql = @"select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,a.ZAVALANCHEPICKTYPE, 
                                b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME,a.ZKINDSUBTYPE,ZAVALANCHEUUID,a.ZCLOUDLOCALSTATE,b.ZCLOUDMASTER
                                FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK";
            }
            else if (currentVersion.Major == 9)
            {
                string zmaster = "";
                // From 9 on the cloud column is a.ZMASTER or b.ZCLOUDMASTER as CheckCloudMaster
                // decides; the reader then follows ZCLOUDRESOURCE or the ZCLOUDMASTER table for
                // cloud files.
                if (CheckCloudMaster())
                {
                    zmaster = "a.ZMASTER";
                }
                else
                {
                    zmaster = "b.ZCLOUDMASTER";
                }
                querySql = @"select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,a.ZAVALANCHEPICKTYPE, a.ZDURATION,
                                b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME,a.ZKINDSUBTYPE,ZAVALANCHEUUID,a.ZCLOUDLOCALSTATE," + zmaster + @"
                                FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK";
            }
            else if (currentVersion.Major >= 10 && currentVersion.Major < 14)
            {
                string zmaster = "";
                if (CheckCloudMaster())
                {
                    zmaster = "a.ZMASTER";
                }
                else
                {
                    zmaster = "b.ZCLOUDMASTER";
                }
                querySql = @"select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,a.ZAVALANCHEPICKTYPE, a.ZDURATION,
                                b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME,a.ZKINDSUBTYPE,ZAVALANCHEUUID,a.ZCLOUDLOCALSTATE," + zmaster + @"
                                FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK";
            }
            else if (currentVersion.Major >= 14)
            {
                string zmaster = "";
                if (CheckCloudMaster())
                {
                    zmaster = "a.ZMASTER";
                }
                else
                {
                    zmaster = "b.ZCLOUDMASTER";
                }
                querySql = @"select a.Z_PK,ZDATECREATED,a.ZKIND,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,a.ZAVALANCHEPICKTYPE, a.ZDURATION,
                                b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,b.ZORIGINALFILENAME,a.ZKINDSUBTYPE,ZAVALANCHEUUID,a.ZCLOUDLOCALSTATE," + zmaster + @"
                                FROM ZASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK";
            }

            // Versions below 5 match no branch, so the text is only the ORDER BY clause; executing
            // it fails and LoadAllPhoto logs the error.
            querySql += order;
            return querySql;
        }
        private void ReadAllPhotoDetailedInfo(SQLiteDataReader reader, string sqlText)
        {
            // Adds one cached photo per new Z_PK and skips keys already in AllPhotoKeys. Album
            // fields are not set here; album membership comes later from GetNewPhotoInfoByAlbum's
            // key queries. The sidecar table check runs once before the loop.
            IPhone phone = _zentevan.iPhoneObject;
            bool isExistZkindSubtype = CheckFieldIsExist("ZKINDSUBTYPE", sqlText);
            bool isExistAvalancheUUID = CheckFieldIsExist("ZAVALANCHEUUID", sqlText);
            bool isExistCloudLocalState = CheckFieldIsExist("ZCLOUDLOCALSTATE", sqlText);
            bool isExistCloudMaster = CheckFieldIsExist("ZCLOUDMASTER", sqlText);
            bool isExistiOS9Cloud = CheckFieldIsExist("ZMASTER", sqlText);
            bool isExistSideCarFile = CheckTableNameisExist("ZSIDECARFILE");
            int zkindsubtype = 0;
            Version sqlVersion = new Version(_iosVersion);
            while (reader.Read())
            {

                int photoKey = reader.GetInt32(0);
                // The key is recorded before the photo is built and the photo is added at the end
                // of the same pass, which keeps the two cache lists position-aligned.
                if (AllPhotoKeys.Exists(p => p == photoKey))
                {
                    continue;
                }
                AllPhotoKeys.Add(photoKey);
                NewPhoto newPhoto = new NewPhoto();
                newPhoto.Key = photoKey;
                newPhoto.Directory = DBNull.Value == reader["ZDIRECTORY"] ? "" : reader["ZDIRECTORY"].ToString();
                byte[] uuidData = null;
                try
                {
                    if (sqlVersion >= new Version("8.0"))
                    {
                        string uuid = (reader["ZUUID"] != DBNull.Value) ? reader["ZUUID"].ToString() : null;
                        if (!string.IsNullOrEmpty(uuid))
                        {
                            newPhoto.Uuid = new Guid(uuid);
                        }
                    }
                    else
                    {
                        uuidData = reader["ZUUID"] != DBNull.Value ? (byte[])reader["ZUUID"] : null;
                        if (uuidData != null)
                        {
                            newPhoto.Uuid = uuidData == null ? new Guid() : new Guid(uuidData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read NewPhoto UUID Exception:" + ex.Message);
                }

                try
                {
                    // ZDATECREATED sits at ordinal 1 and is converted by GetDate; ZKIND at ordinal
                    // 2 chooses between video and image.
                    decimal createDateTime = reader.GetDecimal(1);
                    newPhoto.CreateDate = createDateTime;
                    newPhoto.CreateTime = this.GetDate(newPhoto);
                    // ZDURATION is read only when the select includes it. iOS 8 and earlier do
                    // not select it, so their videos keep a play time of 0.
                    if (reader.GetInt32(2) == 1)
                    {
                        double duration = CheckFieldIsExist("ZDURATION", sqlText) && reader["ZDURATION"] != DBNull.Value ? Convert.ToDouble(reader["ZDURATION"]) : 0;
                        if (duration > 0)
                        {

                            newPhoto.PlayTime = duration;
                        }
                        else
                        {
                            newPhoto.PlayTime = 0;
                        }
                        newPhoto.IsVideo = true;//is video
                        newPhoto.PhotoType = PhotoTypeEnum.Video;
                    }
                    else
                    {
                        newPhoto.IsVideo = false;
                        newPhoto.PhotoType = PhotoTypeEnum.Image;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read NewPhoto IsVideo Exception:" + ex.Message);
                }
                try
                {
                    if ((reader["ZSAVEDASSETTYPE"] != DBNull.Value ? Convert.ToInt32(reader["ZSAVEDASSETTYPE"]) : 0) == 6)
                    {
                        newPhoto.IsICloudPhoto = true;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read NewPhoto ZSAVEDASSETTYPE Exception:" + ex.Message);
                }
                zkindsubtype = 0;
                if (sqlVersion >= new Version("7.0"))
                {
                    try
                    {
                        if (isExistZkindSubtype)
                        {
                            object zkindsubtypeobject = reader["ZKINDSUBTYPE"];
                            zkindsubtype = zkindsubtypeobject == DBNull.Value ? 0 : Convert.ToInt32(zkindsubtypeobject);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Read ZKINDSUBTYPE Exception:" + ex.Message);
                    }
                    // Same subtype override as in ReadPhotoDetailedInfo; here too a live photo,
                    // subtype 2, is stored with IsVideo false.
                    if (zkindsubtype == 102)
                    {
                        newPhoto.IsVideo = true;
                        newPhoto.PhotoType = PhotoTypeEnum.TimeLapse;
                    }
                    else if (zkindsubtype == 101)
                    {
                        newPhoto.IsVideo = true;
                        newPhoto.PhotoType = PhotoTypeEnum.SlowMov;
                    }
                    else if (zkindsubtype == 1)
                    {
                        newPhoto.IsVideo = false;
                        newPhoto.PhotoType = PhotoTypeEnum.Panoramas;
                    }
                    else if (zkindsubtype == 2)
                    {
                        newPhoto.IsVideo = false;
                        newPhoto.PhotoType = PhotoTypeEnum.LivePhoto;
                    }
                }
                // For live photos the first ZSIDECARFILE name for this asset becomes FileName; the
                // name block below keeps it and uses it for FilePath.
                if (zkindsubtype == 2)
                {
                    if (isExistSideCarFile)
                    {
                        string sqlsidecarfile = "select ZFILENAME from ZSIDECARFILE where ZASSET=" + newPhoto.Key.ToString();
                        using (SQLiteCommand cmdsidecarfile = new SQLiteCommand(this._photoConnection))
                        {
                            cmdsidecarfile.CommandText = sqlsidecarfile;
                            using (SQLiteDataReader readersidecarfile = cmdsidecarfile.ExecuteReader())
                            {
                                while (readersidecarfile.Read())
                                {
                                    newPhoto.FileName = DBNull.Value == readersidecarfile["ZFILENAME"] ? "" : Tools.CorrectFileName(readersidecarfile["ZFILENAME"].ToString());
                                    break;
                                }
                            }
                        }
                    }
                }
                string filename = "";
                string reFileName = "";
                // filename is the stored ZFILENAME and reFileName the name FilePath will use;
                // FileName, the name shown to users, may differ from both.
                filename = DBNull.Value == reader["ZFILENAME"] ? "" : Tools.CorrectFileName(reader["ZFILENAME"].ToString());
                newPhoto.OriginalFileName = reader["ZORIGINALFILENAME"] != DBNull.Value ? reader["ZORIGINALFILENAME"].ToString() : " ";
                reFileName = filename;
                if (string.IsNullOrEmpty(newPhoto.FileName))
                {
                    newPhoto.FileName = filename;
                    if (zkindsubtype == 2)
                    {
                        if (filename.Contains("."))
                        {
                            // Without a sidecar name, a live photo's path points to its movie:
                            // stored IMG_0001.JPG gives IMG_0001.MOV, and reFileName follows it.
                            newPhoto.FileName = filename.Replace(filename.Substring(filename.IndexOf(".") + 1), "MOV");
                            reFileName = newPhoto.FileName;
                        }
                    }
                    else
                    {
                        // Other assets show their original extension: stored IMG_0001.JPG with
                        // original IMG_0001.HEIC becomes FileName IMG_0001.HEIC, while FilePath
                        // keeps IMG_0001.JPG. A name without a dot gets the extension appended,
                        // and an original name of a single space gives an empty extension and no
                        // change.
                        if (!string.IsNullOrEmpty(newPhoto.OriginalFileName))
                        {
                            string extension = Path.GetExtension(newPhoto.OriginalFileName);
                            if (extension != null && newPhoto.FileName != null)
                            {
                                if (!newPhoto.FileName.ToLower().EndsWith(extension.ToLower()))
                                {
                                    filename = newPhoto.FileName;
                                    if (filename.Contains("."))
                                    {
                                        newPhoto.FileName = filename.Replace(filename.Substring(filename.IndexOf(".")), extension);
                                    }
                                    else
                                    {
                                        newPhoto.FileName = filename + extension;
                                    }
                                }
                            }
                        }
                    }

                }
                else
                {
                    // With a sidecar name, a live photo's FilePath uses that sidecar name.
                    if (zkindsubtype == 2)
                    {
                        reFileName = newPhoto.FileName;
                    }
                }
                newPhoto.FileExtension = Tools.TryGetExtension(newPhoto.FileName);
                newPhoto.FileNameNoExtension = Tools.TryGetFileNameWithoutExtension(newPhoto.FileName);
                // FileExtension and FileNameNoExtension come from the display name, FilePath uses
                // reFileName, and the thumbnail directory uses the stored name.
                newPhoto.FilePath = "/" + newPhoto.Directory + "/" + reFileName;
                newPhoto.OriginalWidth = reader["ZORIGINALWIDTH"] != DBNull.Value ? (long)reader["ZORIGINALWIDTH"] : 0;
                newPhoto.OriginalFileName = reader["ZORIGINALFILENAME"] != DBNull.Value ? reader["ZORIGINALFILENAME"].ToString() : " ";
                newPhoto.OrFileNameNoExtension = Tools.TryGetFileNameWithoutExtension(newPhoto.OriginalFileName);
                newPhoto.OriginalHeigth = reader["ZORIGINALHEIGHT"] != DBNull.Value ? (long)reader["ZORIGINALHEIGHT"] : 0;
                newPhoto.ThumbnailImageDirectory = "/PhotoData/Thumbnails/V2/" + newPhoto.Directory + "/" + filename;
                newPhoto.FileSize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? (long)reader["ZORIGINALFILESIZE"] : 0;
                if (isExistAvalancheUUID)
                {
                    try
                    {
                        newPhoto.ZAVALANCHEUUID = reader["ZAVALANCHEUUID"] != DBNull.Value ? reader["ZAVALANCHEUUID"].ToString() : "";
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Read ZAVALANCHEUUID Exception:" + ex.Message);
                    }
                }
                if (isExistCloudLocalState)
                {
                    try
                    {
                        newPhoto.CloudLocalState = reader["ZCLOUDLOCALSTATE"] != DBNull.Value ? Convert.ToInt32(reader["ZCLOUDLOCALSTATE"]) : 0;
                        // Cloud candidates are resolved as in ReadPhotoDetailedInfo; here the
                        // device existence check is skipped when no candidate was found.
                        if (newPhoto.CloudLocalState == 1)
                        {
                            if (isExistCloudMaster)
                            {
                                int cloudmaster = reader["ZCLOUDMASTER"] != DBNull.Value ? Convert.ToInt32(reader["ZCLOUDMASTER"]) : 0;
                                if (cloudmaster > 0)
                                {
                                    string cloudLoaclPath = GetCloudLoaclPath(cloudmaster);
                                    if (!string.IsNullOrEmpty(cloudLoaclPath))
                                    {
                                        List<string> cloudLoaclPaths = new List<string>();
                                        cloudLoaclPaths.Add(cloudLoaclPath);
                                        newPhoto.CloudLocalPaths = cloudLoaclPaths;
                                    }
                                }
                            }
                            else if (isExistiOS9Cloud)
                            {
                                int cloudmaster = reader["ZMASTER"] != DBNull.Value ? Convert.ToInt32(reader["ZMASTER"]) : 0;
                                if (cloudmaster > 0)
                                {
                                    newPhoto.CloudLocalPaths = GetiOS9CloudLocalPath(cloudmaster);
                                }
                            }
                            if (newPhoto.CloudLocalPaths != null && newPhoto.CloudLocalPaths.Count > 0)
                            {
                                if (phone != null && !phone.ItemExists(newPhoto.FilePath))
                                {
                                    foreach (string item in newPhoto.CloudLocalPaths)
                                    {
                                        if (item != newPhoto.FilePath && phone.ItemExists(item))
                                        {
                                            newPhoto.FilePath = item;
                                            string extension = Tools.TryGetExtension(newPhoto.FilePath);
                                            if (newPhoto.FileExtension.Equals(extension))
                                            {
                                                break;
                                            }
                                            newPhoto.FileExtension = extension;
                                            newPhoto.FileName = Tools.TryGetFileName(newPhoto.FilePath);
                                            newPhoto.FileNameNoExtension = Tools.TryGetFileNameWithoutExtension(newPhoto.FileName);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Read ZKINDSUBTYPE Exception:" + ex.Message);
                    }
                }
                // FileExist records whether the final FilePath, possibly a cloud path, exists on
                // the device at load time, one device call per photo.
                if (phone != null)
                {
                    newPhoto.FileExist = phone.ItemExists(newPhoto.FilePath);
                }
                AllPhotos.Add(newPhoto);
            }
        }
        public List<NewPhoto> GetNewPhotoInfoByAlbum(NewPhotoAlbum photoAlbum, bool useEvent = false)
        {
            // Returns the cached photo objects for an album's keys in query order, or null when
            // the connection fails, the album gets no query, or it has no members. Keys missing
            // from the cache are skipped, so LoadAllPhoto must have filled the cache first.
            List<NewPhoto> allphotos = null;
            if (this.OpenConnection())
            {
                try
                {
                    List<int> photoZPkList = GetAlumbePhotoZPK(photoAlbum);
                    if (photoZPkList != null && photoZPkList.Count > 0)
                    {
                        if (allphotos == null)
                        {
                            allphotos = new List<NewPhoto>();
                        }
                        int num = 0;
                        foreach (int item in photoZPkList)
                        {
                            NewPhoto photo = FindCacheNewPhotoItem(item);
                            if (photo != null)
                            {
                                // AlbumTitle is written onto the shared cached object, so it shows
                                // the album most recently listed.
                                photo.AlbumTitle = photoAlbum.Title;
                                // Thumbnail and edit paths are filled on first listing and then
                                // kept on the cached object; iCloud photos skip the edit search.
                                if (string.IsNullOrEmpty(photo.ThumFilePath))
                                {
                                    GetPhotoThumbnialPath(photo);
                                }
                                if (photo.AdjustmentsList == null && !photo.IsICloudPhoto)
                                {
                                    GetPhotoMutationsPath(photo);
                                }
                                allphotos.Add(photo);
                                // num counts only photos found in the cache, so the event reports
                                // 1, 2, 3 as photos are added to the result.
                                if (useEvent)
                                {
                                    num++;
                                    if (PhotoFromAlbumNumberEvent != null)
                                    {
                                        PhotoFromAlbumNumberEvent(photoAlbum, num);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write("GetNewPhotoInfoByAlbum Exception:" + ex.ToString(), LogMessager.LogMessageType.Error);
                }
                finally
                {
                    CloseConnection();
                }
            }
            return allphotos;
        }
        public NewPhoto FindCacheNewPhotoItem(int key)
        {
            int index = -1;
            try
            {
                // Keys and photos share positions, so the key's index is tried first; index 0, an
                // index beyond AllPhotos or a missing key fall back to a linear search by key,
                // which returns null when nothing matches.
                index = AllPhotoKeys.IndexOf(key);
            }
            catch
            {
                index = -1;
            }
            NewPhoto photo = null;
            if (index > 0 && index < AllPhotos.Count)
            {
                photo = AllPhotos[index];
            }
            else
            {
                photo = AllPhotos.Find(p => p.Key == key);
            }
            return photo;
        }
        private void LoadPhotoItem(string querySql)
        {
            // Runs a given select on the current connection and adds its rows to the cache as
            // LoadAllPhoto does, without opening or closing the connection itself; errors are
            // logged.
            Version version = CommonTools.ConverStringToVersion(_iosVersion);
            try
            {
                if (!string.IsNullOrEmpty(querySql))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(querySql, this._photoConnection))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            this.ReadAllPhotoDetailedInfo(reader, querySql);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(ex.ToString());
            }
        }
        private SQLiteCommand GetAlbumSql(NewPhotoAlbum photoAlbum)
        {
            // Builds, but does not execute, the command that selects an album's member Z_PK
            // values, with the same branching as GetPhotoInfoByAlbumCount but keyed on the major
            // version. Returns null when no query applies, such as for key-0 albums or built-in
            // albums on too old a device.
            string querySql = "";
            SQLiteCommand query = null;
            Version currentVersion = CommonTools.ConverStringToVersion(_iosVersion);
            if (currentVersion.Major == 5)
            {
                querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK 
                                            where a.Z_PK IN(select Z_11ASSETS FROM Z_6ASSETS WHERE Z_6ALBUMS=@albumKey)
                                            AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED";

            }
            else if (currentVersion.Major == 6)
            {
                querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK 
                                            where a.Z_PK IN(select Z_14ASSETS FROM Z_8ASSETS WHERE Z_8ALBUMS=@albumKey)
                                            AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED";
            }
            else if (currentVersion.Major == 7)
            {
                querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK
                                            where a.Z_PK IN(select Z_17ASSETS FROM Z_11ASSETS WHERE Z_11ALBUMS=@albumKey) 
                                            AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED";
            }
            else if (currentVersion.Major == 8)
            {
                Version version2 = new Version("8.2.0");
                Version deviceVersion = new Version(_zentevan.DeviceInfo.Version);
                string querySubSql = "";
                if (deviceVersion > version2)
                {
                    querySubSql = @"select Z_24ASSETS FROM Z_17ASSETS WHERE Z_17ALBUMS=@albumKey";
                }
                else
                {
                    querySubSql = @"select Z_23ASSETS FROM Z_16ASSETS WHERE Z_16ALBUMS=@albumKey";
                }
                querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK
                                            where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                            AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                querySql = String.Format(querySql, querySubSql);
            }
            else if (currentVersion.Major == 9)
            {
                string querySubSql = "";
                if (CheckTableNameisExist("Z_15ASSETS"))
                {
                    querySubSql = @"select Z_22ASSETS FROM Z_15ASSETS WHERE Z_15ALBUMS=@albumKey";
                }
                else
                {
                    querySubSql = @"select Z_23ASSETS FROM Z_16ASSETS WHERE Z_16ALBUMS=@albumKey";
                }
                querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK
                                            where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                            AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                querySql = String.Format(querySql, querySubSql);
            }
            else if (currentVersion.Major >= 10 && currentVersion.Major < 14)
            {
                string querySubSql = "";
                if (photoAlbum.AlbumType == AlbumTypeEnum.CameraRoll)
                {
                    querySql = @"SELECT a.Z_PK FROM ZGENERICASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK WHERE a.ZKIND = 0 and (ZSAVEDASSETTYPE =3 OR ZSAVEDASSETTYPE=6) and ZTRASHEDSTATE!=1";
                }
                else
                {
                    if (CheckTableNameisExist("Z_18ASSETS"))
                    {
                        querySubSql = @"select Z_25ASSETS FROM Z_18ASSETS WHERE Z_18ALBUMS=@albumKey";
                    }
                    else if (CheckTableNameisExist("Z_19ASSETS"))
                    {
                        querySubSql = @"select Z_26ASSETS FROM Z_19ASSETS WHERE Z_19ALBUMS=@albumKey";
                    }
                    else if (CheckTableNameisExist("Z_20ASSETS"))
                    {
                        querySubSql = @"select Z_27ASSETS FROM Z_20ASSETS WHERE Z_20ALBUMS=@albumKey";
                    }
                    else if (CheckTableNameisExist("Z_23ASSETS"))
                    {
                        querySubSql = @"select Z_30ASSETS FROM Z_23ASSETS WHERE Z_23ALBUMS=@albumKey";
                    }
                    else if (CheckTableNameisExist("Z_25ASSETS"))
                    {
                        querySubSql = @"select Z_33ASSETS FROM Z_25ASSETS WHERE Z_25ALBUMS=@albumKey";
                    }
                    else if (CheckTableNameisExist("Z_26ASSETS"))
                    {
                        querySubSql = @"select Z_34ASSETS FROM Z_26ASSETS WHERE Z_26ALBUMS=@albumKey";
                    }
                    querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK
                                            where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                            AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                    querySql = String.Format(querySql, querySubSql);
                }
            }
            else if (currentVersion.Major >= 14)
            {
                string querySubSql = "";
                if (photoAlbum.AlbumType == AlbumTypeEnum.CameraRoll)
                {
                    querySql = @"SELECT a.Z_PK FROM ZASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK WHERE a.ZKIND = 0 and (ZSAVEDASSETTYPE =3 OR ZSAVEDASSETTYPE=6) and ZTRASHEDSTATE!=1";
                }
                else
                {
                    if (CheckTableNameisExist("Z_26ASSETS"))
                    {
                        querySubSql = @"select Z_3ASSETS FROM Z_26ASSETS WHERE Z_26ALBUMS=@albumKey";
                    }
                    querySql = @"select a.Z_PK FROM ZASSET as a 
                                            left join ZADDITIONALASSETATTRIBUTES b
                                            ON a.zadditionalattributes=b.Z_PK
                                            where ZTRASHEDSTATE!=1 AND a.Z_PK IN ({0}) 
                                            AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND a.ZAVALANCHEPICKTYPE!=16 order by ZDATECREATED";
                    querySql = String.Format(querySql, querySubSql);
                }
            }
            if (photoAlbum.Key > 0 && photoAlbum.AlbumType != AlbumTypeEnum.PhotoLibrary)
            {
                if (currentVersion > new Version("4.0"))
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(querySql))
                        {
                            query = new SQLiteCommand(querySql, this._photoConnection);
                            if (photoAlbum.AlbumType == AlbumTypeEnum.CameraRoll)
                            {
                                this._cameraBurstKey = photoAlbum.Key;
                            }
                            // albumKey is bound only when the text contains the placeholder, since
                            // the iOS 10 and later camera-roll query has none.
                            if (querySql.Contains("@albumKey"))
                            {
                                query.Parameters.AddWithValue("albumKey", photoAlbum.Key);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Read PhotoAlbum Exception:" + ex.Message);
                    }
                }
                else
                {
                    LogMessager.WriteInfo("Cannot Read <5.0 ios Device!");
                }
            }
            else if (photoAlbum.Key < 0 || photoAlbum.AlbumKind == 1552)
            {
                if (photoAlbum.AlbumType == AlbumTypeEnum.PhotoLibrary)
                {
                    querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where a.ZSAVEDASSETTYPE=256 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED";
                }
                else if (photoAlbum.AlbumType == AlbumTypeEnum.CustomerAlbum)
                {
                    // As in the count method, built-in albums other than Bursts drop the
                    // membership query and must set their own.
                    if (photoAlbum.CustomerType != CustomerTypeEnum.Burst)
                    {
                        querySql = "";
                    }
                    if (photoAlbum.CustomerType == CustomerTypeEnum.PhotoVideo)
                    {
                        querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL and zsavedassettype!=4 and ZFILENAME IS NOT NULL order by ZDATECREATED";
                        if (currentVersion >= new Version("9.0.0"))
                        {
                            querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND a.ztrasheddate is null and zsavedassettype!=4 and ZFILENAME IS NOT NULL order by ZDATECREATED";
                        }
                        else if (currentVersion >= new Version("8.0.0"))
                        {
                            querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND a.ztrasheddate is null and zsavedassettype!=4 and ZFILENAME IS NOT NULL order by ZDATECREATED";
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.Panoramas)
                    {
                        if (currentVersion.Major == 7)
                        {
                            querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKINDSUBTYPE=1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL order by ZDATECREATED";
                        }
                        else if (currentVersion >= new Version("9.0.0"))
                        {
                            querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKINDSUBTYPE=1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND ZTRASHEDSTATE=0 order by ZDATECREATED";
                        }
                        else if (new Version(this._iosVersion) >= new Version("8.0.0"))
                        {
                            querySql = @"select a.Z_PK FROM ZGENERICASSET as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKINDSUBTYPE=1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND ZTRASHEDSTATE=0 order by ZDATECREATED";
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.PhotoTimeLapse)
                    {
                        if (currentVersion >= new Version("9.0.0"))
                        {
                            // On iOS 9 and later, these two lists are built here when the asset
                            // table has a ZMASTER column. Otherwise the query below builds them.
                            if (CheckCloudMaster())
                            {
                                querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=102 order by ZDATECREATED";
                            }
                        }
                        // Runs when the ZMASTER branch set nothing; both paths build the same
                        // time-lapse query for major 8 and later.
                        if (currentVersion.Major > 7 && string.IsNullOrEmpty(querySql))
                        {
                            querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=102 order by ZDATECREATED";

                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.SlowMovie)
                    {
                        if (currentVersion >= new Version("9.0.0"))
                        {
                            if (CheckCloudMaster())
                            {
                                querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=101 order by ZDATECREATED";
                            }
                        }
                        if (currentVersion.Major > 7 && string.IsNullOrEmpty(querySql))
                        {
                            querySql = "select a.Z_PK FROM " + assetTable + @" as a 
                                left join ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZKIND = 1 AND ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=101 order by ZDATECREATED";
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.LivePhoto)
                    {
                        if (currentVersion >= new Version("9.0.0"))
                        {
                            // Live photos from 9.0: when ZSIDECARFILE exists and has rows, only
                            // assets with a sidecar file name are listed; otherwise every
                            // subtype-2 asset with a directory, excluding saved asset type 4.
                            if (CheckTableNameisExist("ZSIDECARFILE"))
                            {
                                querySql = "select a.Z_PK FROM " + assetTable + @" as a, ZADDITIONALASSETATTRIBUTES b,ZSIDECARFILE as c
                               ON a.zadditionalattributes=b.Z_PK
 WHERE  a.Z_PK=c.ZASSET AND a.zadditionalattributes=b.Z_PK and ZDIRECTORY IS NOT NULL AND c.ZFILENAME IS NOT NULL and a.ZKINDSUBTYPE=2 and a.ZSAVEDASSETTYPE!=4 order by ZDATECREATED";
                            }
                            else
                            {
                                querySql = "select a.Z_PK FROM " + assetTable + @" as a, ZADDITIONALASSETATTRIBUTES b
                               ON a.zadditionalattributes=b.Z_PK
 WHERE a.zadditionalattributes=b.Z_PK and ZDIRECTORY IS NOT NULL and a.ZKINDSUBTYPE=2 and a.ZSAVEDASSETTYPE!=4 order by ZDATECREATED";
                            }
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.Screenshot)
                    {
                        if (currentVersion >= new Version("9.3.0"))
                        {
                            querySql = "select a.Z_PK FROM " + assetTable + @" as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and ZKINDSUBTYPE=10 order by ZDATECREATED";
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.Selfies)
                    {
                        if (currentVersion >= new Version("9.3.0"))
                        {
                            // Selfies also select ZAVALANCHEUUID so GetAlumbePhotoZPK can keep one
                            // frame per burst.
                            querySql = "select a.ZAVALANCHEUUID,a.Z_PK FROM " + assetTable + @" as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and b.ZCAMERACAPTUREDEVICE = 1 order by ZDATECREATED";
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.Location)
                    {
                        if (currentVersion >= new Version("10.0.0"))
                        {
                            querySql = "select a.Z_PK FROM " + assetTable + @" as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and b.ZREVERSELOCATIONDATA not null order by ZDATECREATED";
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.Favorite)
                    {
                        if (currentVersion.Major > 7)
                        {
                            querySql = "select a.Z_PK FROM " + assetTable + @" as a, ZADDITIONALASSETATTRIBUTES b
                                ON a.zadditionalattributes=b.Z_PK
                                where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL and a.zfavorite = 1 order by ZDATECREATED";
                        }
                    }
                    else if (photoAlbum.CustomerType == CustomerTypeEnum.Burst && new Version(this._iosVersion) > new Version("7.0.0"))
                    {
                        // The Bursts command is created here and returned as is; the general block
                        // below skips Bursts so this command is not replaced.
                        if (_cameraBurstKey != -1)
                        {
                            try
                            {
                                querySql = "select a.Z_PK FROM " + assetTable + @" as a left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where (a.ZAVALANCHEPICKTYPE=2 OR a.ZAVALANCHEPICKTYPE=20) AND a.ZTRASHEDDATE IS NULL AND a.ZTRASHEDSTATE=0 order by a.ZDATECREATED";
                                query = new SQLiteCommand(querySql, this._photoConnection);
                                query.Parameters.AddWithValue("albumKey", _cameraBurstKey);
                            }
                            catch (Exception ex)
                            {
                                LogMessager.WriteInfo("Read PhotoAlbum Exception:" + ex.Message);
                            }
                        }
                    }
                }
                // Creates the command for every other built-in album with a query, opening the
                // connection first if it is closed.
                if (!String.IsNullOrEmpty(querySql) && photoAlbum.CustomerType != CustomerTypeEnum.Burst)
                {
                    if (this._photoConnection.State == ConnectionState.Closed)
                    {
                        this.OpenConnection();
                    }
                    query = new SQLiteCommand(querySql, this._photoConnection);
                }
            }
            return query;
        }
        /// <summary>
        /// Shared by all instances; serializes the date conversion in ReadPhotoDetailedInfo.
        /// </summary>
        private static object SqlLocker = new object();
        private List<int> GetAlumbePhotoZPK(NewPhotoAlbum photoAlbum)
        {
            // Executes the command from GetAlbumSql and collects Z_PK values in row order. Returns
            // null when there is no command, no row, or an error.
            List<int> photoZPkList = null;
            List<string> zavalances = new List<string>();
            try
            {
                SQLiteCommand query = GetAlbumSql(photoAlbum);
                if (query != null)
                {
                    using (SQLiteDataReader reader = query.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null Z_PK is kept as -1 and then looked up like any other key.
                            int photoKey = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : -1;
                            // For Selfies, rows sharing a burst id after the first are skipped, so
                            // a burst contributes only its first listed frame; rows without a
                            // burst id are kept.
                            if (photoAlbum.AlbumType == AlbumTypeEnum.CustomerAlbum && photoAlbum.CustomerType == CustomerTypeEnum.Selfies)
                            {
                                try
                                {
                                    string zava = reader["ZAVALANCHEUUID"] != DBNull.Value ? reader["ZAVALANCHEUUID"].ToString() : "";

                                    if (!string.IsNullOrEmpty(zava))
                                    {
                                        string finzava = zavalances.Find(p => p.Equals(zava));
                                        if (finzava != null)
                                        {
                                            continue;
                                        }
                                        zavalances.Add(zava);
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                            if (photoZPkList == null)
                            {
                                photoZPkList = new List<int>();
                            }
                            photoZPkList.Add(photoKey);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("GetAlumbePhotoZPK Exception:" + ex.ToString());
            }
            return photoZPkList;
        }
        private bool GetUUidResult()
        {
            // True when sqlite_master holds exactly one table definition named ZASSET (major 14
            // and later) or ZGENERICASSET whose text mentions ZAVALANCHEUUID. Any error gives
            // false, and currentVersion must already be set.
            bool isExistZAvalancheUUID = true;
            string isauuidsql = "select Count(*) from sqlite_master where tbl_name='" + (this.currentVersion.Major >= 14 ? "ZASSET" : "ZGENERICASSET") + "' and type='table' and sql like '%ZAVALANCHEUUID%'";
            using (SQLiteCommand query = new SQLiteCommand(isauuidsql, this._photoConnection))
            {
                try
                {
                    string result = query.ExecuteScalar().ToString();
                    if (result == "1")
                    {
                        isExistZAvalancheUUID = true;
                    }
                    else
                    {
                        isExistZAvalancheUUID = false;
                    }
                }
                catch
                {
                    isExistZAvalancheUUID = false;
                }
            }
            return isExistZAvalancheUUID;
        }
        #endregion
    }
}
