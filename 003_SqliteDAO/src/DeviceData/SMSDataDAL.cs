using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Core.MobileBackup;
using SqliteDAO.Interface;
using SqliteDAO.Model;
using ToolsHelper.SysLog;

namespace SqliteDAO.DeviceData
{
    /// <summary>
    /// Reads the Messages of an iPhone backup (sms.db): each chat with its messages and their
    /// attachments, which the backup keeps under MediaDomain.
    /// </summary>
    public class SMSDataDAL : AbstractData
    {
        private readonly Version version;
        private readonly string _backupPath;

        public string dbPath = "";

        public SMSDataDAL(Version iOSVersion, string backupPath)
        {
            version = iOSVersion;
            _backupPath = backupPath;
        }

        public List<SMSChatModel> SMSItemList { get; set; }

        /// <summary>
        /// False when the backup holds no sms.db.
        /// </summary>
        public bool InitNormalDataBase(string backupPath)
        {
            isOverTenVersion = version.Major >= 10;
            dbPath = BackupChangeDataBase(DBTypeEnum.Message, backupPath, BackupManager.FN_Message);
            return File.Exists(dbPath);
        }

        public bool QueryDataBaseData()
        {
            SMSItemList = new List<SMSChatModel>();
            if (!OpenDBCon(dbPath, true))
            {
                LogMessager.WriteInfo("Query messages failed: cannot open " + dbPath);
                return false;
            }
            try
            {
                var chats = new Dictionary<int, SMSChatModel>();
                Read("select ROWID, chat_identifier, style, display_name from chat", reader =>
                {
                    string name = Text(reader, 3);
                    chats[reader.GetInt32(0)] = new SMSChatModel
                    {
                        ChatId = reader.GetInt32(0),
                        ChatStyle = reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader.GetValue(2)),
                        ContactName = string.IsNullOrEmpty(name) ? Text(reader, 1) : name,
                    };
                });
                var messages = new Dictionary<int, SMSMessageModel>();
                Read("select m.ROWID, j.chat_id, m.date, m.text, m.subject, m.is_from_me, m.is_sent, m.cache_has_attachments from message m join chat_message_join j on j.message_id = m.ROWID order by m.date, m.ROWID", reader =>
                {
                    if (!chats.TryGetValue(reader.GetInt32(1), out SMSChatModel chat))
                    {
                        return;
                    }
                    var message = new SMSMessageModel
                    {
                        RowId = reader.GetInt32(0),
                        TargetChatId = chat.ChatId,
                        MsgDate = PhoneTime(reader, 2),
                        MsgText = Text(reader, 3),
                        Subject = Text(reader, 4),
                        IsFromMe = reader.IsDBNull(5) ? 0 : Convert.ToInt32(reader.GetValue(5)),
                        IsSent = reader.IsDBNull(6) ? 0 : Convert.ToInt32(reader.GetValue(6)),
                        IsAttachments = !reader.IsDBNull(7) && Convert.ToInt32(reader.GetValue(7)) != 0,
                    };
                    chat.MsgModelList.Add(message);
                    chat.LastMsgDate = Math.Max(chat.LastMsgDate, message.MsgDate);
                    messages[message.RowId] = message;
                });
                if (CheckTableExist("message_attachment_join"))
                {
                    Read("select j.message_id, a.filename, a.mime_type, a.created_date, a.transfer_name from attachment a join message_attachment_join j on j.attachment_id = a.ROWID", reader =>
                    {
                        if (!messages.TryGetValue(reader.GetInt32(0), out SMSMessageModel message))
                        {
                            return;
                        }
                        string phonePath = Text(reader, 1);
                        string name = Text(reader, 4);
                        var attachment = new SMSAttachmentModel
                        {
                            MsgID = message.RowId,
                            FileName = string.IsNullOrEmpty(name) ? Path.GetFileName(phonePath ?? "") : name,
                            MimeType = Text(reader, 2),
                            CreateDate = PhoneTime(reader, 3),
                        };
                        string stored = StoredFile(phonePath);
                        if (stored != null)
                        {
                            attachment.AttachDetailList.Add(new SMSAttachDetailModel { AttachFilePath = stored });
                        }
                        message.AttachmentList.Add(attachment);
                        message.IsAttachments = true;
                    });
                }
                SMSItemList.AddRange(chats.Values.Where(c => c.MsgModelList.Count > 0));
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Query messages failed.Message{0},Stack{1}", ex.Message, ex.StackTrace));
            }
            finally
            {
                CloseDBCon(true);
            }
            return true;
        }

        /// <summary>
        /// The backup file of an attachment path such as "~/Library/SMS/Attachments/ab/11/x/IMG_1.jpg"
        /// (MediaDomain-Library/SMS/Attachments/...); null when the backup does not hold it.
        /// </summary>
        private string StoredFile(string phonePath)
        {
            if (string.IsNullOrEmpty(phonePath) || string.IsNullOrEmpty(_backupPath))
            {
                return null;
            }
            string relative = phonePath.StartsWith("~/") ? phonePath.Substring(2) : phonePath.TrimStart('/').Replace("var/mobile/", "");
            string key = CreateManifestFileKey("MediaDomain-" + relative).ToLowerInvariant();
            if (key.Length < 2)
            {
                return null;
            }
            string file = Path.Combine(_backupPath, key.Substring(0, 2), key);
            if (!File.Exists(file))
            {
                file = Path.Combine(_backupPath, key);
            }
            return File.Exists(file) ? file : null;
        }

        private void Read(string sql, Action<SQLiteDataReader> row)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, dbConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    CheckSuspendThread();
                    if (IsSkip) { break; }
                    row(reader);
                }
            }
        }

        /// <summary>
        /// The phone's time (milliseconds since 1970) of an sms.db stamp: seconds before iOS 11,
        /// nanoseconds from iOS 11 on, since 2001-01-01 UTC; none stays 0.
        /// </summary>
        private static long PhoneTime(SQLiteDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return 0;
            }
            long stamp = Convert.ToInt64(reader.GetValue(ordinal));
            return (Math.Abs(stamp) > 100000000000L ? stamp / 1000000 : stamp * 1000) + 978307200000L;
        }

        private static string Text(SQLiteDataReader reader, int ordinal)
        {
            return reader.IsDBNull(ordinal) ? null : reader.GetValue(ordinal).ToString();
        }
    }
}
