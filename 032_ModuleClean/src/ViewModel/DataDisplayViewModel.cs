using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.Clean.Model;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Android.Clean;
using Service.Android.Connection;
using Service.Android.Model.Clean;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Utilities.ThreadInvoke;

namespace Module.Clean.ViewModel
{
    /// <summary>
    /// The item list: scans the phone for junk files, running apps and installer packages, shows
    /// them by category, and hands the checked ones to the cleaning page.
    /// </summary>
    public class DataDisplayViewModel : DataDisplayedViewModel
    {
        /// <summary>
        /// The junk the phone is asked for: file extensions, or names of folders that hold junk.
        /// </summary>
        public static readonly string[] CacheFileTypes = { "log", "tmp", "temp", "cache", ".thumbnails" };

        private readonly IClean _IClean;

        public DataDisplayViewModel(IClean clean)
        {
            _IClean = clean;
            DataDisplayedRegionName = "Clean_DataDisplayed";
            IsShowToTrash = true;
            IsShowToPC = false;
            IsShowToDevice = false;
        }

        private CleanModuleParameter Parameter => ModuleParameter as CleanModuleParameter;

        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            CategoryRoot.CategoryName = Parameter.DeviceName;
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            ResetProperty();
            AdbDevice device = AndroidConnect.Instance.GetDeviceBySerialNumber(Parameter.SerialNumber);
            if (device == null)
            {
                OnGoBackEvent();
                return;
            }
            var categories = CreateCategories();
            FunctionInvoke.InvokeByThread(() =>
            {
                _IClean.InitCleanService(device);
                LoadData(_IClean, categories);
            }, "Clean_Scan", error => WriteError(error), result =>
            {
                FunctionInvoke.InvokeByMainThread(LoadDataFinished);
            });
        }

        /// <summary>
        /// The three categories, each with the view that shows its items.
        /// </summary>
        private List<DataCategoryBase> CreateCategories()
        {
            var cache = new DataCategoryBase(DataCategory.IOS_CacheFile);
            cache.ChangeNavigationName(NavigationName.DisplayedCacheView);
            var apps = new DataCategoryBase(DataCategory.IOS_RuningApp);
            apps.ChangeNavigationName(NavigationName.DisplayedRuningAppView);
            var apks = new DataCategoryBase(DataCategory.APK);
            var categories = new List<DataCategoryBase> { cache, apps, apks };
            foreach (var category in categories)
            {
                category.Parent = CategoryRoot;
                category.IsLoadingData = true;
                CategoryRoot.Child.Add(category);
                CategoryItems.Add(category);
            }
            return categories;
        }

        /// <summary>
        /// Fills the junk, running app and package categories from the phone's scans, one after
        /// another (a scan's items come through its events until its complete event).
        /// </summary>
        public static void LoadData(IClean clean, List<DataCategoryBase> categories)
        {
            var cacheFiles = new List<CacheModel>();
            var runingApps = new List<RuningAppModel>();
            var done = new AutoResetEvent(false);
            Action<CacheModel> onCache = c => { lock (cacheFiles) cacheFiles.Add(c); };
            Action<RuningAppModel> onApp = a => { lock (runingApps) runingApps.Add(a); };
            Action onDone = () => done.Set();
            clean.CleanCacheFilesEvent += onCache;
            clean.CleanCacheFilesCompleteEvent += onDone;
            clean.CleanRuningAppEvent += onApp;
            clean.CleanRuningAppCompleteEvent += onDone;
            try
            {
                clean.ScanCacheFiles(CacheFileTypes);
                done.WaitOne();
                clean.ScanProcess();
                done.WaitOne();
            }
            finally
            {
                clean.CleanCacheFilesEvent -= onCache;
                clean.CleanCacheFilesCompleteEvent -= onDone;
                clean.CleanRuningAppEvent -= onApp;
                clean.CleanRuningAppCompleteEvent -= onDone;
            }

            AddItems(categories[0], cacheFiles.Select(c => new DataCacheFile
            {
                FileName = c.Path.Substring(c.Path.LastIndexOf('/') + 1),
                FilePath = c.Path,
                FileSize = c.Size,
                OriginalData = c
            }));
            AddItems(categories[1], clean.GetRuningApp(runingApps).Select(a => new DataRuningApp
            {
                FileName = a.AppName,
                AppName = a.AppName,
                PackageName = a.PackageName,
                VersionString = a.AppVersion,
                FileSize = a.MemorySize,
                OriginalData = a
            }));
            AddItems(categories[2], clean.ScanApkFiles().Select(a => new DataApk
            {
                FileName = a.FileName,
                FilePath = a.Path,
                PackageName = a.PackageName,
                VersionString = a.Version,
                FileSize = a.FileSize,
                OriginalData = a
            }));
        }

        private static void AddItems(DataCategoryBase category, IEnumerable<DataItemBase> items)
        {
            foreach (var item in items)
            {
                item.Parent = category;
                category.Child.Add(item);
            }
            category.IsDataLoaded = true;
        }

        /// <summary>
        /// Clean: the categories with checked items go to the cleaning page.
        /// </summary>
        public override void OnCommandToTrash()
        {
            Parameter.SelectCleanData = CategoryItems.Where(c => c.GetCheckedCount(false) > 0).ToList();
            if (Parameter.SelectCleanData.Count == 0)
            {
                return;
            }
            Parameter.CleanType = string.Join(",", Parameter.SelectCleanData.Select(c => c.CategoryType));
            RequestNavigate("Clean_MainView", NavigationName.Clean_Transfering);
        }

        public override void OnCommandToPC()
        {
        }

        public override void OnCommandToDevice()
        {
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            if (obj.SerialNumber == Parameter?.SerialNumber)
            {
                OnGoBackEvent();
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate("Clean_MainView", NavigationName.Clean_Home);
        }
    }
}
