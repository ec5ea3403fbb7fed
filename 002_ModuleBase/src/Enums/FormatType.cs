/*
 * Three members with no explicit values, so pdf is 0 and the default.
 */
namespace Module.Base.Enums
{
    public enum FormatType
    {
        pdf,
        html,
        txt
    }
}
