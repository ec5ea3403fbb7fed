/*
 * Reads Safari browsing history into SafariHistory objects from either a SQLite database or a
 * property list, both found at the inherited dbPath. QuerySafariHistory picks the source from its
 * flag. The database path joins each visit to its history item, while the plist path walks the
 * WebHistoryDates array of dictionaries. The two differ when the source is unusable: the database
 * path returns an empty list, while the plist path returns null for an empty path or missing file.
 */
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_SafariHistory : SqliteBase, IBackupSafariHistory
    {
        /// <summary>
        /// Reads and writes the inherited dbPath, which serves as either the database path or the
        /// plist path.
        /// </summary>
        public string databasePath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        /// <summary>
        /// True reads the SQLite database; false parses dbPath as a plist.
        /// </summary>
        public List<SafariHistory> QuerySafariHistory(bool fromDababase)
        {
            if (fromDababase)
            {
                return QueryDataFromDb();
            }
            else
            {
                return QueryDataFromPlist();
            }
        }

        /// <summary>
        /// Returns an empty list when the database can't be opened. The left join can return
        /// visits with no matching item, which then have an empty url.
        /// </summary>
        private List<SafariHistory> QueryDataFromDb()
        {
            List<SafariHistory> list = new List<SafariHistory>();

            if (OpenDBCon())
            {
                // The title comes from the visit row and the url and visit count from the joined
                // item, so each visit yields its own entry even when several visits share one url.
                string sql = "select a.url,a.visit_count, b.visit_time,b.title from history_visits as b left join history_items as a on b.history_item=a.id";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, dbConnection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                SafariHistory entity = new SafariHistory();
                                // Unlike the other columns, visit_count is tested against DBNull,
                                // so a visit with no matching item gets a count of 0.
                                entity.VisitCount = reader["visit_count"] != null && reader["visit_count"] != DBNull.Value ? Convert.ToInt32(reader["visit_count"]) : 0;
                                entity.Url = reader["url"] != null ? reader["url"].ToString() : "";
                                entity.Title = reader["title"] != null ? reader["title"].ToString() : "";
                                // Position 2 is b.visit_time in the select list, and the value is
                                // stored as read, without date conversion.
                                entity.LastVisitDate = reader.GetDouble(2);
                                list.Add(entity);
                            }
                        }

                    }

                }
                CloseDBCon();
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo("---------Query SafariHistory Datas end----------");
            return list;
        }

        /// <summary>
        /// Returns null when dbPath is empty or names a missing file, and an empty list when the
        /// file can't be parsed or has no usable WebHistoryDates entries.
        /// </summary>
        public List<SafariHistory> QueryDataFromPlist()
        {
            List<SafariHistory> list = new List<SafariHistory>();
            if (string.IsNullOrEmpty(dbPath))
            {
                return null;
            }
            if (!File.Exists(dbPath))
            {
                return null;
            }
            Dictionary<string, object> dic = null;
            try
            {
                // The cast to a dictionary sits inside the try, so a plist whose root isn't a
                // dictionary is logged and handled like an unreadable file.
                object obj = Utilities.Plist.PListReadWrite.readPlist(IPhoneConnector.UtilityTool.GetXmlFileData(dbPath));
                if (obj != null)
                {
                    dic = (Dictionary<string, object>)obj;
                }
            }
            catch
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Read SafariHistory Files Error.");
                dic = null;
            }
            if (dic != null && dic.Count() > 0)
            {
                if (dic.ContainsKey("WebHistoryDates") && dic["WebHistoryDates"] != null)
                {
                    List<object> list2 = dic["WebHistoryDates"] as List<object>;
                    if (list2 != null && list2.Count > 0)
                    {
                        // Entries that aren't non-empty dictionaries are skipped.
                        foreach (object item in list2)
                        {
                            Dictionary<string, object> dic2 = item as Dictionary<string, object>;
                            if (dic2 != null && dic2.Count > 0)
                            {
                                SafariHistory model = new SafariHistory();
                                // The url is taken from the first pair in the entry's dictionary,
                                // whatever its key, so it depends on the order in which the plist
                                // reader filled that dictionary.
                                KeyValuePair<string, object> kv_url = dic2.First();
                                if (kv_url.Value != null)
                                {
                                    model.Url = kv_url.Value.ToString();
                                }
                                if (dic2.ContainsKey("title") && dic2["title"] != null)
                                {
                                    model.Title = dic2["title"].ToString();
                                }
                                // Title, visit count and last visit date are each optional, and an
                                // absent key leaves the model's default.
                                if (dic2.ContainsKey("visitCount") && dic2["visitCount"] != null)
                                {
                                    model.VisitCount = Convert.ToInt32(dic2["visitCount"]);
                                }
                                if (dic2.ContainsKey("lastVisitedDate") && dic2["lastVisitedDate"] != null)
                                {
                                    model.LastVisitDate = Convert.ToDouble(dic2["lastVisitedDate"]);
                                }
                                list.Add(model);

                            }
                        }
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("SafariHistory WebHistoryDates Is Null.");
                    }
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Not Found WebHistoryDates Key.");
                }
            }

            ToolsHelper.SysLog.LogMessager.WriteInfo("---------Query SafariHistory Datas end----------");
            return list;
        }
    }
}
