using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;

// Stands in for SqlSugar's SqlSugarClient: opens the SQLite database named in the connection
// string through System.Data.SQLite and maps table rows to entity properties by column name.
namespace SqlSugar
{
    public class SqlSugarClient : IDisposable
    {
        private readonly ConnectionConfig _config;
        private SQLiteConnection _connection;

        public SqlSugarClient(ConnectionConfig config)
        {
            _config = config;
            Ado = new AdoProvider(this);
        }

        public AdoProvider Ado { get; }

        public ISugarQueryable<T1, T2, T3> Queryable<T1, T2, T3>(System.Linq.Expressions.Expression<Func<T1, T2, T3, JoinQueryInfos>> joinExpression)
            where T1 : class, new() where T2 : class, new() where T3 : class, new()
        {
            return new SugarJoinQueryable<T1, T2, T3>(this, joinExpression);
        }

        public IInsertable<T> Insertable<T>(T entity) where T : class, new()
        {
            return new SugarInsertable<T>(this, entity);
        }

        public IUpdateable<T> Updateable<T>() where T : class, new()
        {
            return new SugarUpdateable<T>(this);
        }

        public ISugarQueryable<T> Queryable<T>() where T : class, new()
        {
            return new SugarQueryable<T>(this);
        }

        public void Close()
        {
            _connection?.Close();
        }

        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }

        internal static string GetTableName(Type type)
        {
            return type.GetCustomAttribute<SugarTable>()?.TableName ?? type.Name;
        }

        internal SQLiteConnection OpenConnection()
        {
            if (Ado.Connection != null)
            {
                return Ado.Connection;
            }
            if (_connection == null)
            {
                _connection = new SQLiteConnection(_config.ConnectionString);
            }
            if (_connection.State != System.Data.ConnectionState.Open)
            {
                _connection.Open();
            }
            return _connection;
        }

        internal void AfterCommand()
        {
            if (_config.IsAutoCloseConnection)
            {
                Close();
            }
        }

        /// <summary>
        /// The rows of T's table that meet the where clause (none: all rows); its values are bound
        /// as @w0, @w1, ...
        /// </summary>
        internal List<T> ReadTable<T>(string where, List<object> values) where T : class, new()
        {
            string sql = "SELECT * FROM \"" + GetTableName(typeof(T)) + "\"" + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where);
            return Ado.Run(sql, values, "@w", command =>
            {
                var rows = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            PropertyInfo property = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            if (property == null || !property.CanWrite || reader.IsDBNull(i))
                            {
                                continue;
                            }
                            property.SetValue(row, ToPropertyValue(reader.GetValue(i), property.PropertyType));
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            });
        }

        internal static object ToPropertyValue(object value, Type propertyType)
        {
            Type type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value) != 0;
            }
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
