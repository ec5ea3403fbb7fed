/*
 * Models an app entry tagged IOS_CacheApp, found by package or app name, whose selection yields
 * its own original data when it is checked.
 */
using Project.Enums.Data;
using System.Collections.Generic;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataApp : DataFileBase
    {
        public string AppName { get; set; }
        public string PackageName { get; set; }

        public string VersionString { get; set; }

        public DataApp()
        {
            ItemType = DataCategory.IOS_CacheApp;
        }

        protected override void OnSearchData(string searchText)
        {
            // Rebuilds Child from the list SearchData cached, keeping matches and children that
            // still have matching descendants.
            foreach (var item in _cacheChild)
            {
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    item.SearchData(searchText);
                    if (item.Child.Count > 0)
                        Child.Add(item);
                }
            }
            base.OnSearchData(searchText);
        }

        public override bool IsMatchSearch(string searchText)
        {
            // Lowering both strings makes the match case-insensitive; a null name or package
            // counts as no match.
            searchText = searchText.ToLower();
            return (PackageName?.ToLower().Contains(searchText) ?? false)
                || (AppName?.ToLower().Contains(searchText) ?? false);
        }

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            List<object> result = new List<object>();

            // A partly checked (null) state does not count; isDeleted true limits the result to a
            // deleted entry.
            if (IsChecked == true)
            {
                if ((isDeleted && IsDeleted) || !isDeleted)
                    result.Add(OriginalData);
            }
            return result;
        }
    }
}
