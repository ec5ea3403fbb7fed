/*
 * Writes saved Wi-Fi networks to a CSV file named WiFi, at the path FileTool gives for it, with
 * one row per network holding its name and password. All rows are collected first, then written in
 * one FileTool.CreateFile call. If that write fails, every network is reported failed and
 * SuccessCount is reset.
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
    internal class EExcelWiFi : EFormatBase
    {
        public override void StartExport<T>(List<T> data, string savePath)
        {
            var model = data?.OfType<EWiFiModel>().ToList();

            if (model == null)
            {
                return;
            }
            TotalCount = model.Count;

            var fileName = "WiFi";
            var content = new List<string>();
            // Unlike the calendar and contact exports, no Directory.CreateDirectory call comes
            // first, so savePath is used exactly as given.
            var filePath = FileTool.GetAvailableFilePath(Path.Combine(savePath, fileName + ".csv"));
            var title = new StringBuilder();
            title.Append(GetResourceValue("ListBoxHead_Name") + ",");
            // The second column of each row holds the network's password.
            title.Append(GetResourceValue("Data_Category_WiFi") + ",");

            content.Add(title.ToString());

            foreach (var item in model)
            {
                OnExportNameEvent(item.WifiName);
                content.Add(CreateSingleContent(item, savePath));
                // This counts rows built; the error callback zeroes it again if the file cannot be
                // saved.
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

            error =>
            {
                base.WriteWarning($"save <{error.path}> failed: {error.exception.Message}");

                model.ForEach(p => { OnExportSignleFailedEvent(p); });
                SuccessCount = 0;
            });
        }

        private string CreateSingleContent(EWiFiModel model, string savePath)
        {
            var sb = new StringBuilder();
            // Name and password each pass through ReplaceExcelTextSpecialChar before being joined
            // with a comma.
            sb.Append(ReplaceExcelTextSpecialChar(model.WifiName));
            sb.Append(",");
            sb.Append(ReplaceExcelTextSpecialChar(model.Password));

            return sb.ToString();
        }
    }
}
