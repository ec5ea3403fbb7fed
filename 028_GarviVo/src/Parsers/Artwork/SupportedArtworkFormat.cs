using System.Drawing.Imaging;

namespace GarviVo.Parsers.Artwork
{
    /// <summary>
    /// One artwork or photo thumbnail format a device accepts: its format id (the correlation id
    /// in the artwork database), its pixel format and size value, and whether it is used for
    /// video only.
    /// </summary>
    public class SupportedArtworkFormat
    {
        public SupportedArtworkFormat(int formatId, PixelFormat pixelFormat)
            : this(formatId, pixelFormat, 0)
        {
        }

        public SupportedArtworkFormat(int formatId, PixelFormat pixelFormat, int size)
        {
            FormatId = formatId;
            PixelFormat = pixelFormat;
            Size = size;
        }

        public int FormatId { get; }

        public PixelFormat PixelFormat { get; }

        public int Size { get; }

        public bool VideoOnly { get; set; }
    }
}
