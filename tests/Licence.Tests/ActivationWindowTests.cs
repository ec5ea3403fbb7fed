using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using AndroidPhone;
using CommonServiceLocator;
using Core.AndroidConnect.New.Info;
using Tests.Shared;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl;
using Module.Base.ViewModel.Limit;
using Module.Base.ViewModel.Module;
using Module.Clean.Model;
using Module.Clean.ViewModel;
using Module.DeviceManager.Model;
using Module.Extract.Model;
using Module.Extract.Tool;
using Module.Extract.ViewModel.SIMCard;
using Module.Recover.Model;
using Module.Recover.Model.Device;
using Module.Recover.Model.WhatsApp;
using Module.Recover.ViewModel.Analysis.WhatsApp;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Data;
using Project.Shell.Utilities;
using Resource.Utilities;
using Service.Android.Clean;
using Service.Android.Model.Clean;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Resister;
using VerifyResult = Service.DllResSvrLibrary.Resister.VerifyResult;
using Service.Google;
using Tests.Shared;
using Xunit;
using DeviceManagerWhatsAppPage = Module.DeviceManager.ViewModel.WhatsAppManager.Restore.WhatsAppDataDisplayViewModel;

namespace Licence.Tests
{
    /// <summary>
    /// The licence check as the shell joins it (RG asks the registration service, which the
    /// module container registers), with LocalServers serving as shipped: it stays refused.
    /// </summary>
    public class ActivationWindowTests
    {
        private sealed class Locator : ServiceLocatorImplBase, IRegionManager
        {
            public readonly List<string> Navigations = new List<string>();
            public readonly RegisterService Registration = new RegisterService();
            private readonly IEventAggregator _events = new EventAggregator();

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
            {
                lock (Navigations)
                {
                    Navigations.Add(source);
                }
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(IRegionManager) ? this : serviceType == typeof(IEventAggregator) ? _events
                    : serviceType == typeof(IRegisterService) ? Registration : serviceType == typeof(IGoogle) ? (object)new GoolgeRestoreServer() : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        private sealed class ShellRegion : IRegionNavigationService, IRegion
        {
            public string Name => "Shell_MainView";

            public IRegion Region => this;

            public IRegionNavigationJournal Journal => null;
        }

        private sealed class Frame : NavigationBarViewModel
        {
            protected override void OnCommandBack()
            {
            }
        }

        private static readonly Locator _locator = new Locator();

        static ActivationWindowTests()
        {
            WpfTypesForMono.Install();
            ServiceLocator.SetLocatorProvider(() => _locator);
            var _ = RG.Instance;
            // The language the program's start chooses (here without its packs, which need WPF).
            LanguageSwitchTool.Instance.Culture = "en-US";
            PageWindows.Install();
        }

        private static T Open<T>(T page, ModuleParameterBase parameter) where T : INavigationAware
        {
            parameter.NavigationBarVM = new Frame();
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameter.Param.ToString(), parameter);
            page.OnNavigatedTo(new NavigationContext(new ShellRegion(), null, parameters));
            return page;
        }

        private static string FeatureChecked(ModuleBase page)
        {
            var check = (VerifyModel)typeof(ModuleBase).GetProperty("verifyModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            return check.Feature;
        }

        /// <summary>
        /// The window the page opened, which is the activation window for the page's module, with
        /// the module's buy link.
        /// </summary>
        private static void ActivationWindow(ModuleBase page, string feature, FunctionModel module, string buyFeature)
        {
            Assert.Equal(feature, FeatureChecked(page));
            Assert.Contains("&feature=" + buyFeature + "&", URLManager.LastBuyURL);
            var opened = Assert.Single(PageWindows.Opened);
            Assert.Equal(DialogWindowName.MainLimitView, opened.Key);
            Assert.Equal(module, opened.Value.GetValue<LimitPageMode>(DialogWindowParameter.LimitParam.ToString()).FunctionModel);
            PageWindows.Reset();
        }

        /// <summary>
        /// What the activation window shows once its refusal handler is fed what the registration
        /// call answers.
        /// </summary>
        private static string RefusalShown()
        {
            // Its view model is made without its WPF brushes and margins, which Mono can't make.
            var limit = (MainLimitViewModel)FormatterServices.GetUninitializedObject(typeof(MainLimitViewModel));
            typeof(MainLimitViewModel).GetField("httpResquest", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(limit, _locator.Registration);
            _locator.Registration.ErrorEvent += (Action<VerifyResult>)Delegate.CreateDelegate(typeof(Action<VerifyResult>), limit, "HttpResquest_ErrorEvent");
            Assert.Empty(_locator.Registration.ActivateFeature("user@example.com", "ORDER-1"));
            return limit.Error;
        }

        /// <summary>
        /// Recover's, Extract's and the device manager's buttons that check the licence open their
        /// module's activation window, whose refusal shows what the registration server answered;
        /// Clean's commit after a clean asks for Clean's licence, and the pages go no further.
        /// </summary>
        [Fact]
        public async Task ARefusedLicenceOpensTheActivationWindowOfEachModulesPage()
        {
            string folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N"));
            string apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);
            Directory.CreateDirectory(Path.Combine(folder, "servers"));
            Directory.CreateDirectory(Path.Combine(folder, "phone", "sdcard", "logs"));
            File.WriteAllText(Path.Combine(folder, "phone", "sdcard", "logs", "a.log"), "log");
            File.WriteAllText(Path.Combine(folder, "phone", "deviceinfo.json"), "{\"deviceName\":\"Licence Pixel\"}");
            File.WriteAllLines(apk, new[] { DeviceConfig.packageName, "1.0.0" });
            RegisterTools.Host = ShippedServers.Setting("RegisterHost");
            PageWindows.Reset();
            try
            {
                using (new ShippedServers(Path.Combine(folder, "servers")))
                using (var phone = new EmulatedPhone(Path.Combine(folder, "phone"), "EMULICENCE"))
                {
                    var recover = Open(new WhatsAppDataDisPlayViewModel(), new RecoverModuleParameter
                    {
                        DeviceRecoverParameter = new DeviceRecoverParameter { DeviceNumber = "EMULICENCE" },
                        whatsAppRecoveryParameter = new WhatsAppRecoveryParameter()
                    });
                    recover.CommandToDevice.Execute(null);
                    ActivationWindow(recover, "35-004", FunctionModel.Recover_Lost_Data, "recover");

                    var extract = Open(new SIMDataDisplayedViewModel(new SIMDataService()), new ExtractModuleParameter());
                    extract.CommandToPC.Execute(null);
                    ActivationWindow(extract, "35-005", FunctionModel.Extract_Importtant_Data, "extract");
                    Assert.DoesNotContain(NavigationName.TransferConfirm.ToString(), _locator.Navigations);

                    var manager = Open(new DeviceManagerWhatsAppPage(), new WhatsAppManagerParameter { CurrentBackupPath = folder });
                    manager.CommandToPC.Execute(null);
                    ActivationWindow(manager, "35-008", FunctionModel.Manage_Device_Data, "manage");

                    phone.Start();
                    PhoneOnUsb.StartMonitor();
                    var clean = new CleanService();
                    clean.InitCleanService(await PhoneOnUsb.Connect("EMULICENCE"));
                    var junk = new DataCategoryBase(DataCategory.IOS_CacheFile);
                    junk.Child.Add(new DataCacheFile { Parent = junk, OriginalData = new CacheModel { Path = "/sdcard/logs/a.log", Size = 3 } });
                    junk.RegistCheckChangedEvent();
                    junk.IsChecked = true;
                    var cleaning = Open(new CleaningViewModel(clean), new CleanModuleParameter { SerialNumber = "EMULICENCE", SelectCleanData = { junk } });
                    for (int i = 0; i < 600 && !_locator.Navigations.Contains(NavigationName.Clean_Complete.ToString()); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Contains(NavigationName.Clean_Complete.ToString(), _locator.Navigations);
                    Assert.Equal("35-007", FeatureChecked(cleaning));
                    Assert.Empty(PageWindows.Opened);
                    await PhoneOnUsb.PlugIn("EMULICENCE", true);

                    Assert.Equal("This activation is refused.", RefusalShown());
                }
            }
            finally
            {
                File.Delete(apk);
                Directory.Delete(folder, true);
            }
        }
    }
}
