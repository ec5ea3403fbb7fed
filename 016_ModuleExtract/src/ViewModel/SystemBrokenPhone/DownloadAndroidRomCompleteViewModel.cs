/*
 * Shows the result page after an Android ROM download and decides where to go next. InitUI picks
 * success or failure texts from ModuleParameter.IsTransferSuccess and sets the animation and
 * navigation-bar buttons. The left button retries through SystemRepairOne on failure; on success
 * it stores a Samsung guide parameter, records a tracking action and, if the registration check
 * passes, moves to DisconnectAndroidDevice. Going back always returns to SystemRepairOne.
 */
namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    using Core.Tracing.Enum;

    using Module.Base.Utilities;
    using Module.Base.Model;
    using Module.Base.Model.Parameter;
    using Module.Base.ViewModel.Complete;
    using Module.Base.View.Animation;
    using Module.Extract.Model;

    using Prism.Regions;

    using Project.Enums.Control;

    using Service.Export;

    public class DownloadAndroidRomCompleteViewModel : CompletedBaseViewModel
    {
        #region Events
        /// <summary>
        /// 左按钮事件
        /// </summary>
        public override void OnCommandLeftButton()
        {
            // On failure the left button reads "Button_Retry", so it returns to the repair start
            // page.
            if (!this.ModuleParameter.IsTransferSuccess)
            {
                this.RequestNavigate("Extract_SwitchFunction", NavigationName.SystemRepairOne);
                return;
            }

            // The guide's back and next targets are the connect-phone and select-data pages in the
            // same region, carrying the category string chosen earlier.
            GuideParameter parameter = new GuideParameter()
            {
                PreRegionName = "Extract_SwitchFunction",
                PreViewName = NavigationName.ExtractAndroidConnectPhone,
                NextRegionName = "Extract_SwitchFunction",
                NextViewName = NavigationName.ExtractAndroidSelectData,
                BrandEnum = Base.Enums.BrandEnum.Samsung,
                SelectedCategoryString = ((ExtractModuleParameter)this.ModuleParameter).SelectedTypeString
            };
            // Stored before the registration check, so it is already in place when the check
            // returns early.
            this.AddNavigateParameter(NavigationParameter.GuideParameter, parameter);

            // The tracking action is recorded on every successful left click, including when the
            // registration check then stops navigation.
            this.ModuleParameter.SubmitAction(EventAction.RepairAndroidDownload, TrackingLableType.ClickPosition, new object[] { "Click", ((ExtractModuleParameter)this.ModuleParameter).SelectedTypeString });

            // When the check fails, the method returns without leaving this page.
            if (!this.CheckIsRegisted(PageType.ExtractPhoneData, "", true, false))
            {
                return;
            }

            this.RequestNavigate("Extract_SwitchFunction", NavigationName.DisconnectAndroidDevice);
        }

        /// <summary>
        /// 右按钮事件
        /// </summary>
        public override void OnCommandRightButton()
        {
            
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// 加载通知事件
        /// </summary>
        /// <param name="navigationContext">参数</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Runs after the base handling so the texts match the current IsTransferSuccess.
            InitUI();
        }

        private void InitUI()
        {
            if (this.ModuleParameter.IsTransferSuccess)
            {
                // The success keys are spelled "Pepair_" while the failure keys use "Repair_"; the
                // lookups use the keys exactly as given.
                this.CompleteTitle = GetResourceValue("Pepair_Download_Rom_Complete_Title");
                this.CompleteTip = GetResourceValue("Pepair_Download_Rom_Complete_Tip");
                this.YesConnect = GetResourceValue("Pepair_Download_Rom_Complete_StartRepair");
            }
            else
            {
                this.CompleteTitle = GetResourceValue("Repair_Download_Rom_Failed_Title");
                this.CompleteTip = GetResourceValue("Repair_Download_Rom_Failed_Tip");
                this.YesConnect = GetResourceValue("Button_Retry");
            }

            // The same animation is shown on both outcomes.
            this.ShowNoContent = false;
            this.CompleteAnimation = new AnimationDownloadFirmwareCompleteView();

            // Back, home and back-enabled are all switched on for both outcomes.
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        /// <summary>
        /// 后退通知事件
        /// </summary>
        public override void OnGoBackEvent()
        {
            // Back leads to the same page as the failure retry, whatever the download result.
            this.RequestNavigate("Extract_SwitchFunction", NavigationName.SystemRepairOne);
        }
        #endregion
    }
}
