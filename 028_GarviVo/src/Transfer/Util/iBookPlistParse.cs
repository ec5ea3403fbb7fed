using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviVo.Util;
using Utilities.Plist;
using ToolsHelper.Tool;

namespace GarviVo.Transfer.Util
{
    public class iBookPlistParse : IDisposable
    {
        /// <summary>
        /// 设备上iBook ApplicationsPlistPath;
        /// </summary>
        private string DeviceiBookPlistPath {
            get;
            set;
        }

        /// <summary>
        /// 本机缓存iBook AplicationPlistPath
        /// </summary>
        private string CachePath
        {
            get;
            set;
        }

        /// <summary>
        /// Read Books.plist from device;
        /// </summary>
        /// <param name="pod"></param>
        /// <returns></returns>
        public Dictionary<string, object> ParsePlist(ZenteVan pod)
        {
            Dictionary<string, object> dic = null;
            // DriveLetter is the root of the device file system, and the path is built relative to
            // it.
            DeviceiBookPlistPath = Path.Combine(pod.FileSystem.DriveLetter, "Books/Books.plist");
            CachePath = Path.Combine(pod.Session.TempFilesPath, "Books.plist");
            if (File.Exists(CachePath))
            {
                File.Delete(CachePath);
            }
            if (pod.FileSystem.FileExists(DeviceiBookPlistPath))
            {
                pod.FileSystem.CopyFileFromDevice(DeviceiBookPlistPath, CachePath);
                if (File.Exists(CachePath))
                {
                    // The local copy is deleted right after parsing so a stale file is never read
                    // later; a failed delete is ignored.
                    dic = (Dictionary<string, object>)PListReadWrite.readPlist(CachePath);
                    try
                    {
                        File.Delete(CachePath);
                    }
                    catch { }
                }
            }
            return dic;
        }

        /// <summary>
        /// Save iBokk AppPlist to device;
        /// </summary>
        /// <param name="pod"></param>
        /// <param name="GlobaliBookPlistDic"></param>
        /// <returns></returns>
        public bool SaveiBookPlist(ZenteVan pod,ref Dictionary<string, object> GlobaliBookPlistDic)
        {
            bool result = false;
            // Fallbacks let Save work without a previous ParsePlist on this instance.
            if (string.IsNullOrEmpty(CachePath))
            {
                CachePath = Path.Combine(pod.Session.TempFilesPath, "Books.plist");
            }
            if (string.IsNullOrEmpty(DeviceiBookPlistPath))
            {
                DeviceiBookPlistPath = Path.Combine(pod.FileSystem.DriveLetter, "Books/Books.plist");
            }
            if (File.Exists(CachePath))
            {
                File.Delete(CachePath);
            }
            //设备上已有Books.plist，则先重命名为备份文件
            if (pod.FileSystem.FileExists(DeviceiBookPlistPath))
            {
                // The original is renamed out of the way first, so a failed copy can be rolled
                // back from "_Backup".
                pod.FileSystem.Rename(DeviceiBookPlistPath, DeviceiBookPlistPath + "_Backup");
            }
            try
            {
                PListReadWrite.writeBinary(GlobaliBookPlistDic, CachePath);
            }
            catch
            {
                // If serialization fails, the backup is restored under the original name before
                // returning.
                if (pod.FileSystem.FileExists(DeviceiBookPlistPath + "_Backup"))
                {
                    pod.FileSystem.Rename(DeviceiBookPlistPath + "_Backup", DeviceiBookPlistPath);
                }
                return result;
            }
            

            if (File.Exists(CachePath))
            {
                try
                {
                    pod.FileSystem.CopyFileToDevice(CachePath, DeviceiBookPlistPath);

                    if (pod.FileSystem.FileExists(DeviceiBookPlistPath + "_Backup"))
                    {
                        pod.FileSystem.DeleteFile(DeviceiBookPlistPath + "_Backup");
                    }
                    result = true;
                }
                catch
                {
                    // On a failed copy, any partial file is removed and the backup is restored
                    // under the original name.
                    if (pod.FileSystem.FileExists(DeviceiBookPlistPath + "_Backup"))
                    {
                        if (pod.FileSystem.FileExists(DeviceiBookPlistPath))
                        {
                            pod.FileSystem.DeleteFile(DeviceiBookPlistPath);
                        }
                        pod.FileSystem.Rename(DeviceiBookPlistPath + "_Backup", DeviceiBookPlistPath);
                    }
                }
            }
            return result;
        }

        public void Dispose()
        {
            GC.Collect();
        }
    }
}
