/*
 * Reads bookmark folders and URLs from a SQLite file with moz_bookmarks and moz_places tables into
 * flat FirefoxDBBookmark rows. The constructor only builds the connection string, and each read
 * method opens and disposes its own connection, so no handle stays open between calls.
 * GetRootBookmarks lists the folders under parent 1. GetFolderBookmarks takes one folder's Key and
 * returns that folder's subfolders followed by its URL bookmarks, so callers walk the tree by
 * calling it again on each folder Key.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Security.Cryptography;
using ToolsHelper.SysLog;

namespace GarviVo.Parsers.Information.Model
{
    public class FirefoxBookmarkDbReader
    {
        private string _bookmarkConnStr = "";

        public FirefoxBookmarkDbReader( string path )
        {
            _bookmarkConnStr = "Data Source=" + path + ";Version=3;";
        }

        /// <summary>
        /// Returns type 2 rows whose parent is 1, in their stored position order. Null titles are
        /// filtered out in SQL, and empty titles are dropped below. Any exception is logged and
        /// turns the whole result into null, so callers must tell null (failure) apart from an
        /// empty list (no folders).
        /// </summary>
        public List<FirefoxDBBookmark> GetRootBookmarks()
        {
            List<FirefoxDBBookmark> list = new List<FirefoxDBBookmark>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_bookmarkConnStr))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("select id,title from moz_bookmarks where type=2 and parent=1 and title is not null order by position", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                FirefoxDBBookmark bookmark = new FirefoxDBBookmark();
                                bookmark.Key = reader.GetInt32(0);
                                bookmark.Name = reader["title"] == DBNull.Value ? "" : reader["title"].ToString();

                                bookmark.IsFolder = true;
                                if (!string.IsNullOrEmpty(bookmark.Name))
                                { 
                                    list.Add(bookmark);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("read firefox bookmark sqlite db error:" + ex.Message.ToString());
                return null;
            }
            return list;
        }

        /// <summary>
        /// Runs two queries on one connection: first the type 2 children of the given parent, then
        /// its type 1 children, so every folder comes before every bookmark in the result. Neither
        /// query has ORDER BY. Only SQLiteException is caught: it is logged, and the rows gathered
        /// before the failure are returned, so a partial list can come back. Other exceptions
        /// propagate to the caller.
        /// </summary>
        public List<FirefoxDBBookmark> GetFolderBookmarks( int id )
        {
            List<FirefoxDBBookmark> result = new List<FirefoxDBBookmark>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_bookmarkConnStr))
                {
                    conn.Open();

                    using ( SQLiteCommand cmd = new SQLiteCommand( "select b.id,b.title from moz_bookmarks as b left join moz_places as p on b.fk=p.id where b.type=2 and b.parent=@parent" , conn ) )
                    {
                      // The id is bound as a parameter rather than spliced into the SQL text.
                      cmd.Parameters.AddWithValue("@parent", id);
                      using ( SQLiteDataReader reader = cmd.ExecuteReader( ) )
                      {
                        while (reader.Read())
                        {
                          FirefoxDBBookmark bookmark = new FirefoxDBBookmark();
                          bookmark.Key = reader.GetInt32(0);
                          bookmark.Name = reader.IsDBNull(1) ? "" : reader.GetString(1);
                          bookmark.IsFolder = true;
                          result.Add(bookmark);
                        }
                      }
                    }

                    // The left join keeps bookmarks whose fk has no moz_places row; their URL
                    // arrives as DB null.
                    using (SQLiteCommand cmd = new SQLiteCommand("select b.id,b.title,p.url from moz_bookmarks as b left join moz_places as p on b.fk=p.id where b.type=1 and b.parent=@parent", conn))
                    {
                      cmd.Parameters.AddWithValue("@parent", id);
                      using (SQLiteDataReader reader = cmd.ExecuteReader())
                      {
                        while (reader.Read())
                        {
                          FirefoxDBBookmark bookmark = new FirefoxDBBookmark();
                          bookmark.Key = reader.GetInt32(0);
                          bookmark.Name = reader.IsDBNull(1) ? "" : reader.GetString(1);
                          bookmark.IsFolder = false;
                          // A null URL from the left join is read as an empty string.
                          bookmark.Url = reader.IsDBNull(2) ? "" : reader.GetString(2);
                          result.Add(bookmark);
                        }
                      }
                    }
                }
            }
            catch ( SQLiteException ex )
            {
        	    ToolsHelper.SysLog.LogMessager.WriteInfo("read firefox bookmark sqlite error:" + ex.Message.ToString());
                return result;
            }
            return result;
        }
    }

    /// <summary>
    /// Flat row returned by FirefoxBookmarkDbReader. Key is the integer moz_bookmarks id, which
    /// GetFolderBookmarks accepts to list a folder's contents. Url is set only for non-folder rows
    /// and stays null on folders.
    /// </summary>
    public class FirefoxDBBookmark
    {
        private int _key;
        private string _name;
        private bool _isFolder;
        private string _url;

        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public bool IsFolder
        {
            get { return _isFolder; }
            set { _isFolder = value; }
        }
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
    }
}
