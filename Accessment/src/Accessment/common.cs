/*
 * Writes go through Public.OperationSQLParams and DataAccess.TransRunQuery, and reads map a
 * DataTable to List<T> through ConvertTable.ToList. parsetext and parseparam build literals and
 * filters for hand-written WHERE clauses. Each call opens and disposes its own DataAccess.
 */
using System;
using System.Collections.Generic;

namespace Accessment
{
    /// <summary>
    /// 考核模块的公共读写：写入按 TableCfg.xml 生成参数化语句并在一个事务中执行，查询转为实体集合
    /// </summary>
    public static class common
    {
        /// <summary>
        /// 单个对象或对象集合按操作类型生成语句，在一个事务中执行
        /// </summary>
        public static bool BaseAction<T>(object obj, OperationEnum op)
        {
            using (DataAccess da = new DataAccess())
            {
                return da.TransRunQuery(Public.OperationSQLParams<T>(obj, op));
            }
        }

        /// <summary>
        /// 执行查询并转为实体集合，f 不为 null 时对每个对象加工
        /// </summary>
        public static List<T> BaseQuery<T>(string sql, Func<T, T> f = null)
        {
            using (DataAccess da = new DataAccess())
            {
                return ConvertTable.ToList<T>(da.GetTable(sql), f);
            }
        }

        /// <summary>
        /// 转为 SQL 字符串常量，单引号加倍；null 为 null
        /// </summary>
        public static string parsetext(string data)
        {
            if (data == null)
            {
                return "null";
            }
            // Example: O'Brien becomes 'O''Brien', so the quote cannot end the literal early.
            return "'" + data.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 值为空时返回空串，否则返回 " and 列 = '值'"
        /// </summary>
        public static string parseparam(string column, string value)
        {
            // Null or empty values add no filter, so optional search fields can be appended
            // unconditionally.
            if (String.IsNullOrEmpty(value))
            {
                return "";
            }
            // The fragment starts with " and ", so the caller's WHERE clause needs a condition
            // before it.
            return " and " + column + " = " + parsetext(value);
        }
    }
}
