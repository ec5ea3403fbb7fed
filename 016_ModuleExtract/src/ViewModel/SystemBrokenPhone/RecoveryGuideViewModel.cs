/*
 * Recovery-mode guide used inside the extraction flow. It marks itself as part of the extract
 * module, records a tracking event with the selected category string on entry, and always moves to
 * RepairFlashVerifyView next, whatever operation is passed in.
 */
using Module.Base.Enums;
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.CommonControl.Guide;
using Project.Enums.Control;
using Project.Enums.Data;
using Module.Extract.Model;
using Service.Android.Connection;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class RecoveryGuideViewModel : EnterRecoveryViewModel
    {
        public RecoveryGuideViewModel()
        {
            IsExtractModule = true;
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.AndroidToRecover, Base.Model.Parameter.TrackingLableType.FunProcess, ((ExtractModuleParameter)ModuleParameter).SelectedTypeString);
        }

        public override void NextPage(OperateEnum operateEnum)
        {
            RequestNavigate("Extract_SwitchFunction", NavigationName.RepairFlashVerifyView);
        }

        /// <summary>
        /// Returns the resource key for the guide step text shown in this flow.
        /// </summary>
        public override string SetRecoveryGuideStep()
        {
            return "Extract_Broken_Content";
        }
    }
}
