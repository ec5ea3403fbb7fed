/*
 * Keeps an album list section of the database as opaque bytes: Read consumes everything after the
 * header, and Write emits only those bytes unchanged. The size comes from the ListContainerHeader
 * passed in.
 */
using System.IO;

namespace GarviVo.Parsers.iTunesDB
{
    internal class AlbumListContainer : BaseDatabaseElement
    {        
        ListContainerHeader _header;
        byte[] _unk1;

        public AlbumListContainer(ListContainerHeader parent)
        {
            _header = parent;
        }

        internal override void Read(ZenteVan zenteVan, BinaryReader reader)
        {
            base.Read(zenteVan, reader);           
            // The body length is the section size minus the header size; for example, 120 and 12
            // give 108 bytes.
            int sectionDataSize = _header.SectionSize - _header.HeaderSize;
            _unk1 = reader.ReadBytes(sectionDataSize);
        }
        
        internal override void Write(BinaryWriter writer)
        {
            writer.Write(_unk1);
        }

        internal override int GetSectionSize()
        {
            return _header.SectionSize;
        }
    }
}
