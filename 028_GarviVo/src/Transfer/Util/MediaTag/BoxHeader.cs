using TagLib;

namespace GarviVo.Transfer.Util.MediaTag
{
    /// <summary>
    /// The header of one MP4 box: its header and total sizes, its four-letter type, and the
    /// 16-byte extended type of a "uuid" box (null for other boxes).
    /// </summary>
    public class BoxHeader
    {
        public int headerSize;
        public ulong frameSize;
        public ByteVector frameType;
        public ByteVector extendedType;
    }
}
