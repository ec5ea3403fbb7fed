/*
 * Wizard dialog that walks the user through getting a USB-connected Android device ready for a
 * WhatsApp operation tied to one Google account. The steps are: device connected and unlocked, the
 * on-screen Google account matches, WhatsApp installed and new enough, and WhatsApp logged in with
 * the expected account. The googleWhatsAppStep field holds the current step. Each Next press runs
 * GetWhatsappKey on a worker thread, and it either closes the dialog with OK, shows an alert and
 * stays on the step, or moves to another step through one of the *UI methods, which rewrite Title,
 * Tip, Waring and GuideImage. Handlers on the AndroidConnect singleton keep the device fields
 * current; they are added on open and removed on close.
 */
using Service.Google.Model;
using calriVio.Service.WhatsAppTransfer.BuildData;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.ViewModel;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.Enums.Control;
using ConfirmWindow = Project.Enums.Control.ConfirmWindow;
using Service.Android.Connection;
using Service.Android.Device;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Utilities;
using Utilities.ThreadInvoke;
using Utilities.Extensions;
using Utilities.UnitConversion;
using Resource.Utilities;
using System.IO;
using System.Diagnostics;

namespace Module.Base.ViewModel.DialogWindow
{
    /// <summary>
    /// 备份Google账户下WhatsAPP聊天记录的Viewmodel
    /// </summary>
    public class WhatsAppEncrytViewModel : DialogWindowBase
    {
        //窗口类型true为单窗口false为多窗口
        private bool flag;
        /// <summary>
        /// The state GetWhatsappKey switches on. initData resets it to CONNECT_DEVICE, and only
        /// InstalledNeedLoginUI, CheckLoginedAccountUI and CheckNotInstallOrLowVersionUI move it
        /// anywhere else.
        /// </summary>
        private GoogleWhatsAppStep googleWhatsAppStep = GoogleWhatsAppStep.CONNECT_DEVICE;

        /// <summary>
        /// GetWhatsappKey creates it on first use with the SerialNumber current at that moment. It
        /// is never rebuilt, so it keeps that serial for the life of this view model.
        /// </summary>
        private BuildGoogleWhatsAppFromUSB buildGoogleWhatsAppFromUSB = null;

        //是否为修复功能
        private bool _IsReinstall = false;
        //当前Google账户
        private InfoModel CurrentWhatsAppAccount;

        #region AndroidConnect
        private AndroidConnect connection;
        //当前连接端信息
        protected AdbDevice _currentDevice;

        #region 前台计数
        /// <summary>
        /// The four counters only go up and are written to the trace as errors. Nothing resets them
        /// while the dialog is open.
        /// </summary>
        private int google_play_install_count = 0;//谷歌商店下载WhatsApp计数
        private int login_restore_count = 0;//WhatsApp登录计数
        private int login_same_account_count = 0;//WhatsApp相同账户计数
        private int same_google_count = 0;//Google账户相同计数
        #endregion


        //连接动画
        private object animationControl;
        public object AnimationControl
        {
            get { return animationControl; }
            set { SetProperty(ref animationControl, value); }
        }


        //连接图片
        private ImageSource _deviceImg;
        public ImageSource DeviceImg
        {
            get { return _deviceImg; }
            set { SetProperty(ref _deviceImg, value); }
        }

        //连接标题
        private string _connectTitle;
        public string ConnectTitle
        {
            get { return _connectTitle; }
            set { SetProperty(ref _connectTitle, value); }
        }

        //内容更新
        private string contentNext;
        public string ContentNext
        {
            get { return contentNext; }
            set { SetProperty(ref contentNext, value); }
        }

        #endregion

        #region AndroidDisconnect

        //断开连接标题
        private string _disconnectTitle;
        public string DisconnectTitle
        {
            get { return _disconnectTitle; }
            set { SetProperty(ref _disconnectTitle, value); }
        }

        //连接成功标示
        private bool _IsConnection;
        public bool IsConnection
        {
            get { return _IsConnection; }
            set { SetProperty(ref _IsConnection, value); }
        }

        //是否开始备份聊天记录标示
        private bool _IsStartEncryted;
        public bool IsStartEncryted
        {
            get { return _IsStartEncryted; }
            set { SetProperty(ref _IsStartEncryted, value); }
        }

        //断开连接提示
        private string _DisConnectTip;
        public string DisConnectTip
        {
            get { return _DisConnectTip; }
            set { SetProperty(ref _DisConnectTip, value); }
        }
        #endregion

        /// <summary>
        /// 重连　Button
        /// </summary>
        public DelegateCommand NextCommand { get; }


        private bool _IsChecking;//检查是否符合清理要求标准,备份前需先检测，也可以禁止备份切换按钮
        public bool IsChecking
        {
            get { return _IsChecking; }
            set { SetProperty(ref _IsChecking, value); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private string _tip;
        public string Tip
        {
            get { return _tip; }
            set { SetProperty(ref _tip, value); }
        }

        private string _warning;
        public string Waring
        {
            get { return _warning; }
            set { SetProperty(ref _warning, value); }
        }

        private string _deviceInfo;
        public string DeviceInfo
        {
            get { return _deviceInfo; }
            set { SetProperty(ref _deviceInfo, value); }
        }

        //指导图片
        private ImageSource _guideImage;
        public ImageSource GuideImage
        {
            get { return _guideImage; }
            set { SetProperty(ref _guideImage, value); }
        }

        /// <summary>
        /// AndroidIp acts as the connected flag for OnCommandStart: an empty value makes Start do
        /// nothing. The disconnect handler clears it, and connect events and DialogOpened fill it.
        /// </summary>
        private string AndroidIp = "";
        private string AndroidName = "";
        private string SerialNumber = "";

        private string CurrentGoogleBackupPath = "";

        public DelegateCommand<object> CommandGuide { get; }

        public DelegateCommand CommandStart { get; }

        public WhatsAppEncrytViewModel()
        {
            NextCommand = new DelegateCommand(OnNext);
            CommandStart = new DelegateCommand(OnCommandStart);
            CommandGuide = new DelegateCommand<object>(OnCommandGuide);
        }

        private void OnNext()
        {
            // IsChecking is set on the calling thread before the background work starts, so the UI
            // can block further presses. The worker clears it once GetWhatsappKey returns.
            IsChecking = true;
            FunctionInvoke.InvokeByThread(() =>
            {
                GetWhatsappKey();
                IsChecking = false;
            });
        }

        private void OnCommandGuide(object obj)
        {
            // The command parameter is matched as a string. "Help" and any other value, including
            // null, do nothing.
            switch (obj?.ToString())
            {
                case "Debug":
                    OpenDialogWindow(DialogWindowName.WhatsApp_UsbDebug_Window_View);
                    break;
                case "MTP":
                    OpenDialogWindow(DialogWindowName.Android_ChangeMesageApp);
                    break;
                case "Help":
                    break;
            }
        }

        private void OnCommandStart()
        {
            // Start has no effect until a device has reported an IP.
            if(string.IsNullOrEmpty(AndroidIp) )
            {
                return;
            }
            IsStartEncryted = true;
            // Start always shows the install screen as if WhatsApp were missing and sets the step
            // to NOT_INSTALL. The first Next press after Start therefore goes through the install
            // branch, not the lock-screen and Google-account checks of CONNECT_DEVICE.
            CheckNotInstallOrLowVersionUI(WhatsAppInstallType.NotExisted);
        }

        /// <summary>
        /// UI传来的数据
        /// </summary>
        /// <param name="parameters"></param>
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            //注入传来的参数
            CurrentWhatsAppAccount = parameters.GetValue<InfoModel>(DialogWindowParameter.WhatsApp_Account.ToString());
            // Takes the backup path from the passed account; GetWhatsappKey later derives a
            // directory from it.
            CurrentGoogleBackupPath = CurrentWhatsAppAccount.BackupPath;
            // Handlers are added before the device check below, so a device that connects from
            // here on also reaches this view model.
            RegistEvent();

            initData();
            AnimationControl = new Base.View.Animation.AnimationNotConnectView();
            connection = AndroidConnect.Instance;
            // A device that is already attached when the dialog opens is handled here directly,
            // not through DeviceConnectedEvent.
            if (connection.IsHasDevice)
            {
                // When several devices are attached, only the first device (GetDeviceId) is used,
                // and it is looked up as a serial number.
                _currentDevice = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(connection.GetDeviceId);
                DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Connected");

                AndroidIp = _currentDevice.IP;
                SerialNumber = _currentDevice.SerialNumber;
                AndroidName = _currentDevice.DeviceInfo.deviceName;
                SetDeviceInfo();
                IsConnection = true;
            }
        }

        public override void DialogClosed()
        {
            base.DialogClosed();
            // Removes the AndroidConnect handlers so the singleton stops calling into a closed
            // dialog.
            UnregistEvent();
            
        }

        private void SetDeviceInfo()
        {

            // The connected title is always updated with the device name. DeviceInfo is only
            // updated when an SDCARD storage entry exists.
            ConnectTitle = GetResourceValue("Guide_AndroidConnected_Title").Format(_currentDevice.DeviceInfo.deviceName);
            var storage = _currentDevice.DeviceInfo.storageDataList?
                .FirstOrDefault(t => t.storageKind == "SDCARD");
            if (storage == null)
                return;
            UnitType type = UnitType.MB;
            // type starts as MB and is passed by reference, so GetStorageStandard can change both
            // the number and the unit it returns. The text is the scaled total followed by the
            // final unit name.
            string size = string.Format("{0} {1}", UnitTool.GetStorageStandard(storage.totalSize, ref type), type);
            // Used space is total minus available, formatted by UnitTool on its own.
            string used = UnitTool.GetFileSizeString(storage.totalSize - storage.available);

            // The resource string takes the Android version, the used size and the total size, in
            // that order.
            DeviceInfo = GetResourceValue("Guide_AndroidConnected_Info").Format(
                    _currentDevice.DeviceInfo?.androidVersion,
                    used,
                    size);
        }

        private void initData()
        {
            GuideImage = GetImageSourceValue($"SocialManager_Google_WhatsApp_GooglePlay_{LanguageSwitchTool.GetServerAcceptLanguage()}");//指导图片
            Title = GetResourceValue("");
            Tip = GetResourceValue("");
            DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Disconnect");

            ConnectTitle = GetResourceValue("Guide_AndroidConnected_Title");
            ContentNext = GetResourceValue("Button_Start");

            DisconnectTitle = GetResourceValue("Guide_AndroidNotConnect_Title");
            // Reopening the dialog always starts the flow again from the device-connect step.
            googleWhatsAppStep = GoogleWhatsAppStep.CONNECT_DEVICE;
        }

        /// <summary>
        /// 备份聊天记录事件   其所有备份时的不同情况
        /// </summary>
        private void GetWhatsappKey()
        {
            //获取备份目录的父目录
            string batFilePath = "";
            batFilePath = Path.GetDirectoryName(CurrentGoogleBackupPath);

            // The device helper is created once and reused by every later step.
            if (buildGoogleWhatsAppFromUSB == null)
            {
                buildGoogleWhatsAppFromUSB = new BuildGoogleWhatsAppFromUSB(SerialNumber);
            }

            string screenGoogleAccount;
            WhatsAppInstallType whatsAppInstallStatus;

            // Each call handles exactly one step and returns. Branches that only show an alert
            // leave the step unchanged, so the next press repeats the same check.
            switch (googleWhatsAppStep)
            {
                //连接手机步骤判定下一次流程
                case GoogleWhatsAppStep.CONNECT_DEVICE:
                    // A locked screen stops the step before anything else is read from the device;
                    // the step stays CONNECT_DEVICE.
                    if (buildGoogleWhatsAppFromUSB.GetIsLockScreen() == true)
                    {
                        OpenConfirmationWindow(GetResourceValue("GoogleWhatsapp_UnlockAndroidDevice"), ConfirmWindow.ConfirmWindowButtonType.Ok);
                        return;
                    }

                    //获取屏幕Google账户，判定Google账户是否一致
                    screenGoogleAccount = buildGoogleWhatsAppFromUSB.GetScreenGoogleAccount();
                    // The stored Google account must equal the on-screen account exactly (Equals
                    // is ordinal and case-sensitive). On a mismatch the counter rises, an alert is
                    // shown and the step does not change.
                    if (CurrentWhatsAppAccount.GoogleAccount.Equals(screenGoogleAccount) == false)
                    {
                        same_google_count += 1;
                        Trace.TraceError("Check Google Account Error Count {0}", same_google_count);
                        OpenConfirmationWindow(GetResourceValue("GoogleWhatsapp_VerifyEmialAccount_Not_Same_Alert"), ConfirmWindow.ConfirmWindowButtonType.Ok);
                        return;
                    }

                    //判定WhatsApp是否安装并符合版本
                    whatsAppInstallStatus = buildGoogleWhatsAppFromUSB.CheckWhatsAppInstalled();
                    //1、判定WhatsApp是否登录
                    if (whatsAppInstallStatus == WhatsAppInstallType.OnlyWhatsApp)
                    {
                        //1-1、判断WhatsApp是否已经登录
                        //1-1-1 WhatsApp已经登录,判断账户是否一致，一致则结束，不一致则提示[是否继续验证手机账户]
                        if (buildGoogleWhatsAppFromUSB.CheckWhatsAppIsLogin())
                        {
                            // CheckLoginedCheckAccountUI also returns false when the screen is
                            // locked. In that case the unlock alert is shown and the step still
                            // moves to the account-check screen.
                            if (!CheckLoginedCheckAccountUI())
                            {
                                CheckLoginedAccountUI();//提示用户是否要继续备份
                                return;
                            }
                            // All checks passed, so the wizard ends with OK.
                            CloseDialog(true);
                        }
                        //1-1-2 WhatsApp未登录,提示用户登录账户
                        else
                        {
                            InstalledNeedLoginUI();
                        }
                    }
                    //1-2、WhatsApp未安装，推送界面：请在谷歌商店下载WhatsApp并安装完成后，点击重试
                    else
                    {
                        // CheckNotInstallOrLowVersionUI maps NotExisted to NOT_INSTALL and every
                        // other status to LOW_VERSION.
                        CheckNotInstallOrLowVersionUI(whatsAppInstallStatus);
                    }
                    break;
                //该步骤主要是当之前UI提示，没有WhataApp且版本过低时，提示用户安装WhataApp后进行如下判定操作
                case GoogleWhatsAppStep.NOT_INSTALL:
                case GoogleWhatsAppStep.LOW_VERSION:
                    // The counter rises on every pass through this step, including the pass that
                    // finds WhatsApp installed.
                    google_play_install_count += 1;
                    Trace.TraceError("Check Google Play Version Install Error Count {0}", google_play_install_count);
                    whatsAppInstallStatus = buildGoogleWhatsAppFromUSB.CheckWhatsAppInstalled();
                    //1、判定WhatsApp是否安装且符合版本,[若未安装，则不动作]
                    if (whatsAppInstallStatus == WhatsAppInstallType.OnlyWhatsApp)
                    {
                        //1-1、判断WhatsApp是否已经登录
                        //1-1-1 WhatsApp已经登录,判断账户是否一致，一致则结束，不一致则提示[是否继续验证手机账户]
                        if (buildGoogleWhatsAppFromUSB.CheckWhatsAppIsLogin())
                        {
                            if (!CheckLoginedCheckAccountUI())
                            {
                                CheckLoginedAccountUI();//提示用户是否要继续备份
                                return;
                            }
                            CloseDialog(true);
                        }
                        //1-1-2 WhatsApp未登录,提示用户登录账户
                        else
                        {
                            InstalledNeedLoginUI();
                        }
                    }
                    else
                    {
                        // The app is still missing or outdated, so only an alert is shown. The
                        // step stays as it is, so the user can install and press again.
                        string content = string.Format(GetResourceValue("GoogleWhatsapp_NotExist_AlertTitle"), AndroidName);
                        //2、判定WhatsApp是否安装及版本是否过低;[若未安装，推送安装提示界面，点击Retry按钮]
                        if (whatsAppInstallStatus == WhatsAppInstallType.LowVersion)
                        {
                            // A low version replaces the not-installed message; any other status
                            // keeps the text that names the device.
                            content = GetResourceValue("GoogleWhatsapp_VersionLow_AlertTitle");
                        }
                        OpenConfirmationWindow(content, ConfirmWindow.ConfirmWindowButtonType.Ok);
                    }
                    break;
                //该步骤主要是当之前UI提示，未登录WhataApp或版本过低时，提示用户操作后进行如下判定操作
                case GoogleWhatsAppStep.INSTALLED_NEED_LOGIN:
                    login_restore_count += 1;
                    Trace.TraceError("Check WhatsApp Login Error Count {0}", login_restore_count);
                    // Only the login state is checked here. A logged-in app then goes through the
                    // same account comparison as the other steps.
                    if (buildGoogleWhatsAppFromUSB.CheckWhatsAppIsLogin())
                    {
                        //3-1 WhatsApp已经登录,判断账户是否一致，一致则结束，不一致则提示[是否继续验证手机账户]
                        if (!CheckLoginedCheckAccountUI())
                        {
                            CheckLoginedAccountUI();//提示用户是否要继续备份
                            return;
                        }
                        CloseDialog(true);
                    }
                    else
                    {
                        //3-2 WhatsApp未登录,提示用户账户未登录,请下载安装并登录后，再进行操作
                        string content = string.Format(GetResourceValue("GoogleWhatsAppLogin_AlertTitle"), CurrentWhatsAppAccount.name);
                        OpenConfirmationWindow(content, ConfirmWindow.ConfirmWindowButtonType.Ok);
                    }
                    break;
                case GoogleWhatsAppStep.INSTALLED_LOGINED_CHECK_ACCOUNT:
                    login_same_account_count += 1;
                    Trace.TraceError("Check WhatsApp Account Same Error Count {0}", login_same_account_count);
                    //4 判定WhatsApp账户是否一致
                    if (!CheckLoginedCheckAccountUI())
                    {
                        //4-2 WhatsApp账户不一致，提示用户是账户验证未通过还是非验证账户页面
                        string resultAccount = buildGoogleWhatsAppFromUSB.GetScreenWhatsAppAccount(CurrentWhatsAppAccount.GoogleAccount);//实际渠道处理账户
                        // "ACCOUNT_FAILED" selects the wrong-account alert. Any other value
                        // selects the alert saying the expected page is not on screen.
                        string content = GetResourceValue((resultAccount.Equals("ACCOUNT_FAILED") ? "GoogleWhatsapp_VerifyAccount_Not_SameAccount_Alert" : "GoogleWhatsapp_VerifyAccount_Not_SpecifiedPage_Alert"));
                        OpenConfirmationWindow(content, ConfirmWindow.ConfirmWindowButtonType.Ok);
                    }
                    else
                    {
                        CloseDialog(true);
                    }
                    break;
                // Any other step value does nothing, so the button press has no effect.
                default:
                    break;
            }
        }

        /// <summary>
        /// 主要功能：1、查看屏幕内容并匹配当前账户名 2、提示界面UI修改
        /// </summary>
        private bool CheckLoginedCheckAccountUI()
        {

            // The locked-screen case is reported as a failed match, after the unlock alert.
            if (buildGoogleWhatsAppFromUSB.GetIsLockScreen() == true)
            {
                OpenConfirmationWindow(GetResourceValue("GoogleWhatsapp_UnlockAndroidDevice"), ConfirmWindow.ConfirmWindowButtonType.Ok);
                return false;
            }
            else
            {
                string screenWhatsAppAccount = buildGoogleWhatsAppFromUSB.GetScreenWhatsAppAccount(CurrentWhatsAppAccount.name);//实际渠道账户
                // The screen lookup receives the expected name, and the result must equal that
                // name exactly for the account to count as the same.
                return (CurrentWhatsAppAccount.name.Equals(screenWhatsAppAccount) == true);
            }
        }

        /// <summary>
        /// 已安装但未登录的提示界面UI更新
        /// </summary>
        private void InstalledNeedLoginUI()
        {
            Title = string.Format(GetResourceValue("GoogleWhatsAppLogin_Title"), CurrentWhatsAppAccount.name);
            // Tip and Waring are cleared so text from an earlier screen does not stay visible on
            // the login screen.
            Tip = "";
            Waring = "";
            GuideImage = GetImageSourceValue($"SocialManager_Google_WhatsApp_Restore_{LanguageSwitchTool.GetServerAcceptLanguage()}");
            googleWhatsAppStep = GoogleWhatsAppStep.INSTALLED_NEED_LOGIN;
        }

        /// <summary>
        /// 已登录但账户不一致的提示界面UI更新
        /// </summary>
        private void CheckLoginedAccountUI()
        {
            Title = string.Format(GetResourceValue("GoogleWhatsapp_VerifyAccount_Title"), CurrentWhatsAppAccount.name);
            Tip = string.Format(GetResourceValue("GoogleWhatsapp_VerifyAccount_Description"), CurrentWhatsAppAccount.name);
            Waring = string.Format(GetResourceValue("GoogleWhatsapp_VerifyAccount_Note"), CurrentWhatsAppAccount.name);
            GuideImage = GetImageSourceValue($"SocialManager_WhatsApp_Account_Check_{LanguageSwitchTool.GetServerAcceptLanguage()}");
            // From here on, each Next press only repeats the account comparison in the
            // INSTALLED_LOGINED_CHECK_ACCOUNT branch.
            googleWhatsAppStep = GoogleWhatsAppStep.INSTALLED_LOGINED_CHECK_ACCOUNT;
        }

        /// <summary>
        /// 未安装/版本过低的提示界面UI更新
        /// </summary>
        /// <param name="whatsAppInstallType">WhatsApp安装类型(未安装/版本过低</param>
        private void CheckNotInstallOrLowVersionUI(WhatsAppInstallType whatsAppInstallType)
        {
            Title = string.Format(GetResourceValue("GoogleWhatsapp_Install_Title"), AndroidName);
            // Only NotExisted selects the first description. OnlyWhatsApp, LowVersion or any other
            // value selects the second one and, below, the LOW_VERSION step.
            Tip = GetResourceValue((whatsAppInstallType == WhatsAppInstallType.NotExisted ? "GoogleWhatsapp_Install_Description1" : "GoogleWhatsapp_Install_Description2"));
            Waring = "";
            GuideImage = GetImageSourceValue($"SocialManager_Google_WhatsApp_GooglePlay_{LanguageSwitchTool.GetServerAcceptLanguage()}");
            googleWhatsAppStep = (whatsAppInstallType == WhatsAppInstallType.NotExisted ? GoogleWhatsAppStep.NOT_INSTALL : GoogleWhatsAppStep.LOW_VERSION);
        }

        /// <summary>
        /// 注册界面的事件
        /// </summary>
        private void RegistEvent()
        {
            // Works on the singleton directly, so it does not depend on the connection field that
            // DialogOpened sets afterwards.
            var connection = AndroidConnect.Instance;
            connection.DeviceConnectingEvent += Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent += Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectedEvent += Connection_DeviceConnectedEvent;
            connection.DeviceDisconnectedEvent += Connection_DeviceDisconnectedEvent;
            // Resets the disconnected tip each time the handlers are added, clearing any message
            // left from a previous session.
            DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Tip");
        }

        /// <summary>
        /// 注销界面的事件
        /// </summary>
        private void UnregistEvent()
        {
            // Must remove the same four handlers that RegistEvent adds.
            var connection = AndroidConnect.Instance;
            connection.DeviceConnectingEvent -= Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent -= Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectedEvent -= Connection_DeviceConnectedEvent;
            connection.DeviceDisconnectedEvent -= Connection_DeviceDisconnectedEvent;
        }

        //1、设备正在连接
        private bool Connection_DeviceConnectingEvent(AdbDevice arg)
        {
            DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Connecting");
            // Always reports true to the connection code that raises the event.
            return true;
        }

        //2、设备连接回调
        private void Connection_DeviceConnectingMessageEvent(ConnectMessageType arg1, AdbDevice arg2)
        {
            // Every connecting message overwrites the device identity fields, even message types
            // that leave the tip unchanged. A device without DeviceInfo sets AndroidName to null.
            AndroidName = arg2.DeviceInfo?.deviceName;
            AndroidIp = arg2.IP;
            SerialNumber = arg2.SerialNumber;
            switch (arg1)
            {
                // Only the install and launch stages change the tip; every other stage keeps the
                // previous tip.
                case ConnectMessageType.InstallingApk:
                    DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Install_App");
                    break;
                case ConnectMessageType.StartupApp:
                    DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Lauch_App");
                    break;
                default:
                    break;
            }
        }

        //3、设备连接成功
        private void Connection_DeviceConnectedEvent(AdbDevice obj)
        {
            this.IsConnection = true;
            // SerialNumber is not set here; only the connecting-message handler and DialogOpened
            // set it.
            _currentDevice = obj;
            this.AndroidIp = obj.IP;
            this.AndroidName = obj.DeviceInfo.deviceName;
            IsConnection = true;
            DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Connected");
            // SetDeviceInfo is run on the main thread, while the simple property writes above run
            // on the thread that raised the event.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                SetDeviceInfo();
            });
        }

        //4、设备断开连接
        private void Connection_DeviceDisconnectedEvent(AdbDevice obj)
        {
            DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Tip");
            // Clearing AndroidIp turns Start into a no-op until a device connects again.
            AndroidIp = "";
            SerialNumber = "";
            // Clearing IsStartEncryted takes the view back from the guided steps to the connect
            // screen; googleWhatsAppStep is not reset here.
            IsStartEncryted = false;
            IsConnection = false;
            DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Disconnect");
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // A new not-connected animation view is created on the main thread, since WPF
                // controls must be created on the UI thread.
                AnimationControl = new Base.View.Animation.AnimationNotConnectView();
            });
        }

    }
}
