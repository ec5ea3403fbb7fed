/*
 * Static helpers for a Windows desktop tool. They read registry values to find an installed media
 * application and its device-support DLLs, build and create per-application folders under the
 * roaming application-data and temp directories, and map media category keys to file-dialog filter
 * strings. Most folder helpers start from GetAPPDATAPath, which resolves the roaming folder,
 * appends SoftwareInfo.RunIncName and a name taken from the running assembly, and creates the
 * result, so every path derived from it sits under that root. DLL discovery goes from registry
 * values to Common Files folders and then to the application's base directory. The only mutable
 * shared state is the cached artwork folder in _tempArtPath.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Utilities.Plist;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;

namespace ToolsHelper.Tool
{
    public static class CommonTools
    {
        /// <summary>
        /// Result of GetSystemVersion. Each member is picked from Environment.OSVersion's platform
        /// and major/minor numbers, and any combination not matched there maps to Unknown.
        /// </summary>
        public enum SystemOSEnum
        {
            Unknown,
            WinXP,
            WinVista,
            Win7,
            Win2000,
            Win2003,
            WinNT351,
            WinNT40,
            Win95,
            Win98_2,
            Win98,
            WinMe
        }

        /// <summary>
        /// Selects which registry lookup iTunesFolderPath performs. The two alias members have the
        /// same underlying values as ProgramFolder and MusicFolder, so comparing or switching on
        /// either name matches the same branch.
        /// </summary>
        public enum FolderType
        {
            MusicFolder,
            ProgramFolder,
            AppSupportFolder,
            DeviceSupportFolder,
            /// <summary>
            /// The iTunes program folder (iTunes.dll), as ProgramFolder.
            /// </summary>
            APP_PATH = ProgramFolder,
            /// <summary>
            /// The iTunes user data folder (iTunes Music Library.xml), as MusicFolder.
            /// </summary>
            USER_DATA = MusicFolder,
        }

        public static Version ConverStringToVersion(this string version)
        {
            Version retVersion = null;
            // Split runs outside the try, so a null string throws here instead of returning null.
            string[] versionData = version.Split(new string[] { ".", }, StringSplitOptions.RemoveEmptyEntries);
            if (versionData != null && versionData.Count() > 0)
            {
                // A non-numeric part makes Convert.ToInt32 throw, and a negative part makes the
                // Version constructor throw. Both are caught below and reported as a null result.
                try
                {
                    int major = Convert.ToInt32(versionData[0]);
                    int minor = 0;
                    if (versionData.Count() > 1)
                    {
                        minor = Convert.ToInt32(versionData[1]);
                    }
                    int build = 0;
                    if (versionData.Count() > 2)
                    {
                        build = Convert.ToInt32(versionData[2]);
                    }
                    retVersion = new Version(major, minor, build);
                }
                catch
                {
                    retVersion = null;
                }
            }
            return retVersion;
        }

        /// <summary>
        /// Returns true only when the two versions differ in major or minor and the source is the
        /// higher one. "12.3" against "12.3.5" gives false because major and minor match. "13.0"
        /// against "12.9" gives true, and "11.0" against "12.0" gives false.
        /// </summary>
        public static bool CloneMergeHightToLow(string sourceVersion, string targetVersion)
        {
            // Each ConverStringToVersion call re-parses its string. A string that fails to parse
            // gives null, and reading Major from that null throws.
            if (ConverStringToVersion(sourceVersion).Major == ConverStringToVersion(targetVersion).Major
                    && ConverStringToVersion(sourceVersion).Minor == ConverStringToVersion(targetVersion).Minor)
            {
                return false;
            }
            if (ConverStringToVersion(sourceVersion) >= ConverStringToVersion(targetVersion))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds a file path that does not exist yet by adding or bumping a "(n)" suffix before the
        /// extension. For C:\x\a.txt with a.txt present, the first pass tries a(1).txt. If that
        /// also exists, the counter 2 replaces the digits, giving a(2).txt, and so on until
        /// File.Exists is false.
        /// </summary>
        public static string GetAvailablePath(string DestFilePath)
        {
            string tempPath = DestFilePath;
            int i = 0;
            string destFolder = Path.GetDirectoryName(DestFilePath);
            string fileName = Path.GetFileNameWithoutExtension(DestFilePath);
            string extendName = Path.GetExtension(DestFilePath);
            // Matches a parenthesised run of digits at the very end of the base name, such as
            // "(3)" in "song(3)".
            Regex r = new Regex(@"\(\d*\)$");
            while (true)
            {
                // tempPath is rebuilt from the folder at the top of every pass. The folder-less
                // values assigned in the branches below are overwritten before they are used, and
                // the value returned is always the full combined path.
                tempPath = Path.Combine(destFolder, string.Format("{0}{1}", fileName, extendName));
                if (File.Exists(tempPath))
                {
                    i = i + 1;
                    // A failed Match has Index 0, and a match at position 0 would mean the whole
                    // name is "(n)". Index > 0 therefore means the name already ends in a suffix
                    // that follows other text.
                    Match tempM = r.Match(fileName);
                    if (tempM.Index > 0)
                    {
                        // Only the digits between the final parentheses are replaced, and the
                        // counter does not continue from the existing number. A starting name
                        // "b(5).txt" that exists therefore becomes "b(1).txt" first.
                        fileName = Regex.Replace(fileName, @"(?<=\()(\d*)(?=\)$)", i.ToString());
                        tempPath = string.Format("{0}{1}", fileName, extendName);
                    }
                    else
                    {
                        fileName = string.Format("{0}({1})", fileName, i);
                        tempPath = string.Format("{0}{1}", fileName, extendName);
                    }
                }
                else
                {
                    break;
                }
            }
            return tempPath;
        }

        /// <summary>
        /// Force-terminates every process whose image name is "ATH". The first exception, for
        /// example a process that already exited or access being denied, ends the loop, and the
        /// remaining processes are left running. The error is logged.
        /// </summary>
        public static void KillAirSyncProcess()
        {
            try
            {
                Process[] curProcList = Process.GetProcessesByName("ATH");
                if (curProcList != null && curProcList.Count() > 0)
                {
                    foreach (var proc in curProcList)
                    {
                        proc.Kill();
                    }
                }
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Formats a byte count with binary units. Below 1024 bytes the raw count is shown, e.g.
        /// "512B". 1536 bytes gives "1.5 KB". 5,242,880 bytes gives "5 MB". Sizes above 1024 MB are
        /// shown in GB. decimalPoints applies to KB and MB only.
        /// </summary>
        public static string GetFileSizeString(long fileSizeBytes, int decimalPoints)
        {
            double mbSize = fileSizeBytes / (1024.0 * 1024.0);
            double kbSize = fileSizeBytes / 1024.0;
            if (fileSizeBytes < (1024))
            {
                return string.Format("{0}B", fileSizeBytes);
            }
            // Strictly greater than 1024 MB, so exactly 1 GiB still falls through to the MB branch
            // as "1024 MB". GB values always use one decimal and banker's rounding, e.g. 2.25 GB
            // shows as "2.2 GB".
            if (mbSize > 1024.0)
            {
                return Math.Round(((fileSizeBytes / 1024.0) / 1024.0) / 1024.0, 1, MidpointRounding.ToEven)
                    + " GB";
            }
            // Likewise, exactly 1,048,576 bytes is not above 1024 KB and is shown as "1024 KB".
            if (kbSize > 1024.0)
            {
                return Math.Round(mbSize, decimalPoints, MidpointRounding.AwayFromZero) + " MB";
            }
            return Math.Round((fileSizeBytes / 1024.0), decimalPoints, MidpointRounding.AwayFromZero)
                    + " KB";
        }

        /// <summary>
        /// Makes sure the "Configue" folder under the application-data root exists and returns the
        /// path of the settings plist inside it. The plist file itself is not created. The three
        /// methods that follow differ only in the file name they append.
        /// </summary>
        public static string GetExportSettingConfig()
        {
            string configFolder = Path.Combine(GetAPPDATAPath(), "Configue");
            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }
            configFolder = Path.Combine(configFolder, "Settings.plist");
            return configFolder;
        }

        public static string GetRingtoneSettingConfig()
        {
            string configFolder = Path.Combine(GetAPPDATAPath(), "Configue");
            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }
            configFolder = Path.Combine(configFolder, "RingtoneSettings.plist");
            return configFolder;
        }

        public static string GetPhotoSettingConfig()
        {
            string configFolder = Path.Combine(GetAPPDATAPath(), "Configue");
            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }
            configFolder = Path.Combine(configFolder, "photoSettings.plist");
            return configFolder;
        }

        /// <summary>
        /// Returns a path with no extension inside the "Configue" folder. Callers decide whether it
        /// is used as a file or a folder, because only the parent folder is created here.
        /// </summary>
        public static string GetAirBackupSettingConfig()
        {
            string resultPath = Path.Combine(GetAPPDATAPath(), "Configue");
            if (!Directory.Exists(resultPath))
            {
                Directory.CreateDirectory(resultPath);
            }
            resultPath = Path.Combine(resultPath, "AirBcakupConfig");
            return resultPath;
        }

        /// <summary>
        /// Resolves one installation- or data-related folder from the registry, depending on the
        /// folder type. An empty string is returned when nothing suitable is found. For the music
        /// and program folders, the candidate is kept only if it exists on disk. The support-folder
        /// branches return the registry value without checking it.
        /// </summary>
        public static string iTunesFolderPath(FolderType foldertype)
        {
            RegistryKey rePath = null;
            StringBuilder sbRegisterInfo = new StringBuilder();
            if (foldertype == FolderType.MusicFolder)
            {
                // The leading backslash is required: OpenRegistryPath drops the first character
                // before walking the path.
                rePath = OpenRegistryPath(Registry.CurrentUser, @"\software\microsoft\windows\currentversion\explorer\shell folders");
                string text = rePath.GetValue("Personal").ToString();
                if (!String.IsNullOrEmpty(text))
                {
                    string alterText = text.Replace("Documents", "Music");
                    if (Directory.Exists(alterText))
                    {
                        text = alterText;
                        sbRegisterInfo.Append(text + @"\iTunes"); //e.g.：C:\Users\pc\Profile\Music\iTunes
                    }
                    else
                    {
                        sbRegisterInfo.Append(text);//e.g.：C:\Users\pc\Profile
                        sbRegisterInfo.Append(@"\My Music\iTunes"); //e.g.：C:\Users\pc\Profile\My Music\iTunes
                    }
                    // Whichever candidate was built, a missing folder resets the builder so the
                    // method returns "" instead of a guessed path.
                    if (!Directory.Exists(sbRegisterInfo.ToString()))
                    {
                        sbRegisterInfo = new StringBuilder();
                    }
                }
            }
            else if (foldertype == FolderType.ProgramFolder)
            {
                string text = "";
                try
                {
                    rePath = OpenRegistryPath(Registry.ClassesRoot, @"\applications\iTunes.exe\shell\open\command");
                    if (rePath != null)
                    {
                        // Reads the default value of the open-command key, which holds a command
                        // line that usually contains the executable path, possibly quoted and
                        // followed by arguments.
                        text = (string)rePath.GetValue("");
                    }
                }
                catch (Exception e)
                {
                    text = "";
                    LogMessager.WriteDebug(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message));
                }
                if (!String.IsNullOrEmpty(text) && text.Contains("\\"))
                {
                    // Cuts the command line down to its folder part, starting one character before
                    // the first colon (the drive letter) and ending around the last backslash. The
                    // Directory.Exists check below decides whether this cut is accepted.
                    text = text.Substring(text.IndexOf(@":") - 1, text.LastIndexOf(@"\"));
                }
                if (Directory.Exists(text))
                {
                    sbRegisterInfo.Append(text);
                }
                else
                {
                    sbRegisterInfo = new StringBuilder();
                }
            }
            else if (foldertype == FolderType.AppSupportFolder)
            {
                // Registry.GetValue returns null when the key or value is missing, and appending a
                // null string to a StringBuilder adds nothing, so the result is "" in that case.
                sbRegisterInfo.Append((string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Apple Inc.\Apple Application Support", "InstallDir", null));
            }
            else if (foldertype == FolderType.DeviceSupportFolder)
            {
                // The newer value name is read first and the older "MobileDeviceDLL" name is used
                // only when that is empty. The result may be a folder or a full DLL path, as
                // GetDigitalSignatureDllPath shows.
                string iOSServiceValue = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", "iTunesMobileDeviceDLL", null);
                if (string.IsNullOrEmpty(iOSServiceValue))
                {
                    iOSServiceValue = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", "MobileDeviceDLL", null);
                }
                sbRegisterInfo.Append(iOSServiceValue);
            }
            return sbRegisterInfo.ToString();
        }

        /// <summary>
        /// Opens a registry path one segment at a time under the given root. The path must begin
        /// with a separator, which is stripped. A trailing separator is appended so every segment,
        /// the last one included, is terminated. For @"\a\b" the loop opens "a", then "b". If any
        /// segment is missing, OpenSubKey yields null, the loop stops, and null is returned.
        /// </summary>
        internal static RegistryKey OpenRegistryPath(RegistryKey root, string s)
        {
            s = s.Remove(0, 1) + "\\";
            if (root != null)
            {
                while (s.IndexOf("\\") != -1)
                {
                    if (root == null)
                    {
                        break;
                    }
                    root = root.OpenSubKey(s.Substring(0, s.IndexOf("\\")));
                    s = s.Remove(0, s.IndexOf("\\") + 1);
                }
            }
            else
            {
                LogMessager.WriteInfo("Open registry failed!");
            }
            return root;
        }

        /// <summary>
        /// Loads a plist file and returns its root as a string-keyed dictionary. The method returns
        /// null for an empty path, a missing file or a parse failure, each logged. It also returns
        /// null when the root is some other plist type, such as an array.
        /// </summary>
        public static Dictionary<string, object> ReadExportSettingConfig(string settingPath)
        {
            Dictionary<string, object> retDic = null;
            if (string.IsNullOrEmpty(settingPath))
            {
                LogMessager.WriteInfo("Setting Path Is Null.");
                return null;
            }
            if (!File.Exists(settingPath))
            {
                LogMessager.WriteInfo("Setting Path Not Exist.");
                return null;
            }
            object objSettings = null;
            try
            {
                objSettings = PListReadWrite.readPlist(settingPath);
            }
            catch
            {
                LogMessager.WriteInfo("Read Setting Config Is Error");
                objSettings = null;
            }
            if (objSettings != null && objSettings is Dictionary<string, object>)
            {
                retDic = objSettings as Dictionary<string, object>;
            }
            return retDic;
        }

        /// <summary>
        /// Maps a category key to a semicolon-separated list of wildcard patterns for file
        /// selection. Unknown keys give "". The device flag widens the AllMedia and PodCasts lists
        /// with video formats.
        /// </summary>
        public static string GetSupportFilterFile(string category, bool DeviceSupportVideo)
        {
            string tmpFilter = "";
            switch (category)
            {
                case "Category_AllMedia":
                    if (DeviceSupportVideo)
                    {
                        tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.mp4;*.m4v;*.mov;*.epub;*.pdf;*.png;*.jpg;*.gif;*.jpeg;*.bmp;*.tiff;*.ipa;*.pxl;*.wav;*.wma;*.rm;*.mdi;*.wmv;*.rmvb;*.mkv;*.avi;*.flv;*.amr;*.ape;*.aac;*.ogg;*.ac3;*.mka;*.flac;";
                    }
                    else
                    {
                        tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.epub;*.pdf;*.png;*.jpg;*.gif;*.jpeg;*.bmp;*.tiff;*.ipa;*.pxl;*.wav;*.wma;*.rm;*.mdi;*.amr;*.ape;*.aac;*.ogg;*.ac3;*.mka;*.flac;";
                    }
                    break;
                case "Category_Music":
                    tmpFilter = "*.mp3;*.m4a;*.m4b;*.wav;*.wma;*.amr;*.ape;*.aac;*.ogg;*.ac3;*.mka;*.flac;";
                    break;
                case "Category_Playlist":
                    tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.wav;*.wma;*.rm;*.mdi;*.m4p;*.amr;*.ape;*.aac;*.ogg;*.ac3;*.mka;*.flac;";
                    break;
                case "Category_Movies":
                case "Category_MusicVideo":
                case "Category_TVShow":
                case "Category_HomeVideo":
                case "Category_PhotoVideo":
                    tmpFilter = "*.mp4;*.m4v;*.mov;*.wmv;*.rmvb;*.mkv;*.avi;*.flv;";
                    break;
                case "Category_PodCasts":
                    if (DeviceSupportVideo)
                    {
                        tmpFilter = "*.mp3;*.m4a;*.m4v;*.rm;*.wma;*.wav;*mdi;*.wmv;*.mkv;*.flv;*.3gp;*.mpg;*.webm;";
                    }
                    else
                    {
                        tmpFilter = "*.mp3;*.m4a;*.m4v;";
                    }
                    break;
                case "Category_Ringtone":
                    tmpFilter = "*.ogg;*.m4r;*.mp3;*.m4a;*.wav;*.wma;*.rm;*.mdi;*.aac;";
                    break;
                case "Category_Audiobook":
                    tmpFilter = "*.mp3;*.m4b;*.m4a;*.wav;*.wma;*.rm;*mdi;*.m4p;";
                    break;
                case "Category_iTunesU":
                    tmpFilter = "*.mp3;*.m4v;*.mp4;*.m4a;*.wma;*.wav;*mdi;*.mov;*.rm;*.wmv;*.rmvb;*.mkv;*.avi;*.flv;";
                    break;
                case "Category_iBooks":
                    tmpFilter = "*.epub;*.pdf;";
                    break;
                case "Category_Applications":
                    tmpFilter = "*.apk;";
                    break;
                case "Category_VoiceMemos":
                    tmpFilter = "*.m4a;";
                    break;
                case "Category_Photos":
                    tmpFilter = "*.png;*.jpg;*.gif;*.jpeg;*.bmp;";
                    break;
                case "Category_Document":
                    tmpFilter = "*.doc;*.docx;*.word;*.xls;*.xlsx;*.ppt;*.pptx;*.pdf;*.txt;*.epub;*.zyepub;";
                    break;
                case "Category_Compress":
                    tmpFilter = "*.zip;";
                    break;
                case "Category_Apk":
                    tmpFilter = "*.apk;";
                    break;
                default:
                    tmpFilter = "";
                    break;
            }
            return tmpFilter;
        }

        /// <summary>
        /// Like GetSupportFilterFile, but limited to formats accepted without conversion, and it
        /// also reports through the out flags whether the category takes video and audio. Every
        /// branch, default included, assigns both flags, as out parameters require.
        /// </summary>
        public static string GetSupportFile(string category, out bool SupportVideo, out bool SupportAudio, bool DeviceSupportVideo, bool supportflac = false)
        {
            string tmpFilter = "";
            switch (category)
            {
                case "Category_AllMedia":
                    if (DeviceSupportVideo)
                    {
                        tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.mp4;*.m4v;*.mov;*.epub;*.pdf;*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tiff;*.ipa;*.pxl;";
                    }
                    else
                    {
                        tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.epub;*.pdf;*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tiff;*.ipa;*.pxl;";
                    }
                    // The flac pattern is appended with no separator in front, which works only
                    // because the preceding list ends with ';'. With supportflac true,
                    // Category_Music yields "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.flac".
                    if (supportflac)
                    {
                        tmpFilter += "*.flac";
                    }
                    SupportVideo = true;
                    SupportAudio = true;
                    break;
                case "Category_Music":
                    tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;";
                    if (supportflac)
                    {
                        tmpFilter += "*.flac";
                    }
                    SupportVideo = false;
                    SupportAudio = true;
                    break;
                case "Category_Playlist":
                    tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.pdf;";
                    if (supportflac)
                    {
                        tmpFilter += "*.flac";
                    }
                    SupportVideo = false;
                    SupportAudio = true;
                    break;
                case "Category_Movies":
                case "Category_MusicVideo":
                case "Category_TVShow":
                case "Category_HomeVideo":
                case "Category_PhotoVideo":
                    tmpFilter = "*.mp4;*.m4v;*.mov;";
                    SupportVideo = true;
                    SupportAudio = false;
                    break;
                // For podcasts, the device's video capability switches both the pattern list and
                // the reported video flag, so a device without video gets mp3 only.
                case "Category_PodCasts":
                    if (DeviceSupportVideo)
                    {
                        tmpFilter = "*.mp3;*.m4a;*.m4v;";
                        SupportVideo = true;
                        SupportAudio = true;
                    }
                    else
                    {
                        tmpFilter = "*.mp3;";
                        SupportVideo = false;
                        SupportAudio = true;
                    }
                    break;
                case "Category_Ringtone":
                    tmpFilter = "*.m4r;";
                    SupportVideo = false;
                    SupportAudio = true;
                    break;
                case "Category_Audiobook":
                    tmpFilter = "*.mp3;*.m4b;*.m4a;*.m4p";
                    SupportVideo = false;
                    SupportAudio = true;
                    break;
                case "Category_iTunesU":
                    tmpFilter = "*.mp3;*.m4v;*.mp4;";
                    SupportVideo = true;
                    SupportAudio = true;
                    break;
                case "Category_iBooks":
                    tmpFilter = "*.epub;*.pdf;";
                    SupportVideo = false;
                    SupportAudio = false;
                    break;
                case "Category_Applications":
                    tmpFilter = "*.ipa;*.pxl;";
                    SupportVideo = false;
                    SupportAudio = false;
                    break;
                case "Category_VoiceMemos":
                    tmpFilter = "*.m4a;";
                    SupportVideo = false;
                    SupportAudio = true;
                    break;
                case "Category_Photos":
                    tmpFilter = "*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tiff;";
                    SupportVideo = false;
                    SupportAudio = false;
                    break;
                default:
                    tmpFilter = "";
                    SupportVideo = false;
                    SupportAudio = false;
                    break;
            }
            return tmpFilter;
        }

        /// <summary>
        /// Same category table as GetSupportFile, but without the out flags or device checks. The
        /// flac pattern is always added to the AllMedia, Music and Playlist lists, and the video
        /// formats are always included in AllMedia.
        /// </summary>
        public static string GetAndroidSupportFile(string category)
        {
            string tmpFilter = "";
            switch (category)
            {
                case "Category_AllMedia":
                    tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.mp4;*.m4v;*.mov;*.epub;*.pdf;*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tiff;*.ipa;*.pxl;";
                    tmpFilter += "*.flac";
                    break;
                case "Category_Music":
                    tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;";
                    tmpFilter += "*.flac";
                    break;
                case "Category_Playlist":
                    tmpFilter = "*.mp3;*.m4a;*.m4b;*.m4r;*.m4p;*.pdf;";
                    tmpFilter += "*.flac";
                    break;
                case "Category_Movies":
                case "Category_MusicVideo":
                case "Category_TVShow":
                case "Category_HomeVideo":
                case "Category_PhotoVideo":
                    tmpFilter = "*.mp4;*.m4v;*.mov;";
                    break;
                case "Category_PodCasts":
                    tmpFilter = "*.mp3;*.m4a;*.m4v;";
                    break;
                case "Category_Ringtone":
                    tmpFilter = "*.m4r;";
                    break;
                case "Category_Audiobook":
                    tmpFilter = "*.mp3;*.m4b;*.m4a;*.m4p";
                    break;
                case "Category_iTunesU":
                    tmpFilter = "*.mp3;*.m4v;*.mp4;";
                    break;
                case "Category_iBooks":
                    tmpFilter = "*.epub;*.pdf;";
                    break;
                case "Category_Applications":
                    tmpFilter = "*.ipa;*.pxl;";
                    break;
                case "Category_VoiceMemos":
                    tmpFilter = "*.m4a;";
                    break;
                case "Category_Photos":
                    tmpFilter = "*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tiff;";
                    break;
                default:
                    tmpFilter = "";
                    break;
            }
            return tmpFilter;
        }

        /// <summary>
        /// Lists the formats that a category can accept only after conversion, as the counterpart
        /// to the direct lists in GetSupportFile. Categories without an entry, such as iBooks,
        /// Photos or Applications, return "".
        /// </summary>
        public static string GetConvertFile(string category)
        {
            string tmpFilter = "";
            switch (category)
            {
                case "Category_AllMedia":
                    tmpFilter = "*.wav;*.wma;*.rm;*.mdi;*.mov;*.wmv;*.rmvb;*.mkv;*.avi;*.flv;*.aac;*.ogg;*.ac3;*.flac;*.mka;";
                    break;
                case "Category_Music":
                    tmpFilter = "*.wav;*.wma;*.rm;*.mdi;*.flac;*.aac;*.ac3;*.amr;*.ape;*.ogg;*.aac;*.mka;";
                    break;
                case "Category_Playlist":
                    tmpFilter = "*.wav;*.wma;*.rm;*.mdi;*.wmv;*.rmvb;*.mkv;*.avi;*.flv;*.aac;*.ac3;*.flac;*.mka;";
                    break;
                case "Category_Movies":
                case "Category_MusicVideo":
                case "Category_TVShow":
                case "Category_HomeVideo":
                case "Category_PhotoVideo":
                    tmpFilter = "*.rm;*.wmv;*.rmvb;*.mkv;*.avi;*.flv;*.3gp;*.mpg;*.webm";
                    break;
                case "Category_PodCasts":
                    tmpFilter = "*.rm;*.wav;*.wma;*mdi;*.wmv;*.mkv;*.flv;";
                    break;
                case "Category_Ringtone":
                    tmpFilter = "*.mp3;*.m4a;*.wav;*.wma;*.rm;*.mdi;*.ogg;*.aac;*.ac3;*.flac;";
                    break;
                case "Category_Audiobook":
                    tmpFilter = "*.wav;*.wma;*.rm;*mdi;";
                    break;
                case "Category_iTunesU":
                    tmpFilter = "*.m4a;*.wav;*.wma;*mdi;*.mov;*.rm;*.wmv;*.rmvb;*.mkv;*.avi;*.flv;";
                    break;
                default:
                    tmpFilter = "";
                    break;
            }
            return tmpFilter;
        }

        /// <summary>
        /// Returns the "Configue" folder, creating it if needed. When the application-data root is
        /// empty, GetRegisterIniFolderPath returns "", and that empty string reaches
        /// Directory.Exists and CreateDirectory here.
        /// </summary>
        public static string GetRegisterFolderPath()
        {
            string configFolder = GetRegisterIniFolderPath();
            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }
            return configFolder;
        }

        /// <summary>
        /// Builds "&lt;app data root&gt;\Configue" and creates it. If the root could not be
        /// resolved, the empty string is returned unchanged.
        /// </summary>
        public static string GetRegisterIniFolderPath()
        {
            string appDataFolder = GetAPPDATAPath();
            string writePath = "";
            if (!string.IsNullOrEmpty(appDataFolder))
            {
                writePath = Path.Combine(appDataFolder, "Configue");
                if (!Directory.Exists(writePath))
                {
                    Directory.CreateDirectory(writePath);
                }
            }
            return writePath;
        }

        /// <summary>
        /// Classifies the running OS from Environment.OSVersion. On the NT platform, (5,1) maps to
        /// WinXP, (6,0) to WinVista, (6,1) to Win7, (5,0) to Win2000 and (5,2) to Win2003. Major 4
        /// maps to WinNT40 and major 3 to WinNT351. Any other NT version, such as 6.2 or 10.0,
        /// yields Unknown.
        /// </summary>
        public static SystemOSEnum GetSystemVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            // osVersion里有系统名称  包括主版本号
            // Major:主版本号
            // Minor:此版本号
            // 更详细的信息需要到Win32函数中获取
            Version vs = os.Version;
            SystemOSEnum systemVersion = SystemOSEnum.Unknown;

            switch (os.Platform)
            {
                case PlatformID.Win32NT:
                    if (vs.Major == 5 && vs.Minor == 01)
                    {
                        systemVersion = SystemOSEnum.WinXP;
                    }
                    else
                        if (vs.Major == 6 && vs.Minor == 00)
                        {
                            systemVersion = SystemOSEnum.WinVista;
                        }
                        else
                            if (vs.Major == 6 && vs.Minor == 01)
                            {
                                systemVersion = SystemOSEnum.Win7;
                            }
                            else
                                if (vs.Major == 5 && vs.Minor == 0)
                                {
                                    systemVersion = SystemOSEnum.Win2000;
                                }
                                else
                                    if (vs.Major == 5 && vs.Minor == 2)
                                    {
                                        systemVersion = SystemOSEnum.Win2003;
                                    }
                                    else
                                        if (vs.Major == 4)
                                        {
                                            systemVersion = SystemOSEnum.WinNT40;
                                        }
                                        else
                                            if (vs.Major == 3)
                                            {
                                                systemVersion = SystemOSEnum.WinNT351;
                                            }
                                            else
                                            {
                                                systemVersion = SystemOSEnum.Unknown;
                                            }
                    break;
                // Win32Windows covers the 9x family. Minor 0 maps to Win95 and minor 10 goes to
                // the Win98 checks. Other minors end as Unknown.
                case PlatformID.Win32Windows:
                    if (vs.Minor == 0)
                    {
                        systemVersion = SystemOSEnum.Win95;
                    }
                    else
                        if (vs.Minor == 10)
                        {
                            if (os.Version.Revision.ToString() == "2222A ")
                            {
                                systemVersion = SystemOSEnum.Win98_2;
                            }
                            else
                            {
                                systemVersion = SystemOSEnum.Win98;
                            }
                        }
                        else
                            if (vs.Minor == 10)
                            {
                                systemVersion = SystemOSEnum.WinMe;
                            }
                            else
                            {
                                systemVersion = SystemOSEnum.Unknown;
                            }
                    break;
                default:
                    systemVersion = SystemOSEnum.Unknown;
                    break;
            }
            return systemVersion;
        }

        /// <summary>
        /// Despite the name, this returns a "Backup" folder under the application-data root,
        /// creating it if needed. The root is returned unchanged when it is empty.
        /// </summary>
        public static string GetAppDataTempPath()
        {
            string appDataFolder = GetAPPDATAPath();
            if (!string.IsNullOrEmpty(appDataFolder))
            {
                appDataFolder = Path.Combine(appDataFolder, "Backup");
                if (!Directory.Exists(appDataFolder))
                {
                    Directory.CreateDirectory(appDataFolder);
                }
            }
            return appDataFolder;
        }

        /// <summary>
        /// Reports whether the media application looks installed. The method first reads a
        /// registered executable path from a LocalMachine key and checks that the file exists. If
        /// that fails, it accepts any existing folder found by iTunesFolderPath(ProgramFolder). The
        /// outcome is logged either way.
        /// </summary>
        public static bool CheckiTunesInstall()
        {
            bool isInstalled = false;
            Register registrySegement = new Register(@"SOFTWARE\Apple Computer, Inc.\zenteVan\RegisteredApps\4", RegDomain.LocalMachine);
            string iTunesLocalPath = null;
            if (registrySegement.IsSubKeyExist() && registrySegement.IsRegeditKeyExist("name"))
            {
                // The "name" value must exist for the path to be read at all, even though the name
                // itself does not affect the result.
                string loccationName = (string)registrySegement.ReadRegeditKey("name");
                iTunesLocalPath = (string)registrySegement.ReadRegeditKey("path");
            }
            if (!String.IsNullOrEmpty(iTunesLocalPath) && File.Exists(iTunesLocalPath))
            {
                isInstalled = true;
            }
            else
            {
                LogMessager.WriteInfo(@"Get iTunes failed bu normal and tring to get iTunes by iTunesFolderPath method.");
                iTunesLocalPath = iTunesFolderPath(FolderType.ProgramFolder);
                if (!String.IsNullOrEmpty(iTunesLocalPath) && Directory.Exists(iTunesLocalPath))
                {
                    isInstalled = true;
                }
            }
            LogMessager.WriteInfo(string.Format("CheckiTunesInstall end Result:{0}", isInstalled));
            return isInstalled;
        }

        /// <summary>
        /// Base64-encodes the string's bytes in the named encoding, UTF-8 by default. "ab" gives
        /// "YWI=". An unknown encoding name makes GetEncoding throw before the try, so only a
        /// failure of the Base64 step falls back to returning the input unchanged.
        /// </summary>
        public static string GetBase64Str(string code, string code_type = "UTF-8")
        {
            string encode = "";
            byte[] bytes = Encoding.GetEncoding(code_type).GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }
            return encode;
        }

        /// <summary>
        /// Looks up a Windows service by display name through WMI. It returns the executable path
        /// with surrounding quotes removed and sets the two flags to say whether the service was
        /// found and whether it is running. If the searcher cannot be built or queried, "" is
        /// returned with both flags false.
        /// </summary>
        public static string GetServiceDetail(string ServiceName, out bool ServiceExsit, out bool RunStatus)
        {
            string serviceExePath = "";
            // Escapes backslashes and single quotes so the name can sit inside the quoted WQL
            // string literal without ending it early. A null name becomes an empty string.
            string safeServiceName = (ServiceName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            String condition = String.Format("Select StartName,Name,Description,PathName,StartMode,Started from Win32_Service where DisplayName='{0}'", safeServiceName);
            System.Management.ManagementObjectSearcher searcher = null;
            try
            {
                searcher = new System.Management.ManagementObjectSearcher(condition);
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                searcher = null;
            }
            string SearchObjectName = "";
            ServiceExsit = false;
            RunStatus = false;
            if (searcher != null)
            {
                System.Management.ManagementObjectCollection searchObject = null;
                try
                {
                    searchObject = searcher.Get();
                }
                catch (Exception ex1)
                {
                    LogMessager.WriteDebug(String.Format("call searcher.Get() exception, resion is {0}", ex1.Message));
                    return serviceExePath;
                }
                // The loop stops at the first service whose PathName is non-empty. Services with
                // an empty path are skipped, and if every match is empty, ServiceExsit stays
                // false.
                if (searchObject != null && searchObject.Count > 0) //判断获取的WMI服务的对象是否为NULL
                {
                    foreach (System.Management.ManagementObject WmiObject in searchObject)
                    {
                        LogMessager.WriteInfo("Is to traverse the collection-searchObject");
                        try
                        {
                            SearchObjectName = WmiObject["Name"] != null ? WmiObject["Name"].ToString() : "";
                        }
                        catch
                        {
                            SearchObjectName = "";
                        }
                        LogMessager.WriteInfo("ManagementObject Name:" + SearchObjectName);
                        try
                        {
                            serviceExePath = WmiObject["PathName"] != null ? WmiObject["PathName"].ToString() : "";
                        }
                        catch
                        {
                            serviceExePath = "";
                        }
                        LogMessager.WriteInfo("ManagementObject PathName:" + serviceExePath);
                        if (!String.IsNullOrEmpty(serviceExePath))
                        {
                            ServiceExsit = true;
                            // Only a quote at the very start or end is removed. "\"C:\a b\s.exe\""
                            // becomes C:\a b\s.exe, while "\"C:\a b\s.exe\" -k x" loses only its
                            // leading quote because it does not end in a quote.
                            if (serviceExePath.StartsWith("\""))
                            {
                                serviceExePath = serviceExePath.Remove(0, 1);
                            }
                            if (serviceExePath.EndsWith("\""))
                            {
                                serviceExePath = serviceExePath.Remove(serviceExePath.LastIndexOf("\""), 1);
                            }
                            LogMessager.WriteInfo("New PathName:" + serviceExePath);
                            if (WmiObject["Started"] != null)
                            {
                                try
                                {
                                    // A value that cannot convert to bool is logged and RunStatus
                                    // stays false. The loop still ends, because the path has
                                    // already been found.
                                    RunStatus = Convert.ToBoolean(WmiObject["Started"]);
                                    break;
                                }
                                catch (Exception e1)
                                {
                                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e1.StackTrace, e1.Message), LogMessager.LogMessageType.Error);
                                    break;
                                }
                            }
                            else
                            {
                                RunStatus = false;
                                break;
                            }
                        }
                    }
                }
            }
            return serviceExePath;
        }

        /// <summary>
        /// Returns true when the DLL in the program folder found by iTunesFolderPath has a file
        /// version strictly above 10.5.0.1. The result is false when the folder or the file is
        /// missing.
        /// </summary>
        public static bool CheckIOS5iTunesSupport()
        {
            string fileFolder = iTunesFolderPath(CommonTools.FolderType.ProgramFolder);
            FileVersionInfo fileVersion = null;
            if (!String.IsNullOrEmpty(fileFolder) && Directory.Exists(fileFolder))
            {
                string checkFile = "";
                checkFile = System.IO.Path.Combine(fileFolder, "iTunes.dll");
                if (!String.IsNullOrEmpty(checkFile) && File.Exists(checkFile))
                {
                    fileVersion = FileVersionInfo.GetVersionInfo(checkFile);
                }
            }
            if (fileVersion == null)
            {
                return false;
            }

            // FileVersion is the version resource string. The Version constructor needs it in a
            // dotted numeric form, and anything else throws out of this method.
            return new Version(fileVersion.FileVersion) > new Version("10.5.0.1");
        }

        /// <summary>
        /// Returns true when the signing certificate chains to a trusted root and its subject
        /// contains SignerName as a substring.
        /// Unsigned files make CreateFromSignedFile throw, which is logged and reported as false.
        /// </summary>
        public static bool GetNameOfSigner(string filePath, string SignerName)
        {
            bool isEqual = false;
            try
            {
                // CreateFromSignedFile reads the Authenticode certificate embedded in the file,
                // and X509Certificate2 wraps it so it can be handed to the chain builder.
                X509Certificate certificate = X509Certificate.CreateFromSignedFile(filePath);
                X509Certificate2 certificate2 = new X509Certificate2(certificate);
                X509Chain chain = new X509Chain();
                // Revocation is not checked and expired certificates are accepted. Build therefore
                // fails only for problems such as an untrusted root or a broken chain.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                // Contains is an ordinal substring test on the full subject string, so the signer
                // name matches wherever it appears in the subject, for example inside the O= or
                // CN= part.
                if (chain.Build(certificate2) && certificate.Subject.Contains(SignerName))
                {
                    isEqual = true;
                }
                else
                {
                    LogMessager.WriteInfo("File Path:" + filePath + "\r\n" +
                        "Signer:" + SignerName + "\r\n" +
                        "Signed not equal.");
                    isEqual = false;
                }
                return isEqual;
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return isEqual;
        }

        /// <summary>
        /// Splits the embedded certificate's subject into a name-to-value map. "CN=X, O=Y" gives
        /// the keys "CN" and " O". The leading space is kept because only commas are removed. A
        /// subject containing the same key twice makes Add throw. A missing file returns null, and
        /// an unsigned file throws from CreateFromSignedFile.
        /// </summary>
        private static Dictionary<string, string> GetDigitalSignature(string filePath)
        {
            Dictionary<string, string> retDic = null;
            if (File.Exists(filePath))
            {
                retDic = new Dictionary<string, string>();
                X509Certificate certificate = X509Certificate.CreateFromSignedFile(filePath);
                string tempStr = certificate.Subject;
                string[] temp = tempStr.Split(new char[] { ',', }, StringSplitOptions.RemoveEmptyEntries);
                string[] temp1 = null;
                foreach (var item in temp)
                {
                    // Limiting the split to two parts keeps any '=' inside a value intact.
                    temp1 = item.Split(new char[] { '=', }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (temp1.Length == 2)
                    {
                        retDic.Add(temp1[0], temp1[1]);
                    }
                }
            }
            return retDic;
        }

        /// <summary>
        /// Finds paths for the device-support DLL, the AirTrafficHost DLL and the program folder's
        /// main DLL. The registry value under the shared key is tried first, then the Common Files
        /// install folder, then the application's base directory. All three outputs start as "",
        /// and the third stays "" when the program folder is not found.
        /// </summary>
        public static void GetDigitalSignatureDllPath(out string iTunesMobileDeviceDllPath, out string AirTrafficHostDllPath, out string iTunesDllPath)
        {
            iTunesMobileDeviceDllPath = "";
            AirTrafficHostDllPath = "";
            iTunesDllPath = "";
            Register registrySegment = new Register(@"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", RegDomain.LocalMachine);
            Register register2 = new Register(@"SOFTWARE\Apple Inc.\Apple Application Support", RegDomain.LocalMachine);
            bool hadFindDllFile = false;
            if (registrySegment.IsSubKeyExist())
            {
                string value = "";
                if (registrySegment.IsRegeditKeyExist("iTunesMobileDeviceDLL"))
                {
                    value = (String)registrySegment.ReadRegeditKey("iTunesMobileDeviceDLL");
                }
                else
                    if (registrySegment.IsRegeditKeyExist("MobileDeviceDLL"))
                    {
                        value = (String)registrySegment.ReadRegeditKey("MobileDeviceDLL");
                    }
                if (!String.IsNullOrEmpty(value))
                {
                    // The registry value may name either a folder or the DLL itself. For a folder,
                    // both DLL names are joined to it. For a file, its own folder is used for the
                    // AirTrafficHost DLL.
                    if (Directory.Exists(value))
                    {
                        iTunesMobileDeviceDllPath = Path.Combine(value, "iTunesMobileDevice.dll");
                        AirTrafficHostDllPath = Path.Combine(value, "AirTrafficHost.dll");
                        hadFindDllFile = true;
                    }
                    else if (File.Exists(value))
                    {
                        if (value.EndsWith("iTunesMobileDevice.dll"))
                        {
                            iTunesMobileDeviceDllPath = value;
                            AirTrafficHostDllPath = Path.Combine(value.Remove(value.LastIndexOf(@"\")), "AirTrafficHost.dll");
                            hadFindDllFile = true;
                        }
                        else if (value.EndsWith("MobileDevice.dll"))
                        {
                            iTunesMobileDeviceDllPath = value;
                            AirTrafficHostDllPath = Path.Combine(value.Remove(value.LastIndexOf(@"\")), "AirTrafficHost.dll");
                            hadFindDllFile = true;
                        }
                        else
                        {
                            LogMessager.WriteInfo("iTunesMobileDevice.dll Digital Signature False.");
                            hadFindDllFile = false;
                        }
                    }
                    else
                    {
                        hadFindDllFile = false;
                    }
                }
                else
                {
                    LogMessager.WriteInfo("DllFolder(iTunesMobileDevice/MobileDevice) not find.");
                }
            }
            if (!hadFindDllFile)
            {

                string programPath = null;
                // When Win32API.Is64Bit() is true, the x86 Common Files variable is used. Each
                // variable falls back to a fixed default folder when it is not set.
                if (Win32API.Is64Bit())
                {
                    programPath = Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");
                    if (programPath == null)
                        programPath = @"C:\Program Files (x86)\Common Files";
                }
                else //32-bit system
                {
                    programPath = Environment.GetEnvironmentVariable("CommonProgramFiles");
                    if (programPath == null)
                        programPath = @"C:\Program Files\Common Files";
                }
                iTunesMobileDeviceDllPath = Path.Combine(programPath, @"Apple\Mobile Device Support\bin\iTunesMobileDevice.dll");
                AirTrafficHostDllPath = Path.Combine(programPath, @"Apple\Mobile Device Support\bin\AirTrafficHost.dll");
                if (File.Exists(iTunesMobileDeviceDllPath))
                {
                    hadFindDllFile = true;
                }
                if (!hadFindDllFile)
                {
                    // Last resort: the device DLL is expected next to the running application. The
                    // AirTrafficHost path still points at Common Files.
                    iTunesMobileDeviceDllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iTunesMobileDevice.dll");
                    AirTrafficHostDllPath = Path.Combine(programPath, @"Apple\Mobile Device Support\bin\AirTrafficHost.dll");
                }
            }
            string tempPath = iTunesFolderPath(FolderType.ProgramFolder);
            if (!String.IsNullOrEmpty(tempPath) && Directory.Exists(tempPath))
            {
                iTunesDllPath = Path.Combine(tempPath, "iTunes.dll");
            }
        }

        /// <summary>
        /// Resolves the same three DLL paths as GetDigitalSignatureDllPath, but by value name
        /// through ReadRegisterLocalMachineValue and across both the native and Wow6432Node
        /// registry views. Both the device DLL and the AirTrafficHost value must be found in the
        /// registry, or else the Common Files fallback replaces both paths.
        /// </summary>
        public static void GetiTunesConnectDll(out string iTunesMobileDllPath, out string airTrafficHostPath, out string iTunesDllPath)
        {
            bool hadFindDllFile = false;
            airTrafficHostPath = "";
            iTunesMobileDllPath = "";
            string ituneVersoin = ReadiTunesVersion();
            iTunesDllPath = "";

            iTunesMobileDllPath = ReadRegisterLocalMachineValue(@"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", "iTunesMobileDeviceDLL");
            if ((!string.IsNullOrEmpty(iTunesMobileDllPath) && !File.Exists(iTunesMobileDllPath)) || CompareToiTunesVersion(new Version(12, 10, 9, 3), ituneVersoin))
            {
                iTunesMobileDllPath = "";
            }
            if (String.IsNullOrEmpty(iTunesMobileDllPath))
            {
                iTunesMobileDllPath = ReadRegisterLocalMachineValue(@"SOFTWARE\Wow6432Node\Apple Inc.\Apple Mobile Device Support\Shared", "iTunesMobileDeviceDLL");
            }
            if ((!string.IsNullOrEmpty(iTunesMobileDllPath) && !File.Exists(iTunesMobileDllPath)) || CompareToiTunesVersion(new Version(12, 10, 9, 3), ituneVersoin))
            {
                iTunesMobileDllPath = "";
            }
            if (String.IsNullOrEmpty(iTunesMobileDllPath))
            {
                iTunesMobileDllPath = ReadRegisterLocalMachineValue(@"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", "MobileDeviceDLL");
            }
            if (String.IsNullOrEmpty(iTunesMobileDllPath))
            {
                iTunesMobileDllPath = ReadRegisterLocalMachineValue(@"SOFTWARE\Wow6432Node\Apple Inc.\Apple Mobile Device Support\Shared", "MobileDeviceDLL");
            }

            if (!String.IsNullOrEmpty(iTunesMobileDllPath))
            {
                hadFindDllFile = true;
            }
            else
            {
                hadFindDllFile = false;
                LogMessager.WriteInfo("iTunesMobileDeviceDLL not found");
            }

            // AirTrafficHostDLL is looked up only after a device DLL was found. It is taken from
            // the native view first and from the Wow6432Node view second.
            if (hadFindDllFile)
            {
                airTrafficHostPath =
                    ReadRegisterLocalMachineValue(@"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", "AirTrafficHostDLL");
                if (String.IsNullOrEmpty(airTrafficHostPath))
                {
                    airTrafficHostPath =
                        ReadRegisterLocalMachineValue(@"SOFTWARE\Wow6432Node\Apple Inc.\Apple Mobile Device Support\Shared", "AirTrafficHostDLL");
                    if (!String.IsNullOrEmpty(airTrafficHostPath))
                    {
                        hadFindDllFile = true;
                    }
                    else
                    {
                        hadFindDllFile = false;
                        LogMessager.WriteInfo("AirTrafficHostDLL not found");
                    }
                }
                else
                {
                    hadFindDllFile = true;
                }
            }
            else
            {
                hadFindDllFile = false;
            }

            if (!hadFindDllFile)
            {
                string programPath = null;
                // The Common Files choice here is the reverse of GetDigitalSignatureDllPath: when
                // Is64Bit() is true, the plain CommonProgramFiles variable is used.
                if (Win32API.Is64Bit())
                {
                    programPath = Environment.GetEnvironmentVariable("CommonProgramFiles");
                    if (programPath == null)
                        programPath = @"C:\Program Files\Common Files";

                }
                else
                {
                    programPath = Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");
                    if (programPath == null)
                        programPath = @"C:\Program Files (x86)\Common Files";
                }

                iTunesMobileDllPath = Path.Combine(programPath, @"Apple\Mobile Device Support\bin\iTunesMobileDevice.dll");
                airTrafficHostPath = Path.Combine(programPath, @"Apple\Mobile Device Support\bin\AirTrafficHost.dll");
                if (File.Exists(iTunesMobileDllPath))
                {
                    hadFindDllFile = true;
                }
                if (!hadFindDllFile)
                {
                    iTunesMobileDllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iTunesMobileDevice.dll");
                    airTrafficHostPath = Path.Combine(programPath, @"Apple\Mobile Device Support\bin\AirTrafficHost.dll");
                }
            }
            string tempPath = iTunesFolderPath(FolderType.ProgramFolder);
            if (!String.IsNullOrEmpty(tempPath) && Directory.Exists(tempPath))
            {
                iTunesDllPath = Path.Combine(tempPath, @"iTunes.dll");
            }
        }

        private static bool CompareToiTunesVersion(Version version, string ituneVersion)
        {
            Version ituneVer;
            if (Version.TryParse(ituneVersion, out ituneVer))
            {
                if (version <= ituneVer)
                {
                    return true;
                }
            }
            return false;
        }

        public static string ReadiTunesVersion()
        {
            string registerPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            RegistryKey key = Registry.LocalMachine.OpenSubKey(registerPath);
            if (key != null)
            {
                var registerKeyNames = key.GetSubKeyNames();
                foreach (var temp in registerKeyNames)
                {
                    // Writes every subkey name to the console during the scan.
                    Console.WriteLine(temp);
                    RegistryKey keyChild = key.OpenSubKey(temp);
                    if (keyChild != null)
                    {
                        var DisplayName = keyChild.GetValue("DisplayName", "Nothing").ToString();
                        var Publisher = keyChild.GetValue("Publisher", "Publisher").ToString();
                        if ("Apple Inc." == Publisher && "iTunes" == DisplayName)
                        {
                            var UninstallString = keyChild.GetValue("DisplayVersion", "Version");
                            if (UninstallString != null)
                            {
                                return UninstallString.ToString();
                            }
                        }
                    }
                }
            }
            return "2.2.2.2";
        }

        /// <summary>
        /// Reads one LocalMachine value through the Register wrapper and returns it as a string. A
        /// missing key or value gives "". Exceptions are caught and logged with the path and name,
        /// then "" is returned.
        /// </summary>
        public static string ReadRegisterLocalMachineValue(string RegisterPath, string KeyName)
        {
            string retStr = "";
            try
            {
                Register registrySegment = new Register(RegisterPath, RegDomain.LocalMachine);
                if (registrySegment.IsSubKeyExist() &&
                    registrySegment.IsRegeditKeyExist(KeyName))
                {
                    object tempV = registrySegment.ReadRegeditKey(KeyName);
                    retStr = tempV != null ? tempV.ToString() : "";
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Read Register LocalMachine Exception:" + ex.Message);
                LogMessager.WriteInfo("Register Path:" + RegisterPath);
                LogMessager.WriteInfo("Register Key Name:" + KeyName);
            }
            return retStr;
        }

        /// <summary>
        /// Mirrors ReadRegisterLocalMachineValue but deletes the value, returning whatever
        /// DeleteRegeditKey returns as a string. The result is "" when the value was absent or an
        /// exception was logged.
        /// </summary>
        public static string DeleteRegisterLocalMachineValue(string RegisterPath, string KeyName)
        {
            string retStr = "";
            try
            {
                Register registrySegment = new Register(RegisterPath, RegDomain.LocalMachine);
                if (registrySegment.IsSubKeyExist() &&
                    registrySegment.IsRegeditKeyExist(KeyName))
                {
                    object tempV = registrySegment.DeleteRegeditKey(KeyName);
                    retStr = tempV != null ? tempV.ToString() : "";
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete Register LocalMachine Exception:" + ex.Message);
                LogMessager.WriteInfo("Delete Path:" + RegisterPath);
                LogMessager.WriteInfo("Delete Key Name:" + KeyName);
            }
            return retStr;
        }

        /// <summary>
        /// Decides whether the device support stack is usable, in three gated stages:
        /// CoreFoundation.dll exists under the support install folder, registry values exist for
        /// the AirTrafficHost and device DLLs, and all three files are signed with a subject
        /// containing the signer name. A stage runs only if the previous one passed, and the result
        /// is logged.
        /// </summary>
        public static bool VerifyIsiTunesDriverInstall()
        {
            LogMessager.WriteInfo("-------Verify Is iTunes Driver Install--------");
            bool isInstallDriver = false;
            string corePath = "";
            string AirTrafficPath = "";
            string iTunesMobilePath = "";

            //verify CoreFoundation.dll path
            string innerValue0 = ReadRegisterLocalMachineValue(@"SOFTWARE\Apple Inc.\Apple Application Support", "InstallDir");
            // The native registry view is checked first, and the Wow6432Node view only when the
            // first InstallDir value is empty, not when the file is merely missing there.
            if (!string.IsNullOrEmpty(innerValue0))
            {
                corePath = Path.Combine(innerValue0, "CoreFoundation.dll");
                if (File.Exists(corePath))
                {
                    isInstallDriver = true;
                }
                LogMessager.WriteInfo("Apple Application Support 32bit");
            }
            else
            {
                innerValue0 = ReadRegisterLocalMachineValue(@"SOFTWARE\Wow6432Node\Apple Inc.\Apple Application Support", "InstallDir");
                if (!string.IsNullOrEmpty(innerValue0))
                {
                    corePath = Path.Combine(innerValue0, "CoreFoundation.dll");
                    if (File.Exists(corePath))
                    {
                        isInstallDriver = true;
                    }
                }
                LogMessager.WriteInfo("Apple Application Support 64bit");
            }
            if (isInstallDriver)
            {
                //verify AirTrafficHostDLL path
                AirTrafficPath = ReadRegisterLocalMachineValue(@"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", "AirTrafficHostDLL");
                // Only the presence of the AirTrafficHost value is checked here. The file's
                // existence is tested indirectly later, because GetNameOfSigner returns false when
                // the certificate cannot be read.
                if (String.IsNullOrEmpty(AirTrafficPath))
                {
                    AirTrafficPath = ReadRegisterLocalMachineValue(@"SOFTWARE\Wow6432Node\Apple Inc.\Apple Mobile Device Support\Shared", "AirTrafficHostDLL");
                    if (!String.IsNullOrEmpty(AirTrafficPath))
                    {
                        isInstallDriver = true;
                        LogMessager.WriteInfo("AirTrafficHostDLL 32bit");
                    }
                    else
                    {
                        isInstallDriver = false;
                        LogMessager.WriteInfo("AirTrafficHostDLL not found");
                    }
                }
                else
                {
                    isInstallDriver = true;
                    LogMessager.WriteInfo("AirTrafficHostDLL 64bit");
                }
                if (isInstallDriver)
                {
                    //verify iTunesMobileDeviceDLL path
                    iTunesMobilePath = ReadRegisterLocalMachineValue(@"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared", "iTunesMobileDeviceDLL");
                    // The device DLL path must both be present in one of the two views and exist
                    // on disk.
                    if (String.IsNullOrEmpty(iTunesMobilePath))
                    {
                        iTunesMobilePath = ReadRegisterLocalMachineValue(@"SOFTWARE\Wow6432Node\Apple Inc.\Apple Mobile Device Support\Shared", "iTunesMobileDeviceDLL");
                        if (!String.IsNullOrEmpty(iTunesMobilePath) && File.Exists(iTunesMobilePath))
                        {
                            isInstallDriver = true;
                            LogMessager.WriteInfo("iTunesMobileDeviceDLL 32bit");
                        }
                        else
                        {
                            isInstallDriver = false;
                            LogMessager.WriteInfo("iTunesMobileDeviceDLL not found");
                        }
                    }
                    else if (!File.Exists(iTunesMobilePath))
                    {
                        isInstallDriver = false;
                        LogMessager.WriteInfo("iTunesMobileDeviceDLL not found");
                    }
                    else
                    {
                        LogMessager.WriteInfo("iTunesMobileDeviceDLL 64bit");
                        isInstallDriver = true;
                    }
                }
                else
                {
                    isInstallDriver = false;
                }

                //verify Digital Signature 
                if (isInstallDriver)
                {
                    // The three signature checks run in order and stop at the first failure.
                    // corePath, AirTrafficPath and iTunesMobilePath are all set by the time this
                    // block is reached.
                    string singerName = "Apple Inc.";
                    if (GetNameOfSigner(corePath, singerName))
                    {
                        isInstallDriver = true;
                    }
                    else
                    {
                        isInstallDriver = false;
                    }
                    if (isInstallDriver)
                    {
                        if (GetNameOfSigner(AirTrafficPath, singerName))
                        {
                            isInstallDriver = true;
                        }
                        else
                        {
                            isInstallDriver = false;
                        }
                    }
                    if (isInstallDriver)
                    {
                        if (GetNameOfSigner(iTunesMobilePath, singerName))
                        {
                            isInstallDriver = true;
                        }
                        else
                        {
                            isInstallDriver = false;
                        }
                    }
                }
            }
            LogMessager.WriteInfo("Verify Result:" + isInstallDriver.ToString());
            return isInstallDriver;
        }

        /// <summary>
        /// Returns the per-application data folder and creates it if needed. The base is taken from
        /// the roaming ApplicationData folder, or else the registry AppData value, or else a
        /// created "AppData" folder under Personal. SoftwareInfo.RunIncName and a project name are
        /// then appended. For a FriendlyName of "Sample.exe", this gives
        /// "&lt;base&gt;\&lt;RunIncName&gt;\Sample". The result is "" only when all three sources
        /// fail.
        /// </summary>
        public static string GetAPPDATAPath()
        {
            string appFolder = "";
            try
            {
                appFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            catch (Exception exp1)
            {
                LogMessager.WriteInfo("SHGetSpecialFolderPath Error," + exp1.Message);
                appFolder = "";
            }
            if (string.IsNullOrEmpty(appFolder))
            {
                //try to get from register
                try
                {
                    Register register = new Register(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\", RegDomain.CurrentUser);
                    if (register.IsSubKeyExist())
                    {
                        appFolder = register.ReadRegeditKey("AppData").ToString();
                    }
                }
                catch (Exception exp1)
                {
                    LogMessager.WriteInfo("Register FolderPath Error," + exp1.Message);
                    appFolder = "";
                }
            }
            if (string.IsNullOrEmpty(appFolder))
            {
                string tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (Directory.Exists(tempFolder))
                {
                    tempFolder = Path.Combine(tempFolder, "AppData");
                    if (!Directory.Exists(tempFolder))
                    {
                        Directory.CreateDirectory(tempFolder);
                    }
                    appFolder = tempFolder;
                }
            }
            if (!string.IsNullOrEmpty(appFolder))
            {
                // Almost every folder helper in this class builds on this root, so changing the
                // layout here moves every config, cache, temp and skin folder.
                appFolder = Path.Combine(appFolder, SoftwareInfo.RunIncName);
                string projectName = "";
                //以“.”符号分割，获取当前系统的Assembly名称
                try
                {
                    if (AppDomain.CurrentDomain != null && !string.IsNullOrEmpty(AppDomain.CurrentDomain.FriendlyName))
                    {
                        // The project name is the FriendlyName up to its first dot. When
                        // FriendlyName is unavailable, the name of the assembly's manifest module
                        // is used with dots and "exe" removed, so "Sample.exe" becomes "Sample".
                        string[] assemblyNameArr = AppDomain.CurrentDomain.FriendlyName.Split(new char[] { '.' });
                        if (assemblyNameArr != null && assemblyNameArr.Count() > 0)
                        {
                            projectName = assemblyNameArr[0];
                        }
                        else
                        {
                            projectName = Assembly.GetExecutingAssembly().ManifestModule.Name;
                            if (!string.IsNullOrEmpty(projectName))
                            {
                                projectName = projectName.Replace(".", "").Replace("exe", "").Replace("EXE", "");
                            }
                        }
                    }
                    else
                    {
                        projectName = Assembly.GetExecutingAssembly().ManifestModule.Name;
                        if (!string.IsNullOrEmpty(projectName))
                        {
                            projectName = projectName.Replace(".", "").Replace("exe", "");
                        }
                    }
                }
                catch
                {
                    // If reading the name throws, a second-precision timestamp is used instead.
                    // Each such failure then lands in a new, differently named folder.
                    projectName = DateTime.Now.ToString("yyyyMMddHHmmss");
                }
                projectName = MacthProjectName(projectName);
                appFolder = Path.Combine(appFolder, projectName);
                if (!Directory.Exists(appFolder))
                {
                    Directory.CreateDirectory(appFolder);
                }
            }
            return appFolder;
        }

        /// <summary>
        /// Returns only the raw roaming application-data location, from the environment or the
        /// registry. Nothing is appended and nothing is created. The result is "" if both sources
        /// fail.
        /// </summary>
        public static string GetApplicationDataPath()
        {
            string appFolder = "";
            try
            {
                appFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            catch (Exception exp1)
            {
                LogMessager.WriteInfo("SHGetSpecialFolderPath Error," + exp1.Message);
                appFolder = "";
            }
            if (string.IsNullOrEmpty(appFolder))
            {
                //try to get from register
                try
                {
                    Register register = new Register(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\", RegDomain.CurrentUser);
                    if (register.IsSubKeyExist())
                    {
                        appFolder = register.ReadRegeditKey("AppData").ToString();
                    }
                }
                catch (Exception exp1)
                {
                    LogMessager.WriteInfo("Register FolderPath Error," + exp1.Message);
                    appFolder = "";
                }
            }
            return appFolder;
        }

        /// <summary>
        /// "Temp" under the per-application data folder. It is the parent of the artwork cache and
        /// of the fallbacks in GetProgramTempPath(string).
        /// </summary>
        public static string GetLocalSaveTempPath()
        {
            string appFolder = Path.Combine(GetAPPDATAPath(), "Temp");
            if (!Directory.Exists(appFolder))
            {
                Directory.CreateDirectory(appFolder);
            }
            return appFolder;
        }

        /// <summary>
        /// Creates "NewSkin" and then the named sub-folder under the application-data root, and
        /// returns the sub-folder. An empty skinName returns the "NewSkin" folder itself.
        /// </summary>
        public static string GetAPPSkinPath(string skinName)
        {
            string appSkinFolder = Path.Combine(GetAPPDATAPath(), "NewSkin");
            if (!Directory.Exists(appSkinFolder))
            {
                Directory.CreateDirectory(appSkinFolder);
            }
            string appSubSkinFolder = Path.Combine(appSkinFolder, skinName);
            if (!Directory.Exists(appSubSkinFolder))
            {
                Directory.CreateDirectory(appSubSkinFolder);
            }
            return appSubSkinFolder;
        }

        /// <summary>
        /// Cached artwork folder shared by all callers. CreateLocalSaveArtPath rebuilds it when it
        /// is empty or the folder has been deleted.
        /// </summary>
        public static string _tempArtPath = "";
        /// <summary>
        /// Returns "Artwork" under GetLocalSaveTempPath. The path is recomputed and recreated only
        /// when the cached value is empty or the folder has disappeared, so later calls skip the
        /// application-data lookups.
        /// </summary>
        public static string CreateLocalSaveArtPath()
        {
            bool createNew = false;
            if (string.IsNullOrEmpty(_tempArtPath) || !Directory.Exists(_tempArtPath))
            {
                createNew = true;
            }
            if (createNew)
            {
                _tempArtPath = Path.Combine(GetLocalSaveTempPath(), "Artwork");
                if (!Directory.Exists(_tempArtPath))
                {
                    Directory.CreateDirectory(_tempArtPath);
                }
            }
            return _tempArtPath;
        }

        /// <summary>
        /// Builds "&lt;system temp&gt;\&lt;RunIncName&gt;\&lt;project name&gt;" with the same
        /// project-name rules as GetAPPDATAPath, and creates it. The method returns "" when the
        /// temp path cannot be read or creating the folder throws. In that second case the failure
        /// is logged and ret may still hold the uncreated path.
        /// </summary>
        public static string GetProgramTempPath()
        {
            string ret = "";
            string tempPath = "";
            try
            {
                tempPath = Path.GetTempPath();
            }
            catch (Exception e)
            {
                tempPath = "";
                LogMessager.WriteInfo("Path Get Temp Path Exception:" + e.Message);
            }
            if (!string.IsNullOrEmpty(tempPath))
            {
                try
                {
                    if (!string.IsNullOrEmpty(tempPath))
                    {
                        ret = Path.Combine(tempPath, SoftwareInfo.RunIncName);
                        string projectName = "";
                        //以“.”符号分割，获取当前系统的Assembly名称
                        try
                        {
                            if (AppDomain.CurrentDomain != null && !string.IsNullOrEmpty(AppDomain.CurrentDomain.FriendlyName))
                            {
                                string[] assemblyNameArr = AppDomain.CurrentDomain.FriendlyName.Split(new char[] { '.' });
                                if (assemblyNameArr != null && assemblyNameArr.Count() > 0)
                                {
                                    projectName = assemblyNameArr[0];
                                }
                                else
                                {
                                    projectName = Assembly.GetExecutingAssembly().ManifestModule.Name;
                                    if (!string.IsNullOrEmpty(projectName))
                                    {
                                        projectName = projectName.Replace(".", "").Replace("exe", "").Replace("EXE", "");
                                    }
                                }
                            }
                            else
                            {
                                projectName = Assembly.GetExecutingAssembly().ManifestModule.Name;
                                if (!string.IsNullOrEmpty(projectName))
                                {
                                    projectName = projectName.Replace(".", "").Replace("exe", "");
                                }
                            }
                        }
                        catch
                        {
                            projectName = DateTime.Now.ToString("yyyyMMddHHmmss");
                        }
                        projectName = MacthProjectName(projectName);
                        ret = Path.Combine(ret, projectName);
                        if (!Directory.Exists(ret))
                        {
                            Directory.CreateDirectory(ret);
                        }
                    }
                }
                catch (Exception e1)
                {
                    tempPath = "";
                    LogMessager.WriteInfo("Create temp sessions exception:" + e1.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a per-serial session folder, "&lt;system temp&gt;\&lt;fixed
        /// folder&gt;\Sessions\&lt;serialNumber&gt;", creating each level in turn. If that fails,
        /// it falls back to "TempFiles" under GetLocalSaveTempPath. If the system temp path itself
        /// is unavailable, it uses "SyncFiles" there. An empty serialNumber makes Path.Combine
        /// return the Sessions folder.
        /// </summary>
        public static string GetProgramTempPath(string serialNumber)
        {
            string ret = "";
            string tempPath = "";
            try
            {
                tempPath = Path.GetTempPath();
            }
            catch (Exception e)
            {
                tempPath = "";
                LogMessager.WriteInfo("Path Get Temp Path Exception:" + e.Message);
            }
            if (!string.IsNullOrEmpty(tempPath))
            {
                try
                {
                    ret = Path.Combine(tempPath, "calriVio Temp");
                    if (!Directory.Exists(ret))
                    {
                        Directory.CreateDirectory(ret);
                    }
                    ret = Path.Combine(ret, "Sessions");
                    if (!Directory.Exists(ret))
                    {
                        Directory.CreateDirectory(ret);
                    }
                    ret = Path.Combine(ret, serialNumber);
                    if (!Directory.Exists(ret))
                    {
                        Directory.CreateDirectory(ret);
                    }
                }
                catch (Exception e1)
                {
                    ret = "";
                    LogMessager.WriteInfo("Create temp sessions exception:" + e1.Message);
                }
                if (string.IsNullOrEmpty(ret))
                {
                    ret = GetLocalSaveTempPath();
                    ret = Path.Combine(ret, "TempFiles");
                    if (!Directory.Exists(ret))
                    {
                        Directory.CreateDirectory(ret);
                    }
                }
            }
            else
            {
                ret = GetLocalSaveTempPath();
                ret = Path.Combine(ret, "SyncFiles");
                if (!Directory.Exists(ret))
                {
                    Directory.CreateDirectory(ret);
                }
            }
            return ret;
        }

        /// <summary>
        /// Reports whether the drive holding the path has at least 4 GiB free. Integer division
        /// truncates, so 4.9 GiB counts as 4 and passes, while 3.99 GiB counts as 3 and fails. An
        /// unreadable drive list or a drive that cannot be found yields true.
        /// </summary>
        private static bool CheckDrivesFreeSpace(string tempPath)
        {
            string rootName = Path.GetPathRoot(tempPath);
            DriveInfo[] driveInfoArr = null;
            try
            {
                driveInfoArr = DriveInfo.GetDrives();
            }
            catch
            {
                driveInfoArr = null;
            }
            if (driveInfoArr != null && driveInfoArr.Count() > 0)
            {
                var driveList = driveInfoArr.Where(d => !string.IsNullOrEmpty(d.Name) && d.Name.ToLower().StartsWith(rootName.ToLower()));
                if (driveList != null && driveList.Count() > 0)
                {
                    if (driveList.First().TotalFreeSpace / (1024 * 1024 * 1024) < 4)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Despite the name, returns the root of the first fixed-type drive, in GetDrives order,
        /// with more than 4 whole GiB free, not the drive with the most space. Removable and CD
        /// drives are excluded. Because the division truncates, a drive needs at least 5 GiB free.
        /// When none qualifies or the query throws, the supplied rootName is returned.
        /// </summary>
        private static string GetFreeSpaceMax(string rootName)
        {
            string freeDir = "";
            DriveInfo[] driveInfoArr = null;
            try
            {
                driveInfoArr = DriveInfo.GetDrives();
            }
            catch
            {
                driveInfoArr = null;
            }
            if (driveInfoArr != null && driveInfoArr.Count() > 0)
            {
                try
                {
                    // TotalFreeSpace throws on drives that are not ready. The surrounding catch
                    // turns that into the rootName fallback.
                    var driveList = driveInfoArr.Where(d => d.DriveType != DriveType.Removable && d.DriveType != DriveType.CDRom && d.TotalFreeSpace > 0);
                    if (driveList != null && driveList.Count() > 0)
                    {
                        var availableDriveInfo = driveList.ToList().Find(d => d.TotalFreeSpace / (1024 * 1024 * 1024) > 4);
                        if (availableDriveInfo != null)
                        {
                            freeDir = availableDriveInfo.RootDirectory.FullName;
                        }
                    }
                }
                catch
                {
                    freeDir = "";
                }
            }
            if (string.IsNullOrEmpty(freeDir))
            {
                freeDir = rootName;
            }
            return freeDir;
        }

        /// <summary>
        /// MD5 of a file's contents as 32 uppercase hex characters. The file is opened read-only
        /// and closed after hashing. A missing or locked file makes File.Open throw out of this
        /// method.
        /// </summary>
        public static string GetFileMd5(string path)
        {
            FileStream file = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            byte[] retVal = md5Provider.ComputeHash(file);
            md5Provider.Clear();
            string retStr = "";
            for (int i = 0; i < retVal.Length; i++)
            {
                // "X" drops leading zeros, so the padding keeps two digits per byte: 0x0A gives
                // "A", padded to "0A".
                retStr += retVal[i].ToString("X").PadLeft(2, '0');
            }
            file.Close();
            return retStr;
        }

        /// <summary>
        /// Same hex formatting for an in-memory buffer. A null or empty buffer returns "" instead
        /// of the hash of zero bytes.
        /// </summary>
        public static string GetFileMd5(byte[] fileByte)
        {
            if (fileByte == null || fileByte.Count() == 0)
            {
                return "";
            }
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            byte[] retVal = md5Provider.ComputeHash(fileByte);
            md5Provider.Clear();
            string retStr = "";
            for (int i = 0; i < retVal.Length; i++)
            {
                retStr += retVal[i].ToString("X").PadLeft(2, '0');
            }
            return retStr;
        }

        /// <summary>
        /// Normalises a project name against a fixed list of lowercase keys. The "_pro" variants
        /// map to the same folder name as their base key, so both editions share one data folder.
        /// Any other name is returned exactly as passed, untrimmed and with its casing unchanged.
        /// </summary>
        private static string MacthProjectName(string proName)
        {
            string retStr = "";
            switch (proName.Trim().ToLower())
            {
                case "phonetrans":
                case "phonetrans_pro":
                    retStr = "PhoneTrans";
                    break;
                case "podtrans":
                case "podtrans_pro":
                    retStr = "PodTrans";
                    break;
                case "anytrans":
                    retStr = "AnyTrans";
                    break;
                case "anytrans-chipversion":
                    retStr = "AnyTrans-Chip Version";
                    break;
                default:
                    retStr = proName;
                    break;
            }
            return retStr;
        }

        /// <summary>
        /// Lists local user names through NetUserEnum. The returned buffer is read as consecutive
        /// USER_INFO_0 records, advancing the pointer by the marshalled struct size each step, and
        /// then freed with NetApiBufferFree. When no entries come back, the buffer is not freed
        /// here and an empty list is returned.
        /// </summary>
        public static List<string> GetAllUsersOfSystem()
        {
            List<string> ret = new List<string>();
            int enumEntries = 0, totalEntries = 0, resumeHandle = 0;
            IntPtr bufPtr;
            //Structure to store output data
            int netUserEnumRetValue = Win32API.NetUserEnum(null, 0, 2, out bufPtr, -1, out enumEntries, out totalEntries, out resumeHandle);
            //If data exists
            if (enumEntries > 0)
            {
                //Define a structure to store user information
                Win32API.USER_INFO_0[] infoBuffer = new Win32API.USER_INFO_0[enumEntries];
                IntPtr currentPtr = bufPtr;
                for (int i = 0; i < enumEntries; i++)
                {
                    infoBuffer[i] = (Win32API.USER_INFO_0)Marshal.PtrToStructure(currentPtr, typeof(Win32API.USER_INFO_0));
                    currentPtr = (IntPtr)(currentPtr.ToInt64() + Marshal.SizeOf(typeof(Win32API.USER_INFO_0)));
                    ret.Add(infoBuffer[i].UserName);
                }
                Win32API.NetApiBufferFree(bufPtr);
            }
            return ret;
        }

        /// <summary>
        /// Reads the current user name into a 256-byte buffer and decodes it as ASCII, trimming NUL
        /// padding. Any non-ASCII byte decodes as '?'. The return value of GetUserName is not
        /// checked, so a failed call gives "".
        /// </summary>
        public static string GetCurrentUserOfSystemByAPI()
        {
            byte[] bytBuff = new byte[256];
            int[] nSize = new int[1];
            nSize[0] = 256;
            Win32API.GetUserName(bytBuff, nSize);
            string userName = Encoding.ASCII.GetString(bytBuff).Trim(new char[] { '\0' });
            return userName;
        }

        public static string GetCurrentUserOfSystem()
        {
            return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        }

        /// <summary>
        /// Picks a configured service address by index and makes sure it ends with "/". With two
        /// entries, index 2 returns "", and callers can use that empty value to stop iterating.
        /// Index 5, an empty entry or a missing list returns SoftwareInfo.DefCigPath instead.
        /// </summary>
        public static String GetServiceAddress(int addressCount)
        {
            string retStr = "";
            if (SoftwareInfo.CalrivioConfigList != null && SoftwareInfo.CalrivioConfigList.Count > 0)
            {
                if (addressCount == SoftwareInfo.CalrivioConfigList.Count)
                {
                    return "";
                }
                else if (addressCount < SoftwareInfo.CalrivioConfigList.Count)
                {
                    retStr = SoftwareInfo.CalrivioConfigList[addressCount];
                }
            }
            else
            {
                LogMessager.WriteInfo("Calrivio Config Path List Is Null.");
            }
            if (!string.IsNullOrEmpty(retStr))
            {
                if (!retStr.EndsWith("/"))
                {
                    retStr = retStr + "/";
                }
            }
            else
            {
                retStr = SoftwareInfo.DefCigPath;
            }
            return retStr;
        }

        /// <summary>
        /// Adjusts the current process's working-set limits. -1 lowers the maximum by one byte from
        /// its current value, and any other value sets it outright. The minimum is then lowered by
        /// one byte. Setting these limits makes Windows trim the working set. A forced garbage
        /// collection runs in finally whether or not the limits could be set.
        /// </summary>
        public static void SetMaxWorkingSpace(int maxWorking)
        {
            Process CurrentProcess = null;
            try
            {
                CurrentProcess = Process.GetCurrentProcess();

                if (maxWorking == -1)
                    CurrentProcess.MaxWorkingSet = CurrentProcess.MaxWorkingSet - 1;
                else
                    CurrentProcess.MaxWorkingSet = (IntPtr)maxWorking;

                CurrentProcess.MinWorkingSet = CurrentProcess.MinWorkingSet - 1;
            }
            catch (Exception ex)
            {
                LogMessager.WriteDebug(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Total size in bytes of the files directly in the folder plus those directly in each
        /// immediate sub-folder. Anything two or more levels deep is not counted. A missing folder
        /// gives 0.
        /// </summary>
        public static long GetDictoryContentSize(string Path)
        {
            long dirSize = 0;
            if (!Directory.Exists(Path))
            {
                return 0;
            }
            dirSize += GetFolderContentSize(Path);

            string[] subDir = Directory.GetDirectories(Path);
            if (subDir != null && subDir.Length > 0)
            {
                for (int i = 0; i < subDir.Length; i++)
                {
                    dirSize += GetFolderContentSize(subDir[i]);
                }
            }
            return dirSize;
        }

        /// <summary>
        /// Sums the lengths of the files directly in one folder, without recursion.
        /// </summary>
        private static long GetFolderContentSize(string Path)
        {
            long dirSize = 0;
            if (!Directory.Exists(Path))
            {
                return 0;
            }
            string[] fileNames = Directory.GetFiles(Path);
            if (fileNames != null && fileNames.Length > 0)
            {
                for (int i = 0; i < fileNames.Length; i++)
                {
                    FileInfo tempFile = new FileInfo(fileNames[i]);
                    dirSize += tempFile.Length;
                }
            }
            return dirSize;
        }

        /// <summary>
        /// Returns true only when the size is above 1024 MB and its GiB value is at least
        /// limitBackupSize. For example, 3 GiB against a limit of 2 gives true, while 900 MB gives
        /// false whatever the limit, even 0. decimalPoints does not affect the result.
        /// </summary>
        public static bool CheckBackupSizeOverLimit(long fileSizeBytes, int decimalPoints, int limitBackupSize)
        {
            double mbSize = fileSizeBytes / (1024.0 * 1024.0);
            double kbSize = fileSizeBytes / 1024.0;
            if (fileSizeBytes < (1024))
            {
                return false;
            }
            if (mbSize > 1024.0)
            {
                double gbSize = ((fileSizeBytes / 1024.0) / 1024.0) / 1024.0;
                if (gbSize < limitBackupSize)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Force-kills the backup processes by image name through Tools.RunCmd. Exceptions are
        /// swallowed, so this never throws to the caller.
        /// </summary>
        public static void StopCurrentBackup()
        {
            try
            {
                Tools.RunCmd("TASKKILL /F /IM calriVioBackUp.exe");
                Tools.RunCmd("TASKKILL /F /IM AppleMobileBackup.exe");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns "Caches\&lt;AccountName&gt;" under the application-data root, or
        /// "Caches\&lt;AccountName&gt;\&lt;cacheName&gt;" when a cache name is given, creating each
        /// level. An empty account name returns "" and nothing is created.
        /// </summary>
        public static string GetCacheUserPath(string AccountName, string cacheName)
        {
            if (string.IsNullOrEmpty(AccountName))
            {
                return "";
            }
            string userPath = Path.Combine(GetCachePath(), AccountName);
            if (!Directory.Exists(userPath))
            {
                Directory.CreateDirectory(userPath);
            }
            string cachePath = userPath;
            if (!string.IsNullOrEmpty(cacheName))
            {
                cachePath = Path.Combine(userPath, cacheName);
                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
            }
            return cachePath;
        }

        public static string GetCachePath()
        {
            string cachePath = Path.Combine(GetAPPDATAPath(), "Caches");
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }
            return cachePath;
        }

        /// <summary>
        /// "Configue\Login" under the application-data root, created in one call, since
        /// CreateDirectory also makes any missing parents.
        /// </summary>
        public static string GetUMSSettingConfigDir()
        {
            string loginFoder = Path.Combine(GetAPPDATAPath(), "Configue", "Login");
            if (!Directory.Exists(loginFoder))
            {
                Directory.CreateDirectory(loginFoder);
            }
            return loginFoder;
        }

        /// <summary>
        /// Sets the process-wide limit on concurrent HTTP connections per host. It applies to
        /// ServicePoint objects created afterwards. A value of zero or less makes the setter throw,
        /// which is logged as a warning.
        /// </summary>
        public static void SetDefaultConnectionLimit(int limit)
        {
            try
            {
                System.Net.ServicePointManager.DefaultConnectionLimit = limit;
                LogMessager.WriteInfo("Set Net DefaultConnectionLimit:" + limit.ToString());
            }
            catch (Exception e)
            {
                LogMessager.Write("Set Net DefaultConnectionLimit Exception:" + e.ToString(),
                    LogMessager.LogMessageType.Warn);
            }
        }

        /// <summary>
        /// Reads one property of the first Win32_OperatingSystem WMI instance, for example
        /// "Caption" or "Version". A property that is missing or null makes the indexer or ToString
        /// throw. That is logged as a warning, and "" is returned.
        /// </summary>
        public static string GetOSInfo(string key)
        {
            string retStr = "";
            try
            {
                using (System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_OperatingSystem"))
                {
                    System.Management.ManagementObjectCollection moc = mc.GetInstances();
                    if (moc != null)
                    {
                        foreach (System.Management.ManagementObject mo in moc)
                        {
                            try
                            {
                                retStr = mo[key].ToString();
                                break;
                            }
                            catch (Exception exp2)
                            {
                                LogMessager.Write(string.Format("GetOSInfo {0} Exception:{1}", key, exp2.ToString()), LogMessager.LogMessageType.Warn);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exp1)
            {
                LogMessager.Write(string.Format("GetOSInfo {0} Exception:{1}", key, exp1.ToString()), LogMessager.LogMessageType.Warn);
            }
            return retStr;
        }
    }
}
