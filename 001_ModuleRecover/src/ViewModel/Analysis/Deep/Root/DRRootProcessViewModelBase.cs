using Module.Base.ViewModel.Module;
using Module.Recover.Model;
using Prism.Regions;

namespace Module.Recover.ViewModel.Analysis.Deep.Root
{
    /// <summary>
    /// Base of the deep recovery's root pages (check, not rooted, rooting, failed): they work on
    /// the module's recover parameter.
    /// </summary>
    public abstract class DRRootProcessViewModelBase : ModuleBase
    {
        protected RecoverModuleParameter _recoverModuleParameter;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            _recoverModuleParameter = (RecoverModuleParameter)ModuleParameter;
        }
    }
}
