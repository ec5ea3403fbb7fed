using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

// Stands in for SqlSugar's Ado: SQL run as it is on the client's connection (System.Data.SQLite).
namespace SqlSugar
{
    public class AdoProvider
    {
        private readonly SqlSugarClient _client;

        internal AdoProvider(SqlSugarClient client)
        {
            _client = client;
        }

        /// <summary>
        /// A connection the caller opened (e.g. with its own transaction): when set, every command
        /// runs on it and it is left open.
        /// </summary>
        public SQLiteConnection Connection { get; set; }

        public int ExecuteCommand(string sql)
        {
            return ExecuteCommand(sql, null);
        }

        public object GetScalar(string sql)
        {
            return Run(sql, null, "@v", command => command.ExecuteScalar());
        }

        public DataTable GetDataTable(string sql)
        {
            return Run(sql, null, "@v", command =>
            {
                var table = new DataTable();
                using (var reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            });
        }

        /// <summary>
        /// values are bound in order as prefix0, prefix1, ...
        /// </summary>
        internal int ExecuteCommand(string sql, List<object> values, string prefix = "@v")
        {
            return Run(sql, values, prefix, command => command.ExecuteNonQuery());
        }

        internal TResult Run<TResult>(string sql, List<object> values, string prefix, System.Func<SQLiteCommand, TResult> run)
        {
            try
            {
                using (var command = new SQLiteCommand(sql, _client.OpenConnection()))
                {
                    for (int i = 0; values != null && i < values.Count; i++)
                    {
                        command.Parameters.AddWithValue(prefix + i, values[i]);
                    }
                    return run(command);
                }
            }
            finally
            {
                _client.AfterCommand();
            }
        }
    }
}
