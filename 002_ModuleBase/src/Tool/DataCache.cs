/*
 * Caches data read from Android devices per device number and per data category, going back to the
 * device only when a category is marked invalid or when deleted items are asked for and not yet
 * loaded. AndroidDataCacheService is a process-wide singleton holding one DeviceData per device
 * number, and each DeviceData holds one DeviceDataCategory per category, which owns the cached
 * normal and deleted item lists. A query runs QueryData, GetData, DeviceData.GetData and then
 * DeviceDataCategory.GetData. On a miss it comes back out through a callback that builds an
 * AndroidDataService for the device. Invalidation marks categories for reload and clears their
 * lists, while the device-connected event removes a device's entry and flags its categories as
 * removed.
 */
using Module.Base.Model.DataDisplayed;
using Project.AndroidData.Connect;
using Project.Enums.Data;
using Service.Android;
using Service.Android.Connection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Utilities.ThreadInvoke;

namespace Module.Base.Tool
{
    /// <summary>
    /// Reached only through Instance; the constructor subscribes to the connect event, so when that
    /// event fires the cache held for that device's serial number is dropped.
    /// </summary>
    public class AndroidDataCacheService
    {
        #region Single

        /// <summary>
        /// Guards only the first creation of the singleton in Instance.
        /// </summary>
        private static object _lockInit = new object();
        private static AndroidDataCacheService _instance;
        /// <summary>
        /// Upper bound on QueryData calls inside GetData at one time; further callers wait in
        /// QueryData's polling loop.
        /// </summary>
        private const int _maxQueryThreadCount = 8;

        #region 属性

        /// <summary>
        /// 当前是否为设备管理模块
        /// </summary>
        public bool IsDeviceManagerModule { get; set; }

        #endregion

        /// <summary>
        /// Number of QueryData calls currently inside GetData; changed through Interlocked and read
        /// without a lock in the wait loop.
        /// </summary>
        private int _processeThreadCount;
        /// <summary>
        /// Serializes creation of a new DeviceData, so two callers for the same unseen device end
        /// up sharing one entry.
        /// </summary>
        private object _lockGetData = new object();
        private object _lockThreadCount = new object();

        /// <summary>
        /// 所有设备的数据
        /// </summary>
        private ConcurrentDictionary<string, DeviceData> DataCaches;

        private AndroidDataCacheService()
        {
            DataCaches = new ConcurrentDictionary<string, DeviceData>();
            // The constructor is reached only from Instance, so this subscription is made once and
            // holds for the life of the singleton.
            AndroidConnect.Instance.DeviceConnectedEvent += Instance_DeviceConnectedEvent;
        }

        public static AndroidDataCacheService Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from creating a second
                // instance.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new AndroidDataCacheService();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion Single

        #region 判断数据是否需要刷新

        /// <summary>
        /// 判断数据是否需要刷新
        /// </summary>
        /// <param name="deviceNumber"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public bool IsCategoryInvalided(string deviceNumber, DataCategory category)
        {
            // An empty device number is reported as needing refresh, as is a device with no cache
            // entry yet.
            if (string.IsNullOrEmpty(deviceNumber))
            {
                return true;
            }
            if (DataCaches.TryGetValue(deviceNumber, out DeviceData ct))
            {
                return ct.IsCategoryInvalided(category);
            }
            return true;
        }

        /// <summary>
        /// 判界整个设备的数据是否需要刷新
        /// </summary>
        /// <param name="deviceNumber"></param>
        /// <returns></returns>        
        public bool IsAllDataInvalided(string deviceNumber)
        {
            // Same defaults as IsCategoryInvalided, applied to the whole device.
            if (string.IsNullOrEmpty(deviceNumber))
            {
                return true;
            }
            if (DataCaches.TryGetValue(deviceNumber, out DeviceData ct))
            {
                return ct.IsAllDataInvalided();
            }
            return true;
        }

        /// <summary>
        /// 数据是否正在加载
        /// </summary>
        /// <param name="deviceNumber"></param>
        /// <returns></returns>
        public bool IsLoadingData(string deviceNumber)
        {
            // Unlike the other checks, an empty number counts as loading, while a device with no
            // cache entry counts as not loading.
            if (string.IsNullOrEmpty(deviceNumber))
            {
                return true;
            }

            if (DataCaches.TryGetValue(deviceNumber, out DeviceData ct))
            {
                return ct.IsLoadingData();
            }
            return false;
        }

        #endregion 判断数据是否需要刷新

        /// <summary>
        /// Reads the category's data as it is on the phone, without deleted items.
        /// </summary>
        public Task QueryData(string deviceNumber, Model.DataDisplayed.DataCategoryBase dataCategory)
        {
            return QueryData(deviceNumber, dataCategory, false);
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="deviceNumber"></param>
        /// <param name="dataCategory"></param>
        /// <param name="isQueryDeletedData"></param>
        /// <returns></returns>
        public async Task QueryData(string deviceNumber, Model.DataDisplayed.DataCategoryBase dataCategory, bool isQueryDeletedData)
        {
            // Polls every 300 ms, blocking the calling thread, until fewer than
            // _maxQueryThreadCount queries are inside GetData.
            while (_processeThreadCount >= _maxQueryThreadCount)
            {
                System.Threading.Thread.Sleep(300);
            }

            System.Threading.Interlocked.Increment(ref _processeThreadCount);

            List<DataItemBase> data;
            try
            {
                data = await this.GetData(deviceNumber, dataCategory.CategoryType, isQueryDeletedData);
            }
            finally
            {
                // Decrementing in finally means a failing GetData still frees its slot; the
                // exception then propagates and nothing below runs, so dataCategory is left
                // unchanged.
                System.Threading.Interlocked.Decrement(ref _processeThreadCount);
            }

            // Each item is linked back to the category node it will be shown under.
            data.ForEach(p => { p.Parent = dataCategory; });

            // Clear followed by AddRange replaces the children wholesale, so items from an earlier
            // query never stay next to new ones.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                dataCategory.Child.Clear();
                dataCategory.Child.AddRange(data);
            });

            // Check boxes are enabled only when the query returned at least one item; ItemCount
            // comes from the category's GetTotalCount rather than from data.Count.
            dataCategory.IsCheckEnabled = data.Count > 0;
            dataCategory.IsDataLoaded = true;
            dataCategory.IsLoadingData = false;
            dataCategory.ItemCount = dataCategory.GetTotalCount();

        }

        #region 获取数据

        /// <summary>
        /// 获取设备数据
        /// </summary>
        /// <param name="deviceNumber"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        private async Task<List<DataItemBase>> GetData(string deviceNumber, DataCategory category, bool isQueryDeletedData)
        {
            // An empty device number yields an empty list without creating a cache entry.
            if (string.IsNullOrEmpty(deviceNumber))
            {
                return new List<DataItemBase>();
            }

            DeviceData data;
            // The fast path reads without the lock; only a missing device takes _lockGetData,
            // where TryGetValue is repeated so that a DeviceData added by another thread in the
            // meantime is reused instead of replaced.
            if (!DataCaches.ContainsKey(deviceNumber))
            {
                lock (_lockGetData)
                {
                    if (!DataCaches.TryGetValue(deviceNumber, out data))
                    {
                        data = new DeviceData(deviceNumber);
                        DataCaches.TryAdd(deviceNumber, data);
                    }
                }
            }
            else
            {
                DataCaches.TryGetValue(deviceNumber, out data);
            }

            // OnReloadData is handed down as the loader, which is called only when the category
            // has to go to the device.
            return await data.GetData(category, isQueryDeletedData, OnReloadData);
        }

        /// <summary>
        /// 重新加载数据
        /// </summary>
        /// <param name="deviceNumber"></param>
        /// <param name="category"></param>
        /// <param name="isQueryDeleted"></param>
        /// <returns></returns>
        private List<DataItemBase> OnReloadData(string deviceNumber, DataCategory category, bool isQueryDeleted)
        {
            // A new AndroidDataService is created for the given device number on every reload.
            var service = new AndroidDataService(deviceNumber);

            return service.QueryData(category, isQueryDeleted);
        }

        #endregion 数据相关

        #region 侦听设备更改

        /// <summary>
        /// 设备已连接
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_DeviceConnectedEvent(AdbDevice obj)
        {
            // The null-conditional passes null for a null device, and RemoveData returns early on
            // that.
            RemoveData(obj?.SerialNumber);
        }

        #endregion

        #region 刷新

        /// <summary>
        /// 通过category刷新数据
        /// </summary>
        public void SetDataInvalid(string deviceNumber, DataCategory category)
        {
            // Invalidation does nothing for empty numbers and for devices not yet cached; it never
            // creates entries.
            if (string.IsNullOrEmpty(deviceNumber))
            {
                return;
            }
            if (DataCaches.TryGetValue(deviceNumber, out DeviceData ct))
            {
                ct.SetDataInvalid(category);
            }
        }

        /// <summary>
        /// 通过deviceNumber刷新数据
        /// </summary>
        public void SetAllDataInvalid(string deviceNumber)
        {
            if (string.IsNullOrEmpty(deviceNumber))
            {
                return;
            }
            if (DataCaches.TryGetValue(deviceNumber, out DeviceData ct))
            {
                ct.SetAllDataInvalid();
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="deviceNumber"></param>
        private void RemoveData(string deviceNumber)
        {
            if (string.IsNullOrEmpty(deviceNumber))
            {
                return;
            }

            // TryRemove takes the entry out first, so a later GetData builds a fresh DeviceData;
            // the removed one is then emptied, and its categories are flagged so a GetData already
            // holding one of them returns empty lists without calling the device.
            if (DataCaches.TryRemove(deviceNumber, out DeviceData data))
            {
                data.RemoveAllData();
            }
        }

        #endregion 刷新

    }

    /// <summary>
    /// Per-device map from category to cached category data; categories are created on first
    /// GetData and leave the map only through RemoveAllData.
    /// </summary>
    internal class DeviceData
    {
        public string DeviceNumber { get; private set; }

        private ConcurrentDictionary<DataCategory, DeviceDataCategory> _data;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceData(string number)
        {
            this.DeviceNumber = number;
            _data = new ConcurrentDictionary<DataCategory, DeviceDataCategory>();
        }

        /// <summary>
        /// 获取某一个种类的数据
        /// </summary>
        /// <param name="category"></param>
        /// <param name="isQueryDeletedData"></param>
        /// <returns></returns>
        public async Task<List<DataItemBase>> GetData(DataCategory category, bool isQueryDeletedData, Func<string, DataCategory, bool, List<DataItemBase>> reloadCallBack)
        {
            // Creates the category entry on the first request for it.
            if (!_data.TryGetValue(category, out DeviceDataCategory data))
            {
                data = new DeviceDataCategory(category, DeviceNumber);
                _data.TryAdd(category, data);
            }

            // Binds DeviceNumber so DeviceDataCategory supplies only the category and the deleted
            // flag; a null reloadCallBack makes this wrapper return null, which the category
            // stores as an empty list.
            Func<DataCategory, bool, List<DataItemBase>> callback = (dc, isQueryDeleted) =>
            {
                return reloadCallBack?.Invoke(DeviceNumber, dc, isQueryDeleted);
            };

            return await data.GetData(isQueryDeletedData, callback);
        }

        #region 刷新某一类型的数据

        /// <summary>
        /// 刷新某一类型的数据
        /// </summary>
        public void SetDataInvalid(DataCategory category)
        {
            // Categories never requested are not created here, so IsCategoryInvalided keeps
            // reporting them as invalid through its default.
            if (_data.TryGetValue(category, out DeviceDataCategory data))
            {
                data.SetDataInvalid();
            }
        }

        /// <summary>
        /// 刷新整个设备的数据
        /// </summary>
        public void SetAllDataInvalid()
        {
            // Invalidates each category present while the keys are enumerated;
            // ConcurrentDictionary allows changes during that enumeration without throwing.
            foreach (var tag in _data.Keys)
            {
                SetDataInvalid(tag);
            }
        }

        #endregion 刷新某一类型的数据

        #region 判断数据是否需要刷新

        /// <summary>
        /// 判断某一个类型的数据是否需要刷新
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        internal bool IsCategoryInvalided(DataCategory category)
        {
            if (_data.TryGetValue(category, out DeviceDataCategory data))
            {
                return data.IsDataInvalid;
            }
            // A category never requested counts as invalid.
            return true;
        }

        /// <summary>
        /// 判断整个设备的数据是否需要刷新
        /// </summary>
        /// <returns></returns>
        internal bool IsAllDataInvalided()
        {
            // The device counts as invalid only if no cached category is valid, and with no
            // categories at all it is invalid. Example: three categories with one loaded and still
            // valid gives false.
            bool isInvalid = true;
            foreach (var tag in _data.Keys)
            {
                if (_data.TryGetValue(tag, out DeviceDataCategory p))
                {
                    if (!p.IsDataInvalid)
                    {
                        isInvalid = false;
                        break;
                    }
                }
            }
            return isInvalid;
        }

        /// <summary>
        /// 数据是否正在加载
        /// </summary>
        /// <returns></returns>
        internal bool IsLoadingData()
        {
            // True when any category is mid-load, since each DeviceDataCategory.GetData sets
            // IsLoadingData on entry and clears it before returning.
            var data = _data.Values.FirstOrDefault(p => p.IsLoadingData);
            return data != null;
        }

        #endregion 判断数据是否需要刷新

        #region 移除数据

        /// <summary>
        /// 移除这个设备所有的数据
        /// </summary>
        internal void RemoveAllData()
        {
            // Each removed category is also emptied and flagged, so anything still holding it
            // stops reloading from the device.
            foreach (var item in _data.Keys)
            {
                if (_data.TryRemove(item, out DeviceDataCategory c))
                {
                    c.RemoveData();
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// Holds one category's cached normal items and, separately, the result of the deleted query,
    /// with flags for whether the normal list needs reloading and whether the deleted list has been
    /// fetched since the last invalidation.
    /// </summary>
    internal class DeviceDataCategory
    {
        public DataCategory Category { get; private set; }
        public bool IsLoadingData { get; private set; }

        /// <summary>
        /// 是否需要刷新数据
        /// </summary>
        public bool IsDataInvalid { get; private set; } = true;

        /// <summary>
        /// 是否已被移除
        /// </summary>
        private bool _isRemoved;
        private string _serialNumber;
        private List<DataItemBase> _data;
        private List<DataItemBase> _deletedData;
        /// <summary>
        /// Set once a deleted query has been stored; SetDataInvalid resets it so the next request
        /// for deleted items reloads them.
        /// </summary>
        private bool _isDeletedDataLoaded;
        /// <summary>
        /// Serializes reloads for this category; inside it IsDataInvalid is read again, so a caller
        /// that waited behind another's reload skips the normal query that the other already ran.
        /// </summary>
        private object _lock = new object();

        public DeviceDataCategory(DataCategory category, string number)
        {
            this._serialNumber = number;
            this.Category = category;
            _data = new List<DataItemBase>();
            _deletedData = new List<DataItemBase>();
        }

        #region 获取数据的核心方法

        /// <summary>
        /// 拉取数据的核心方法
        /// </summary>
        /// <param name="isQueryDeletedData">是否查询删除的数据</param>
        /// <returns></returns>
        public async Task<List<DataItemBase>> GetData(bool isQueryDeletedData, Func<DataCategory, bool, List<DataItemBase>> reloadCallBack)
        {
            // Set for the whole call, including when the cache is served without a reload.
            IsLoadingData = true;

            List<DataItemBase> result = new List<DataItemBase>();
            // Only a category that is not removed and is invalid, or lacks requested deleted items,
            // goes to the device; otherwise the cached lists are returned as they are.
            if (!_isRemoved && (IsDataInvalid || (isQueryDeletedData && !_isDeletedDataLoaded)))
            {
                //1、加载数据时，需要进行线程安全的控制:重建cache实例，等cache重建之后，再进行添加
                //2、采用TaskRun的方式，异步加载一下，避免因多个线程加载同一数据源，导致读写失败报错
                await Task.Run(() =>
                {
                    // _isRemoved is read again under the lock because RemoveData may have run
                    // while this task waited for it.
                    lock (_lock)
                    {
                        if (!_isRemoved)
                        {
                            // When both lists are needed, the deleted query runs before the normal
                            // one.
                            if (isQueryDeletedData)
                            {
                                var data1 = reloadCallBack?.Invoke(Category, true);

                                _deletedData.Clear();
                                if (data1 != null)
                                {
                                    _deletedData.AddRange(data1);
                                }
                                _isDeletedDataLoaded = true;
                            }

                            if (IsDataInvalid)
                            {
                                var data2 = reloadCallBack?.Invoke(Category, false);

                                _data.Clear();
                                if (data2 != null)
                                {
                                    _data.AddRange(data2);
                                }

                                IsDataInvalid = false;
                            }
                        }
                    }
                });
            }
            // Deleted items come first in the result, then normal ones; the result is a new list,
            // so changing it does not touch the cache. The deleted query answers the normal items
            // first, then the recovered ones: only what follows the normal items is added here
            // (all of it where the normal query answers nothing, as for WhatsApp and LINE chats).
            if (isQueryDeletedData)
            {
                // Worked example: 5 normal items and a deleted result of 8 gives Skip(5), so the 3
                // trailing entries come first and then the 5 normal items, 8 in all.
                result.AddRange(_deletedData.Skip(_data.Count));
            }
            result.AddRange(_data);

            IsLoadingData = false;
            return result;
        }

        #endregion

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void SetDataInvalid()
        {
            // Clearing the lists means a read before the next reload returns nothing rather than
            // stale items; the two flags make the next GetData reload the normal list and, if
            // deleted items are asked for, the deleted list as well.
            IsDataInvalid = true;
            _isDeletedDataLoaded = false;

            _data.Clear();
            _deletedData.Clear();
        }

        /// <summary>
        /// 移除数据
        /// </summary>
        internal void RemoveData()
        {
            this._data.Clear();
            this._deletedData.Clear();

            // _isRemoved is never reset, so from here on this object returns empty lists; the
            // device gets a fresh DeviceData only through a new cache entry.
            this._isRemoved = true;
        }
    }
}
