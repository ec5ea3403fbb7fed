/*
 * Models a file or folder entry with a path, parent path, download address and MIME type, and
 * builds a localized tooltip from its name, size and date.
 */
using System.Collections.Generic;
using System.Text;
using Project.Enums.Data;
using Resource.Utilities;
using Utilities.UnitConversion;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataFiles : DataFileBase
    {

        public bool IsFolder { get; set; }

        public string Path { get; set; }

        public string ParentPath { get; set; }

        public string DownloadUrl { get; set; }

        public string MimeType { get; set; }

        public bool IsDataLoaded { get; set; } = false;

        public override string ToolTip
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Label text comes from resource keys via GetResource. Lines are joined with
                // AppendLine, and the last line uses Append, so the tooltip has no trailing line
                // break.
                sb.AppendLine(GetResource("ListBoxHead_Name") + ": " + FileName);

                // Folders skip the size line, so their tooltip has two lines instead of three.
                if (IsFolder == false)
                {
                    sb.AppendLine(GetResource("ListBoxHeade_Size") + ": " + UnitTool.GetFileSizeString(FileSize, 2));
                }
                // Uses the same format string as CreateTimeString on the base class.
                sb.Append(GetResource("ListBoxHeade_Date") + ": " + CreateTime.ToString("MM-dd-yyyy HH:mm:ss"));

                return sb.ToString();
            }
        }

        public string GetResource(string key)
        {
            return ResourceManager.GetResourceValue(key);
        }

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            List<object> result = new List<object>();

            if (IsChecked == true)
            {
                if ((isDeleted && IsDeleted) || !isDeleted)
                    result.Add(OriginalData);
            }
            return result;
        }

        protected override void OnSearchData(string searchText)
        {
            // Iterates the children cached by SearchData; Child is rebuilt from matches and from
            // children left with matching descendants.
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
    }
}
