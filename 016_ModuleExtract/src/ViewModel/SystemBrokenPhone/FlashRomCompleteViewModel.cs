/*
 * Shows whether flashing succeeded or failed, based on IsTransferSuccess. The left button prepares
 * extraction of the categories chosen on the home page and then waits for an Android device. The
 * wait runs on a worker thread and polls the connection at ten-second intervals while retryCount
 * lasts. The result callback returns to the main thread and goes to ConnectTipView if a device is
 * present, or to UnConnectView if not.
 */
using Module.Base.Model.Parameter;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Complete;
using Project.Enums.Control;
using System;
using System.Linq;
using Module.Extract.Model.Phone;
using Module.Extract.Model;
using System.Collections.Generic;
using Module.Base.Model.DataDisplayed;
using Utilities.ThreadInvoke;
using System.Threading;
using Module.Base.Model.Parameter.Navigate;
using Service.Android.Connection;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class FlashRomCompleteViewModel : CompletedBaseViewModel
    {
        /// <summary>
        /// Counts down during the device wait, and InitUI resets it to 5 on each visit. The wait
        /// therefore lasts at most five polls, about 50 seconds of sleep.
        /// </summary>
        int retryCount = 5;
        public override void OnCommandLeftButton()
        {
            AddNavigateParameter(NavigationParameter.GuideParameter, null);

            // Each checked child of CategoryRoot becomes a new DataCategoryBase of the same
            // ItemType in ExtendParameter.SelectedCategorys.
            var selectList = (ModuleParameter as ExtractModuleParameter).phoneParameter.CategoryRoot.Child.Where(t => t.IsChecked == true).ToList();
            var category = new List<DataCategoryBase>();
            selectList.ForEach(t => category.Add(new DataCategoryBase(t.ItemType)));
            ModuleParameter.ExtendParameter = new ExtendParameter();
            ModuleParameter.ExtendParameter.SelectedCategorys = category;
            ModuleParameter.ExtendParameter.IsFromExtractModule = true;

            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.FlashRomComplete, Base.Model.Parameter.TrackingLableType.FunEntrance, "Click", (ModuleParameter as ExtractModuleParameter).SelectedTypeString);

            LeftLoading = true;
            FunctionInvoke.InvokeByThread(() =>
            {
                // IsHasDevice is tested before each poll, so a device that is already connected
                // skips the loop with no sleep at all.
                while (!AndroidConnect.Instance.IsHasDevice && retryCount > 0)
                {
                    retryCount--;
                    AndroidConnect.Instance.GetFirstConnectDevice();
                    Thread.Sleep(10000);
                }
            }, "Wait_Flash_Connected_Thread", (error) =>
            {
            }, (r) =>
            {
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    LeftLoading = false;
                    if (AndroidConnect.Instance.IsHasDevice)
                    {
                        RequestNavigate("Extract_SwitchFunction", NavigationName.ConnectTipView);
                    }
                    else
                    {
                        // This flag marks that the unconnected view was reached without a device
                        // after the wait.
                        ModuleParameter.IsHomeToUnConnectView = true;
                        RequestNavigate("Extract_SwitchFunction", NavigationName.UnConnectView);
                    }
                });
            });
        }

        public override void OnCommandRightButton()
        {
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
        }

        private void InitUI()
        {
            retryCount = 5;
            if (ModuleParameter.IsTransferSuccess)
            {
                CompleteTitle = GetResourceValue("Pepair_Flash_Rom_Complete_Title");
                CompleteTip = GetResourceValue("Pepair_Flash_Rom_Complete_Tip");
                YesConnect = GetResourceValue("Pepair_Flash_Rom_Complete_Done");
                CompleteAnimation = new AnimationFinishedSuccessView();
            }
            else
            {
                CompleteTitle = GetResourceValue("Pepair_Flash_Rom_Failed_Title");
                CompleteTip = GetResourceValue("Pepair_Flash_Rom_Failed_Tip");
                YesConnect = GetResourceValue("Pepair_Flash_Rom_Failed_Restart");
                CompleteAnimation = new AnimationFinishedFailedView();
            }
            ShowNoContent = false;
        }

        /// <summary>
        /// Back always returns to the broken-phone home page.
        /// </summary>
        public override void OnGoBackEvent()
        {
            RequestNavigate("Extract_SwitchFunction", NavigationName.PhoneBreakHomeView);
        }
    }
}
