/*
 * Base view model for the guide screen shown while no Android device is connected; subclasses
 * supply what happens once a device connects. OnNavigatedTo sets up the navigation bar, reports
 * how the user got here, subscribes to the AndroidConnect singleton's events, creates the
 * animation view and then asks for an already attached device; OnNavigatedFrom removes the
 * subscriptions. Each connection event is passed on to the animation view, then updates
 * DisconnectTitle and opens or closes the matching guide dialogs. The guide command lets the user
 * open the same dialogs by hand.
 */
using System;
using System.Windows;
using Core.Tracing;
using Core.Tracing.Enum;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.CommonControl;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Service.Android.Connection;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    /// <summary>
    /// 连接设备的引导界面模型基类
    /// </summary>
    public abstract class DeviceNotConnectedViewModel : GuideViewModelBase
    {
        #region 成员变量 

        /// <summary>
        /// Set by ResetDisconnectTitle when idle or after a failure, and to a progress text by the
        /// connecting handlers.
        /// </summary>
        private string _disconnectTitle;
        /// <summary>
        /// Holds the AnimationNotConnectView created in OnNavigatedTo; every connection handler
        /// casts it back to that type and forwards the event, so handlers rely on navigation having
        /// run first.
        /// </summary>
        private object animationControl;
        /// <summary>
        /// Chooses which idle title resource ResetDisconnectTitle loads.
        /// </summary>
        private bool _showSIMCard;
        private FontWeight helpFontWeight = FontWeights.Normal;
        /// <summary>
        /// Called last by Connection_DeviceConnectedEvent, after the guide dialogs are closed and
        /// the connect action is traced.
        /// </summary>
        public abstract void OnDeviceConnected(AdbDevice device);
        
        #endregion

        #region 属性
        public string DisconnectTitle
        {
            get { return _disconnectTitle; }
            set
            {
                SetProperty(ref _disconnectTitle, value);
            }
        }

        /// <summary>
        /// 动画控件
        /// </summary>
        public object AnimationControl
        {
            get => animationControl;
            set => SetProperty(ref animationControl, value);
        }
        /// <summary>
        /// 是否显示SIM卡插入或者拔除
        /// </summary>
        public bool ShowSIMCard
        {
            get => _showSIMCard;
            set => SetProperty(ref _showSIMCard, value);
        }
        public FontWeight HelpFontWeight
        {
            get => helpFontWeight;
            set=>SetProperty(ref helpFontWeight,value);
        }
        #endregion

        #region Command
        /// <summary>
        /// The command parameter's string form chooses the guide; see OnCommandGuide for the
        /// accepted values.
        /// </summary>
        public DelegateCommand<object> CommandGuide { get; private set; }
        #endregion

        #region 构造函数
        public DeviceNotConnectedViewModel()
        {
            CommandGuide = new DelegateCommand<object>(OnCommandGuide);
        }
        #endregion

        #region Command函数

        /// <summary>
        /// 引导命令的函数
        /// </summary>
        /// <param name="obj"></param>
        private void OnCommandGuide(object obj)
        {
            // A null parameter gives null and falls to default, so nothing happens; the matches
            // are exact and case-sensitive, so "debug" would also do nothing.
            switch (obj?.ToString())
            {
                case "Debug":
                    TracingUserAction.Instance.SubmitAction(EventCategory.Event, "How to Turn on USB debug");
                    //只有在线的时候，才需要检测
                    if (Service.DllResSvrLibrary.Resister.RegisterTools.GetInstence().VerifyInternetConnected())
                    {
                        // With internet access the online guide window opens, otherwise the local
                        // OpenUsbDebugView.
                        OpenDialogWindow(DialogWindowName.UsbDebuggingGuideOnlineWindow);
                    }
                    else
                    {
                        OpenDialogWindow(DialogWindowName.OpenUsbDebugView);
                    }

                    break;
                case "MTP":
                    TracingUserAction.Instance.SubmitAction(EventCategory.Event, "Select the MTP/PTP");
                    OpenDialogWindow(DialogWindowName.MTPView);
                    break;
                case "Help":
                    TracingUserAction.Instance.SubmitAction(EventCategory.Event, "Still cannot be connected");
                    // Virtual hook; the base version opens the support dialog.
                    OnGuideConnectHelp();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 导航管理

        /// <summary>
        /// 导航离开
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the handlers from the singleton so events no longer reach this view model
            // after leaving; without this, the handlers would still run while another view is
            // shown and would be added a second time on the next visit.
            UnregistEvent();
        }

        /// <summary>
        /// 导航目标时
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            if (ModuleParameter.IsHomeToUnConnectView == true)
            {
                ModuleParameter.SubmitAction(EventAction.ConnectFailedFromHome);
            }
            else
            {
                ModuleParameter.SubmitAction(EventAction.ConnectFailedFromDevice);
            }
            ModuleParameter.IsHomeToUnConnectView = false;
            // Subscribing and resetting the title happen before the device lookup below starts, so
            // a device found by that lookup reaches the handlers.
            RegistEvent();

            AnimationControl = new AnimationNotConnectView();

            // Runs the lookup for an already attached device through FunctionInvoke under the name
            // "LoadExitsDevice" instead of inline; its outcome comes back through the subscribed
            // events.
            FunctionInvoke.InvokeByThread(() =>
            {
                AndroidConnect.Instance.GetFirstConnectDevice();
            }, "LoadExitsDevice");
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegistEvent()
        {
            // Each subscription here is mirrored in UnregistEvent, so any new event needs an entry
            // in both methods.
            var connection = AndroidConnect.Instance;
            connection.DeviceConnectingEvent += Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent += Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectedEvent += Connection_DeviceConnectedEvent;
            connection.DeviceConnectFailedEvent += Connection_DeviceConnectFailedEvent;
            connection.DeviceDisconnectedEvent += Connection_DeviceDisconnectedEvent;
            connection.CloseSecureFolderEvent += Connection_CloseSecureFolderEvent;
            // Puts back the idle title so that a connecting text left from an earlier visit is not
            // shown.
            ResetDisconnectTitle();
        }



        #region 事件处理

        private void ResetDisconnectTitle()
        {
            // For example, with ShowSIMCard true the title comes from Extract_Sim_Connect_Title;
            // otherwise it comes from Guide_AndroidNotConnect_Title.
            if (ShowSIMCard)
            {
                DisconnectTitle =GetResourceValue("Extract_Sim_Connect_Title");
            }
            else
            {
                DisconnectTitle = GetResourceValue("Guide_AndroidNotConnect_Title");
            }
        }

        #endregion

        /// <summary>
        /// 注销事件
        /// </summary>
        private void UnregistEvent()
        {
            var connection = AndroidConnect.Instance;
            connection.DeviceConnectingEvent -= Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent -= Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectedEvent -= Connection_DeviceConnectedEvent;
            connection.DeviceConnectFailedEvent -= Connection_DeviceConnectFailedEvent;
            connection.DeviceDisconnectedEvent -= Connection_DeviceDisconnectedEvent;
            connection.CloseSecureFolderEvent -= Connection_CloseSecureFolderEvent;
        }

        #endregion

        #region 连接事件处理
        /// <summary>
        /// 连接失败
        /// </summary>
        /// <param name="arg"></param>
        private bool Connection_DeviceConnectFailedEvent(ConnectErrorModel arg)
        {
            // The animation is told about the failure first, and the title returns to its idle
            // text before any dialog is chosen.
            var viewControl = animationControl as AnimationNotConnectView;
            viewControl.Connection_DeviceConnectFailedEvent(arg);
            ResetDisconnectTitle();
            bool result = false;
            // The result is true only when a guide dialog was opened here. StartupAppFailed and
            // unlisted error types always return false.
            switch (arg.connectErrorType)
            {
                // Unauthorized USB closes the local debug guide first. When online, the online
                // guide is also closed and reopened with a "Brand" parameter, the brand enum's
                // name in lower case.
                case ConnectErrorType.USBUnauthorized:
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.OpenUsbDebugView);
                    if (Service.DllResSvrLibrary.Resister.RegisterTools.GetInstence().VerifyInternetConnected())
                    {
                        //close the current dialog first
                        DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.UsbDebuggingGuideOnlineWindow);
                        DialogParameters parameter = new DialogParameters();
                        parameter.Add("Brand", arg.brandType.ToString().ToLower());
                        result = OpenDialogWindow(DialogWindowName.UsbDebuggingGuideOnlineWindow, parameter);
                    }
                    else
                    {
                        result = OpenDialogWindow(DialogWindowName.OpenUsbDebugView);
                    }
                    break;
                case ConnectErrorType.InstallAPKAfterRefuse:
                    //确保Dialog窗口是最新设备的提示窗口
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.AppTipConfirmationView);
                    // Same lower-cased brand parameter as in the unauthorized case, so the tip
                    // matches the failing device.
                    var pamater = new DialogParameters();
                    pamater.Add("Brand", arg.brandType.ToString().ToLower());
                    result = OpenDialogWindow(DialogWindowName.AppTipConfirmationView, pamater);
                    break;
                case ConnectErrorType.StartupAppFailed:
                    // Shows a confirmation with a single Sure button; result stays false.
                    OpenConfirmationWindow(GetResourceValue("Alert_Launch_Error_SubTitle"), ConfirmWindowButtonType.Sure,"", "", "");
                    break;
                case ConnectErrorType.OpenMTP:
                    // As in the cases above, the dialog is closed and then reopened, so only one
                    // instance shows for the latest failure.
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.MTPView);
                    result = OpenDialogWindow(DialogWindowName.MTPView);
                    break;
                case ConnectErrorType.OpenUSBDebug:
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.OpenUsbDebugView);
                    result = OpenDialogWindow(DialogWindowName.OpenUsbDebugView);
                    break;
                default:
                    break;
            }

            // Hands back whether a guide dialog was opened; the value's use by the caller is not
            // shown here.
            return result;
        }

        /// <summary>
        /// 连接中的事件
        /// </summary>
        /// <param name="arg"></param>
        private bool Connection_DeviceConnectingEvent(AdbDevice arg)
        {
            var viewControl = animationControl as AnimationNotConnectView;
            viewControl.Connection_DeviceConnectingEvent(arg);
            // The title switches to the connecting text and the guide dialogs are dismissed, since
            // a device is now on its way; the handler always returns true.
            DisconnectTitle = GetResourceValue("Guide_AndroidNotConnect_Connecting");
            CloseOpenedWindow();
            return true;
        }

        /// <summary>
        /// 连接中的事件
        /// </summary>
        /// <param name="arg"></param>
        private void Connection_DeviceConnectingMessageEvent(ConnectMessageType arg1, AdbDevice arg2)
        {
            var viewControl = animationControl as AnimationNotConnectView;
            viewControl.Connection_DeviceConnectingMessageEvent(arg1, arg2);
            // Every progress message closes the guide dialogs, but only InstallingApk and
            // StartupApp change the title; other message types leave the current title as it is.
            CloseOpenedWindow();
            switch (arg1)
            {
                case ConnectMessageType.InstallingApk:
                DisconnectTitle = GetResourceValue("Guide_AndroidNotConnect_Install_App");
                break;
                case ConnectMessageType.StartupApp:
                    DisconnectTitle = GetResourceValue("Guide_AndroidNotConnect_Lauch_App");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 隐藏空间窗体
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private bool Connection_CloseSecureFolderEvent(AdbDevice device)
        {
            // Returns OpenDialogWindow's result for the secure folder dialog.
            return OpenDialogWindow(DialogWindowName.CloseSecureFolderView);
        }
        /// <summary>
        /// 设备连接事件
        /// </summary>
        /// <param name="obj"></param>
        public void Connection_DeviceConnectedEvent(AdbDevice device)
        {
            // Order: animation update, dialogs closed, action traced, then the subclass hook, so
            // the subclass starts with no guide dialog open.
            var viewControl = animationControl as AnimationNotConnectView;
            viewControl.OnDeviceConnected(device);

            CloseOpenedWindow();
            TracingUserAction.Instance.SubmitAction(EventCategory.Event, "DC Android device connect");
            OnDeviceConnected(device);
        }

        /// <summary>
        /// 设备断开事件
        /// </summary>
        /// <param name="obj"></param>
        private void Connection_DeviceDisconnectedEvent(AdbDevice device)
        {
            // On disconnect the dialogs are closed before the animation is updated and the title
            // returns to its idle text.
            CloseOpenedWindow();
            var viewControl = animationControl as AnimationNotConnectView;
            viewControl.Connection_DeviceDisconnectedEvent(device);
            ResetDisconnectTitle();
        }

        #endregion

        #region private method

        /// <summary>
        /// Closes the guide dialogs this view model can open from connection events;
        /// CloseSecureFolderView and the confirmation window are not included.
        /// </summary>
        private void CloseOpenedWindow()
        {
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.OpenUsbDebugView);
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.AppTipConfirmationView);
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.MTPView);
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.OpenUsbDebugView);
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.UsbDebuggingGuideOnlineWindow);
        }

        #endregion

        #region 虚方法
        /// <summary>
        /// Subclasses can override this to change what the "Help" command opens.
        /// </summary>
        public virtual void OnGuideConnectHelp()
        {
            OpenSupportDialogWindow(0, false, "");
        }
        #endregion
    }
}
