/*
 * Reads voicemail records from a SQLite backup's voicemail table into VoiceMail objects, one per
 * row. QueryVoicemail opens the connection through the inherited OpenDBCon and returns null when
 * it can't open or the table is missing. Otherwise it returns a list, which may be empty, and
 * closes the connection before returning.
 */
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_VoiceMail : SqliteBase, IBackupVoiceMail
    {
        /// <summary>
        /// Reads and writes the inherited dbPath that OpenDBCon opens.
        /// </summary>
        public string databasePath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        public List<VoiceMail> QueryVoicemail()
        {
            List<VoiceMail> list = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("voicemail"))
                {

                    // The rows are read by column name, so every column named below must exist in
                    // the table.
                    using (SQLiteCommand cmd = new SQLiteCommand("select * from voicemail", dbConnection))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // Created before any row is read, so an empty table gives an empty
                            // list rather than null.
                            list = new List<VoiceMail>();
                            while (reader.Read())
                            {
                                VoiceMail entity = new VoiceMail();
                                // A NULL text column comes back as DBNull, whose text is empty, so
                                // these fields get empty strings.
                                entity.Sender = reader["sender"] != null ? reader["sender"].ToString() : "";
                                entity.RemoteUid = reader["remote_uid"] != null ? reader["remote_uid"].ToString() : "";
                                entity.Flags = reader["flags"] != null ? reader["flags"].ToString() : "";
                                entity.Token = reader["token"] != null ? reader["token"].ToString() : "";
                                // A NULL or empty callback number leaves CallbackNum unset rather
                                // than set to empty text.
                                if (reader["callback_num"] != null && !string.IsNullOrEmpty(reader["callback_num"].ToString()))
                                {
                                    entity.CallbackNum = reader["callback_num"].ToString();
                                }
                                if (reader["date"] != null && !string.IsNullOrEmpty(reader["date"].ToString()))
                                {
                                    entity.Date = Convert.ToDouble(reader["date"]);
                                }

                                if (reader["duration"] != null && !string.IsNullOrEmpty(reader["duration"].ToString()))
                                {
                                    entity.Duration = Convert.ToDouble(reader["duration"]);
                                }
                                if (reader["trashed_date"] != null && !string.IsNullOrEmpty(reader["trashed_date"].ToString()))
                                {
                                    entity.TrashedDate = Convert.ToDouble(reader["trashed_date"]);
                                }
                                if (reader["expiration"] != null && !string.IsNullOrEmpty(reader["expiration"].ToString()))
                                {
                                    entity.Expiration = Convert.ToDouble(reader["expiration"]);
                                }
                                // The audio file name is the row id followed by ".amr". For
                                // example, row id 42 gives "42.amr". Entries without a row id get no
                                // file name.
                                if (reader["ROWID"] != null && !string.IsNullOrEmpty(reader["ROWID"].ToString()))
                                {
                                    entity.FileName = reader["ROWID"].ToString() + ".amr";
                                }
                                list.Add(entity);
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
