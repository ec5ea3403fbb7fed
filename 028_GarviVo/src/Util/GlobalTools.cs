using GarviVo.Transfer.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Utilities.Plist;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace GarviVo.Util
{
    /// <summary>
    /// 业务全局工具类
    /// 1.GetiTunesVersion
    /// 2.GetCigOffset
    /// </summary>
    public class GlobalTools
    {
        /// <summary>
        /// The file version of iTunes.dll is preferred and iTunes.exe is the fallback; an empty
        /// string comes back if neither can be read.
        /// </summary>
        public static String GetiTunesVersion()
        {

            string iTunesPath = CommonTools.iTunesFolderPath(CommonTools.FolderType.APP_PATH);

            string VersionNumber = "";
            //先读取iTunes.dll中的文件版本
            //如果不存在iTunes.dll，则读取iTunes.exe的文件版本
            string dllFilePath = "";
            if (!string.IsNullOrEmpty(iTunesPath))
            {
                dllFilePath = Path.Combine(iTunesPath, "iTunes.dll");
            }
            if (File.Exists(dllFilePath))
            {
                try
                {
                    VersionNumber = FileVersionInfo.GetVersionInfo(dllFilePath).FileVersion;
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Get iTunes.dll version exception:" + ex.Message);
                }
                
            }
            else
            {
                // If iTunesPath is null, Path.Combine throws here, because only the dll branch
                // guards against an empty path.
                dllFilePath = Path.Combine(iTunesPath, "iTunes.exe");
                if (File.Exists(dllFilePath))
                {
                    try
                    {
                        VersionNumber = FileVersionInfo.GetVersionInfo(dllFilePath).FileVersion;
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Get iTunes.exe version exception:" + ex.Message);
                    }
                }
            }

            return VersionNumber;
        }

        /// <summary>
        /// 获取文件版本号
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public static String GetFileVersion(string FilePath)
        {
            string fileVersion = "";
            if (File.Exists(FilePath))
            {
                // Unlike GetiTunesVersion, exceptions from reading the version are not caught
                // here.
                fileVersion = FileVersionInfo.GetVersionInfo(FilePath).FileVersion;
            }
            return fileVersion;
        }

        /// <summary>
        /// Get App DataTemp Path
        /// </summary>
        /// <returns></returns>

        public static string GetAppDataTempPath()
        {
            string m_tempPreferencesPlistPath = "";
            // The AppData value under Explorer Shell Folders is used first, then %TEMP%; both end
            // in calriVio\Backup, and the folder is created if it does not exist.
            Register reg = new Register("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                object outvalue = reg.ReadRegeditKey("AppData");
                if (outvalue != null)
                {
                    m_tempPreferencesPlistPath = Path.Combine(outvalue.ToString(), "calriVio");
                    m_tempPreferencesPlistPath = Path.Combine(m_tempPreferencesPlistPath, "Backup");
                }
                else
                {
                    // This throws if the TEMP variable is not set.
                    m_tempPreferencesPlistPath = Path.Combine(Environment.GetEnvironmentVariables()["TEMP"].ToString(), "calriVio");
                    m_tempPreferencesPlistPath = Path.Combine(m_tempPreferencesPlistPath, "Backup");
                }

            }
            else
            {
                m_tempPreferencesPlistPath = Path.Combine(Environment.GetEnvironmentVariables()["TEMP"].ToString(), "calriVio");
                m_tempPreferencesPlistPath = Path.Combine(m_tempPreferencesPlistPath, "Backup");
            }



            if (!Directory.Exists(m_tempPreferencesPlistPath))
            {
                Directory.CreateDirectory(m_tempPreferencesPlistPath);
            }

            return m_tempPreferencesPlistPath;
        }

        public static int GetCigOffset()
        {
            
            int offset = 0;
            string dllFile; //stores the path to the dll file of interest
            string iniFile; //stores the path to the ini file of interest
            // dllFile is read from the ini under section "iTunes", keyed by the exact version
            // string, so a version with no entry leaves offset at its default.
            bool fileExists = UtilTools.InitResource(GetAppDataTempPath(), out dllFile, out iniFile);
            if (fileExists)
            {
                string key = GetiTunesVersion(); //stores the key corresponding to the version number
                UtilTools.GetIniValue(dllFile, "iTunes", key, out offset); 
            }
            //Delete the dll file if it exists
            if (File.Exists(dllFile))
            {
                File.Delete(dllFile);
            }
            
            return offset;
        }

        /// <summary>
        /// Same as the overload above, but with the caller's version string as the ini key instead
        /// of the one read from the installed iTunes.
        /// </summary>
        public static int GetCigOffset(string iTunesVer)
        {
            int offset = 0;
            string dllFile; //stores the path to the dll file of interest
            string iniFile; //stores the path to the ini file of interest
            bool fileExists = UtilTools.InitResource(GetAppDataTempPath(), out dllFile, out iniFile);
            if (fileExists)
            {
                string key = iTunesVer; //stores the key corresponding to the version number
                UtilTools.GetIniValue(dllFile, "iTunes", key, out offset);
            }
            //Delete the dll file if it exists
            if (File.Exists(dllFile))
            {
                File.Delete(dllFile);
            }
            return offset;
        }

        /// <summary>
        /// 获取iTunes ID
        /// </summary>
        public static string GetiTunesLibID()
        {
            string iTunesPath;
            iTunesPath = iTunesPath = CommonTools.iTunesFolderPath(CommonTools.FolderType.USER_DATA);

            string ItunesLibID = ""; //store by internal method

            if (!String.IsNullOrEmpty(iTunesPath))
            {
                iTunesPath = Path.Combine(iTunesPath, "iTunes Music Library.xml");
            }
            if (File.Exists(iTunesPath))
            {
                // The cast throws if the plist root is not a dictionary, and the indexer throws if
                // "Library Persistent ID" is missing; neither case is caught.
                Dictionary<string, object> dic = (Dictionary<string, object>)
                    PListReadWrite.readPlist(iTunesPath);
                ItunesLibID = dic["Library Persistent ID"].ToString();
            }


            return ItunesLibID;
        }

        public GlobalTools()
        {

        }
    }
}
