/*
 * Builds store purchase links that carry tracking query parameters, and records the page a
 * purchase started from. The constructor, reached once through Instance, reads the product
 * version, fills the page-to-swid table and works out an OS tag. GetBuyURL chooses a swid code,
 * picks a base address from the current UI culture and appends the query from
 * GetURLTrackingParameters. That query reads back the URL_Swid just set, so swid selection must
 * come first. SetBuyURL ties this together for a page: it stores LastPageType, writes the tracing
 * label through SetTracing and keeps the finished link in the static LastBuyURL.
 */
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Utilities.Win32;

namespace Module.Base.Utilities
{
    public class URLManager
    {
        /// <summary>
        /// Base store addresses, one per language. GetBuyURL starts from the English one, swaps it
        /// when the culture matches a language token, then appends the query string.
        /// </summary>
        private const string _url_Buy_EN = "https://www.store-vendor.example/go/store.php";
        private const string _url_Buy_JP = "https://www.store-vendor-jp.example/go/store.php";
        private const string _url_Buy_DE = "https://www.store-vendor.example/de/go/store.php";
        private const string _url_Buy_FR = "https://www.store-vendor.example/fr/go/store.php";
        private const string _url_Buy_AR = "https://www.store-vendor.example/ar/go/store.php";
        private const string _url_Buy_ES = "https://www.store-vendor.example/es/go/store.php";
        private const string _url_Buy_IT = "https://www.store-vendor.example/it/go/store.php";
        private const string _url_Buy_PT = "https://www.store-vendor.example/br/go/store.php";
        private const string _url_Buy_KR = "https://www.store-vendor.example/kr/go/store.php";
        private const string _url_Buy_TW = "https://www.store-vendor.example/tw/go/store.php";
        private const string _url_Buy_NL = "https://www.store-vendor.example/nl/go/store.php";
        private const string _url_Buy_TR = "https://www.store-vendor.example/tr/go/store.php";

        private static URLManager uRLManager;
        private static object _lockInit = new object();
        public static URLManager Instance
        {
            get
            {
                if (uRLManager == null)
                {
                    // The instance is created lazily on first access. The second null check under
                    // the lock keeps racing threads from creating two instances, which would
                    // repeat the OS probe and the table build.
                    lock (_lockInit)
                    {
                        if (uRLManager == null)
                        {
                            uRLManager = new URLManager();
                        }
                    }
                }

                return uRLManager;
            }
        }

        /// <summary>
        /// Maps page type to swid code. GetBuyURL indexes it directly, so a page type missing here
        /// throws KeyNotFoundException unless isExpired or IsOverDevice supplies the code instead.
        /// </summary>
        private Dictionary<PageType, string> SwidDictionary;

        /// <summary>
        /// Set only by SetBuyURL; calling GetBuyURL alone leaves it unchanged.
        /// </summary>
        public PageType LastPageType { get; private set; }
        /// <summary>
        /// Sent as the v query value. The constructor sets it from the Product_Version_GA resource,
        /// and it stays writable afterwards.
        /// </summary>
        public string URL_Version { get; set; }
        /// <summary>
        /// Sent as the os value. InitOS replaces this win64 initializer during construction, for
        /// example with win64.10 or win32.7.
        /// </summary>
        public string URL_SystemOS { get; set; } = "win64";
        /// <summary>
        /// Sent as the source value. A null source yields an empty source= entry, because string
        /// concatenation treats null as empty.
        /// </summary>
        public string URL_Source { get; set; }
        /// <summary>
        /// Every GetBuyURL call overwrites this and GetURLTrackingParameters reads it, so it holds
        /// the code from the most recent call.
        /// </summary>
        public string URL_Swid { get; set; }
        public string URL_Sid { get; set; }

        /// <summary>
        /// 30天弹窗续费新增变量
        /// </summary>
        public static string LastBuyURL { get; set; }

        /// <summary>
        /// Runs once per process through Instance, so the resource lookup and OS probe happen here
        /// and not for each link.
        /// </summary>
        private URLManager()
        {
            URL_Version = ResourceManager.GetResourceValue("Product_Version_GA");
            InitTackingParameters();
        }


        private void InitTackingParameters()
        {
            InitSwid();
            InitOS();
        }

        private void InitSwid()
        {
            // Add throws on a repeated key, so every page type listed here must be a distinct enum
            // value, or construction of the singleton fails.
            SwidDictionary = new Dictionary<PageType, string>();
            SwidDictionary.Add(PageType.Activate, "00");
            SwidDictionary.Add(PageType.Activate_Recovery, "0001");
            SwidDictionary.Add(PageType.Activate_Extract, "0002");
            SwidDictionary.Add(PageType.Activate_Remove, "0003");
            SwidDictionary.Add(PageType.Activate_Bypass, "0004");
            SwidDictionary.Add(PageType.Activate_Fix, "0005");
            SwidDictionary.Add(PageType.Activate_Reinstall, "0006");
            SwidDictionary.Add(PageType.Activate_Clean, "0007");
            SwidDictionary.Add(PageType.Activate_Manager, "0009");

            SwidDictionary.Add(PageType.Recovery_Lock, "01");
            SwidDictionary.Add(PageType.Recovery_Activate, "0100");     // 功能列表页
            SwidDictionary.Add(PageType.Recovery_WhatsApp_ToPC, "010101");
            SwidDictionary.Add(PageType.Recovery_WhatsApp_ToDevice, "010102");
            SwidDictionary.Add(PageType.Recovery_DeviceData_Quick_ToPC, "010201");
            SwidDictionary.Add(PageType.Recovery_DeviceData_Quick_ToDevice, "010202");
            SwidDictionary.Add(PageType.Recovery_DeviceData_Deep_ToPC, "010301");
            SwidDictionary.Add(PageType.Recovery_DeviceData_Deep_ToDevice, "010302");
            SwidDictionary.Add(PageType.Recovery_SDCard_ToPC, "0104");

            SwidDictionary.Add(PageType.Extract_Lock, "02");
            SwidDictionary.Add(PageType.Extract_Activate, "0200");
            SwidDictionary.Add(PageType.Extract_BrokenDevice, "0201");
            SwidDictionary.Add(PageType.Extract_GoogleWhatsApp_ToPC, "020211");
            SwidDictionary.Add(PageType.Extract_GoogleWhatsApp_ToDevice, "020212");
            SwidDictionary.Add(PageType.Extract_GoogleBackup_ToPC, "020221");
            SwidDictionary.Add(PageType.Extract_GoogleBackup_ToDevice, "020222");
            SwidDictionary.Add(PageType.Extract_GoogleBackup_WiFi_View, "020223");
            SwidDictionary.Add(PageType.Extract_GoogleCloud_ToPC, "020231");
            SwidDictionary.Add(PageType.Extract_GoogleCloud_ToDevice, "020232");
            SwidDictionary.Add(PageType.Extract_SIMCard_ToPC, "020301");
            SwidDictionary.Add(PageType.Extract_SIMCard_ToDevice, "020302");

            SwidDictionary.Add(PageType.Remove_Lock, "03");
            SwidDictionary.Add(PageType.Remove_Activate, "0300");
            SwidDictionary.Add(PageType.Remove_Feature, "0301");

            SwidDictionary.Add(PageType.ByPass_Lock, "04");
            SwidDictionary.Add(PageType.ByPass_Activate, "0400");
            SwidDictionary.Add(PageType.ByPass_Feature, "0401");

            SwidDictionary.Add(PageType.Fix_Lock, "05");
            SwidDictionary.Add(PageType.Fix_Activate, "0500");
            SwidDictionary.Add(PageType.Fix_Feature, "0501");
            SwidDictionary.Add(PageType.ReinstallOS_Lock, "06");
            SwidDictionary.Add(PageType.ReinstallOS_Activate, "0600");
            SwidDictionary.Add(PageType.ReinstallOS_Upgrade, "0601");
            SwidDictionary.Add(PageType.ReinstallOS_Reinstall, "0602");

            SwidDictionary.Add(PageType.CleanSystem_Lock, "07");
            SwidDictionary.Add(PageType.CleanSystem_Activate, "0700");
            SwidDictionary.Add(PageType.CleanSystem_Feature, "0701");

            SwidDictionary.Add(PageType.Expired, "08");
            SwidDictionary.Add(PageType.DeviceManage_Lock, "09");
            SwidDictionary.Add(PageType.DeviceManage_Activate, "0900");
            SwidDictionary.Add(PageType.DeviceManage_Export, "0901");
            SwidDictionary.Add(PageType.DeviceManage_AddContent, "0902");
            SwidDictionary.Add(PageType.DeviceManage_Files, "0903");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory, "0904");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Photo, "090401");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Video, "090402");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Audio, "090403");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Message, "090404");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Ringtone, "090405");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Contact, "090406");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_CallLog, "090407");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Calendar, "090408");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Document, "090409");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Book, "090410");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_App, "090411");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Apk, "090412");
            SwidDictionary.Add(PageType.DeviceManage_ByCategory_Zip, "090413");
            SwidDictionary.Add(PageType.DeviceManage_AM_iPhoneToAndroid, "090501");
            SwidDictionary.Add(PageType.DeviceManage_AM_AndroidToAndroid, "090502");
            SwidDictionary.Add(PageType.DeviceManage_WM_iPhoneToAndroid, "090601");
            SwidDictionary.Add(PageType.DeviceManage_WM_AndroidToAndroid, "090602");
            SwidDictionary.Add(PageType.DeviceManage_WM_RestoreToDevice, "090603");
            SwidDictionary.Add(PageType.DeviceManage_WM_RestoreToPC, "090604");
            SwidDictionary.Add(PageType.DeviceManage_WM_RestoreBackupToDevice, "090605");
            // The BuyNow entries are looked up only when GetBuyURL gets a null isExpired and a
            // false IsOverDevice, as in SetBuyURL.
            SwidDictionary.Add(PageType.BuyNow, "001");

            SwidDictionary.Add(PageType.BuyNow_Recovery, "01001");
            SwidDictionary.Add(PageType.BuyNow_Extract, "02001");
            SwidDictionary.Add(PageType.BuyNow_Unlock, "03001");
            SwidDictionary.Add(PageType.BuyNow_Bypass, "04001");
            SwidDictionary.Add(PageType.BuyNow_Repair, "05001");
            SwidDictionary.Add(PageType.BuyNow_Reinstall, "06001");
            SwidDictionary.Add(PageType.BuyNow_Clean, "07001");
            SwidDictionary.Add(PageType.BuyNow_Manager, "09001");
        }

        private void InitOS()
        {
            // The GetOSInfo text is parsed below. Any text Version.TryParse rejects, including a
            // single number with no dot, leaves just win64 or win32.
            var sysVersion = WindowsTool.GetOSInfo("Version");
            // Bitness comes from the operating system, not the process, so a 32-bit process on
            // 64-bit Windows still reports win64.
            var osType = Environment.Is64BitOperatingSystem ? "win64" : "win32";

            Version ver;
            if (Version.TryParse(sysVersion,out ver))
            {
                var osVersion = "";
                // Only majors 6 and 10 get named release numbers; the nested switches turn minor
                // and build into the suffix.
                switch (ver.Major)
                {
                    // For major 6: 6.1 gives 7, 6.2 and 6.3 give 8, and any other minor keeps
                    // major.minor, such as 6.0.
                    case 6:
                        switch (ver.Minor)
                        {
                            case 1:
                                osVersion = "7";
                                break;
                            case 2:
                            case 3:
                                osVersion = "8";
                                break;
                            default:
                                osVersion = $"{ver.Major}.{ver.Minor}";
                                break;
                        }
                        break;
                    // Major 10 with minor 0 or 1 splits on build: 10.0.19045 gives 10 and
                    // 10.0.22631 gives 11. A two-part 10.0 has Build -1 and gives 10. Other minors
                    // keep major.minor.
                    case 10:
                        switch (ver.Minor)
                        {
                            case 0:
                            case 1:
                                // 10240是Win10第一个版本，22000是Win11第一个版本
                                if (ver.Build >= 22000)
                                {
                                    osVersion = "11";
                                }
                                else
                                {
                                    osVersion = "10";
                                }
                                break;
                            default:
                                osVersion = $"{ver.Major}.{ver.Minor}";
                                break;
                        }
                        break;
                    // Any other major keeps only the major, so 5.1.2600 gives 5.
                    default:
                        osVersion = $"{ver.Major}";
                        break;
                }
                // The number joins the bitness with a dot, so win64 plus 10 gives win64.10.
                osType += $".{osVersion}";
            }

            // Assigned even when parsing fails, so construction always replaces the win64
            // initializer with the detected bitness.
            URL_SystemOS = osType;
        }

        /// <summary>
        /// Updates LastPageType and the tracing label, then builds the link with isExpired left
        /// null, so the swid comes from the table.
        /// </summary>
        public void SetBuyURL(PageType pageType)
        {
            LastPageType = pageType;
            SetTracing(pageType);
            // The property is static, so one value is shared across the whole process rather than
            // kept per caller.
            LastBuyURL = GetBuyURL(pageType);
        }

        /// <summary>
        /// Builds the full purchase link for a page. pageType still drives the feature value even
        /// when the swid comes from isExpired or IsOverDevice. URL_Swid is left holding the chosen
        /// code.
        /// </summary>
        public string GetBuyURL(PageType pageType, bool? isExpired = null, bool IsOverDevice = false)
        {
            // A true isExpired wins over everything and gives 08, the same code as
            // PageType.Expired. Otherwise IsOverDevice gives 11, and a false isExpired alone gives
            // 10. The table is used only when isExpired is null and IsOverDevice is false. For
            // example (Recovery_Lock, false, true) gives 11, not 10.
            if (isExpired == true)
            {
                URL_Swid = "08";
            }
            else if (IsOverDevice)
            {
                URL_Swid = "11";
            }
            else if (isExpired == false)
            {
                URL_Swid = "10";
            }
            else
            {
                URL_Swid = SwidDictionary[pageType];
            }

            // The culture is lowercased and tested with Contains in the order below; the first hit
            // wins, and an unmatched culture keeps the English address. These are substring tests,
            // so region parts count too: ko-kr matches kr, zh-tw matches tw and pt-br matches pt.
            // es-ar reaches the ar test before es and gets _url_Buy_AR.
            var language = LanguageSwitchTool.Instance.Culture.ToLower();
            var url = _url_Buy_EN;
            if (language.Contains("ja"))
            {
                url = _url_Buy_JP;
            }
            else if (language.Contains("fr"))
            {
                url = _url_Buy_FR;
            }
            else if (language.Contains("de"))
            {
                url = _url_Buy_DE;
            }
            else if (language.Contains("ar"))
            {
                url = _url_Buy_AR;
            }
            else if (language.Contains("es"))
            {
                url = _url_Buy_ES;
            }
            else if (language.Contains("it"))
            {
                url = _url_Buy_IT;
            }
            else if (language.Contains("pt"))
            {
                url = _url_Buy_PT;
            }
            else if (language.Contains("kr"))
            {
                url = _url_Buy_KR;
            }
            else if (language.Contains("tw"))
            {
                url = _url_Buy_TW;
            }
            else if (language.Contains("nl"))
            {
                url = _url_Buy_NL;
            }
            else if (language.Contains("tr"))
            {
                url = _url_Buy_TR;
            }
            // The query is appended to whichever base address was chosen. It reads URL_Swid, which
            // was set at the top of this method.
            url = url + GetURLTrackingParameters(pageType);

            return url;
        }

        /// <summary>
        /// Builds the query string in a fixed order: product, feature when GetFeature returns one,
        /// os, v, source, swid. For example, Recovery_Lock on 64-bit Windows 10 with URL_Version
        /// 1.0 and URL_Source app gives
        /// ?product=dk&amp;feature=recover&amp;os=win64.10&amp;v=1.0&amp;source=app&amp;swid=01.
        /// </summary>
        private string GetURLTrackingParameters(PageType pageType)
        {
            var url = new StringBuilder();
            url.Append("?product=dk");

            var feature = GetFeature(pageType);
            // Activate, BuyNow, Expired and other page types with no feature leave the feature
            // pair out rather than sending it empty.
            if (!string.IsNullOrEmpty(feature))
            {
                url.Append("&feature=" + feature);
            }

            // os, v and source come from instance properties, so changing them after construction
            // affects every later link.
            url.Append("&os=" + URL_SystemOS);
            url.Append("&v=" + URL_Version);
            url.Append("&source=" + URL_Source);
            // Reads URL_Swid, which GetBuyURL sets just before calling here.
            url.Append("&swid=" + URL_Swid);

            return url.ToString();
        }

        /// <summary>
        /// Maps a page type to a feature name by its enum name prefix or by the matching Activate_
        /// and BuyNow_ members. The first matching branch wins, and no match gives an empty string.
        /// Renaming an enum member can change its prefix and so its feature. An alias reads as the
        /// shipped name declared before it.
        /// </summary>
        private string GetFeature(PageType pageType)
        {
            var feature = string.Empty;
            // Reflection finds the enum field whose value equals pageType and takes its name. A
            // value that matches no field gives an empty key, which can then match only the
            // explicit comparisons below.
            var key = typeof(PageType).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => pageType.Equals(f.GetValue(null)))?.Name ?? "";
            // Activate_ and BuyNow_ members need explicit checks because their names lack the
            // feature prefix. Activate_Recovery and BuyNow_Recovery both give recover, and
            // BuyNow_Unlock gives unlock like the Remove_ pages.
            if (key.StartsWith("Recovery_") || pageType == PageType.Activate_Recovery || pageType == PageType.BuyNow_Recovery)
            {
                feature = "recover";
            }
            else if (key.StartsWith("Extract_") || pageType == PageType.Activate_Extract || pageType == PageType.BuyNow_Extract)
            {
                feature = "extract";
            }
            else if (key.StartsWith("Remove_") || pageType == PageType.Activate_Remove || pageType == PageType.BuyNow_Unlock)
            {
                feature = "unlock";
            }
            else if (key.StartsWith("ByPass_") || pageType == PageType.Activate_Bypass || pageType == PageType.BuyNow_Bypass)
            {
                feature = "bypass";
            }
            else if (key.StartsWith("Fix_") || pageType == PageType.Activate_Fix || pageType == PageType.BuyNow_Repair)
            {
                // BuyNow_Repair pairs with the Fix_ pages and gives fix.
                feature = "fix";
            }
            else if (key.StartsWith("CleanSystem_") || pageType == PageType.Activate_Clean || pageType == PageType.BuyNow_Clean)
            {
                feature = "clean";
            }
            else if (key.StartsWith("ReinstallOS_") || pageType == PageType.Activate_Reinstall || pageType == PageType.BuyNow_Reinstall)
            {
                feature = "reinstall";
            }
            else if (key.StartsWith("DeviceManage_") || pageType == PageType.Activate_Manager || pageType == PageType.BuyNow_Manager)
            {
                feature = "manage";
            }
            else if (key == "FullToolKit")
            {
                // This is an exact name match, not a prefix test, and the value sent is spelled
                // FullToolkit with a lower-case k.
                feature = "FullToolkit";
            }

            return feature;
        }

        /// <summary>
        /// Static, so it can be called without the instance; SetBuyURL calls it before building the
        /// link. Each feature's pages get Lock-, HP- and Feature- labels, every Activate page
        /// shares HP, and DeviceManage sub pages get their own DM labels.
        /// </summary>
        public static void SetTracing(PageType pageType)
        {
            string tracing = "";
            // Page types with no case, such as Expired, BuyNow and every BuyNow_ member, leave the
            // label empty.
            switch (pageType)
            {
                case PageType.Activate:
                case PageType.Activate_Fix:
                case PageType.Activate_Clean:
                case PageType.Activate_Bypass:
                case PageType.Activate_Remove:
                case PageType.Activate_Extract:
                case PageType.Activate_Recovery:
                case PageType.Activate_Reinstall:
                case PageType.Activate_Manager:
                    // Activate and its eight Activate_ variants all share this one label.
                    tracing = "HP";
                    break;

                case PageType.Recovery_Lock:
                    tracing = "Lock-Recover";
                    break;
                case PageType.Recovery_Activate:
                    tracing = "HP-Recover";
                    break;
                case PageType.Recovery_WhatsApp_ToPC:
                case PageType.Recovery_WhatsApp_ToDevice:
                case PageType.Recovery_DeviceData_Quick_ToPC:
                case PageType.Recovery_DeviceData_Quick_ToDevice:
                case PageType.Recovery_DeviceData_Deep_ToPC:
                case PageType.Recovery_DeviceData_Deep_ToDevice:
                case PageType.Recovery_SDCard_ToPC:
                    tracing = "Feature-Recover";
                    break;

                case PageType.Extract_Lock:
                    tracing = "Lock-Extract";
                    break;
                case PageType.Extract_Activate:
                    tracing = "HP-Extract";
                    break;
                case PageType.Extract_BrokenDevice:
                case PageType.Extract_GoogleWhatsApp_ToPC:
                case PageType.Extract_GoogleWhatsApp_ToDevice:
                case PageType.Extract_GoogleBackup_ToPC:
                case PageType.Extract_GoogleBackup_ToDevice:
                case PageType.Extract_GoogleBackup_WiFi_View:
                case PageType.Extract_GoogleCloud_ToPC:
                case PageType.Extract_GoogleCloud_ToDevice:
                case PageType.Extract_SIMCard_ToPC:
                case PageType.Extract_SIMCard_ToDevice:
                    tracing = "Feature-Extract";
                    break;

                case PageType.Remove_Lock:
                    tracing = "Lock-Unlock";
                    break;
                case PageType.Remove_Activate:
                    tracing = "HP-Unlock";
                    break;
                case PageType.Remove_Feature:
                    tracing = "Feature-Unlock";
                    break;

                case PageType.ByPass_Lock:
                    tracing = "Lock-Bypass";
                    break;
                case PageType.ByPass_Activate:
                    tracing = "HP-Bypass";
                    break;
                case PageType.ByPass_Feature:
                    tracing = "Feature-Bypass";
                    break;

                case PageType.Fix_Lock:
                    tracing = "Lock-Repair";
                    break;
                case PageType.Fix_Activate:
                    tracing = "HP-Repair";
                    break;
                case PageType.Fix_Feature:
                    tracing = "Feature-Repair";
                    break;

                case PageType.ReinstallOS_Lock:
                    tracing = "Lock-Reinstall";
                    break;
                case PageType.ReinstallOS_Activate:
                    tracing = "HP-Reinstall";
                    break;
                // The Upgrade and Reinstall pages share one Feature-Reinstall label.
                case PageType.ReinstallOS_Upgrade:
                case PageType.ReinstallOS_Reinstall:
                    tracing = "Feature-Reinstall";
                    break;

                case PageType.CleanSystem_Lock:
                    tracing = "Lock-Clean";
                    break;
                case PageType.CleanSystem_Activate:
                    tracing = "HP-Clean";
                    break;
                case PageType.CleanSystem_Feature:
                    tracing = "Feature-Clean";
                    break;

                case PageType.DeviceManage_Lock:
                    tracing = "Lock-Manager";
                    break;
                // Export gets a DM label rather than Feature-Manager; only DeviceManage_ByCategory
                // maps to Feature-Manager.
                case PageType.DeviceManage_Export:
                    tracing = "DM Export Content";
                    break;
                case PageType.DeviceManage_Activate:
                    tracing = "HP-Manager";
                    break;
                case PageType.DeviceManage_ByCategory:
                    tracing = "Feature-Manager";
                    break;
                case PageType.DeviceManage_AddContent:
                    tracing = "DM Add Content";
                    break;
                case PageType.DeviceManage_Files:
                    tracing = "DM Files";
                    break;
                case PageType.DeviceManage_ByCategory_Photo:
                    tracing = "DM Photos";
                    break;
                case PageType.DeviceManage_ByCategory_Video:
                    tracing = "DM Videos";
                    break;
                case PageType.DeviceManage_ByCategory_Audio:
                    tracing = "DM Audio";
                    break;
                case PageType.DeviceManage_ByCategory_Message:
                    tracing = "DM Messages";
                    break;
                case PageType.DeviceManage_ByCategory_Ringtone:
                    tracing = "DM Ringtones";
                    break;
                case PageType.DeviceManage_ByCategory_Contact:
                    tracing = "DM Contacts";
                    break;
                case PageType.DeviceManage_ByCategory_CallLog:
                    tracing = "DM Call Log";
                    break;
                case PageType.DeviceManage_ByCategory_Calendar:
                    tracing = "DM Calendar";
                    break;
                case PageType.DeviceManage_ByCategory_Document:
                    tracing = "DM Document";
                    break;
                case PageType.DeviceManage_ByCategory_Book:
                    tracing = "DM Books";
                    break;
                case PageType.DeviceManage_ByCategory_App:
                    tracing = "DM Apps";
                    break;
                case PageType.DeviceManage_ByCategory_Apk:
                    tracing = "DM APK Files";
                    break;
                case PageType.DeviceManage_ByCategory_Zip:
                    tracing = "DM ZIP Files";
                    break;
                // Both mover directions share one label, and so do the WhatsApp transfer and
                // restore groups below.
                case PageType.DeviceManage_AM_iPhoneToAndroid:
                case PageType.DeviceManage_AM_AndroidToAndroid:
                    tracing = "DM Android Mover";
                    break;
                case PageType.DeviceManage_WM_iPhoneToAndroid:
                case PageType.DeviceManage_WM_AndroidToAndroid:
                    tracing = "DM WhatsApp Transfer";
                    break;
                case PageType.DeviceManage_WM_RestoreBackupToDevice:
                case PageType.DeviceManage_WM_RestoreToDevice:
                case PageType.DeviceManage_WM_RestoreToPC:
                    tracing = "DM WhatsApp Restore";
                    break;

            }
            // Written on every call, so an unmatched page type clears any earlier label to an
            // empty string.
            Core.Tracing.TracingUserAction.CD8 = tracing;
        }

    }
}
