using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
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
using Project.Enums.Data;
using Tests.Shared;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The device manager's pages as its container registers them: the module's state reaches each
    /// tool and the tools' next pages, and the data page hands on what is checked.
    /// </summary>
    [Collection("EmulatedPhone")]
    public class DeviceManagerPagesTests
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

        private static Navigation Last => _locator.Requests.Last();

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
            ((DataDisplayedViewModel)page).SelectedCategory = photos;

            var handed = typeof(DataDisplayedViewModel).GetMethod("GetSelectData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { false });

            Assert.Equal(checkedPhotos, (List<DataItemBase>)handed);
        }
    }
}
