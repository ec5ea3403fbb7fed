/*
 * Recovers the files selected from an SD card partition scan into the chosen save folder.
 * StartTransfer wraps the selection in a synthetic root FileItem, hooks the scan's progress and
 * finish events, and calls Recover. The finish handler records success and the recovered count,
 * then navigates back to the Recover switch page. The stop command asks for confirmation through
 * the scan's SkipThread.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Transmisstion;
using Module.Recover.Model;
using PartitionScan.Model.PartitionData;
using PartitionScan.Model.Recover;
using PartitionScan.Utilities;
using Project.Enums.Control.ConfirmWindow;
using ResourcesBridge;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;

namespace Module.Recover.ViewModel.Transmission
{
    class SDCardTransmission : TransmissionBaseViewModel
    {
        private RecoverModuleParameter Parameter;

        public SDCardTransmission(ModuleParameterBase parameterBase) : base(parameterBase)
        {
            Parameter = (RecoverModuleParameter)ModuleParameter;
            this.IsShowStopButton = true;
            this.TransmissionTitle = GetResourceValue(nameof(ConstantString.SDCardRecvoer_Transmission_Title));
            this.TransmissionTip = GetResourceValue(nameof(ConstantString.SDCardRecvoer_Transmission_Tip));
        }

        public override void StartTransfer()
        {
            // Recover is given one root whose children are the selected files, not each file
            // separately.
            var item = CreateRoot();
            var partitionds = Parameter.SDCardParameter.partitionScan;
            partitionds.RecoverProgress += Partition_RecoverProgress;
            partitionds.RecoverSignleFile += Partition_RecoverSignleFile;
            partitionds.RecoveryFinished += PartitionScan_RecoveryFinished;
            partitionds.Recover(item, Parameter.SDCardParameter.saveFolderPath);
            // The handlers are detached once Recover returns, so only events raised during that
            // call reach this view model.
            partitionds.RecoverProgress -= Partition_RecoverProgress;
            partitionds.RecoverSignleFile -= Partition_RecoverSignleFile;
            partitionds.RecoveryFinished -= PartitionScan_RecoveryFinished;
        }

        private FileItem CreateRoot()
        {
            var items = Parameter.SDCardParameter.SelectedItems;
            // IsRoot marks this node as a container; with no selected items it is returned with no
            // children.
            FileItem root = new FileItem
            {
                IsRoot = true
            };
            foreach (var item in items)
            {
                root.Child.Add(item._file);
            }
            return root;
        }

        private void Partition_RecoverProgress(double obj)
        {
            IsWaittingAnimation = false;
            TransmissionProgress = obj;
            // The format "0.00" prints two decimals, e.g. 12.5 gives "12.50".
            TransmissionProgressTip = StringExtension.Format(GetResourceValue(nameof(ConstantString.SDCardRecvoer_Transmission_ProgressTip)), obj.ToString("0.00"));
        }

        private void Partition_RecoverSignleFile(RecoverySignleFile obj)
        {
        }

        private void PartitionScan_RecoveryFinished(RecoverResult obj)
        {
            // Only a Nofile result counts as failure. The successCount is added to
            // ResultDataManager whatever the result type.
            ModuleParameter.IsTransferSuccess = obj.resultType != RecoverResultType.Nofile;
            ResultDataManager.Instance.AddSuccessCount(obj.successCount);
            AddNavigateParameter(Project.Enums.Control.NavigationParameter.TransmissionResult, ModuleParameter);
            RequestNavigate(nameof(Project.Enums.Control.NavigationName.Recover_SwitchFunction), Project.Enums.Control.NavigationName.Frame_NavigationStartMenu);
        }

        public override void OnCommandStop()
        {
            // Unlike the device transmission, the scan is used without a null check, so
            // SDCardParameter and partitionScan must be set when Stop is pressed.
            Parameter.SDCardParameter.partitionScan.SkipThread(()=>
            {
                bool isOk = OpenConfirmationWindow(
                    GetResourceValue(nameof(ConstantString.PromptWindow_Tranfering_Stop)),
                    ConfirmWindowButtonType.OK_CANCEL);
                this.ModuleParameter.IsTransferSkiped = isOk;
                return isOk;
            });
        }
    }
}
