/*
 * Two strings, both starting empty, carry extra insert column names and values.
 */
namespace SelriTo.common
{
    /// <summary>
    /// 插入语句的扩展列与值
    /// </summary>
    public class InsertSqlParam
    {
        public string keys = "";

        public string values = "";
    }
}
