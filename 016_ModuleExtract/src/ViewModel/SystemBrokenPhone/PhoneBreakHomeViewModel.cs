/*
 * Home page of broken-phone extraction. It lists six data categories as checkable children of one
 * root, all checked by default, and enables Next only while at least one is checked. Next writes
 * the checked category types into ExtractModuleParameter as a comma-separated string, checks the
 * USB connection and device brand, and moves to the OEM unlock guide with a Samsung guide
 * parameter. Each visit replaces phoneParameter with a new PhoneParameter that points at the same
 * category tree, so later pages read the user's choices from it.
 */
using Module.Base.Enums;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Commands;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Project.Events.FunctionButton;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Utilities.WPF.UI;
using Module.Base.Model;
using Service.Android.Connection;
using Module.Extract.Model;
using Module.Extract.Model.Phone;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class PhoneBreakHomeViewModel : GuideViewModelBase
    {
        /// <summary>
        /// Built once in the constructor and kept across visits, so the user's checks survive
        /// navigating away and back.
        /// </summary>
        private DataCategoryBase categoryRoot;
        private bool isNextButtonEnabled;
        private TextBlock _furtherSupportText;

        public DataCategoryBase CategoryRoot
        {
            get { return categoryRoot; }
            set { SetProperty(ref categoryRoot, value); }
        }

        public DelegateCommand CommandNext { get; }

        public bool IsNextButtonEnabled
        {
            get { return isNextButtonEnabled; }
            set { SetProperty(ref isNextButtonEnabled, value); }
        }

        public TextBlock FurtherSupportText
        {
            get { return _furtherSupportText; }
            set { SetProperty(ref _furtherSupportText, value); }
        }

        public PhoneBreakHomeViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
            CreateSupportDataItem();
        }

        private void OnCommandNext()
        {
            var builder = new StringBuilder();
            // The types are joined as "Contact,Photo," when those two are checked, and the
            // trailing comma is then removed to give "Contact,Photo".
            foreach (var item in CategoryRoot.Child)
            {
                if (item.IsChecked == true)
                    builder.Append($"{((DataCategoryBase)item).CategoryType},");
            }
            // This relies on at least one checked child, which the enabling rules keep; with an
            // empty builder the start index would be -1.
            var selectedTypeString = builder.ToString().Remove(builder.Length - 1, 1);
            ((ExtractModuleParameter)ModuleParameter).SelectedTypeString = selectedTypeString;

            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.DownloadRomClick, Base.Model.Parameter.TrackingLableType.FunEntrance, "Click", selectedTypeString);

            // After the no-USB dialog the method does not return, and it goes on to the brand
            // check and the guide.
            if (!AndroidConnect.Instance.IsHasUsbDevice)
            {
                OpenDialogWindow(DialogWindowName.NotUSBConnectView);
            }
            // A non-Samsung device stops the flow here, and no guide parameter is set.
            if (AndroidConnect.Instance.IsHasNotSamsungDevice)
            {
                OpenConfirmationWindow(GetResourceValue("Bypass_Error_Message_Device"), ConfirmWindowButtonType.OK);
                return;
            }

            GuideParameter guideParameter = new GuideParameter
            {
                PreRegionName = "Extract_SwitchFunction",
                PreViewName = NavigationName.PhoneBreakHomeView,
                BrandEnum = BrandEnum.Samsung,
            };
            AddNavigateParameter(NavigationParameter.GuideParameter, guideParameter);
            RequestNavigate("Extract_SwitchFunction", NavigationName.OemUnlockGuideView);
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            AndroidConnect.Instance.ChangeCheckSamsungDriverStatus(true);

            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            (ModuleParameter as ExtractModuleParameter).phoneParameter = new PhoneParameter();
            (ModuleParameter as ExtractModuleParameter).phoneParameter.CategoryRoot = categoryRoot;
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.ExtractModuleHomePage);
            
            // Next is cleared first and then recomputed from the root's current check state on the
            // line below.
            IsNextButtonEnabled = false;
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            CategoryRoot_CheckChangedEvent(new SelectionChagedArg { Data = categoryRoot });
            // The support text holds a clickable link that opens the support dialog.
            FurtherSupportText = UITool.CreateClickTextBlock(GetResourceValue("PhoneBreak_Note_Tip2"), GetBrushValue("Brush_Foreground_Explian"),
                "XXXX", GetResourceValue("PhoneBreak_Note_Link"), new DelegateCommand(() =>
                {
                    OpenSupportDialogWindow(0);
                }), "StyleFontButton");
        }

        private void CreateSupportDataItem()
        {
            // The root is subscribed before the children are added, and its IsChecked is set only
            // after all six children are in place.
            CategoryRoot = new DataCategoryBase(DataCategory.BrokenPhoneRoot);
            CategoryRoot.CheckChangedEvent += CategoryRoot_CheckChangedEvent;

            List<DataCategory> dataCategories = new List<DataCategory>()
            {
                DataCategory.Contact, DataCategory.Message, DataCategory.CallLog,
                DataCategory.Photo,
                DataCategory.WhatsApp,
                DataCategory.Video
            };

            foreach (DataCategory dataCategory in dataCategories)
            {
                DataCategoryBase itemType = new DataCategoryBase(dataCategory);
                itemType.Parent = CategoryRoot;
                itemType.IsAsChildren = true;
                itemType.IsChecked = true;
                itemType.RegistCheckedChangedEvent(OnCheckedChanged);
                CategoryRoot.Child.Add(itemType);
            }
            CategoryRoot.IsChecked = true;
            CategoryRoot.RegistCheckChangedEvent();
        }
				
		private void CategoryRoot_CheckChangedEvent(SelectionChagedArg obj)
        {
            // Enabled unless the root's IsChecked equals false.
            IsNextButtonEnabled = !(obj.Data.IsChecked == false);
        }

        private void OnCheckedChanged(DataItemBase obj)
        {
            // Recomputed from every child on each change, so unchecking the last one disables
            // Next.
            IsNextButtonEnabled = CategoryRoot.Child.Any(j => j.IsChecked == true);
        }
    }
}
