/*
 * Describes an audio file for display, adding album, singer and title to the media base, and marks
 * the item as Audio when it is built. Search matches the file name, album or singer and filters
 * cached children into Child. Selection returns the track's own OriginalData when it is checked
 * and passes the deleted filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Project.Enums.Data;

namespace Module.Base.Model.DataDisplayed.Data
{
    /// <summary>
    /// 音频媒体数据
    /// </summary>
    public class DataMusic : DataMediaBase
    {
        private string album;

        /// <summary>
        /// 专辑
        /// </summary>
        public string Album
        {
            get { return album; }
            set { SetProperty(ref album, value); }
        }

        private string singer;

        /// <summary>
        /// 歌手
        /// </summary>
        public string Singer
        {
            get { return singer; }
            set { SetProperty(ref singer, value); }
        }

        private string title;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }


        public DataMusic()
        {
            ItemType = DataCategory.Audio;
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
                // A child stays visible if it matches, or if its own search left it with children.
                // The track's own fields are not checked here.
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
        /// 不区分大小写模糊查询信息
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public override bool IsMatchSearch(string searchText)
        {
            searchText = searchText.ToLower();
            // Matching is case-insensitive on FileName, Album and Singer. Title is not searched,
            // and null fields never match.
            if ((FileName?.ToLower().Contains(searchText) ?? false)
                || (Album?.ToLower().Contains(searchText) ?? false)
                || (Singer?.ToLower().Contains(searchText) ?? false))
            {
                return true;
            }
            return false;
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
            // Only this item's own OriginalData is returned, and with isDeleted true the item must
            // also be marked deleted.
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
