using Module.Base.ViewModel.Module;
using Prism.Regions;
using Project.Enums.Control;

namespace Module.Recover.ViewModel.Analysis.WhatsApp
{
    /// <summary>
    /// Shown when importing the phone's WhatsApp data failed; Back returns to the WhatsApp
    /// recovery's first page, which the import page's Back was hidden from.
    /// </summary>
    public class FailurePromptViewModel : ModuleBase
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.RecoverMain);
            base.OnGoBackEvent();
        }
    }
}
