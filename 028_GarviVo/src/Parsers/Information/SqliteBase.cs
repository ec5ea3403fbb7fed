using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using ToolsHelper.SysLog;

namespace GarviVo.Parsers.Information
{
    /// <summary>
    /// The base class of the sqlite.
    /// It contains some useful methods and attributes.
    /// </summary>
    public class SqliteBase
    {
        /// <summary>
        /// additional attribute, the path of the database.
        /// </summary>
        protected string dbPath;
        /// <summary>
        /// additional attribute, the database connection.
        /// </summary>
        protected SQLiteConnection dbConnection;

        /// <summary>
        /// to open the database.
        /// </summary>
        /// <returns></returns>
        protected bool OpenDBCon()
        {
            // Opens dbPath only when it already exists, so no empty database is ever created.
            bool isSuccess = false;

            if (string.IsNullOrEmpty(dbPath))
            {
                return false;
            }
            if (!System.IO.File.Exists(dbPath))
            {
                return false;
            }

            try
            {
                // The path is joined into the connection string as it stands, so a path holding
                // ';' ends that option early.
                dbConnection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;");
                dbConnection.Open();
                isSuccess = true;
            }
            catch
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + dbPath);
                // A failed Open leaves a built connection, which is disposed here. If the
                // constructor itself threw, dbConnection may be null or hold an older connection.
                dbConnection.Dispose();
                dbConnection = null;
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// close the database.
        /// </summary>
        protected void CloseDBCon()
        {
            if (dbConnection != null)
            {
                // The field is not nulled, so CheckTableExist sees a disposed connection after a
                // close.
                dbConnection.Close();
                dbConnection.Dispose();
            }
        }

        /// <summary>
        /// check the table whether is exist in the database.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected bool CheckTableExist(string tableName)
        {
            if (dbConnection == null)
            {//No Table
                return false;
            }
            bool isExist = false;

            //Table List
            StringBuilder sql = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName");

            using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
            {
                // Uses LIKE with wildcards, so "note" also matches "notes_x". SQLite LIKE ignores
                // ASCII case.
                cmd.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                if (cmd.ExecuteScalar() != null)
                {
                    isExist = true;
                }
            }
            LogMessager.WriteInfo(string.Format("Check {0} Table Exist:{1}", tableName, isExist));
            return isExist;
        }

        /// <summary>
        /// Covert the stamp to Point datetime for DATETIME(TIMESTAMP + 978307200.000000000, 'unixepoch')
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns>Point time</returns>
        protected DateTime GetDateTimeFromTimeStamp2001(double timestamp)
        {
            // Seconds since 2001-01-01, the 978307200-second offset from the Unix epoch, read with
            // a fixed +8 hour shift. For example, 86400 gives 2001-01-02 08:00.
            DateTime time = new DateTime(2001, 1, 1, 8, 0, 0);
            return time.AddSeconds(timestamp);
        }
    }
}
