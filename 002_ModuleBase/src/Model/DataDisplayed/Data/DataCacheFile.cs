/*
 * Models a cached file entry whose icon follows its file type. Setting FileType picks a default
 * image from the resources by testing the type string against a fixed order of patterns. The first
 * pattern that fits wins. Search and selection follow the shared file-entry rules.
 */
using Project.Enums.Data;
using Resource.Utilities;
using System.Collections.Generic;
using System.Windows.Media;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataCacheFile : DataFileBase
    {
        private string fileType;

        public DataCacheFile()
        {
            ItemType = DataCategory.IOS_CacheFile;
        }

        public ImageSource CacheImage { get; set; }

        public string FileType
        {
            get => fileType; set
            {
                // A null type is stored as "other", which matches none of the patterns below and
                // so gets the unknown-type icon.
                fileType = value;
                if (fileType == null)
                    fileType = "other";

                // Tests run top to bottom and are case-sensitive. "text/plain" hits "plain" before
                // the broader "text" test and gets the TXT icon. "application/vnd.ms-powerpoint"
                // reaches the PPT icon through "point".
                if (fileType == "application/vnd.android.package-archive")//apk
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_APP");
                else if (fileType.StartsWith("image"))//图片
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_Photo_List");
                else if (fileType.Contains("word"))//word
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_World");
                else if (fileType.Contains("excel"))//excel
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_Excel");
                else if (fileType.Contains("point"))//ppt
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_PPT");
                else if (fileType.Contains("pdf"))//pdf
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_PDF");
                else if (fileType.Contains("plain"))//文本文件
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_TXT");
                else if (fileType.Contains("epub"))//EPUB
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_EPUB");
                else if (fileType.Contains("text"))//扩展的文本文件
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_Books");
                else if (fileType.Contains("zip") || fileType.Contains("rar") || fileType.Contains("7z") || fileType.Contains("tar"))//压缩包
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_ZIP");
                else if (fileType.Contains("video"))//视频
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_Video_List");
                else
                    CacheImage = ResourceManager.GetDefaultIamgeSource("IMG_Data_FileType_Unknown");


            }
        }


        protected override void OnSearchData(string searchText)
        {
            // Runs over the children SearchData cached before calling this; each is re-added if it
            // matches or keeps matching descendants.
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

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            List<object> result = new List<object>();

            // Returns a list of zero or one original object; limitCount is not used.
            if (IsChecked == true)
            {
                if ((isDeleted && IsDeleted) || !isDeleted)
                    result.Add(OriginalData);
            }
            return result;
        }
    }
}
