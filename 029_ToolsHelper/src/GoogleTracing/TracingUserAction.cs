/*
 * Turns user actions into analytics events. Each public entry point takes a category, an action
 * and a label, turns underscores into spaces, and funnels into FinalCommonCreateAction or
 * FinalFreeUseCommonCreateAction. Those two map internal view names in the label to display names
 * and rewrite buy and register actions. They then build a dictionary with the keys ec, ea and el,
 * plus cd5 for buy events and cd6 for a free-use period, and hand it to GoogleDataManger. The
 * class is a singleton whose static name map is filled inside getInstence. SwitchCurrentPage is
 * shared state that callers set and that the gift-box, one-click and buy paths read.
 */
using System;
using System.Collections.Generic;
using ToolsHelper.GoogleTracing.Model;

using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace ToolsHelper.GoogleTracing
{
    public class TracingUserAction
    {
        private static readonly object syncLock = new object();
        /// <summary>
        /// volatile pairs with the double-checked lock in getInstence, so a thread reading the
        /// field outside the lock does not rely on a cached value.
        /// </summary>
        private static volatile TracingUserAction _instance = null;  
        private Msg machineCode;
        private Msg versionCode;
        private Msg applicationName;
        /// <summary>
        /// Static map from internal view or enum names to display names, filled by InitMap and read
        /// when labels are mapped and when BuyDimension picks cd5.
        /// </summary>
        private static Dictionary<string, string> _mmapEnmuToCorrectName;

        private string _softwareVersion = "";
        /// <summary>
        /// 用于统计那个页面弹出购买软件框
        /// </summary>
        private string _switchCurrentPage = "Device Manager";

        /// <summary>
        /// 区分商品版本
        /// </summary>
        public string SoftwareVersion
        {
            get { return _softwareVersion; }
            set { _softwareVersion = value; }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each key may appear only once here. Lookups
        /// are case-sensitive: "CallHistory" maps to "Call Log", but "callhistory" is not found and
        /// passes through unchanged.
        /// </summary>
        private static void InitMap()
        {
            _mmapEnmuToCorrectName = new Dictionary<string, string>();
            _mmapEnmuToCorrectName.Add("ContentToPC", "Content to PC");
            _mmapEnmuToCorrectName.Add("AddToDevice", "Add Content");
            _mmapEnmuToCorrectName.Add("ContentToDevice", "Content to Device");
            _mmapEnmuToCorrectName.Add("Clone", "Clone Device");
            _mmapEnmuToCorrectName.Add("FileManager", "My Files");
            _mmapEnmuToCorrectName.Add("AndroidView", "Device Manager");
            _mmapEnmuToCorrectName.Add("MoveToAndroidView", "Android Mover");
            _mmapEnmuToCorrectName.Add("DownLoadView", "Media Downloader");
            _mmapEnmuToCorrectName.Add("Music", "Music");
            _mmapEnmuToCorrectName.Add("Movies", "Movies");
            _mmapEnmuToCorrectName.Add("RingTones", "Ringtones");
            _mmapEnmuToCorrectName.Add("iBooks", "Books");
            _mmapEnmuToCorrectName.Add("PhotoLibrary", "Photo Library");
            _mmapEnmuToCorrectName.Add("Contacts", "Contacts");
            _mmapEnmuToCorrectName.Add("Message", "Messages");
            _mmapEnmuToCorrectName.Add("CallHistory", "Call Log");
            _mmapEnmuToCorrectName.Add("Calendar", "Calendar");
            _mmapEnmuToCorrectName.Add("Apps", "Apps");
        }

        private TracingUserAction()
        {

        }

        /// <summary>
        /// Double-checked locking. The outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from creating two instances. InitMap
        /// runs inside the lock right after construction.
        /// </summary>
        public static TracingUserAction getInstence()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new TracingUserAction();
                        InitMap();
                    }
                }
            }
            return _instance;
        }

        private NetworkInterface[] NetCardInfo()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
        }

        /// <summary>
        /// Appends the physical address of every interface whose status is Up, each followed by
        /// '|', then splits on '|'. The trailing separator leaves an empty last element: two up
        /// interfaces A and B give "A|B|" and the array {"A", "B", ""}. With none up, the result is
        /// {""}.
        /// </summary>
        private string[] GetMacString()
        {
            string machineCode = "";
            NetworkInterface[] MyNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface Ni in MyNetworkInterfaces)
            {
                if (Ni.OperationalStatus == OperationalStatus.Up)
                {
                    machineCode += Ni.GetPhysicalAddress().ToString() + "|";
                }
            }
            string[] machineCodeArray = machineCode.Split('|');
            return machineCodeArray;
        }

        /// <summary>
        /// Returns the first element of GetMacString, which is the address of the first Up
        /// interface in enumeration order. When none is up, the array holds only "" and the result
        /// is an empty string.
        /// </summary>
        private string GetPhysicalAddress()
        {
            string macCode = "";
            string[] macCodes = GetMacString();
            if (macCodes != null && macCodes.Length > 0)
            {
                macCode = macCodes[0];
            }
            return macCode;
        }

        /// <summary>
        /// Starts as "Device Manager", a display name rather than a key of the name map, so
        /// BuyDimension passes it through unchanged as cd5. A view name such as "FileManager" set
        /// by a caller maps to "My Files" instead.
        /// </summary>
        public string SwitchCurrentPage
        {
            get { return _switchCurrentPage; }
            set { _switchCurrentPage = value; }
        }

        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        public string GetComputerCpuID()
        {
            // Same query as CommonInfo.GetComputerCpuID: the trimmed VolumeSerialNumber of logical
            // disk C:, or an empty string on any exception.
            string strCPUID = "";
            try
            {
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                strCPUID = disk.Properties["VolumeSerialNumber"].Value.ToString().Trim();
            }
            catch
            {
                return "";
            }

            return strCPUID;
        }

        /// <summary>
        /// Converts both enum names to text with underscores turned into spaces, e.g.
        /// CategoryEnum.User_Manager_Server becomes "User Manager Server". The label and ukase pass
        /// through untouched.
        /// </summary>
        public void CreateActionToAnayticsLibrary(CategoryEnum category, EventAction action, string lable, bool ukase = false)
        {
            string eventCategory = category.ToString();
            string eventAction = action.ToString();
            if (!string.IsNullOrEmpty(eventCategory))
                eventCategory = eventCategory.ToString().Replace("_", " ");
            if (!string.IsNullOrEmpty(eventAction))
                eventAction = eventAction.ToString().Replace("_", " ");
            FinalCommonCreateAction(eventCategory, eventAction, lable, ukase);
        }

        /// <summary>
        /// Same underscore-to-space conversion as the EventAction overload, applied to video
        /// download action names.
        /// </summary>
        public void CreateActionToAnayticsLibrary(CategoryEnum category, VideoDownloadActionEnum action, string eventLable, bool ukase = false)
        {
            string eventCategory = category.ToString();
            string eventAction = action.ToString();
            if (!string.IsNullOrEmpty(eventCategory))
                eventCategory = eventCategory.ToString().Replace("_", " ");
            if (!string.IsNullOrEmpty(eventAction))
                eventAction = eventAction.ToString().Replace("_", " ");

            FinalCommonCreateAction(eventCategory, eventAction, eventLable, false);
        }

        /// <summary>
        /// Chooses the category from SwitchCurrentPage. "MoveToAndroidView" gives "Android Mover"
        /// and "DownLoadView" gives "Media Downloader". Any other value, including the default,
        /// gives "Device Manager". The action is always "Click".
        /// </summary>
        public void CreateActionToAnayticsLibraryGiftBox(string lable)
        {
            string cur = "";
            if (_switchCurrentPage == "MoveToAndroidView")
            {
                cur = "Android Mover";
            }
            else if (_switchCurrentPage == "DownLoadView")
            {
                cur = "Media Downloader";
            }
            else
            {
                cur = "Device Manager";
            }
            FinalCommonCreateAction(cur, "Click", lable, false);
        }

        /// <summary>
        /// Builds a "1 Click ..." action for the Clone, ContentToDevice, AddToDevice and
        /// ContentToPC pages. For any other page the action stays null; the string overload called
        /// below returns early on a null action, so no event is sent.
        /// </summary>
        public void CreateActionToAnayticsLibraryOneClick(CategoryEnum category,string eventLable)
        {
            string action = null;
            if (_switchCurrentPage == "Clone")
            {
                action = "1 Click Clone Device";
            }
            else if (_switchCurrentPage == "ContentToDevice")
            {
                action = "1 Click Content to Device";
            }
            else if (_switchCurrentPage == "AddToDevice")
            {
                action = "1 Click Add Content";
            }
            else if (_switchCurrentPage == "ContentToPC")
            {
                action = "1 Click Content to PC";
            }
            CreateActionToAnayticsLibrary(category, action, eventLable);
        }

        public void CreateActionToAnayticsLibrary(CategoryEnum category, EventAction action, 
            DetailOp detailOp, string actionParam, int eventLable)
        {
            CreateActionToAnayticsLibrary(category, action, detailOp, actionParam, eventLable.ToString());
        }

        /// <summary>
        /// Composes the action text from actionParam, the operation and the EventAction name. Add,
        /// Send_to_device, Send_to_Pc, Install and Uninstall keep the action name: actionParam
        /// "Music" with Send_to_Pc gives "Music Send to PC " followed by that name. Delete, Refresh
        /// and Settings drop the action name. Any other DetailOp leaves just the action name.
        /// </summary>
        public void CreateActionToAnayticsLibrary(CategoryEnum category, EventAction action,
            DetailOp detailOp, string actionParam, string eventLable)
        {
            string eventCategory = category.ToString();
            string eventAction = action.ToString();

            switch (detailOp)
            {
                case DetailOp.Add: eventAction = string.Format("{0} Add {1}", actionParam, eventAction); break;
                case DetailOp.Delete: eventAction = string.Format("{0} Delete", actionParam); break;
                case DetailOp.Refresh: eventAction = string.Format("{0} Refresh", actionParam); break;
                case DetailOp.Send_to_device: eventAction = string.Format("{0} Send to Device {1}", actionParam, eventAction); break;
                case DetailOp.Send_to_Pc: eventAction = string.Format("{0} Send to PC {1}", actionParam, eventAction); break;
                case DetailOp.Settings: eventAction = string.Format("{0} Settings", actionParam); break;
                case DetailOp.Install: eventAction = string.Format("{0} Install {1}", actionParam, eventAction); break;
                case DetailOp.Uninstall: eventAction = string.Format("{0} Uninstall {1}", actionParam, eventAction); break;
            }

            // Goes through the string overload, which turns underscores in the category name and
            // the composed action into spaces before the event is built.
            CreateActionToAnayticsLibrary(eventCategory, eventAction, eventLable);
        }

        /// <summary>
        /// The numeric label is sent as its decimal text, e.g. 3 becomes "3".
        /// </summary>
        public void CreateActionToAnayticsLibrary(CategoryEnum category,string action, int lable)
        {
            CreateActionToAnayticsLibrary(category, action, lable.ToString());
        }

        /// <summary>
        /// A null or empty action ends the call with nothing sent. Otherwise underscores in the
        /// category and action become spaces.
        /// </summary>
        public void CreateActionToAnayticsLibrary(CategoryEnum category,string action, string lable)
        {
            string eventCategory = category.ToString();
            if (string.IsNullOrEmpty(action))
            {
                return;
            }

            string eventAction = action.ToString();
            if (!string.IsNullOrEmpty(eventCategory))
                eventCategory = eventCategory.ToString().Replace("_", " ");
            if (!string.IsNullOrEmpty(eventAction))
                eventAction = eventAction.ToString().Replace("_", " ");
            FinalCommonCreateAction(eventCategory, eventAction, lable, false);
        }

        /// <summary>
        /// 将自动登录分开，目的在于不影响之前的google分析登录用户数
        /// </summary>
        /// <param name="freeUsePeriodStr">自动登录类型</param>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="lable"></param>
        public void CreateActionToAnayticsLibrary(string freeUsePeriodStr,CategoryEnum category, string action, string lable)
        {
            // Same checks as the (CategoryEnum, string, string) overload, but routes to
            // FinalFreeUseCommonCreateAction so freeUsePeriodStr can be attached as cd6.
            string eventCategory = category.ToString();
            if (string.IsNullOrEmpty(action))
            {
                return;
            }

            string eventAction = action.ToString();
            if (!string.IsNullOrEmpty(eventCategory))
                eventCategory = eventCategory.ToString().Replace("_", " ");
            if (!string.IsNullOrEmpty(eventAction))
                eventAction = eventAction.ToString().Replace("_", " ");
            FinalFreeUseCommonCreateAction(freeUsePeriodStr, eventCategory, eventAction, lable, false);
        }

        /// <summary>
        /// Entry point for a free-text category. A null or empty category is not rejected here, but
        /// FinalCommonCreateAction then sends nothing.
        /// </summary>
        public void CreateActionToAnayticsLibrary(string eventCategory, string action, string lable)
        {
            if (string.IsNullOrEmpty(action))
            {
                return;
            }

            string eventAction = action.ToString();
            if (!string.IsNullOrEmpty(eventCategory))
                eventCategory = eventCategory.ToString().Replace("_", " ");
            if (!string.IsNullOrEmpty(eventAction))
                eventAction = eventAction.ToString().Replace("_", " ");
            FinalCommonCreateAction(eventCategory, eventAction, lable, false);
        }

        /// <summary>
        /// eventCategory_1 takes precedence and replaces eventCategory whenever it is non-empty.
        /// "undefinition event" is used only when both are empty. Underscores become spaces before
        /// the four-argument overload runs.
        /// </summary>
        private void FinalCommonCreateAction(string eventCategory, string eventCategory_1, string eventAction, string eventLable, bool ukase = false)
        {
            string m_eventCategory = "undefinition event";
            if (!string.IsNullOrEmpty(eventCategory))
                m_eventCategory = eventCategory.ToString().Replace("_", " ");
            if (!string.IsNullOrEmpty(eventCategory_1))
                m_eventCategory = eventCategory_1.ToString().Replace("_", " ");
            FinalCommonCreateAction(m_eventCategory, eventAction, eventLable, ukase);
        }

        /// <summary>
        /// Sets cd5 to where the purchase was triggered: a fixed activation label for "ClickBuy",
        /// otherwise the display name of SwitchCurrentPage when the map has it, else
        /// SwitchCurrentPage as it is. Both callers pass a freshly created dictionary, so this Add
        /// cannot collide with an existing key.
        /// </summary>
        private void BuyDimension(Dictionary<string,string> parameters,string eventAction)
        {
            string bmCustomDimenison = "";
            if (eventAction == "ClickBuy")
            {
                bmCustomDimenison = "AnyDroid Activation";
            }
            else if (_mmapEnmuToCorrectName.ContainsKey(SwitchCurrentPage))
            {
                bmCustomDimenison = _mmapEnmuToCorrectName[SwitchCurrentPage];
            }
            else
            {
                bmCustomDimenison = SwitchCurrentPage;
            }
            parameters.Add("cd5", bmCustomDimenison);
        }

        /// <summary>
        /// Order matters here. The label is mapped through the name map first. BuyDimension then
        /// reads the action before it is overwritten, because its ClickBuy test needs the
        /// unmodified value. Example: action "Buy" with label "en" yields cd5 from
        /// SwitchCurrentPage, a fixed buy action and the label "Software language: en". "Register"
        /// with "OK" yields the label "Registration result: OK".
        /// </summary>
        private void FinalCommonCreateAction(string eventCategory, string eventAction, string eventLable, bool ukase = false)
        {
            if (eventLable != null && _mmapEnmuToCorrectName.ContainsKey(eventLable))
            {
                eventLable = _mmapEnmuToCorrectName[eventLable];
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (eventAction == "Buy" || eventAction == "ClickBuy")
            {
                BuyDimension(parameters, eventAction);
                eventAction = "Click to buy AnyDroid";
                eventLable = string.Format("Software language: {0}", eventLable);
            }else if (eventAction == "Register")
            {
                eventAction = "Click to register AnyDroid";
                eventLable = string.Format("Registration result: {0}", eventLable);
            }
            // With an empty category nothing is sent, even if BuyDimension already added cd5.
            if (!string.IsNullOrEmpty(eventCategory))
            {
                parameters.Add("ec", eventCategory);
                parameters.Add("ea", eventAction);
                if (!string.IsNullOrEmpty(eventLable))
                {
                    parameters.Add("el", eventLable);
                }
                else//2014.8.13  此方法，es，el为空，会报错。
                {
                    parameters.Add("el", " ");
                }

                // ukase is passed on unchanged together with the finished parameter set.
                GoogleDataManger.CreateInstance().SendMessageToGoogleAnalytics(parameters, ukase);
            }
        }

        public void CreateUMSActionToAnayticsLibrary(UMSEventAction action, string eventLable, bool ukase = false)
        {
            // The category is fixed to the text of CategoryEnum.User_Manager_Server, "User Manager
            // Server"; only the action and label vary.
            string eventCategory = CategoryEnum.User_Manager_Server.ToString().Replace("_", " ");

            string eventAction = action.ToString();
            if (!string.IsNullOrEmpty(eventAction))
                eventAction = eventAction.ToString().Replace("_", " ");
            FinalCommonCreateAction(eventCategory, eventAction, eventLable, false);
        }

        /// <summary>
        /// Uses the same label mapping and buy/register rewrites as FinalCommonCreateAction, and
        /// also adds cd6 when freeUsePeriodStr is non-empty.
        /// </summary>
        private void FinalFreeUseCommonCreateAction(string freeUsePeriodStr,string eventCategory, string eventAction, string eventLable, bool ukase = false)
        {
            if (eventLable != null && _mmapEnmuToCorrectName.ContainsKey(eventLable))
            {
                eventLable = _mmapEnmuToCorrectName[eventLable];
            }
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (eventAction == "Buy" || eventAction == "ClickBuy")
            {
                BuyDimension(parameters,eventAction);
                eventAction = "Click to buy AnyDroid";
                eventLable = string.Format("Software language: {0}", eventLable);
            }
            else if (eventAction == "Register")
            {
                eventAction = "Click to register AnyDroid";
                eventLable = string.Format("Registration result: {0}", eventLable);
            }
            if (!string.IsNullOrEmpty(eventCategory) && !string.IsNullOrEmpty(eventCategory))
            {
                parameters.Add("ec", eventCategory);
                parameters.Add("ea", eventAction);
                if (!string.IsNullOrEmpty(eventLable))
                {
                    parameters.Add("el", eventLable);
                }
                else//2014.8.13  此方法，es，el为空，会报错。
                {
                    parameters.Add("el", " ");
                }
                if (!string.IsNullOrEmpty(freeUsePeriodStr))
                {
                    parameters.Add("cd6", freeUsePeriodStr);
                }
            }

            GoogleDataManger.CreateInstance().SendMessageToGoogleAnalytics(parameters, ukase);
        }

        public static string _umsSuccessLab
        {
            get { return "Successfully"; }
        }

        /// <summary>
        /// string.Format template with two placeholders, for a license and a type.
        /// </summary>
        public static string _umsAutoRegisterLab{
            get{
                return "License: {0}; Type: {1}";
            }
        }

        /// <summary>
        /// string.Format template with placeholders for a failure reason and an error code.
        /// </summary>
        public static string _umsFailLab {
            get { return "Failed Reason: {0}; ErrorCode: {1}"; }
        }
    }
}
