/*
 * Turns attachment file paths into DownloadModel items, using the file name taken from each path
 * and the whole path as the download URL. Both export directions produce the same items.
 */
using Service.Export.ExportService.Android.DataAnalysis;
using System.Collections.Generic;
using System.Linq;
using Utilities.Extensions;

namespace Service.Export.ExportService.Android.DataConvert
{
    internal class ConvertSocialAttachment : ConvertBase
    {
        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            List<DownloadModel> attachments = new List<DownloadModel>();
            // The foreach casts each element to string, so any non-string item in list throws
            // InvalidCastException.
            foreach (string path in list)
            {
                attachments.Add(new DownloadModel() {
                    FileName=path.GetFileName(),
                    DownloadUrl=path });
            }
            return attachments.OfType<object>().ToList();
        }

        /// <summary>
        /// Attachments go to a device as the same download items as to the PC.
        /// </summary>
        internal override List<object> ConvertToExportToDeviceModel(List<object> list)
        {
            return ConvertToExportToPCModel(list);
        }
    }
}
