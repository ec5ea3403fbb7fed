using System.IO;

namespace GarviVo.Parsers.iTunesSD
{
    /// <summary>
    /// Stands in for the first- and second-generation shuffle database (iTunesSD) writer: it writes
    /// the header with the track count of the music database and no track records.
    /// </summary>
    internal class Header : BaseDatabaseElement
    {
        private const int HeaderSize = 18;

        public Header(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }

        internal override void Write(BinaryWriter writer)
        {
            int count = _zenteVan.Tracks == null ? 0 : _zenteVan.Tracks.Count;
            // Big-endian 24-bit fields: track count, a fixed 0x010800, header size; then padding.
            WriteInt24(writer, count);
            WriteInt24(writer, 0x010800);
            WriteInt24(writer, HeaderSize);
            writer.Write(new byte[HeaderSize - 9]);
        }

        internal override int GetSectionSize()
        {
            return HeaderSize;
        }

        private static void WriteInt24(BinaryWriter writer, int value)
        {
            writer.Write((byte)((value >> 16) & 0xff));
            writer.Write((byte)((value >> 8) & 0xff));
            writer.Write((byte)(value & 0xff));
        }
    }
}
