using Module.Base.ViewModel.Module;
using Prism.Commands;
using Project.Enums.Control;

namespace Project.Shell.ViewModel
{
    /// <summary>
    /// The home page (MainView): each tile opens its module in the shell's main region. The module
    /// name is set first, so the buy, activate and support actions of the main window follow the
    /// open module.
    /// </summary>
    public class MainViewModel : ModuleBase
    {
        /// <summary>
        /// The parameter is the tile's name in MainView.
        /// </summary>
        public DelegateCommand<string> OpenModuleCommand { get; }

        public MainViewModel()
        {
            OpenModuleCommand = new DelegateCommand<string>(OnOpenModule);
        }

        private void OnOpenModule(string tile)
        {
            // Each module registers its first page under the name given here (its ModuleContainer).
            switch (tile)
            {
                case "Recover":
                    OpenModule(NavigationName.Recover_MainView, NavigationName.RecoverView);
                    break;
                case "Extract":
                    OpenModule(NavigationName.ExtractView, NavigationName.ExtractView);
                    break;
                case "Repair":
                    OpenModule(NavigationName.Repair, NavigationName.FixView);
                    break;
                case "Reinstall":
                    OpenModule(NavigationName.Reinstall, NavigationName.ReinstallOSView);
                    break;
                case "Clean":
                    OpenModule(NavigationName.Clean_Main, NavigationName.CleanSystemView);
                    break;
                case "DeviceData":
                    OpenModule(NavigationName.MainView, NavigationName.DeviceManageView);
                    break;
                case "Remove":
                    OpenModule(NavigationName.RemoveView, NavigationName.RemoveView);
                    break;
                case "Bypass":
                    OpenModule(NavigationName.ByPassView, NavigationName.ByPassView);
                    break;
            }
        }

        private void OpenModule(NavigationName firstPage, NavigationName module)
        {
            CurrentModuleName = module;
            RequestNavigate(RegionNames.Shell_MainView, firstPage);
        }
    }
}
