using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GarviVo;
using GarviVo.Parsers.iTunesDB;
using System.Data.SQLite;
using GarviVo.Entity;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace GarviVo.Util
{
    /// <summary>
    /// 配合SyncHelper进行工作的MediaLibrary.sqlitedb临时数据库文件执行数据库查询操作
    /// 主要用于从该数据库中获取库资源的媒体标识Id,支持的Version>=8.0;
    /// Step:
    /// 1.调用ExtractDeviceDBFiles获取iTunesProvider中所使用的iTunesDB数据
    /// 2.传递获取到的iTunesDB数据到该类的sqlitedb临时数据库文件中执行所需工作内容
    /// 3.将数据库转化成对应的ItemInfo数据
    /// </summary>
    public class MediaLibraryDBHelper
    {
        /// <summary>
        /// Major iOS version of the device; it stays 8 when the device reports no version.
        /// </summary>
        public int VersionChat
        {
            get { return versionchat; }
        }
        private Dictionary<long, long> artworkDict = new Dictionary<long, long>();
        //The main library connection object
        private SQLiteConnection _libraryConnection = null;
        private ZenteVan _zentevan;
        private int versionchat = 8;

        /// <summary>
        /// ctor
        /// </summary>
        public MediaLibraryDBHelper(ZenteVan zentevan)
        {
            _zentevan = zentevan;
            GetDeviceVersion();
        }

        /// <summary>
        /// 获取设备版本号
        /// </summary>
        private void GetDeviceVersion()
        {
            string version = _zentevan.DeviceInfo.Version;
            //如果读取不到，则在Sync Help中已经处理过了，这里不对异常情况进行处理;
            if(!string.IsNullOrEmpty(version))
            {
                // Only the major component is kept; for example "9.3.5" gives 9.
                System.Version ver = CommonTools.ConverStringToVersion(version);
                versionchat = ver.Major;
            }
        }
        /// <summary>
        /// Create the database connection to the file 1.Create the Database connection to open the database;2.Get album & Track medialLibrary file
        /// </summary>
        /// <returns></returns>
        public bool OpenDataBase()
        {
            bool success = true;
            try
            {
                if (this._zentevan == null)
                {
                    return false;
                }

                // With no path, this helper runs its own extraction, which also sets MediaDBPath
                // on the device object for other users.
                if (string.IsNullOrEmpty(this._zentevan.MediaDBPath))
                {
                    //DBHelper需要自己生成一份跟设备扫描一样的数据库，需要自己调用

                    ExtractDeviceDBFiles extract = new ExtractDeviceDBFiles(this._zentevan, ExtractType.MediaLibrary);
                    extract.StartExtract();
                    if(string.IsNullOrEmpty(this._zentevan.MediaDBPath))
                    {
                        LogMessager.WriteInfo("Read MediaDataBase Is Error.");
                        return false;
                    }
                }
                //读取MediaLibrary.sqlitedb,eg："Data Source=/db.sqlite;Version=3;"
                _libraryConnection = new SQLiteConnection("Data Source=" + this._zentevan.MediaDBPath + ";Version=3;");
                _libraryConnection.Open();
                //成功执行之后返回成功状态
                success = true;
            }
            catch (Exception)
            {
                //标记返回失败
                success = false;
            }

            return success;
        }

        /// <summary>
        /// 关闭MediaLibrary.sqlitedb数据库连接
        /// </summary>
        public void CloseDB()
        {
            // The field is not set to null here, so calling Disposable afterwards disposes the
            // connection a second time.
            if (_libraryConnection != null)
            {
                _libraryConnection.Close();
                _libraryConnection.Dispose();
            }
        }

        /// <summary>
        /// Get ios9.3.5 version Artwork from MediaLibrary
        /// </summary>
        /// <param name="MediaTracks"></param>
        public void ReadiOS9ArtworkItems(List<Track> MediaTracks)
        {
            string artworkPath = "/iTunes_Control/iTunes/Artwork/Originals";
            foreach (Track track in MediaTracks)
            {
                long pid = 0;
                // This first looks up item_pid by sync_id; the pid is worked out but never used in
                // the queries below, which all use DBId.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT item_pid FROM item_store where sync_id = @sync_id", _libraryConnection))
                {
                    cmd.Parameters.AddWithValue("@sync_id", track.DBId);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A DBNull value makes long.Parse("") throw, because the null check
                            // does not catch DBNull.
                            pid = reader["item_pid"] != null ? long.Parse(reader["item_pid"].ToString()) : 0;
                            break;
                        }
                    }
                }
                if(pid == 0)
                {
                    pid = track.DBId;
                }

                bool isGet = false;
                // The first attempt treats DBId as the entity pid directly; the fallback below
                // maps sync_id to item_pid when that finds nothing.
                using (SQLiteCommand cmd = new SQLiteCommand(@"select relative_path from artwork where artwork.artwork_token =(
select artwork_token from artwork_token where entity_pid = @entity_pid)", _libraryConnection))
                {
                    cmd.Parameters.AddWithValue("@entity_pid", track.DBId);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ArtworkEntity entity = new ArtworkEntity();
                            string relativePath = reader["relative_path"] != null ? reader["relative_path"].ToString() : "";

                            if (!String.IsNullOrEmpty(relativePath))
                            {
                                entity.FilePath = Path.Combine(artworkPath, relativePath);
                                track.ArtworkList.Add(entity);
                                isGet = true;
                            }
                        }
                    }
                }
                if (!isGet)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(@"select relative_path from artwork where artwork.artwork_token =(
select artwork_token from artwork_token where entity_pid = (
select item_pid from item_store where sync_id =@sync_id))", _libraryConnection))
                    {
                        cmd.Parameters.AddWithValue("@sync_id", track.DBId);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ArtworkEntity entity = new ArtworkEntity();
                                string relativePath = reader["relative_path"] != null ? reader["relative_path"].ToString() : "";

                                if (!String.IsNullOrEmpty(relativePath))
                                {
                                    entity.FilePath = Path.Combine(artworkPath, relativePath);
                                    track.ArtworkList.Add(entity);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get Version Less than ios9 Artwork from MediaLibrary
        /// </summary>
        /// <param name="MediaTracks"></param>
        public void ReadiOS8ArtworkItems(List<Track> MediaTracks)
        {
            string ArtworkPath = "/iTunes_Control/iTunes/Artwork/Originals";
            foreach (Track track in MediaTracks)
            {
                //如果没有第二检查封面的话那么需要专门之前的检查方法（如果先检查iOS9的，那么检查起来无疑多浪费一些）
                using (SQLiteCommand cmd = new SQLiteCommand(@"select relative_path from artwork where artwork.artwork_token =(
select sync_artwork_token from item_artwork where item_pid = (
select item_pid from item_store where sync_id =@sync_id))", _libraryConnection))
                {
                    cmd.Parameters.AddWithValue("@sync_id", track.DBId);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ArtworkEntity entity = new ArtworkEntity();
                            string relativePath = reader["relative_path"] != null ? reader["relative_path"].ToString() : "";

                            if (!String.IsNullOrEmpty(relativePath))
                            {
                                entity.FilePath = Path.Combine(ArtworkPath, relativePath);
                                track.ArtworkList.Add(entity);
                            }
                        }
                    }
                }
            }

        }

        //新版本的机器
        public void ReadNewIosArtworkItems(List<Track> MediaTracks)
        {
            foreach (Track track in MediaTracks)
            {
                //如果没有第二检查封面的话那么需要专门之前的检查方法（如果先检查iOS9的，那么检查起来无疑多浪费一些）
                string SQL = @"select sync_artwork_token from item_artwork where item_artwork.item_pid =(select item_pid from item_store where sync_id =@sync_id)";
                using (SQLiteCommand cmd = new SQLiteCommand(SQL, _libraryConnection))
                {
                    cmd.Parameters.AddWithValue("@sync_id", track.DBId);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ArtworkEntity entity = new ArtworkEntity();
                            string artworkId = reader["sync_artwork_token"] != null ? reader["sync_artwork_token"].ToString() : "";

                            if (!String.IsNullOrEmpty(artworkId))
                            {
                                // Newer layout: the token is SHA-1 hashed to 40 hex chars; the
                                // first two pick the folder and the rest, with ".jpeg" or ".jpg",
                                // is the file name.
                                string hash = ConvertArtworkCacheID(artworkId);
                                string artPath = GetIos8ArtworkFileName(hash);
                                entity.FilePath = artPath;
                                track.ArtworkList.Add(entity);
                            }
                        }
                    }
                }
            }
        }

        public List<string> ReadArtworkFormatIDs() 
        {
            string formatid = "";

            List<string> listFormat = new List<string>();
            using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT format_id FROM artwork_info group by format_id", _libraryConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        formatid = reader["format_id"] != DBNull.Value ? reader["format_id"].ToString() : "";
                        if (!string.IsNullOrEmpty(formatid))
                        {
                            listFormat.Add(formatid);

                        }
                    }
                }
            }
            return listFormat;
        }

        /// <summary>
        /// 读取歌曲与artwork_cache_id信息;
        /// item_extra这个数据表并没有通过基类实现，若有需要可以直接写这方面的。在SyncHelper中。
        /// </summary>
        public void ReadTrackArtworkInfos()
        {
            //读取item_extra数据；
            string SQLText = "";
            // On iOS 7 the key is the sync_id through a join; later versions key by item_pid, so
            // lookups must use the matching id for the device version.
            if (_zentevan.DeviceInfo.Version != null && _zentevan.DeviceInfo.Version.StartsWith("7."))
            {
                SQLText = "SELECT artwork_cache_id,item_store.sync_id as pid FROM item_store,item_extra where item_store.item_pid = item_extra.item_pid";
            }
            else
            {
                //如果是IOS8以后的系统，item_pid是可靠数据，在后续进行artwork缓存ID查询
                SQLText = "SELECT artwork_cache_id,item_pid as pid FROM item_extra";
            }
            using (SQLiteCommand cmd = new SQLiteCommand(SQLText, _libraryConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        long artworkId = reader["artwork_cache_id"] != DBNull.Value ? (long)reader["artwork_cache_id"] : 0;

                        long pid = reader["pid"] != DBNull.Value ? (long)reader["pid"] : 0;
                        // When the same pid appears more than once, the first row wins and later
                        // ones are ignored.
                        if (!artworkDict.ContainsKey(pid))
                        {
                            artworkDict.Add(pid, artworkId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 通过ｆｉｌｅ的sync_id，然后捞artwork_cache_id
        /// </summary>
        /// <param name="DBId"></param>
        /// <returns></returns>
        public string ReadTrackArtworkFileName(long DBId)
        {
            //通过读取DB文件，获取文件封面信息
            //再读取文件对应封面路径
            //拼接两者成为Artwork文件名公示
            long aRtWorkID = 0;
            //获取文件对应的artwork_cache_id
            if (artworkDict.ContainsKey(DBId))
            {
                aRtWorkID = artworkDict[DBId];
            }
            // A track with no entry hashes "0", which still produces a path; callers cannot tell
            // it apart from a real artwork.
            string hash = ConvertArtworkCacheID(aRtWorkID.ToString());
            return GetArtworkFileName(hash);
        }

        #region 获取封面路径文件

        /// <summary>
        /// 获取封面文件路径
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        private string GetArtworkFileName(string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return null;
            }

            hash = hash.ToLower();
            string fileName = "";
            string FolderName = GetArtworkFolderName(hash);
            if(!string.IsNullOrEmpty(FolderName))
            {
                // For a 40-char SHA-1 hex this keeps characters 2..17, a 16-char name after the
                // two-char folder prefix.
                fileName = hash.Substring(2, hash.Length - 24);
                fileName = CheckFileName(FolderName, fileName);
                fileName = FolderName + "/" + fileName;
            }
            
            return fileName;
        }


        //新版本iOS 8 获取封面路径
        private string GetIos8ArtworkFileName(string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return null;
            }

            hash = hash.ToLower();
            string fileName = "";
            string faileFolder = GetArtworkFolderName(hash);
            if (!string.IsNullOrEmpty(faileFolder))
            {
                faileFolder = "/iTunes_Control/iTunes/Artwork/Originals/" + faileFolder;
                fileName = hash.Substring(2, hash.Length - 2) + ".jpeg";
                fileName = faileFolder + "/" + fileName;
                // .jpeg is tried first; .jpg is returned without checking, so the path may still
                // not exist.
                if (!_zentevan.FileSystem.FileExists(fileName))
                {
                    fileName = hash.Substring(2, hash.Length - 2) + ".jpg";
                    fileName = faileFolder + "/" + fileName;
                }
            }

            return fileName;
        }

        /// <summary>
        /// 检查文件，返回存在的正确格式的文件。
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string CheckFileName(string folderName,string fileName)
        {
            string finalName = "";

            string filePath = @"/iTunes_Control/iTunes/Artwork/" + folderName;

            if (_zentevan.FileSystem.DirectoryExists(filePath))
            {
                //读目录中的文件，进行比对如果相同则直接返回该文件名，
                //如果不相同，则判断存在
                //01 == 1
                //09 == 9
                List<FileInfoEntity> fileInfos = _zentevan.FileSystem.GetAllFiles(filePath);
                if (fileInfos != null)
                {
                    foreach (FileInfoEntity info in fileInfos)
                    {
                        // Directory entries are named "<hex>_<suffix>"; only the part before the
                        // first underscore is compared.
                        string[] arrText = info.FileName.Split('_');
                        if (arrText != null)
                        {
                            string curFileHex = arrText.First();
                            if (curFileHex == fileName)
                            {
                                //获取文件名的封面是正确格式
                                finalName = fileName;
                                break;
                            }
                            else
                            {
                                // The fallback compares with every '0' removed, which covers
                                // missing zero padding ("01" vs "1") but can also match names that
                                // differ only in zeros.
                                string fileNameTemp_0 = curFileHex.Replace("0", "");
                                string iosFileHex_0 = fileName.Replace("0", "");
                                if (fileNameTemp_0 == iosFileHex_0)
                                {
                                    finalName = curFileHex;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return finalName;
        }

        /// <summary>
        /// 获取封面名称文件夹
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        private string GetArtworkFolderName(string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return null;
            }
            // The first two hex characters of the hash name the folder; except on iOS 8, a leading
            // zero is dropped, so "0a" becomes "a".
            string folder = hash.Substring(0, 2);
            //非iOS 8的设备，以"0"开头的文件夹名需要去掉开头的"0"
            if (_zentevan.DeviceInfo.Version != null && !_zentevan.DeviceInfo.Version.StartsWith("8.") && folder.StartsWith("0"))
            {
                folder = folder.Substring(1, folder.Length - 1);
            }
            return folder;
        }

        /// <summary>
        /// ConvertArtworkCacheID
        /// </summary>
        /// <param name="CacheId"></param>
        /// <returns></returns>
        private string ConvertArtworkCacheID(string CacheId)
        {
            string res = "";
            if (string.IsNullOrEmpty(CacheId))
            {
                return res;
            }
            try
            {
                // SHA-1 of the UTF-8 decimal text of the id; the output is 40 uppercase hex chars,
                // lower-cased later by the callers.
                SHA1CryptoServiceProvider Sha1 = new SHA1CryptoServiceProvider();

                byte[] md5 = System.Text.Encoding.UTF8.GetBytes(CacheId);
                byte[] md5_result = Sha1.ComputeHash(md5);
                Sha1.Clear();
                md5 = null;
                Sha1.Dispose();

                res = BitConverter.ToString(md5_result).Replace("-", "");
            }
            catch (Exception)
            {

                res = "";
            }
            return res;
        }

        #endregion

        #region Dispose
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Disposable()
        {
            if (_libraryConnection != null)
            {
                _libraryConnection.Dispose();
                _libraryConnection = null;
            }
        }

        /// <summary>
        /// 释放扫描申请到的不必要的资源
        /// </summary>
        public void UnReleaseData()
        {
            if (artworkDict != null)
            {
                artworkDict.Clear();
            }
        }
        #endregion
    }
}
