/*
 * Reads the visible bookmarks from a SQLite bookmarks database and maps each row to a Bookmark
 * model. The caller sets databasePath, which is stored in the base class's dbPath, and then calls
 * QueryBookmarks. That method opens the connection through the base class, checks that the
 * bookmarks table exists, reads the rows and closes the connection again.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_Bookmark : SqliteBase, IBackupBookmark, IBookmarkBase
    {
        #region IBookmark 成员

        /// <summary>
        /// 数据库文件
        /// </summary>
        public string databasePath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        /// <summary>
        /// 获取书签
        /// </summary>
        /// <returns></returns>
        public List<Bookmark> QueryBookmarks()
        {
            // The result stays null unless the connection opens, the table exists and at least one
            // row comes back, so callers must treat null as "no bookmarks" rather than expect an
            // empty list.
            List<Bookmark> retList = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("bookmarks"))
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("select id,parent,type,title,url,order_index,num_children ");
                    // Only rows whose hidden column equals 0 are read, so hidden entries never
                    // reach the result.
                    sb.Append("from bookmarks where hidden==0");

                    using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), dbConnection))
                    {
                        using (SQLiteDataReader dr = command.ExecuteReader())
                        {
                            if (dr.HasRows)
                            {
                                retList = new List<Bookmark>();
                                while (dr.Read())
                                {
                                    Bookmark bookmark = new Bookmark();

                                    bookmark.ID = (dr["id"]) != null ? Convert.ToInt32(dr["id"]) : -1;
                                    bookmark.Name = (dr["title"]) != null ? dr["title"].ToString() : "";
                                    bookmark.Url = (dr["url"]) != null ? dr["url"].ToString() : "";
                                    
                                    //子项数量
                                    if (dr["num_children"] != null && !string.IsNullOrEmpty(dr["num_children"].ToString()))
                                    {
                                        // The empty-string test is what skips NULL values, because
                                        // DBNull converts to an empty string, so a NULL
                                        // num_children leaves ChildrenCount at its default.
                                        bookmark.ChildrenCount = Convert.ToInt32(dr["num_children"].ToString());
                                    }

                                    if (dr["parent"] != null && !string.IsNullOrEmpty(dr["parent"].ToString()))
                                    {
                                        // The same rule applies here: a NULL parent leaves Parent
                                        // at its default instead of being converted.
                                        bookmark.Parent = Convert.ToInt32(dr["parent"].ToString());
                                    }

                                    // Only a type of exactly 0 marks a plain bookmark. Any other
                                    // number, or a NULL type, is treated as a folder; for example,
                                    // type 1 gives IsFolder true.
                                    if (dr["type"] != null && !string.IsNullOrEmpty(dr["type"].ToString())
                                        && Convert.ToInt32(dr["type"]) == 0)
                                    {
                                        bookmark.IsFolder = false;
                                    }
                                    else
                                    {
                                        bookmark.IsFolder = true;
                                    }
                                    retList.Add(bookmark);
                                }
                            }
                        }
                    }
                }
                // The connection is closed whenever it was opened, whether or not the table was
                // found.
                CloseDBCon();
            }

            return retList;
        }

        #endregion
    }
}
