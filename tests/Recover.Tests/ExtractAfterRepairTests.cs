using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New.Info;
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.Complete;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract;
using Module.Extract.Model;
using Module.Recover;
using Module.Recover.Model;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Data;
using Tests.Shared;
using Xunit;

namespace Recover.Tests
{
    /// <summary>
    /// Extract's broken-phone path after the phone is repaired: the phone that comes back is read
    /// by Recover's pages, with a recover state made of what was chosen to extract.
    /// </summary>
    [Collection("Recover pages")]
    public class ExtractAfterRepairTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "repaired-phone-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public ExtractAfterRepairTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            PhoneOnUsb.StartMonitor();
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task TheRepairedPhoneOpensTheDataPageWithARecoverStateOfTheChosenData()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Repaired Pixel\"}");
            using (var phone = new EmulatedPhone(_folder, "EMU0102"))
            {
                phone.Start();
                await PhoneOnUsb.Connect("EMU0102");
                RecoverPagesTests.Init();
                var pages = new ModulePages(new ModuleContainerExtract(), new ModuleContainerRecover());
                var root = new DataCategoryBase(DataCategory.DataManager);
                foreach (DataCategory category in new[] { DataCategory.Contacts, DataCategory.Call, DataCategory.Photo })
                {
                    root.Child.Add(new DataCategoryBase(category) { Parent = root, IsChecked = category != DataCategory.Photo });
                }
                var extract = new ExtractModuleParameter { NavigationBarVM = new RecoverPagesTests.Frame(), IsTransferSuccess = true };
                extract.phoneParameter.CategoryRoot = root;
                var parameters = new NavigationParameters();
                parameters.Add(NavigationParameter.Param.ToString(), extract);
                var flashed = (CompletedBaseViewModel)pages.Open(nameof(NavigationName.FlashRomComplete), parameters);
                int before = RecoverPagesTests.NavigationCount;

                flashed.OnCommandLeftButton();
                for (int i = 0; i < 300 && RecoverPagesTests.NavigationCount == before; i++)
                {
                    await Task.Delay(100);
                }
                var next = RecoverPagesTests.LastNavigation();
                Assert.Equal(nameof(NavigationName.ConnectTipView), next.Source);
                var connected = (DeviceConnectedViewModel)pages.Open(next.Source, next.Parameters);
                connected.CommandStart.Execute(null);

                next = RecoverPagesTests.LastNavigation();
                Assert.Equal("Extract_SwitchFunction", next.Region);
                Assert.Equal(nameof(NavigationName.BackUpRecord_DC), next.Source);
                var recover = (RecoverModuleParameter)next.Parameters[NavigationParameter.Param.ToString()];
                Assert.True(recover.IsFromExtractModule);
                Assert.Same(extract, recover.ExtractModuleParamwter);
                Assert.Equal("EMU0102", recover.DeviceRecoverParameter.DeviceNumber);
                Assert.Equal(new List<DataCategory> { DataCategory.Contacts, DataCategory.Call }, recover.DeviceRecoverParameter.SelectedCategorys.Select(p => p.CategoryType).ToList());
                // The data page takes it as its own, and its back hands extract's phone page (which
                // builds WPF controls as it opens, so it is not opened here) the extract state.
                var data = (Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)pages.Open(next.Source, next.Parameters, next.Region);
                Assert.False(recover.DeviceRecoverParameter.IsNeedReadData);
                for (int i = 0; i < 300 && data.IsLoadingData; i++)
                {
                    await Task.Delay(100);
                }
                data.OnGoBackEvent();
                next = RecoverPagesTests.LastNavigation();
                Assert.Equal(nameof(NavigationName.Phone_SwitchFunction), next.Source);
                Assert.Same(extract, next.Parameters[NavigationParameter.Param.ToString()]);
            }
        }
    }
}
