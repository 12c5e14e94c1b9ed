/*
 * Builds database-specific SQL fragments from the DbType app setting, which is read and
 * upper-cased once when the class is first used. Only ORACLE, SQL and MYSQL are recognised.
 */
using System;
using System.Linq;
using System.Text;

namespace SelriTo.common
{
    public class SqlParse
    {
        /// <summary>
        /// If the DbType key is missing, ToUpper is called on null and every member of the class
        /// fails to initialise.
        /// </summary>
        private static string Dbtype = System.Configuration.ConfigurationSettings.AppSettings["DbType"].ToUpper();

        /// <summary>
        /// 取当前时间
        /// </summary>
        /// <returns></returns>
        public static string GetToday()
        {
            if (Dbtype == "ORACLE")
            {
                return "sysdate";
            }
            else if (Dbtype == "SQL")
            {
                return "getdate()";
            }
            else if (Dbtype == "MYSQL")
            {
                return "now()";
            }
            // Any other DbType gets null here.
            return null;
        }

        /// <summary>
        /// 取得前几行
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string Row(string sql,int num=1)
        {
            StringBuilder sb = new StringBuilder();
            if (Dbtype == "MYSQL")
            {
                // With num 5 this appends " limit 0,5", which means five rows starting at offset
                // zero.
                sb.Append(sql + " limit 0," + num);
            }
            else
            {
                if (Dbtype == "ORACLE")
                {
                    sb.Append(" select * from ( " + sql + " )where rownum<= " + num);
                }
                else if (Dbtype == "SQL")
                {
                    // The derived table needs the alias a, giving " select top 3 * from ( ... ) a
                    // " when num is 3.
                    sb.Append(" select top " + num + " * from ( " + sql + " ) a ");
                }
               
            }
            // An unrecognised DbType yields an empty string.
            return sb.ToString();
        }
    }

    
}
