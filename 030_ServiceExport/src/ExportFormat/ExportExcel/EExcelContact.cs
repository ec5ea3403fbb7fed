/*
 * Writes contacts to a CSV file named Contact, at the path FileTool gives for it, as one header
 * row of localized names and one twelve-column row per contact. Multi-value fields such as phones
 * and emails are folded into one quoted cell each. All rows are built in memory before
 * FileTool.CreateFile writes them. If the write fails, every contact is reported failed and
 * SuccessCount returns to zero.
 */
using Service.Export.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Utilities.FileOperation;

namespace Service.Export.ExportFormat.ExportExcel
{
    internal class EExcelContact : EFormatBase
    {
        public override void StartExport<T>(List<T> data, string savePath)
        {
            var model = data?.OfType<EContactModel>().ToList();

            if (model == null)
            {
                return;
            }

            TotalCount = model.Count;

            // The file name is fixed here, unlike the calendar export, which takes its name from
            // resources.
            var fileName = "Contact";
            Directory.CreateDirectory(savePath);
            var filePath = FileTool.GetAvailableFilePath(Path.Combine(savePath, fileName + ".csv"));
            var content = new List<string>();
            var title = new StringBuilder();
            // There are twelve headers, in the same order as the fields appended in
            // CreateSingleContent.
            title.Append(GetResourceValue("ContactCSVRecovery_ContactName") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Birthday") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Company") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Department") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Job") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Note") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Url") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Phone") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Email") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_Address") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_IM") + ",");
            title.Append(GetResourceValue("ContactCSVRecovery_RelatedPerson"));
            content.Add(title.ToString());

            foreach (var item in model)
            {
                OnExportNameEvent(item.FullName);
                content.Add(CreateSingleContent(item));
                // This counts rows built; the error callback resets it if saving fails.
                ++SuccessCount;
                OnExportProgressEvent((SuccessCount / TotalCount) * 100);
            }
            FileTool.CreateFile(filePath, stream =>
            {
                using (var streamWriter = new StreamWriter(stream, Encoding.UTF8))
                {
                    foreach (var item in content)
                    {
                        streamWriter.WriteLine(item);
                    }
                }
            },

            error => {
                base.WriteWarning($"save <{error.path}> failed: {error.exception.Message}");

                model.ForEach(p => { OnExportSignleFailedEvent(p); });
                SuccessCount = 0;
            });
        }


        private string CreateSingleContent(EContactModel model)
        {
            var sb = new StringBuilder();
            sb.Append(ReplaceExcelTextSpecialChar(model.FullName) + ",");
            // Birthday uses the same month-day-year, 24-hour format as the calendar export; a null
            // birthday passes null on.
            sb.Append(ReplaceExcelTimeSpecialChar(model.Birthday?.ToString("MM-dd-yyyy HH:mm:ss")) + ",");
            sb.Append(ReplaceExcelTextSpecialChar(model.CompanyName) + ",");
            sb.Append(ReplaceExcelTextSpecialChar(model.CompanyDepartment) + ",");
            sb.Append(ReplaceExcelTextSpecialChar(model.CompanyPosition) + ",");
            sb.Append(ReplaceExcelTextSpecialChar(model.Note) + ",");
            // List fields go through CreateListContent instead of ReplaceExcelTextSpecialChar; its
            // surrounding quotes keep the line breaks inside one cell.
            sb.Append(CreateListContent(model.Website) + ",");
            sb.Append(CreateListContent(model.PhoneNumber) + ",");
            sb.Append(CreateListContent(model.Email) + ",");
            sb.Append(CreateListContent(model.FullAddresses) + ",");
            sb.Append(CreateListContent(model.InstantMessaging) + ",");
            sb.Append(CreateListContent(model.RelatedPerson));

            return sb.ToString();
        }

        /// <summary>
        /// Joins each pair as key, six spaces, value, a space and CRLF, then wraps the whole text
        /// in double quotes. For example, Mobile/123 and Home/456 give "Mobile      123 \r\nHome
        /// 456 \r\n" inside quotes. An empty list gives just two quotes, and a null list throws in
        /// the foreach.
        /// </summary>
        private string CreateListContent(List<KeyValue> values)
        {
            var sb = new StringBuilder();

            foreach (var item in values)
            {
                sb.Append(item.Key + "      " + item.Value + " \r\n");
            }

            return string.Format("\"{0}\"", sb);
        }
    }
}
