/*
 * Builds the end-of-flash result page from the shared parameter. On arrival it reports the device
 * and bumps a stored usage count. It then picks the title, tip, buttons and animation from the
 * operation and its success flag. Finally it re-enables the navigation buttons that the flashing
 * page turned off. Both buttons lead back to the reinstall home page.
 */
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Complete;
using Core.Tracing.Enum;
using Module.Reinstall.Model;
using Project.Enums.Control;
using Prism.Regions;
using Service.DllResSvrLibrary;
using CommonServiceLocator;

namespace Module.Reinstall.ViewModel
{
    public class ReinstallFlashRomCompleteViewModel : CompletedBaseViewModel
    {
        //返回重新安装
        public override void OnCommandLeftButton()
        {
            RequestNavigate("Reinstall_MainView", NavigationName.Reinstall_HomeView);
        }

        //完成重新安装
        public override void OnCommandRightButton()
        {
            RequestNavigate("Reinstall_MainView", NavigationName.Reinstall_HomeView);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
        }

        private void InitUI()
        {
            // Reports the device first, using the serial and name stored when the device was
            // picked.
            Commit();
            var register = ServiceLocator.Current.GetInstance<IRegisterService>();
            var tuple = register.ReadUsedTimes();
            // The count grows by one per visit only while it is below 3, so it stops at 3: a read
            // of 1 writes 2, and a read of 3 writes nothing.
            if (tuple.Item1 < 3)
            {
                register.UpdateUsedTimes("upgradeos", tuple.Item1 + 1);
            }

            bool result = (ModuleParameter as ReinstallModuleParameter).IsTransferSuccess;
            // Any operation other than Reinstall is shown with the upgrade texts.
            if ((ModuleParameter as ReinstallModuleParameter).op == Operation.Reinstall)
            {
                CompleteTitle = GetResourceValue(result ? "Reinstall_Install_Success_Title" : "Reinstall_Install_Failed_Title");
                CompleteTip = GetResourceValue(result ? "Reinstall_Install_Success_Description" : "Reinstall_Install_Failed_Description");
            }
            else
            {
                CompleteTitle = GetResourceValue(result ? "Reinstall_Upgrade_Success_Title" : "Reinstall_Upgrade_Failed_Title");
                CompleteTip = GetResourceValue(result ? "Reinstall_Upgrade_Success_Description" : "Reinstall_Upgrade_Failed_Description");
            }

            YesConnect = GetResourceValue(result ? "Pepair_Flash_Rom_Complete_Done" : "Reinstall_Failed_TryAgain");

            // The secondary button appears only on failure, offering a way back; on success it
            // stays hidden.
            if (!result)
            {
                NoContent = GetResourceValue("Reinstall_Failed_Back");
            }
            ShowNoContent = !result;

            //动画
            if (result)
            {
                CompleteAnimation = new AnimationFinishedSuccessView();
            }
            else
            {
                CompleteAnimation = new AnimationFinishedFailedView();
            }
            // The flashing page disabled both buttons; they are restored here so the user can
            // leave.
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        private void Commit()
        {
            var SerialNumber = (ModuleParameter as ReinstallModuleParameter).SerialNumber;
            var DeviceName = (ModuleParameter as ReinstallModuleParameter).DeviceName;
            CommitDevice(PageType.ReinstallOS_Reinstall, SerialNumber, DeviceName);
        }

        protected override void OnCommandFacebookShare()
        {
            base.OnCommandFacebookShare();
            // After the base share runs, records the share under the Share category, labelled as a
            // Reinstall OS share.
            ModuleParameter.SubmitAction(EventCategory.Share, EventAction.FacebookShare, TrackingLableType.Type,
                "Reinstall OS");
        }

        protected override void OnCommandTwitterShare()
        {
            base.OnCommandTwitterShare();
            ModuleParameter.SubmitAction(EventCategory.Share, EventAction.TwitterShare, TrackingLableType.Type,
               "Reinstall OS");
        }
    }
}
