/*
 * Reads photo and video records from an iOS Photos database taken from a backup or a restore, and
 * finds where each item's original, thumbnail and edited files sit on disk. The constructor loads
 * the manifest's CameraRollDomain entries once. One of the two Init methods then sets dbPath, and
 * QueryDataBaseData opens that database, runs QueryData and closes it. QueryData picks a query by
 * table layout and iOS version. Each row becomes a PhotoModel that passes through backup-file,
 * mutation and source-image lookups before AnalysisProgressEvent fires and the item joins
 * PhotoItemList.
 */
using Core.MobileBackup;
using Core.MobileBackup.Manifest;
using Core.MobileBackup.Model;
using Core.MobileBackup.Model.DB;
using SqliteDAO.Interface;
using SqliteDAO.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.BackupTools;
using ToolsHelper.SysLog;

namespace SqliteDAO.DeviceData
{
    /// <summary>
    /// FromiCloudBackup and IsiCloud9Backup must be set before querying, because every backup-file
    /// lookup reads them to choose between the manifest list, the iCloud download cache and the
    /// CameraRollDomain\Media folder.
    /// </summary>
    public class PhotoDataDAL : AbstractData, IDataBase
    {
        /// <summary>
		/// 进度分析事件委托
		/// </summary>
		/// <param name="photoItem"></param>
		public delegate void AnalysisProgressHanlder(PhotoModel photoItem);
        /// <summary>
        /// Raised once per parsed item, after its backup, mutation and source paths are filled in
        /// and just before it is appended to PhotoItemList; handlers run synchronously on the
        /// querying thread while the reader is still open.
        /// </summary>
        public event AnalysisProgressHanlder AnalysisProgressEvent;
        /// <summary>
        /// iOS version given to the constructor; its major number picks the asset table name, the
        /// column set of the query and whether the trashed state is read.
        /// </summary>
        private Version version;
        /// <summary>
        /// Manifest entries whose domain contains CameraRollDomain; stays null when the manifest
        /// cannot be read, and then every manifest lookup below finds nothing.
        /// </summary>
        private List<ManifestDataModel> _manifestDatas;
        /// <summary>
        /// Key名称
        /// </summary>
        public string dbKeyName;
        /// <summary>
        /// 是否iCloud9.0物理备份
        /// </summary>
		public bool IsiCloud9Backup = false;
        /// <summary>
        /// 是否是iCloud备份
        /// </summary>
        public bool FromiCloudBackup = false;


        /// <summary>
        /// 相册模型
        /// </summary>
        public List<PhotoModel> PhotoItemList { get; set; }
        /// <summary>
        /// Core Data asset table name; the constructor switches it to ZASSET for Major 14 and
        /// above, and only the newer query branch uses it in its FROM clause, the iOS 7 query
        /// naming zgenericasset directly.
        /// </summary>
        protected string AssetTable = "ZGENERICASSET";
        /// <summary>
        /// 数据库文件地址
        /// </summary>
        public string dbPath = "";
        /// <summary>
        /// Backup root kept for the iCloud 9 lookup, which builds file paths under its
        /// CameraRollDomain\Media folder.
        /// </summary>
        private string _backupPath = "";
        /// <summary>
        /// iCloud缓存数据
        /// </summary>
        private List<iCloudCacheModel> iCloudCacheList = null;
        /// <summary>
        /// The manifest is read and disposed here, before any database work, so the same list
        /// serves every later lookup without reopening it.
        /// </summary>
        public PhotoDataDAL(Version iOSVersion, string backupPath)
        {
            version = iOSVersion;
            ManifestBase Manifestcontext = ManifestDBManager.Instance.GetManifestDBContext(backupPath, null);
            // Only records whose domain contains CameraRollDomain are kept; if no manifest context
            // is returned the null-conditional calls give null and the early return below follows.
            var result = Manifestcontext?.Read(ent => ent.domain.Contains("CameraRollDomain"));
            Manifestcontext?.Dispose();
            // Returning here leaves _manifestDatas null, AssetTable at ZGENERICASSET whatever the
            // version, and _backupPath empty.
            if (result == null)
            {
                return;
            }
            _manifestDatas = new List<ManifestDataModel>();
            foreach (var mbRecord in result)
            {
                ManifestDataModel model = new ManifestDataModel(mbRecord);
                // GetBackUpFileInfo receives the backup path, record key, device path and the
                // model; the lookups below read the model's FilePath, FileBackUpPath and
                // IsFileExist.
                ManifestManager.CreateInstence().GetBackUpFileInfo(backupPath, mbRecord.key, mbRecord.Path, model);
                _manifestDatas.Add(model);
            }
            // Major 14 or above selects ZASSET, e.g. version 14.2 switches the table while 13.x
            // keeps ZGENERICASSET.
            if (version.Major >= 14)
            {
                AssetTable = "ZASSET";
            }
            _backupPath = backupPath;
        }
        /// <summary>
        /// Resets PhotoItemList, so results from a previous call are dropped, then opens the
        /// database at dbPath, runs QueryData and closes it. It returns false when the connection
        /// cannot be opened and true otherwise, even if no rows were read.
        /// </summary>
        public bool QueryDataBaseData()
        {
            LogMessager.WriteInfo("---------Query Photo Datas----------");
            PhotoItemList = new List<PhotoModel>();
            if (OpenDBCon(dbPath, true))
            {
                QueryData();
                CloseDBCon(true);
            }
            else
            {
                LogMessager.WriteInfo("Query Photo dbPath Datas Failed.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 初始化备份的数据库
        /// </summary>
        /// <param name="backupPath">iOS备份路径</param>
        /// <returns>初始化是否成功</returns>
        public bool InitNormalDataBase(string backupPath)
        {
            bool success = false;

            // isOverTenVersion, a field of the base class, is set for Major 10 and above before
            // the database is located, e.g. 9.3 gives false and 10.0 gives true.
            if (version.Major >= 10)
            {
                isOverTenVersion = true;
            }
            else
            {
                isOverTenVersion = false;
            }

            // Fixed manifest key passed with the Photo type to BackupChangeDataBase, which returns
            // the database path.
            dbKeyName = "12b144c0bd44f2b3dffd9186d3f9c05b917cee25";
            #region 组件库
            dbPath = BackupChangeDataBase(DBTypeEnum.Photo, backupPath, dbKeyName);
            // A null or empty path means the database could not be located, and the method returns
            // false.
            if (!string.IsNullOrEmpty(dbPath))
            {
                success = true;
            }
            if (success == false)
            {
                return false;
            }
            #endregion
            return success;
        }
        /// <summary>
        /// 初始化恢复的数据库,声明恢复的数据库类型SysAndPicture(需后处理)/Add(增量)/DataTransfer(数据迁移)
        /// </summary>
        /// <param name="dictPath">Key ： 恢复的数据库类型，Value ：恢复的数据库地址</param>
        /// <returns>初始化是否成功</returns>
        public bool InitDFUDataBase(Dictionary<DBTypeEnum, string> dictPath)
        {
            // Used for a restored database: a null dictionary, or one without a Photo key, fails
            // and leaves dbPath unchanged; other keys are ignored.
            if (dictPath == null)
            {
                return false;
            }
            else
            {
                if (dictPath.ContainsKey(DBTypeEnum.Photo))
                {
                    // The value is taken as given, with no non-empty check, unlike
                    // InitNormalDataBase.
                    dbPath = dictPath[DBTypeEnum.Photo];
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 查询相册数据
        /// </summary>
        /// <returns>是否成功</returns>
        public bool QueryData()
        {
            bool success = false;

            // The Core Data layout needs both the asset table and zadditionalassetattributes,
            // which supplies the original file size and name through a left join. If either is
            // missing, the older Photo table is tried, and if neither exists nothing is read and
            // the list stays empty.
            if (CheckTableExist(AssetTable) && CheckTableExist("zadditionalassetattributes"))
            {
                bool isExistAdjus = false;
                if (CheckFieldIsExist(AssetTable, "ZHASADJUSTMENTS"))
                {
                    isExistAdjus = true;
                }
                StringBuilder sb = new StringBuilder();
                // iOS 7 and earlier use the smaller column set without subtype, trashed state or
                // original file name, and a hard-coded zgenericasset table.
                if (version.Major <= 7)
                {
                    sb.Append("select * from (");
                    // FetchPhotoData reads columns 5 and 6 by ordinal as creation and modification
                    // dates. So z_pk, zheight, zwidth, zkind, zsavedassettype, zdatecreated and
                    // zmodificationdate must stay the first seven columns, in this order, in both
                    // queries.
                    sb.Append("select g.z_pk,g.zheight,g.zwidth,g.zkind,g.zsavedassettype,g.zdatecreated,g.zmodificationdate,g.zdirectory,g.zfilename,a.zoriginalfilesize ");
                    if (isExistAdjus)
                    {
                        sb.Append(",g.ZHASADJUSTMENTS ");
                    }
                    sb.Append("from zgenericasset as g ");
                    sb.Append("left join zadditionalassetattributes as a ");
                    sb.Append("on g.z_pk=a.zasset) ");
                    // The filter applies to the wrapped subquery and keeps saved asset types 2, 3,
                    // 6 and 256; FetchPhotoData maps 2, 3 and 256 to named types and 6 to Other.
                    sb.Append("where zsavedassettype in (2,3,6,256)");
                    FetchPhotoData(sb.ToString());
                }
                else
                {
                    sb.Append("select * from (");
                    // ZKINDSUBTYPE appearing in this text is what makes FetchPhotoData read the
                    // subtype. ZTRASHEDSTATE is read there for any version above 7, so both must
                    // stay in this query.
                    sb.Append("select g.z_pk,g.zheight,g.zwidth,g.zkind,g.zsavedassettype,g.zdatecreated,g.zmodificationdate,g.ZKINDSUBTYPE,g.ZTRASHEDSTATE,g.zdirectory,g.zfilename,a.zoriginalfilesize,a.zoriginalfilename ");
                    if (isExistAdjus)
                    {
                        sb.Append(",g.ZHASADJUSTMENTS ");
                    }
                    if (CheckFieldIsExist(AssetTable, "ZPACKEDBADGEATTRIBUTES"))
                    {
                        sb.Append(",ZPACKEDBADGEATTRIBUTES ");
                    }
                    sb.Append("from " + AssetTable + " as g ");
                    sb.Append("left join zadditionalassetattributes as a ");
                    sb.Append("on g.z_pk=a.zasset) ");
                    sb.Append("where zsavedassettype in (2,3,6,256)");
                    FetchPhotoData(sb.ToString());
                }

            }
            else if (CheckTableExist("Photo"))
            {
                // Older layout: the reader below reads primaryKey, width and height by ordinals 0,
                // 2 and 3, so the column order of this select matters.
                string query = "select primaryKey,title,width,height,directory,filename,captureTime from Photo";
                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(query, dbConnection))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // IsSkip, checked before each row, ends the loop early and keeps
                                // the items already added.
                                CheckSuspendThread();
                                if (IsSkip) { break; }
                                PhotoModel pItem = new PhotoModel();
                                pItem.Zpk = reader.GetInt32(0);
                                pItem.Name = DBNull.Value == reader["title"] ? "" : reader["title"].ToString();
                                pItem.Width = reader.GetInt32(2);
                                pItem.Height = reader.GetInt32(3);
                                // A directory gets a trailing slash and the path has no leading
                                // one, e.g. DCIM and IMG_0001.JPG give DCIM/IMG_0001.JPG; a null
                                // directory leaves just the file name.
                                string directory = DBNull.Value == reader["directory"] ? "" : reader["directory"].ToString() + "/";
                                string filename = DBNull.Value == reader["filename"] ? "" : reader["filename"].ToString();
                                pItem.Path = directory + filename;
                                pItem.CreatTime = Convert.ToDouble(reader["captureTime"]);
                                // Every row from this table is treated as a camera roll item, so
                                // GetPhotoOfBackupFile never takes the PhotoLibrary shortcut here.
                                pItem.Type = PhotoType.CameroRoll;
                                // The original and thumbnail lookups, then the edited versions,
                                // are resolved before handlers see the item.
                                GetPhotoOfBackupFile(pItem);
                                GetPhotoOfBackupFile(pItem, true);
                                GetPhotoMutationsPath(pItem);
                                if (AnalysisProgressEvent != null)
                                {
                                    AnalysisProgressEvent(pItem);
                                }
                                PhotoItemList.Add(pItem);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed; items added before it stay in
                    // PhotoItemList and QueryData still returns normally.
                    LogMessager.WriteInfo(string.Format("Query Photo database failed.Message{0},Stack{1}", ex.Message, ex.StackTrace));
                }
            }

            // PhotoItemList must already exist, as QueryDataBaseData ensures, because its count is
            // logged here on every path.
            LogMessager.WriteInfo("Get Photo data count:" + PhotoItemList.Count.ToString());
            LogMessager.WriteInfo("---------Query Photo Datas end----------");
            return success;
        }

        /// <summary>
        /// Runs one asset query and turns each row into a PhotoModel; any exception is logged and
        /// stops the read, keeping the items added before it.
        /// </summary>
        private void FetchPhotoData(string sb)
        {
            try
            {
                // Detects the newer query by looking for ZKINDSUBTYPE in the SQL text itself, not
                // in the table schema; the iOS 7 query lacks it, so subtype handling is skipped
                // there.
                bool isTrash = CheckFieldIsExist("ZKINDSUBTYPE", sb);
                using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), dbConnection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                CheckSuspendThread();
                                if (IsSkip) { break; }
                                string directory = reader["zdirectory"] != null ? reader["zdirectory"].ToString() : "";
                                string filename = reader["zfilename"] != null ? reader["zfilename"].ToString() : "";
                                // The device path is built as /directory/filename, e.g.
                                // DCIM/100APPLE and IMG_0001.JPG give /DCIM/100APPLE/IMG_0001.JPG;
                                // originalPath keeps this form for the thumbnail even if the
                                // extension is changed below.
                                string path = "/" + directory + "/" + filename;
                                string originalPath = path;
                                if (!string.IsNullOrEmpty(path))
                                {
                                    PhotoModel pItem = new PhotoModel();
                                    pItem.Zpk = reader["z_pk"] != null ? Convert.ToInt32(reader["z_pk"]) : -1;
                                    if (isTrash)
                                    {
                                        pItem.PhotoKind = reader["ZKINDSUBTYPE"] != null ? Convert.ToInt32(reader["ZKINDSUBTYPE"]) : 0;
                                        // Subtype 2 sets IsVideoFormat and swaps the extension for
                                        // MOV, e.g. IMG_0001.JPG becomes IMG_0001.MOV; a name with
                                        // no dot becomes just MOV because LastIndexOf returns -1.
                                        if (pItem.PhotoKind == 2)
                                        {
                                            pItem.IsVideoFormat = true;
                                            filename = filename.Substring(0, filename.LastIndexOf(".") + 1) + "MOV";
                                            path = path.Substring(0, path.LastIndexOf(".") + 1) + "MOV";
                                        }
                                    }

                                    pItem.Name = filename;
                                    pItem.Path = path;
                                    pItem.Height = reader["zheight"] != DBNull.Value ? Convert.ToInt32(reader["zheight"]) : 0;
                                    pItem.Width = reader["zwidth"] != DBNull.Value ? Convert.ToInt32(reader["zwidth"]) : 0;
                                    // Ordinals 5 and 6 are zdatecreated and zmodificationdate in
                                    // both queries; a null date is stored as 0.
                                    pItem.CreatTime = reader.IsDBNull(5) ? 0 : reader.GetDouble(5);
                                    pItem.ModifyTime = reader.IsDBNull(6) ? 0 : reader.GetDouble(6);
                                    if (reader["zoriginalfilesize"] != null && !String.IsNullOrEmpty(reader["zoriginalfilesize"].ToString()))
                                    {
                                        // Sizes beyond the Int32 range are capped at Int32.MaxValue.
                                        pItem.FileSize = (int)Math.Min(Convert.ToInt64(reader["zoriginalfilesize"]), int.MaxValue);
                                    }
                                    // Built from originalPath, so a subtype 2 item keeps its
                                    // still-image extension here, e.g.
                                    // /PhotoData/Thumbnails/V2/DCIM/100APPLE/IMG_0001.JPG;
                                    // GetSourceImg takes its suffix from this value.
                                    pItem.ThumbnailImageDirectory = "/PhotoData/Thumbnails/V2" + originalPath;
                                    // Saved type mapping: 2 is PhotoStream, 3 CameroRoll, 256
                                    // PhotoLibrary, and 6 or any other value Other; an empty value
                                    // also gives Other and skips the trash check.
                                    if (reader["zsavedassettype"] != null && !string.IsNullOrEmpty(reader["zsavedassettype"].ToString()))
                                    {
                                        int type = Convert.ToInt32(reader["zsavedassettype"]);
                                        if (type == 2)
                                        {
                                            pItem.Type = PhotoType.PhotoStream;
                                        }
                                        else if (type == 3)
                                        {
                                            pItem.Type = PhotoType.CameroRoll;
                                        }
                                        else if (type == 256)
                                        {
                                            pItem.Type = PhotoType.PhotoLibrary;
                                        }
                                        else
                                        {
                                            pItem.Type = PhotoType.Other;
                                        }
                                        // ZTRASHEDSTATE exists only in the post-7 query, so the
                                        // version check guards the column read; a value of 1 flags
                                        // the item as deleted, while type 256 items are never
                                        // flagged.
                                        if (version.Major > 7 && type != 256)
                                        {
                                            if (reader["ZTRASHEDSTATE"] != DBNull.Value && Convert.ToInt32(reader["ZTRASHEDSTATE"]) == 1)
                                            {
                                                pItem.IsDeletedPhoto = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        pItem.Type = PhotoType.Other;
                                    }
                                    // zkind 1 sets IsVideo; this is separate from IsVideoFormat,
                                    // which comes from the subtype and only changes the path.
                                    if (reader["zkind"] != null && Convert.ToInt32(reader["zkind"]) == 1)
                                    {
                                        pItem.IsVideo = true;
                                    }
                                    else
                                    {
                                        pItem.IsVideo = false;
                                    }

                                    // Order matters: GetPhotoMutationsPath replaces
                                    // AdjustmentsList whenever it finds matches, and GetSourceImg
                                    // only creates the dictionary when it is missing, so running
                                    // GetSourceImg last keeps both sets of entries.
                                    GetPhotoOfBackupFile(pItem);
                                    GetPhotoMutationsPath(pItem);
                                    GetSourceImg(pItem);

                                    if (AnalysisProgressEvent != null)
                                    {
                                        AnalysisProgressEvent(pItem);
                                    }
                                    PhotoItemList.Add(pItem);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Query FetchPhotoData method failed.Message{0},Stack{1}", ex.Message, ex.StackTrace));
            }
        }
        /// <summary>
        /// 获取原始图片
        /// </summary>
        /// <param name="model"></param>
        private void GetSourceImg(PhotoModel model)
        {
            // Applies only to local backups and to items whose subtype made them video-formatted
            // while zkind is not 1. It looks for the still image stored beside the MOV path and
            // adds it to AdjustmentsList, keyed by its backup file.
            if (!FromiCloudBackup && model.IsVideoFormat && !model.IsVideo)
            {
                try
                {
                    // Strips the extension, e.g. /DCIM/100APPLE/IMG_0001.MOV gives
                    // /DCIM/100APPLE/IMG_0001, so manifest entries with any extension match by
                    // substring.
                    string thumbPath = model.Path.Substring(0, model.Path.LastIndexOf("."));
                    if (!string.IsNullOrEmpty(thumbPath) && _manifestDatas != null && _manifestDatas.Count > 0)
                    {
                        var tmpItems = _manifestDatas.Where(c => c.FilePath.Contains(thumbPath) && c.IsFileExist == true);
                        if (tmpItems != null && tmpItems.Count() > 0)
                        {
                            // The wanted extension comes from the thumbnail path, which kept the
                            // original name, so the example above looks for an entry ending in
                            // .jpg; the entry path is lowercased before the comparison.
                            var suffix = Path.GetExtension(model.ThumbnailImageDirectory).ToLower();
                            if (!string.IsNullOrEmpty(suffix))
                            {
                                var tmpModel = tmpItems.FirstOrDefault(p => p.FilePath.ToLower().EndsWith(suffix));
                                if (tmpModel != null && File.Exists(tmpModel.FileBackUpPath))
                                {
                                    if (model.AdjustmentsList == null)
                                    {
                                        model.AdjustmentsList = new Dictionary<string, string>();
                                    }
                                    // The key check avoids a duplicate-key exception when the same
                                    // backup file is already listed.
                                    if (!model.AdjustmentsList.ContainsKey(tmpModel.FileBackUpPath))
                                    {
                                        model.AdjustmentsList.Add(tmpModel.FileBackUpPath, tmpModel.FilePath);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// 获取备份路径
        /// </summary>
        /// <param name="model">照片数据模型</param>
        private void GetPhotoOfBackupFile(PhotoModel model, bool IsThumbnail = false)
        {
            // Looks up the original file or, with IsThumbnail, the thumbnail, from one of three
            // sources chosen by the iCloud flags. When nothing matches or the file is absent on
            // disk, the model is left unchanged, apart from the PhotoLibrary case.
            string manifestPath = "";
            string srcPath = "";
            if (IsThumbnail)
            {
                manifestPath = model.ThumbnailImageDirectory;
            }
            else
            {
                manifestPath = model.Path;
            }
            #region 原图
            if (!IsThumbnail)
            {
                // PhotoLibrary items (saved type 256) get an empty BackupPath and no search.
                if (model.Type == PhotoType.PhotoLibrary)
                {
                    model.BackupPath = "";
                    return;
                }
                if (FromiCloudBackup)
                {
                    if (IsiCloud9Backup)
                    {
                        // The iCloud 9 lookup builds the path directly under
                        // CameraRollDomain\Media in the backup root. The device path gets a
                        // leading slash and backslashes, e.g. DCIM/IMG_0001.JPG becomes
                        // \DCIM\IMG_0001.JPG and is appended to that folder.
                        var source = Path.Combine(_backupPath, "CameraRollDomain\\Media");
                        string sourcePath = "";
                        if (!String.IsNullOrEmpty(manifestPath))
                        {
                            if (!manifestPath.StartsWith("/"))
                            {
                                manifestPath = "/" + manifestPath;
                            }
                            sourcePath = manifestPath.Replace("/", "\\");
                        }
                        if (!String.IsNullOrEmpty(sourcePath))
                        {
                            var fileSource = source + sourcePath;
                            if (File.Exists(fileSource))
                            {
                                model.BackupPath = fileSource;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // The cache is created before it is filled, so it is read from
                        // iCloudData.db at most once per instance, even when the read yields no
                        // rows.
                        if (iCloudCacheList == null)
                        {
                            iCloudCacheList = new List<iCloudCacheModel>();
                            ReadiCloudDataBase();
                        }
                        if (iCloudCacheList != null && iCloudCacheList.Count > 0)
                        {
                            // The first cached entry whose relative path contains the device path
                            // and lies outside the thumbnail folder wins; its SavePath must exist
                            // on disk.
                            var tmpItems = iCloudCacheList.Where(c => c.RelativePath.Contains(manifestPath) && !c.RelativePath.Contains("PhotoData/Thumbnails/V2"));
                            if (tmpItems != null && tmpItems.Count() > 0)
                            {
                                var tmpModel = tmpItems.FirstOrDefault();
                                if (File.Exists(tmpModel.SavePath))
                                {
                                    srcPath = tmpModel.SavePath;
                                    model.BackupPath = srcPath;
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (_manifestDatas != null)
                    {

                        // Local backups match manifest entries by substring of FilePath, skipping
                        // thumbnails and entries not marked as existing; only the first match is
                        // tried, and if its backup file is missing no other match is checked.
                        var tmpItems = _manifestDatas.Where(c => c != null && !string.IsNullOrEmpty(c.FilePath) && c.FilePath.Contains(manifestPath) && !c.FilePath.Contains("PhotoData/Thumbnails/V2") && c.IsFileExist == true);
                        if (tmpItems != null && tmpItems.Count() > 0)
                        {
                            var tmpModel = tmpItems.FirstOrDefault();
                            if (File.Exists(tmpModel.FileBackUpPath))
                            {
                                srcPath = tmpModel.FileBackUpPath;
                                model.BackupPath = srcPath;
                                return;
                            }

                        }
                    }
                }
            }
            #endregion
            #region 缩略图
            else
            {
                // The iCloud thumbnail branches repeat the original-file searches above, with
                // manifestPath set to the thumbnail path and the result written to BackupPath.
                if (FromiCloudBackup)
                {
                    if (IsiCloud9Backup)
                    {
                        var source = Path.Combine(_backupPath, "CameraRollDomain\\Media");
                        string sourcePath = "";
                        if (!String.IsNullOrEmpty(manifestPath))
                        {
                            if (!manifestPath.StartsWith("/"))
                            {
                                manifestPath = "/" + manifestPath;
                            }
                            sourcePath = manifestPath.Replace("/", "\\");
                        }
                        if (!String.IsNullOrEmpty(sourcePath))
                        {
                            var fileSource = source + sourcePath;
                            if (File.Exists(fileSource))
                            {
                                model.BackupPath = fileSource;
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (iCloudCacheList == null)
                        {
                            iCloudCacheList = new List<iCloudCacheModel>();
                            ReadiCloudDataBase();
                        }
                        if (iCloudCacheList != null && iCloudCacheList.Count > 0)
                        {
                            var tmpItems = iCloudCacheList.Where(c => c.RelativePath.Contains(manifestPath) && !c.RelativePath.Contains("PhotoData/Thumbnails/V2"));
                            if (tmpItems != null && tmpItems.Count() > 0)
                            {
                                var tmpModel = tmpItems.FirstOrDefault();
                                if (File.Exists(tmpModel.SavePath))
                                {
                                    srcPath = tmpModel.SavePath;
                                    model.BackupPath = srcPath;
                                    return;
                                }

                            }
                        }
                    }


                }
                else
                {
                    if (_manifestDatas != null)
                    {

                        // For local thumbnails the thumbnail folder is not excluded, and an empty
                        // manifestPath is ruled out so Contains cannot match every entry; the
                        // result goes to BackupThumbnailPath.
                        var tmpItems = _manifestDatas.Where(c => c != null && !string.IsNullOrEmpty(c.FilePath) && !string.IsNullOrEmpty(manifestPath) && c.FilePath.Contains(manifestPath) && c.IsFileExist == true);
                        if (tmpItems != null && tmpItems.Count() > 0)
                        {
                            var tmpModel = tmpItems.FirstOrDefault();
                            if (File.Exists(tmpModel.FileBackUpPath))
                            {
                                srcPath = tmpModel.FileBackUpPath;
                                model.BackupThumbnailPath = srcPath;

                            }
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// 读取iCloud缓存数据库
        /// </summary>
        private void ReadiCloudDataBase()
        {
            // The local dbPath names the iCloud download cache in the backup folder and shadows
            // the field of the same name, which stays untouched.
            string dbPath = Path.Combine(ManifestManager.CreateInstence().BackUpFolder, "iCloudData.db");
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;"))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    // Only rows whose relative path contains Media/ are cached; SQLite's LIKE
                    // ignores ASCII case, so media/ matches too.
                    command.CommandText = "select * from download_file where relativePath like '%Media/%'";
                    var sqLite = command.ExecuteReader();
                    while (sqLite.Read())
                    {
                        iCloudCacheModel model = new iCloudCacheModel();
                        model.Domain = sqLite["Domain"] != DBNull.Value ? sqLite["Domain"].ToString() : "";
                        model.FileName = sqLite["FileName"] != DBNull.Value ? sqLite["FileName"].ToString() : "";
                        // Sizes beyond the Int32 range are capped at Int32.MaxValue.
                        model.FileSize = sqLite["FileSize"] != DBNull.Value ? (int)Math.Min(Convert.ToInt64(sqLite["FileSize"]), int.MaxValue) : 0;
                        model.RelativePath = sqLite["RelativePath"] != DBNull.Value ? sqLite["RelativePath"].ToString() : "";
                        model.SavePath = sqLite["SavePath"] != DBNull.Value ? sqLite["SavePath"].ToString() : "";
                        // Appends to the list the caller already created; both callers assign
                        // iCloudCacheList before calling.
                        iCloudCacheList.Add(model);
                    }
                }
                connection.Close();
            }
        }
        /// <summary>
        /// Finds edited versions under /PhotoData/Mutations that share the item's path without its
        /// extension, and records them in AdjustmentsList as backup file to device path.
        /// </summary>
        private void GetPhotoMutationsPath(PhotoModel photoItem)
        {
            if (photoItem == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(photoItem.Path))
            {
                return;
            }
            string tmpFolderName = "/PhotoData/Mutations";
            string backUpPath = "";
            string extendion = Path.GetExtension(photoItem.Path);
            // Removes the extension, e.g. /DCIM/100APPLE/IMG_0001.JPG gives
            // /PhotoData/Mutations/DCIM/100APPLE/IMG_0001 as the search text.
            string fileFullName = photoItem.Path.Replace(extendion, "");
            string mutaionsPath = tmpFolderName + fileFullName;
            if (_manifestDatas != null && _manifestDatas.Count > 0)
            {
                var tmpItem = _manifestDatas.Where(c => c.FilePath.Contains(mutaionsPath) && c.IsFileExist == true);
                if (tmpItem != null && tmpItem.Count() > 0)
                {
                    // Any match replaces an existing AdjustmentsList, dropping entries added
                    // earlier; GetSourceImg runs after this in FetchPhotoData, so its entry
                    // survives.
                    photoItem.AdjustmentsList = new Dictionary<string, string>();
                    foreach (ManifestDataModel item in tmpItem)
                    {
                        string tmpFilePath = item.FilePath.ToLower();
                        string LivePhotoName = "";
                        // For stills, the loop stops at the first entry whose path contains .jpg,
                        // .png or .gif, adding it only if its backup file exists; later entries
                        // are not checked either way.
                        if (photoItem.IsVideoFormat == false)
                        {
                            if (tmpFilePath.Contains(".jpg") || tmpFilePath.Contains(".png") || tmpFilePath.Contains(".gif"))
                            {
                                if (File.Exists(item.FileBackUpPath))
                                {
                                    backUpPath = item.FileBackUpPath;
                                    photoItem.AdjustmentsList.Add(backUpPath, item.FilePath);
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // For video-format items, each existing .mov is added. Then a non-.mov
                            // entry among the matches with the same lowercase base name, such as
                            // img_0001 for the still beside img_0001.mov, is added when its file
                            // exists.
                            if (tmpFilePath.Contains(".mov") && File.Exists(item.FileBackUpPath))
                            {
                                LivePhotoName = Path.GetFileNameWithoutExtension(tmpFilePath);
                                photoItem.AdjustmentsList.Add(item.FileBackUpPath, item.FilePath);
                                if (!string.IsNullOrEmpty(LivePhotoName))
                                {
                                    var tmpImgItem = tmpItem.FirstOrDefault(p => p.FilePath.ToLower().Contains(LivePhotoName) && p.FilePath.ToLower().Contains(".mov") == false);
                                    if (tmpImgItem != null)
                                    {
                                        string imgBasckUpPath = tmpImgItem.FileBackUpPath;
                                        if (!string.IsNullOrEmpty(imgBasckUpPath) && File.Exists(imgBasckUpPath) && !photoItem.AdjustmentsList.ContainsKey(imgBasckUpPath))
                                        {
                                            // If two .mov entries share a base name, the same
                                            // image is added only once.
                                            photoItem.AdjustmentsList.Add(imgBasckUpPath, tmpImgItem.FilePath);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A case-sensitive substring test of checkText for fieldName; it does not query the
        /// database schema.
        /// </summary>
        private bool CheckFieldIsExist(string fieldName, string checkText)
        {
            if (checkText.Contains(fieldName))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns true without reading either argument.
        /// </summary>
        public bool GetSourceBackupInfo(Version sourceVersion, string sourcebackupPath)
        {
            return true;
        }

        public void CloneDataBaseTables()
        {
        }

        public void MergeDadaBaseTables()
        {
        }
    }
}
