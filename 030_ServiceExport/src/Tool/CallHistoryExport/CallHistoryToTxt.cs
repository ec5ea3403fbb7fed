/*
 * Writes each selected call group to a plain-text table file with type, phone number and date
 * columns. HistoryToExport picks the export folder, then for each group builds the file name from
 * the group title and writes a header plus one line per checked call. A stop request ends the
 * export at once, and files already written are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Project.Enums.SocialApp;
using Service.Export.Model.SocailModel;

namespace Service.Export.Tool.CallHistoryExport
{
    public class CallHistoryToTxt : HistoryExport
    {
        /// <summary>
        /// Names of all CallEnum values in Enum.GetValues order, rebuilt for each group and indexed
        /// by a call type's numeric value.
        /// </summary>
        private List<string> _callType;
        public override void HistoryToExport()
        {
            base.HistoryToExport();
            if (_savePath == null)
            {
                //创建导出文件夹
                _savePath = Service.Export.ExportService.ExportBase.GetExportPath(Project.Enums.Data.DataCategory.CallLog);
            }
            _count = socialDetailModel.CallCollection.Count(prop => prop.IsChecked == true);
            #region Txt输出
            foreach (SocialCallGroupModel callGroup in socialDetailModel.CallCollection)
            {
                // Groups with IsChecked null are also written.
                if (callGroup.IsChecked != false)
                {
                    if (stopFlag)
                    {
                        return;
                    }

                    try
                    {
                        var FileName = GetNewSavePath(Path.Combine(_savePath, callGroup.CallTitle), ".txt");
                        _callType = new List<string>();
                        foreach (var item in Enum.GetValues(typeof(CallEnum)))
                        {
                            _callType.Add(item.ToString());
                        }
                        using (FileStream fs = new FileStream(FileName, FileMode.OpenOrCreate))
                        {
                            StreamWriter sw = new StreamWriter(fs);
                            sw.WriteLine(callGroup.CallTitle);
                            sw.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                            string format = "{0}{1}{2}";
                            // PadRight(50) pads each column to 50 characters but never cuts longer
                            // text, so a value over 50 characters shifts the rest of its line.
                            sw.WriteLine(string.Format(format, "type".PadRight(50), "PhoneNumber".PadRight(50), "Date".PadRight(50)));
                            foreach (SocialCallModel item in callGroup.CallList)
                            {
                                if (item.IsChecked == true)
                                {
                                    // Indexing by (int)CallType requires CallEnum values to run 0,
                                    // 1, 2 without gaps; otherwise the list holds a different name
                                    // at that position, or the index runs past the end and throws.
                                    sw.WriteLine(string.Format(format, _callType[(int)item.CallType].PadRight(50), item.PhoneNumber.PadRight(50),
                                  item.DatetimeStr.PadRight(50)));
                                }
                            }
                            sw.Close();
                        }
                        _index++;
                    }
                    catch (Exception exception)
                    {
                        // A failed group still advances _index, and the remaining groups are still
                        // exported.
                        _index++;
                    }
                }
            }
            #endregion
        }

    }
}
