using Prism.Regions;

namespace Module.Recover.ViewModel.Analysis.Deep.Root
{
    /// <summary>
    /// The phone is not rooted: the page that tells how deep recovery needs root.
    /// </summary>
    public class DRNotRootViewModel : DRRootProcessViewModelBase
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate("Recover_SwitchFunction", Project.Enums.Control.NavigationName.DR_Main);
            base.OnGoBackEvent();
        }
    }
}
