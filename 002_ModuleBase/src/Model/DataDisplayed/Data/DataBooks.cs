/*
 * Represents one book file as a data item that can be shown, searched and selected. Assigning
 * FileName derives the stored extension and the tooltip from it. Assigning BookType loads a
 * localized type label and an icon through ResourceManager. The static GetBookType turns a file
 * name's extension into a BookType. Search adds to Child each cached child that matches, or whose
 * own subtree still has matches. GetSelectedItem returns OriginalData values taken either from
 * checked children or from the item itself, depending on IsAsChildren.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Project.Enums.Data;
using Resource.Utilities;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataBooks : DataFileBase
    {
        /// <summary>
        /// Backing field that is written only by the BookType setter, so the label and the image
        /// are always reloaded together with it.
        /// </summary>
        private BookType bookType;

        public ImageSource Icon { get; set; }

        public string Title { get; set; }

        public string ToolTip { get; set; }

        public int ItemCount { get; set; }

        /// <summary>
        /// Stays null until BookType is assigned, because only SetDocumentName fills it and
        /// BookTypeImage.
        /// </summary>
        public string BookTypeString { get; private set; }

        public ImageSource BookTypeImage { get; private set; }

        /// <summary>
        /// Every assignment reloads both resources, even if the value has not changed.
        /// </summary>
        public BookType BookType
        {
            get { return this.bookType; }
            set
            {
                this.bookType = value;
                this.SetDocumentName();
            }
        }

        private string fileName;

        public string FileName
        {
            get { return this.fileName; }
            set
            {
                // The dot is removed but the case is kept, so "Report.PDF" gives "PDF".
                // Path.GetExtension returns null for a null name, which leaves FileExtensions
                // null.
                this.FileExtensions = Path.GetExtension(value)?.Replace(".", "");
                this.fileName = value;
                // set other attribute
                this.ToolTip = value;
            }
        }

        public DataBooks()
        {
            this.ItemType = DataCategory.Books;
            this.IsShowFileName = true;
        }

        /// <summary>
        /// Chooses the resource keys from BookType. Unknown and every other value that is not PDF
        /// or Epub fall through to the default keys.
        /// </summary>
        private void SetDocumentName()
        {
            string name;
            string imageName;
            switch (this.BookType)
            {
                case BookType.PDF:
                    name = "Data_Category_PDF";
                    imageName = "IMG_Data_FileType_PDF";
                    break;
                case BookType.Epub:
                    name = "Data_Category_EPUB";
                    imageName = "IMG_Data_FileType_EPUB";
                    break;
                default:
                    name = "Call_Log_Type_Call_Unknow";
                    imageName = "IMG_Data_FileType_Icon_Unkown";
                    break;
            }
            this.BookTypeImage = ResourceManager.GetImageSourceValue(imageName);
            this.BookTypeString = ResourceManager.GetResourceValue(name);
        }

        /// <summary>
        /// The suffix is lowercased and has no dot. "a.PDF" gives PDF and "b.zyepub" gives Epub. A
        /// name with no extension gives "" and so Unknown. A null name gives a null suffix, which
        /// skips the switch and returns Unknown.
        /// </summary>
        public static BookType GetBookType(string fileName)
        {
            var bookType = BookType.Unknown;
            var suffix = Path.GetExtension(fileName)?.Replace(".", "")?.ToLower();
            if (suffix != null)
            {
                switch (suffix)
                {
                    case "pdf":
                        bookType = BookType.PDF;
                        break;
                    case "epub":
                    case "zyepub":
                        bookType = BookType.Epub;
                        break;
                    default:
                        bookType = BookType.Unknown;
                        break;
                }
            }
            return bookType;
        }

        /// <summary>
        /// A child that matches is added as it is. Otherwise the child searches its own subtree and
        /// is added only if some descendants are left, so the parents of deeper matches stay
        /// visible. The base step runs after Child is filled.
        /// </summary>
        protected override void OnSearchData(string searchText)
        {
            foreach (var dataItem in this._cacheChild)
            {
                if (dataItem.IsMatchSearch(searchText))
                {
                    this.Child.Add(dataItem);
                }
                else
                {
                    dataItem.SearchData(searchText);
                    if (dataItem.Child.Count > 0)
                    {
                        this.Child.Add(dataItem);
                    }
                }
            }

            base.OnSearchData(searchText);
        }

        public override bool IsMatchSearch(string searchText)
        {
            // Both sides are lowercased, so the match ignores case. A null FileName never matches.
            searchText = searchText.ToLower();
            return this.FileName?.ToLower().Contains(searchText) ?? false;
        }

        /// <summary>
        /// limitCount is not used here. In the grouped case the deleted filter looks at each
        /// child's own IsDeleted.
        /// </summary>
        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            var inSelectedRows = new List<object>();
            if (!this.IsAsChildren)
            {
                // The full cached list is used when there is one, so checked items hidden by a
                // search are still returned. Otherwise a snapshot of Child is used.
                var itemList = this._cacheChild ?? this.Child.ToList();
                foreach (var it in itemList)
                {
                    if (it.IsChecked == true)
                    {
                        // When isDeleted is true, only deleted items pass. When it is false, every
                        // checked item passes.
                        if ((isDeleted && it.IsDeleted) || !isDeleted)
                        {
                            inSelectedRows.Add(it.OriginalData);
                        }
                    }
                }
            }
            else
            {
                // IsChecked must be exactly true, so the null (partly checked) state is left out.
                if (this.IsChecked == true)
                {
                    if ((isDeleted && this.IsDeleted) || !isDeleted)
                    {
                        inSelectedRows.Add(this.OriginalData);
                    }
                }
            }

            return inSelectedRows;
        }
            
    }
}
