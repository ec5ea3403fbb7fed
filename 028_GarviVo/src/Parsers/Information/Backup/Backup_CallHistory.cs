/*
 * Reads call records from a SQLite call-history database and then fills in caller names from a
 * separate contacts database. QueryCallHistory parses the iOS version into currentVer, which both
 * the call query and the later name lookup depend on. Major version 8 and up reads the ZCallrecord
 * table; earlier versions read the call table. The base-class connection is closed before names
 * are looked up. QueryName then opens its own contactdbConnection from contactDataPath, searches a
 * full-text table by phone number and closes that connection again.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.IO;
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_CallHistory : SqliteBase, IBackupCallHistory, ICallHistoryBase
    {
        /// <summary>
        /// Empty by default, which makes OpenContactDBCon return false, so no names are looked up.
        /// </summary>
        private string _contactDataPath = "";
        /// <summary>
        /// Set by QueryCallHistory and read again by QueryName to choose the phone column, so
        /// QueryName depends on it being set first.
        /// </summary>
        private Version currentVer;

        /// <summary>
        /// Kept apart from the base class's dbConnection so that the contacts file can be opened
        /// while the call database is closed.
        /// </summary>
        private SQLiteConnection contactdbConnection = null;

        #region IBackupCallHistory 成员

        /// <summary>
        /// 数据库文件
        /// </summary>
        public string databasePath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        /// <summary>
        /// 通讯录数据库文件
        /// </summary>
        public string contactDataPath
        {
            get { return _contactDataPath; }
            set { _contactDataPath = value; }
        }

        /// <summary>
        /// 查询通话记录
        /// </summary>
        /// <param name="iosVersion"></param>
        /// <returns></returns>
        public List<CallHistory> QueryCallHistory(string iosVersion)
        {
            // Kept in a field because QueryName still needs it after the call database has been
            // closed.
            currentVer = CommonTools.ConverStringToVersion(iosVersion);

            List<CallHistory> retList = null;
            if (OpenDBCon())
            {
                // Major version 8 and above uses the ZCallrecord table and its z-prefixed columns;
                // lower versions use the call table with different column names.
                if (currentVer.Major >= 8)
                {
                    if (CheckTableExist("ZCallrecord"))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("SELECT z_pk,zaddress,zdate,zduration,zanswered,zoriginated,zcalltype ");
                        sb.Append("FROM ");
                        sb.Append("ZCallrecord");

                        using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), dbConnection))
                        {
                            using (SQLiteDataReader dr = command.ExecuteReader())
                            {
                                #region 循环读取通话记录 using start paren

                                // The list is created before any row is read, so an existing but
                                // empty table gives an empty list rather than null.
                                retList = new List<CallHistory>();
                                while (dr.Read())
                                {
                                    CallHistory callHistory = new CallHistory();
                                    callHistory.RowID = (dr["z_pk"] != null) ? Convert.ToInt32(dr["z_pk"]) : -1;

                                    // The address column may come back as text or as a blob. Blobs
                                    // are decoded with Encoding.Default, and any other type leaves
                                    // Address unset.
                                    object oAddress = dr["zaddress"];
                                    if (oAddress != null)
                                    {
                                        if (oAddress is string)
                                        {
                                            callHistory.Address = dr["zaddress"].ToString();
                                        }
                                        else if (oAddress is byte[])
                                        {
                                            byte[] add = oAddress as byte[];
                                            callHistory.Address = Encoding.Default.GetString(add);
                                        }
                                    }

                                    // Read by position: ordinal 2 is zdate in the select list
                                    // above, so reordering that list changes what is read here.
                                    callHistory.Date = dr.GetDouble(2);
                                    
                                    //通话时长
                                    if (dr["zduration"] != null && !string.IsNullOrEmpty(dr["zduration"].ToString()))
                                    {
                                        callHistory.Duration = Convert.ToInt32(dr["zduration"]);
                                    }

                                    // This assignment decides the stored duration: the converted
                                    // value when zduration is not NULL, otherwise 0.
                                    callHistory.Duration = (dr["zduration"] != DBNull.Value) ? Convert.ToInt32(dr["zduration"]) : 0;

                                    //呼叫者Flag(与对方的通信状态有关)
                                    if (dr["zoriginated"] != DBNull.Value)
                                    {
                                        // zoriginated is stored as Flags; a NULL value becomes -1
                                        // so it can be told apart from a stored 0.
                                        callHistory.Flags = Convert.ToInt32(dr["zoriginated"]);
                                    }
                                    else
                                    {
                                        callHistory.Flags = -1;
                                    }
                                    retList.Add(callHistory);
                                }

                                #endregion 循环读取通话记录 using start paren
                            }
                        }
                    }
                }
                else
                {
                    if (CheckTableExist("call"))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("SELECT ROWID,address,date,duration,flags,id ");
                        sb.Append("FROM ");
                        sb.Append("call");

                        using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), dbConnection))
                        {
                            using (SQLiteDataReader dr = command.ExecuteReader())
                            {
                                #region 循环读取通话记录 using start paren

                                retList = new List<CallHistory>();
                                while (dr.Read())
                                {
                                    CallHistory callHistory = new CallHistory();
                                    callHistory.RowID = (dr["ROWID"] != null) ? Convert.ToInt32(dr["ROWID"]) : -1;
                                    // ContactID starts as the row id and is replaced by the id
                                    // column only when that column has a value.
                                    callHistory.ContactID = callHistory.RowID;

                                    // In the old layout the address is read as text directly.
                                    callHistory.Address = (dr["address"] != null) ? dr["address"].ToString() : "";

                                    //通话时间
                                    if (dr["date"] != null && !string.IsNullOrEmpty(dr["date"].ToString()))
                                    {
                                        callHistory.Date = Convert.ToDouble(dr["date"]);
                                    }

                                    //通话时长
                                    if (dr["duration"] != null && !string.IsNullOrEmpty(dr["duration"].ToString()))
                                    {
                                        callHistory.Duration = Convert.ToInt32(dr["duration"]);
                                    }

                                    //呼叫者Flag(与对方的通信状态有关)
                                    if (dr["flags"] != null && !string.IsNullOrEmpty(dr["flags"].ToString()))
                                    {
                                        callHistory.Flags = Convert.ToInt32(dr["flags"]);
                                    }

                                    //通讯录ID
                                    if (dr["id"] != null && !string.IsNullOrEmpty(dr["id"].ToString()))
                                    {
                                        callHistory.ContactID = Convert.ToInt32(dr["id"]);
                                    }

                                    retList.Add(callHistory);
                                }

                                #endregion 循环读取通话记录 using start paren
                            }
                        }
                    }
                } 

                // The call database is closed here, before the contact lookup, which runs on its
                // own connection.
                CloseDBCon();
            }

            //获取联系人姓名
            if (retList != null && retList.Count > 0)
            {
                // Names are looked up only when at least one record was read.
                QueryName(retList);
            }
            // This message is logged whether or not any records were found.
            LogMessager.WriteInfo("---------Query CallHistory Datas End----------");
            return retList;
        }

        #endregion

        /// <summary>
        /// 获取联系人姓名
        /// </summary>
        /// <param name="contactList"></param>
        private void QueryName(List<CallHistory> contactList)
        {
            if (contactList != null && contactList.Count() > 0)
            {
                // If the contacts file cannot be opened or lacks this table, no record gets a
                // name. Not even the address fallback below runs, since it sits inside this block.
                if (OpenContactDBCon() && CheckContactTableExist("ABPersonFullTextSearch_content"))
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (CallHistory c in contactList)
                    {
                        sb.Clear();
                        // From version 10.2.0 the phone text is in column c16Phone, and before
                        // that in c15Phone. The query text is rebuilt for every record.
                        if (currentVer >= new Version("10.2.0"))
                        {
                            sb.Append("select c0First,c1last,c2Middle from ABPersonFullTextSearch_content where c16Phone like ");
                        }
                        else
                        {
                            sb.Append("select c0First,c1last,c2Middle from ABPersonFullTextSearch_content where c15Phone like ");
                        }
                        sb.Append("@phone");

                        // Records with a blank address skip the lookup and go straight to the
                        // address fallback.
                        if (!string.IsNullOrWhiteSpace(c.Address))
                            using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), contactdbConnection))
                            {
                                // The address is passed as a parameter wrapped in % wildcards, so
                                // "5551234" matches any phone text containing it. Only the first
                                // matching row is used.
                                command.Parameters.AddWithValue("@phone", string.Format("%{0}%", c.Address.Trim()));
                                SQLiteDataReader dr = null;
                                // A failing query is swallowed and treated the same as no match.
                                try
                                {
                                    dr = command.ExecuteReader();
                                }
                                catch
                                {
                                    dr = null;
                                }
                                if (dr != null && dr.Read())
                                {
                                    string first = (dr["c0First"] != null) ? dr["c0First"].ToString() : "";
                                    string last = (dr["c1last"] != null) ? dr["c1last"].ToString() : "";
                                    string middle = (dr["c2Middle"] != null) ? dr["c2Middle"].ToString() : "";

                                    string name = "";
                                    if (!string.IsNullOrEmpty(first) || !string.IsNullOrEmpty(last))
                                    {
                                        // Example: first "Ann" and last "" give "Ann ", which is
                                        // trimmed to "Ann". The middle value is used only when
                                        // both first and last are empty.
                                        name = first + " " + last;
                                    }
                                    else if (!string.IsNullOrEmpty(middle))
                                    {
                                        name = middle;
                                    }

                                    c.Name = name.Trim();
                                }
                                // The reader is closed explicitly because it is not inside a using
                                // block.
                                if (dr != null)
                                {
                                    dr.Close();
                                }
                            }
                        if (string.IsNullOrEmpty(c.Name))
                        {
                            // Fallback: a record with no matching contact shows its phone number
                            // as its name.
                            c.Name = c.Address;
                        }
                    }
                }
                // Called even when opening failed; the null check in CloseContactDBCon covers that
                // case.
                CloseContactDBCon();
            }
        }

        private bool OpenContactDBCon()
        {
            bool retValue = false;
            // Both of these early returns leave contactdbConnection untouched.
            if (string.IsNullOrEmpty(contactDataPath))
            {
                return false;
            }
            if (!File.Exists(contactDataPath))
            {
                return false;
            }

            try
            {
                contactdbConnection = new SQLiteConnection("Data Source=" + contactDataPath + ";Version=3;");
                contactdbConnection.Open();
                retValue = true;
            }
            catch
            {
                contactdbConnection.Dispose();
                contactdbConnection = null;
                retValue = false;
            }

            return retValue;
        }

        private void CloseContactDBCon()
        {
            if (contactdbConnection != null)
            {
                contactdbConnection.Close();
                contactdbConnection.Dispose();
            }
        }

        /// <summary>
        /// 检测表是否存在 
        /// </summary>
        /// <param name="tableName">表名</param> 
        /// <returns>是否存在</returns> 
        private bool CheckContactTableExist(string tableName)
        {
            if (contactdbConnection == null)
            {
                return false;
            }
            bool returnValue = false;

            // The table name is matched with LIKE between wildcards, so any table whose name
            // contains it counts. SQLite's LIKE also ignores ASCII case by default.
            StringBuilder sb = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%");
            sb.Append(tableName);
            sb.Append("%'");
            using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), contactdbConnection))
            {
                // ExecuteScalar returns null when no row matches, so any returned value means a
                // matching table exists.
                if ((command.ExecuteScalar()) != null)
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }

    }
}
