/*
 * Writes calendar events to a CSV file in the save folder: a header row of localized column names,
 * then one row per event. Rows are built in memory, raising a name and a progress event per item.
 * They are then written in one pass through FileTool.CreateFile. If that write fails, every event
 * is reported failed and SuccessCount goes back to zero.
 */
using Service.Export.Interface;
using Service.Export.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Utilities.FileOperation;

namespace Service.Export.ExportFormat.ExportExcel
{
    internal class EExcelCalendar : EFormatBase
    {
        public override void StartExport<T>(List<T> data, string savePath)
        {
            // OfType keeps only ECalendarModel items and drops other types silently; model is null
            // only when data itself is null.
            var model = data?.OfType<ECalendarModel>().ToList();

            if (model == null)
            {
                return;
            }

            TotalCount = data.Count;

            var fileName = GetResourceValue("CalendarTxTRecovery_Item");
            // Creates the folder and any missing parents; an existing folder is left as it is.
            Directory.CreateDirectory(savePath);
            var filePath = FileTool.GetAvailableFilePath(Path.Combine(savePath, fileName + ".csv"));
            var content = new List<string>();
            // The header's column order must match the field order appended in
            // CreateSingleContent.
            var title = new StringBuilder();
            title.Append(GetResourceValue("CalendarCSVRecovery_Summary") + ",");
            title.Append(GetResourceValue("CalendarCSVRecovery_Description") + ",");
            title.Append(GetResourceValue("CalendarCSVRecovery_StartTime") + ",");
            title.Append(GetResourceValue("CalendarCSVRecovery_EndTime") + ",");
            title.Append(GetResourceValue("CalendarCSVRecovery_Location"));
            content.Add(title.ToString());

            foreach (var item in model)
            {
                OnExportNameEvent(item.Title);
                content.Add(CreateSingleContent(item, savePath));
                // This counts rows built, not rows saved; the error callback zeroes it if the file
                // cannot be written.
                ++SuccessCount;
                OnExportProgressEvent((SuccessCount / TotalCount) * 100);
            }
            FileTool.CreateFile(
                filePath,
                stream =>
                {
                    using (var streamWriter = new StreamWriter(stream, Encoding.UTF8))
                    {
                        foreach (var item in content)
                        {
                            streamWriter.WriteLine(item);
                        }
                    }
                },

                error =>
                 {
                     base.WriteWarning($"save <{error.path}> failed: {error.exception.Message}");

                     // Because the rows are written together, a failed save marks every event
                     // failed, not just one.
                     model.ForEach(p => { OnExportSignleFailedEvent(p); });
                     SuccessCount = 0;
                 }
            );
        }


        private string CreateSingleContent(ECalendarModel model, string savePath)
        {
            var sb = new StringBuilder();
            sb.Append(ReplaceExcelTextSpecialChar(model.Title));
            sb.Append(",");
            sb.Append(ReplaceExcelTextSpecialChar(model.Description));
            sb.Append(",");
            // Dates are written as month-day-year with 24-hour time; a null date passes null on to
            // ReplaceExcelTimeSpecialChar.
            sb.Append(ReplaceExcelTimeSpecialChar(model.StartDateTime?.ToString("MM-dd-yyyy HH:mm:ss")));
            sb.Append(",");
            sb.Append(ReplaceExcelTimeSpecialChar(model.EndDateTime?.ToString("MM-dd-yyyy HH:mm:ss")));
            sb.Append(",");
            sb.Append(ReplaceExcelTextSpecialChar(model.Place));

            return sb.ToString();
        }
    }
}
