/*
 * Takes a firmware version code typed by the user for a broken phone and decides where the repair
 * flow goes next. After validation and registration checks, a worker thread checks for an internet
 * connection and asks the injected service whether the version is available. If it is, the found
 * ROM details go into phoneParameter.SamRomModel and the download-confirm page opens. If it is
 * not, the code either shows an input error, opens the web-search page with a derived model name,
 * or fills WebSamRomModel with the version found online. IsLoading covers the time between the
 * click and the end of the worker.
 */
using Core.Samsung.Interface;
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Project.Enums.Control;
using Project.Events.FunctionButton;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Service.Android.Device;
using System;
using System.Diagnostics;
using Utilities;
using Utilities.AppTool;
using Utilities.ThreadInvoke;
using Utilities.Win32;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class RepairSystemBrandViewModel : ModuleBase
    {
        private ISamsungService _samsungService;
        private string _androidSystemVersion;
        public string AndroidSystemVersion
        {
            get { return _androidSystemVersion; }
            set
            {
                SetProperty(ref _androidSystemVersion, value, "AndroidSystemVersion");
            }
        }
        bool textInputEnabled = true;

        public bool TextInputEnabled
        {
            get { return textInputEnabled; }
            set
            {
                this.SetProperty(ref textInputEnabled, value, "TextInputEnabled");
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                SetProperty(ref _isLoading, value, "IsLoading");
            }
        }

        public RepairSystemBrandViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            // The typed version is cleared and input enabled again on every visit, so a value from
            // an earlier visit is never checked.
            AndroidSystemVersion = "";
            TextInputEnabled = true;
        }

        public override void OnGoBackEvent()
        {
            // Back goes to the model-choice page rather than the previous view. The guide
            // parameter tells that page where it came from and which brand is preselected.
            GuideParameter gp = new Module.Base.Model.Parameter.GuideParameter()
            {
                PreRegionName = "Extract_SwitchFunction",
                PreViewName = NavigationName.DataTransferSelect,
                BrandEnum= BrandEnum.Samsung
            };
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            AddNavigateParameter(NavigationParameter.GuideParameter, gp);
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.ChooseModel);
        }

        private bool CheckCondition()
        {
            // A null or empty entry shows the input error and stops. Otherwise the backing field
            // is trimmed directly, which does not raise a property change.
            if (string.IsNullOrEmpty(_androidSystemVersion))
            {
                OpenConfirmationWindow(GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.Confirm);
                return false;
            }
            _androidSystemVersion = _androidSystemVersion.Trim();
            return true;
        }

        private void OnCommandNext()
        {
            (ModuleParameter as ExtractModuleParameter).SubmitAction(Core.Tracing.Enum.EventAction.ChooseType, TrackingLableType.ExtractDataDeviceType, "Click", (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
            // The tracking event is sent before validation, so every click is recorded even when
            // the input is rejected.
            if (!CheckCondition()) return;
            #region AppQuiry
            if (!CheckIsRegisted(PageType.SystemBroken)) return;
            #endregion
            IsLoading = true;
            // The worker's error callback is empty. IsLoading is cleared in the completion
            // callback, and the branch that opens the web-search page also clears it.
            FunctionInvoke.InvokeByThread(btnOneSearch, "Check_Version_Vailable_Thread", error => { }, result =>
            {
                IsLoading = false;
            });
        }
        private void btnOneSearch()
        {
            //No Internet
            if (!Service.DllResSvrLibrary.Resister.RegisterTools.GetInstence().VerifyInternetConnected())
            {
                FunctionInvoke.InvokeByMainThread(delegate
                {
                    // failed得跳转
                    Trace.TraceInformation("download rom failed,not internet");
                    (ModuleParameter as ExtractModuleParameter).IsTransferSuccess = false;
                    RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.TransferResult);
                });
                return;
            }
            Core.Samsung.Model.RomInfo romInfo = new Core.Samsung.Model.RomInfo();
            romInfo.PDA = AndroidSystemVersion;
            Core.Samsung.Model.RomInfo webExistRomInfo = new Core.Samsung.Model.RomInfo();
            // romInfo goes in carrying the typed version in PDA. A true result means the version
            // is available and romInfo holds its details. On false, webExistRomInfo may carry a
            // version found online.
            if (!_samsungService.CheckVersionAvailable(null, ref romInfo, ref webExistRomInfo))
            {
                // Codes shorter than 12 characters are treated as mistyped, and the user gets the
                // same message as for empty input.
                if (AndroidSystemVersion.Length < 12)
                {
                    OpenConfirmationWindow(GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.Confirm);
                    return;
                }

                // With no online match, the model name is built from the code minus its last 8
                // characters. For example, a 14-character code ABCDEFGHIJKLMN gives SM-ABCDEF, and
                // a 12-character code gives SM- plus its first 4 characters.
                if (string.IsNullOrEmpty(webExistRomInfo.PDA))
                {
                    IsLoading = false;
                    (ModuleParameter as ExtractModuleParameter).phoneParameter.WebPhoneModel = "SM-" + AndroidSystemVersion.Substring(0, AndroidSystemVersion.Length - 8);
                    RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.WebDownloadSearch);
                    return;
                }

                // The online version's details go into WebSamRomModel, not SamRomModel, so later
                // pages can tell a locally matched ROM from one found on the web.
                FunctionInvoke.InvokeByMainThread(delegate
                {
                    (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel = new Service.Android.Rom.Model.SamRomModel();
                    (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion = webExistRomInfo.PDA;
                    (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.CSCVersion = webExistRomInfo.CSC;
                    (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.MODEMVersion = webExistRomInfo.ModemCP;
                    (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region = webExistRomInfo.Region;
                    (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model = webExistRomInfo.Model;
                    RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.DownloadConfirm);
                });
                return;
            }
            // For an available version, SamRomModel is filled from the service's reply, and the
            // reply's PDA value replaces the typed code.
            Module.Extract.Model.Phone.PhoneParameter phoneParameter = (ModuleParameter as ExtractModuleParameter).phoneParameter;
            phoneParameter.SamRomModel = new Service.Android.Rom.Model.SamRomModel();
            phoneParameter.SamRomModel.PDAVersion = romInfo.PDA;
            phoneParameter.SamRomModel.CSCVersion = romInfo.CSC;
            phoneParameter.SamRomModel.MODEMVersion = romInfo.ModemCP;
            phoneParameter.SamRomModel.Region = romInfo.Region;
            phoneParameter.SamRomModel.Model = romInfo.Model;

            FunctionInvoke.InvokeByMainThread(delegate
            {
                RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.DownloadConfirm);
            });
        }
        public DelegateCommand CommandNext { get; }
    }
}
