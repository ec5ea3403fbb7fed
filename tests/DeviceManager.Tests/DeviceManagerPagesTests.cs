using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AndroidPhone;
using CommonServiceLocator;
using Core.AndroidConnect.New.Info;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Tool;
using Module.Base.ViewModel.CommonControl;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.DeviceManager;
using Module.DeviceManager.Model;
using Module.DeviceManager.ViewModel;
using Module.DeviceManager.ViewModel.AndroidMover;
using Module.DeviceManager.ViewModel.DeviceManager;
using Module.DeviceManager.ViewModel.WhatsAppManager;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;
using Service.Export.Model.SocailModel;
using Service.Google;
using Service.Google.Model;
using Tests.Shared;
using Utilities.Config;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The device manager's pages as its container registers them: the module's state reaches each
    /// tool and the tools' next pages, and the data page hands on what is checked; the data and
    /// file pages, opened as the device home opens them, work the emulated phone's data.
    /// </summary>
    [Collection("EmulatedPhone")]
    public class DeviceManagerPagesTests : IDisposable
    {
        private sealed class Navigation
        {
            public string Source;
            public NavigationParameters Parameters;
        }

        private sealed class Locator : ServiceLocatorImplBase, IRegionManager
        {
            public readonly List<Navigation> Requests = new List<Navigation>();
            private readonly IEventAggregator _events = new EventAggregator();

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
            {
                Requests.Add(new Navigation { Source = source, Parameters = navigationParameters });
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(IRegionManager) ? this : serviceType == typeof(IEventAggregator) ? (object)_events : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        private static readonly Locator _locator = new Locator();
        private static readonly ModulePages _pages;

        static DeviceManagerPagesTests()
        {
            WpfTypesForMono.Install();
            // The other tests' locator answers events alone: it is set first, so that this one,
            // which answers them too, stays.
            RuntimeHelpers.RunClassConstructor(typeof(ImportAndTrackingTests).TypeHandle);
            ServiceLocator.SetLocatorProvider(() => _locator);
            _pages = new ModulePages(new ModuleContainerDeviceManager());
        }

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dmp-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);
        private readonly string _savedExportFolder = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);

        public DeviceManagerPagesTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "phone"));
            Directory.CreateDirectory(Path.Combine(_folder, "pc"));
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            File.WriteAllText(Path.Combine(_folder, "phone", "deviceinfo.json"), "{\"deviceName\":\"DM Pixel\",\"deviceBrand\":\"google\"}");
            File.WriteAllText(Path.Combine(_folder, "phone", "sms.json"),
                "[{\"id\":1,\"threadId\":1,\"address\":\"+4670001\",\"body\":\"Hej\",\"date\":1700000000000,\"type\":1}," +
                "{\"id\":2,\"threadId\":2,\"address\":\"+4670002\",\"body\":\"Tack\",\"date\":1700000100000,\"type\":2}]");
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, Path.Combine(_folder, "pc"), true);
            PageWindows.Install();
            PageWindows.Reset();
        }

        public void Dispose()
        {
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, _savedExportFolder, true);
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        private static Navigation Last => _locator.Requests.Last();

        private static void Until(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(done());
        }

        /// <summary>
        /// The emulated phone on USB; disposed, it is unplugged, so that no later page meets it.
        /// </summary>
        private sealed class Phone : IDisposable
        {
            public EmulatedPhone Emulated;

            public void Dispose()
            {
                PhoneOnUsb.PlugIn(Emulated.SerialNumber, true).Wait();
                Emulated.Dispose();
            }
        }

        private async Task<Phone> Connect(string serialNumber, string brand = "GOOGLE")
        {
            PhoneOnUsb.StartMonitor();
            var phone = new Phone { Emulated = new EmulatedPhone(Path.Combine(_folder, "phone"), serialNumber) };
            phone.Emulated.Start();
            // The brand is the one Windows reports for the USB device.
            (await PhoneOnUsb.Connect(serialNumber)).Brand = brand;
            AndroidDataCacheService.Instance.IsDeviceManagerModule = true;
            AndroidDataCacheService.Instance.SetAllDataInvalid(serialNumber);
            return phone;
        }

        /// <summary>
        /// The module's state as the menu hands it on, with what the device home sets on a tile's
        /// click: the phone, the tiles and the one clicked.
        /// </summary>
        private static ModuleParameterBase State(string serialNumber, DataCategory tile)
        {
            var main = (NavigationBarViewModel)_pages.Open(NavigationName.MainView.ToString(), new NavigationParameters());
            main.CommandLoaded.Execute(null);
            var state = Handed<ModuleParameterBase>();
            var tiles = new DataCategoryBase(DataCategory.DataManager, false, false);
            tiles.Child.Add(new DataCategoryBase(tile, false, false) { Parent = tiles });
            Set(state, "DeviceNumber", serialNumber);
            Set(state, "SelectedCategory", tiles);
            Set(state, "SelectedDataCategory", tile);
            return state;
        }

        private static void Set(object state, string name, object value)
        {
            state.GetType().GetProperty(name).SetValue(state, value);
        }

        private static T Open<T>(NavigationName name, object state)
        {
            return (T)_pages.Open(name.ToString(), new NavigationParameters { { NavigationParameter.Param.ToString(), state } });
        }

        /// <summary>
        /// The data page of the tile, once it has read the tile's data from the phone.
        /// </summary>
        private static DataDisplayedViewModel OpenDataPage(string serialNumber, DataCategory tile)
        {
            var state = State(serialNumber, tile);
            var page = Open<DataDisplayedViewModel>(NavigationName.Datamanger_OperationPage, state);
            Until(() => page.SelectedCategory?.IsDataLoaded == true && !page.IsLoadingData);
            return page;
        }

        private static void Click(DataDisplayedViewModel page, ToolButtonType button)
        {
            page.OnToolButtonClick(page.ToolButtons.Single(b => b.ButtonType == button));
        }

        /// <summary>
        /// What the file page hands on (its files under Files) run by the service its transfer page
        /// starts for it (the page's view does not load here), to its end.
        /// </summary>
        private static bool TransferFiles(string serialNumber, object file1, object file2, string folder, List<double> progress = null)
        {
            var files = new Dictionary<DataCategory, List<object>> { { DataCategory.Files, new List<object> { file1, file2 }.FindAll(f => f != null) } };
            var export = folder == null ? new ExportToPCService(serialNumber, files) : (ExportBase)new ExportToDeviceService(serialNumber, files, folder);
            if (progress != null)
            {
                export.ExportProgressChangedEvent += progress.Add;
            }
            var finished = new TaskCompletionSource<bool>();
            export.ExportFinishedEvent += ok => finished.TrySetResult(ok);
            export.StartExport();
            Assert.True(finished.Task.Wait(60000));
            return finished.Task.Result;
        }

        /// <summary>
        /// Opens the page the last navigation asked for, with what it handed on.
        /// </summary>
        private static T OpenNext<T>(NavigationName name)
        {
            Assert.Equal(name.ToString(), Last.Source);
            return (T)_pages.Open(Last.Source, Last.Parameters);
        }

        private static T Handed<T>() where T : class
        {
            return Last.Parameters[NavigationParameter.Param.ToString()] as T;
        }

        [Fact]
        public void TheMenuOpensEachToolAndItsNextPageWithTheModulesState()
        {
            var main = (NavigationBarViewModel)_pages.Open(NavigationName.MainView.ToString(), new NavigationParameters());
            main.CommandLoaded.Execute(null);
            var state = Handed<ModuleParameterBase>();
            Assert.Same(main, state.NavigationBarVM);

            // The menu opens the device manager's tool first.
            var menu = OpenNext<SelectFunctionViewModel>(NavigationName.SelectFunctionView);
            var tool = OpenNext<FunctionInterduceViewModel>(NavigationName.DataManager_DataManager_Device);
            tool.CategoryRoot.Child.First().IsChecked = true;
            tool.CommandNext.Execute(null);
            Assert.Same(state, Handed<ModuleParameterBase>());
            Assert.Same(tool.CategoryRoot, state.GetType().GetProperty("SelectedCategory").GetValue(state));

            menu.FunctionList[1].IsSelected = true;
            var mover = OpenNext<AndroidMoverHomeViewModel>(NavigationName.DataManager_AndroidMover);
            mover.MigrateCommand.Execute(EnumTransferType.Android_TO_Android);
            var pairing = OpenNext<NotConnectViewModel>(NavigationName.AndroidScaningDevice);
            Assert.Equal(EnumTransferType.Android_TO_Android, Handed<AndroidMoverParameter>().TransferType);
            Assert.Same(main, Handed<AndroidMoverParameter>().NavigationBarVM);
            // Left open, the pairing page would answer the other tests' phones.
            _pages.Leave(pairing);

            menu.FunctionList[2].IsSelected = true;
            var whatsApp = OpenNext<WhatsAppManagerHomeViewModel>(NavigationName.DataManager_WhatsAppManager);
            whatsApp.TransferCommand.Execute(null);
            // The two-phone page listens for iPhones on the main window and the restore page builds WPF
            // text as it is made, so neither is opened here; both read the manager's state under Param.
            Assert.Equal(NavigationName.DeviceManager_WhatsApp_NotConnectView.ToString(), Last.Source);
            Assert.Equal(WhatsAppFunctionType.Transfer, Handed<WhatsAppManagerParameter>().FunctionType);
            whatsApp.RestroeCommand.Execute(null);
            Assert.Equal(NavigationName.WhatsAppRestore.ToString(), Last.Source);
            Assert.Equal(WhatsAppFunctionType.Restore, Handed<WhatsAppManagerParameter>().FunctionType);
        }

        [Theory]
        [InlineData(DataCategory.LocalPhoto)]
        [InlineData(DataCategory.Photo)]
        public void DeleteHandsOnTheCheckedPhotosOfEachAlbum(DataCategory category)
        {
            var page = Activator.CreateInstance(typeof(TrackingHelper).Assembly.GetType("Module.DeviceManager.ViewModel.DeviceManager.DisplayedViewModel"));
            var photos = new DataCategoryBase(category);
            var checkedPhotos = new List<DataItemBase>();
            foreach (string name in new[] { "Camera", "Screenshots" })
            {
                var album = new DataAlbum { AlbumName = name, Parent = photos };
                photos.Child.Add(album);
                for (int i = 0; i < 3; i++)
                {
                    var photo = new DataPhoto { Parent = album, IsChecked = i != 1 };
                    album.Child.Add(photo);
                    if (i != 1)
                    {
                        checkedPhotos.Add(photo);
                    }
                }
            }
            Assert.Equal(NavigationName.DisplayedAlbumPhotoView, photos.NavigationName);
            ((DataDisplayedViewModel)page).SelectedCategory = photos;

            var handed = typeof(DataDisplayedViewModel).GetMethod("GetSelectData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { false });

            Assert.Equal(checkedPhotos, (List<DataItemBase>)handed);
        }

        [Theory]
        [InlineData(DataCategory.Messages, NavigationName.DisplayedChatView, new[] { ToolButtonType.Transfer, ToolButtonType.Delete })]
        [InlineData(DataCategory.Whatsapp, NavigationName.DisplayedWhatsAppChatView, new[] { ToolButtonType.Transfer, ToolButtonType.Delete, ToolButtonType.TransferToDevice })]
        public async Task TheMessagesAndWhatsappTilesOpenTheirChatViewsWithTheirButtons(DataCategory tile, NavigationName view, ToolButtonType[] buttons)
        {
            using (await Connect("EMUDM" + tile))
            {
                var page = OpenDataPage("EMUDM" + tile, tile);

                Assert.Equal(view.ToString(), _locator.Requests.Last(r => r.Source.StartsWith("Displayed")).Source);
                Assert.Subset(new HashSet<ToolButtonType>(page.ToolButtons.Select(b => b.ButtonType)), new HashSet<ToolButtonType>(buttons));
                Assert.Equal(tile == DataCategory.Messages ? 2 : 0, page.SelectedCategory.Child.Count);
                _pages.Leave(page);
            }
        }

        [Theory]
        [InlineData("GOOGLE")]
        [InlineData("Xiaomi")]
        public async Task DeletingAMessageFirstAsksToBecomeTheDefaultSmsAppAndIsRefusedOnXiaomi(string brand)
        {
            using (await Connect("EMUDEL" + brand, brand))
            {
                var page = OpenDataPage("EMUDEL" + brand, DataCategory.Messages);
                page.SelectedCategory.Child.First().IsChecked = true;

                Click(page, ToolButtonType.Delete);

                var opened = PageWindows.Opened.Select(o => o.Key).ToList();
                if (brand == "Xiaomi")
                {
                    // The refusal follows the confirmation, and nothing is asked of the phone.
                    Assert.Equal(new List<DialogWindowName> { DialogWindowName.ConfirmationView, DialogWindowName.ConfirmationView }, opened);
                    Assert.Equal("NotSupport_MIMessage", ((ConfirmWindowParameter)PageWindows.Opened[1].Value[DialogWindowParameter.ConfirmMessage.ToString()]).description);
                }
                else
                {
                    Assert.Equal(new List<DialogWindowName> { DialogWindowName.ConfirmationView, DialogWindowName.AndroidPermission, DialogWindowName.DeviceCacheDialog, DialogWindowName.AndroidPermission }, opened);
                    Assert.Equal(1, ((AndroidPermissionParameter)PageWindows.Opened[1].Value[DialogWindowParameter.apiLevelRef.ToString()]).checkPermissionType);
                }
                _pages.Leave(page);
            }
        }

        /// <summary>
        /// The device manager's photo and video pages, then Recover's quick scan page of both, load
        /// each item's thumbnail from the phone into the program's cache, from which they show it
        /// (WPF decodes it, which Mono can't: the files are read).
        /// </summary>
        [Fact]
        public async Task ThePhotoAndVideoPagesFetchEachOnesThumbnailFromThePhone()
        {
            string camera = Path.Combine(_folder, "phone", "sdcard", "DCIM", "Camera");
            Directory.CreateDirectory(camera);
            Directory.CreateDirectory(Path.Combine(_folder, "phone", "thumbnails"));
            File.WriteAllText(Path.Combine(camera, "beach.jpg"), "beach");
            File.WriteAllText(Path.Combine(camera, "dune.jpg"), "dune");
            File.WriteAllText(Path.Combine(camera, "surf.mp4"), "surf video");
            File.WriteAllText(Path.Combine(_folder, "phone", "thumbnails", "surf.mp4.jpg"), "surf frame");
            string cache = Path.Combine(Utilities.AppTool.ApplicationTool.GetApplicationCachePath(), "Thumbnail", "EMUTHUMB");
            Func<int, bool> fetched = count => Directory.Exists(cache) && Directory.GetFiles(cache).Length == count;
            using (await Connect("EMUTHUMB"))
            {
                foreach (bool quickScan in new[] { false, true })
                {
                    if (Directory.Exists(cache))
                    {
                        Directory.Delete(cache, true);
                    }
                    DataDisplayedViewModel[] pages;
                    if (quickScan)
                    {
                        var scan = new Module.Recover.Model.Device.DeviceRecoverParameter { DeviceNumber = "EMUTHUMB", IsNeedReadData = true };
                        scan.SelectedCategorys.AddRange(new[] { new DataCategoryBase(DataCategory.Photo), new DataCategoryBase(DataCategory.Video) });
                        var state = new Module.Recover.Model.RecoverModuleParameter { NavigationBarVM = State("EMUTHUMB", DataCategory.Photo).NavigationBarVM, DeviceRecoverParameter = scan };
                        pages = new[] { (DataDisplayedViewModel)new ModulePages(new Module.Recover.ModuleContainerRecover()).Open(NavigationName.BackUpRecord_DC.ToString(),
                            new NavigationParameters { { NavigationParameter.Param.ToString(), state } }) };
                        // Its photos show first; its videos once their list is chosen, after the photos' loader
                        // ends (a list chosen while it ends waits for the next scroll).
                        var loading = typeof(DataDisplayedViewModel).GetField("isLoadingThumbnial", BindingFlags.NonPublic | BindingFlags.Instance);
                        Until(() => fetched(2) && !(bool)loading.GetValue(pages[0]));
                        pages[0].CategoryItems.Last().IsSelected = true;
                    }
                    else
                    {
                        pages = new[] { OpenDataPage("EMUTHUMB", DataCategory.Photo), OpenDataPage("EMUTHUMB", DataCategory.Videos) };
                    }

                    Until(() => fetched(3));
                    Assert.Equal(new[] { "beach", "dune", "surf frame" }, Directory.GetFiles(cache).Select(File.ReadAllText).OrderBy(t => t));
                    Array.ForEach(pages, page => _pages.Leave(page));
                }
            }
        }

        /// <summary>
        /// The app page loads each installed app's icon from the phone into the program's cache, and
        /// the apps it hands on are written to the computer as their apks.
        /// </summary>
        [Fact]
        public async Task TheAppPageFetchesEachAppsIconAndExportsItsApk()
        {
            string[] packages = { "org.example.maps", "org.example.notes" };
            foreach (string package in packages)
            {
                Directory.CreateDirectory(Path.Combine(_folder, "phone", "data", "app", package));
                File.WriteAllLines(Path.Combine(_folder, "phone", "data", "app", package, "base.apk"), new[] { package, "2.0" });
                File.WriteAllText(Path.Combine(_folder, "phone", "data", "app", package, "icon.png"), package + " icon");
            }
            File.WriteAllText(Path.Combine(_folder, "phone", "apps.json"), "[{\"packageName\":\"org.example.maps\",\"name\":\"Kite Log\",\"version\":\"2.0\"},{\"packageName\":\"org.example.notes\",\"name\":\"Tide Table\",\"version\":\"2.0\"}]");
            string cache = Path.Combine(Utilities.AppTool.ApplicationTool.GetApplicationCachePath(), "Thumbnail", "EMUAPPS");
            if (Directory.Exists(cache))
            {
                Directory.Delete(cache, true);
            }
            using (await Connect("EMUAPPS"))
            {
                var page = OpenDataPage("EMUAPPS", DataCategory.App);
                Until(() => Directory.Exists(cache) && Directory.GetFiles(cache).Length == 2);
                Assert.Equal(packages.Select(p => p + " icon"), Directory.GetFiles(cache).Select(File.ReadAllText).OrderBy(t => t));
                Assert.Equal(new[] { "Kite Log", "Tide Table" }, page.DataItems.Cast<DataApp>().Select(a => a.AppName));

                page.SelectedCategory.IsChecked = true;
                var export = new ExportToPCService("EMUAPPS", new Dictionary<DataCategory, List<object>> { { page.SelectedCategory.CategoryType, page.SelectedCategory.GetSelectedItem(false) } });
                var finished = new TaskCompletionSource<bool>();
                export.ExportFinishedEvent += ok => finished.TrySetResult(ok);
                export.StartExport();
                Assert.True(finished.Task.Wait(60000) && finished.Task.Result);
                Assert.Equal(packages.Select(p => File.ReadAllBytes(Path.Combine(_folder, "phone", "data", "app", p, "base.apk"))),
                    new[] { "Kite Log.apk", "Tide Table.apk" }.Select(a => File.ReadAllBytes(Path.Combine(ExportBase.ExportPath, "Data_Category_App", a))));

                // What the page's search does with the box's text (its handler takes WPF's TextChangedEventArgs, not made here).
                page.SearchText = "Table";
                page.GetType().GetMethod("OnSearchTextChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
                Assert.Equal(new[] { "org.example.notes" }, page.DataItems.Cast<DataApp>().Select(a => a.PackageName));
                _pages.Leave(page);
            }
        }

        [Fact]
        public async Task AnAlbumMadeUnderThePhotoTileIsMadeOnThePhoneUnlessOneThereHasItsName()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "phone", "sdcard", "DCIM", "Camera"));
            File.WriteAllText(Path.Combine(_folder, "phone", "sdcard", "DCIM", "Camera", "beach.jpg"), "jpeg");
            using (await Connect("EMUALBUM"))
            {
                var page = OpenDataPage("EMUALBUM", DataCategory.Photo);
                string name = "Camera";
                PageWindows.Reset((window, parameters) => new DialogWindowResult
                {
                    Result = true,
                    Parameters = new Prism.Services.Dialogs.DialogParameters { { DialogWindowParameter.Result.ToString(), name } }
                });
                var addAlbum = (Prism.Commands.DelegateCommand)page.GetType().GetProperty("AddAlbumCommand").GetValue(page);

                addAlbum.Execute(null);
                name = "Trips";
                addAlbum.Execute(null);

                // The existing album's name is refused with the page's warning, and nothing is made for it.
                Assert.Equal(new List<DialogWindowName> { DialogWindowName.CreateAlbumWindow, DialogWindowName.ConfirmationView, DialogWindowName.CreateAlbumWindow }, PageWindows.Opened.Select(o => o.Key).ToList());
                Assert.Equal("DM_Photo_CreatAlbum_Alert_Exist", ((ConfirmWindowParameter)PageWindows.Opened[1].Value[DialogWindowParameter.ConfirmMessage.ToString()]).description);
                Assert.Equal(new[] { "DCIM", "Trips" }, Directory.GetDirectories(Path.Combine(_folder, "phone", "sdcard")).Select(Path.GetFileName).OrderBy(n => n));
                _pages.Leave(page);
            }
        }

        /// <summary>
        /// The import page, given a photo and a file of a kind it can't place by its "add more"
        /// (its navigation builds WPF texts, which don't load here), lists and counts the photo
        /// alone, and its View opens the files dialog on the photo's files; behind the unregistered
        /// program's count of them (none here), what it lists goes to the phone.
        /// </summary>
        [Fact]
        public async Task ImportingAnUnplaceableFileWithAPhotoListsAndImportsThePhotoOnly()
        {
            File.WriteAllText(Path.Combine(_folder, "pc", "beach.jpg"), "beach");
            File.WriteAllText(Path.Combine(_folder, "pc", "notes.xyz"), "notes");
            using (await Connect("EMUIMPORT"))
            {
                var page = Activator.CreateInstance(typeof(TrackingHelper).Assembly.GetType("Module.DeviceManager.ViewModel.DeviceManager.Import.ImportSelectViewModel"), true);
                var listed = (IEnumerable<DataCategoryBase>)page.GetType().GetProperty("ImportItems").GetValue(page);
                PageWindows.ChosenFiles = new List<string> { Path.Combine(_folder, "pc", "notes.xyz"), Path.Combine(_folder, "pc", "beach.jpg") };

                ((Prism.Commands.DelegateCommand)page.GetType().GetProperty("CommandAddMore").GetValue(page)).Execute(null);
                Until(() => (bool)page.GetType().GetProperty("IsNextButtonEnabled").GetValue(page));

                var photos = listed.Single();
                Assert.Equal(1, photos.ItemCount);
                // The row's View opens the files dialog on the photo's category. The dialog is made
                // without its WPF brushes, and its count text, WPF too, stops it once it has its
                // category.
                ((Prism.Commands.DelegateCommand<object>)photos.GetType().GetProperty("CommandView").GetValue(photos)).Execute(photos);
                var dialog = (Module.Base.ViewModel.DialogWindow.DialogWindowBase)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TrackingHelper).Assembly.GetType("Module.DeviceManager.ViewModel.DeviceManager.Window.ImportFilesViewsViewModel"));
                Record.Exception(() => dialog.DialogOpened(PageWindows.Opened.Single(o => o.Key == DialogWindowName.ViewImportFiles).Value));
                Assert.Same(photos, dialog.GetType().GetProperty("CategoryItem").GetValue(dialog));
                var files = photos.Child.Select(f => f.OriginalData.GetType().GetProperty("FilePath").GetValue(f.OriginalData)).ToList();
                var export = new ExportToDeviceService("EMUIMPORT", new Dictionary<DataCategory, List<object>> { { photos.CategoryType, files } }, Service.Export.Enums.EExportType.PCToDevice);
                var finished = new TaskCompletionSource<bool>();
                export.ExportFinishedEvent += ok => finished.TrySetResult(ok);
                export.StartExport();
                Assert.True(finished.Task.Wait(60000) && finished.Task.Result);
                Assert.Equal(new[] { "beach" }, Directory.GetFiles(Path.Combine(_folder, "phone", "sdcard"), "*", SearchOption.AllDirectories).Select(File.ReadAllText));
            }
        }

        /// <summary>
        /// The file page hands on the files checked in the folder it lists, or the computer's files
        /// chosen for the folder open, once the unregistered program's count of them allows (none
        /// here: the licence stand-in refuses).
        /// </summary>
        [Fact]
        public async Task TheFileManagersFilesAreWrittenToThePcAndAPcFileImportedIntoDownloadLandsThere()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "phone", "sdcard", "Documents"));
            Directory.CreateDirectory(Path.Combine(_folder, "phone", "sdcard", "Download"));
            File.WriteAllText(Path.Combine(_folder, "phone", "sdcard", "Documents", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(_folder, "phone", "sdcard", "Documents", "b.txt"), "beta");
            Directory.CreateDirectory(Path.Combine(_folder, "phone", "sdcard", "Music", "Live"));
            Directory.CreateDirectory(Path.Combine(_folder, "phone", "sdcard", "Music", "Studio"));
            File.WriteAllText(Path.Combine(_folder, "phone", "sdcard", "Music", "Live", "c.txt"), "live");
            File.WriteAllText(Path.Combine(_folder, "phone", "sdcard", "Music", "Studio", "d.txt"), "studio");
            foreach (var album in new[] { "Saved", "Shots" })
            {
                Directory.CreateDirectory(Path.Combine(_folder, "phone", "sdcard", "Pictures", album));
                File.WriteAllText(Path.Combine(_folder, "phone", "sdcard", "Pictures", album, ".nomedia"), "");
            }
            File.WriteAllText(Path.Combine(_folder, "pc", "notes.txt"), "notes");
            using (await Connect("EMUDMFILES"))
            {
                var documents = new DataCategoryBase(DataCategory.Files, false, false);
                new AndroidDataService("EMUDMFILES").FQuery(documents, "/storage/emulated/0/Documents");

                Assert.True(TransferFiles("EMUDMFILES", documents.Child[0].OriginalData, documents.Child[1].OriginalData, null));
                Assert.Equal(new[] { "alpha", "beta" }, Directory.GetFiles(ExportBase.ExportPath, "*.txt", SearchOption.AllDirectories).OrderBy(f => f).Select(File.ReadAllText));
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(ExportBase.ExportPath, "Device_MainPage_Files_Title", "a.txt")));
                // A folder that holds only folders keeps each of them, side by side.
                var top = new DataCategoryBase(DataCategory.Files, false, false);
                new AndroidDataService("EMUDMFILES").FQuery(top, "/storage/emulated/0");
                Assert.True(TransferFiles("EMUDMFILES", top.Child.Cast<DataFiles>().Single(f => f.FileName == "Music").OriginalData, null, null));
                Assert.Equal("live", File.ReadAllText(Path.Combine(ExportBase.ExportPath, "Device_MainPage_Files_Title", "Music", "Live", "c.txt")));
                Assert.Equal("studio", File.ReadAllText(Path.Combine(ExportBase.ExportPath, "Device_MainPage_Files_Title", "Music", "Studio", "d.txt")));
                // Folders of empty files go by their count of items, and end at 100%.
                var progress = new List<double>();
                Assert.True(TransferFiles("EMUDMFILES", top.Child.Cast<DataFiles>().Single(f => f.FileName == "Pictures").OriginalData, null, null, progress));
                Assert.Equal(100.0, progress.Max(), 6);
                Assert.True(TransferFiles("EMUDMFILES", Path.Combine(_folder, "pc", "notes.txt"), null, "/storage/emulated/0/Download/"));

                Assert.Equal("notes", File.ReadAllText(Path.Combine(_folder, "phone", "sdcard", "Download", "notes.txt")));
            }
        }

        /// <summary>
        /// Computer files imported into the file page's top folder (the page hands on its root path)
        /// all land in the phone's top folder.
        /// </summary>
        [Fact]
        public async Task PcFilesImportedIntoTheTopFolderAllLandThere()
        {
            File.WriteAllText(Path.Combine(_folder, "pc", "notes.txt"), "notes");
            File.WriteAllText(Path.Combine(_folder, "pc", "todo.txt"), "todo");
            using (await Connect("EMUDMTOP"))
            {
                Assert.True(TransferFiles("EMUDMTOP", Path.Combine(_folder, "pc", "notes.txt"), Path.Combine(_folder, "pc", "todo.txt"), "/storage/emulated/0/"));

                Assert.Equal(new[] { "notes", "todo" }, new[] { "notes.txt", "todo.txt" }.Select(f => File.ReadAllText(Path.Combine(_folder, "phone", "sdcard", f))));
            }
        }

        /// <summary>
        /// Exports land in their category's folder (named by the language pack's text, its key
        /// here): the chats and media of a Google Drive WhatsApp backup, as its page hands them to the
        /// restore service, and the SIM card's contacts, as the SIM transfer page hands them on.
        /// </summary>
        [Fact]
        public void TheDriveWhatsAppChatsAndTheSimContactsAreWrittenToTheirCategorysFolders()
        {
            var chat = new WAChat { ChatAccount = "15550100@s.whatsapp.net", ChatName = "Ann Lee" };
            chat.Messages.Add(new WAMessage { Text = "Hi Bo", MessageType = MessageType.Text, MessageDate = new DateTime(2024, 5, 1, 9, 30, 0) });
            var server = new GoolgeRestoreServer();
            var done = new TaskCompletionSource<bool>();
            server.CompleteEvent += result => done.TrySetResult(result);
            server.TransferFileToPC(ExtractDataType.WhatsApp, new Dictionary<DataCategory, List<object>> { [DataCategory.RestoreWhatsApp] = new List<object> { chat } },
                new SocialDetailModel { ChatCollection = new List<SocialChatModel> { new SocialChatModel(chat) } });
            Assert.True(done.Task.Wait(60000) && done.Task.Result);
            Assert.Contains("Hi Bo", File.ReadAllText(Path.Combine(ExportBase.ExportPath, "Data_Category_WhatsApp", "Ann Lee.html")));
            File.WriteAllText(Path.Combine(_folder, "pc", "IMG-1.jpg"), "picture");
            done = new TaskCompletionSource<bool>();
            server.TransferFileToPC(ExtractDataType.WhatsApp, new Dictionary<DataCategory, List<object>> { [DataCategory.WhatsAppMedia] = new List<object> { new MediaModel { FileName = "IMG-1.jpg", Localpath = Path.Combine(_folder, "pc", "IMG-1.jpg") } } }, null);
            Assert.True(done.Task.Wait(60000) && done.Task.Result);
            Assert.Equal("picture", File.ReadAllText(Path.Combine(ExportBase.ExportPath, "Data_Category_WhatsAppAttachment", "IMG-1.jpg")));

            var contact = new SELLEVEXContact { CFullName = new SELLEVEXLabelValue { Value = "Ann Lee" } };
            var export = new ExportToPCService("EMUDMSIM", new Dictionary<DataCategory, List<object>> { { DataCategory.SIMContact, new List<object> { contact } } });
            bool? finished = null;
            export.ExportFinishedEvent += ok => finished = ok;
            export.StartExport();
            Assert.True(finished);
            Assert.Contains("Ann Lee", File.ReadAllText(Directory.GetFiles(Path.Combine(ExportBase.ExportPath, "Data_Category_Cotact")).Single()));
        }
    }
}
