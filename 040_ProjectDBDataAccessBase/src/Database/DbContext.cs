using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using SqlSugar;

namespace Project.DB.DataAccessBase.Database
{
    /// <summary>
    /// One SQLite database file: queries through Db, plus the table, row and transaction work the
    /// derived record classes do on their own connection. A table is named after its entity class
    /// and has one column for each public property; a property named "id" is the row key, given
    /// by the database when it is 0.
    /// </summary>
    public class DbContext : IDisposable
    {
        private readonly string _dbPath;
        private SQLiteConnection _connection;
        private SQLiteTransaction _transaction;

        public SqlSugarClient Db { get; }

        public DbContext(string dbPath, bool isAutoCloseConnection = true)
        {
            _dbPath = dbPath;
            Db = new SqlSugarClient(new ConnectionConfig
            {
                ConnectionString = $"Data Source={dbPath}",
                DbType = SqlSugar.DbType.Sqlite,
                IsAutoCloseConnection = isAutoCloseConnection
            });
        }

        /// <summary>
        /// Runs one command; outside a transaction the connection is closed again afterwards.
        /// </summary>
        private TResult Run<TResult>(string sql, Func<SQLiteCommand, TResult> work)
        {
            if (_connection == null)
            {
                _connection = new SQLiteConnection($"Data Source={_dbPath}");
                _connection.Open();
            }
            try
            {
                using (var command = new SQLiteCommand(sql, _connection, _transaction))
                {
                    return work(command);
                }
            }
            finally
            {
                if (_transaction == null)
                {
                    _connection.Dispose();
                    _connection = null;
                }
            }
        }

        public bool CheckTable(Type entity)
        {
            return Run("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name", command =>
            {
                command.Parameters.AddWithValue("@name", entity.Name);
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            });
        }

        /// <summary>
        /// Makes the tables that do not exist yet. isBackup and stringDefaultLength are kept for the
        /// callers: SQLite text columns have no length and nothing is backed up.
        /// </summary>
        public void CreateTable(bool isBackup, int stringDefaultLength, params Type[] entities)
        {
            foreach (Type entity in entities)
            {
                var columns = Columns(entity).Select(p => $"\"{p.Name}\" {(IsKey(p) ? "INTEGER PRIMARY KEY" : ColumnType(p.PropertyType))}");
                Run($"CREATE TABLE IF NOT EXISTS \"{entity.Name}\" ({string.Join(", ", columns)})", command => command.ExecuteNonQuery());
            }
        }

        public void BeginTran()
        {
            if (_transaction == null)
            {
                _connection = _connection ?? new SQLiteConnection($"Data Source={_dbPath}");
                if (_connection.State != System.Data.ConnectionState.Open)
                {
                    _connection.Open();
                }
                _transaction = _connection.BeginTransaction();
                // Db's queries run on this connection too, inside the transaction.
                Db.Ado.Connection = _connection;
            }
        }

        public void CommitTran()
        {
            EndTran(true);
        }

        public void RollBackTrans()
        {
            EndTran(false);
        }

        private void EndTran(bool commit)
        {
            if (_transaction == null)
            {
                return;
            }
            if (commit)
            {
                _transaction.Commit();
            }
            else
            {
                _transaction.Rollback();
            }
            _transaction.Dispose();
            _transaction = null;
            Db.Ado.Connection = null;
            _connection.Dispose();
            _connection = null;
        }

        protected List<T> Select<T>() where T : new()
        {
            return Run($"SELECT * FROM \"{typeof(T).Name}\"", command =>
            {
                var rows = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                {
                    var row = new T();
                    foreach (PropertyInfo p in Columns(typeof(T)))
                    {
                        int i = reader.GetOrdinal(p.Name);
                        if (!reader.IsDBNull(i))
                        {
                            p.SetValue(row, ToValue(reader.GetValue(i), p.PropertyType));
                        }
                    }
                    rows.Add(row);
                    }
                }
                return rows;
            });
        }

        protected int Insert<T>(T row)
        {
            var columns = Columns(typeof(T)).Where(p => !(IsKey(p) && Equals(p.GetValue(row), 0))).ToList();
            string sql = $"INSERT INTO \"{typeof(T).Name}\" ({string.Join(", ", columns.Select(p => $"\"{p.Name}\""))}) VALUES ({string.Join(", ", columns.Select(p => "@" + p.Name))})";
            return Execute(sql, row, columns);
        }

        /// <summary>
        /// Writes the row's non-null values over the row(s) whose keyColumn holds the same value.
        /// </summary>
        protected int Update<T>(T row, string keyColumn)
        {
            var columns = Columns(typeof(T)).Where(p => p.Name != keyColumn && p.GetValue(row) != null).ToList();
            if (columns.Count == 0)
            {
                return 0;
            }
            string sql = $"UPDATE \"{typeof(T).Name}\" SET {string.Join(", ", columns.Select(p => $"\"{p.Name}\" = @{p.Name}"))} WHERE \"{keyColumn}\" = @{keyColumn}";
            return Execute(sql, row, columns.Concat(Columns(typeof(T)).Where(p => p.Name == keyColumn)).ToList());
        }

        /// <summary>
        /// Deletes the rows of T whose column holds value.
        /// </summary>
        protected int Delete<T>(string column, object value)
        {
            return Run($"DELETE FROM \"{typeof(T).Name}\" WHERE \"{column}\" = @value", command =>
            {
                command.Parameters.AddWithValue("@value", value);
                return command.ExecuteNonQuery();
            });
        }

        private int Execute<T>(string sql, T row, List<PropertyInfo> columns)
        {
            return Run(sql, command =>
            {
                foreach (PropertyInfo p in columns)
                {
                    command.Parameters.AddWithValue("@" + p.Name, p.GetValue(row) ?? DBNull.Value);
                }
                return command.ExecuteNonQuery();
            });
        }

        private static IEnumerable<PropertyInfo> Columns(Type entity)
        {
            return entity.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);
        }

        private static bool IsKey(PropertyInfo p)
        {
            return p.Name == "id" && p.PropertyType == typeof(int);
        }

        private static string ColumnType(Type type)
        {
            return type == typeof(int) || type == typeof(long) || type == typeof(bool) ? "INTEGER" : type == typeof(double) ? "REAL" : "TEXT";
        }

        private static object ToValue(object value, Type type)
        {
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value) != 0;
            }
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The database file.
        /// </summary>
        public string DbPath => _dbPath;

        private readonly List<string> _droppedTriggers = new List<string>();

        /// <summary>
        /// Drops the database's triggers (so bulk writes do not fire them); CreateTrigger puts
        /// them back.
        /// </summary>
        public void ClearTrigger()
        {
            var triggers = Db.Ado.GetDataTable("SELECT name, sql FROM sqlite_master WHERE type = 'trigger' AND sql IS NOT NULL");
            foreach (System.Data.DataRow trigger in triggers.Rows)
            {
                Db.Ado.ExecuteCommand("DROP TRIGGER IF EXISTS \"" + trigger["name"].ToString().Replace("\"", "\"\"") + "\"");
                _droppedTriggers.Add(trigger["sql"].ToString());
            }
        }

        /// <summary>
        /// Puts back the triggers ClearTrigger dropped.
        /// </summary>
        public void CreateTrigger()
        {
            foreach (string sql in _droppedTriggers)
            {
                Db.Ado.ExecuteCommand(sql);
            }
            _droppedTriggers.Clear();
        }

        /// <summary>
        /// Writes the write-ahead log back into the database file, so the file alone holds every
        /// change.
        /// </summary>
        public void CheckPoint()
        {
            Db.Ado.GetDataTable("PRAGMA wal_checkpoint(TRUNCATE)");
        }

        public void Dispose()
        {
            _transaction?.Dispose();
            _connection?.Dispose();
            _connection = null;
            Db.Dispose();
        }
    }
}
