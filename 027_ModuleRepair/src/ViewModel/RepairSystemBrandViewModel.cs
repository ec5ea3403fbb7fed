/*
 * Runs the page where the user types the device's system version. Next checks the entry is not
 * empty, then checks it with the Samsung service on a worker thread. The outcome stores ROM
 * details on the shared RepairModuleParameter and chooses one of three pages: download, web
 * download, or a failed download result. A short entry gets an input error instead. IsLoading
 * covers the worker's run and is cleared by the completion callback.
 */
namespace Module.Repair.ViewModel
{
    using Base.Model.Parameter;
    using Base.ViewModel.Module;
    using Core.Samsung.Interface;
    using Core.Samsung.Model;
    using Core.Tracing.Enum;
    using Module.Repair.Model;
    using Prism.Commands;
    using Prism.Mvvm;
    using Prism.Regions;
    using Project.Enums.Control;
    using Service.Android.Rom.Model;
    using System;
    using Utilities.Extensions;
    using Utilities.ThreadInvoke;
    using Utilities.Win32;

    public class RepairSystemBrandViewModel : ModuleBase
    {
        private ISamsungService _samsungService;
        private string _androidSystemVersion;
        private bool _isLoading;
        private bool textInputEnabled = true;

        public RepairSystemBrandViewModel(ISamsungService samsungService)
        {
            this._samsungService = samsungService;
            this.CommandNext = new DelegateCommand(new Action(this.OnCommandNext));
        }

        public string AndroidSystemVersion
        {
            get
            {
                return this._androidSystemVersion;
            }
            set
            {
                // The entry is stored upper-cased, so typing "abc" keeps and shows "ABC".
                value = value.ToUpper();
                base.SetProperty<string>(ref this._androidSystemVersion, value, "AndroidSystemVersion");
            }
        }

        public bool TextInputEnabled
        {
            get
            {
                return this.textInputEnabled;
            }
            set
            {
                base.SetProperty<bool>(ref this.textInputEnabled, value, "TextInputEnabled");
            }
        }

        public bool IsLoading
        {
            get
            {
                return this._isLoading;
            }
            set
            {
                base.SetProperty<bool>(ref this._isLoading, value, "IsLoading");
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            base.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            // Each visit clears the entry and unlocks the text box.
            this.AndroidSystemVersion = "";
            this.TextInputEnabled = true;
        }

        public override void OnGoBackEvent()
        {
            base.RequestNavigate("Repair_MainView", NavigationName.RepairHome);
        }

        private bool CheckCondition()
        {
            // Only a null or empty entry is rejected here. Length is checked later, after the
            // service call.
            if (string.IsNullOrEmpty(this._androidSystemVersion))
            {
                base.OpenConfirmationWindow(base.GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.CWT_Left, "", "", "");
                return false;
            }
            // The trimmed text goes straight into the field, bypassing the setter, so no change
            // notification is raised and the box can still show the spaces.
            this._androidSystemVersion = this._androidSystemVersion.Trim();
            return true;
        }

        private void OnCommandNext()
        {
            base.ModuleParameter.SubmitAction(EventAction.EA_Repair_VersionExit_Next, TrackingLableType.By, new object[] { "Click" });
            if (this.CheckCondition())
            {
                this.IsLoading = true;
                // The error callback does nothing. OnCheckVersionCompleted clears the loading
                // state when the worker finishes.
                FunctionInvoke.InvokeByThread(new Action(this.CheckVersionAvailable), "Check_Version_Vailable_Thread", delegate (string error)
                {
                }, new Action<bool>(this.OnCheckVersionCompleted));
            }
        }

        public DelegateCommand CommandNext { get; }

        private void CheckVersionAvailable()
        {
            // With no internet connection the flow goes straight to the download result page
            // marked as a failure.
            if (!Service.DllResSvrLibrary.Resister.RegisterTools.GetInstence().VerifyInternetConnected())
            {
                // With no connection, the failure result is marked on the module parameter and the
                // download result page opens on the main thread.
                FunctionInvoke.InvokeByMainThread(delegate
                {
                    System.Diagnostics.Trace.TraceInformation("download rom failed,not internet");
                    (base.ModuleParameter as RepairModuleParameter).IsTransferSuccess = false;
                    base.RequestNavigate("Repair_MainView", NavigationName.RepairDownloadAndroidRomComplete);
                });
            }
            else
            {
                // Only PDA is filled in before the call. Both RomInfo objects are passed by ref:
                // info is read after a true result and webExistRomInfo after a false one.
                RomInfo info = new RomInfo {
                    PDA = this.AndroidSystemVersion
                };
                RomInfo webExistRomInfo = new RomInfo();
                // A true result copies info into SamRomModel, replacing any model the home page
                // stored from its MTP read, then opens the download page. A false result is
                // handled by the three cases below.
                if (!this._samsungService.CheckVersionAvailable(null, ref info, ref webExistRomInfo))
                {
                    // An entry shorter than 12 characters gets the same input error as an empty
                    // one.
                    if (this.AndroidSystemVersion.Length < 12)
                    {
                        base.OpenConfirmationWindow(base.GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.CWT_Left, "", "", "");
                    }
                    else if (string.IsNullOrEmpty(webExistRomInfo.PDA))
                    {
                        // With no web version, the phone model is "SM-" plus the entry minus its
                        // last 8 characters. For example, a 13-character entry "A1B2C3D4E5F6G"
                        // gives "SM-A1B2C".
                        this.IsLoading = false;
                        (base.ModuleParameter as RepairModuleParameter).WebPhoneModel = "SM-" + this.AndroidSystemVersion.Substring(0, this.AndroidSystemVersion.Length - 8);
                        base.RequestNavigate("Repair_MainView", NavigationName.RepairWebDownloadAndroidRom);
                    }
                    else
                    {
                        // A version found on the web goes into WebSamRomModel, which is kept apart
                        // from SamRomModel, before the web download page opens.
                        FunctionInvoke.InvokeByMainThread(delegate
                        {
                            (base.ModuleParameter as RepairModuleParameter).WebSamRomModel = new SamRomModel();
                            (base.ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = webExistRomInfo.PDA;
                            (base.ModuleParameter as RepairModuleParameter).WebSamRomModel.CSCVersion = webExistRomInfo.CSC;
                            (base.ModuleParameter as RepairModuleParameter).WebSamRomModel.MODEMVersion = webExistRomInfo.ModemCP;
                            (base.ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = webExistRomInfo.Region;
                            (base.ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = webExistRomInfo.Model;
                            base.RequestNavigate("Repair_MainView", NavigationName.RepairWebDownloadAndroidRom);
                        });
                    }
                }
                else
                {
                    (base.ModuleParameter as RepairModuleParameter).SamRomModel = new SamRomModel();
                    (base.ModuleParameter as RepairModuleParameter).SamRomModel.PDAVersion = info.PDA;
                    (base.ModuleParameter as RepairModuleParameter).SamRomModel.CSCVersion = info.CSC;
                    (base.ModuleParameter as RepairModuleParameter).SamRomModel.MODEMVersion = info.ModemCP;
                    (base.ModuleParameter as RepairModuleParameter).SamRomModel.Region = info.Region;
                    (base.ModuleParameter as RepairModuleParameter).SamRomModel.Model = info.Model;
                    (base.ModuleParameter as RepairModuleParameter).IsRetry = false;

                    FunctionInvoke.InvokeByMainThread(delegate
                    {
                        base.RequestNavigate("Repair_MainView", NavigationName.RepairDownloadAndroidRom);
                    });
                }
            }
        }

        private void OnCheckVersionCompleted(bool result)
        {
            // Passed as the worker's completion callback, it clears the loading state set in
            // OnCommandNext.
            this.IsLoading = false;
        }

    }
}
