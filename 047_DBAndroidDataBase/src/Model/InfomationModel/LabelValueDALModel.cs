namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// A labelled value of a contact (mobile: +1555...).
    /// </summary>
    public class LabelValueDALModel
    {
        public string Lable { get; set; }

        public string Value { get; set; }
    }
}
