using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

// Stands in for SqlSugar's IUpdateable<T>: sets the columns named in SetColumns on the rows that
// meet the Where condition (which must be a simple comparison: it is sent to SQLite).
namespace SqlSugar
{
    public interface IUpdateable<T> where T : class, new()
    {
        /// <summary>
        /// columns: i => new T { A = value, B = value }.
        /// </summary>
        IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);

        IUpdateable<T> Where(Expression<Func<T, bool>> expression);

        /// <summary>
        /// The number of rows changed.
        /// </summary>
        int ExecuteCommand();
    }

    internal class SugarUpdateable<T> : IUpdateable<T> where T : class, new()
    {
        private readonly SqlSugarClient _client;
        private readonly List<string> _sets = new List<string>();
        private readonly List<string> _conditions = new List<string>();
        private readonly List<object> _values = new List<object>();

        internal SugarUpdateable(SqlSugarClient client)
        {
            _client = client;
        }

        public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
        {
            foreach (MemberAssignment binding in ((MemberInitExpression)columns.Body).Bindings.OfType<MemberAssignment>())
            {
                _values.Add(Expression.Lambda(Expression.Convert(binding.Expression, typeof(object)), columns.Parameters).Compile().DynamicInvoke(new object[] { null }));
                _sets.Add("\"" + binding.Member.Name + "\" = @w" + (_values.Count - 1));
            }
            return this;
        }

        public IUpdateable<T> Where(Expression<Func<T, bool>> expression)
        {
            string sql = SqlExpression.ToSql(expression, _values);
            if (sql == null)
            {
                throw new NotSupportedException("update condition: " + expression);
            }
            _conditions.Add(sql);
            return this;
        }

        public int ExecuteCommand()
        {
            string sql = "UPDATE \"" + SqlSugarClient.GetTableName(typeof(T)) + "\" SET " + string.Join(", ", _sets)
                + (_conditions.Count > 0 ? " WHERE " + string.Join(" AND ", _conditions) : "");
            return _client.Ado.ExecuteCommand(sql, _values, "@w");
        }
    }
}
