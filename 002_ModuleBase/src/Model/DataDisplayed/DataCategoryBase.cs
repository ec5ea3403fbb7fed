using Project.Enums.Control;
using Project.Enums.Data;
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Module.Base.Model.DataDisplayed
{
    /// <summary>
    /// A category node (photos, contacts, ...) of the data trees that the selection, display and
    /// transfer pages share. Its children are the items, or sub-categories, of the category.
    /// </summary>
    [Serializable]
    public class DataCategoryBase : DataItemBase
    {
        private string categoryName;
        private bool isLoadingData;
        private int itemCount;
        private string itemCountString = "0";
        private bool isShowCheckBox = true;
        private object imageTip;
        private string warningTip;
        private NavigationName? navigationName;

        /// <param name="categoryType">the category</param>
        /// <param name="isEncryted">the data sits in an encrypted backup</param>
        /// <param name="isIOS">the data comes from an iPhone</param>
        /// <param name="isNeedCheckItem">the category can be checked</param>
        public DataCategoryBase(DataCategory categoryType, bool isEncryted = false, bool isIOS = false, bool isNeedCheckItem = true)
        {
            CategoryType = categoryType;
            ItemType = categoryType;
            IsEncryted = isEncryted;
            IsIOS = isIOS;
            IsShowCheckBox = isNeedCheckItem;
        }

        public DataCategory CategoryType { get; }

        public bool IsEncryted { get; set; }

        public bool IsIOS { get; }

        public bool IsiCloud { get; set; }

        /// <summary>
        /// True once the items of the category have been read.
        /// </summary>
        public bool IsDataLoaded { get; set; }

        /// <summary>
        /// The shown name: the one set, else the language text of the category
        /// ("Data_Category_" + category), else the category's own name.
        /// </summary>
        public string CategoryName
        {
            get
            {
                if (string.IsNullOrEmpty(categoryName))
                {
                    string text = ResourceManager.GetResourceValue($"Data_Category_{CategoryType}");
                    return string.IsNullOrEmpty(text) ? CategoryType.ToString() : text;
                }
                return categoryName;
            }
            set { SetProperty(ref categoryName, value); }
        }

        /// <summary>
        /// Raised each time IsLoadingData changes.
        /// </summary>
        public event Action<DataCategoryBase> EventLoadStatusChanged;

        public bool IsLoadingData
        {
            get { return isLoadingData; }
            set
            {
                if (SetProperty(ref isLoadingData, value))
                {
                    EventLoadStatusChanged?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Number of items read; setting it sets ItemCountString too.
        /// </summary>
        public int ItemCount
        {
            get { return itemCount; }
            set
            {
                SetProperty(ref itemCount, value);
                ItemCountString = value.ToString();
            }
        }

        /// <summary>
        /// The count as shown ("--" while it is not known).
        /// </summary>
        public string ItemCountString
        {
            get { return itemCountString; }
            set { SetProperty(ref itemCountString, value); }
        }

        public bool IsShowCheckBox
        {
            get { return isShowCheckBox; }
            set { SetProperty(ref isShowCheckBox, value); }
        }

        /// <summary>
        /// Icon shown beside the name with WarningTip (an image, or null for none).
        /// </summary>
        public object ImageTip
        {
            get { return imageTip; }
            set { SetProperty(ref imageTip, value); }
        }

        public string WarningTip
        {
            get { return warningTip; }
            set { SetProperty(ref warningTip, value); }
        }

        /// <summary>
        /// The view that shows the items: the one set by ChangeNavigationName, else the one of the
        /// category.
        /// </summary>
        public NavigationName NavigationName
        {
            get { return navigationName ?? GetNavigationName(CategoryType); }
        }

        public void ChangeNavigationName(NavigationName name)
        {
            navigationName = name;
            RaisePropertyChanged(nameof(NavigationName));
        }

        /// <summary>
        /// Items an iPhone transfer takes from this category: all of them when it is checked.
        /// </summary>
        public int GetiOSCheckedCount()
        {
            return IsChecked == true ? ItemCount : 0;
        }

        /// <summary>
        /// The data of the checked items under this category, hidden ones included. A limitCount
        /// of zero or more caps the number of items.
        /// </summary>
        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            List<object> list = new List<object>();
            if (IsChecked == false)
            {
                return list;
            }
            foreach (DataItemBase child in _cacheChild ?? Child.ToList())
            {
                if (limitCount >= 0 && list.Count >= limitCount)
                {
                    break;
                }
                list.AddRange(child.GetSelectedItem(isDeleted, limitCount >= 0 ? limitCount - list.Count : -1));
            }
            return list;
        }

        /// <summary>
        /// Shows the items that match, and the sub-categories holding a match.
        /// </summary>
        protected override void OnSearchData(string searchText)
        {
            foreach (DataItemBase item in _cacheChild)
            {
                if (item.IsMatchSearch(searchText))
                {
                    item.SearchData("");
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
        }

        public override void OnLanguageChanged()
        {
            RaisePropertyChanged(nameof(CategoryName));
        }

        private static NavigationName GetNavigationName(DataCategory category)
        {
            switch (category)
            {
                case DataCategory.Video:
                    return NavigationName.DisplayedVideoView;
                case DataCategory.Photo:
                case DataCategory.LocalPhoto:
                    return NavigationName.DisplayedAlbumPhotoView;
                case DataCategory.Music:
                case DataCategory.Audio:
                    return NavigationName.DisplayedMusicView;
                case DataCategory.Ringtone:
                    return NavigationName.DisplayedRingtoneView;
                case DataCategory.Contact:
                    return NavigationName.DisplayedContactView;
                case DataCategory.CallLog:
                    return NavigationName.DisplayedCallLogView;
                case DataCategory.Message:
                case DataCategory.Messages:
                case DataCategory.Line:
                    return NavigationName.DisplayedChatView;
                case DataCategory.WhatsApp:
                case DataCategory.Whatsapp:
                case DataCategory.WhatsApp_Export_Message:
                case DataCategory.Chat:
                    return NavigationName.DisplayedWhatsAppChatView;
                case DataCategory.Calendar:
                    return NavigationName.DisplayedCalendarView;
                case DataCategory.Document:
                    return NavigationName.DisplayedDocumentView;
                case DataCategory.Books:
                    return NavigationName.DisplayedBooksView;
                case DataCategory.App:
                    return NavigationName.DisplayedAppView;
                case DataCategory.APK:
                    return NavigationName.DisplayedApkView;
                case DataCategory.Zip:
                    return NavigationName.DisplayedZipView;
                case DataCategory.WiFi:
                    return NavigationName.DisplayedWiFiView;
                default:
                    return NavigationName.DisplayedGridView;
            }
        }
    }
}
