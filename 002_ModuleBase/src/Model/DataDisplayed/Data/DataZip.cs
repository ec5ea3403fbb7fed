/*
 * Zip entry in the data tree, tagged with the Zip category. Search keeps matching children, and
 * children whose own descendants match. Selection returns OriginalData for a checked item.
 */
using Project.Enums.Data;
using System.Collections.Generic;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataZip : DataFileBase
    {
        #region 方法
        public DataZip()
        {
            ItemType = DataCategory.Zip;
        }

        protected override void OnSearchData(string searchText)
        {
            // A matching child is added directly; a non-matching one is kept only if its recursive
            // search leaves children.
            foreach (DataItemBase item in _cacheChild)
            {
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    item.SearchData(searchText);
                    if (item.Child.Count > 0) { Child.Add(item); }
                }
            }
            base.OnSearchData(searchText);
        }

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            var resultList = new List<object>();
            if (IsChecked == true)
            {
                // With isDeleted true, only deleted items qualify. With isDeleted false, any
                // checked item qualifies.
                if ((isDeleted && IsDeleted) || !isDeleted)
                {
                    resultList.Add(OriginalData);
                }
            }
            return resultList;
        }
        #endregion
    }
}
