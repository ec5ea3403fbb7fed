/*
 * Marks a file entry as a photo and gives it child search and own-item selection. Matching the
 * photo itself is left to the base IsMatchSearch, and selection returns its OriginalData when it
 * is checked and, with isDeleted true, also marked deleted.
 */
using System.Collections.Generic;
using Project.Enums.Data;

namespace Module.Base.Model.DataDisplayed.Data
{
    /// <summary>
    /// 图片数据
    /// </summary>
    public class DataPhoto : DataFileBase
    {
        public DataPhoto()
        {
            ItemType = DataCategory.Photos;
        }

        /// <summary>
        /// 不区分大小写匹配数据
        /// </summary>
        /// <param name="searchText">搜索关键字</param>
        protected override void OnSearchData(string searchText)
        {
            //搜索子数据
            foreach (DataItemBase item in _cacheChild)
            {
                // Keeps a cached child that matches, or whose own search left it with children.
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    item.SearchData(searchText);
                    if (item.Child.Count > 0)
                    {
                        Child.Add(item);
                    }
                }
            }
            base.OnSearchData(searchText);
        }

        /// <summary>
        /// 获取选中需要保存和恢复的数据集
        /// </summary>
        /// <param name="isDeleted">是否已经删除</param>
        /// <param name="limitCount">限制获取数量 -1 获取全部</param>
        /// <returns></returns>
        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            List<object> resultList = new List<object>();
            if (IsChecked == true)
            {
                //如果是已删除，则判断该数据是否已经删除
                if (isDeleted && IsDeleted || !isDeleted)
                {
                    resultList.Add(OriginalData);
                }
            }
            return resultList;
        }
    }
}
