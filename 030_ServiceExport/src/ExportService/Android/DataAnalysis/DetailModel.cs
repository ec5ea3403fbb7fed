
/*
 * Pairs a property-name prefix, such as 'TEL;TYPE=CELL', with the detail type a prefix match
 * assigns.
 */
namespace Service.Export.ExportService.Android.DataAnalysis
{
    public class DetailModel
    {
        public DetailModel(string str, ContactDetailType detailType)
        {
            TypeStr = str;
            TypeEnum = detailType;
        }

        public ContactDetailType TypeEnum { get; set; }
        public string TypeStr { get; set; } = "";
    }
}
