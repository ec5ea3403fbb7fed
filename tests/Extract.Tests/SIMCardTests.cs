using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Info;
using Module.Extract.Model;
using Project.Enums.Data;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;
using Utilities.Config;
using Module.Extract.Tool;
using Module.Extract.ViewModel.SIMCard;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.Enums.Control;
using Service.Android.Connection;
using Tests.Shared;
using Xunit;

namespace Extract.Tests
{
    /// <summary>
    /// The SIM card function against the emulated phone, connected the way the program connects
    /// it: where the start page goes, the SIM card's contacts read from the phone and written to
    /// the computer. (It shares the export folder setting with the Google tests, so it runs beside none of them.)
    /// </summary>
    [Collection("Google account")]
    public class SIMCardTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "extract-sim-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public SIMCardTests()
        {
            WpfTypesForMono.Install();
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
        public async Task SIMStartAsksForThePhone_ThenReadsTheSIMContacts_AndExportsThemToTheComputer()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"SIM Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "sim.json"),
                "[{\"id\":1,\"name\":\"Ann Lee\",\"numbers\":[{\"label\":\"mobile\",\"value\":\"+15550001\"}]}," +
                "{\"id\":2,\"numbers\":[{\"label\":\"home\",\"value\":\"+15550002\"}]}]");
            var parameter = new ExtractModuleParameter();
            var start = Pages.Open<SIMCardMainViewModel>(parameter);

            start.CommandNext.Execute(null);
            Assert.Equal(RegionNames.Extract_SwitchFunction, Pages.LastNavigation().Region);
            Assert.Equal(NavigationName.AndroidNotConnect.ToString(), Pages.LastNavigation().Source);
            Assert.True(parameter.IsHomeToUnConnectView);

            using (var phone = new EmulatedPhone(_folder, "EMUSIM1"))
            {
                phone.Start();
                await PhoneOnUsb.Connect("EMUSIM1");
                start.CommandNext.Execute(null);
                Assert.Equal(NavigationName.AndroidConnected.ToString(), Pages.LastNavigation().Source);

                List<SELLEVEXContact> contacts = new SIMDataService().ReadContacts("EMUSIM1");

                Assert.Equal(new[] { 1, 2 }, contacts.Select(c => c.CId));
                Assert.Equal("Ann Lee", contacts[0].CFullName.Value);
                Assert.Null(contacts[1].CFullName);
                Assert.Equal("+15550002", contacts[1].CPhoneNumber.Single().Value);

                // The transfer page hands the checked SIM contacts to the export under SIMContact.
                string exportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, _folder, true);
                var export = new ExportToPCService("EMUSIM1", new Dictionary<DataCategory, List<object>> { { DataCategory.SIMContact, contacts.Cast<object>().ToList() } });
                var finished = new TaskCompletionSource<bool>();
                export.ExportFinishedEvent += ok => finished.TrySetResult(ok);
                try
                {
                    export.StartExport();
                    Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(60000)));
                }
                finally
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, exportPath ?? "", true);
                }
                Assert.True(finished.Task.Result);
                string written = File.ReadAllText(Directory.GetFiles(ExportBase.ExportPath, "*", SearchOption.AllDirectories).Single());
                Assert.Contains("Ann Lee", written);
                Assert.Contains("+15550002", written);
            }
        }
    }
}
