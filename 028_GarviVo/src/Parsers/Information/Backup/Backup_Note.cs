/*
 * Reads notes from a SQLite notes backup into Note objects, from one of two table layouts.
 * QueryNotes joins znote with znotebody, while QueryHightDBNotes reads ZICCLOUDSYNCINGOBJECT after
 * confirming that Z_12NOTES exists. Both open the connection through the inherited OpenDBCon and
 * close it before returning, and both copy the dates as raw numbers without conversion.
 */
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_Note : SqliteBase, IBackupNote
    {

        /// <summary>
        /// Reads and writes the inherited dbPath that OpenDBCon opens.
        /// </summary>
        public string databasePath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        /// <summary>
        /// Returns null when the database can't be opened, znote is missing or the join returns no
        /// rows.
        /// </summary>
        public List<Note> QueryNotes()
        {
            List<Note> list = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("znote"))
                {
                    // The left join keeps notes that have no body row; their zcontent is NULL and
                    // becomes empty text.
                    using (SQLiteCommand cmd = new SQLiteCommand("select n.z_pk,n.zauthor,n.ztitle,n.zcreationdate,n.zmodificationdate,b.zcontent from znote as n left join znotebody as b on n.z_pk=b.zowner", dbConnection))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                list = new List<Note>();
                                while (reader.Read())
                                {
                                    Note entity = new Note();
                                    entity.Author = reader["zauthor"] != null ? reader["zauthor"].ToString() : "";
                                    entity.Content = reader["zcontent"] != null ? reader["zcontent"].ToString() : "";
                                    entity.Subject = reader["ztitle"] != null ? reader["ztitle"].ToString() : "";
                                    // GetDouble reads by position: 3 and 4 are zcreationdate and
                                    // zmodificationdate in the select list, so reordering the
                                    // columns changes what these fields receive.
                                    entity.CreatedDate = reader.GetDouble(3);
                                    entity.ModifiedDate = reader.GetDouble(4);
                                    list.Add(entity);
                                }
                            }

                        }

                    }
                }

                CloseDBCon();
            }
            return list;
        }


        /// <summary>
        /// Returns null when the database can't be opened or Z_12NOTES is missing. Once the table
        /// check passes, it returns a list, which may be empty.
        /// </summary>
        public List<Note> QueryHightDBNotes()
        {
            List<Note> list = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("Z_12NOTES"))
                {
                    // Rows with Z_ENT 11 or 12 are dropped in SQL, and so is any row whose
                    // ZMARKEDFORDELETION is 1 or NULL, because NULL != 1 is not true in SQL.
                    string sqlStr = "select Z_PK,ZSNIPPET,ZTITLE1,ZFILESIZE,ZNOTE,ZMEDIA,ZMODIFICATIONDATE,ZFILENAME,ZIDENTIFIER,ZCREATIONDATE,ZMODIFICATIONDATE1,Z_ENT from ZICCLOUDSYNCINGOBJECT  where Z_ENT not in(11,12) and ZMARKEDFORDELETION!=1";
                    list = new List<Note>();
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlStr, dbConnection))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    try
                                    {
                                        // Of the remaining rows, only those with Z_ENT 9 become
                                        // notes.
                                        int Z_ENT = reader["Z_ENT"] != DBNull.Value ? Convert.ToInt32(reader["Z_ENT"]) : 0;
                                        if (Z_ENT == 9)
                                        {
                                            Note entity = new Note();
                                            entity.Subject = reader["ZTITLE1"] != DBNull.Value ? reader["ZTITLE1"].ToString() : "";
                                            string content = reader["ZSNIPPET"] != DBNull.Value ? reader["ZSNIPPET"].ToString() : "";
                                            // When the snippet is empty or NULL, the title is used
                                            // as the content as well.
                                            if (string.IsNullOrEmpty(content))
                                            {
                                                entity.Content = entity.Subject;
                                            }
                                            else
                                            {
                                                entity.Content = content;
                                            }
                                            // Positions 9 and 10 are ZCREATIONDATE and
                                            // ZMODIFICATIONDATE1 in the select list.
                                            entity.CreatedDate = reader.GetDouble(9);
                                            entity.ModifiedDate = reader.GetDouble(10);

                                            list.Add(entity);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A row that fails to read is logged and skipped, and the
                                        // loop goes on with the next one.
                                        ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                                    }
                                }
                            }

                        }

                    }
                }

                CloseDBCon();
            }
            return list;
        }
    }
}
