using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Prism.Events;
using Project.Enums.Data;
using Utilities.AppTool;
using Xunit;

namespace ModuleBase.Tests
{
    /// <summary>
    /// The category trees of the select and transfer pages: what the user checks is what gets
    /// counted and handed to the transfer.
    /// </summary>
    public class DataCategoryTests
    {
        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly IEventAggregator _events = new EventAggregator();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(IEventAggregator) ? _events : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        static DataCategoryTests()
        {
            Locator locator = new Locator();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Root with a WiFi category of the given networks, built as the select pages build it.
        /// </summary>
        private static DataCategoryBase CreateTree(out DataCategoryBase wifi, params string[] names)
        {
            DataCategoryBase root = new DataCategoryBase(DataCategory.RootNode, false, false);
            wifi = new DataCategoryBase(DataCategory.WiFi) { Parent = root };
            foreach (string name in names)
            {
                wifi.Child.Add(new DataWiFi { WiFiName = name, OriginalData = name, Parent = wifi, IsDeleted = name.StartsWith("old") });
            }
            wifi.ItemCount = names.Length;
            root.Child.Add(wifi);
            root.RegistCheckChangedEvent();
            return root;
        }

        [Fact]
        public void CheckingACategoryChecksItsItemsAndHandsTheirDataToTheTransfer()
        {
            DataCategoryBase root = CreateTree(out DataCategoryBase wifi, "home", "office", "old cafe");

            wifi.IsChecked = true;

            Assert.All(wifi.Child, item => Assert.True(item.IsChecked));
            Assert.Equal(3, root.Child.Sum(p => p.GetCheckedCount()));
            Assert.Equal(new object[] { "home", "office", "old cafe" }, wifi.GetSelectedItem(false));
            Assert.Equal(new object[] { "old cafe" }, wifi.GetSelectedItem(true));
            Assert.Equal(3, wifi.GetiOSCheckedCount());
        }

        [Fact]
        public void CheckingSomeItemsLeavesTheCategoryHalfCheckedAndCountsOnlyThose()
        {
            DataCategoryBase root = CreateTree(out DataCategoryBase wifi, "home", "office", "old cafe");

            wifi.Child[1].IsChecked = true;

            Assert.Null(wifi.IsChecked);
            Assert.Equal(1, wifi.GetCheckedCount());
            Assert.Equal(new object[] { "office" }, wifi.GetSelectedItem(false));

            wifi.Child[0].IsChecked = true;
            wifi.Child[2].IsChecked = true;
            Assert.True(wifi.IsChecked);

            wifi.IsChecked = false;
            Assert.Equal(0, root.Child.Sum(p => p.GetCheckedCount()));
            Assert.Empty(wifi.GetSelectedItem(false));
            Assert.Equal(0, wifi.GetiOSCheckedCount());
        }

        [Fact]
        public void ALimitedCountHandsOnlyThatManyItems()
        {
            CreateTree(out DataCategoryBase wifi, "a", "b", "c");
            wifi.IsChecked = true;

            Assert.Equal(new object[] { "a", "b" }, wifi.GetSelectedItem(false, 2));
            Assert.Empty(wifi.GetSelectedItem(false, 0));
        }

        [Fact]
        public void ItemsHiddenBySearchOrFilterStayCheckedAndCounted()
        {
            CreateTree(out DataCategoryBase wifi, "home", "office", "old cafe");
            wifi.IsChecked = true;

            wifi.SearchData("OFF");
            Assert.Equal(new[] { "office" }, wifi.Child.Cast<DataWiFi>().Select(p => p.WiFiName));
            Assert.Equal(3, wifi.GetCheckedCount());
            Assert.Equal(3, wifi.GetSelectedItem(false).Count);

            wifi.FilterData(2);
            Assert.Equal(new[] { "old cafe" }, wifi.Child.Cast<DataWiFi>().Select(p => p.WiFiName));
            Assert.Equal(1, wifi.GetDeletedCount());

            wifi.FilterData(0);
            Assert.Equal(3, wifi.Child.Count);
        }

        [Fact]
        public void TheResultCountsFollowTheCheckedItemsOfATransfer()
        {
            CreateTree(out DataCategoryBase wifi, "home", "office", "old cafe");
            wifi.Child[0].IsChecked = true;
            wifi.Child[2].IsChecked = true;

            // As the transfer pages do: the checked items are the total, then each item is done.
            ResultDataManager.ClearRecord();
            ResultDataManager.Instance.AddTotalCount(wifi.GetCheckedCount());
            foreach (object item in wifi.GetSelectedItem(false))
            {
                if ((string)item == "home")
                {
                    ResultDataManager.Instance.AddSuccessCount(1);
                }
                else
                {
                    ResultDataManager.Instance.Record(TransmissionType.Calendar, EnumTransferResult.Fail, item);
                }
            }

            Assert.Equal(2, ResultDataManager.Instance.TotalCount);
            Assert.Equal(1, ResultDataManager.Instance.SuccessCount);
            Assert.Equal(1, ResultDataManager.Instance.FailedCount);

            ResultDataManager.ClearRecord();
            Assert.Equal(0, ResultDataManager.Instance.TotalCount + ResultDataManager.Instance.SuccessCount + ResultDataManager.Instance.FailedCount);
        }

        [Fact]
        public void LoadingStateIsReportedToThePage()
        {
            CreateTree(out DataCategoryBase wifi, "home");
            List<bool> seen = new List<bool>();
            wifi.EventLoadStatusChanged += c => seen.Add(c.IsLoadingData);

            wifi.IsLoadingData = true;
            wifi.IsLoadingData = true;
            wifi.IsLoadingData = false;

            Assert.Equal(new[] { true, false }, seen);
        }
    }
}
