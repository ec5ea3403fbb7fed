/*
 * Five members numbered 0 to 4; Unknown is 0 and so the default.
 */
namespace Module.Base.Model.DataDisplayed.Data
{
    public enum DocumentType
    {
        Unknown,
        World,
        Excel,
        PPT,
        TXT
    }
}
