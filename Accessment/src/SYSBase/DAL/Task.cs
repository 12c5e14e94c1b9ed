/*
 * Reads and writes EB_TASK rows for EbTask entries, building every statement as SQL text. SqlText
 * doubles single quotes in string values and DataAccess.parse formats the dates; numeric columns
 * come back as decimals and are converted to int. Inserts take the next task code as max + 1 under
 * a process-wide lock, and updates and deletes address rows by task code. Every failure is
 * rethrown as a new Exception whose message starts with "SYS".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SYSBase.Model;

namespace SYSBase.DAL
{
    public static class Task
    {
        /// <summary>
        /// Serializes insertBySql within this process so two inserts do not read the same max task
        /// code.
        /// </summary>
        private static readonly object InsertSync = new object();

        /// <summary>
        /// Field&lt;decimal&gt; throws on a database null, and int.Parse rejects a fractional
        /// value: 42m becomes "42" and then 42, while 1.5m would fail.
        /// </summary>
        private static IList<EbTask> DataTableToObj(DataTable source)
        {
            List<EbTask> list = new List<EbTask>();
            foreach (DataRow row in source.Rows)
            {
                EbTask ebTask = new EbTask();

                ebTask.EbAllDay = row.Field<string>("eb_all_day");
                ebTask.EbColor = int.Parse(row.Field<decimal>("eb_color").ToString());
                ebTask.EbDesc = row.Field<string>("eb_desc");
                ebTask.EbFrom = row.Field<DateTime>("eb_from");
                ebTask.EbTaskCode = int.Parse(row.Field<decimal>("eb_task_code").ToString());
                ebTask.EbTitle = row.Field<string>("eb_title");
                ebTask.EbTo = row.Field<DateTime>("eb_to");
                ebTask.EbUserCode = row.Field<string>("eb_user_code");

                list.Add(ebTask);
            }

            return list;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // "O'Brien" becomes "O''Brien"; null stays null, which String.Format renders as an
            // empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        public static IList<EbTask> getBySql(string usercode)
        {            
            using (DataAccess _access = new DataAccess())
            {
                try
                {  
                    // An empty code returns every task; a null code throws inside the try and is
                    // rewrapped by the catch.
                    if (usercode.Equals(string.Empty))
                    {
                        return DataTableToObj(_access.GetTable(@"select * from eb_task", null, null, CommandType.Text));
                    }
                    else
                    {
                        return DataTableToObj(_access.GetTable(@"select * from eb_task where eb_user_code='" + SqlText(usercode) + "'", null, null, CommandType.Text));
                    }
                   
                    
                }
                catch (Exception E)
                {
                    throw new Exception("SYS" + E.Message, E.InnerException);
                }
            }
        }

        public static int insertBySql(EbTask insert)
        {
            lock (InsertSync)
            using (DataAccess _access = new DataAccess())
            {
                try
                {
                    String sql = "";
                    // Empty table gives code 1; otherwise max + 1, so "41" becomes "42".
                    // long.Parse keeps the step from overflowing int.
                    sql = _access.GetStringValue("select max(EB_TASK_CODE) from EB_TASK", null, CommandType.Text);
                    if (string.IsNullOrEmpty(sql)) sql = "1"; else sql = ((long.Parse(sql) + 1)).ToString();
                    String p = @"INSERT INTO EB_TASK (EB_TASK_CODE,EB_USER_CODE,EB_DESC,EB_TITLE,EB_FROM,EB_TO,EB_ALL_DAY,EB_COLOR)"
                    + String.Format(@"VALUES('{0}','{1}','{2}','{3}',{4},{5},'{6}','{7}' )",
                    sql, SqlText(insert.EbUserCode), SqlText(insert.EbDesc), SqlText(insert.EbTitle), _access.parse(insert.EbFrom.ToString()), _access.parse(insert.EbTo.ToString()), SqlText(insert.EbAllDay), insert.EbColor);
                    // EbColor is written as a quoted literal into EB_COLOR.
                    _access.RunQuery(p, null, CommandType.Text);
                    // Returns 1 whenever RunQuery completes without throwing.
                    return 1;
                }

                catch (Exception ex)
                {

                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }

        public static void deleteBySql(EbTask del)
        {
            using (DataAccess _access = new DataAccess())
            {
                string sql;
                try
                {
                    // Existence check before deleting; the task code is an int, so it is
                    // concatenated directly.
                    sql = _access.GetStringValue("select count(*) from eb_task where eb_task_code='" + del.EbTaskCode + @"'", null, CommandType.Text);
                     
                    if (int.Parse(sql).Equals(0))
                    {
                        // This exception is caught below and wrapped again, giving the message
                        // "SYSSYS 你所删除的记录不存在！".
                        throw new Exception("SYS 你所删除的记录不存在！");
                    }
                    sql = @"delete from eb_task where eb_task_code='" + del.EbTaskCode + "'";
                    _access.RunQuery(sql, null, CommandType.Text);
                   
                }


                catch (Exception ex)
                {

                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }

        public static void updateBySql(EbTask update)
        {
            using (DataAccess _access = new DataAccess())
            {
                string sql;
                try
                {
                    // Placeholder {0}, the task code, is used only in the WHERE clause; unlike
                    // deleteBySql there is no existence check, so an unknown code matches no row.
                    sql = string.Format(@"update eb_task set 
    EB_USER_CODE='{1}',
    EB_DESC='{2}',
    EB_TITLE='{3}',
    EB_FROM={4},
    EB_TO={5},
    EB_ALL_DAY='{6}',
    EB_COLOR='{7}' where  EB_TASK_CODE='{0}'", update.EbTaskCode, SqlText(update.EbUserCode), SqlText(update.EbDesc), SqlText(update.EbTitle), _access.parse(update.EbFrom.ToString()), 
     _access.parse(update.EbTo.ToString()), SqlText(update.EbAllDay), update.EbColor
     );
                    _access.RunQuery(sql, null, CommandType.Text);
                   
                }

                catch (Exception ex)
                {
                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }
    }
}
