/*
 * Shows the guide step before a WhatsApp backup, transfer or restore on an Android device and
 * routes onward from it. OnNavigatedTo reads the shared WhatsAppManagerParameter and picks the
 * device to guide: the source for Backup, the target otherwise. It then subscribes to device
 * disconnects and fills the title, texts and image through InitionPanel. Next may insert a debug
 * dialog for some brands, then stores the device serial and moves to the transfer start page. Back
 * and a disconnect both go through OnGoBackEvent, which picks the earlier page by function type,
 * and every exit path removes the disconnect subscription.
 */
namespace Module.DeviceManager.ViewModel.WhatsAppManager.Backup
{
    using Core.Tracing.Enum;
    using Microsoft.Win32;
    using Module.Base.Enums;
    using Module.DeviceManager.Model;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Regions;
    using Prism.Services.Dialogs;
    using Project.AndroidData.Connect;
    using Project.Enums.Control;
    using Service.Android.Connection;
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// BackupWhatsAppGuiderViewModel 的视图模型。
    /// </summary>
    public class BackupWhatsAppGuiderViewModel : Module.Base.ViewModel.Module.ModuleBase
    {
        /// <summary>
        /// 入口参数
        /// </summary>
        WhatsAppManagerParameter _parameter;

        #region 属性设置
        //title赋值，常规赋值
        private string title;
        public string Title { get { return title; } set { this.SetProperty<string>(ref this.title, value); } }

        //NextTip赋值，常规赋值
        private string _nextTip;
        public string NextTip { get { return _nextTip; } set { this.SetProperty<string>(ref this._nextTip, value); } }

        //Description赋值，常规赋值
        private string description;
        public string Description { get { return description; } set { this.SetProperty<string>(ref this.description, value); } }

        //warning赋值，常规赋值
        private string warning;
        /// <summary>
        /// Setting Warning also sets WarningVisibility, which is true only when the text is neither
        /// null nor empty.
        /// </summary>
        public string Warning { get { return warning; } set { this.SetProperty<string>(ref this.warning, value); WarningVisibility = !string.IsNullOrEmpty(value); } }

        //控制warning是否可见
        private bool warningVisibility;
        public bool WarningVisibility { get { return warningVisibility; } set { this.SetProperty<bool>(ref this.warningVisibility, value); } }

        //控制current step
        private bool flag;

        /// <summary>
        /// 当前步骤的提示性图片
        /// </summary>
        private ImageSource _StepImage;
        public ImageSource StepImage { get { return _StepImage; } set { SetProperty<ImageSource>(ref _StepImage, value); } }

        private bool _IsChecking;

        public bool IsChecking { get { return _IsChecking; } set { SetProperty<bool>(ref _IsChecking, value); } }

        /// <summary>
        /// 自动检测刷机结果、后续步骤事件
        /// </summary>
        public event Action<bool> GuiderResultEvent = e => { };

        #endregion

        #region 命令设置

        /// <summary>
        /// 下一步
        /// </summary>
        public DelegateCommand NextWStepCommand { get; }

        /// <summary>
        /// Proceeds to the transfer start page. For the two brands named below the user must first
        /// confirm a debug dialog; if the dialog returns false, the page stays as it is.
        /// </summary>
        private void OnNext()
        {
            // The brand is upper-cased before comparing, so xiaomi, Xiaomi and XIAOMI all match.
            // The cast requires _CurrentDevice to be a UsbDevice; any other runtime type throws
            // InvalidCastException.
            if ("XIAOMI".Equals(((UsbDevice)_CurrentDevice).Brand.ToUpper()) || "HUAWEI".Equals(((UsbDevice)_CurrentDevice).Brand.ToUpper()))
            {
                DialogParameters parameters = new DialogParameters();
                // The dialog receives the brand as originally written, not the upper-cased form.
                parameters.Add("WhatsApp_Debug_BrandType", ((UsbDevice)_CurrentDevice).Brand);
                if (OpenDialogWindow(Project.Enums.Control.DialogWindowName.WhatsApp_Restore_Debug, parameters))
                {
                    // Unsubscribes before leaving, so a later disconnect does not trigger
                    // OnGoBackEvent after the user has moved on.
                    UnregistEvent();
                    (ModuleParameter as WhatsAppManagerParameter).SerialNumber = _CurrentDevice.SerialNumber;
                    RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Android_Start);
                }
            }
            else
            {
                UnregistEvent();
                (ModuleParameter as WhatsAppManagerParameter).SerialNumber = _CurrentDevice.SerialNumber;
                RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Android_Start);
            }
        }
        

        /// <summary>
        /// 帮助
        /// </summary>
        public DelegateCommand HelpCommand { get; }

        private void OnHelp()
        {
            OpenSupportDialogWindow(SupportPageNames.DataManager_General_Question);
        }
        #endregion

        #region 构造
        /// <summary>
        /// BackupWhatsAppGuiderViewModel 构造函数。
        /// </summary>
        public BackupWhatsAppGuiderViewModel()
        {
            // 初始化命令
            NextWStepCommand = new DelegateCommand(OnNext);

            HelpCommand = new DelegateCommand(OnHelp);
        }

        #endregion

        #region 变量定义
        //当前步骤
        private int CurrentGuiderStep = 1;

        //步骤总数
        private int AllGuiderStep = 1;

        
        #endregion

        protected string TargetDevieID;
        protected string CurrentDeviceName; //当前设备名称
        protected bool ChecktargetWhatsapp;
        protected bool checkfinish;

        /// <summary>
        /// The device the guide is about. OnNavigatedTo sets it from the serial of the source
        /// device for Backup and of the target device otherwise; OnNext and InitionPanel read it.
        /// </summary>
        private AdbDevice _CurrentDevice;

        #region 注册设备变动事件
        private void RegistEvent()
        {
            // Any earlier copy is removed first so the handler is attached only once.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Connection_DeviceDisConnectingEvent;
            AndroidConnect.Instance.DeviceDisconnectedEvent += Connection_DeviceDisConnectingEvent;
        }

        private void UnregistEvent()
        {
            // Removing a handler that is not attached does nothing for a .NET event, so this can
            // be called from several exit paths in a row.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Connection_DeviceDisConnectingEvent;
        }

        /// <summary>
        /// The device argument is ignored, so a disconnect reported for any device is handled like
        /// pressing Back.
        /// </summary>
        private void Connection_DeviceDisConnectingEvent(AdbDevice obj)
        {
            OnGoBackEvent();
        }
        #endregion

        /// <summary>
        /// Backup and Transfer return to the connect-device page. Restore returns to the transfer
        /// start page when IsPart is set and to the backup start page otherwise. Any other function
        /// type navigates nowhere.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();

            UnregistEvent();
            switch (_parameter.FunctionType)
            {
                case WhatsAppFunctionType.Backup:
                case WhatsAppFunctionType.Transfer:
                    RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Connect_Device);
                    break;
                case WhatsAppFunctionType.Restore:
                    if (_parameter.IsPart)
                    {
                        RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Start);
                    }
                    else
                    {
                        RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Start);
                    }
                    break;
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Leaving by any navigation also drops the disconnect subscription; RegistEvent in
            // OnNavigatedTo adds it again on the next visit.
            UnregistEvent();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            RegistEvent();

            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;

            // The step mode is reset on each arrival.
            whatsAppStep = WhatsAppStepMode.None;

            // Must be assigned before the function-type check below and before InitionPanel, since
            // both read _parameter.
            _parameter = (WhatsAppManagerParameter)ModuleParameter;

            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp, EventAction.RestoreNavigateBackupGuide_GoIn, "From: " + _parameter.TraceParameter);

            // Backup guides the source device; Transfer and Restore guide the target device.
            if (_parameter.FunctionType == WhatsAppFunctionType.Backup)
            {
                _CurrentDevice = AndroidConnect.Instance.GetDeviceBySerialNumber(_parameter.SourceDevice.SerialNumber);
            }
            else
            {
                _CurrentDevice = AndroidConnect.Instance.GetDeviceBySerialNumber(_parameter.TargetDevice.SerialNumber);
            }

            // Runs last because it reads _CurrentDevice, which is assigned just above.
            InitionPanel();
        }

        /// <summary>
        /// Resets the step counters to step 1 of 4 and fills the texts for step one.
        /// </summary>
        private void InitionPanel()
        {
            initionIMage();

            //初始化步骤
            CurrentGuiderStep = 1;

            //标志位
            ChecktargetWhatsapp = false;

            //总的步骤数量
            AllGuiderStep = 4;

            //当前手机
            CurrentDeviceName = _CurrentDevice.DeviceInfo.deviceName;

            // The ?? false makes a missing SourceDevice count as not an iPhone. A Transfer from a
            // non-iPhone source gets a title naming both source and target devices; every other
            // case gets the step-one title with the current device name.
            if (!(_parameter.SourceDevice?.IsiPhone ?? false) && _parameter.FunctionType == WhatsAppFunctionType.Transfer)
            {
                Title = string.Format(GetResourceValue("WhatsAppGuider_Tilte_MultipleDevice"), _parameter.SourceDevice.DeviceName, _parameter.TargetDevice.DeviceName);
            }
            else
            {
                Title = string.Format(string.Format(GetResourceValue("WhatsAppGuider_Step1_Tilte"), CurrentDeviceName));
            }

            Description = GetResourceValue("WhatsAppGuider_Step1_Tip");
            Warning = GetResourceValue("WhatsAppGuider_Step1_Warning");
            NextTip = GetResourceValue("Button_Next");
        }

        #region 逻辑
        public WhatsAppStepMode whatsAppStep;

        /// <summary>
        /// 当前选择的语言
        /// </summary>
        string _cultureName;

        /// <summary>
        /// Picks the culture name from the current UI language: the nine languages listed use their
        /// own enum name (ja gives "ja"), and any other language falls back to en. The step image
        /// is loaded by a fixed resource key either way.
        /// </summary>
        void initionIMage()
        {
            _cultureName = "en";

            Resource.Utilities.LanguageType currLanguage = Resource.Utilities.LanguageSwitchTool.Instance.GetLanguageType();
            switch (currLanguage)
            {
                case Resource.Utilities.LanguageType.tw:
                case Resource.Utilities.LanguageType.zh:
                case Resource.Utilities.LanguageType.en:
                case Resource.Utilities.LanguageType.de:
                case Resource.Utilities.LanguageType.es:
                case Resource.Utilities.LanguageType.ja:
                case Resource.Utilities.LanguageType.ru:
                case Resource.Utilities.LanguageType.fr:
                case Resource.Utilities.LanguageType.kr:
                    _cultureName = currLanguage.ToString();
                    break;
            }

            StepImage = GetImageSourceValue("WhatsApp_Backup_GuideIMG");
        }

        #endregion
    }
}
