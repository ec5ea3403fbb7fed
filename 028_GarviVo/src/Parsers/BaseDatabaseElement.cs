using System.IO;

namespace GarviVo.Parsers
{
    /// <summary>
    /// One section of a device database file: read from, and written back to, its binary form.
    /// </summary>
    public abstract class BaseDatabaseElement
    {
        protected ZenteVan _zenteVan;

        /// <summary>
        /// Where the section starts in the file it was read from.
        /// </summary>
        protected long _startPosition;

        internal virtual void Read(ZenteVan zenteVan, BinaryReader reader)
        {
            _zenteVan = zenteVan;
            _startPosition = reader.BaseStream.Position;
        }

        /// <summary>
        /// Sections that are only read (records of a device table) write nothing.
        /// </summary>
        internal virtual void Write(BinaryWriter writer)
        {
        }

        internal virtual int GetSectionSize()
        {
            return 0;
        }
    }
}
