using System.IO;

namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// The header of a list section of the music database: its four-letter identifier, the size
    /// of the header and the size of the whole section, little-endian.
    /// </summary>
    internal class ListContainerHeader : BaseDatabaseElement
    {
        public string Identifier { get; private set; }

        public int HeaderSize { get; private set; }

        public int SectionSize { get; private set; }

        internal override void Read(ZenteVan zenteVan, BinaryReader reader)
        {
            base.Read(zenteVan, reader);
            Identifier = new string(reader.ReadChars(4));
            HeaderSize = reader.ReadInt32();
            SectionSize = reader.ReadInt32();
        }

        internal override void Write(BinaryWriter writer)
        {
            writer.Write(Identifier.ToCharArray());
            writer.Write(HeaderSize);
            writer.Write(SectionSize);
        }

        internal override int GetSectionSize()
        {
            return SectionSize;
        }
    }
}
