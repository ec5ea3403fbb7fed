/*
 * Manages the third-party apps on one connected device (a ZenteVan and its IPhone object): it
 * lists installed apps, backs them up to local .ipa files, installs packages from disk or straight
 * from a second device, reinstalls and removes apps, and copies app container data. Archive work
 * on the device goes through an install proxy that the IsFinish setter opens when set to false and
 * closes when set to true, so every proxy call sits between those two assignments. Archives are
 * built in /ApplicationArchives and staged for install in /PublicStaging. DeviceApplist, filled by
 * LoadDeviceApps, is the table that most operations search by app key. Progress, prompts and
 * outcomes reach callers through the public events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IPhoneConnector;
using System.IO;
using System.Threading;
using ToolsHelper;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using Utilities.Plist;
using System.Drawing.Imaging;
using DorlaNo.Parsers.Application;
using GarviVo.ZenteVanDevice.FileSystems;
using GarviVo.Parsers.Application;
using System.IO.Compression;
using GarviVo.ConfigerPlists;
using ICSharpCode.SharpZipLib.Zip;
using ToolsHelper.ResultData;

namespace GarviVo.Applications
{
    /// <summary>
    /// Holds per-device state that all operations share: the proxy socket and service handle, the
    /// loaded app lists, the ConfirmResult and SuccessResult flags, and byte counters that each
    /// public transfer method zeroes when it starts. Because these are fields rather than locals, a
    /// value left by one call can still be there when the next call reads it.
    /// </summary>
    public class AppManager
    {
        /// <summary>
        /// Subscribers receive message IDs such as "MSG_App_Not_Exist" as keys, with any extra
        /// values in parms. The percent delegate is declared here, but nothing in this class raises
        /// an event of that type.
        /// </summary>
        public delegate void AppProgressMessageHandle(int percentComplete, string status);
        public delegate void InstallSuccessEventHandle(bool param);
        /// <summary>
        /// The bool returned by this handler decides whether InstallApplication goes ahead when the
        /// app is already on the device. InstallAppBetweenZenteVan raises the same event but
        /// discards the return value.
        /// </summary>
        public delegate bool AppCofirmMessageHandle(string MessID, params object[] parms);
        public delegate void AppMessageHandle(string MessID, params object[] parms);
        /// <summary>
        /// TransAppValueEvent receives per-chunk byte counts from file copies.
        /// TransSingleValueEvent receives percentages, both from the proxy's PercentComplete and
        /// from the fixed stage values set in InstallAppBetweenZenteVan.
        /// </summary>
        public delegate void TransAppValueHanlder(long transValue);
        public delegate void TransSingleValueHanlder(long transValue);
        /// <summary>
        /// Carries the message ID, the ApplicationMode name, the app key, the isLastDate flag
        /// passed in by the caller, and a display name. The success flag is not part of it, so a
        /// subscriber has to take the outcome from the method's return value.
        /// </summary>
        public delegate void AppCompleteHandle(string MessID, string AppMode, string AppName, bool IsLastDate, params object[] parms);
        public delegate void CopyDocumentFileHandler(string copyMessage);
        //更新单个app安装的进度条
        public delegate void UpdateSingleAppStepHandle();

        public event AppProgressMessageHandle AppProgressMessageEvent;
        public event InstallSuccessEventHandle InstallSuccesEvent;
        public event AppCofirmMessageHandle AppCofirmMessageEvent;
        public event AppMessageHandle AppMessageEvent;
        public event TransAppValueHanlder TransAppValueEvent;
        public event TransSingleValueHanlder TransSingleValueEvent;
        public event AppCompleteHandle AppCompleteEvent;
        public event CopyDocumentFileHandler CopyDocumentFileEvent;
        /// <summary>
        /// Raised with no data at each major stage of a single app's operation (compress, copy,
        /// uninstall, install). A subscriber can only count how many steps have passed.
        /// </summary>
        public event UpdateSingleAppStepHandle UpdateSingleAppStepEvent;

        /// <summary>
        /// Owning device wrapper. It supplies FileSystem, DeviceInfo, the session temp path,
        /// DriveLetter and the lazily created AppTools.
        /// </summary>
        protected ZenteVan _zentevan = null;
        /// <summary>
        /// Taken from _zentevan.iPhoneObject in the constructor. All raw device calls in this class
        /// go through it, and several public methods return null early when it is null.
        /// </summary>
        protected IPhone _iPhone = null;

        public AutoResetEvent _EventSemaphore = new AutoResetEvent(false);

        private string copyFileName = "";       //记录正在进行copy document文件的文件名

        private bool _isFinish = true;
        /// <summary>
        /// The setter does more than store a flag. Setting false starts the install proxy and fills
        /// socket_fd and service; setting true stops the proxy if it had started. Each
        /// CompressApplication, ApplicationInstall, ApplicationUninstall and
        /// RemoveApplicationArchive call is written as IsFinish = false, then the call, then
        /// IsFinish = true, so the socket it receives is live only for that window.
        /// </summary>
        public bool IsFinish
        {
            get { return _isFinish; }
            set
            {
                if (value == true)
                {
                    // socket_fd is zeroed before the proxy is stopped, so any proxy call made
                    // outside a false/true window receives 0.
                    socket_fd = 0;
                    if (StartServiceStatus)
                    {
                        _iPhone.AppStopInstallProxy(service);
                    }
                    StartServiceStatus = false;
                }
                else
                {
                    // If the proxy fails to start, socket_fd is zeroed and StartServiceStatus
                    // stays false, so the later true assignment skips AppStopInstallProxy. The
                    // caller still continues and passes socket_fd 0 to its proxy call.
                    if (!_iPhone.AppStartInstallProxy(out socket_fd, out service))
                    {
                        socket_fd = 0;
                        StartServiceStatus = false;
                    }
                    else
                    {
                        // A start that reports success but returns a socket of zero or less counts
                        // as not started, so the stop call is skipped for it too.
                        StartServiceStatus = (socket_fd <= 0) ? false : true;
                    }
                }
                _isFinish = value;
            }
        }

        /// <summary>
        /// Public so callers can read the last decision. InstallApplication and
        /// InstallAppBetweenZenteVan set it on most branches, but a branch that assigns nothing
        /// (for example, equal versions with no confirm handler attached) leaves the previous
        /// call's value in place.
        /// </summary>
        public bool ConfirmResult = false;
        /// <summary>
        /// The IsFinish setter reads this to decide whether AppStopInstallProxy must run when the
        /// proxy window closes.
        /// </summary>
        public bool StartServiceStatus = false;   //判断服务是否已启动
        private string tempPath = "";   //创建在temp目录下，用来进行Info.plist、Document操作
        /// <summary>
        /// Set to a phase label or message ID before each stage. InstallAppBetweenZenteVan also
        /// passes it to AppMessageEvent as the message ID.
        /// </summary>
        private string progressStatus = "";     //操作进度状态

        /// <summary>
        /// Filled by LoadDeviceApps and searched by app key in Reinstall, Backup, Remove and both
        /// CheckAppExist overloads. RemoveApplication deletes an entry after a successful
        /// uninstall. LoadDeviceApps clears and refills this same list object, so another manager
        /// that holds the reference through SourceAppList sees the reload.
        /// </summary>
        private List<ApplicationEntry> _deviceApplist = new List<ApplicationEntry>();
        public List<ApplicationEntry> DeviceApplist
        {
            get { return _deviceApplist; }
            set { _deviceApplist = value; }
        }

        /// <summary>
        /// Read only by InstallAppBetweenZenteVan. There it is the source device's list, used to
        /// confirm that the requested key exists on that device.
        /// </summary>
        private List<ApplicationEntry> _sourceAppList = new List<ApplicationEntry>();
        public List<ApplicationEntry> SourceAppList
        {
            get { return _sourceAppList; }
            set { _sourceAppList = value; }
        }

        /// <summary>
        /// Handle returned by AppStartInstallProxy. It is kept only so it can be passed back to
        /// AppStopInstallProxy.
        /// </summary>
        private long service;
        /// <summary>
        /// Public so that, during a cross-device install, this manager can pass the source
        /// manager's socket to the source phone's proxy calls.
        /// </summary>
        public long socket_fd = 0;

        /// <summary>
        /// Outcome of the last operation and the value most public operations return. A path that
        /// never assigns it returns whatever the previous operation left.
        /// </summary>
        private bool SuccessResult = false;

        //计算总的文件大小
        private long totalSize = 0;
        //已经拷贝的总大小
        private long copiedSize = 0;
        //单个文件拷贝时的剩余量
        private long singleFileSurplusSize = 0;

        /// <summary>
        /// Raises AppMessageEvent only when there is a subscriber. Parms is passed through
        /// unchanged, so a null argument reaches the handler as a null array.
        /// </summary>
        private void OnAppMessageEvent(string MessID, params object[] Parms)
        {
            if (AppMessageEvent != null)
            {
                AppMessageEvent(MessID, Parms);
            }
        }

        /// <summary>
        /// The ZenteVan must already expose iPhoneObject and Session.TempFilesPath. The App temp
        /// folder is created here, before any operation that extracts into it runs.
        /// </summary>
        public AppManager(ZenteVan zenteVan)
        {
            _zentevan = zenteVan;
            _iPhone = _zentevan.iPhoneObject;
            CreateAppTempPath();
        }

        /// <summary>
        /// tempPath ends up as &lt;TempFilesPath&gt;\App. CheckAppExist extracts
        /// iTunesMetadata.plist into it, and GetAppDocument extracts Container folders under it.
        /// </summary>
        private void CreateAppTempPath()
        {
            tempPath = _zentevan.Session.TempFilesPath;
            tempPath = Path.Combine(tempPath, "App");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
        }

        /// <summary>
        /// 加载以太机的应用列表
        /// </summary>
        /// <param name="isLoadName">是否模糊名字，COPY MODE 和与iOS 8.1，必须设置为True，Scan模式可设置为False加快程序启动</param>
        public List<ApplicationEntry> LoadDeviceApps(bool isLoadName)
        {
            if (_iPhone == null)
            {
                return null;
            }

            List<ApplicationEntry> applist = new List<ApplicationEntry>();
            // ParseAppList returns null when there is no device, when the content could not be
            // read, or when it threw. Any of these ends the load before DeviceApplist is touched.
            applist = ParseAppList(false);

            if (applist == null)
            {
                LogMessager.WriteInfo("Read Device Apps XML Is Error.");
                return null;
            }

            Dictionary<string, object> allAppsDic = null;
            try
            {
                // The agent returns a dictionary keyed by app key, with each value a per-app
                // dictionary. An exception is logged and handled the same way as a null result.
                allAppsDic = _iPhone.AgentReadAppsInfo();
            }
            catch (Exception ex)
            {
                allAppsDic = null;
                LogMessager.WriteInfo("Read Device Application Exception. Exception:" + ex.Message);
            }

            if (allAppsDic == null)
            {
                LogMessager.WriteInfo("Read Device Apps Dictionary Is Error.");
                return null;
            }

            // Clearing only after both reads have succeeded means a failed reload leaves the old
            // list in place. Clear keeps the same list object, so references held elsewhere stay
            // valid.
            DeviceApplist.Clear();

            // The output follows the agent's dictionary, and keys found only in the XML list are
            // dropped. Example: XML gives A and B, the agent gives B and C, and DeviceApplist ends
            // up holding only B.
            foreach (var item in allAppsDic)
            {
                ApplicationEntry appEntry = applist.Find(a => a.AppKey == item.Key);
                if (appEntry != null)
                {
                    // A value that is not a dictionary still gets its entry added, carrying only
                    // the fields PraseAppXml already set.
                    if (item.Value is Dictionary<string, object>)
                    {
                        Dictionary<string, object> appDic = item.Value as Dictionary<string, object>;
                        if (appDic.ContainsKey("StaticDiskUsage"))
                        {

                            // This is an unboxing cast, so the plist value must be stored as a
                            // long. ContainsKey guards against a missing key, and a null value
                            // becomes 0.
                            appEntry.AppSize = appDic["StaticDiskUsage"] != null ? (long)appDic["StaticDiskUsage"] : 0;
                        }
                        if (appDic.ContainsKey("DynamicDiskUsage"))
                        {
                            appEntry.DocumentSize = appDic["DynamicDiskUsage"] != null ? (long)appDic["DynamicDiskUsage"] : 0;
                        }
                        if (appDic.ContainsKey("CFBundleDisplayName"))
                        {
                            // The agent's CFBundleDisplayName overrides the name from PraseAppXml.
                            // Both are overwritten later if the AppTools step succeeds.
                            appEntry.AppName = appDic["CFBundleDisplayName"] != null ? appDic["CFBundleDisplayName"].ToString() : "";
                        }
                        if (appDic.ContainsKey("CFBundleVersion"))
                        {
                            appEntry.Version = appDic["CFBundleVersion"] != null ? appDic["CFBundleVersion"].ToString() : "";
                        }
                        if (appDic.ContainsKey("MinimumOSVersion"))
                        {
                            appEntry.MinimumOSVersion = appDic["MinimumOSVersion"] != null ? appDic["MinimumOSVersion"].ToString() : "";
                        }
                        if (appDic.ContainsKey("UIDeviceFamily"))
                        {
                            object uiObject = appDic["UIDeviceFamily"];
                            // The type test already rejects null. Only a plist array becomes
                            // UIDeviceFamily, and InstallAppBetweenZenteVan later reads its Count.
                            if (uiObject != null && uiObject is List<object>)
                            {
                                appEntry.UIDeviceFamily = (List<object>)uiObject;
                            }
                        }

                    }
                    DeviceApplist.Add(appEntry);
                }
            }

            if (DeviceApplist != null && DeviceApplist.Count > 0)
            {
                try
                {
                    if (_zentevan.AppTools == null)
                    {
                        // AppTools is created lazily and kept on the ZenteVan object, so later loads
                        // reuse the same instance.
                        _zentevan.AppTools = new DorlaNo.Parsers.Application.AppInfoTools(_zentevan);
                    }
                    // GetDeskTopAppNames runs first with isLoadName; GetAppDisplayName then looks
                    // up each key. If either throws, the exception is logged, and names assigned
                    // before the failure stay while the rest keep their plist names.
                    _zentevan.AppTools.GetDeskTopAppNames(isLoadName);
                    foreach (ApplicationEntry appItem in DeviceApplist)
                    {
                        appItem.AppName = _zentevan.AppTools.GetAppDisplayName(appItem.AppKey);
                    }

                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read Device App DisplayName Error. Exception:" + ex.Message);
                }
            }

            return DeviceApplist;
        }


        /// <summary>
        /// 获取设备上安装的第三方应用程序，只用于TransferApps类使用，其他方法不要使用此信息。
        /// </summary>
        /// <param name="isLoadName"></param>是否模糊名字，COPY MODE 和与iOS 8.1，必须设置为True，Scan模式可设置为False加快程序启动
        /// <returns></returns>
        public List<ApplicationEntry> QueryInstallApps(bool isLoadName)
        {
            if (_iPhone == null)
            {
                return null;
            }

            List<ApplicationEntry> applist = new List<ApplicationEntry>();

            Dictionary<string, object> allAppsDic = null;
            try
            {
                allAppsDic = _iPhone.AgentReadAppsInfo();
            }
            catch (Exception ex)
            {
                allAppsDic = null;
                LogMessager.WriteInfo("Read Device Application Exception. Exception:" + ex.Message);
            }

            if (allAppsDic == null)
            {
                LogMessager.WriteInfo("Read Device Apps Dictionary Is Error.");
                return null;
            }
            foreach (var item in allAppsDic)
            {
                ApplicationEntry appEntry = new ApplicationEntry();
                if (item.Value is Dictionary<string, object>)
                {
                    Dictionary<string, object> appDic = item.Value as Dictionary<string, object>;
                    if (appDic.ContainsKey("StaticDiskUsage"))
                    {

                        // As in LoadDeviceApps, the size values must be boxed longs for this cast
                        // to succeed.
                        appEntry.AppSize = appDic["StaticDiskUsage"] != null ? (long)appDic["StaticDiskUsage"] : 0;
                    }
                    if (appDic.ContainsKey("DynamicDiskUsage"))
                    {
                        appEntry.DocumentSize = appDic["DynamicDiskUsage"] != null ? (long)appDic["DynamicDiskUsage"] : 0;
                    }
                    if (appDic.ContainsKey("CFBundleDisplayName"))
                    {
                        appEntry.AppName = appDic["CFBundleDisplayName"] != null ? appDic["CFBundleDisplayName"].ToString() : "";
                    }
                    if (appDic.ContainsKey("CFBundleVersion"))
                    {
                        appEntry.Version = appDic["CFBundleVersion"] != null ? appDic["CFBundleVersion"].ToString() : "";
                    }
                    if (appDic.ContainsKey("MinimumOSVersion"))
                    {
                        appEntry.MinimumOSVersion = appDic["MinimumOSVersion"] != null ? appDic["MinimumOSVersion"].ToString() : "";
                    }
                    if (appDic.ContainsKey("UIDeviceFamily"))
                    {
                        object uiObject = appDic["UIDeviceFamily"];
                        if (uiObject != null && uiObject is List<object>)
                        {
                            appEntry.UIDeviceFamily = (List<object>)uiObject;
                        }
                    }

                }
                applist.Add(appEntry);
            }

            return applist;
        }

        /// <summary>
        /// 解析readXML返回的data，该data是xml转换得到的byte[],可以直接通过安装包combine出来
        /// </summary>
        /// <param name="XmlBytes"></param>
        /// <returns></returns>
        private List<ApplicationEntry> PraseAppXml(byte[] XmlBytes)
        {
            List<ApplicationEntry> appList = new List<ApplicationEntry>();
            Dictionary<string, object> appsDic = null;
            try
            {
                byte[] data = _iPhone.FormatPlistToXMLData(XmlBytes);

                if (data != null && data.Length > 0)
                {
                    // A root that is not a dictionary makes this cast throw. The catch below
                    // handles it the same as a parse failure.
                    appsDic = (Dictionary<string, object>)PListReadWrite.readPlist(data);
                }
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            if (appsDic != null && appsDic.Count > 0)
            {
                // The device version is read once, before the loop, and used only for the
                // file-sharing rule.
                Version currDeviceVersion = _zentevan.DeviceInfo.Version.ConverStringToVersion();
                foreach (var item in appsDic)
                {
                    ApplicationEntry entry = new ApplicationEntry();
                    entry.AppKey = item.Key;
                    // A value that is not a dictionary becomes null here, and the entry is added
                    // with only its key.
                    Dictionary<string, object> keyVals = item.Value as Dictionary<string, object>;
                    if (keyVals != null && keyVals.Count > 0)
                    {
                        if (keyVals.ContainsKey("CFBundleDisplayName"))
                        {
                            // The display name wins. CFBundleName is used only when the
                            // display-name key is absent; a display name that is present but null
                            // gives "" with no fallback.
                            entry.AppName = keyVals["CFBundleDisplayName"] != null ? keyVals["CFBundleDisplayName"].ToString() : "";
                        }
                        else if (keyVals.ContainsKey("CFBundleName"))
                        {
                            entry.AppName = keyVals["CFBundleName"] != null ? keyVals["CFBundleName"].ToString() : "";
                        }

                        if (keyVals.ContainsKey("CFBundleVersion"))
                        {
                            entry.Version = keyVals["CFBundleVersion"] != null ? keyVals["CFBundleVersion"].ToString() : "";
                        }
                        if (keyVals.ContainsKey("MinimumOSVersion"))
                        {
                            entry.MinimumOSVersion = keyVals["MinimumOSVersion"] != null ? keyVals["MinimumOSVersion"].ToString() : "";
                        }
                        // The file-sharing flag is read only when the device version compares
                        // greater than 8.4. At or below that, every app is marked AppShareOpen =
                        // true. On newer devices, a missing key leaves AppShareOpen at its
                        // default.
                        if (currDeviceVersion > new Version("8.4"))
                        {
                            if (keyVals.ContainsKey("UIFileSharingEnabled"))
                            {
                                entry.AppShareOpen = keyVals["UIFileSharingEnabled"] != null ? Convert.ToBoolean(keyVals["UIFileSharingEnabled"]) : false;
                            }
                        }
                        else
                        {
                            entry.AppShareOpen = true;
                        }
                    }
                    appList.Add(entry);
                }
            }
            return appList;
        }


        /// <summary>
        /// 打开App的AFC通信
        /// </summary>
        /// <param name="AppKey"></param>
        public bool OpenAppConnection(string AppKey)
        {
            if (_iPhone.AppConnection(AppKey))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 关闭App的AFC通信
        /// </summary>
        public void CloseAppConnection()
        {
            _iPhone.CloseAppConnection();
        }

        //删除指定目录下的所有子目录和文件
        public bool DeleteFolder(string DeletePath)
        {
            bool Result = false;
            try
            {
                _iPhone.DeleteAllSubDirAndFiles(DeletePath);
                Result = true;
            }
            catch (Exception)
            {
                Result = false;
            }
            return Result;
        }

        //删除指定AppFolder目录下的文件
        public bool DeleteFiles(string DeletePath)
        {
            bool Result = false;
            try
            {
                _iPhone.DeleteItem(DeletePath);
                Result = true;
            }
            catch (Exception)
            {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Stops at the first path that throws and returns false; files deleted before that point
        /// stay deleted. A null or empty list returns true without doing anything.
        /// </summary>
        public bool DeleteFile(List<string> DeletePathList)
        {
            bool Result = false;
            try
            {
                if (DeletePathList != null && DeletePathList.Count > 0)
                {
                    foreach (var delPath in DeletePathList)
                    {
                        _iPhone.DeleteFile(delPath);
                    }
                }
                Result = true;
            }
            catch (Exception)
            {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// 删除应用程序归档
        /// </summary>
        /// <param name="appKey"></param>
        /// <returns></returns>
        public bool RemoveAppArchive(string appKey)
        {
            IsFinish = false;
            bool res = _iPhone.RemoveApplicationArchive(appKey, socket_fd);
            IsFinish = true;
            return res;
        }

        /// <summary>
        /// 重新安装应用程序	  
        /// </summary>
        /// <param name="AppKey">应用程序的key</param>
        /// <returns></returns>
        public bool ReinstallAppplication(string AppKey)
        {
          
            // Counters are zeroed at the start of every transfer operation, so figures from an
            // earlier run do not carry over.
            copiedSize = 0;
            totalSize = 0;
            singleFileSurplusSize = 0;

            SuccessResult = false;

            //先获取选中要操作的应用信息
            ApplicationEntry selectedAPP = null;
            if (DeviceApplist != null)
            {
                // The first entry with the key is used and any duplicates are ignored. An unknown
                // key, or a null list, skips all device work but still raises AppCompleteEvent
                // with an empty name.
                var list = DeviceApplist.Where(p => p.AppKey == AppKey);
                if (list != null && list.ToList().Count() > 0)
                {
                    selectedAPP = list.First<ApplicationEntry>();
                }
                else
                {
                    selectedAPP = null;
                }
            }
            else
            {
                selectedAPP = null;
            }

            if (selectedAPP != null)
            {
                //检查是否需要 ApplicationArchives、/PublicStaging 目录，如果没有则创建之
                if (!_zentevan.FileSystem.DirectoryExists("/ApplicationArchives"))
                {
                    _zentevan.FileSystem.CreateDirectory("/ApplicationArchives");
                }
                if (!_zentevan.FileSystem.DirectoryExists("/PublicStaging"))
                {
                    _zentevan.FileSystem.CreateDirectory("/PublicStaging");
                }

                string ArchiveFilePath = string.Format("/ApplicationArchives/{0}.zip", AppKey);
                string CopyFilePath = String.Format("/PublicStaging/{0}.zip", AppKey);

                if (UpdateSingleAppStepEvent != null)
                {
                    //更新进度条状态
                    UpdateSingleAppStepEvent();
                }

                // OnAppProxyProgressEvent forwards the proxy's PercentComplete to
                // TransSingleValueEvent. Attaching it only around each proxy call keeps the
                // forwarding limited to that step.
                _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                bool compresCurrApp = false;

                if (_zentevan.FileSystem.FileExists(ArchiveFilePath))
                {
                    IsFinish = false;

                    // Any archive left over from an earlier run is removed first. Its result is
                    // stored, but the compression result overwrites it.
                    compresCurrApp = _iPhone.RemoveApplicationArchive(AppKey, socket_fd);    //压缩前先清除压缩文件

                    IsFinish = true;
                }

                if (_zentevan.FileSystem.FileExists(CopyFilePath))
                {
                    IsFinish = false;
                    _iPhone.DeleteFile(CopyFilePath);   //先删除掉/PublicStaging下的包
                    IsFinish = true;
                }

                IsFinish = false;

                // The archive type here is always NoDocument, whatever the caller would use
                // elsewhere.
                if (!_iPhone.CompressApplication(ArchiveTypeEnum.CompressArchiveType_NoDocument, AppKey, socket_fd))
                {
                    compresCurrApp = false;
                }
                else
                {
                    compresCurrApp = true;
                }

                IsFinish = true;

                _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                if (compresCurrApp)
                {
                    // Each stage goes on only if the previous stage's file is found through
                    // FileSystem; CopyFile's own return value is not checked.
                    if (_zentevan.FileSystem.FileExists(ArchiveFilePath))
                    {
                        IsFinish = false;
                        _iPhone.CopyFile(ArchiveFilePath, CopyFilePath);
                        IsFinish = true;

                        if (_zentevan.FileSystem.FileExists(CopyFilePath))
                        {
                            if (UpdateSingleAppStepEvent != null)
                            {
                                //更新进度条状态
                                UpdateSingleAppStepEvent();
                            }

                            IsFinish = false;

                            _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                            //先卸载原有应用程序
                            _iPhone.ApplicationUninstall(AppKey, socket_fd);

                            _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                            IsFinish = true;

                            if (_iPhone.CheckAppDirExsit(AppKey, "/") != true)
                            {
                                if (UpdateSingleAppStepEvent != null)
                                {
                                    //更新进度条状态
                                    UpdateSingleAppStepEvent();
                                }

                                IsFinish = false;

                                _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                                _iPhone.ApplicationInstall(CopyFilePath, socket_fd);
                                _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                                IsFinish = true;

                                // Success is decided by the app root existing again after the
                                // install, not by ApplicationInstall's return value.
                                if (_iPhone.CheckAppDirExsit(AppKey, "/") == true)
                                {
                                    SuccessResult = true;

                                    if (InstallSuccesEvent != null)
                                    {
                                        InstallSuccesEvent(SuccessResult);
                                    }

                                }

                            }
                        }

                    }
                }

                //清除掉手机端的zip包
                if (_zentevan.FileSystem.FileExists(ArchiveFilePath))
                {
                    // This cleanup runs on every path once the app was found, so a failed
                    // reinstall still removes both zips from the device.
                    IsFinish = false;
                    _iPhone.RemoveApplicationArchive(AppKey, socket_fd);
                    IsFinish = true;
                }

                if (_zentevan.FileSystem.FileExists(CopyFilePath))
                {
                    IsFinish = false;
                    _iPhone.DeleteFile(CopyFilePath);   //删除掉/PublicStaging下的包
                    IsFinish = true;
                }
            }

            if (AppCompleteEvent != null)
            {
                // Raised with isLastDate false and the uninstall message ID, whether or not the
                // reinstall succeeded.
                AppCompleteEvent("MSG_App_Uninstall_Complete", ApplicationMode.App_Mode_Install.ToString(), AppKey, false, selectedAPP != null ? selectedAPP.AppName : "");
            }
            return SuccessResult;

        }

        /// <summary>
        /// 备份应用程序	  
        /// </summary>
        /// <param name="AppKey"></param>应用的key
        /// <param name="AppName"></param>应用的名字
        /// <param name="localPath"></param>备份到的默认路径
        /// <returns></returns>
        public bool BackupApplication(ArchiveTypeEnum archiveType, string AppKey, string AppName, string localPath, out string CurrAppExportPath, bool isLastDate)
        {
          
            copiedSize = 0;
            totalSize = 0;
            singleFileSurplusSize = 0;

            CurrAppExportPath = "";

            //先获取选中要操作的应用信息
            ApplicationEntry selectedAPP = null;
            if (DeviceApplist != null)
            {
                var list = DeviceApplist.Where(p => p.AppKey == AppKey);
                if (list != null && list.ToList().Count() > 0)
                {
                    selectedAPP = list.First<ApplicationEntry>();
                }
                else
                {
                    selectedAPP = null;
                }
            }
            else
            {
                selectedAPP = null;
            }

            // localPath must be rooted. For a relative path GetPathRoot returns "", and DriveInfo
            // then throws ArgumentException before any device work starts.
            DriveInfo localDriveInfor = new DriveInfo(Path.GetPathRoot(localPath).ToString());

            if (selectedAPP != null)
            {
                //检查应用的文件夹是否存在，不存在则创建
                if (_iPhone.CheckAppDirExsit(AppKey, "/Documents") == false)
                {
                    _iPhone.CreateAppDir(AppKey, "/Documents");
                }
                if (_iPhone.CheckAppDirExsit(AppKey, "/Library") == false)
                {
                    _iPhone.CreateAppDir(AppKey, "/Library");
                }
                if (_iPhone.CheckAppDirExsit(AppKey, "/tmp") == false)
                {
                    _iPhone.CreateAppDir(AppKey, "/tmp");
                }


                //检查是否需要 ApplicationArchives 目录，如果没有则创建之
                if (!_zentevan.FileSystem.DirectoryExists("/ApplicationArchives"))
                {
                    _zentevan.FileSystem.CreateDirectory("/ApplicationArchives");
                }

                string ArchiveFilePath = string.Format("/ApplicationArchives/{0}.zip", AppKey);

                ApplicationEntry selectApp = null;
                // This second lookup by the same key finds the same entry as selectedAPP.
                var kvs = DeviceApplist.Where(p => p.AppKey == AppKey);

                if (kvs != null && kvs.ToList().Count() > 0)
                {
                    selectApp = kvs.First<ApplicationEntry>();
                }
                string type = "";
                if (archiveType == ArchiveTypeEnum.CompressArchiveType_Complete || archiveType == ArchiveTypeEnum.CompressArchiveType_NoMetaData)
                {
                    type = "including docs";
                }
                else
                {
                    type = "app only";
                }
                if (selectApp != null)
                {
                    // CorrectFileName is applied only to the app name; the version is inserted as
                    // it is.
                    CurrAppExportPath = Path.Combine(localPath, string.Format("{0}(v{1}-{2}).ipa", selectApp.AppName.CorrectFileName(), selectApp.Version, type));
                }
                else
                {
                    CurrAppExportPath = Path.Combine(localPath, string.Format("{0}({1}).ipa", AppName.CorrectFileName(), type));
                }

                // The handler is attached before the stale archive is removed, so both that
                // removal and the compression report percentages.
                _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;
                
                if (UpdateSingleAppStepEvent != null)
                {
                    //更新进度条状态
                    UpdateSingleAppStepEvent();
                }
                
                bool isCompress = false;
                if (_zentevan.FileSystem.FileExists(ArchiveFilePath))
                {
                    IsFinish = false;
                    isCompress = _iPhone.RemoveApplicationArchive(AppKey, socket_fd);    //压缩前先清除压缩文件
                    IsFinish = true;
                }

                IsFinish = false;
                if (!_iPhone.CompressApplication(archiveType, AppKey, socket_fd))
                {
                    isCompress = false;
                }
                else
                {
                    isCompress = true;
                }
                IsFinish = true;

                _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                if (isCompress)
                {

                    // The export needs the archive to exist and the local drive's free bytes to
                    // exceed its size. Example: a 500 MB archive and 400 MB free give false with
                    // no copy, and the device archive stays until the next run removes it.
                    if (_zentevan.FileSystem.FileExists(ArchiveFilePath) && localDriveInfor.AvailableFreeSpace > _zentevan.FileSystem.GetFileLength(ArchiveFilePath))
                    {
                        if (UpdateSingleAppStepEvent != null)
                        {
                            //更新进度条状态
                            UpdateSingleAppStepEvent();
                        }

                        progressStatus = "Copy application file";

                        // Each chunk's byte count is forwarded to TransAppValueEvent while the
                        // archive is pulled to the PC.
                        _zentevan.FileSystem.FileCopyProgress += OnFileCopyProgress;
                        _zentevan.FileSystem.CopyFileFromDevice(ArchiveFilePath, CurrAppExportPath);
                        _zentevan.FileSystem.FileCopyProgress -= OnFileCopyProgress;

                        if (UpdateSingleAppStepEvent != null)
                        {
                            //更新进度条状态
                            UpdateSingleAppStepEvent();
                        }

                        //导出完成后 删除手机端的zip压缩包		
                        IsFinish = false;

                        _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                        // The device zip is removed before the local file is checked, so this
                        // removal runs whether or not the export produced a file.
                        isCompress = _iPhone.RemoveApplicationArchive(AppKey, socket_fd);

                        _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                        IsFinish = true;
                        
                        System.Threading.Thread.Sleep(1000);
                        if (File.Exists(CurrAppExportPath))
                        {
                            SuccessResult = true;
                            if (InstallSuccesEvent != null)
                            {
                                InstallSuccesEvent(SuccessResult);
                            }
                        }
                        else
                        {
                            SuccessResult = false;
                        }
                    }
                    else
                    {
                        SuccessResult = false;
                    }

                    // Backup_Complete is raised after any successful compression, including when
                    // the copy was skipped or the file never appeared. Backup_Failed is raised
                    // only when compression fails.
                    if (AppCompleteEvent != null)
                    {
                        AppCompleteEvent("MSG_App_Backup_Complete", ApplicationMode.App_Mode_Backup.ToString(), AppKey, isLastDate, selectedAPP.AppName);
                    }
                }
                else
                {
                    SuccessResult = false;
                    _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                    if (AppCompleteEvent != null)
                    {
                        AppCompleteEvent("MSG_App_Backup_Failed", ApplicationMode.App_Mode_Backup.ToString(), AppKey, isLastDate, selectedAPP.AppName);
                    }
                }
            }
            else
            {
                SuccessResult = false;
                // For an unknown key, no completion event is raised, only MSG_App_Not_Exist.
                OnAppMessageEvent("MSG_App_Not_Exist", AppKey);
            }
            return SuccessResult;
            
        }

        /// <summary>
        /// Builds /ApplicationArchives/&lt;key&gt;.zip on the device and leaves it there for the
        /// caller to fetch and remove. Returns CompressApplication's result. It does not reset the
        /// counters or look the key up in DeviceApplist.
        /// </summary>
        public bool CompressSingleApp(ApplicationEntry appEntity,ArchiveTypeEnum archiveType)
        {
           
            _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;
            if (UpdateSingleAppStepEvent != null)
            {
                //更新进度条状态
                UpdateSingleAppStepEvent();
            }
            string ArchiveFilePath = string.Format("/ApplicationArchives/{0}.zip", appEntity.AppKey);
            // This existence check goes through _iPhone.ItemExists, while the other methods use
            // FileSystem.FileExists.
            if (_iPhone.ItemExists(ArchiveFilePath))
            {
                IsFinish = false;
                _iPhone.RemoveApplicationArchive(appEntity.AppKey, socket_fd);    //压缩前先清除压缩文件
                IsFinish = true;
            }

            if (_iPhone.CheckAppDirExsit(appEntity.AppKey, "/Documents") == false)
            {
                _iPhone.CreateAppDir(appEntity.AppKey, "/Documents");
            }
            if (_iPhone.CheckAppDirExsit(appEntity.AppKey, "/Library") == false)
            {
                _iPhone.CreateAppDir(appEntity.AppKey, "/Library");
            }
            if (_iPhone.CheckAppDirExsit(appEntity.AppKey, "/tmp") == false)
            {
                _iPhone.CreateAppDir(appEntity.AppKey, "/tmp");
            }

            //检查是否需要 ApplicationArchives 目录，如果没有则创建之
            if (!_zentevan.FileSystem.DirectoryExists("/ApplicationArchives"))
            {
                _zentevan.FileSystem.CreateDirectory("/ApplicationArchives");
            }

            // The proxy is open only for the compression call itself.
            IsFinish = false;
            bool result = _iPhone.CompressApplication(archiveType, appEntity.AppKey, socket_fd);
            IsFinish = true;

            _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

            return result;
        }

        /// <summary>
        /// 安装指定路径下的应用程序
        /// </summary>
        /// <param name="AppPath">应用的完整路径名</param>
        /// <returns></returns>
        public bool InstallApplication(ArchiveTypeEnum archiveType, AppModel AppItem, bool isLastDate)
        {
           
            copiedSize = 0;
            totalSize = 0;
            singleFileSurplusSize = 0;

            string appName = AppItem.AppName;
            string AppKey = "";

            //获取当前app的相关信息：名字，key，版本信息
            ApplicationEntry currAppInfo = null;
            ApplicationEntry aleardyExsitInfo = null;

            // The boolean result is ignored; the out values carry the data. currAppInfo comes back
            // as a new entry filled only as far as the metadata allowed, so AppKey is
            // softwareVersionBundleId when that was readable.
            CheckAppExist(AppItem.LocationPath, out currAppInfo, out aleardyExsitInfo);

            if (currAppInfo != null)
            {
                AppKey = currAppInfo.AppKey;
            }
            else
            {
                AppKey = "unknown";
            }

            // Restoring data needs the app to be in DeviceApplist and its root to exist on the
            // device. Otherwise the result is false with MSG_App_Not_Exist.
            if (archiveType == ArchiveTypeEnum.CompressArchiveType_NoMetaData)
            {
                //导入数据-Document
                if (aleardyExsitInfo != null)
                {
                    string currAppDocument = "";
                    // Extracts the package's Container folder into the temp area.
                    // CopyDocumentToDevice then pushes it to the app and deletes that temp folder.
                    GetAppDocument(AppItem.LocationPath, ref currAppInfo, out currAppDocument);

                    if (_iPhone.CheckAppDirExsit(AppKey, "/") == true)
                    {
                        if (!string.IsNullOrEmpty(currAppDocument))
                        {
                            CopyDocumentToDevice(currAppDocument, AppKey);
                        }
                        SuccessResult = true;
                    }
                    else
                    {
                        SuccessResult = false;
                        //Log输出信息
                        OnAppMessageEvent("MSG_App_Not_Exist", appName);
                    }
                }
                else
                {
                    SuccessResult = false;
                    //Log输出信息
                    OnAppMessageEvent("MSG_App_Not_Exist", appName);
                }
            }
            else //导入完整应用程序
            {
                if (currAppInfo == null)
                {
                    OnAppMessageEvent("MSG_App_Not_Exist", appName);
                    SuccessResult = false;
                }
                else if (aleardyExsitInfo != null)
                {
                    //获取配置文件Plist来判断
                    AppConfigPlist configPlist = new AppConfigPlist(_zentevan);
                    // Both version strings must be non-empty to be compared. For an upgrade or
                    // downgrade, the matching configPlist flag must allow it, and then the confirm
                    // handler decides; with no handler, the flag alone allows it. Example: package
                    // "2.0" over installed "1.9" with IsAppUpgrade false gives ConfirmResult
                    // false, so the install is cancelled with MSG_App_TransInfo_Cancels.
                    if (!string.IsNullOrEmpty(currAppInfo.Version) && !string.IsNullOrEmpty(aleardyExsitInfo.Version))
                    {
                        try
                        {
                            // The versions must parse with System.Version. For a value such as
                            // "1.0b" the constructor throws, and the catch logs and clears
                            // ConfirmResult.
                            if (new Version(currAppInfo.Version) > new Version(aleardyExsitInfo.Version))
                            {
                                if (configPlist.IsAppUpgrade)
                                {
                                    //需要确定提示框
                                    if (AppCofirmMessageEvent != null)
                                    {
                                        ConfirmResult = (bool)AppCofirmMessageEvent("MSG_App_Exist_Upgrade", appName);
                                    }
                                    else
                                    {
                                        ConfirmResult = true;
                                    }
                                }
                                else
                                {
                                    ConfirmResult = false;
                                    SuccessResult = false;
                                }
                            }
                            else if (new Version(currAppInfo.Version) < new Version(aleardyExsitInfo.Version))
                            {
                                if (configPlist.IsAppDowngrade)
                                {
                                    //需要确定提示框
                                    if (AppCofirmMessageEvent != null)
                                    {
                                        ConfirmResult = (bool)AppCofirmMessageEvent("MSG_App_Exist_Downgrade", appName);
                                    }
                                    else
                                    {
                                        ConfirmResult = true;
                                    }
                                }
                                else
                                {
                                    ConfirmResult = false;
                                    SuccessResult = false;
                                }
                            }
                            else
                            {
                                // With equal versions, Complete is narrowed to NoDocument unless
                                // IsAppImportJustData is set. The later Container copy checks for
                                // Complete, so after narrowing it is skipped. With no handler
                                // attached, ConfirmResult keeps its previous value.
                                if (!configPlist.IsAppImportJustData)
                                {
                                    if (archiveType == ArchiveTypeEnum.CompressArchiveType_Complete)
                                    {
                                        archiveType = ArchiveTypeEnum.CompressArchiveType_NoDocument;
                                    }
                                }
                                //需要确定提示框
                                if (AppCofirmMessageEvent != null)
                                {
                                    ConfirmResult = (bool)AppCofirmMessageEvent("MSG_App_Exist_Recovery", appName);
                                }
                            }
                        }

                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Install Application Is Error. Exception:" + ex.Message);
                            ConfirmResult = false;
                        }
                    }
                    else if (aleardyExsitInfo.AppKey != null)
                    {
                        if (!configPlist.IsAppImportJustData)
                        {
                            if (archiveType == ArchiveTypeEnum.CompressArchiveType_Complete)
                            {
                                archiveType = ArchiveTypeEnum.CompressArchiveType_NoDocument;
                            }
                        }
                        //需要确定提示框
                        if (AppCofirmMessageEvent != null)
                        {
                            ConfirmResult = (bool)AppCofirmMessageEvent("MSG_App_Exist_Recovery", appName);
                        }
                    }
                }
                else
                {
                    // An app not yet on the device needs no prompt and is installed directly.
                    ConfirmResult = true;   //不存在就不需要确定
                }

                //并且onAppCofirmMessageEvent() 是否返回True或False	已确定是否安装
                if (ConfirmResult)
                {
                    //导入应用程序	  
                    string currAppDocument = "";
                    // The Container folder is extracted for every confirmed install, but it is
                    // pushed only for Complete installs on devices below 8.3.0.
                    GetAppDocument(AppItem.LocationPath, ref currAppInfo, out currAppDocument);

                    //检查是否需要 /PublicStaging 目录，如果没有则创建之
                    if (!_zentevan.FileSystem.DirectoryExists("/PublicStaging"))
                    {
                        _zentevan.FileSystem.CreateDirectory("/PublicStaging");
                    }

                    // The package file is copied whole under an ".app" name in /PublicStaging, and
                    // the install reads it from there.
                    string Apppath = "/PublicStaging/" + AppKey + ".app";

                    _zentevan.FileSystem.CopyFileToDevice(AppItem.LocationPath, Apppath);

                    bool resIntall = false;

                    // The install is attempted only if the copied package is found on the device.
                    if (_zentevan.FileSystem.FileExists(Apppath))
                    {
                        IsFinish = false;

                        _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                        resIntall = _iPhone.ApplicationInstall(Apppath, socket_fd);
                        _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                        IsFinish = true;

                        if (resIntall)
                        {
                            // This manager pushes Container data only on devices whose version
                            // compares below 8.3.0. For example, an 8.2.x device gets the copy and
                            // a 9.x device gets only the package.
                            if (_zentevan.DeviceInfo.Version.ConverStringToVersion() < new Version("8.3.0"))
                            {
                                if (archiveType == ArchiveTypeEnum.CompressArchiveType_Complete)
                                {
                                    if (!string.IsNullOrEmpty(currAppDocument))
                                    {
                                        CopyDocumentToDevice(currAppDocument, AppKey);   //拷贝动态数据
                                    }
                                }
                            }
                            SuccessResult = true;
                        }
                        else
                        {
                            // A false result from ApplicationInstall is reported with the
                            // authentication message ID.
                            OnAppMessageEvent("MSG_App_Authentication_Invalid", null);
                            SuccessResult = false;
                        }
                    }
                    else
                    {
                        OnAppMessageEvent("MSG_App_Install_Error", null);
                        SuccessResult = false;
                    }
                }
                else
                {
                    // Declined or disallowed installs end here with MSG_App_TransInfo_Cancels.
                    // ConfirmResult is reset to false.
                    SuccessResult = false;
                    ConfirmResult = false;
                    if (AppMessageEvent != null)
                    {
                        AppMessageEvent("MSG_App_TransInfo_Cancels", appName);
                    }
                }
            }

            return SuccessResult;
        }

        /// <summary>
        /// 删除指定AppKey下的应用程序
        /// </summary>
        /// <param name="AppKey"></param>
        /// <returns></returns>
        public bool RemoveApplication(string AppKey, string AppName, bool isLastDate)
        {
            
            copiedSize = 0;
            totalSize = 0;
            singleFileSurplusSize = 0;

            ApplicationEntry currAppInfo = null;
            if (DeviceApplist != null)
            {
                var list = DeviceApplist.Where(p => p.AppKey == AppKey);
                if (list != null && list.ToList().Count() > 0)
                {
                    currAppInfo = list.First<ApplicationEntry>();
                }
                else
                {
                    currAppInfo = null;
                }
                if (currAppInfo != null)
                {
                    if (UpdateSingleAppStepEvent != null)
                    {
                        //更新进度条状态
                        UpdateSingleAppStepEvent();
                    }

                    IsFinish = false;

                    _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                    // The uninstall's return value is ignored. The root-directory check below
                    // decides the result.
                    _iPhone.ApplicationUninstall(AppKey, socket_fd);

                    _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                    IsFinish = true;

                    if (_iPhone.CheckAppDirExsit(AppKey, "/") == true)
                    {
                        SuccessResult = false;
                        ResultDataManager.getInstence().AddFailedToCollection(AppName);
                    }
                    else
                    {
                        SuccessResult = true;
                    }
                    // The completion event is raised whether or not the root-directory check
                    // passed.
                    if (AppCompleteEvent != null)
                    {
                        AppCompleteEvent("MSG_App_Uninstall_Complete", ApplicationMode.App_Mode_Delete.ToString(), AppKey, isLastDate, currAppInfo.AppName);
                    }
                }
                else
                {
                    SuccessResult = false;
                    if (AppMessageEvent != null)
                    {
                        AppMessageEvent("MSG_App_Not_Exist", AppName);
                    }
                    ResultDataManager.getInstence().AddFailedToCollection(AppName, "MSG_TranResult_Failed_Not_Existed");
                }
            }
            else
            {
                SuccessResult = false;
                if (AppMessageEvent != null)
                {
                    AppMessageEvent("MSG_App_Not_Exist", AppName);
                }
                ResultDataManager.getInstence().AddFailedToCollection(AppName, "MSG_TranResult_Failed_Not_Existed");
            }

            if (SuccessResult)
            {
                // currAppInfo is always non-null whenever SuccessResult is true, so this removes
                // the matched entry.
                DeviceApplist.Remove(currAppInfo);
            }
            return SuccessResult;
        }

        /// <summary>
        /// Copies an app from sourceZenteVan to this device. NoMetaData copies the /Documents,
        /// /Library and /tmp containers when the app is on both devices. Other types run a
        /// compatibility check and a config check, compress on the source, move the archive here as
        /// /PublicStaging/&lt;key&gt;.app, install it, copy the containers for Complete, and remove
        /// the source archive. TransSingleValueEvent receives stage values 10, 15, 25, 35, 60 and
        /// 80 along the way.
        /// </summary>
        public bool InstallAppBetweenZenteVan(ArchiveTypeEnum archiveType, ApplicationEntry AppEntry, ZenteVan sourceZenteVan)
        {
          
            copiedSize = 0;
            totalSize = 0;
            singleFileSurplusSize = 0;

            LogMessager.WriteDebug(string.Format("InstallAppBetweenZenteVan Enter, App name is {0}, App key is {1}", AppEntry.AppName, AppEntry.AppKey));

            string appName = AppEntry.AppName;
            string AppKey = AppEntry.AppKey;
            ApplicationEntry currAppInfo = null;
            // The source device's own manager is used for every source-side call, so its socket
            // and proxy window apply there.
            AppManager sourceAppManager = sourceZenteVan.AppObject;

            if (SourceAppList == null || SourceAppList.Count == 0)
            {
                // The source list is loaded once, while it is empty. If that load returns null,
                // SourceAppList becomes null and the app is treated as missing.
                List<ApplicationEntry> appList = sourceAppManager.LoadDeviceApps(false);
                SourceAppList = appList;
            }
            else
            {
                // On later calls the list is refreshed to the source manager's current
                // DeviceApplist object rather than being read again.
                SourceAppList = sourceAppManager.DeviceApplist;
            }

            //先获取选中要操作的应用信息
            if (SourceAppList != null)
            {
                // This lookup only confirms the key exists on the source. The version and family
                // data used below come from the AppEntry that was passed in.
                var list = SourceAppList.Where(p => p.AppKey == AppKey);
                if (list != null && list.ToList().Count() > 0)
                {
                    currAppInfo = list.First<ApplicationEntry>();

                    LogMessager.WriteDebug(string.Format("App name is {0}, App key is {1} -- is exsit in source zentevan.", AppEntry.AppName, AppEntry.AppKey));
                }
                else
                {
                    currAppInfo = null;
                    LogMessager.WriteDebug(string.Format("App name is {0}, App key is {1} -- is not exsit in source zentevan.", AppEntry.AppName, AppEntry.AppKey));
                }
            }
            else
            {
                currAppInfo = null;
                LogMessager.WriteDebug(string.Format("App name is {0}, App key is {1} -- is not exsit in source zentevan.", AppEntry.AppName, AppEntry.AppKey));
            }


            ApplicationEntry newAppInfo = AppEntry;
            ApplicationEntry existAppInfo = null;

            if (currAppInfo != null)
            {

                LogMessager.WriteDebug(string.Format("install type is {0}", archiveType));

                if (archiveType == ArchiveTypeEnum.CompressArchiveType_NoMetaData)     //只导入动态数据
                {

                    if (UpdateSingleAppStepEvent != null)
                    {
                        //更新进度条状态
                        UpdateSingleAppStepEvent();
                    }

                    CheckAppExist(newAppInfo, out existAppInfo);

                    if (newAppInfo != null)
                    {
                        progressStatus = "MSG_App_CopyData";
                        // Copying data needs the app already installed on this device.
                        if (_iPhone.CheckAppDirExsit(AppKey, "/") == true)
                        {

                            // Sends a zero byte count to TransAppValueEvent before the copy
                            // starts.
                            OnFileCopyProgress(0, 0, 0);

                            // Both sides open app connections for the same key. The source's
                            // result is not checked; the target's decides whether the copy runs.
                            // CopyDocumentToDevice lists items on the source and writes them to
                            // the target through these connections.
                            sourceAppManager._iPhone.AppConnection(AppKey);

                            if (_iPhone.AppConnection(AppKey))
                            {
                                CopyDocumentToDevice("/Documents", sourceZenteVan);
                                CopyDocumentToDevice("/Library", sourceZenteVan);
                                CopyDocumentToDevice("/tmp", sourceZenteVan);
                                LogMessager.WriteInfo("before1 closeAppConnection");
                                sourceAppManager._iPhone.CloseAppConnection();
                                _iPhone.CloseAppConnection();
                            }
                            LogMessager.WriteInfo("before2 closeAppConnection");
                            SuccessResult = true;

                            if (InstallSuccesEvent != null)
                            {
                                InstallSuccesEvent(SuccessResult);
                            }

                            SuccessResult = true;

                            if (InstallSuccesEvent != null)
                            {
                                InstallSuccesEvent(SuccessResult);
                            }

                        }
                        else
                        {
                            SuccessResult = false;
                        }
                    }
                    else
                    {
                        SuccessResult = false;
                        OnAppMessageEvent("MSG_App_Not_Exist", AppKey);
                        if (AppCompleteEvent != null)
                        {
                            AppCompleteEvent("MSG_App_Install_Complete", ApplicationMode.App_Mode_Install.ToString(), AppKey, false, appName);
                        }
                    }

                    // Stage value 10 is sent on every NoMetaData path, including failures.
                    if (TransSingleValueEvent != null)
                    {
                        TransSingleValueEvent(10);
                    }

                }
                else
                {
                    CheckAppExist(newAppInfo, out existAppInfo);

                    bool isCalcuTotalSize = true;
                    // The root info comes from the source phone. When it is null or has no
                    // AppName, the compatibility check is skipped and the flow goes straight to
                    // confirmation.
                    AppRootPath appRoot = GetAppRootInfo(sourceAppManager._iPhone, AppKey);
                    if (appRoot != null && appRoot.AppName != null)
                    {
                        isCalcuTotalSize = false;
                        //增加version判定
                        bool res = false;
                        CheckDeviceIsOS8(sourceAppManager._zentevan);
                        // The entry's own UIDeviceFamily and MinimumOSVersion are used when both
                        // are present. LoadDeviceApps fills these from the agent data.
                        if (AppEntry.UIDeviceFamily.Count > 0 && !string.IsNullOrEmpty(AppEntry.MinimumOSVersion))
                        {
                            res = CommonVerifyVersionMethod(AppEntry.MinimumOSVersion, AppEntry.UIDeviceFamily);
                        }
                        else
                        {
                            // Otherwise Info.plist is exported from /<AppName>/Info.plist in the
                            // app root to the session temp folder. The target path is the same
                            // every time, and ExportAppFileToPc deletes the old copy before
                            // exporting.
                            string outPath = Path.Combine(_zentevan.Session.TempFilesPath, "Info.plist");
                            string filePath = Path.Combine("/", appRoot.AppName);
                            filePath = Path.Combine(filePath, "Info.plist");

                            res = ExportAppFileToPc(sourceAppManager._iPhone, AppKey, filePath, outPath);

                            if (res)
                            {
                                res = CheckDeviceAllowInstall(outPath, appName);
                            }
                            else
                            {
                                // If Info.plist cannot be exported, the install is allowed rather
                                // than blocked.
                                res = true;
                            }
                        }
                        if (res)
                        {
                            isCalcuTotalSize = true;
                        }
                        else
                        {
                            // An incompatible app skips both confirmation and install.
                            // CommonVerifyVersionMethod has already raised the reason.
                            isCalcuTotalSize = false;
                            SuccessResult = false;
                            ConfirmResult = false;
                            LogMessager.WriteInfo("Install App Is Cancels - 2.");
                        }
                    }
                    else
                    {
                        isCalcuTotalSize = true;
                    }

                    if (TransSingleValueEvent != null)
                    {
                        TransSingleValueEvent(10);
                    }

                    if (isCalcuTotalSize)
                    {
                        //确认是否可以安装	
                        if (existAppInfo != null)
                        {
                            // Unlike InstallApplication, only the config flags decide here. The
                            // confirm event is raised as a notice and its return value is ignored.
                            // Example: a newer version with IsAppUpgrade true gives ConfirmResult
                            // true and raises MSG_App_Exist_Upgrade.
                            AppConfigPlist configPlist = new AppConfigPlist(_zentevan);
                            //获取配置文件Plist来判断
                            if (!string.IsNullOrEmpty(newAppInfo.Version) && !string.IsNullOrEmpty(existAppInfo.Version))
                            {
                                try
                                {
                                    if (new Version(newAppInfo.Version) > new Version(existAppInfo.Version))
                                    {
                                        if (configPlist.IsAppUpgrade)
                                        {
                                            ConfirmResult = true;
                                        }
                                        else
                                        {
                                            ConfirmResult = false;
                                            SuccessResult = false;
                                        }
                                        LogMessager.WriteInfo("Install App Is Upgrade.");
                                        if (AppCofirmMessageEvent != null)
                                        {
                                            AppCofirmMessageEvent("MSG_App_Exist_Upgrade", appName);
                                        }
                                    }
                                    else if (new Version(newAppInfo.Version) < new Version(existAppInfo.Version))
                                    {
                                        if (configPlist.IsAppDowngrade)
                                        {
                                            ConfirmResult = true;
                                        }
                                        else
                                        {
                                            ConfirmResult = false;
                                            SuccessResult = false;
                                        }
                                        LogMessager.WriteInfo("Install App Is Downgrade.");
                                        if (AppCofirmMessageEvent != null)
                                        {
                                            AppCofirmMessageEvent("MSG_App_Exist_Downgrade", appName);
                                        }
                                    }
                                    else
                                    {
                                        // With equal versions, Complete is narrowed to NoDocument
                                        // unless IsAppImportJustData is set. The container copy
                                        // after install runs only for Complete, so in that case it
                                        // is skipped.
                                        if (!configPlist.IsAppImportJustData)
                                        {
                                            if (archiveType == ArchiveTypeEnum.CompressArchiveType_Complete)
                                            {
                                                archiveType = ArchiveTypeEnum.CompressArchiveType_NoDocument;
                                            }
                                        }
                                        ConfirmResult = true;
                                        LogMessager.WriteInfo("Install App Is Recovery.");
                                        if (AppCofirmMessageEvent != null)
                                        {
                                            AppCofirmMessageEvent("MSG_App_Exist_Recovery", appName);
                                        }
                                    }
                                }

                                catch
                                {
                                    // If either version fails to parse, the install is cancelled.
                                    LogMessager.WriteInfo("App version compare exception.");
                                    ConfirmResult = false;
                                }
                            }
                            else if (!string.IsNullOrEmpty(existAppInfo.AppKey))
                            {
                                if (!configPlist.IsAppImportJustData)
                                {
                                    if (archiveType == ArchiveTypeEnum.CompressArchiveType_Complete)
                                    {
                                        archiveType = ArchiveTypeEnum.CompressArchiveType_NoDocument;
                                    }
                                }
                                ConfirmResult = true;
                                LogMessager.WriteInfo("Install App Is Recovery.");
                                if (AppCofirmMessageEvent != null)
                                {
                                    AppCofirmMessageEvent("MSG_App_Exist_Recovery", appName);
                                }
                            }
                            else
                            {
                                // With neither version strings nor an existing key, ConfirmResult
                                // keeps its earlier value, and the cancel is logged only when that
                                // value is false.
                                if (!ConfirmResult)
                                {
                                    SuccessResult = false;
                                    LogMessager.WriteInfo("Install App Is Cancels - 1.");
                                }
                            }
                        }
                        else
                        {
                            ConfirmResult = true;   //不存在就不需要确定
                        }
                        if (TransSingleValueEvent != null)
                        {
                            TransSingleValueEvent(15);
                        }
                    }


                    //并且返回True或False	已确定是否安装
                    if (ConfirmResult)
                    {
                        //提取应用信息
                        IPhone phone = sourceAppManager._iPhone;

                        //压缩应用程序
                        progressStatus = "MSG_App_Compress";
                        if (AppMessageEvent != null)
                        {
                            AppMessageEvent(progressStatus);
                        }

                        phone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                        // The container folders and root folders are created on the source before
                        // compression.
                        CreateAppNeedDirectory(sourceZenteVan, AppKey, phone);

                        string sourceArchiveFile = string.Format("/ApplicationArchives/{0}.zip", AppKey);  //实体机上存储压缩文件的临时文件夹
                        string destinationArchiveFile = "/PublicStaging/" + AppKey + ".app";

                        if (UpdateSingleAppStepEvent != null)
                        {
                            //更新进度条状态
                            UpdateSingleAppStepEvent();
                        }

                        if (TransSingleValueEvent != null)
                        {
                            TransSingleValueEvent(25);
                        }

                        // A stale archive on the source is removed first, inside the source
                        // manager's proxy window.
                        if (sourceZenteVan.FileSystem.FileExists(sourceArchiveFile))
                        {
                            sourceAppManager.IsFinish = false;
                            phone.RemoveApplicationArchive(AppKey, sourceAppManager.socket_fd);    //压缩前先清除压缩文件
                            sourceAppManager.IsFinish = true;
                        }

                        bool isCompress = false;
                        sourceAppManager.IsFinish = false;

                        if (!phone.CompressApplication(archiveType, AppKey, sourceAppManager.socket_fd))
                        {
                            isCompress = false;
                        }
                        else
                        {
                            isCompress = true;
                        }
                        sourceAppManager.IsFinish = true;

                        phone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;

                        if (isCompress)
                        {
                            if (UpdateSingleAppStepEvent != null)
                            {
                                //更新进度条状态
                                UpdateSingleAppStepEvent();
                            }

                            if (TransSingleValueEvent != null)
                            {
                                TransSingleValueEvent(35);
                            }
                            progressStatus = "MSG_App_Transfer";
                            if (AppMessageEvent != null)
                            {
                                AppMessageEvent(progressStatus);
                            }
                            _zentevan.FileSystem.FileCopyProgress += OnFileCopyProgress;
                            // Pulls the archive from the source provider into this device's
                            // staging path, forwarding each chunk's byte count.
                            _zentevan.FileSystem.CopyFileDeviceBetween(sourceArchiveFile, destinationArchiveFile, sourceZenteVan.DriveLetter, _zentevan.DriveLetter, sourceZenteVan.FileSystem.GetProvider());
                            _zentevan.FileSystem.FileCopyProgress -= OnFileCopyProgress;

                            // The install runs only if the staged archive is found on this device.
                            if (_zentevan.FileSystem.FileExists(destinationArchiveFile))
                            {
                                LogMessager.WriteDebug(string.Format("file {0} is exsit in target device", destinationArchiveFile));

                                if (UpdateSingleAppStepEvent != null)
                                {
                                    //更新进度条状态
                                    UpdateSingleAppStepEvent();
                                }

                                if (TransSingleValueEvent != null)
                                {
                                    TransSingleValueEvent(60);
                                }

                                progressStatus = "MSG_App_Installing";
                                if (AppMessageEvent != null)
                                {
                                    AppMessageEvent(progressStatus, appName);
                                }

                                IsFinish = false;

                                _iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;

                                // The install's return value is ignored. The root-directory check
                                // below decides success.
                                _iPhone.ApplicationInstall(destinationArchiveFile, socket_fd);

                                _iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;
                                IsFinish = true;

                                if (_iPhone.CheckAppDirExsit(AppKey, "/") == true)
                                {
                                    if (UpdateSingleAppStepEvent != null)
                                    {
                                        //更新进度条状态
                                        UpdateSingleAppStepEvent();
                                    }

                                    if (TransSingleValueEvent != null)
                                    {
                                        TransSingleValueEvent(80);
                                    }

                                    progressStatus = "MSG_App_CopyData";
                                    if (AppMessageEvent != null)
                                    {
                                        AppMessageEvent(progressStatus);
                                    }

                                    // Containers are copied only for Complete. Copy errors are
                                    // only logged, and the result is still success once the app is
                                    // installed.
                                    if (archiveType == ArchiveTypeEnum.CompressArchiveType_Complete)
                                    {
                                        OnFileCopyProgress(0, 0, 0);
                                        sourceAppManager._iPhone.AppConnection(AppKey);

                                        if (_iPhone.AppConnection(AppKey))
                                        {
                                            try
                                            {
                                                CopyDocumentToDevice("/Documents", sourceZenteVan);
                                                CopyDocumentToDevice("/Library", sourceZenteVan);
                                                CopyDocumentToDevice("/tmp", sourceZenteVan);
                                            }
                                            catch (Exception ee)
                                            {
                                                LogMessager.WriteInfo("Copy document files exception:" + ee.Message);
                                            }
                                            // The source connection is closed only if the target
                                            // connection opened. The target close always runs.
                                            sourceAppManager._iPhone.CloseAppConnection();
                                        }
                                        _iPhone.CloseAppConnection();
                                    }

                                    SuccessResult = true;

                                    if (InstallSuccesEvent != null)
                                    {
                                        InstallSuccesEvent(SuccessResult);
                                    }

                                }
                                else
                                {
                                    SuccessResult = false;
                                }

                            }
                            else
                            {
                                SuccessResult = false;
                            }

                            //移除ApplicationArchives目录下的安装包
                            progressStatus = "MSG_App_Remove";
                            if (AppMessageEvent != null)
                            {
                                AppMessageEvent(progressStatus);
                            }
                            // After a successful compression, the source archive is removed
                            // whether or not the transfer and install worked.
                            sourceAppManager.IsFinish = false;
                            sourceAppManager._iPhone.AppProxyProgreeEvent += OnAppProxyProgressEvent;
                            isCompress = sourceAppManager._iPhone.RemoveApplicationArchive(AppKey, sourceAppManager.socket_fd);
                            sourceAppManager._iPhone.AppProxyProgreeEvent -= OnAppProxyProgressEvent;
                            sourceAppManager.IsFinish = true;
                           

                        }

                        // Install_Complete follows every confirmed attempt, including failures.
                        // Install_Faild is used only when the install was not confirmed.
                        if (AppCompleteEvent != null)
                        {
                            AppCompleteEvent("MSG_App_Install_Complete", ApplicationMode.App_Mode_Install.ToString(), AppKey, false, appName);
                        }

                    }
                    else
                    {
                        SuccessResult = false;

                        if (AppCompleteEvent != null)
                        {
                            AppCompleteEvent("MSG_App_Install_Faild", ApplicationMode.App_Mode_Install.ToString(), AppKey, false, appName);
                        }
                    }

                }

            }
            else
            {
                SuccessResult = false;
                if (AppMessageEvent != null)
                {
                    AppMessageEvent("MSG_App_Not_Exist", AppKey);
                }

                if (AppCompleteEvent != null)
                {
                    AppCompleteEvent("MSG_App_Install_Complete", ApplicationMode.App_Mode_Install.ToString(), AppKey, false, appName);

                }
            }

            LogMessager.WriteInfo(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
            return SuccessResult;
        }

        /// <summary>
        /// Prepares the source device for compression. It creates the app's Documents, Library and
        /// tmp folders, and the /ApplicationArchives and /PublicStaging roots, wherever they are
        /// missing.
        /// </summary>
        private static void CreateAppNeedDirectory(ZenteVan SourceZenteVan, string AppKey, IPhone sourcePhone)
        {

            if (sourcePhone.CheckAppDirExsit(AppKey, "/Documents") == false)
            {
                sourcePhone.CreateAppDir(AppKey, "/Documents");
            }
            if (sourcePhone.CheckAppDirExsit(AppKey, "/Library") == false)
            {
                sourcePhone.CreateAppDir(AppKey, "/Library");
            }
            if (sourcePhone.CheckAppDirExsit(AppKey, "/tmp") == false)
            {
                sourcePhone.CreateAppDir(AppKey, "/tmp");
            }

            //检查是否需要 ApplicationArchives、/PublicStaging 目录，如果没有则创建之
            if (!SourceZenteVan.FileSystem.DirectoryExists("/ApplicationArchives"))
            {
                SourceZenteVan.FileSystem.CreateDirectory("/ApplicationArchives");
            }
            if (!SourceZenteVan.FileSystem.DirectoryExists("/PublicStaging"))
            {
                SourceZenteVan.FileSystem.CreateDirectory("/PublicStaging");
            }
        }

        /// <summary>
        /// 从iOS设备中，导出文件到PC端指定的目录下
        /// </summary>
        /// <param name="Phone"></param>执行操作设备
        /// <param name="AppKey"></param>操作的key
        /// <param name="sourceFileName"></param>原始文件路径，例如：/Application/Info.plist
        /// <param name="targetFileName"></param>保留到PC端的路劲，例如：PC_Application/info.plist
        /// <returns></returns>
        public bool ExportAppFileToPc(IPhone Phone, string AppKey, string sourceFileName, string targetFileName)
        {
            if (File.Exists(targetFileName))
            {
                try
                {
                    File.Delete(targetFileName);
                }
                catch
                {
                }
            }
            Phone.ExportAppFileToPc(AppKey, sourceFileName, targetFileName);
            FileInfo fileInfo = new FileInfo(targetFileName);
            if (fileInfo.Exists && fileInfo.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查当前设备是否为IOS8或以上
        /// </summary>
        /// <param name="zentevan"></param>
        /// <returns></returns>
        private bool CheckDeviceIsOS8(ZenteVan zentevan)
        {
            if (zentevan.DeviceInfo.Version.ConverStringToVersion().Major > 7)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects a Container folder under ducumentPath, as GetAppDocument extracts it. The folder
        /// is copied to the app's root "/", so Container's subfolders land at the top of the app
        /// container. If Container is absent, nothing happens and the temp folder stays. Copy
        /// errors are swallowed, and the whole extracted folder is deleted afterwards.
        /// </summary>
        private void CopyDocumentToDevice(string ducumentPath, string AppKey)
        {
            string docPath = Path.Combine(ducumentPath, "Container");
            if (Directory.Exists(docPath))
            {
                RecCalcuSize(docPath, ref totalSize);
                progressStatus = "Copy document file";
                DirectoryInfo dirInfo = new DirectoryInfo(docPath);
                if (_iPhone.AppConnection(AppKey))
                {
                    try
                    {
                        CopyAllFiles(dirInfo, "/");
                    }
                    catch
                    {
                    }
                    _iPhone.CloseAppConnection();
                }
                else
                {
                    LogMessager.WriteInfo("Open Application Connection Error - Copy Documnet to Device.");
                }
                try
                {
                    Directory.Delete(ducumentPath, true);
                }
                catch
                {
                }
                totalSize = 0;
            }
        }

        /// <summary>
        /// Mirrors a source directory tree onto this device using the same path on both sides. It
        /// recurses into folders and creates any that are missing. Both app connections must
        /// already be open, as the callers arrange. A null or empty listing copies nothing.
        /// </summary>
        private void CopyDocumentToDevice(string ducumentPath, ZenteVan SIPod)
        {
            List<IPhoneFileInfo> fileList = SIPod.AppObject._iPhone.GetItemsInDirectory(ducumentPath, DirectoryItems.FilesAndDirectories);

            if (fileList != null && fileList.Count > 0)
            {
                foreach (var item in fileList)
                {
                    if (item.Type == FileType.FOLDER)
                    {
                        if (!_iPhone.ItemExists(item.Path))
                        {
                            _iPhone.CreateDirectory(item.Path);
                        }
                        CopyDocumentToDevice(item.Path, SIPod);
                    }
                    else
                    {
                        // The name is stored before each file so progress messages can show which
                        // file is being copied.
                        copyFileName = item.Name;
                        _iPhone.FileCopyProgress += DocumentFilesCopyProgress;
                        _iPhone.CopyFileDeviceBetween(item.Path, item.Path, _zentevan.DriveLetter, SIPod.DriveLetter, SIPod.FileSystem.GetProvider());
                        _iPhone.FileCopyProgress -= DocumentFilesCopyProgress;
                    }
                }
            }
        }

        /// <summary>
        /// Converts chunk progress into a whole percentage message. Example: 512 of 2048 bytes
        /// gives Round(0.25, 2) * 100 = 25, shown as "Copying name(25%)". Values above 100 are
        /// capped.
        /// </summary>
        private void DocumentFilesCopyProgress(long fileLength, long bytesCopied, int byteCopy)
        {
            if (CopyDocumentFileEvent != null)
            {
                double percent = System.Math.Round(((bytesCopied * 1.0) / fileLength), 2) * 100;
                if (percent > 100)
                {
                    percent = 100;
                }
                string copyMessage = string.Format("Copying {0}({1}%)", copyFileName, percent);
                CopyDocumentFileEvent(copyMessage);
            }
        }

        /// <summary>
        /// Copies this folder's files first, then recurses into its subfolders, creating each
        /// device folder if it is missing. Per-file errors are swallowed so the rest still copy;
        /// errors from listing or creating folders go to the caller's catch.
        /// </summary>
        private void CopyAllFiles(DirectoryInfo rootDir, string devicePath)
        {
            DirectoryInfo[] dirInfos = rootDir.GetDirectories();
            FileInfo[] fileInfos = rootDir.GetFiles();
            string fileDevicePath = "";
            string dirDevicePath = "";
            if (fileInfos != null && fileInfos.Count() > 0)
            {
                foreach (var f in fileInfos)
                {
                    try
                    {
                        fileDevicePath = Path.Combine(devicePath, f.Name);
                        _iPhone.CopyFileToDevice(f.FullName, fileDevicePath);
                    }
                    catch
                    {
                    }
                }
            }
            if (dirInfos != null && dirInfos.Count() > 0)
            {
                foreach (var dir in dirInfos)
                {
                    dirDevicePath = Path.Combine(devicePath, dir.Name);
                    if (!_iPhone.ItemExists(dirDevicePath))
                    {
                        _iPhone.CreateDirectory(dirDevicePath);
                    }
                    CopyAllFiles(dir, dirDevicePath);
                }
            }
        }

        /// <summary>
        /// Each proxy progress message is a plist whose PercentComplete is parsed as a long and
        /// forwarded to TransSingleValueEvent. When the key is missing, long.Parse("") throws a
        /// FormatException, which is caught and logged, so no value is sent.
        /// </summary>
        private void OnAppProxyProgressEvent(byte[] Data)
        {
            string PercentComplete = "";
            Dictionary<string, object> appsDic = null;
            try
            {
                appsDic = (Dictionary<string, object>)PListReadWrite.readPlist(Data);

                if (appsDic != null && appsDic.Count > 0)
                {
                    if (appsDic.ContainsKey("PercentComplete"))
                    {
                        PercentComplete = appsDic["PercentComplete"].ToString();
                    }
                    if (appsDic.ContainsKey("Status"))
                    {
                        string Status = appsDic["Status"].ToString();
                    }
                }
                if (TransSingleValueEvent != null)
                {
                    long valueCopy = long.Parse(PercentComplete);
                    TransSingleValueEvent(valueCopy);
                }

            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// 文件传输时的进度
        /// </summary>
        /// <param name="totalsize"></param>
        /// <param name="copiedsize"></param>
        private void OnFileCopyProgress(long totalsize, long copiedsize, int byteCopy)
        {
            if (TransAppValueEvent != null)
            {
                TransAppValueEvent(byteCopy);
            }
        }

        /// <summary>
        /// 检查应用的兼容性
        /// </summary>
        /// <param name="infoPlistFile"></param>应用的info.plist路径
        /// <returns></returns>
        private bool CheckDeviceAllowInstall(string infoPlistFile, string AppName)
        {
            if (!string.IsNullOrEmpty(infoPlistFile) && File.Exists(infoPlistFile))
            {
                Dictionary<string, object> appsDic = null;
                try
                {
                    appsDic = (Dictionary<string, object>)PListReadWrite.readPlist(infoPlistFile);
                }
                catch (Exception e)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                }
                if (appsDic != null && appsDic.Count > 0)
                {
                    string minOSVersion = "";
                    List<object> deviceFamilyList = null;
                    if (appsDic.ContainsKey("MinimumOSVersion"))
                    {
                        minOSVersion = appsDic["MinimumOSVersion"] != null ? appsDic["MinimumOSVersion"].ToString() : "";
                    }
                    if (appsDic.ContainsKey("UIDeviceFamily"))
                    {
                        // A UIDeviceFamily value that is not an array becomes null, which the
                        // family check treats as any device.
                        deviceFamilyList = appsDic["UIDeviceFamily"] != null ? appsDic["UIDeviceFamily"] as List<object> : null;
                    }

                    return (CommonVerifyVersionMethod(minOSVersion, deviceFamilyList));
                }
            }

            return false;
        }

        /// <summary>
        /// 公共的验证App兼容性方式
        /// </summary>
        /// <param name="MinimumOSVersion"></param>
        /// <param name="deviceFamil"></param>
        /// <returns></returns>
        private bool CommonVerifyVersionMethod(string MinimumOSVersion, List<object> deviceFamil)
        {
            string minAppOSVersion = MinimumOSVersion;
            bool availableReslt = false;
            List<int> deviceFamilyList = null;
            // With no device family list, CheckAppAvailable receives null and treats the app as
            // supported.
            if (deviceFamil != null && deviceFamil.Count() > 0)
            {
                // Plist integers are converted to int one by one for CheckAppAvailable.
                deviceFamilyList = deviceFamil.Select(i => Convert.ToInt32(i)).ToList();
            }

            try
            {
                availableReslt = CheckAppAvailable(deviceFamilyList);
            }
            catch
            {
                availableReslt = false;
            }
            bool versionResult = false;
            try
            {
                // This compares against the raw DeviceInfo.Version string parsed by
                // System.Version, not against ConverStringToVersion's result.
                versionResult = new Version(minAppOSVersion) <= new Version(_zentevan.DeviceInfo.Version);
            }
            catch
            {
                LogMessager.WriteInfo("CheckDeviceAllowInstall version compare exception");
            }
            LogMessager.WriteInfo("AvailableReslt:" + availableReslt);
            LogMessager.WriteInfo("VersionResult:" + versionResult);
            if (!availableReslt)
            {
                if (AppMessageEvent != null)
                {
                    AppMessageEvent("MSG_App_Not_Support_The_Device", _zentevan.DeviceInfo.DeviceType.ToString());
                }
                return false;
            }
            if (!versionResult)
            {
                if (AppMessageEvent != null)
                {
                    AppMessageEvent("MSG_IOS_Not_Support_The_App", null);
                }
                return false;
            }
            if (availableReslt & versionResult)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查设备是否支持当前应用的安装
        /// </summary>
        /// <param name="DeviceFamilyList"></param>
        /// <returns></returns>
        private bool CheckAppAvailable(List<int> DeviceFamilyList)
        {
            bool canInstallApp = false;
            bool isiPhone = false;
            bool isiPad = false;
            if (DeviceFamilyList == null || DeviceFamilyList.Count() <= 0)
            {
                isiPad = true;
                isiPhone = true;
                canInstallApp = true;
            }
            else
            {
                foreach (int value in DeviceFamilyList)
                {
                    if (value == 1)
                    {
                        isiPad = true;
                        isiPhone = true;
                    }
                    else if (value == 2)
                    {
                        isiPad = true;
                    }
                }
            }

            // Any device type other than iPhone, zenteVan touch or iPad is never allowed.
            if (_zentevan.DeviceInfo.DeviceType == DeviceTypeEnum.iPhone || _zentevan.DeviceInfo.DeviceType == DeviceTypeEnum.zenteVanTouch)
            {
                canInstallApp = isiPhone;
            }
            else if (_zentevan.DeviceInfo.DeviceType == DeviceTypeEnum.iPad)
            {
                canInstallApp = isiPad;
            }
            else
            {
                canInstallApp = false;
            }

            return canInstallApp;
        }

        /// <summary>
        /// 检查App是否已存在，并且获得最新App解压的密钥名字
        /// </summary>
        /// <param name="appLocalPath"></param>
        /// <returns>当前要操作的App信息的密钥名字，还返回最新存在App的信息</returns>
        private bool CheckAppExist(string appLocalPath, out ApplicationEntry currAppInfo, out ApplicationEntry existAppInfo)
        {
            string fileName = "iTunesMetadata.plist";
            string iosFile = "";

            int status = 0;

            try
            {
                // An extraction error is logged and iosFile stays "". File.Exists("") is false, so
                // currAppInfo comes back empty.
                iosFile = ZipClass.UnZipExtractMetadata(appLocalPath, fileName, tempPath, "");
            }
            catch
            {
                LogMessager.WriteInfo("Un mark App Is Error.");
            }

            currAppInfo = new ApplicationEntry();

            if (status == 0 && File.Exists(iosFile))
            {
                Dictionary<string, object> appsDic = null;

                try
                {
                    appsDic = (Dictionary<string, object>)PListReadWrite.readPlist(iosFile);
                }
                catch (Exception e)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                }

                if (appsDic != null && appsDic.Count > 0)
                {
                    if (appsDic.ContainsKey("softwareVersionBundleId"))
                    {
                        currAppInfo.AppKey = appsDic["softwareVersionBundleId"] != null ? appsDic["softwareVersionBundleId"].ToString() : "";
                    }
                    if (appsDic.ContainsKey("playlistName"))
                    {
                        // playlistName is preferred; itemName is used only when that key is
                        // absent.
                        currAppInfo.AppName = appsDic["playlistName"] != null ? appsDic["playlistName"].ToString() : "";
                    }
                    else if (appsDic.ContainsKey("itemName"))
                    {
                        currAppInfo.AppName = appsDic["itemName"] != null ? appsDic["itemName"].ToString() : "";
                    }

                    if (appsDic.ContainsKey("bundleVersion"))
                    {
                        currAppInfo.Version = appsDic["bundleVersion"] != null ? appsDic["bundleVersion"].ToString() : "";
                    }

                    bool checkCanVersion = false;
                    // bundleVersion is kept only if System.Version can parse it. Example: "1234"
                    // throws because at least major.minor is required, so
                    // bundleShortVersionString, such as "3.2", is used instead.
                    if (!string.IsNullOrEmpty(currAppInfo.Version))
                    {
                        try
                        {
                            var value = new Version(currAppInfo.Version);
                            checkCanVersion = true;
                        }

                        catch
                        {
                            checkCanVersion = false;
                        }

                    }

                    // The fallback also applies when bundleVersion was missing or empty.
                    if (!checkCanVersion)
                    {
                        if (appsDic.ContainsKey("bundleShortVersionString"))
                        {
                            currAppInfo.Version = appsDic["bundleShortVersionString"] != null ? appsDic["bundleShortVersionString"].ToString() : "";
                        }

                    }

                }
                try
                {
                    File.Delete(iosFile);
                }
                catch
                {
                }
            }

            string currAppKey = currAppInfo.AppKey;
            if (DeviceApplist != null && DeviceApplist.Count > 0)
            {
                existAppInfo = DeviceApplist.Find(d => d.AppKey == currAppKey);
            }
            else
            {
                existAppInfo = null;
            }
            return (existAppInfo != null);
        }

        /// <summary>
        /// 检查App是否已存在
        /// </summary>
        /// <param name="currAppInfo"></param>currAppInfo.AppKey
        /// <returns></returns>
        private bool CheckAppExist(ApplicationEntry currAppInfo, out ApplicationEntry existAppInfo)
        {
            string currAppKey = currAppInfo.AppKey;
            if (DeviceApplist != null)
            {
                var kvs = DeviceApplist.Where(p => p.AppKey == currAppKey);
                if (kvs != null && kvs.ToList().Count() > 0)
                {
                    existAppInfo = kvs.First<ApplicationEntry>();
                }
                else
                {
                    existAppInfo = null;
                }
            }
            else
            {
                existAppInfo = null;
            }

            return (existAppInfo != null);
        }

        /// <summary>
        /// Extracts the package's Container folder into tempPath\&lt;app name&gt;\, with a trailing
        /// backslash added, and returns that path through ducumentPath. An extraction error or a
        /// non-zero result is logged, and the path is returned anyway.
        /// </summary>
        private void GetAppDocument(string appLocalPath, ref ApplicationEntry currAppInfo, out string ducumentPath)
        {
            string appName = "";
            if (!string.IsNullOrEmpty(currAppInfo.AppName))
            {
                appName = currAppInfo.AppName;
            }
            else
            {
                // With no parsed name, four random draws between 65 and 89 are joined into an
                // eight-digit folder name such as "66718389".
                Random ra = new Random();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < 4; i++)     //如果没有解析到应用程序名字则随机生成
                {
                    sb.Append(ra.Next(65, 90).ToString());
                }
                appName = sb.ToString();
            }
            // Runs through CorrectFileName before the name is used as a local folder name.
            appName = appName.CorrectFileName();

            ducumentPath = Path.Combine(tempPath, appName);
            if (!Directory.Exists(ducumentPath))
            {
                Directory.CreateDirectory(ducumentPath);
            }

            ducumentPath = ducumentPath.EndsWith("\\") ? ducumentPath : ducumentPath + "\\";

            try
            {
                if (ZipClass.UnMakeZipFolder(appLocalPath, "Container", ducumentPath, "") != 0)
                {
                    LogMessager.WriteInfo("Un make app container is error.");
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Un make app container is error. Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Adds every file length under FolderPath, recursively, into the totalSize passed by ref.
        /// A length that cannot be read counts as 0. Exceptions from listing files or folders reach
        /// the caller.
        /// </summary>
        private void RecCalcuSize(string FolderPath, ref long totalSize)
        {
            string[] fileArray = Directory.GetFiles(FolderPath);
            long file_length = 0;
            if (fileArray != null)
            {
                foreach (var file in fileArray)
                {
                    if (File.Exists(file))
                    {
                        try
                        {
                            file_length = new FileInfo(file).Length;
                        }
                        catch
                        {
                            file_length = 0;
                        }
                        totalSize = totalSize + file_length;
                    }
                }
            }

            string[] folderArray = Directory.GetDirectories(FolderPath);
            if (folderArray != null)
            {
                foreach (var file in folderArray)
                {
                    RecCalcuSize(file, ref totalSize);
                }
            }
        }

        /// <summary>
        /// 获取当前应用的根目录信息
        /// </summary>
        /// <param name="Phone"></param>访问对象
        /// <param name="Appkey"></param>操作密钥
        /// <returns></returns>
        public AppRootPath GetAppRootInfo(IPhone Phone, string Appkey)
        {
            AppRootPath resultInfo = null;
            if (_iPhone != null && !string.IsNullOrEmpty(Appkey))
            {
                resultInfo = Phone.GetApplicationRootInfo(Appkey);
            }
            return resultInfo;
        }

        /// <summary>
        /// 获取当前应用的根目录信息
        /// </summary>
        /// <param name="Appkey"></param>操作密钥
        /// <returns></returns>
        public AppRootPath GetAppRootInfo(string Appkey)
        {
            AppRootPath resultInfo = null;
            if (_iPhone != null && !string.IsNullOrEmpty(Appkey))
            {
                resultInfo = _iPhone.GetApplicationRootInfo(Appkey);
            }
            return resultInfo;
        }

        /// <summary>
        /// Returns null when there is no device. Otherwise it returns the listing for AppPath
        /// inside the app's container.
        /// </summary>
        public List<IPhoneFileInfo> GetAppDirectory(string AppKey, string AppPath)
        {
            List<IPhoneFileInfo> fileList = null;
            if (_iPhone != null)
            {
                fileList = _iPhone.GetAppDirectory(AppKey, AppPath);
            }
            return fileList;
        }

        /// <summary>
        /// 释放数据
        /// </summary>
        public void OnReleaseData()
        {
            if (DeviceApplist != null && DeviceApplist.Count > 0)
            {
                DeviceApplist.Clear();
                DeviceApplist = null;
            }

            if (SourceAppList != null && SourceAppList.Count > 0)
            {
                SourceAppList.Clear();
                SourceAppList = null;
            }

            GC.Collect();
        }

        /// <summary>
        /// isSystemApp is passed through to GetApplicationContent. Returns null when there is no
        /// device, no data, or an exception. Otherwise it returns PraseAppXml's list, which may be
        /// empty.
        /// </summary>
        public List<ApplicationEntry> ParseAppList(bool isSystemApp)
        {
            List<ApplicationEntry> appList = null;
            if (_iPhone != null)
            {
                try
                {
                    byte[] data = _iPhone.GetApplicationContent(isSystemApp);
                    if (data != null)
                    {
                        appList = PraseAppXml(data);
                    }
                }
                catch (Exception e)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                }
            }
            return appList;
        }
    }
}
