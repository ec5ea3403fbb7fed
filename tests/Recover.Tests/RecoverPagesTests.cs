using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using CommonServiceLocator;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Navigate;
using Module.Base.ViewModel.CommonControl;
using Module.Recover.Enums;
using Module.Recover;
using Module.Recover.Model;
using Module.Recover.Model.SDCard;
using PartitionScan.Model.PartitionData;
using Utilities.AppTool;
using Module.Recover.ViewModel.Analysis.Guide;
using Module.Recover.ViewModel.Analysis.Quick;
using Module.Recover.ViewModel.Analysis.SDCard;
using PartitionScan.Utilities;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Data;
using Tests.Shared;
using Xunit;

namespace Recover.Tests
{
    /// <summary>
    /// The recover module's pages as the program joins them: what the user picks is what the
    /// parameter carries, where the page goes next, and what the transfer recovers and reports.
    /// </summary>
    [Collection("Recover pages")]
    public class RecoverPagesTests
    {
        internal sealed class Navigation
        {
            public string Region;
            public string Source;
            public NavigationParameters Parameters;
        }

        private sealed class Regions : IRegionManager
        {
            public readonly List<Navigation> Requests = new List<Navigation>();

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
            {
                lock (Requests)
                {
                    Requests.Add(new Navigation { Region = regionName, Source = source, Parameters = navigationParameters });
                }
            }
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            public Regions Regions = new Regions();
            private readonly IEventAggregator _events = new EventAggregator();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                if (serviceType == typeof(IRegionManager))
                {
                    return Regions;
                }
                return serviceType == typeof(IEventAggregator) ? _events : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        internal sealed class NavigationService : IRegionNavigationService
        {
            public IRegion Region => null;

            public IRegionNavigationJournal Journal => null;
        }

        internal sealed class Frame : NavigationBarViewModel
        {
            protected override void OnCommandBack()
            {
            }
        }

        private static readonly Locator _locator = new Locator();

        static RecoverPagesTests()
        {
            WpfTypesForMono.Install();
            ServiceLocator.SetLocatorProvider(() => _locator);
        }

        /// <summary>
        /// Sets the locator before any page is made.
        /// </summary>
        internal static void Init()
        {
        }

        /// <summary>
        /// Opens a page with the module's parameter, as the region does on navigation.
        /// </summary>
        internal static RecoverModuleParameter Open(INavigationAware page, RecoverModuleParameter parameter = null)
        {
            parameter = parameter ?? new RecoverModuleParameter();
            parameter.NavigationBarVM = parameter.NavigationBarVM ?? new Frame();
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameter.Param.ToString(), parameter);
            page.OnNavigatedTo(new NavigationContext(new NavigationService(), null, parameters));
            return parameter;
        }

        internal static int NavigationCount
        {
            get
            {
                lock (_locator.Regions.Requests)
                {
                    return _locator.Regions.Requests.Count;
                }
            }
        }

        internal static Navigation LastNavigation()
        {
            lock (_locator.Regions.Requests)
            {
                return _locator.Regions.Requests.Last();
            }
        }

        [Fact]
        public void QuickNextHandsTheCheckedCategoriesOnAndAsksForThePhone()
        {
            var page = new QRMainViewModel();
            var parameter = Open(page);
            page.CategoryRoot.Child.Cast<DataCategoryBase>().Where(p => p.CategoryType != DataCategory.SMS && p.CategoryType != DataCategory.Photo)
                .ToList().ForEach(p => p.IsChecked = false);

            page.CommandNext.Execute(null);

            Assert.Equal(FunctionType.Quick, parameter.FuntionType);
            Assert.False(parameter.DeviceRecoverParameter.IsDeepRecover);
            Assert.True(parameter.DeviceRecoverParameter.IsNeedReadData);
            Assert.Equal(new List<DataCategory> { DataCategory.SMS, DataCategory.Photo }, parameter.DeviceRecoverParameter.SelectedCategorys.Select(p => p.CategoryType).ToList());
            Assert.Equal("SMS,Photo", parameter.TrackingSelectedCategoryString);
            // No phone is connected here, so the page asks for one.
            Assert.True(parameter.IsHomeToUnConnectView);
            Assert.Equal("Recover_SwitchFunction", LastNavigation().Region);
            Assert.Equal(nameof(NavigationName.USBConnect), LastNavigation().Source);

            // With nothing checked, Next stays where it is.
            page.CategoryRoot.IsChecked = false;
            int count = _locator.Regions.Requests.Count;
            page.CommandNext.Execute(null);
            Assert.False(page.IsNextButtonEnabled);
            Assert.Equal(count, _locator.Regions.Requests.Count);
        }

        [Fact]
        public void EntryFromTheExtractModuleBuildsAQuickParameterOfItsCategories()
        {
            var extract = new Module.Extract.Model.ExtractModuleParameter
            {
                ExtendParameter = new ExtendParameter
                {
                    IsFromExtractModule = true,
                    SelectedCategorys = new List<DataCategoryBase> { new DataCategoryBase(DataCategory.Contacts), new DataCategoryBase(DataCategory.Call) }
                }
            };
            bool wentBack = false;

            var built = new RecoverParameterBuilder().Get(extract);
            built.GoBackEvent = () => wentBack = true;
            extract.OnGoBackEvent();

            Assert.NotSame(extract, built);
            Assert.True(built.IsFromExtractModule);
            Assert.Equal(FunctionType.Quick, built.FuntionType);
            Assert.Equal(new List<DataCategory> { DataCategory.Contacts, DataCategory.Call }, built.DeviceRecoverParameter.SelectedCategorys.Select(p => p.CategoryType).ToList());
            Assert.Equal($"{DataCategory.Contacts},{DataCategory.Call}", built.TrackingSelectedCategoryString);
            // Going back in the extract flow goes back in the built parameter's page.
            Assert.True(wentBack);
            // Outside the extract flow the module's own parameter is used as it is.
            var own = new RecoverModuleParameter();
            Assert.Same(own, new RecoverParameterBuilder().Get(own));
            // With no category checked in the extract flow the parameter is still built.
            var none = new Module.Extract.Model.ExtractModuleParameter { ExtendParameter = new ExtendParameter { IsFromExtractModule = true, SelectedCategorys = new List<DataCategoryBase>() } };
            Assert.Equal("", new RecoverParameterBuilder().Get(none).TrackingSelectedCategoryString);
        }

        [Fact]
        public void SDCardNextKeepsTheModeAndGoesToTheCardPages()
        {
            var page = new SRMainViewModel();
            var parameter = Open(page);
            page.IsRecoverFromDelete = false;

            page.CommandNext.Execute(null);

            Assert.Equal(FunctionType.SDCard, parameter.FuntionType);
            Assert.False(parameter.SDCardParameter.isScanDeletedData);
            Assert.True(parameter.NavigationBarVM.IsShowBackButton);
            var navigation = LastNavigation();
            var guide = (GuideParameter)navigation.Parameters[NavigationParameter.GuideParameter.ToString()];
            Assert.Same(parameter, navigation.Parameters[NavigationParameter.RecoverModuleParameter.ToString()]);
            Assert.Equal(nameof(NavigationName.SD_Card_RecoverView), guide.PreViewName.ToString());
            // Without a card the page waits for one, with the help page next; with a card it shows
            // the help page, with the card list next.
            if (PartitionTool.Instance.IsHasDriver)
            {
                Assert.Equal(nameof(NavigationName.SD_Card_RecoverView_NotConnectedHelp), navigation.Source);
                Assert.Equal(NavigationName.SD_Card_RecoverView_Connected, guide.NextViewName);
            }
            else
            {
                Assert.Equal(nameof(NavigationName.SD_Card_RecoverView_NotConnected), navigation.Source);
                Assert.Equal(NavigationName.SD_Card_RecoverView_NotConnectedHelp, guide.NextViewName);
            }

            // The help page (reached with the card list next, as the not-connected page sets it when
            // a card comes) goes on to the card list and leads the list's Next to the card's data.
            guide.NextViewName = NavigationName.SD_Card_RecoverView_Connected;
            var help = new Module.Recover.ViewModel.Analysis.SDCard.Guid.SRNotConnectedHelpViewModel();
            help.OnNavigatedTo(new NavigationContext(new NavigationService(), null, navigation.Parameters));
            help.CommandNext.Execute(null);
            Assert.Equal(nameof(NavigationName.SD_Card_RecoverView_Connected), LastNavigation().Source);
            Assert.Equal(NavigationName.cSDCardSelectData, guide.NextViewName);
        }

        [Fact]
        public void SDCardTransferRecoversTheChosenFilesAndReportsTheResult()
        {
            string folder = Path.Combine(Path.GetTempPath(), "recover-sd-" + Guid.NewGuid().ToString("N"));
            string card = Path.Combine(folder, "card");
            string save = Path.Combine(folder, "pc");
            try
            {
                Directory.CreateDirectory(Path.Combine(card, "DCIM"));
                File.WriteAllText(Path.Combine(card, "DCIM", "a.jpg"), "photo a");
                File.WriteAllText(Path.Combine(card, "notes.txt"), "notes");
                var partition = new PartitionScan.Partition.PartitionBase(card);
                var found = partition.Scan();
                var parameter = new RecoverModuleParameter
                {
                    FuntionType = FunctionType.SDCard,
                    SDCardParameter = new SDCardRecoverParameter { partitionScan = partition, saveFolderPath = save }
                };
                parameter.SDCardParameter.SelectedItems = found.Child.Select(p => new SDCardDataItem(p)).ToList();
                ResultDataManager.ClearRecord();

                Transfer(parameter);

                Assert.Equal("photo a", File.ReadAllText(Path.Combine(save, "DCIM", "a.jpg")));
                Assert.Equal("notes", File.ReadAllText(Path.Combine(save, "notes.txt")));
                Assert.True(parameter.IsTransferSuccess);
                Assert.Equal(2, ResultDataManager.Instance.SuccessCount);
                Assert.Same(parameter, LastNavigation().Parameters[NavigationParameter.TransmissionResult.ToString()]);

                // A file that is gone by now recovers nothing: the transfer is reported failed.
                parameter.SDCardParameter.SelectedItems = new List<SDCardDataItem> { new SDCardDataItem(new FileItem { Path = Path.Combine(card, "gone.txt") }) };
                Transfer(parameter);
                Assert.False(parameter.IsTransferSuccess);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Opens the transfer page as the data page's "to PC" does, and waits for it to go on to
        /// the result page.
        /// </summary>
        internal static void Transfer(RecoverModuleParameter parameter)
        {
            int before = NavigationCount;
            Open(new RecoverTransmissionViewModel(), parameter);
            for (int i = 0; i < 300 && NavigationCount == before; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("Recover_SwitchFunction", LastNavigation().Region);
            Assert.Equal(nameof(NavigationName.Frame_NavigationStartMenu), LastNavigation().Source);
        }
    }
}
