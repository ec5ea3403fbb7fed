/*
 * Stages apps for an application sync on a device. CreateAppSyncPlist writes a binary plist
 * listing each app's identifier, name, operation and version. It then makes sure a local copy of
 * the SpringBoard icon state exists, fetching it from the device when SbIconStatePath is empty or
 * points at a missing file. AppendAppIconStatePlist adds the apps to that icon layout and writes
 * it to a second path. Only after both plists are written does CopyAppFileToDevice push each app's
 * cached files into the app's own folder under /PublicStaging/ApplicationSync on the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviVo;

namespace GarviVo.Parsers.Application
{
    public class SyncAppBuilder
    {
        /// <summary>
        /// Its ToString text becomes the operation value of every entry in the sync plist.
        /// </summary>
        private AppOperation _operation;
        private ZenteVan _zentevan;
        /// <summary>
        /// Device folder under which each app gets a subfolder named by its identifier.
        /// </summary>
        private string _appSyncPath = "/PublicStaging/ApplicationSync/";
        /// <summary>
        /// Local icon state plist path. Once it points at an existing file, later calls on the same
        /// instance reuse it instead of fetching it again.
        /// </summary>
        private string _sbIconStatePath = "";

        private static SyncAppBuilder _instence;

        public string SbIconStatePath
        {
            get { return _sbIconStatePath; }
            set { _sbIconStatePath = value; }
        }

        public SyncAppBuilder()
        {
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same instance afterwards.
        /// The public constructor still allows separate instances to be made.
        /// </summary>
        public static SyncAppBuilder getInstence()
        {
            if (_instence == null)
            {
                _instence = new SyncAppBuilder();
                return _instence;
            }
            return _instence;
        }

        /// <summary>
        /// Returns true only if both the sync plist and the icon state plist are written. Any
        /// existing file at AppSyncPath is deleted before writing. If that write fails, the error
        /// is logged and false is returned without touching the icon state. The zentevan argument
        /// is kept for the later copy and cache-path steps.
        /// </summary>
        public bool CreateAppSyncPlist(ZenteVan zentevan, List<AppSyncModel> AppSyncs, string AppSyncPath, string AppIconStatePath)
        {
            _zentevan = zentevan;
            bool rel = false;
            List<object> appSyncModelList = new List<object>();
            foreach (AppSyncModel appsync in AppSyncs)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("identifier", appsync.Identifier);
                dic.Add("name", appsync.AppName);
                dic.Add("operation", _operation.ToString());
                dic.Add("version", appsync.AppVersion);
                appSyncModelList.Add(dic);
            }

            if (System.IO.File.Exists(AppSyncPath))
            {
                System.IO.File.Delete(AppSyncPath);
            }
            try
            {
                Utilities.Plist.PListReadWrite.writeBinary(appSyncModelList, AppSyncPath);
                rel = true;
            }
            catch
            {
                rel = false;
            }

            if (rel == true)
            {
                if (string.IsNullOrEmpty(SbIconStatePath) ||
                    !System.IO.File.Exists(SbIconStatePath))
                {
                    // The icon state is read from SpringBoard into the Application cache folder,
                    // and the SpringBoard connection is closed right after.
                    IPhoneConnector.IPhone iphone = _zentevan.iPhoneObject;
                    if (iphone.InitAppIconSpringBoard())
                    {
                        string appChachePath = GetAppCachePath();
                        SbIconStatePath = iphone.GetAppSpringboardIconState(appChachePath);
                        iphone.CloseAppIconconnect();
                    }
                }

                rel = AppendAppIconStatePlist(AppSyncs, AppIconStatePath);
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Create AppSync Plist Error.");
            }
            return rel;
        }

        /// <summary>
        /// Reads the icon state as a list of pages and takes the last page and its last entry as
        /// the target row. If that row has more than 4 entries, the apps become a new row appended
        /// to the page; otherwise they are appended to the row itself. Example: a row of 5 gets a
        /// new row beside it, while a row of 3 plus 2 apps grows to 5. If the nesting doesn't
        /// match, the list is written back unchanged. Files are copied only when the write
        /// succeeds.
        /// </summary>
        private bool AppendAppIconStatePlist(List<AppSyncModel> AppSyncs, string AppIconStatePath)
        {
            bool rel = false;
            object tmpObj = Utilities.Plist.PListReadWrite.readPlist(SbIconStatePath);
            if (tmpObj != null)
            {
                if (tmpObj is List<object>)
                {
                    List<object> rootIconStateList = tmpObj as List<object>;
                    if (rootIconStateList != null && rootIconStateList.Count > 0)
                    {
                        List<object> firstPageList = rootIconStateList[rootIconStateList.Count - 1] as
                                                     List<object>;
                        if (firstPageList != null && firstPageList.Count > 0)
                        {
                            List<object> firstRowList = firstPageList.Last() as List<object>;
                            if (firstRowList != null && firstRowList.Count > 0)
                            {
                                if (firstRowList.Count > 4)
                                {
                                    List<object> secondRowModel = new List<object>();
                                    foreach (AppSyncModel appsync in AppSyncs)
                                    {
                                        Dictionary<string, object> dic = new Dictionary<string, object>();
                                        dic.Add("displayIdentifier", appsync.Identifier);
                                        dic.Add("displayName", appsync.AppName);
                                        secondRowModel.Add(dic);
                                    }

                                    firstPageList.Add(secondRowModel);
                                }
                                else
                                {
                                    foreach (AppSyncModel appsync in AppSyncs)
                                    {
                                        Dictionary<string, object> dic = new Dictionary<string, object>();
                                        dic.Add("displayIdentifier", appsync.Identifier);
                                        dic.Add("displayName", appsync.AppName);
                                        firstRowList.Add(dic);
                                    }
                                }
                            }
                        }
                    }
                    try
                    {
                        if (System.IO.File.Exists(AppIconStatePath))
                        {
                            System.IO.File.Delete(AppIconStatePath);
                        }
                        Utilities.Plist.PListReadWrite.writeBinary(rootIconStateList, AppIconStatePath);
                        rel = true;
                    }
                    catch
                    {
                        rel = false;
                    }
                }
            }
            if (rel)
            {
                CopyAppFileToDevice(AppSyncs);
            }
            return rel;
        }


        /// <summary>
        /// Copies only the top-level files of each app's local cache folder. An app whose cache
        /// folder is missing still gets an empty device folder.
        /// </summary>
        private void CopyAppFileToDevice(List<AppSyncModel> AppSyncs)
        {

            foreach (AppSyncModel appSync in AppSyncs)
            {
                string sourcePath = _appSyncPath + appSync.Identifier;
                if (!_zentevan.FileSystem.DirectoryExists(sourcePath))
                {
                    _zentevan.FileSystem.CreateDirectory(sourcePath);
                }
                if (Directory.Exists(appSync.AppCachePath))
                {
                    string[] files = Directory.GetFiles(appSync.AppCachePath);
                    if (files != null && files.Count() > 0)
                    {
                        foreach (string fileStr in files)
                        {
                            string filename = System.IO.Path.GetFileName(fileStr);
                            string targetPath = sourcePath + "/" + filename;
                            _zentevan.FileSystem.CopyFileToDevice(fileStr, targetPath);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the Application subfolder of the program temp path for this device, keyed by
        /// serial number. Without device info, a new GUID with its dashes removed is used instead,
        /// so each such call gets a fresh folder. Both folders are created if they are absent.
        /// </summary>
        private string GetAppCachePath()
        {

            string serialNumber = "";
            if (_zentevan != null && _zentevan.DeviceInfo != null)
            {
                serialNumber = _zentevan.DeviceInfo.SerialNumber;
            }
            else
            {
                serialNumber = Guid.NewGuid().ToString().Replace("-", "");
            }
            string programCachePath = ToolsHelper.Tool.CommonTools.GetProgramTempPath(serialNumber);

            if (!Directory.Exists(programCachePath))
            {
                Directory.CreateDirectory(programCachePath);
            }
            string json_name = Path.Combine(programCachePath, "Application");
            if (!Directory.Exists(json_name))
            {
                Directory.CreateDirectory(json_name);
            }

            return json_name;
        }
    }
}
