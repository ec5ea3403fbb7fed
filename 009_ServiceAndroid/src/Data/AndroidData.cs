using System;
using System.Collections.Generic;
using System.Diagnostics;
using Core.AndroidSupport.Communicate.Backup;
using Google.Protobuf;
using Project.Enums.Data;

namespace Core.AndroidSupport.Data
{
    /// <summary>
    /// The phone's data, category by category, as its helper app hands it (/backup/&lt;category&gt;,
    /// protobuf IMBDevice messages), merged into one IMBDevice. It stands beside the IMBDevice
    /// classes (this part) since it returns them.
    /// </summary>
    public class AndroidData
    {
        private readonly string _deviceIP;
        private readonly bool _isQueryDeleteData;

        /// <param name="isQueryDeleteData">Whether the app is to include the data it finds deleted.</param>
        public AndroidData(string deviceIP, bool isQueryDeleteData)
        {
            _deviceIP = deviceIP;
            _isQueryDeleteData = isQueryDeleteData;
        }

        /// <summary>
        /// The data of the categories; a category the app does not serve, or that fails, adds nothing.
        /// </summary>
        public IMBDevice GetDataService(List<DataCategory> categories)
        {
            var device = new IMBDevice();
            var backup = new HttpBackup(_deviceIP);
            foreach (var category in categories)
            {
                var backupCategory = ToBackupCategory(category);
                if (backupCategory == DataCategory.None)
                {
                    Trace.TraceInformation(string.Format("category {0} is not read from the app", category));
                    continue;
                }
                try
                {
                    var data = backup.Query(backupCategory, _isQueryDeleteData);
                    if (data != null && data.Length > 0)
                    {
                        device.MergeFrom(data);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning(string.Format("read {0} from the phone failed: {1}", category, ex.Message));
                }
            }
            return device;
        }

        /// <summary>
        /// The data pages' category as HttpBackup names it (APP is the package files, APPDATA the apps).
        /// </summary>
        private static DataCategory ToBackupCategory(DataCategory category)
        {
            switch (category)
            {
                case DataCategory.LocalPhoto:
                case DataCategory.Photo: return DataCategory.PHOTO;
                case DataCategory.Ringtone: return DataCategory.RINGTONE;
                case DataCategory.Music:
                case DataCategory.Audio: return DataCategory.AUDIO;
                case DataCategory.Video: return DataCategory.VIDEO;
                case DataCategory.Document: return DataCategory.DOCUMENT;
                case DataCategory.Messages:
                case DataCategory.Message: return DataCategory.MESSAGE;
                case DataCategory.Calendar: return DataCategory.CALENDAR;
                case DataCategory.Contact: return DataCategory.CONTACT;
                case DataCategory.Call_Log:
                case DataCategory.CallLog: return DataCategory.CALLLOG;
                case DataCategory.APK: return DataCategory.APP;
                case DataCategory.App: return DataCategory.APPDATA;
                case DataCategory.Book:
                case DataCategory.Books: return DataCategory.BOOK;
                case DataCategory.ZIP:
                case DataCategory.Zip: return DataCategory.ZIP;
                default: return DataCategory.None;
            }
        }
    }
}
