using Service.Export.ExportFormat.ExportExcel;
using Service.Export.ExportFormat.ExportHtml;
using Service.Export.ExportFormat.ExportVcf;
using Utilities.Config;

namespace Service.Export.ExportFormat
{
    /// <summary>
    /// Picks the writer for a data category in the chosen format; null where no writer exists
    /// for the pair (callers then export nothing for it). Chats have one writer, HTML, which
    /// every format chosen for them gets.
    /// </summary>
    public static class EFormatService
    {
        public static EFormatBase CreateExportService(ExportCategoryType category, ExportFormatType format)
        {
            var isSheet = format == ExportFormatType.CSV || format == ExportFormatType.EXCEL || format == ExportFormatType.XLSX;
            switch (category)
            {
                case ExportCategoryType.Contact:
                    return isSheet ? new EExcelContact() : format == ExportFormatType.VCF ? new EVcfContact() : null;
                case ExportCategoryType.Calendar:
                    return isSheet ? new EExcelCalendar() : null;
                case ExportCategoryType.Wifi:
                    return isSheet ? new EExcelWiFi() : null;
                case ExportCategoryType.Chat:
                    return new EHtmlChat();
            }
            return null;
        }
    }
}
