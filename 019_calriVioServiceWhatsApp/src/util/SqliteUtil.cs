/*
 * Runs one SQL text against a SQLite file per call. openDBConnection builds a version-3 connection
 * string from the path and opens it, returning null on failure. qurey runs the text with
 * ExecuteReader, passes the open reader to the callback, then closes the connection.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;

namespace calriVio.Service.WhatsApp.util {
    /**
     * 从数据从读取, 用于读取消息数据库等sqlite文件
     */
    class SqliteUtil {

        /// <summary>
        /// Opens, runs and closes one connection per call. Open failures are only traced and
        /// swallowed, so the callback may never run; a query failure is traced and thrown on.
        /// </summary>
        public static void qurey(string dbPath , string qureyCommandText  , Action<SQLiteDataReader> result ) {
            SQLiteConnection connection = null;
            try {
                connection = openDBConnection(dbPath);
                if (connection == null)
                    return ;
                using (SQLiteCommand command = new SQLiteCommand(connection)) {
                    command.CommandText = qureyCommandText;
                    // ExecuteReader also runs UPDATE batches; the reader is disposed when the
                    // callback returns, so the callback must read every row inside it.
                    using (SQLiteDataReader reader = command.ExecuteReader()) {
                        //用户处理查询的结果
                        if (result != null)
                            result(reader);
                    }
                }
                return ;
            } catch (Exception e) {
                System.Diagnostics.Trace.TraceInformation("Load chat_list table  exception:" + e.Message);
                throw;
            } finally {
                // This runs on success, on a query error and on a callback exception, so an opened
                // connection is closed in every case.
                if (connection != null) {
                    connection.Close();
                    connection = null;
                }
            }
        }

        public static SQLiteConnection openDBConnection(string dbPath)
        {
            SQLiteConnection connection = null;
            try
            {
                string connStr = "Data Source=" + dbPath + ";Version=3;";
                connection = new SQLiteConnection(connStr);
                connection.Open();
            }
            catch (Exception exception)
            {
                // Null is the failure signal: qurey then returns quietly and its callback never
                // runs.
                connection = null;
                Trace.TraceInformation("Open database exception:" + exception.Message);
            }
            return connection;
        }
    }
}
