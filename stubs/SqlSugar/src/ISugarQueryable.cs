using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

// Stands in for SqlSugar's ISugarQueryable<T>: the rows of T's table that meet the Where
// conditions (sent to SQLite as a WHERE clause where they are simple comparisons, else applied to
// the rows read), listed whole, by page or the first one.
namespace SqlSugar
{
    public interface ISugarQueryable<T> where T : class, new()
    {
        /// <summary>
        /// Adds a condition to this query and returns the same query.
        /// </summary>
        ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);

        List<T> ToList();

        /// <summary>
        /// The first row that meets the conditions, or null.
        /// </summary>
        T First();

        /// <summary>
        /// pageIndex counts from 1; totalNumber and totalPage are set from the filtered rows.
        /// </summary>
        List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber, ref int totalPage);
    }

    internal class SugarQueryable<T> : ISugarQueryable<T> where T : class, new()
    {
        private readonly SqlSugarClient _client;
        private readonly Func<List<T>> _rows;
        private readonly List<string> _sqlConditions = new List<string>();
        private readonly List<object> _sqlValues = new List<object>();
        private readonly List<Func<T, bool>> _conditions = new List<Func<T, bool>>();

        internal SugarQueryable(SqlSugarClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Rows made in memory (a join's Select): every condition is applied to them.
        /// </summary>
        internal SugarQueryable(Func<List<T>> rows)
        {
            _rows = rows;
        }

        public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            string sql = _client == null ? null : SqlExpression.ToSql(expression, _sqlValues);
            if (sql != null)
            {
                _sqlConditions.Add(sql);
            }
            else
            {
                _conditions.Add(expression.Compile());
            }
            return this;
        }

        public List<T> ToList()
        {
            List<T> rows = _rows != null ? _rows() : _client.ReadTable<T>(string.Join(" AND ", _sqlConditions), _sqlValues);
            return rows.Where(row => _conditions.All(c => c(row))).ToList();
        }

        public T First()
        {
            return ToList().FirstOrDefault();
        }

        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber, ref int totalPage)
        {
            List<T> rows = ToList();
            totalNumber = rows.Count;
            totalPage = pageSize > 0 ? (totalNumber + pageSize - 1) / pageSize : 0;
            return rows.Skip(Math.Max(0, pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }
    }

    /// <summary>
    /// Stands in for SqlSugar's three-table query: the rows of T1 joined to T2 and T3 as the
    /// JoinQueryInfos lambda says (a left join keeps a row without match, its missing columns
    /// read as null), then projected by Select.
    /// </summary>
    public interface ISugarQueryable<T1, T2, T3>
    {
        ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, TResult>> expression) where TResult : class, new();
    }

    internal class SugarJoinQueryable<T1, T2, T3> : ISugarQueryable<T1, T2, T3>
        where T1 : class, new() where T2 : class, new() where T3 : class, new()
    {
        private readonly SqlSugarClient _client;
        private readonly JoinType[] _joinTypes;
        private readonly Func<T1, T2, T3, bool>[] _joins;

        internal SugarJoinQueryable(SqlSugarClient client, Expression<Func<T1, T2, T3, JoinQueryInfos>> joinExpression)
        {
            _client = client;
            var infos = (NewExpression)joinExpression.Body;
            _joinTypes = new[] { Constant<JoinType>(infos.Arguments[0]), Constant<JoinType>(infos.Arguments[2]) };
            _joins = new[] { NullSafe<bool>(joinExpression, infos.Arguments[1]), NullSafe<bool>(joinExpression, infos.Arguments[3]) };
        }

        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, TResult>> expression) where TResult : class, new()
        {
            var select = NullSafe<TResult>(expression, expression.Body);
            return new SugarQueryable<TResult>(() => Join().Select(r => select(r.Item1, r.Item2, r.Item3)).ToList());
        }

        private List<Tuple<T1, T2, T3>> Join()
        {
            var rows2 = _client.ReadTable<T2>(null, null);
            var rows3 = _client.ReadTable<T3>(null, null);
            var result = new List<Tuple<T1, T2, T3>>();
            foreach (var row1 in _client.ReadTable<T1>(null, null))
            {
                var matches2 = rows2.Where(row2 => _joins[0](row1, row2, null)).ToList();
                if (matches2.Count == 0 && _joinTypes[0] == JoinType.Left) matches2.Add(null);
                foreach (var row2 in matches2)
                {
                    var matches3 = rows3.Where(row3 => _joins[1](row1, row2, row3)).ToList();
                    if (matches3.Count == 0 && _joinTypes[1] == JoinType.Left) matches3.Add(null);
                    result.AddRange(matches3.Select(row3 => Tuple.Create(row1, row2, row3)));
                }
            }
            return result;
        }

        private static TValue Constant<TValue>(Expression node)
        {
            return (TValue)Expression.Lambda(node).Compile().DynamicInvoke();
        }

        /// <summary>
        /// Compiles body over the three rows so that a column of a missing (null) row reads as
        /// null, or as the default of its type.
        /// </summary>
        private static Func<T1, T2, T3, TValue> NullSafe<TValue>(LambdaExpression lambda, Expression body)
        {
            body = new NullSafeMembers(lambda.Parameters).Visit(body);
            if (body.Type != typeof(TValue)) body = Expression.Convert(body, typeof(TValue));
            return Expression.Lambda<Func<T1, T2, T3, TValue>>(body, lambda.Parameters).Compile();
        }

        private class NullSafeMembers : ExpressionVisitor
        {
            private readonly IEnumerable<ParameterExpression> _rows;

            public NullSafeMembers(IEnumerable<ParameterExpression> rows)
            {
                _rows = rows;
            }

            protected override Expression VisitBinary(BinaryExpression node)
            {
                // SQL compares a null column as unknown: the condition does not hold.
                if (node.NodeType == ExpressionType.Equal && (RowMember(node.Left) != null || RowMember(node.Right) != null))
                {
                    Expression left = Nullable(node.Left), right = Nullable(node.Right);
                    if (left.Type != right.Type) right = Expression.Convert(right, left.Type);
                    return Expression.AndAlso(Expression.AndAlso(NotNull(left), NotNull(right)), Expression.Equal(left, right));
                }
                return base.VisitBinary(node);
            }

            protected override Expression VisitMember(MemberExpression node)
            {
                if (RowMember(node) != null)
                {
                    return Expression.Condition(Expression.Equal(node.Expression, Expression.Constant(null, node.Expression.Type)), Expression.Default(node.Type), node);
                }
                return base.VisitMember(node);
            }

            private MemberExpression RowMember(Expression node)
            {
                while (node.NodeType == ExpressionType.Convert) node = ((UnaryExpression)node).Operand;
                return node is MemberExpression member && member.Expression is ParameterExpression row && _rows.Contains(row) ? member : null;
            }

            /// <summary>
            /// The value as a nullable type: null when it is the column of a missing row.
            /// </summary>
            private Expression Nullable(Expression node)
            {
                MemberExpression member = RowMember(node);
                Expression value = member ?? Visit(node);
                Type type = value.Type.IsValueType && System.Nullable.GetUnderlyingType(value.Type) == null ? typeof(Nullable<>).MakeGenericType(value.Type) : value.Type;
                Expression converted = type == value.Type ? value : Expression.Convert(value, type);
                if (member == null)
                {
                    return converted;
                }
                return Expression.Condition(Expression.Equal(member.Expression, Expression.Constant(null, member.Expression.Type)), Expression.Constant(null, type), converted);
            }

            private static Expression NotNull(Expression node)
            {
                return Expression.NotEqual(node, Expression.Constant(null, node.Type));
            }
        }
    }
}
