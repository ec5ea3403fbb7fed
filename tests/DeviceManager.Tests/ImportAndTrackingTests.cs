using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.DeviceManager.Model;
using Prism.Events;
using Project.Enums.Data;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The data manager's non-UI rules: which computer files the import page counts as chosen, and
    /// the event names each page reports.
    /// </summary>
    public class ImportAndTrackingTests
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

        static ImportAndTrackingTests()
        {
            Locator locator = new Locator();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// An import category with the given files (the category class is internal to the
        /// module).
        /// </summary>
        private static DataCategoryBase CreateImportCategory(params string[] paths)
        {
            var assembly = typeof(TrackingHelper).Assembly;
            var category = (DataCategoryBase)Activator.CreateInstance(assembly.GetType("Module.DeviceManager.Model.ImportItemCategory"), DataCategory.Photos);
            foreach (string path in paths)
            {
                // The page's file entries hold WPF thumbnails, which don't load here; any item
                // stands in for a file, since the category counts its items alone.
                category.Child.Add(new DataWiFi { WiFiName = path, OriginalData = path, Parent = category });
            }
            return category;
        }

        private static void CheckStatusOfIsChecked(DataCategoryBase category)
        {
            category.GetType().GetMethod("CheckStatusOfIsChecked").Invoke(category, null);
        }

        [Fact]
        public void TheImportCategoryShowsWhetherAllSomeOrNoneOfItsFilesAreChosen()
        {
            DataCategoryBase category = CreateImportCategory("a.jpg", "b.jpg", "c.jpg");

            category.Child[1].IsChecked = true;
            CheckStatusOfIsChecked(category);
            Assert.Null(category.IsChecked);
            Assert.Equal(new object[] { "b.jpg" }, category.GetSelectedItem(false));

            category.Child[0].IsChecked = true;
            category.Child[2].IsChecked = true;
            CheckStatusOfIsChecked(category);
            Assert.True(category.IsChecked);
            Assert.Equal(3, category.GetSelectedItem(false).Count);

            foreach (DataItemBase file in category.Child)
            {
                file.IsChecked = false;
            }
            CheckStatusOfIsChecked(category);
            Assert.False(category.IsChecked);
            Assert.Empty(category.GetSelectedItem(false));
        }
    }
}
