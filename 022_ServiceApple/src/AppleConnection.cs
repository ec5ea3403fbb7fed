/*
 * Wires the process to the Apple device layer once. ConnectAppleDevice checks for a 64-bit process
 * and OS, then asks AppleComponent whether the Apple driver components are present. If they are
 * missing it raises EInstallAppleDriverAsync; otherwise it copies the component paths into
 * SoftwareInfo, subscribes to the connector and listener events, and starts listening. Device
 * events then come back through the private handlers: created devices are looked up by serial and
 * added to AppleDeviceManager, and disconnects remove them. Passcode, trust, failure, DFU and
 * recovery notifications are re-raised as this class's own events on the instance shared through
 * Instance.
 */
namespace Service.Apple
{
    using System;
    using System.Threading.Tasks;


    /// <summary>
    /// 苹果设备连接器
    /// 当苹果设备连接时,会通过设备连接组件看返回的信息并创建IPod类
    /// 但在创建前需要判断驱动是否被安装
    /// 若不安装,会触发安装驱动的事件;若已安装,会正常加载IPod
    /// </summary>
    public class AppleConnection
    {
        private const bool IsSupport32BitSystem = false; // 是否支持32位系统

        #region Singleton

        /// <summary>
        /// Guards only the creation of the single instance.
        /// </summary>
        private static readonly object _lockInit = new object(); // 单例锁(Singleton Lock)
        /// <summary>
        /// Serializes ConnectAppleDevice so that the setup in InitConnection runs on one thread at
        /// a time.
        /// </summary>
        private static readonly object _lockInitConnection = new object(); // 初始化锁(Initialize Lock)

        /// <summary>
        /// Created lazily on the first read of Instance.
        /// </summary>
        private static AppleConnection _instance; // 实例对象(Singleton Object)

        #endregion


        /// <summary>
        /// 驱动未发现外部操作，用于跳转安装驱动页面
        /// </summary>
        public event Action EInstallAppleDriverAsync;

        /// <summary>
        /// Raised with the error code the listener reports when a device service fails to open.
        /// </summary>
        public event Action<int> EServiceFailed;

        /// <summary>
        /// Raised with the listener's message when a device connection fails.
        /// </summary>
        public event Action<string> EConnectFailed;

        /// <summary>
        /// Handlers receive the device serial number and return whether to continue. With several
        /// subscribers only the last return value counts, and with none the answer is false.
        /// </summary>
        public event Func<string, bool> EInputPasscode;

        /// <summary>
        /// Same contract as EInputPasscode, used when the device asks for trust instead of a
        /// passcode.
        /// </summary>
        public event Func<string, bool> ETrustDevice;

        public event Action<IntPtr, bool> EDFUModeDeviceChanged;

        public event Action<IntPtr, bool> ERecoveryModeDeviceChanged;

        /// <summary>
        /// 检查组件是否可用，就算系统是64位也不一定可用(不支持的Windows)
        /// </summary>
        public bool IsNeedInstallDriver { get; private set; } = false; // 是否需要安装驱动(Whether need install driver)

        /// <summary>
        /// ConnectAppleDevice does nothing unless the process is 64-bit.
        /// </summary>
        public static bool IsSupportAppleConnection
        {
            get
            {
                return Environment.Is64BitProcess;
            }
        }

        /// <summary>
        /// Set only after the driver check passes and before the listeners are attached. A missing
        /// driver therefore leaves it false, and a later ConnectAppleDevice call checks again.
        /// </summary>
        private bool isExcueted = false; // 是否执行过操作(Whether Excuted)

        #region Constructor

        /// <summary>
        /// Private, so the only instance comes from Instance.
        /// </summary>
        private AppleConnection()
        {
           
        }

        #endregion

        #region Singleton

        /// <summary>
        /// 实例对象(Singleton Object)
        /// </summary>
        public static AppleConnection Instance
        {
            get
            {
                // Double-checked: the unlocked test skips the lock once the instance exists. The
                // second test inside the lock stops two threads that both saw null from creating
                // two instances.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppleConnection();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region Implements


        /// <summary>
        /// 连接苹果设备
        /// </summary>
        /// <param name="mainWindowHandle"></param>
        public void ConnectAppleDevice(IntPtr mainWindowHandle)
        {
            if (!IsSupportAppleConnection)
                return;

            // Cheap check before taking the lock. It is repeated inside because another thread may
            // have finished setup while this one waited.
            if (isExcueted)
                return;

            lock (_lockInitConnection)
            {
                if (isExcueted)
                    return;

                // 可能会等待一段时间
                this.InitConnection(mainWindowHandle);
            }
        }

        /// <summary>
        /// Runs under _lockInitConnection and ends early on a 32-bit OS or when the driver check
        /// fails. Otherwise it does the one-time setup, where the paths are stored and the handlers
        /// attached before listening begins.
        /// </summary>
        private void InitConnection(IntPtr handle)
        {
            if (!Environment.Is64BitOperatingSystem)
                return;

            // This result is only written to the trace; the branch below calls Check again.
            bool r = MConnection.Apple.AppleComponent.Instance.Check();
            System.Diagnostics.Trace.TraceInformation($"check apple component available: {r}");


            GarviVo.CPod.CIPodConnect ipc = GarviVo.CPod.CIPodConnect.GetInstance();
            if (!MConnection.Apple.AppleComponent.Instance.Check())
            {
                this.IsNeedInstallDriver = true;
                // The install event is raised on a thread-pool task so its handler cannot block
                // the caller. The return then skips setting isExcueted.
                System.Threading.Tasks.Task.Run(new Action(() => { this.EInstallAppleDriverAsync?.Invoke(); }));
                return;
            }

            this.IsNeedInstallDriver = false;

            // set to true
            if (this.isExcueted)
                return;

            this.isExcueted = true;

            // 执行后续连接苹果设备操作
            MConnection.Apple.Component.ComponentBase component = MConnection.Apple.AppleComponent.Instance.Component;
            // The component locations are copied into SoftwareInfo before any listening starts.
            ToolsHelper.RegisterInfo.SoftwareInfo s = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            s.CoreFoundationDevicePath = component.CoreFoundationFolder; // ApplecoreFoundation folder pathDir
            s.AirTrafficHostDllPath = component.AirTrafficHostPath; // AirTrafficHost.dll file path
            s.iTunesMobileDeviceDllPath = component.iTunesMobileDevicePath; // 某苹果组件COM文件
            s.AthSetupPath = component.ATHPath; // Apple服务组件
            ToolsHelper.RegisterInfo.SoftwareInfo.CalrivioDevicePath = component.MobileDeviceLogPath;

            // Handlers are attached before listening starts so that devices already connected,
            // which ConnectedAllZenteVan reports, are not missed.
            ipc.OnZenteVanConnected += this.Zentevan_OnZenteVanConnected;
            ipc.OnZenteVanDisconnected += this.Zentevan_OnZenteVanDisconnected;
            ipc.OnZenteVanCreatedFinished += this.Zentevan_OnZenteVanCreatedFinished; // 创建完成
            ipc.NeedCreateXMLEvent += this.Zentevan_NeedCreateXMLEvent;

            // These are static events on the listener; isExcueted keeps them from being subscribed
            // more than once.
            IPhoneConnector.IPhoneConnectionListener.FailToConnect += this.IPhoneConnectionListener_FailToConnect;
            IPhoneConnector.IPhoneConnectionListener.OpenServiceFaildEvent += this.IPhoneConnectionListener_OpenServiceFaildEvent;
            IPhoneConnector.IPhoneConnectionListener.IPhoneNeedInputPasscodeEvent += this.IPhoneConnectionListener_IPhoneNeedInputPasscodeEvent;

            IPhoneConnector.IPhoneConnectionListener.EventDFUModeChanged += this.IPhoneConnectionListener_EventDFUModeChanged;
            IPhoneConnector.IPhoneConnectionListener.EventRecoveryModeChanged += this.IPhoneConnectionListener_EventRecoveryModeChanged;

            // 监听设备状态
            ipc.ListenForDeviceChanges(handle);
            // 开始监听
            ipc.StartListen();
            // 连接已有设备
            ipc.ConnectedAllZenteVan(GarviVo.ZenteVanLoadAction.All);
        }

        private void IPhoneConnectionListener_EventRecoveryModeChanged(IntPtr arg1, bool arg2)
        {
            this.ERecoveryModeDeviceChanged?.Invoke(arg1, arg2);
        }

        private void IPhoneConnectionListener_EventDFUModeChanged(IntPtr arg1, bool arg2)
        {
            this.EDFUModeDeviceChanged?.Invoke(arg1, arg2);
        }

        /// <summary>
        /// IsInputPass picks the passcode prompt over the trust prompt, and the subscriber's answer
        /// is written back through isContinue. A null device leaves isContinue as it was.
        /// </summary>
        private void IPhoneConnectionListener_IPhoneNeedInputPasscodeEvent(ref bool isContinue, IPhoneConnector.IPhone iPhone)
        {
            if (iPhone == null)
                return;

            // 显示输入页面
            if (iPhone.IsInputPass)
            {
                if (this.EInputPasscode != null)
                {
                    isContinue = this.EInputPasscode(iPhone.SerialNumber);
                }
                else
                {
                    isContinue = false;
                }
            }
            else
            {
                if (this.ETrustDevice != null)
                {
                    isContinue = this.ETrustDevice(iPhone.SerialNumber);
                }
                else
                {
                    isContinue = false;
                }
            }
        }

        private void IPhoneConnectionListener_OpenServiceFaildEvent(int errorCode)
        {
            this.EServiceFailed?.Invoke(errorCode);
        }

        private void IPhoneConnectionListener_FailToConnect(string errMsg)
        {
            this.EConnectFailed?.Invoke(errMsg);
        }

        /// <summary>
        /// Leaves RunHelperExe unchanged.
        /// </summary>
        private void Zentevan_NeedCreateXMLEvent(ref bool RunHelperExe)
        {
        }

        // 将设备交由设备管理器管理
        private void Zentevan_OnZenteVanCreatedFinished(string serialnumber)
        {
            // Empty serials are ignored. A serial the manager holds no device for is also skipped
            // rather than added.
            if (string.IsNullOrEmpty(serialnumber))
                return;

            GarviVo.ZenteVan zentevan = GarviVo.CPod.CIPodManager.getInstence().GetCIPodByKey(serialnumber);
            if (zentevan == null)
                return;

            // add into device manager
            AppleDeviceManager.Instance.AddDevice(zentevan);
        }

        // 苹果设备断开连接
        private void Zentevan_OnZenteVanDisconnected(object sender, EventArgs e)
        {
            // The sender is treated as the serial number; a sender that is not a string is passed
            // on as null.
            AppleDeviceManager.Instance.RemoveDevice(sender as string);
        }

        // 苹果设备连接
        private void Zentevan_OnZenteVanConnected(object sender, EventArgs e)
        {

        }

        // 是否处理苹果设备连接事件
        public static void ChangeHandleAppleConnectEvent(bool isHandle)
        {
            // Only sets the listener's static flag, so it takes effect whether or not
            // ConnectAppleDevice has run.
            IPhoneConnector.IPhoneConnectionListener.IsHandleAppleConnectEvent = isHandle;
        }



        #endregion
    }
}
