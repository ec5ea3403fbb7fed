/*
 * Names the kinds of multi-value contact content, from Phone to Anniversary.
 */
namespace Service.Export.ExportService.Android.DataAnalysis
{
    public enum ContactContentType
    {
        Phone,
        Url,
        Email,
        Address,
        IM,
        Relation,
        Anniversary
    }
}
