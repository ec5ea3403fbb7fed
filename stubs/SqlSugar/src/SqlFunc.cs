using System;

// Stands in for SqlSugar's SqlFunc: functions that may stand in a query's Select.
namespace SqlSugar
{
    public static class SqlFunc
    {
        /// <summary>
        /// Null and 0 give false; any other number gives true.
        /// </summary>
        public static bool ToBool(object value)
        {
            if (value == null || value is DBNull)
            {
                return false;
            }
            return value is bool b ? b : Convert.ToInt64(value) != 0;
        }
    }
}
