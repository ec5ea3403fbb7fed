/*
 * Scans an Android device for cache files, large files and running apps, and forwards each
 * scanner's results as the public events declared here. InitCleanService must be called before any
 * other member, because every method reads connectModel or the two clear tools it creates. Each
 * scan method builds a new scanner, wires its progress and completion callbacks, and starts it;
 * the private handlers turn scanner models into CacheModel or RuningAppModel. GetRuningApp and
 * ScanApkFiles instead make an HTTP request through HttpBackup and parse the returned bytes with
 * IMBDevice.Parser.
 */
using Core.AndroidSupport.Communicate.Backup;
using Core.AndroidSupport.Utility;
using Core.Trash.Clear;
using Core.Trash.Clear.Models;
using Newtonsoft.Json;
using Project.AndroidData.Connect;
using Project.Enums.Data;
using Service.Android.Connection;
using Service.Android.Model.Clean;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Service.Android.Clean
{
    public class CleanService : IClean
    {
        /// <summary>
        /// Connect Device
        /// </summary>
        private AdbDevice connectModel;
        /// <summary>
        /// Clear APP Cache Tool
        /// </summary>
        private ClearCache _ClearCache;
        /// <summary>
        /// Kill Process Tool
        /// </summary>
        private ClearProcess _ClearProcess;

        /// <summary>
        /// Scan Large Files Event
        /// </summary>
        public event Action<CacheModel> CleanLargeFilesEvent;

        /// <summary>
        /// Scan Large Files Complete Event
        /// </summary>
        public event Action CleanLargeFilesCompleteEvent;

        /// <summary>
        /// Scan App Cache Event
        /// </summary>
        public event Action<CacheModel> CleanCacheFilesEvent;

        /// <summary>
        /// Scan App Cache Complete Event
        /// </summary>
        public event Action CleanCacheFilesCompleteEvent;

        /// <summary>
        /// Scan Runing APP Event
        /// </summary>
        public event Action<RuningAppModel> CleanRuningAppEvent;

        /// <summary>
        /// Scan Runing APP Complete Event
        /// </summary>
        public event Action CleanRuningAppCompleteEvent;

        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public CleanService()
        {
        }

        /// <summary>
        /// Init Connect And Tool of Scan
        /// </summary>
        /// <param name="connectModel"></param>
        public void InitCleanService(AdbDevice connectModel)
        {
            // The cache tool is keyed by the device IP, while the process tool and ScanProcess use
            // the serial number.
            this.connectModel = connectModel;
            _ClearCache = new ClearCache(connectModel.IP);
            _ClearProcess = new ClearProcess(connectModel.SerialNumber);
        }

        /// <summary>
        /// Scan Need Clean File
        /// </summary>
        /// <param name="fileTypes">Scan Type</param>
        public void ScanCacheFiles(string[] fileTypes)
        {
            // A fresh scanner is made on every call, so two calls run two scans that both raise
            // the same public events.
            ScanTrash scanTrash = new ScanTrash(connectModel.CleanSocketIP, fileTypes);
            // Handlers are attached before StartScan so that any report raised while starting is
            // still received.
            scanTrash.ScanProgress += ScanTrash_ScanProgress;
            scanTrash.ScanComplete += ScanTrash_ScanComplete;
            scanTrash.StartScan();
            Trace.TraceInformation("Start Scan Files");
        }

        /// <summary>
        /// Scan Large Files
        /// </summary>
        /// <param name="minsize">Min Size</param>
        public void ScanLargeFiles(long minsize)
        {
            ScanBigFile scanTrash = new ScanBigFile(connectModel.CleanSocketIP, minsize);
            scanTrash.ScanProgress += ScanBigFile_ScanProgress;
            scanTrash.ScanComplete += ScanBigFile_ScanComplete;
            scanTrash.StartScan();
            Trace.TraceInformation("Start Scan Large Files");
        }

        public void ScanProcess()
        {
            // Unlike the file scans, the process scan is addressed by serial number rather than
            // CleanSocketIP.
            ScanProcess _ScanTrash = new ScanProcess(connectModel.SerialNumber);
            _ScanTrash.ScanProgress += ScanProcess_ScanProgress;
            _ScanTrash.ScanComplete += ScanProcess_ScanComplete;
            _ScanTrash.StartScan();
            Trace.TraceInformation("Start Scan RuningApp");
        }

        private void ScanProcess_ScanComplete()
        {
            Trace.TraceInformation("Scan RuningApp Success");
            CleanRuningAppCompleteEvent?.Invoke();
        }

        private void ScanProcess_ScanProgress(ProcessModel obj)
        {
            // Rss arrives as a string and is scaled by 1024, so "2048" becomes 2097152; a
            // non-numeric value makes long.Parse throw inside this handler.
            CleanRuningAppEvent?.Invoke(new RuningAppModel
            {
                PackageName = obj.PackageName,
                MemorySize = long.Parse(obj.Rss) * 1024
            });
        }

        private void ScanBigFile_ScanComplete()
        {
            Trace.TraceInformation("Scan Large Files Success");
            CleanLargeFilesCompleteEvent?.Invoke();
        }

        private void ScanBigFile_ScanProgress(TrashModel obj)
        {
            // Large-file and cache results share the CacheModel shape; only the event raised tells
            // them apart.
            CleanLargeFilesEvent?.Invoke(new CacheModel
            {
                Path = obj.path,
                Size = obj.size,
                FileType = obj.fileType
            });
        }

        private void ScanTrash_ScanComplete()
        {
            Trace.TraceInformation("Scan Cache Success");
            CleanCacheFilesCompleteEvent?.Invoke();
        }

        private void ScanTrash_ScanProgress(TrashModel obj)
        {
            CleanCacheFilesEvent?.Invoke(new CacheModel
            {
                Path = obj.path,
                Size = obj.size,
                FileType = obj.fileType
            });
        }

        public List<RuningAppModel> GetRuningApp(List<RuningAppModel> runingAppModels)
        {
            // Only package names are sent; the response is matched back to the caller's models,
            // which are updated in place.
            List<string> packagenames = new List<string>();
            foreach (var item in runingAppModels)
            {
                packagenames.Add(item.PackageName);
            }
            // Posts the names as a JSON array to the backup-app URL built from the device IP, with
            // 600000 as the timeout argument.
            var result = new HttpBackup(connectModel.IP).RequestHttpByteData(string.Format(AdHttpRequestURLManager.getInstance().requestBackupAppURL, connectModel.IP), 600000, "POST", JsonConvert.SerializeObject(packagenames));
            if (result != null)
            {
                var packs = IMBDevice.Parser.ParseFrom(result);
                foreach (RuningAppModel model in runingAppModels)
                {
                    // Apps missing from the response keep AppName null; if the package list has
                    // duplicates, the first match wins.
                    IMBApp app = packs.App.FirstOrDefault(i => i.APackageName == model.PackageName);
                    if (app != null)
                    {
                        model.AppName = app.AName;
                        model.AppVersion = app.AVersion;
                    }
                }
            }
            // Drops every model without a resolved name; for input [a, b] with only a in the
            // response, [a] is returned, and a null response returns an empty list.
            runingAppModels = runingAppModels.Where(i => i.AppName != null).ToList();
            // Logs only whether any app was resolved, not the count.
            Trace.TraceInformation(string.Format("RuningApp Convert Packages Result : {0}", runingAppModels.Count > 0));
            return runingAppModels;
        }
        /// <summary>
        /// Get Apk Files
        /// </summary>
        /// <returns></returns>
        public List<ApkModel> ScanApkFiles()
        {
            List<ApkModel> apks = new List<ApkModel>();
            var result = new HttpBackup(connectModel.IP).Query((DataCategory)111, false);
            // No response yields an empty list rather than null.
            if (result == null) return apks;
            var packs = IMBDevice.Parser.ParseFrom(result);
            foreach (var item in packs.Apk)
            {
                // Each APK entry in the parsed reply maps field for field onto an ApkModel.
                apks.Add(new ApkModel
                {
                    Path = item.DFilePath,
                    PackageName = item.DPackageName,
                    FileSize = item.DFileSize,
                    FileName = item.DName,
                    CreateTime = item.DCreateTime,
                    Version = item.DVersion
                });
            }
            return apks;
        }

        public bool CleanRuningApp(string packageName)
        {
            // This one hard-coded package is refused with false and never reaches the process
            // tool.
            if (packageName == "com.calrivio.droidkit") return false;
            return _ClearProcess.StartClear(packageName);
        }
        public bool CleanCacheFile(string path)
        {
            // Delegates to the cache tool built in InitCleanService, so it throws if
            // initialisation was skipped.
            return _ClearCache.StartClear(path);
        }
    }
}
