/*
 * Imports the selected Google WhatsApp backup on a worker thread and reports its progress through
 * the transmission UI. OnNavigatedTo fills in the titles and the animation, then
 * FunctionInvoke.InvokeByThread runs StartTransfer. The error callback sets IsTransferSuccess to
 * false. The completion callback copies TransferSuccess into ModuleParameter and calls OnBack on
 * the main thread. StartTransfer builds a BackupAndroidWhatsApp for the connected device and the
 * backup path chosen in WhatsAppDataListViewModel, hooks up its events and waits on Backup.
 * OnCommandStop stops that instance.
 */
using Module.Base.Tool;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Transmisstion;
using Prism.Regions;
using Service.Export.Model;
using Utilities.Extensions;
using Utilities.ThreadInvoke;

namespace Module.Extract.ViewModel.GoogleBackup.WhatsApp
{ 
    /// <summary>
    /// 下载whatsapp聊天记录显示
    /// </summary>
    public class GoogleWhatsAppDataImportViewModel:TransmissionBaseViewModel
    {
        /// <summary>
        /// Stays null until StartTransfer runs, so a stop before that does nothing because of the
        /// ?. call.
        /// </summary>
        private BackupAndroidWhatsApp _whatsApp;

        public string BackupPath { get; set; }

        /// <summary>
        /// Written on the worker thread by StartTransfer and read by the completion callback.
        /// </summary>
        public bool TransferSuccess { get; set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            this.InitUI();

            FunctionInvoke.InvokeByThread(
                () =>
                {
                    this.StartTransfer();
                },
                "ExtractGoogleWhatsApp",

                (errorEvent) =>
                {
                    this.ModuleParameter.IsTransferSuccess = false;

                },
                  (result) =>
                  {
                      // The module result is copied here, and OnBack is then marshalled to the
                      // main thread.
                      this.ModuleParameter.IsTransferSuccess = TransferSuccess;

                      FunctionInvoke.InvokeByMainThread(
                          () =>
                          {
                              this.OnBack("");
                          });
                  });

        }

        private void InitUI()
        {
            // The back button stays hidden while the import runs. GoogleUserinfoViewModel turns it
            // back on.
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            this.TransmissionTitle = this.GetResourceValue("WhatsApp_Recover_Import_Title");

            this.TransmissionTip = this.GetResourceValue("WhatsApp_Recover_Import_Tip");

            // The starting tip formats 0 into the resource text. Later updates in
            // _whatsApp_BackupProgressEvent build the tip in a different way.
            this.TransmissionProgressTip = this.GetResourceValue("WhatsApp_Recover_Import_Progress").Format(0);


            this.TransmissionWarning = this.GetResourceValue("WhatsApp_Recover_Import_Warning");
            this.TransmissionAnimation = new AnimationImportWhatsAppView();

        }



        public override void OnCommandStop()
        {
            this._whatsApp?.Stop();
        }

        public override void StartTransfer()
        {
            this.TransmissionProgress = 0;
            this.IsWaittingAnimation = false;

            var param = this.ModuleParameter as Model.ExtractModuleParameter;
            BackupPath = param.googleParameter.CurrentGoogleBackup.BackupPath;

            // CurrentGoogleBackup is the entry that WhatsAppDataListViewModel stored before it
            // navigated here.
            this._whatsApp = new BackupAndroidWhatsApp(Service.Android.Connection.AndroidConnect.Instance.GetDeviceId, BackupPath);
            this._whatsApp.BackupErrorTipEvent += this._whatsApp_BackupErrorTipEvent;
            this._whatsApp.OpenSupportWindowEvent += this._whatsApp_OpenSupportWindowEvent;

            this._whatsApp.BackupProgressEvent += this._whatsApp_BackupProgressEvent;

            // The call blocks the worker thread until the import ends, and its bool becomes the
            // transfer result.
            bool result = this._whatsApp.Backup(true);

            TransferSuccess = result;


        }

        private void _whatsApp_BackupProgressEvent(double obj)
        {
            this.TransmissionProgress = obj;
            // Appends the percentage with two decimals. For example, 42.5 gives the resource text,
            // two spaces, then "42.50%".
            this.TransmissionProgressTip = string.Format("{0}  {1}{2}", this.GetResourceValue("WhatsApp_Recover_Import_Progress"), obj.ToString("0.00"), "%");
        }

        private void _whatsApp_OpenSupportWindowEvent()
        {
            this.OpenSupportDialogWindow(2, true, "From:WR Analyze Failed");
        }

        /// <summary>
        /// Passes the service's error object unchanged to a confirmation dialog.
        /// </summary>
        private void _whatsApp_BackupErrorTipEvent(object obj)
        {
            this.OpenConfirmationWindow(obj);
        }
    }
}
