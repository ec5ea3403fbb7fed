using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

// Stands in for SqlSugar's IInsertable<T>: one entity written as a row of its table, every
// property a column but the ignored ones.
namespace SqlSugar
{
    public interface IInsertable<T> where T : class, new()
    {
        /// <summary>
        /// columns: one property (i => i.Id) or several (i => new { i.A, i.B }).
        /// </summary>
        IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns);

        /// <summary>
        /// Inserts the row and returns its rowid.
        /// </summary>
        int ExecuteReturnIdentity();

        int ExecuteCommand();
    }

    internal class SugarInsertable<T> : IInsertable<T> where T : class, new()
    {
        private readonly SqlSugarClient _client;
        private readonly T _entity;
        private readonly HashSet<string> _ignored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal SugarInsertable(SqlSugarClient client, T entity)
        {
            _client = client;
            _entity = entity;
        }

        public IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns)
        {
            Expression body = columns.Body is UnaryExpression convert ? convert.Operand : columns.Body;
            if (body is MemberExpression member)
            {
                _ignored.Add(member.Member.Name);
            }
            else if (body is NewExpression anonymous)
            {
                foreach (MemberExpression argument in anonymous.Arguments.OfType<MemberExpression>())
                {
                    _ignored.Add(argument.Member.Name);
                }
            }
            return this;
        }

        public int ExecuteReturnIdentity()
        {
            ExecuteCommand();
            return Convert.ToInt32(_client.Ado.GetScalar("SELECT last_insert_rowid()"));
        }

        public int ExecuteCommand()
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && !_ignored.Contains(p.Name)).ToList();
            string sql = "INSERT INTO \"" + SqlSugarClient.GetTableName(typeof(T)) + "\" (" + string.Join(", ", properties.Select(p => "\"" + p.Name + "\""))
                + ") VALUES (" + string.Join(", ", properties.Select((p, i) => "@v" + i)) + ")";
            return _client.Ado.ExecuteCommand(sql, properties.Select(p => p.GetValue(_entity)).ToList());
        }
    }
}
