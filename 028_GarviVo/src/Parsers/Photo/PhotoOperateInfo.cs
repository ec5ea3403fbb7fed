/*
 * Holds the pending work of a photo sync in one shared instance. This includes photos to add,
 * grouped by album key and name, and photo IDs to remove, grouped by album key. It also keeps
 * flags and the key and name of the album being worked on, plus a default album key for each
 * device serial number. Callers fill the add list with AddSyncPhotos and the remove map with
 * AddRemovePhotos, then read them back through GetPhotoItem and the GetRemove methods. ReleaseData
 * clears the remove map and resets IsDelAlbum and AlbumKey, but leaves the add list, AlbumName,
 * IsCreateAlbums and the default keys as they are.
 */
using GarviVo.Parsers.iTunesCDB.Sync;
using System.Collections.Generic;
using System.Linq;

namespace GarviVo.Parsers.Photo
{
    public class PhotoOperateInfo
    {
        /// <summary>
        /// 是否新创建相册
        /// </summary>
        private bool _isCreateAlbums = false;
        /// <summary>
        /// 是否删除指定相册ID
        /// </summary>
        private bool _isDelAlbum = false;
        /// <summary>
        /// 是否添加到默认相册，不常用
        /// </summary>
        private bool _isAddToDefAlbum = true;
        /// <summary>
        /// 当前操作相册key
        /// </summary>
        private int _albumKey = 0;
        /// <summary>
        /// 默认相册Key
        /// </summary>
        private Dictionary<string, int> _defAddAlbumKeyDic = new Dictionary<string, int>();
        /// <summary>
        /// 添加照片到指定相册时，创建的相册名称
        /// </summary>
        private string _albumName = "";
        /// <summary>
        /// 操作相片列表
        /// </summary>
        private List<PhotoSyncModel> _syncPhotoList = new List<PhotoSyncModel>();
        /// <summary>
        /// 相册字典
        /// </summary>
        private Dictionary<string, string[]> _albumDictionary = new Dictionary<string, string[]>();
        /// <summary>
        /// 需要删除的相片及相册的字典(key:相册，value:PhotoId)
        /// </summary>
        private Dictionary<int, List<int>> removePhotos = new Dictionary<int, List<int>>();

        /// <summary>
        /// Created by the first call to getInstence and then handed to every caller, so all state
        /// in this class is shared across the program.
        /// </summary>
        private static PhotoOperateInfo _instence;

        /// <summary>
        /// 是否新创建相册
        /// </summary>
        public bool IsCreateAlbums
        {
            get { return _isCreateAlbums; }
            set { _isCreateAlbums = value; }
        }
        public bool IsAddToDefAlbum
        {
            get { return _isAddToDefAlbum; }
            set { _isAddToDefAlbum = value; }
        }
        /// <summary>
        /// 是否删除指定相册
        /// </summary>
        public bool IsDelAlbum
        {
            get { return _isDelAlbum; }
            set { _isDelAlbum = value; }
        }
        public int AlbumKey
        {
            get { return _albumKey; }
            set { _albumKey = value; }
        }
        public string AlbumName
        {
            get { return _albumName; }
            set { _albumName = value; }
        }
        /// <summary>
        /// 同步相片列表
        /// </summary>
        public List<PhotoSyncModel> SyncPhotoList
        {
            get { return _syncPhotoList; }
            set { _syncPhotoList = value; }
        }

        public Dictionary<string, string[]> AlbumDictionary
        {
            get { return _albumDictionary; }
            set { _albumDictionary = value; }
        }

        /// <summary>
        /// 获取PhotoOperateInfo实例
        /// </summary>
        /// <returns></returns>
        public static PhotoOperateInfo getInstence()
        {
            if (_instence == null)
            {
                _instence = new PhotoOperateInfo();
                return _instence;
            }
            else
                return _instence;
        }

        /// <summary>
        /// 添加同步的照片数据
        /// </summary>
        /// <param name="albumKey">相册key</param>
        /// <param name="albumName">相册名称</param>
        /// <param name="photoItem">图片对象数据</param>
        public void AddSyncPhotos(int albumKey,string albumName,PhotoModel photoItem)
        {
            // A group matches on both key and name: adding to (5, "A") twice gives one group with
            // two photos, while (5, "B") starts a second group.
            var albumItems=_syncPhotoList.Find(s=>s.AlbumKey==albumKey && s.AlbumName==albumName);
            if (albumItems == null)
            {
                PhotoSyncModel photoSync = new PhotoSyncModel();
                photoSync.AlbumKey = albumKey;
                photoSync.AlbumName = albumName;
                photoSync.PhotoLists.Add(photoItem);
                _syncPhotoList.Add(photoSync);
            }
            else
            {
                albumItems.PhotoLists.Add(photoItem);
            }

        }

        /// <summary>
        /// 获取指定相片Model数据
        /// </summary>
        /// <param name="AssetID"></param>
        /// <returns></returns>
        public PhotoModel GetPhotoItem(string AssetID)
        {
            PhotoModel photoItem = null;
            // Groups are searched in the order they were added, and the first photo with a
            // matching AssetId wins; the result stays null when no group holds it.
            foreach (var album in _syncPhotoList)
            {
                photoItem = album.PhotoLists.Find(p => p.AssetId == AssetID);
                if (photoItem != null)
                    break;
            }

            return photoItem;
        }


        /// <summary>
        /// 添加删除信息
        /// </summary>
        /// <param name="PhotoId"></param>
        /// <param name="AlbumKey"></param>
        public void AddRemovePhotos(int PhotoId,int AlbumKey)
        {
            // IDs are appended without any check for repeats, so calling this twice with photo 7
            // and album 3 stores [7, 7] under album 3.
            if (removePhotos.ContainsKey(AlbumKey))
            {
                removePhotos[AlbumKey].Add(PhotoId);
            }
            else
            {
                List<int> items = new List<int>();
                items.Add(PhotoId);
                removePhotos.Add(AlbumKey, items);
            }
        }

        /// <summary>
        /// 添加删除信息
        /// </summary>
        /// <param name="Photos">照片数据ID集</param>
        /// <param name="AlbumKey"></param>
        public void AddRemovePhotos(List<int> Photos, int AlbumKey)
        {
            // A null list makes AddRange throw. An empty list still creates an entry, so the album
            // key appears in GetRemoveAlbums with no photos under it.
            if (removePhotos.ContainsKey(AlbumKey))
            {
                removePhotos[AlbumKey].AddRange(Photos);
            }
            else
            {
                List<int> items = new List<int>();
                items.AddRange(Photos);
                removePhotos.Add(AlbumKey, items);
            }
        }

        /// <summary>
        /// 获取相册列表
        /// </summary>
        /// <returns></returns>
        public List<int> GetRemoveAlbums()
        {
            if (removePhotos == null)
                return null;

            // The keys are copied into a new list, so changing the returned list does not alter
            // the pending removals.
            return removePhotos.Keys.ToList();
        }

        /// <summary>
        /// 获取照片数据ID列表
        /// </summary>
        /// <returns></returns>
        public List<int> GetRemovePhotoList()
        {
            List<int> list = new List<int>();
            // IDs from every album are joined into one list in the dictionary's enumeration order,
            // keeping duplicates: album 3 → [7] and album 4 → [7, 8] give [7, 7, 8].
            foreach (var item in removePhotos)
            {
                list.AddRange(item.Value);
            }
            return list;
        }

        public List<int> GetAlbumRemovePhotos(int AlbumKey)
        {
            if (removePhotos.ContainsKey(AlbumKey))
            {
                // The stored list itself is returned, so adding to it or clearing it changes what
                // GetRemovePhotoList yields later; null means nothing is queued for that album.
                return removePhotos[AlbumKey];
            }
            return null;
        }

        /// <summary>
        /// 释放缓存数据
        /// </summary>
        public void ReleaseData()
        {
            // Clearing the dictionary only drops its references, so lists handed out earlier by
            // GetAlbumRemovePhotos keep their contents.
            IsDelAlbum = false;
            AlbumKey = 0;
            if (removePhotos != null)
                removePhotos.Clear();
        }

        /// <summary>
        /// 设置当前设备默认添加的相册ID
        /// </summary>
        /// <param name="key">设备的系列号</param>
        /// <param name="value">相册的ID号</param>
        public void SetDefAlbumKey(string key, int value)
        {
            // A null serial number is stored under the fixed key "DefKey". An existing key is
            // overwritten, so each serial keeps a single default.
            key = key == null ? "DefKey" : key;
            if (_defAddAlbumKeyDic.ContainsKey(key))
                _defAddAlbumKeyDic[key] = value;
            else
                _defAddAlbumKeyDic.Add(key, value);
        }
        /// <summary>
        /// 获取相册默认ID
        /// </summary>
        /// <param name="_currentZentevan"></param>
        /// <returns></returns>
        public int GetDefAlbumKey(ZenteVan _currentZentevan)
        {
            // -1000 is the result when no default has been set for any serial.
            int AlbumKey = -1000;
            // A null device or a missing DeviceInfo gives an empty serial, which skips the direct
            // lookup.
            string serialNum = _currentZentevan?.DeviceInfo != null ? _currentZentevan.DeviceInfo.SerialNumber : "";
            // Lookup falls back in order: first the device's own serial, then the last entry the
            // dictionary enumerates, then -1000. For example, if "A"→3 and then "B"→9 are
            // enumerated, a device "C" gets 9.
            if (!string.IsNullOrEmpty(serialNum)&&_defAddAlbumKeyDic.ContainsKey(serialNum))
            {
                AlbumKey = _defAddAlbumKeyDic[serialNum];
            }
            else if (_defAddAlbumKeyDic.Count > 0)
                AlbumKey = _defAddAlbumKeyDic.Last().Value;

            return AlbumKey;
        }
    }
}
