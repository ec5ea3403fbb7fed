/*
 * Checks for application updates and keeps two bundled components current, both from property-list
 * configs downloaded into an AutoUpdate folder under application data. QuerySoftwareUpate
 * downloads the update config, parses it in AnalysisConfig and compares its build values with the
 * local release value to decide whether to offer an update. UpdateCommonSoftApk, on a worker
 * thread, loads the common component config into _rootDict, and AutoUpdateComponent uses GetApkUrl
 * on it to find each component's URL and MD5, downloading to a temp folder and swapping a file in
 * only when its hash matches. The constructor checks file signatures and fills _ComponentsDict.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Core.Tracing;
using Core.Tracing.Enum;
using calriVio.HttpLib;
using Resource.Utilities;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.Plist;
using Core.Downloader.Business;
using Utilities.ThreadInvoke;

namespace Project.Shell.Utilities.UpdateConfig
{
    public class AutoUpdate
    {
        private static AutoUpdate _autoUpdate;
        /// <summary>
        /// Common component config, written by the worker thread in UpdateCommonSoftApk and read by
        /// GetApkUrl; it stays null until a load finds a file.
        /// </summary>
        public Dictionary<string, object> _rootDict;
        private String _configUrl = System.Configuration.ConfigurationManager.AppSettings["UpdateConfigUrl"] ?? "https://download.example/config/droidkit.xml";        
        /// <summary>
        /// Component key to installed file name; the keys must match top-level keys of the common
        /// config.
        /// </summary>
        public Dictionary<string,string> _ComponentsDict;

        public static AutoUpdate Instance
        {
            get
            {
                // Lazy singleton built under _lockInit; construction runs the signature checks.
                lock (_lockInit)
                {
                    if (_autoUpdate == null)
                    {
                        _autoUpdate = new AutoUpdate();
                    }
                    return _autoUpdate;
                }
            }
        }

        private AutoUpdate()
        {
            var checkDKExeResult = CheckFile("DroidKit.exe");
            var checkMBResult = CheckFile("Module.Base.dll");
            var checkRSLResult = CheckFile("Service.RSL.dll");
            // A failed check is only reported to tracing and the trace log; the instance is still
            // built.
            if (!checkDKExeResult || !checkMBResult || !checkRSLResult)
            {
                var language = LanguageSwitchTool.Instance.GetLanguageType().ToString().ToUpper();
                TracingUserAction.Instance.SubmitAction(EventCategory.App, "Component Available",
                    string.Format(
                        "Lan:{0},DK:{1},MB:{2},RSL:{3}", language, checkDKExeResult, checkMBResult, checkRSLResult),
                    null);
                Trace.TraceInformation(string.Format("app info: lan:{0},s1:{1},s2:{2},s3:{3}", language
                    ,checkDKExeResult
                    ,checkMBResult
                    ,checkRSLResult));
            }
            CreateComponentDic();
        }

        private void CreateComponentDic()
        {
            _ComponentsDict= new Dictionary<string, string>();
            _ComponentsDict.Add("DK_APK", "imobieservice.apk");
            _ComponentsDict.Add("WEBVIEW_EXE", "webview_x86.exe");
        }

        private bool CheckFile(string name)
        {
            // True when FileTool confirms that the file beside the executable carries the given
            // signer name.
            return FileTool.GetFileSignature(AppDomain.CurrentDomain.BaseDirectory.Combine(name), "calriVio Inc.");
        }

        private static object _lockInit = new object();
        private static object _lockUpdate = new object();

        /// <summary>
        /// Never returns null: a failure or an unusable config yields an empty UpdateInfo with
        /// IsHasUpdate false. _lockUpdate serialises checks, which all use the same cache file.
        /// </summary>
        public Model.Update.UpdateInfo QuerySoftwareUpate(bool isAutoCheck=true)
        {
            lock (_lockUpdate)
            {
                Model.Update.UpdateInfo res = null;
                try
                {
                    //取url上的更新文件对比版本，检测出最终一次更新信息
                    res = QueryServerUpdateInfo();      

                    if (res != null)
                    {
                        // IsHasUpdate is the opposite of the skip decision.
                        res.IsHasUpdate = !CheckIsSkipThisTimeUpdate(isAutoCheck, res);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("check update exception: " + e.Message);
                }

                if (res == null)
                {
                    res = new Model.Update.UpdateInfo();
                }

                return res;
            }
        }

        private Model.Update.UpdateInfo QueryServerUpdateInfo()
        {
            var savePath = Path.Combine(GetUpdateCachePath(), "config-update.plist");

            // The old cache file is removed first so a failed download cannot leave a previous
            // config to parse; if FileTool.DeleteFile reports false the check gives up.
            if (!FileTool.DeleteFile(savePath))
            {
                return null;
            }

            // The download result is not checked here; the outcome shows up when the file is
            // parsed.
            DownloadUpdateConfigNew(_configUrl, savePath);

            var productInfo = AnalysisConfig(savePath);
            return productInfo;
        }

        private string GetUpdateCachePath()
        {
            // An empty data path is returned unchanged and no folder is made.
            string path = ApplicationTool.GetAPPDATAPath();
            if (!string.IsNullOrEmpty(path))
            {
                path = Path.Combine(path, "AutoUpdate");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            return path;
        }
        private bool DownloadUpdateConfigNew(string downloadUrl, string SavePath)
        {
            return new Downloader().Download(downloadUrl, SavePath);
        }
        /// <summary>
        /// Expects a root dictionary holding win, which holds update; without that path null is
        /// returned and no update is offered.
        /// </summary>
        private Model.Update.UpdateInfo AnalysisConfig(string configSavePath)
        {
            var config = PListReadWrite.readPlist(configSavePath) as Dictionary<string, object>;
            if (config == null)
            {
                return null;
            }
            var winObj = config.GetValue<Dictionary<string, object>>("win");
            var releaseObj = winObj?.GetValue<Dictionary<string, object>>("update");
            if (releaseObj == null)
            {
                return null;
            }
                
            var updateInfo = new Model.Update.UpdateInfo();


            // The live chat flag is set as a side effect, true only when win.showlivechat is true.
            var appObj = winObj?.GetValue<bool>("showlivechat");
            ApplicationTool.showLiveChat = appObj == true;


            var productObj = releaseObj.GetValue<Dictionary<string, object>>("product");
            if (productObj != null)
            {
                // build and min stay strings here and are compared as numbers in
                // CheckIsSkipThisTimeUpdate.
                updateInfo.ReleaseTime = productObj.GetValue<string>("build");
                updateInfo.MinTime = productObj.GetValue<string>("min");
                Version relVersion = null;
                if (Version.TryParse(productObj.GetValue<string>("version"), out relVersion))
                {
                    updateInfo.AppVersion = relVersion;
                }
            }
            // Each text entry is a dictionary with language, url and its own text list; entries of
            // other types are skipped.
            var releaseArry = releaseObj.GetValue<List<object>>("text");
            if (releaseArry != null)
            {
                updateInfo.ReleaseLogList = new List<Model.Update.ReleaseLog>();
                foreach (var log in releaseArry)
                {
                    var logDic = log as Dictionary<string, object>;
                    if (logDic != null)
                    {
                        var release = new Model.Update.ReleaseLog();
                        release.Language = logDic.GetValue<string>("language");
                        release.Url = logDic.GetValue<string>("url");
                        release.Details = new List<string>();
                        logDic.GetValue<List<object>>("text")?.ForEach(p =>
                        {
                            release.Details.Add(p.ToString());
                        });
                        updateInfo.ReleaseLogList.Add(release);
                    }
                }
            }

            return updateInfo;
        }

        /// <summary>
        /// Returns true to skip the update. Values that do not parse as numbers become 0, and a 0
        /// on either side turns that comparison off.
        /// </summary>
        private bool CheckIsSkipThisTimeUpdate(bool IsAutoUpdate, Model.Update.UpdateInfo updateItem)
        {
            // Without a parsed server version there is nothing to offer.
            if (updateItem.AppVersion == null)
            {
                return true;
            }
            //check can update
            var productTime = ResourceManager.GetResourceValue("Product_ReleaseDate");
            var needUpdate = true;
            double productVal;
            double.TryParse(productTime, out productVal);
            if (!string.IsNullOrEmpty(productTime) && !string.IsNullOrEmpty(updateItem.MinTime))
            {
                double minVal;
                double.TryParse(updateItem.MinTime, out minVal);
                // Example: local 105 and min 110 set MustUpdate, so the update is never skipped.
                if (productVal != 0 && minVal != 0)
                {
                    updateItem.MustUpdate = productVal < minVal;
                }
            }
            
            if (updateItem.MustUpdate)
            {
                return false;
            }
            
            // needUpdate here means skip: it stays true unless the local value is below the server
            // build. Example: local 105 and server 110 give false, so the update is offered.
            if (needUpdate && !string.IsNullOrEmpty(productTime))
            {
                double relVal;
                double.TryParse(updateItem.ReleaseTime, out relVal);
                if (productVal != 0 && relVal != 0)
                {
                    needUpdate = productVal >= relVal;
                }
            }
            // On automatic checks a configured special version can still suppress the offer: the
            // update is skipped when the server version is at or below it, for example server
            // 2.1.0 against special 2.1.0. Manual checks ignore this setting.
            if (IsAutoUpdate && !needUpdate && ConfigTool.Instance.GetValueOfSecondNode<bool>(
                    CRootKey.SoftwareUpgradeData, CSecondNodeKey.IsEnableSpecialVersionUpgrades))
            {
                var specVersion = ConfigTool.Instance.GetValueOfSecondNode<string>(
                    CRootKey.SoftwareUpgradeData, CSecondNodeKey.SpecialVersionUpgradesNumber);
                Version specialVersion;
                if (Version.TryParse(specVersion, out specialVersion))
                {
                    needUpdate = updateItem.AppVersion <= specialVersion;
                }
            }
            return needUpdate;
        }
        /// <summary>
        /// 更新通用组件
        /// </summary>
        public void UpdateCommonSoftApk()
        {
            try
            {
                //下载通用组件配置，按需更新组件
                FunctionInvoke.InvokeByThread(() =>
                {
                    var savePath = Path.Combine(GetUpdateCachePath(), "common-soft-config.plist");

                    var isDownSucced = DownloadUpdateConfigNew(_imobieconfigUrl, savePath);
                    Trace.TraceInformation("calriVioCommonConfig Result:"+ isDownSucced);
                    // Whatever file is present is read, whether or not this download succeeded.
                    if (File.Exists(savePath))
                    {
                        _rootDict = PListReadWrite.readPlist(savePath) as Dictionary<string, object>;
                    }
                    else
                    {
                        Trace.TraceInformation("calriVioCommonConfig is Not Exist!");
                    }
                    // _rootDict keeps any earlier value when this load found no file.
                    if (_rootDict != null)
                    {
                        AutoUpdateComponent();
                    }
                }, "UpdateiMobieCommonConfigThread");
            }
            catch (Exception e)
            {
                Trace.TraceWarning("calriVioCommonConfig Update Exception:" + e.ToString());
            }
        }


        private static string _imobieconfigUrl = System.Configuration.ConfigurationManager.AppSettings["CommonSoftConfigUrl"] ?? "https://download.example/config/common-soft-config.plist";

        /// <summary>
        /// 获取App下载URL
        /// </summary>
        /// <param name="componentType">WEBVIEW_EXE,DK_APK</param>
        /// <returns></returns>
        public ComponentInfo GetApkUrl(string componentType)
        {
            var res = default(ComponentInfo);
            if (this._rootDict != null && _rootDict != null)
            {
                if (_rootDict.ContainsKey(componentType))
                {
                    var componentDict = _rootDict[componentType] as Dictionary<string, object>;
                    if (componentDict !=null && componentDict.ContainsKey("URL") && componentDict.ContainsKey("MD5"))
                    {
                        res = new ComponentInfo();
                        res.MD5 =  componentDict["MD5"].ToString();
                        res.URL = componentDict["URL"].ToString();
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// 根据配置文件，下载App组件
        /// </summary>
        private void AutoUpdateComponent()
        {
            if (_ComponentsDict != null)
            {
                foreach (var app in _ComponentsDict)
                {
                    var downloadInfo = GetApkUrl(app.Key);
                    if (downloadInfo != null && !String.IsNullOrEmpty(downloadInfo.MD5) && !String.IsNullOrEmpty(downloadInfo.URL))
                    {
                        try
                        {
                            string appPath = AppDomain.CurrentDomain.BaseDirectory;
                            //采用不同目录更新
                            if (app.Key == "WEBVIEW_EXE")
                            {
                                // The web view component lives in its own folder; the others sit
                                // beside the executable.
                                appPath = ApplicationTool.GetWebViewFolderPath();
                            }
                            // Downloads land in a temp subfolder so the installed file is replaced
                            // only by a verified copy.
                            var temppath = Path.Combine(appPath, "temp");
                            if (!Directory.Exists(temppath))
                            {
                                Directory.CreateDirectory(temppath);
                            }
                            var tempFile = Path.Combine(temppath, app.Value);
                            var saveFile = Path.Combine(appPath, app.Value);

                            if (!FileTool.MatchFileMD5(saveFile, downloadInfo?.MD5))
                            {
                                //2.1本地配置文件（存在apk，已下载的apk)
                                if (FileTool.MatchFileMD5(tempFile, downloadInfo?.MD5))
                                {
                                    File.Delete(saveFile);
                                    File.Move(tempFile, saveFile);
                                }
                                else
                                {
                                    // Both branches download into the temp file, since the
                                    // installed file's hash was already found not to match above.
                                    if (File.Exists(saveFile))
                                    {
                                        //文件校验失败，重新下载
                                        if (!FileTool.MatchFileMD5(saveFile, downloadInfo.MD5))
                                        {
                                            HttpReqNetClientExtend httpReqsd = new HttpReqNetClientExtend();
                                            try
                                            {
                                                httpReqsd.DownLoadData(downloadInfo.URL, tempFile, 600000, "GET", "");
                                            }
                                            catch (Exception e)
                                            {
                                                Trace.TraceInformation("AutoUpdate " + app.Key + " Exception 1:" + e.ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //2.3本地没有配置文件
                                        HttpReqNetClientExtend httpReq = new HttpReqNetClientExtend();
                                        try
                                        {
                                            httpReq.DownLoadData(downloadInfo.URL, tempFile, 600000, "GET", "");
                                        }
                                        catch (Exception e)
                                        {
                                            Trace.TraceInformation("AutoUpdate " + app.Key + " Exception 2:" + e.ToString());
                                        }
                                    }

                                    //替换本地
                                    if (FileTool.MatchFileMD5(tempFile, downloadInfo.MD5))
                                    {
                                        File.Delete(saveFile);
                                        File.Move(tempFile, saveFile);
                                        Trace.TraceInformation("AutoUpdate " + app.Key + " Success");
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Trace.TraceWarning("AutoUpdateApk Exception:" + e.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Download address and expected MD5 of one component, read from the common config.
        /// </summary>
        public class ComponentInfo
        {
            public string URL { get; set; }

            public string MD5 { get; set; }
        }
    }

}
