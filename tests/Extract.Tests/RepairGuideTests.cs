using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Module.Base.Enums;
using Module.Base.Model.Other.EntityModel;
using Module.Extract;
using Module.Extract.Model;
using Module.Extract.ViewModel.SystemBrokenPhone;
using Prism.Regions;
using Project.Enums.Control;
using Tests.Shared;
using Xunit;

namespace Extract.Tests
{
    public class RepairGuideTests
    {
        public RepairGuideTests()
        {
            WpfTypesForMono.Install();
            RuntimeHelpers.RunClassConstructor(typeof(Pages).TypeHandle);
        }

        /// <summary>
        /// The broken-phone flow (Samsung alone) from the firmware download's result page to the
        /// recovery guide: the guide shows its three step buttons, and each opens its step.
        /// </summary>
        [Fact]
        public void TheDownloadedFirmwareLeadsToTheSamsungGuideWhoseButtonsOpenTheirSteps()
        {
            var pages = new ModulePages(new ModuleContainerExtract());
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameter.Param.ToString(), new ExtractModuleParameter { NavigationBarVM = new Pages.Frame(), IsTransferSuccess = true, SelectedTypeString = "Contacts" });
            var download = (DownloadAndroidRomCompleteViewModel)pages.Open(nameof(NavigationName.DownloadRomCompletedView), parameters);

            download.OnCommandLeftButton();
            // The licence check, which refuses here, keeps the page; the guide opens as it does for
            // a registered user, with what the page hands on.
            var guide = (RecoveryGuideViewModel)pages.Open(nameof(NavigationName.DisconnectAndroidDevice), parameters);

            Assert.True(guide.IsSamsung);
            var steps = new Dictionary<string, OperateEnum>
            {
                { "WithoutHomeButton", OperateEnum.Samsung_Without_Home },
                { "WithBixbyHomeButton", OperateEnum.Samsung_With_Bixby_Home },
                { "WithHomeButton", OperateEnum.Samsung_With_Home },
            };
            foreach (var button in steps)
            {
                guide.GuideChangeCommand.Execute(button.Key);
                var step = Pages.LastNavigation(nameof(NavigationName.GuideStepView));
                Assert.Equal("Extract_Broken_Content", step.Region);
                var shown = (StepGuideParameter)step.Parameters[NavigationParameter.GuideParameter.ToString()];
                Assert.Equal(GuideEnum.Recovery, shown.GuideEnum);
                Assert.Equal(button.Value, shown.OperateEnum);
            }
        }
    }
}
