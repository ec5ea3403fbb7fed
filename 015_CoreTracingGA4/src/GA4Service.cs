/*
 * Records named analytics events from the host application and turns each into a single-event GA
 * payload for GA4Core to send. Until GA4Core.IsCanSubmitGA is set, which SetTraceParameter does,
 * events wait in WaitList while one background thread polls every 500 ms and then drains them in
 * FIFO order. After that, events skip the queue and are built right away. Each payload takes its
 * context from the singleton's properties and from the optional AdditionalParameterCallBack at the
 * moment it is built. The OS label is computed once, when the singleton is constructed.
 */
using Core.Tracing.GA4.Model;
using Core.Tracing.GA4.Utilities;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Core.Tracing.GA4
{
    public class GA4Service
    {
        /// <summary>
        /// Used only to build the default CollectUrl query string.
        /// </summary>
        internal const string _measurementId = "YOUR_MEASUREMENT_ID";
        internal const string _appKey = "YOUR_API_SECRET";
        /// <summary>
        /// Sent as client_id in every payload OnSubmit builds.
        /// </summary>
        internal const string _webClientID = "dk_Windwos";

        /// <summary>
        /// The Measurement Protocol endpoint; the id and secret go in the query string, not the
        /// body. The app setting "GA4CollectUrl" points it at another server.
        /// </summary>
        public static string CollectUrl { get; set; } = System.Configuration.ConfigurationManager.AppSettings["GA4CollectUrl"]
            ?? $"https://www.google-analytics.com/mp/collect?measurement_id={_measurementId}&api_secret={_appKey}";

        /// <summary>
        /// Created lazily by Instance under _lockInit with a double check, so concurrent first
        /// calls share one object.
        /// </summary>
        static GA4Service _instance;
        static object _lockInit = new object();

        /// <summary>
        /// Stays null until SetTraceParameter runs; OnSubmit sends it as user_id.
        /// </summary>
        string machineID;
        /// <summary>
        /// True while a thread started by WaitSubmit owns the draining of WaitList; it is read
        /// without the lock first so that most calls avoid locking.
        /// </summary>
        bool _isSubmiting = false;

        /// <summary>
        /// 平台
        /// </summary>
        public string TrackSource { get; set; }
        /// <summary>
        /// Sent as soft_trackversion; set by SetTraceParameter.
        /// </summary>
        public string TraceVersion { get; set; }

        /// <summary>
        /// Sent as currentModule; SetCDParameter fills it from cd2.
        /// </summary>
        public string CurrentModule { get; set; }

        public string DetailPageSource { get; set; }

        public string HarassLocation { get; set; }

        /// <summary>
        /// Computed once in the constructor by GetOS and never refreshed.
        /// </summary>
        public string OSVersion { get; private set; }

        public string MachineID
        {
            get { return machineID; }
        }

        //额外的参数 通过回调方式获取
        public event Func<GA4AdditionalParameter> AdditionalParameterCallBack;

        /// <summary>
        /// GetOS may query WMI, so the first access to Instance can block for the length of that
        /// query.
        /// </summary>
        private GA4Service()
        {
            OSVersion = GetOS();
        }

        public static GA4Service Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new GA4Service();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 打点
        /// </summary>
        /// <param name="name">事件名</param>
        /// <param name="action">事件动作</param>
        /// <param name="label">事件标签</param>
        public static void Tracing(string name, string action, string label)
        {
            //空格 会导致数据丢失一半
            if (name.Contains(" "))
            {
                // For example, "Page View" becomes "Page_View" before it is queued or sent.
                name = name.Replace(" ", "_");
            }

            Instance.WaitSubmit(name, action, label);
        }

        /// <summary>
        /// Holds the arguments of events traced before submission is allowed; only the drain thread
        /// started in WaitSubmit dequeues from it.
        /// </summary>
        private ConcurrentQueue<WaitSubmitModel> WaitList =
            new ConcurrentQueue<WaitSubmitModel>();
        private object _lockSubmit = new object();

        private void WaitSubmit(string c, string a, string l)
        {
            if (!Core.Tracing.GA4.Utilities.GA4Core.Instance.IsCanSubmitGA)
            {
                // The arguments are stored raw; the payload is built later, so it picks up
                // property values from drain time, not from trace time.
                var model = new WaitSubmitModel { Category = c, Action = a, Lable = l };
                WaitList.Enqueue(model);

                if (_isSubmiting)
                    return;

                lock (_lockSubmit)
                {
                    if (_isSubmiting)
                        return;
                    // Only the caller that flips the flag goes on to start the drain thread; the
                    // others return with their event already queued.
                    _isSubmiting = true;
                }

                // Sleeps in 500 ms steps until SetTraceParameter allows submission, then sends
                // each queued event through OnSubmit until the queue is empty.
                var th = new Thread(() =>
                {
                    //等待初始化完成
                    while (!Core.Tracing.GA4.Utilities.GA4Core.Instance.IsCanSubmitGA)
                    {
                        Thread.Sleep(500);
                    }

                    while (true)
                    {
                        WaitSubmitModel model;
                        if (WaitList.TryDequeue(out model))
                        {
                            OnSubmit(model.Category, model.Action, model.Lable);
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Resetting the flag lets a later early event start a new drain thread.
                    _isSubmiting = false;
                });

                th.Start();
                return;
            }

            // Submission is already allowed, so the event is built and handed on at once.
            OnSubmit(c, a, l);
        }

        private void OnSubmit(string name, string action, string lable)
        {
            // Each call produces its own payload holding exactly one event.
            var model_GA = new GA() { WebClientID = _webClientID, UserID = Instance.MachineID };

            // With several handlers subscribed, a multicast Func returns only the last handler's
            // result; with none, or a null result, defaults are used and language is sent as null.
            var p = Instance.AdditionalParameterCallBack?.Invoke();
            if (p == null)
                p = new GA4AdditionalParameter();

            // The ambient properties are read from the singleton at this point, so a later
            // SetCDParameter call changes only the events built after it.
            var parameter = new GAEventParmeter()
            {
                eventAction = action,
                eventLable = lable,

                currentModule = Instance.CurrentModule,
                detailPageSource = Instance.DetailPageSource,
                harassLocation = Instance.HarassLocation,

                TrackSource = Instance.TrackSource,
                traceVersion = Instance.TraceVersion,
                system = Instance.OSVersion,
                language = p.Language
            };

            var model = new GAEvent() { EventCategory = name, Parmeter = parameter };

            // The three device fields are overwritten only by non-empty values; otherwise they
            // keep the model's default "".
            if (!string.IsNullOrEmpty(p.AndroidVersion))
                model.Parmeter.androidVersion = p.AndroidVersion;

            if (!string.IsNullOrEmpty(p.AndroidModel))
                model.Parmeter.androidModel = p.AndroidModel;

            if (!string.IsNullOrEmpty(p.DeviceBrand))
                model.Parmeter.deviceBrand = p.DeviceBrand;

            model_GA.Events.Add(model);

            // The hand-off runs on a thread-pool task, so GA4Core's first construction, which
            // loads the JSON assembly, does not run on the tracing caller's thread.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Core.Tracing.GA4.Utilities.GA4Core.Instance.CommitGA(model_GA);
            });
        }

        //获取操作系统值
        private static string GetOS()
        {
            // For example, Major 6 and Minor 1 give "6.1".
            var ver = Environment.OSVersion.Version.Major + "."
                    + Environment.OSVersion.Version.Minor;

            // When the reported version is 6.2, the Version read from WMI decides the label
            // instead.
            if (ver == "6.2")
            {
                //在VS中运行以及AnyCPU会显示6.2
                //https://stackoverflow.com/questions/14407578/what-could-be-causing-my-windows-environment-version-number-to-be-6-2-instead-o
                ver = GetOSInfo("Version");
                // For example, WMI "10.0.22621" parses with Major 10 and Build 22621 ≥ 22000, so
                // ver becomes "11.0"; "10.0.19045" gives "10.0".
                if (Version.TryParse(ver, out Version v) && v.Major == 10)
                {
                    //从22000开始win11
                    if (v.Build >= 22000)
                        ver = "11.0";
                    else
                        ver = "10.0";
                }
            }

            string osname = "";
            // Any other string passes through. WMI "6.3.9600" yields "Windows6.3.9600", and a
            // failed WMI read ("") yields "Windows".
            switch (ver)
            {
                case "5.0": osname = "Windows2000"; break;
                case "5.1": osname = "WindowsXP"; break;
                case "5.2": osname = "Windows2003"; break;
                case "6.0": osname = "WindowsVista"; break;
                case "6.1": osname = "Windows7"; break;
                case "6.2": osname = "Windows8"; break;
                case "10.0": osname = "Windows10"; break;
                case "11.0": osname = "Windows11"; break;
                default: osname = "Windows" + ver; break;
            }

            // Example: "11.0" on a 64-bit OS returns "Windows11_64".
            return osname + (Environment.Is64BitOperatingSystem ? "_64" : "_32");
        }
        //通过wmi获取操作系统信息
        private static string GetOSInfo(string key)
        {
            // Returned unchanged when WMI throws, has no instances, or the property read fails.
            string ret = "";

            try
            {
                ManagementClass mos = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc = mos.GetInstances();
                if (moc != null)
                {
                    foreach (ManagementObject mo in moc)
                    {
                        try
                        {
                            ret = mo[key].ToString();
                            // Only the first Win32_OperatingSystem instance is read.
                            break;
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError($"GetOSInfo {key} Exception:{ex.ToString()}");
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"GetOSInfo {key} Exception:{ex.ToString()}");
            }

            return ret;
        }

        //设置环境参数
        public void SetTraceParameter(string traceVersion, string trackSource, string machineID)
        {
            // machineID is assigned before IsCanSubmitGA is set, so events drained after the flag
            // flips carry the user id; setting the flag releases the polling threads in both
            // GA4Service and GA4Core.
            TrackSource = trackSource;
            TraceVersion = traceVersion;
            this.machineID = machineID;

            //初始化变量
            Core.Tracing.GA4.Utilities.GA4Core.Instance.IsCanSubmitGA = true;
        }

        public void SetCDParameter(string cd2, string cd7, string cd8)
        {
            // cd2, cd7 and cd8 become currentModule, detailPage and harassLocation in later
            // payloads.
            CurrentModule = cd2;
            DetailPageSource = cd7;
            HarassLocation = cd8;
        }
    }

    /// <summary>
    /// Holds the raw Tracing arguments while an event waits in WaitList; Lable carries the label.
    /// </summary>
    class WaitSubmitModel
    {
        public string Category { get; set; }
        public string Action { get; set; }
        public string Lable { get; set; }
    }
}
