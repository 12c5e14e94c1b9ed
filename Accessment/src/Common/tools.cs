/*
 * Row-limiting helper for DataTable results.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// DataTable 工具
    /// </summary>
    public class tools
    {
        /// <summary>
        /// 取前 top 行，结构与原表相同
        /// </summary>
        public static DataTable DtSelectTop(int top, DataTable dt)
        {
            // A null table, or one with top rows or fewer, comes back as the same instance, not a
            // copy; top 3 of 10 rows gives a new 3-row table with the same columns.
            if (dt == null || dt.Rows.Count <= top)
            {
                return dt;
            }
            DataTable result = dt.Clone();
            for (int i = 0; i < top; i++)
            {
                result.ImportRow(dt.Rows[i]);
            }
            return result;
        }
    }
}
