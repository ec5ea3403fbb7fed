/*
 * Reads and writes per-user settings in one INI file, "WindowConfig", inside a "Configue" folder
 * under the app-data path, with every key under one section. Each call resolves the path through
 * GetConfigPath, which creates the folder when it is missing. Readers return defaults when the
 * file or key is absent or the text does not parse: 0 for numbers, -120 for view states, true for
 * the home guide, false for booleans and rule state. Most writers stamp CreateDate when the file
 * does not exist yet and then write their key. The UpdateSkip, SkinName and SkipVersion writers
 * only write into an existing file. Write exceptions are logged through LogMessager instead of
 * thrown.
 */
using System;
using System.Text;
using System.IO;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace ToolsHelper.INIFile
{
    public class INIFileTool
    {
        /// <summary>
        /// Created lazily by getInstence without locking. All callers then share this instance and
        /// its cached window values.
        /// </summary>
        private static INIFileTool _instence;
        private double _windowWidth;
        private double _windowHeight;
        /// <summary>
        /// Filled by GetWindowSizeInfo from the IsFullSize key and kept as a double like the other
        /// window values, so 0 means the key was missing or unreadable.
        /// </summary>
        private double _isFullSize;
        /// <summary>
        /// Every key this class reads or writes lives under this one INI section.
        /// </summary>
        private const string sectionName = "AnyDroid";

        public static INIFileTool getInstence()
        {
            if (_instence == null)
            {
                _instence = new INIFileTool();
                return _instence;
            }
            return _instence;
        }

        public double WindowWidth
        {
            get { return _windowWidth; }
            set { _windowWidth = value; }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set { _windowHeight = value; }
        }

        public double IsFullSize
        {
            get { return _isFullSize; }
            set { _isFullSize = value; }
        }


        /// <summary>
        /// Reads "UpdateSkip" and parses it with Convert.ToBoolean, which accepts "True" or "False"
        /// in any case and so matches what bool.ToString writes in WirteUpdateSkip. A missing file,
        /// an empty value or unparseable text all give false.
        /// </summary>
        public bool GetUpdateSkip()
        {
            bool result = false;
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                StringBuilder so = new StringBuilder(500);
                Win32API.GetPrivateProfileString(sectionName, "UpdateSkip", null, so, 500, configFile);
                try
                {
                    if (!string.IsNullOrEmpty(so.ToString()))
                    {
                        result = Convert.ToBoolean(so.ToString());
                    }
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes only when the config file already exists. Until another writer has created the
        /// file, this call changes nothing.
        /// </summary>
        public void WirteUpdateSkip(bool IsUpdateSkip)
        {
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                try
                {
                    Win32API.WritePrivateProfileString(sectionName, "UpdateSkip", IsUpdateSkip.ToString(), configFile);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
                }
            }
        }


        /// <summary>
        /// Returns the raw "SkinName" text, or an empty string when the file or key is missing. The
        /// 500-character buffer bounds how much is read.
        /// </summary>
        public string GetSkinName()
        {
            string result = "";
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                StringBuilder so = new StringBuilder(500);
                Win32API.GetPrivateProfileString(sectionName, "SkinName", null, so, 500, configFile);
                result = so.ToString();
            }
            return result;
        }

        /// <summary>
        /// Like WirteUpdateSkip, this writes nothing while the file does not exist.
        /// </summary>
        public void WirteSkinName(string skinName)
        {
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                try
                {
                    Win32API.WritePrivateProfileString(sectionName, "SkinName", skinName, configFile);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
                }
            }
        }


        /// <summary>
        /// Returns the stored SkipVersion text without parsing; it is empty when the file or key is
        /// absent.
        /// </summary>
        public string GetSkipVersion()
        {
            string result = "";
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                StringBuilder so = new StringBuilder(500);
                Win32API.GetPrivateProfileString(sectionName, "SkipVersion", null, so, 500, configFile);
                result = so.ToString();
            }
            return result;
        }

        /// <summary>
        /// Writes only into an existing file, the same as WirteSkinName.
        /// </summary>
        public void WirteSkipVersion(string skipVersion)
        {
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                try
                {
                    Win32API.WritePrivateProfileString(sectionName, "SkipVersion", skipVersion, configFile);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
                }
            }
        }


        /// <summary>
        /// Seeds a new file with CreateDate in yyyy-MM-dd HH:mm:ss form and the given width and
        /// height. If the file already exists nothing is written, so sizes saved by
        /// WriteWindowResizeToConfig are kept.
        /// </summary>
        public void CreateWindowDefaultINIConfig(double width, double height)
        {
            string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string configFile = GetConfigPath();
            if (!File.Exists(configFile))
            {
                try
                {
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                    Win32API.WritePrivateProfileString(sectionName, "ResizeWidth", width.ToString(), configFile);
                    Win32API.WritePrivateProfileString(sectionName, "ResizeHeight", height.ToString(), configFile);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
                }
            }
        }

        public void WriteWindowResizeToConfig(double resizeWidth, double resizeHeight)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "ResizeWidth", resizeWidth.ToString(), configFile);
                Win32API.WritePrivateProfileString(sectionName, "ResizeHeight", resizeHeight.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Loads the three window values into the cached properties. Each falls back to 0, so a 0
        /// width or height means no stored value or unreadable text.
        /// </summary>
        public void GetWindowSizeInfo()
        {
            WindowWidth = GetWindowResizeValue("ResizeWidth");
            WindowHeight = GetWindowResizeValue("ResizeHeight");
            IsFullSize = GetWindowResizeValue("IsFullSize");
        }

        /// <summary>
        /// Read through GetWindowResizeValue, so the integer written by WriteIsFirstTimeStatus
        /// comes back as a double, e.g. 1, and a missing key gives 0.
        /// </summary>
        public double GetFirstTimeLoad()
        {
            return GetWindowResizeValue("IsFirstTime");
        }

        /// <summary>
        /// Same double conversion for the IsFirstAirBackup key written by WriteAirBackupStatus.
        /// </summary>
        public double GetUseAirBackupStatus()
        {
            return GetWindowResizeValue("IsFirstAirBackup");
        }

        /// <summary>
        /// Stores the status as an integer under IsFirstAirBackup, stamping CreateDate first when
        /// the file is new.
        /// </summary>
        public void WriteAirBackupStatus(int Status)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "IsFirstAirBackup", Status.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        public void WriteIsFirstTimeStatus(int Status)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "IsFirstTime", Status.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// CookieValue and SubmitCount are read back as raw text through GetBrowseCookieValue with
        /// the key name.
        /// </summary>
        public void WriteBrowseCookieValue(string value)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "CookieValue", value, configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        public void WriteBrowseCookieSubmitCount(int submitCount)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "SubmitCount", submitCount.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the raw text of any key, or an empty string when the file or key is missing. No
        /// parsing is done.
        /// </summary>
        public string GetBrowseCookieValue(string keyName)
        {
            StringBuilder so = new StringBuilder(500);
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                Win32API.GetPrivateProfileString(sectionName, keyName, null, so, 500, configFile);
            }
            return so.ToString();
        }

        public double GetWindowResizeValue(string keyName)
        {
            StringBuilder so = new StringBuilder(500);
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                Win32API.GetPrivateProfileString(sectionName, keyName, null, so, 500, configFile);
            }
            string value = so.ToString();
            double result;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    result = Math.Round(Convert.ToDouble(value), 2);
                }
                catch
                {
                    result = 0;
                }
            }
            else
            {
                return 0;
            }
            return result;
        }

        /// <summary>
        /// 获取配置文件中的Key，返回double
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="iniFilePath"></param>
        /// <returns></returns>
        public double GetIniFileKeyValue(string keyName,string iniFilePath)
        {
            // Same parsing and defaults as GetWindowResizeValue, but against a caller-supplied
            // file. The section is still the fixed sectionName, and a missing file yields 0.
            StringBuilder so = new StringBuilder(500);
            if (File.Exists(iniFilePath))
            {
                Win32API.GetPrivateProfileString(sectionName, keyName, null, so, 500, iniFilePath);
            }
            string value = so.ToString();
            double result;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    result = Math.Round(Convert.ToDouble(value), 2);
                }
                catch
                {
                    result = 0;
                }
            }
            else
            {
                return 0;
            }
            return result;
        }

        /// <summary>
        /// Writes a size under any key name, to be read back through GetWindowResizeValue with the
        /// same key.
        /// </summary>
        public void WriteWindowHistorySize(string keyName, double WinSize)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, keyName, WinSize.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// View states are written as integers under their own keys and read back by the matching
        /// Get method.
        /// </summary>
        public void WriteViewState(int viewState)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "ViewState", viewState.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the stored integer, or -120 when the file or key is missing or the text is not
        /// an integer, e.g. "1.5". A stored 0 therefore stays distinct from the missing case.
        /// </summary>
        public int GetViewState()
        {
            StringBuilder so = new StringBuilder(500);
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                Win32API.GetPrivateProfileString(sectionName, "ViewState", null, so, 500, configFile);
            }
            string value = so.ToString();
            int result;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    result = Convert.ToInt32(value);
                }
                catch
                {
                    result = -120;
                }
            }
            else
            {
                return -120;
            }
            return result;
        }

        public void WriteAndroidViewState(int viewState)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "AndroidViewState", viewState.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Same parsing and -120 default as GetViewState, for the AndroidViewState key.
        /// </summary>
        public int GetAndroidViewState()
        {
            StringBuilder so = new StringBuilder(500);
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                Win32API.GetPrivateProfileString(sectionName, "AndroidViewState", null, so, 500, configFile);
            }
            string value = so.ToString();
            int result;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    result = Convert.ToInt32(value);
                }
                catch
                {
                    result = -120;
                }
            }
            else
            {
                return -120;
            }
            return result;
        }

        public void WriteiCloudViewState(int viewState)
        {
            string configFile = GetConfigPath();
            try
            {
                if (!File.Exists(configFile))
                {
                    string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    Win32API.WritePrivateProfileString(sectionName, "CreateDate", createDate, configFile);
                }
                Win32API.WritePrivateProfileString(sectionName, "iCloudViewState", viewState.ToString(), configFile);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write window config ini file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Same parsing and -120 default as GetViewState, for the iCloudViewState key.
        /// </summary>
        public int GetiCloudViewState()
        {
            StringBuilder so = new StringBuilder(500);
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                Win32API.GetPrivateProfileString(sectionName, "iCloudViewState", null, so, 500, configFile);
            }
            string value = so.ToString();
            int result;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    result = Convert.ToInt32(value);
                }
                catch
                {
                    result = -120;
                }
            }
            else
            {
                return -120;
            }
            return result;
        }

        /// <summary>
        /// Defaults to true: a missing file or key, or text other than "True" or "False", returns
        /// true. Only a stored "False", in any case, returns false.
        /// </summary>
        public bool GetIsShowHomeGuide(string keyName)
        {
            StringBuilder so = new StringBuilder(500);
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                Win32API.GetPrivateProfileString(sectionName, keyName, null, so, 500, configFile);
            }
            string value = so.ToString();
            bool result;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    result = Convert.ToBoolean(value);
                }
                catch
                {
                    result = true;
                }
            }
            else
            {
                return true;
            }
            return result;
        }

        /// <summary>
        /// Inverted mapping: a stored integer 0 returns true, and any other integer such as 1
        /// returns false. Missing or non-integer text also returns false.
        /// </summary>
        public bool GetInboundRulesState()
        {
            StringBuilder so = new StringBuilder(500);
            string configFile = GetConfigPath();
            if (File.Exists(configFile))
            {
                Win32API.GetPrivateProfileString(sectionName, "InboundRulesState", null, so, 500, configFile);
            }
            if (so != null && so.Length > 0)
            {
                try
                {
                    int state = Convert.ToInt32(so.ToString());
                    if (state == 0)
                        return true;
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the path of the file "WindowConfig" inside a "Configue" folder under
        /// CommonTools.GetAPPDATAPath(), creating the folder when it is absent. Every read and
        /// write calls this, so even a read creates the folder, though not the file.
        /// </summary>
        private string GetConfigPath()
        {
            // Confile document root folder
            string configDir = Path.Combine(CommonTools.GetAPPDATAPath(), "Configue");

            if (!Directory.Exists(configDir))
            {
                Directory.CreateDirectory(configDir);
            }

            // Confile file path
            return Path.Combine(configDir, "WindowConfig");
        }
    }
}
