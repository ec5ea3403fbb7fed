/*
 * Shows the finish page for a SIM card export to the PC. On navigation it sets the title, tip and
 * button captions from ModuleParameter.IsTransferSuccess, enables the home and back buttons, and
 * records the outcome classified from ResultDataManager. The left button opens the export folder.
 * The right button and going back both return to the function page, but only the right button sets
 * sIMParameter.IsBack and records Done or Try.
 */
using System.Windows;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter.Dialog;
using Module.Base.Utilities;
using Module.Base.ViewModel.Complete;
using Project.Enums.Control;
using Prism.Commands;
using Prism.Regions;
using Utilities;
using Utilities.AppTool;
using Utilities.Common;
using Key = Utilities.Common.Key;
using Module.Extract.Model;
using Module.Extract.Enums;
using Prism.Events;
using Module.Base.Model.Parameter;
using Utilities.WPF.UI;
using Utilities.WPF;
using Module.Extract.Tool;
using Prism.Modularity;
using Project.Events;
using Service.Export;
using Module.Base.Enums;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMTransmissionCompleteViewModel : CompletedBaseViewModel
    {
        #region Public Method

        public override void OnCommandLeftButton()
        {
            // Always reports PC/Check and opens ExportBase.ExportPath, whatever the outcome.
            ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.PC, Key.Check);
            Utilities.Win32.WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath, "");
        }

        /// <summary>
        /// Right button: sets sIMParameter.IsBack, records Done on success or Try on failure, then
        /// returns to WebPage_ExtractFunction in both cases.
        /// </summary>
        public override void OnCommandRightButton()
        {
            (ModuleParameter as ExtractModuleParameter).sIMParameter.IsBack = true;
            if (ModuleParameter.IsTransferSuccess)
            {
                ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.PC, Key.Done);
            }
            else
            {
                ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.PC, Key.Try);
            }
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.WebPage_ExtractFunction);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
            TraceDateCommit();
        }
        #endregion
        #region Private Method
        /// <summary>
        /// init ui
        /// </summary>
        private void InitUI()
        {
            // On success, the plural tip is used only for more than one item: SuccessCount 1
            // selects Extract_Transfer_Complete_Tip and 4 selects the plural key, each formatted
            // with the count. Failure shows a fixed tip and a Retry caption, and leaves the share
            // area and NoContent as they are.
            if (ModuleParameter.IsTransferSuccess)
            {
                ShowShareContent = true;
                CompleteTitle = GetResourceValue("Extract_Transfer_Complete_Title");
                CompleteTip = string.Format(GetResourceValue(SuccessCount > 1 ? "Extract_Transfer_Complete_Tips" : "Extract_Transfer_Complete_Tip"), SuccessCount);
                YesConnect = GetResourceValue("SDCardRecvoer_Finished_Success_Button_CheckFile");
                this.NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
            }
            else
            {
                CompleteTitle = GetResourceValue("Extract_Transfer_Failed_Title");
                CompleteTip = GetResourceValue("Extract_Transfer_Failed_Tip");
                YesConnect = GetResourceValue("Button_Retry");
            }
            // Home and back navigation are turned back on in both outcomes.
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        /// <summary>
        /// create Trace
        /// </summary>
        private void TraceDateCommit()
        {
            // Uses the same outcome classification as the Google backup complete page: an empty
            // ResultList is Successfully, no successes is Failure, and successes with failures is
            // Partial_Success. The result is always reported with Key.PC.
            string isSuccess = "";
            if (ResultDataManager.Instance.ResultList.Count == 0)
            {
                isSuccess = Key.Successfully;
            }
            else if (ResultDataManager.Instance.SuccessCount == 0)
            {
                isSuccess = Key.Failure;
            }
            else if ((ResultDataManager.Instance.SuccessCount > 0) && (ResultDataManager.Instance.ResultList.Count > 0))
            {
                isSuccess = Key.Partial_Success;
            }
            else
            {
                isSuccess = Key.Stop;
            }
            ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Page_ButtonFinished, Key.PC, isSuccess);
        }
        #endregion
        #region Event Handle
        /// <summary>
        /// Both share handlers run the base share handling first, then report the fixed Key.ES
        /// tracking key.
        /// </summary>
        protected override void OnCommandFacebookShare()
        {
            base.OnCommandFacebookShare();
            ModuleParameter.SubmitAction(EventCategory.Push, EventAction.Push_Facebook, TrackingLableType.Parameter_ChooseTheFunction, Key.ES);
        }

        protected override void OnCommandTwitterShare()
        {
            base.OnCommandTwitterShare();
            ModuleParameter.SubmitAction(EventCategory.Push, EventAction.Push_Twitter, TrackingLableType.Parameter_ChooseTheFunction, Key.ES);
        }

        public override void OnGoBackEvent()
        {
           // Goes straight to the function page without calling the base handler or setting
           // sIMParameter.IsBack, unlike the right button.
           RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.WebPage_ExtractFunction);
        }
        #endregion
    }
}
