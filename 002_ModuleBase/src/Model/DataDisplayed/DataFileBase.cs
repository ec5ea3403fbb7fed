/*
 * Holds the common fields of a file-like entry: id, name, path, size, format, link, creation time
 * and thumbnail, most of them set through SetProperty. The size and time setters also fill display
 * strings, so views can bind to ready text. Search matches on the file name. Selection returns the
 * entry's original data when it is fully checked.
 */
using System;
using System.Windows.Media;
using Utilities.UnitConversion;

namespace Module.Base.Model.DataDisplayed
{
    public class DataFileBase : DataItemBase
    {
        int _id;
        string fileName;
        string filePath;
        string fileExtensions;
        long fileSize;
        string fileSizeString;
        /// <summary>
        /// Shown as "--" until a format is set.
        /// </summary>
        string fileFormat = "--";
        string mUrl;
        DateTime createTime;
        string createTimeString;
        bool isShowFileName;
        ImageSource thumbnailImage;
        string _thumbnailUrl;

        public int ID
        {
            get => _id; set
            {
                SetProperty(ref _id, value);
            }
        }

        public string FileName
        {
            get
            {
                // A null name is replaced with an empty string on first read, so callers and
                // IsMatchSearch never see null here.
                if (fileName == null)
                {
                    fileName = "";
                }
                return fileName;
            }
            set { this.SetProperty(ref this.fileName, value); }
        }
        public string FilePath
        {
            get { return filePath; }
            set { this.SetProperty(ref this.filePath, value); }
        }

        public string FileExtensions
        {
            get { return fileExtensions; }
            set { this.SetProperty(ref this.fileExtensions, value); }
        }

        public long FileSize
        {
            get { return fileSize; }
            set
            {
                // The display string is updated before the raw value, with 2 passed to UnitTool.
                // FileSizeString has a private setter, so FileSize is the only way to change it
                // from outside.
                FileSizeString = UnitTool.GetFileSizeString(value, 2);
                this.SetProperty(ref this.fileSize, value);
            }
        }

        public string FileSizeString
        {
            get { return fileSizeString; }
            private set { this.SetProperty(ref this.fileSizeString, value); }
        }

        public string FileFormat
        {
            get { return fileFormat; }
            set { this.SetProperty(ref this.fileFormat, value); }
        }

        public string MUrl
        {
            get { return mUrl; }
            set { this.SetProperty(ref this.mUrl, value); }
        }

        public DateTime CreateTime
        {
            get { return createTime; }
            set
            {
                // Formats as month-day-year with a 24-hour clock. CreateTimeString has its own
                // public setter, so it can also be set on its own.
                CreateTimeString = value.ToString("MM-dd-yyyy HH:mm:ss");
                this.SetProperty(ref this.createTime, value);
            }
        }

        public string CreateTimeString
        {
            get { return createTimeString; }
            set { this.SetProperty(ref this.createTimeString, value); }
        }

        public bool IsShowFileName
        {
            get { return isShowFileName; }
            set { this.SetProperty(ref this.isShowFileName, value); }
        }

        public ImageSource ThumbnailImage
        {
            get { return thumbnailImage; }
            set { this.SetProperty(ref this.thumbnailImage, value); }
        }

        public string ThumbnailUrl
        {
            get => _thumbnailUrl; set
            {
                SetProperty(ref _thumbnailUrl, value);
            }
        }

        /// <summary>
        /// Empty by default; DataFiles overrides it with real text.
        /// </summary>
        public virtual string ToolTip => "";

        public override bool IsMatchSearch(string searchText)
        {
            searchText = searchText.ToLower();
            // FileName is never null, so the ?? false fallback is not reached. Lowering both sides
            // gives a case-insensitive substring match.
            return FileName?.ToLower().Contains(searchText) ?? false;
        }

        public override System.Collections.Generic.List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            System.Collections.Generic.List<object> result = new System.Collections.Generic.List<object>();

            // Only IsChecked == true counts. With isDeleted true a non-deleted entry is skipped,
            // and limitCount is ignored.
            if (IsChecked == true)
            {
                if ((isDeleted && IsDeleted) || !isDeleted)
                    result.Add(OriginalData);
            }
            return result;
        }
    }
}
