/*
 * Shows which Google account is signed in, with its name and address, and moves the
 * Extract_SwitchFunction region to other views. OnNavigatedTo fills both fields from the shared
 * ExtractModuleParameter and turns on the navigation bar back button. Sign-out and back both
 * return to the function switch view. Check-file goes to the file check view.
 */
using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;

namespace Module.Extract.ViewModel.GoogleBackup
{
    public class GoogleUserinfoViewModel: GuideViewModelBase
    {

        /// <summary>
        /// Assigned only in OnNavigatedTo, so it is null until the first navigation to this view.
        /// </summary>
        private Model.ExtractModuleParameter extract;
        private string _name;
        /// <summary>
        /// Holds the account address that is shown through MyProperty.
        /// </summary>
        private string storyge;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string MyProperty
        {
            get { return storyge; }
            set { SetProperty(ref storyge, value); }
        }

        public DelegateCommand SignOutCommand { get; set; }

        public DelegateCommand CheckFileCommand { get; set; }
        public GoogleUserinfoViewModel()
            :base()
        {
            SignOutCommand = new DelegateCommand(OnSignOut);
            CheckFileCommand = new DelegateCommand(OnCheckFile);

        }

        /// <summary>
        /// Only navigates. It has the same target as OnGoBackEvent.
        /// </summary>
        private void OnSignOut()
        {
            RequestNavigate(

                RegionNames.Extract_SwitchFunction,

                NavigationName.ExtractGoogleUserViewToSwitchFunction);
        }


        private void OnCheckFile()
        {
            RequestNavigate(

                 RegionNames.Extract_SwitchFunction,
                 NavigationName.ExtractGoogleUserViewToFileCheckViewView);
        }


        /// <summary>
        /// Shows the signed-in account and turns the navigation bar back button on and makes it
        /// usable, since the import page hides it.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The hard cast throws if ModuleParameter is another type. When CloudInfo is null, the
            // ?. below leaves Name null and no name is shown.
            extract = (Model.ExtractModuleParameter)ModuleParameter;
            // The page shows the signed-in account: its name and its address.
            Name = extract.googleParameter.CloudInfo?.Name;
            MyProperty = extract.googleParameter.Account;
            extract.NavigationBarVM.IsBackButtonEnabled = true;
            extract.NavigationBarVM.IsShowBackButton = true;
        }


        public override void OnGoBackEvent()
        {
            // The base handler runs before this view requests its own navigation.
            base.OnGoBackEvent();
            RequestNavigate(
                RegionNames.Extract_SwitchFunction,
                NavigationName.ExtractGoogleUserViewToSwitchFunction);
        }
    }
}
