/*
 * Keeps one PhotoDataAccess per device serial number in a shared cache. On the first request for a
 * serial, it looks up the device through CIPodManager, loads that device's photo data, and stores
 * the result. RefreshPhotoData reuses a cached entry, and while isRefreshComplete is false it
 * deletes that entry's local photo database file and loads again; it then sets the flag.
 * GetPhotoDataAccess and RefreshPhotoData both lock photoLock, and RefreshPhotoData calls
 * GetPhotoDataAccess while holding it, which works because a C# lock can be re-entered by the
 * thread that holds it. RemovePhotoDataCaches disposes an entry through OnDisposable and then
 * drops it.
 */
using DorlaNo.Parsers.Photo;
using GarviVo.CPod;
using GarviVo.Parsers.Backup;
using System.Collections.Generic;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace GarviVo.Parsers.Photo
{
    public class PhotoManage
    {
        private object photoLock = new object();
        /// <summary>
        /// key:序列号
        /// </summary>
        private Dictionary<string, PhotoDataAccess> _cachesPhotoData = new Dictionary<string, PhotoDataAccess>();
        /// <summary>
        /// 相片缓存表是否已经刷新成功
        /// </summary>
        public bool isRefreshComplete = false;

        private static PhotoManage _instence;

        public Dictionary<string, PhotoDataAccess> CachesPhotoData
        {
            get { return _cachesPhotoData; }
            set { _cachesPhotoData = value; }
        }

        public static PhotoManage getInstence()
        {
            // The instance is created on the first call and returned unchanged on every later
            // call.
            if (_instence == null)
            {
                _instence = new PhotoManage();
                return _instence;
            }
            else
                return _instence;
        }

        /// <summary>
        /// 获取设备相片数据
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public PhotoDataAccess GetPhotoDataAccess(string serialNumber)
        {
            // The lookup, load and insert all happen under photoLock, so two callers asking for
            // the same serial cannot both load it; the second waits and then finds the cached
            // entry.
            lock (photoLock)
            {
                if (CachesPhotoData.ContainsKey(serialNumber))
                {
                    return CachesPhotoData[serialNumber];
                }
                else
                {
                    // The device is found with the same serial number that serves as the cache
                    // key.
                    ZenteVan _zentevan = CIPodManager.getInstence().GetCIPodByKey(serialNumber);
                    PhotoDataAccess photoDataAccess = new PhotoDataAccess();
                    LogMessager.WriteInfo(string.Format("Start load ({0}) device photo.", serialNumber));
                    photoDataAccess.LoadDevicePhotoData(_zentevan);
                    // The key is checked again before Add because Dictionary.Add throws on a key
                    // that is already present.
                    if (!CachesPhotoData.ContainsKey(serialNumber))
                    {
                        CachesPhotoData.Add(serialNumber, photoDataAccess);
                    }
                    return photoDataAccess;
                }
            }
        }

        /// <summary>
        /// 重新刷新设备照片缓存数据
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public PhotoDataAccess RefreshPhotoData(string serialNumber)
        {
            lock (photoLock)
            {
                PhotoDataAccess data = null;
                ZenteVan _zentevan = CIPodManager.getInstence().GetCIPodByKey(serialNumber);
                if (CachesPhotoData.ContainsKey(serialNumber))
                {
                    data = CachesPhotoData[serialNumber];
                    // Once the flag is true, later refreshes of any cached serial return the
                    // existing data without reloading, until something sets the public flag back
                    // to false.
                    if (!isRefreshComplete)
                    {
                        // A reload happens only when deleting the old local database file reports
                        // success; otherwise the cached object is returned as it was.
                        if (Tools.TryDeleteFile(data.PhotoNativeDbPath))
                        {
                            // The path is emptied before the reload, since the file it named has
                            // just been deleted.
                            data.PhotoNativeDbPath = "";
                            data.LoadDevicePhotoData(_zentevan);
                        }
                    }
                }
                else
                {
                    // An uncached device gets a fresh load, so there is no file to delete first;
                    // this nested call re-enters photoLock on the same thread.
                    data = GetPhotoDataAccess(serialNumber);
                }
                isRefreshComplete = true;
                return data;
            }
        }

        public void RemovePhotoDataCaches(string serialNumber)
        {
            if (CachesPhotoData.ContainsKey(serialNumber))
            {
                // The entry is disposed and then removed, so a later GetPhotoDataAccess for this
                // serial builds and loads a new one.
                CachesPhotoData[serialNumber].OnDisposable();
                CachesPhotoData.Remove(serialNumber);
            }
        }
    }
}
