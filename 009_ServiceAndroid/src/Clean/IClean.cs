using Project.AndroidData.Connect;
using Service.Android.Model.Clean;
using System;
using System.Collections.Generic;

namespace Service.Android.Clean
{
    /// <summary>
    /// Scan methods report results through the paired progress and complete events; handlers should
    /// be attached before a scan starts.
    /// </summary>
    public interface IClean
    {
        /// <summary>
        /// Scan Large Files Event
        /// </summary>
        event Action<CacheModel> CleanLargeFilesEvent;

        /// <summary>
        /// Scan Large Files Complete Event
        /// </summary>
        event Action CleanLargeFilesCompleteEvent;

        /// <summary>
        /// Scan App Trash Event
        /// </summary>
        event Action<CacheModel> CleanCacheFilesEvent;

        /// <summary>
        /// Scan App Trash Complete Event
        /// </summary>
        event Action CleanCacheFilesCompleteEvent;

        /// <summary>
        /// Scan Runing APP Event
        /// </summary>
        event Action<RuningAppModel> CleanRuningAppEvent;
        /// <summary>
        /// Scan Runing APP Complete Event
        /// </summary>
        event Action CleanRuningAppCompleteEvent;

        /// <summary>
        /// Init Device Info And Tool
        /// </summary>
        /// <param name="connectModel"></param>
        void InitCleanService(AdbDevice connectModel);

        /// <summary>
        /// Scan Need Clean Cache
        /// </summary>
        /// <param name="fileTypes"></param>
        void ScanCacheFiles(string[] fileTypes);

        /// <summary>
        /// Scan Big Files
        /// </summary>
        /// <param name="minsize"></param>
        void ScanLargeFiles(long minsize);

        /// <summary>
        /// Clean Runing Process
        /// </summary>
        /// <param name="packageName">Package Name</param>
        /// <returns></returns>
        bool CleanRuningApp(string packageName);

        /// <summary>
        /// Scan Apk Files
        /// </summary>
        /// <returns></returns>
        List<ApkModel> ScanApkFiles();

        /// <summary>
        /// Get Pack Info
        /// </summary>
        /// <param name="runingAppModels">Runing App Packages</param>
        /// <returns></returns>
        List<RuningAppModel> GetRuningApp(List<RuningAppModel> runingAppModels);

        /// <summary>
        /// Scan Runing App
        /// </summary>
        void ScanProcess();

        /// <summary>
        /// Clean Cache File
        /// </summary>
        /// <param name="path">Cache File Path</param>
        /// <returns></returns>
        bool CleanCacheFile(string path);
    }
}
