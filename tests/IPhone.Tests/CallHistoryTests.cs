using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using GarviVo.Parsers.Information.Backup;
using GarviVo.Parsers.Information.Model;
using Xunit;

namespace IPhone.Tests
{
    public class CallHistoryTests
    {
        private static void Execute(string dbPath, params string[] sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;"))
            {
                connection.Open();
                foreach (string statement in sql)
                {
                    using (SQLiteCommand command = new SQLiteCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        [Fact]
        public void BackupCallHistoryReturnsTheCallsWithTheContactName()
        {
            using (TempFolder folder = new TempFolder())
            {
                string calls = Path.Combine(folder.Path, "CallHistory.storedata");
                Execute(calls,
                    "CREATE TABLE ZCALLRECORD (Z_PK INTEGER PRIMARY KEY, ZADDRESS, ZDATE REAL, ZDURATION REAL, ZANSWERED INTEGER, ZORIGINATED INTEGER, ZCALLTYPE INTEGER)",
                    "INSERT INTO ZCALLRECORD VALUES (1, '+15550001', 600000000.0, 42, 1, 1, 1)",
                    "INSERT INTO ZCALLRECORD VALUES (2, '+15550002', 600000100.0, NULL, 0, NULL, 1)");
                string contacts = Path.Combine(folder.Path, "AddressBook.sqlitedb");
                Execute(contacts,
                    "CREATE TABLE ABPersonFullTextSearch_content (c0First, c1Last, c2Middle, c15Phone, c16Phone)",
                    "INSERT INTO ABPersonFullTextSearch_content VALUES ('Ann', 'Lee', '', '+15550001', '')");

                Backup_CallHistory reader = new Backup_CallHistory { databasePath = calls, contactDataPath = contacts };
                List<CallHistory> list = reader.QueryCallHistory("9.3");

                Assert.Equal(2, list.Count);
                Assert.Equal("+15550001", list[0].Address);
                Assert.Equal(600000000.0, list[0].Date);
                Assert.Equal(42, list[0].Duration);
                Assert.Equal(1, list[0].Flags);
                Assert.Equal("Ann Lee", list[0].Name);
                Assert.Equal("+15550002", list[1].Name);
                Assert.Equal(0, list[1].Duration);
                Assert.Equal(-1, list[1].Flags);
            }
        }

        [Fact]
        public void MissingCallDatabaseGivesNull()
        {
            Backup_CallHistory reader = new Backup_CallHistory { databasePath = Path.Combine(Path.GetTempPath(), "no-such-call.db") };
            Assert.Null(reader.QueryCallHistory("9.3"));
        }
    }
}
