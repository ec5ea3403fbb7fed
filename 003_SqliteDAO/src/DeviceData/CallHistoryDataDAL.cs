using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Core.MobileBackup;
using SqliteDAO.Interface;
using SqliteDAO.Model;
using ToolsHelper.SysLog;

namespace SqliteDAO.DeviceData
{
    /// <summary>
    /// Reads the call history of an iPhone backup: CallHistory.storedata (ZCALLRECORD) from iOS 8
    /// on, call_history.db (call) before.
    /// </summary>
    public class CallHistoryDataDAL : AbstractData
    {
        private readonly Version version;

        public string dbPath = "";

        public CallHistoryDataDAL(Version iOSVersion)
        {
            version = iOSVersion;
        }

        public List<CallHistoryModel> CallHistoryList { get; set; }

        /// <summary>
        /// False when the backup holds no call history file.
        /// </summary>
        public bool InitNormalDataBase(string backupPath)
        {
            isOverTenVersion = version.Major >= 10;
            dbPath = BackupChangeDataBase(DBTypeEnum.CallHistory, backupPath, version.Major >= 8 ? BackupManager.FN_Callhistory8 : BackupManager.FN_Callhistory);
            return File.Exists(dbPath);
        }

        public bool QueryDataBaseData()
        {
            CallHistoryList = new List<CallHistoryModel>();
            if (!OpenDBCon(dbPath, true))
            {
                LogMessager.WriteInfo("Query call history failed: cannot open " + dbPath);
                return false;
            }
            try
            {
                if (CheckTableExist("ZCALLRECORD"))
                {
                    Read("select ZADDRESS, ZDATE, ZDURATION, ZORIGINATED, ZANSWERED, ZCALLTYPE from ZCALLRECORD order by ZDATE", reader => new CallHistoryModel
                    {
                        Address = reader.IsDBNull(0) ? "" : reader.GetValue(0).ToString(),
                        Date = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(reader.IsDBNull(1) ? 0 : reader.GetDouble(1)).ToLocalTime(),
                        Duration = reader.IsDBNull(2) ? 0 : reader.GetDouble(2),
                        CallingType = Kind(Flag(reader, 3), Flag(reader, 4), !reader.IsDBNull(5) && (Convert.ToInt32(reader.GetValue(5)) & (8 | 16)) != 0),
                    });
                }
                else if (CheckTableExist("call"))
                {
                    // flags: bit 0 set for an outgoing call; 16 marks FaceTime.
                    Read("select address, date, duration, flags from call order by date", reader =>
                    {
                        int flags = reader.IsDBNull(3) ? 0 : Convert.ToInt32(reader.GetValue(3));
                        double duration = reader.IsDBNull(2) ? 0 : reader.GetDouble(2);
                        return new CallHistoryModel
                        {
                            Address = reader.IsDBNull(0) ? "" : reader.GetValue(0).ToString(),
                            Date = DateTimeOffset.FromUnixTimeSeconds(reader.IsDBNull(1) ? 0 : Convert.ToInt64(reader.GetValue(1))).LocalDateTime,
                            Duration = duration,
                            CallingType = Kind((flags & 1) != 0, duration > 0, (flags & 16) != 0),
                        };
                    });
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Query call history failed.Message{0},Stack{1}", ex.Message, ex.StackTrace));
            }
            finally
            {
                CloseDBCon(true);
            }
            return true;
        }

        private void Read(string sql, Func<SQLiteDataReader, CallHistoryModel> toModel)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, dbConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    CheckSuspendThread();
                    if (IsSkip) { break; }
                    CallHistoryList.Add(toModel(reader));
                }
            }
        }

        private static bool Flag(SQLiteDataReader reader, int ordinal)
        {
            return !reader.IsDBNull(ordinal) && Convert.ToInt32(reader.GetValue(ordinal)) != 0;
        }

        /// <summary>
        /// An outgoing call not answered was canceled; an incoming one not answered was missed.
        /// </summary>
        private static CallingFlags Kind(bool originated, bool answered, bool faceTime)
        {
            if (originated)
            {
                return answered ? (faceTime ? CallingFlags.OutgoingFaceTime : CallingFlags.OutgoingCall) : (faceTime ? CallingFlags.CanceledFacetime : CallingFlags.CanceledCall);
            }
            return answered ? (faceTime ? CallingFlags.IncomingFaceTime : CallingFlags.IncomingCall) : (faceTime ? CallingFlags.MissedFaceTime : CallingFlags.MissedCall);
        }
    }
}
