/*
 * Plain holder for a calendar domain record: a key, a domain name, color components typed as
 * object, an entity name, a read-only flag kept as an int, and an index. It has no behaviour; the
 * string fields start empty.
 */
using System.Collections.Generic;

namespace GarviVo.Parsers.Information.Model
{
    public class CalendarDomainEvent
    {
        private string _keyID = "";
        private string _domainName = "";
        /// <summary>
        /// Unlike the string fields, this list is not created up front, so readers must handle
        /// null.
        /// </summary>
        private List<object> _colorComponents;
        private string _recordEntityName = "";
        private int _readOnly;
        private int keyIndex;

        public string KeyID
        {
            get { return _keyID; }
            set { _keyID = value; }
        }
        public string DomainName
        {
            get { return _domainName; }
            set { _domainName = value; }
        }
        public List<object> ColorComponents
        {
            get { return _colorComponents; }
            set { _colorComponents = value; }
        }
        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }
        public int ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }
        public int KeyIndex
        {
            get { return keyIndex; }
            set { keyIndex = value; }
        }

        public CalendarDomainEvent( )
        {
        }
    }
}
