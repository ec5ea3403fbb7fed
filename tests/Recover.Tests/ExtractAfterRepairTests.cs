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
using Module.Extract.ViewModel.SystemBrokenPhone;
using Module.Recover;
using Module.Recover.Model;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Data;
using Tests.Shared;
using Utilities.Config;
using Xunit;

namespace Recover.Tests
{
    /// <summary>
    /// Extract's broken-phone path after the phone is repaired: the phone that comes back is read
    /// by Recover's pages, with a recover state made of what was chosen to extract on the broken
    /// phone's home page, and what it lists is written to the computer.
    /// </summary>
    [Collection("Recover pages")]
    public class ExtractAfterRepairTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "repaired-phone-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public ExtractAfterRepairTests()
        {
            RecoverPagesTests.Init();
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
        public async Task TheRepairedPhoneOpensTheDataPageWithARecoverStateOfTheChosenData_WhichListsAndExportsThem()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Repaired Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "contacts.json"),
                "[{\"id\":\"3\",\"displayname\":{\"value\":\"Ann Lee\"},\"phoneData\":[{\"value\":\"+15550101\",\"lable\":\"mobile\"}]}," +
                "{\"id\":\"4\",\"displayname\":{\"value\":\"Bo Berg\"},\"phoneData\":[{\"value\":\"+15550102\",\"lable\":\"home\"}]}]");
            File.WriteAllText(Path.Combine(_folder, "sms.json"),
                "[{\"id\":11,\"threadId\":5,\"address\":\"+15550101\",\"body\":\"Lunch at noon?\",\"date\":1700000000000,\"type\":1}," +
                "{\"id\":12,\"threadId\":5,\"address\":\"+15550101\",\"body\":\"Yes, see you\",\"date\":1700000060000,\"type\":2}]");
            Directory.CreateDirectory(Path.Combine(_folder, "sdcard", "DCIM", "Camera"));
            File.WriteAllText(Path.Combine(_folder, "sdcard", "DCIM", "Camera", "beach.jpg"), "beach photo");
            Directory.CreateDirectory(Path.Combine(_folder, "sdcard", "Movies"));
            File.WriteAllText(Path.Combine(_folder, "sdcard", "Movies", "clip.mp4"), "clip video");
            PageWindows.Install(false);
            PageWindows.Reset();
            using (var phone = new EmulatedPhone(_folder, "EMU0102"))
            {
                phone.Start();
                await PhoneOnUsb.Connect("EMU0102");
                var pages = new ModulePages(new ModuleContainerExtract(), new ModuleContainerRecover());
                // What the broken phone's home page offers, all checked but the call log and WhatsApp.
                var root = new PhoneBreakHomeViewModel().CategoryRoot;
                root.Child.Cast<DataCategoryBase>().Where(c => c.CategoryType == DataCategory.CallLog || c.CategoryType == DataCategory.WhatsApp).ToList().ForEach(c => c.IsChecked = false);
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
                var chosen = new List<DataCategory> { DataCategory.Contact, DataCategory.Message, DataCategory.Photo, DataCategory.Video };
                Assert.Equal(chosen, recover.DeviceRecoverParameter.SelectedCategorys.Select(p => p.CategoryType).ToList());
                // The data page takes it as its own, and its back hands extract's phone page (which
                // builds WPF controls as it opens, so it is not opened here) the extract state.
                var data = (Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)pages.Open(next.Source, next.Parameters, next.Region);
                Assert.False(recover.DeviceRecoverParameter.IsNeedReadData);
                for (int i = 0; i < 300 && data.IsLoadingData; i++)
                {
                    await Task.Delay(100);
                }
                Assert.Equal(chosen, data.CategoryItems.Select(c => c.CategoryType).ToList());
                Assert.Equal(new[] { 2, 2, 1, 1 }, data.CategoryItems.Select(c => c.ItemCount).ToArray());

                // All checked, "to PC" (its format dialog answered) goes to the transfer page, which
                // writes them to the computer.
                foreach (var category in data.CategoryItems)
                {
                    category.RegistCheckChangedEvent();
                    category.IsChecked = true;
                }
                data.OnCommandToPC();
                next = RecoverPagesTests.LastNavigation();
                Assert.Equal(nameof(NavigationName.QP_DataTransfer), next.Source);
                string exportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, Path.Combine(_folder, "pc"), true);
                try
                {
                    before = RecoverPagesTests.NavigationCount;
                    pages.Open(next.Source, next.Parameters, next.Region);
                    for (int i = 0; i < 600 && RecoverPagesTests.NavigationCount == before; i++)
                    {
                        await Task.Delay(100);
                    }
                }
                finally
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, exportPath ?? "", true);
                }
                Assert.Equal(nameof(NavigationName.Frame_NavigationStartMenu), RecoverPagesTests.LastNavigation().Source);
                Assert.True(recover.IsTransferSuccess);
                string written = string.Concat(Directory.GetFiles(Path.Combine(_folder, "pc"), "*", SearchOption.AllDirectories).Select(File.ReadAllText));
                foreach (string text in new[] { "Ann Lee", "Bo Berg", "Lunch at noon?", "Yes, see you", "beach photo", "clip video" })
                {
                    Assert.Contains(text, written);
                }
                data.OnGoBackEvent();
                next = RecoverPagesTests.LastNavigation();
                Assert.Equal(nameof(NavigationName.Phone_SwitchFunction), next.Source);
                Assert.Same(extract, next.Parameters[NavigationParameter.Param.ToString()]);
            }
        }
    }
}
