using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace WhatsApp.Tests
{
    /// <summary>
    /// The databases a WhatsApp move starts from: an iPhone backup folder holding ChatStorage.sqlite
    /// and CallHistory.sqlite under their keys, and an Android WhatsApp folder holding msgstore.db.
    /// Tables have one column for each property of the entity classes the program reads and writes.
    /// </summary>
    internal class ChatDatabases : IDisposable
    {
        public const string ChatStorageKey = "7c7fba66680ef796b916b067077cc246adacf01d";
        public const string CallHistoryKey = "1b432994e958845fffe8e2f190f26d1511534088";

        public ChatDatabases()
        {
            Root = Path.Combine(Path.GetTempPath(), "wa-" + Guid.NewGuid().ToString("N"));
            IOSBackup = Path.Combine(Root, "iosbackup");
            AndroidFolder = Path.Combine(Root, "android");
            Directory.CreateDirectory(IOSBackup);
        }

        public string Root { get; }

        public string IOSBackup { get; }

        public string AndroidFolder { get; }

        public string MsgStore => Path.Combine(AndroidFolder, "WhatsApp", "Databases", "db", "msgstore.db");

        /// <summary>
        /// The program names the stored files of an iPhone backup with Windows separators
        /// ("backup\7c\7c7f..."). Managed file calls find them through MONO_IOMAP; SQLite opens the
        /// name as it is, so a link of that name points at the file.
        /// </summary>
        public string IOSFile(string key)
        {
            string folder = Path.Combine(IOSBackup, key.Substring(0, 2));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, key);
            if (Path.DirectorySeparatorChar == '/')
            {
                symlink(file, IOSBackup + "\\" + key.Substring(0, 2) + "\\" + key);
            }
            return file;
        }

        /// <summary>
        /// The file a Windows-style path ("folder\\a\\b") names, made reachable for SQLite as
        /// IOSFile does.
        /// </summary>
        public static string WindowsPath(string windowsPath)
        {
            string file = windowsPath.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (Path.DirectorySeparatorChar == '/')
            {
                symlink(file, windowsPath);
            }
            return file;
        }

        public static string BackupKey(string domainAndPath)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(domainAndPath)).Select(b => b.ToString("x2")));
            }
        }

        public static SQLiteConnection Open(string dbPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            var connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// CREATE TABLE named after the entity, a column for each property; key is the INTEGER
        /// PRIMARY KEY.
        /// </summary>
        public static void CreateTable<T>(SQLiteConnection connection, string key = null)
        {
            var columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => "\"" + p.Name + "\"" + (p.Name == key ? " INTEGER PRIMARY KEY" : ""));
            Execute(connection, "CREATE TABLE \"" + typeof(T).Name + "\" (" + string.Join(", ", columns) + ")");
        }

        public static void Execute(SQLiteConnection connection, string sql, params object[] values)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(string dbPath, string sql)
        {
            using (var connection = Open(dbPath))
            using (var command = new SQLiteCommand(sql, connection))
            {
                return command.ExecuteScalar();
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkpath);

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
