/*
 * Names export data categories; Contact, listed first, is the zero default.
 */
namespace Service.Export.ExportFormat
{
    public enum ExportCategoryType
    {
        Contact,
        Calendar,
        CallLog,
        Chat,
        Wifi
    }
}
