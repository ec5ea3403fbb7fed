/*
 * Holds one book collection's database sort key, sort key, collection key, name and collection
 * kind as plain settable properties, with no checks on the values.
 */
using GarviVo.CommonEnum;

namespace GarviVo.Parsers.Books
{
    public class IBookCollection
    {
        private int _dbSortKey = 0;
        public int DbSortKey
        {
            get { return _dbSortKey; }
            set { _dbSortKey = value; }
        }

        private int _sortKey = 0;
        public int SortKey
        {
            get { return _sortKey; }
            set { _sortKey = value; }
        }

        private int _collectionKey = 0;
        public int CollectionKey
        {
            get { return _collectionKey; }
            set { _collectionKey = value; }
        }
        private string _collectionName;
        public string CollectionName
        {
            get { return _collectionName; }
            set { _collectionName = value; }
        }
        /// <summary>
        /// Defaults to CollectionEnum.Books, while the three integer keys start at 0 and the name
        /// starts as null, so a new instance describes a book collection until the caller sets the
        /// kind.
        /// </summary>
        private CollectionEnum _collectionType = CollectionEnum.Books;
        public CollectionEnum CollectionType
        {
            get { return _collectionType; }
            set { _collectionType = value; }
        }
    }
}
