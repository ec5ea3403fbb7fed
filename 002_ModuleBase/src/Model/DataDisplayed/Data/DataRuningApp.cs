/*
 * Models a running-app entry, searchable by package name or app name, that shows the
 * application-wide default app icon.
 */
using Project.Enums.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataRuningApp : DataFileBase
    {
        private ImageSource cacheImage;

        public DataRuningApp()
        {
            ItemType = DataCategory.IOS_RuningApp;
        }

        /// <summary>
        /// 默认的图标
        /// </summary>
        public ImageSource CacheImage
        {
            get
            {
                // Reads the icon from the application's resources on each access rather than from
                // cacheImage. It returns null when there is no current Application or when the
                // resource is not an ImageSource.
                return Application.Current?.FindResource("IMG_Data_FileType_APP") as ImageSource;
            }
            set
            {
                cacheImage = value;
            }
        }
        public string AppName { get; set; }

        public string PackageName { get; set; }

        public string VersionString { get; set; }

        protected override void OnSearchData(string searchText)
        {
            // Rebuilds Child from the cached children, keeping matches and those with matching
            // descendants.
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
            // The match is case-insensitive because both sides are lowered; VersionString is not
            // searched here.
            searchText = searchText.ToLower();
            return (PackageName?.ToLower().Contains(searchText) ?? false)
                || (AppName?.ToLower().Contains(searchText) ?? false);
        }

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            List<object> result = new List<object>();

            // Only a fully checked entry yields its original data, and only a deleted entry when
            // isDeleted is true.
            if (IsChecked == true)
            {
                if ((isDeleted && IsDeleted) || !isDeleted)
                    result.Add(OriginalData);
            }
            return result;
        }
    }
}
