/*
 * Names three chat alignments; LEFT, listed first, is the zero default.
 */
namespace Service.Export.Tool
{
    public enum ChatType
    {
        LEFT,
        RIGHT,
        CENTER,
    }
}
