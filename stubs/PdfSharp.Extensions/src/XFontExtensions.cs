// Stands in for the PdfSharp.Extensions font helper the export part calls: whether a font can
// draw a text, answered from the font's own character map through the served PDFsharp.
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace PdfSharp.Extensions
{
    public static class XFontExtensions
    {
        /// <summary>
        /// True when the font has a glyph for every character of text other than control
        /// characters (line breaks, tabs); an empty text is supported by any font.
        /// </summary>
        public static bool IsSupport(this XFont font, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            foreach (var pair in GlyphHelper.GlyphIndicesFromString(text, font))
            {
                if (pair.GlyphIndex == 0 && !(pair.CodePoint <= 0xFFFF && char.IsControl((char)pair.CodePoint)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
