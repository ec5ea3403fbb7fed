// Stands in for SqlSugar (handing on to System.Data.SQLite).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

// Part of the SqlSugar stand-in: turns a simple condition lambda (comparisons of entity columns
// with values, joined by && and ||) into an SQL WHERE clause with parameters. Anything else gives
// null, and the caller then filters the rows in memory.
namespace SqlSugar
{
    internal static class SqlExpression
    {
        public static string ToSql(LambdaExpression lambda, List<object> values)
        {
            try
            {
                return Visit(lambda.Body, lambda.Parameters[0], values);
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        private static string Visit(Expression node, ParameterExpression row, List<object> values)
        {
            node = StripConvert(node);
            if (node is BinaryExpression binary)
            {
                switch (node.NodeType)
                {
                    case ExpressionType.AndAlso:
                        return "(" + Visit(binary.Left, row, values) + " AND " + Visit(binary.Right, row, values) + ")";
                    case ExpressionType.OrElse:
                        return "(" + Visit(binary.Left, row, values) + " OR " + Visit(binary.Right, row, values) + ")";
                    case ExpressionType.Equal:
                    case ExpressionType.NotEqual:
                    case ExpressionType.LessThan:
                    case ExpressionType.LessThanOrEqual:
                    case ExpressionType.GreaterThan:
                    case ExpressionType.GreaterThanOrEqual:
                        return Compare(binary, row, values);
                }
            }
            if (IsColumn(node, row) && node.Type == typeof(bool))
            {
                return Column(node) + " = 1";
            }
            throw new NotSupportedException();
        }

        private static string Compare(BinaryExpression binary, ParameterExpression row, List<object> values)
        {
            Expression left = StripConvert(binary.Left), right = StripConvert(binary.Right);
            if (!IsColumn(left, row))
            {
                if (!IsColumn(right, row)) throw new NotSupportedException();
                var swap = left; left = right; right = swap;
            }
            string column = Column(left);
            string other;
            if (IsColumn(right, row))
            {
                other = Column(right);
            }
            else
            {
                if (UsesParameter(right, row)) throw new NotSupportedException();
                object value = Expression.Lambda(right).Compile().DynamicInvoke();
                if (value == null)
                {
                    if (binary.NodeType == ExpressionType.Equal) return column + " IS NULL";
                    if (binary.NodeType == ExpressionType.NotEqual) return column + " IS NOT NULL";
                    throw new NotSupportedException();
                }
                values.Add(value is bool b ? (b ? 1 : 0) : value);
                other = "@w" + (values.Count - 1);
            }
            string op;
            switch (binary.NodeType)
            {
                case ExpressionType.Equal: op = " = "; break;
                case ExpressionType.NotEqual: op = " <> "; break;
                case ExpressionType.LessThan: op = " < "; break;
                case ExpressionType.LessThanOrEqual: op = " <= "; break;
                case ExpressionType.GreaterThan: op = " > "; break;
                default: op = " >= "; break;
            }
            if (ReferenceEquals(left, StripConvert(binary.Right)))
            {
                // the column stood on the right: turn the comparison around
                op = op == " < " ? " > " : op == " > " ? " < " : op == " <= " ? " >= " : op == " >= " ? " <= " : op;
            }
            return column + op + other;
        }

        private static Expression StripConvert(Expression node)
        {
            while (node.NodeType == ExpressionType.Convert || node.NodeType == ExpressionType.ConvertChecked)
            {
                node = ((UnaryExpression)node).Operand;
            }
            return node;
        }

        private static bool IsColumn(Expression node, ParameterExpression row)
        {
            return node is MemberExpression member && member.Expression == row && member.Member is PropertyInfo;
        }

        private static string Column(Expression node)
        {
            return "\"" + ((MemberExpression)node).Member.Name + "\"";
        }

        private static bool UsesParameter(Expression node, ParameterExpression row)
        {
            var finder = new ParameterFinder(row);
            finder.Visit(node);
            return finder.Found;
        }

        private class ParameterFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _row;

            public ParameterFinder(ParameterExpression row)
            {
                _row = row;
            }

            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found |= node == _row;
                return node;
            }
        }
    }
}
