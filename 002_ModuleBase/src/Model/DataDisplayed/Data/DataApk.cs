/*
 * Models an APK file entry for display, searchable by package name or version text. Setting
 * Version also refreshes VersionString, which is the text the search reads.
 */
using Project.Enums.Data;
using System;
using System.Collections.Generic;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataApk : DataFileBase
    {
        public string PackageName { get; set; }
        public string VersionString { get; set; }

        private Version version;
        public Version Version
        {
            get => version; set
            {
                // A null Version leaves VersionString null, which IsMatchSearch treats as no
                // match.
                VersionString = value?.ToString();
                this.version = value;
            }
        }

        public DataApk()
        {
            this.ItemType = DataCategory.AppApk;
        }

        protected override void OnSearchData(string searchText)
        {
            // Runs over the list cached by SearchData, with Child already cleared; a child stays
            // if it matches or still has matching children.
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
            // Both sides are lowered, so matching is case-insensitive; for example "COM.EX"
            // matches the package "com.example.app".
            searchText = searchText.ToLower();
            return (PackageName?.ToLower().Contains(searchText) ?? false)
                || (VersionString?.ToLower().Contains(searchText) ?? false);
        }

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            List<object> result = new List<object>();

            // Only a fully checked entry is returned, as at most one item; limitCount is not used.
            if (IsChecked == true)
            {
                if ((isDeleted && IsDeleted) || !isDeleted)
                    result.Add(OriginalData);
            }
            return result;
        }
    }
}
