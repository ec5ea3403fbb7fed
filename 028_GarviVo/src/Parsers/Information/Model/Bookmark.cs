/*
 * Holds one bookmark or bookmark folder as a node in a tree. ParentKeys and ChildrenKeys link
 * nodes by string key, Children holds the child objects themselves, and Parent and ID are integer
 * slots. Setting IsFolder through the property also fills RecordEntityName with the folder or
 * bookmark entity name. GetBookmarkKey produces fresh random keys for new nodes.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

namespace GarviVo.Parsers.Information.Model
{
    public class Bookmark
    {
        private string _key = "";
        private string _url = "";
        private string _name = "";
        private long _position;
        private string _recordEntityName;
        private bool _isFolder;
        private List<string> _parentKeys = new List<string>();
        /// <summary>
        /// Parent and ID start at -1 until a caller assigns real values.
        /// </summary>
        private int _parent = -1;
        private int _id = (-1);
        private int _childrenCount;
        private List<string> _childrenKeys = new List<string>();
        private List<Bookmark> _children = new List<Bookmark>();

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public long Position
        {
            get { return _position; }
            set { _position = value; }
        }
        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }
        public bool IsFolder
        {
            get { return _isFolder; }
            // This setter keeps RecordEntityName in step with the folder flag; apart from the
            // RecordEntityName setter, nothing else in the class assigns that field.
            set 
            { 
                _isFolder = value;
                if ( _isFolder )
                {
                    _recordEntityName = "com.apple.bookmarks.Folder";
                }
                else
                {
                    _recordEntityName = "com.apple.bookmarks.Bookmark";
                }
            }
        }
        public List<string> ParentKeys
        {
            get { return _parentKeys; }
            set { _parentKeys = value; }
        }
        public int Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public int ChildrenCount
        {
            get { return _childrenCount; }
            set { _childrenCount = value; }
        }
        public List<string> ChildrenKeys
        {
            get { return _childrenKeys; }
            set { _childrenKeys = value; }
        }
        public List<Bookmark> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        public Bookmark()
        {
        }

        /// <summary>
        /// The constructor assigns the field rather than the IsFolder property, so RecordEntityName
        /// stays null until IsFolder is set through the property. Position starts at 100.
        /// </summary>
        public Bookmark( bool isFolder )
        {
	        _position = 100;
	        _isFolder = isFolder;
        }

	    /// <summary>
	    /// Builds a 36-character uppercase hex key in the 8-4-4-4-12 grouping: 16 random non-zero
	    /// bytes become 32 hex digits, and then hyphens are inserted.
	    /// </summary>
	    public static string GetBookmarkKey()
        {
	      string key = "";
	      byte[] key_random = new byte[16];
	      new System.Security.Cryptography.RNGCryptoServiceProvider().GetNonZeroBytes(key_random);
	      key = System.BitConverter.ToString(key_random).Replace("-","");
	      // Each insert lengthens the string by one, so stepping by 5 puts hyphens at 8, 13, 18
	      // and 23. When i reaches 28 the loop stops, after four inserts.
	      for (int i = 8; i < 24; i+=5)
	      {
		    key = key.Insert(i, "-");
	      }
	      return key;
        }
    }
}
