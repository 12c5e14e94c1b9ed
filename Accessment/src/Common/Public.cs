/*
 * Maps between DataTables and entity objects and builds SQL statement text from entities, plus
 * week and quarter helpers for DateTime. OperationSQL gets the table and key columns from
 * Helper.GetTabelNameAndPK<T> and hands the entities to UpdateSQL, InsertSQL or DeleteSQL. Each of
 * these returns one statement string per entity in an ArrayList, and nothing is executed here
 * except the read UpdateSQL performs. Values are embedded through ValueToSql, which formats dates
 * by the DbType app setting via parse. UpdateSQL first reads the current rows and rejects the
 * batch when a row is missing or its EB_LASTMODIFY_DATETIME differs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Common
{
    public static class Public
    {
        #region DateTime时间扩展
        /// <summary>
        /// 当前时间是第几周
        /// </summary>
        /// <param name="Date"></param>
        /// <returns></returns>
        public static int WeeksOfYear(this DateTime Date)
        {
            //当年第一天
            int NewYear = Date.Year;
            DateTime FirstTime = new DateTime(NewYear, 1, 1);
            //当年第一天为星期几
            int weeksYear = (int)FirstTime.DayOfWeek;
            //当年第一周去除的天数
            int first_weeks = 7 - weeksYear;
            //本周去除第一周后是本年第几天
            int num = Date.DayOfYear - first_weeks;
            // Example: Jan 1 on a Wednesday (3) gives first_weeks = 4. Jan 4 gives num = 0, so
            // week 1. Jan 5 gives num = 1, so weeks = 1 and the result is 2. Jan 11 gives num = 7,
            // which is also week 2.
            if (num > 0)
            {
                int weeks = 0;
                if (num % 7 == 0)
                {
                    weeks = num / 7;
                }
                else
                {
                    weeks = (num / 7) + 1;
                }
                return weeks + 1;
            }
            else
            {
                return 1;
            }


        }

        /// <summary>
        /// 当前时间是第几个季度
        /// </summary>
        /// <param name="Date"></param>
        /// <returns></returns>
        public static int QuarterOfYear(this DateTime Date)
        {
            // Example: month 5 gives (5-2)/3 + 1 = 2, month 6 gives (6-0)/3 + 0 = 2, and month 1
            // gives 0 + 1 = 1.
            int quarter = (Date.Month - Date.Month % 3) / 3 + (Date.Month % 3 == 0 ? 0 : 1);
            return quarter;
        }

        #endregion

        #region 将DataTable转换为泛型集合
        /// <summary>
        /// A null table, or one without rows or columns, yields an empty list. Otherwise each row
        /// becomes one T, filled only from properties that have a same-named column.
        /// </summary>
        public static List<T> ToList<T>(this DataTable dt)
        {
            if (dt == null)
                return new List<T>();

            List<T> list = new List<T>();

            if (dt.Columns.Count > 0 && dt.Rows.Count > 0)
            {
                //获取类型的实体属性列表
                var entityProperties = typeof(T).GetProperties().ToList();

                //移除datatable中不存在的属性
                for (int i = 0; i < entityProperties.Count; i++)
                {
                    if (!dt.Columns.Contains(entityProperties[i].Name))
                    {
                        // Removing an item shifts the later ones left, so i steps back to recheck
                        // the same index.
                        entityProperties.RemoveAt(i);
                        i--;
                    }
                }

                DataColumnCollection columns = dt.Columns;

                //遍历行
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // T has no new() constraint, so a type without a public parameterless
                    // constructor throws here at run time.
                    T t = Activator.CreateInstance<T>();

                    //行中的元素
                    foreach (var p in entityProperties)
                    {
                        var value = dt.Rows[i][p.Name];
                        var type = value.GetType();
                        // DBNull cells assign null rather than leaving the default value in place.
                        if (value == null || value.GetType() == typeof(DBNull))
                        {
                            p.SetValue(t, null, null);
                        }
                        else if ((type == typeof(Double) || type == typeof(double)) && (p.PropertyType == typeof(decimal) || p.PropertyType == typeof(decimal?)))
                        {
                            p.SetValue(t, Convert.ToDecimal(value), null);
                        }
                        else
                        {
                            p.SetValue(t, value, null);
                        }
                    }
                    list.Add(t);
                }
            }
            return list;
        }
        /// <summary>
        /// 将Datatable某一列转换成List<object>泛型集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static List<T> ToList<T>(this DataTable dt, string columnName)
        {
            List<T> list = new List<T>();
            // Only T from the System namespace, such as int, string or decimal, is accepted. Any
            // other T, a null table or a missing column gives an empty list.
            if (typeof(T).Namespace == "System" && dt != null && dt.Rows.Count > 0 && dt.Columns.Contains(columnName))
            {
                foreach (DataRow item in dt.Rows)
                {
                    // Null and DBNull cells are skipped, so the list can be shorter than the row
                    // count. The cast unboxes, so the cell type must match T exactly.
                    if (item[columnName] != null && item[columnName] != DBNull.Value)
                        list.Add((T)item[columnName]);
                }
            }
            return list;
        }
        #endregion

        #region 根据不同操作来生成SQL
        /// <summary>
        /// 根据不同操作来生成SQL
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="OperationType"></param>
        /// <returns></returns>
        public static ArrayList OperationSQL<T>(this object obj, OperationEnum OperationType)
        {
            List<T> list = new List<T>();
            try
            {
                // An enumerable argument is copied element by element, and anything else is cast
                // as a single T. A failed cast is rethrown as a plain Exception carrying only its
                // message.
                if (obj as IEnumerable != null)
                {
                    foreach (T item in obj as IEnumerable)
                        list.Add(item);
                }
                else
                    list.Add((T)obj);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return OperationSQL<T>(list, OperationType);
        }

        public static ArrayList OperationSQL<T>(this IList<T> list, OperationEnum OperationType)
        {
            // Operation types other than Update, Create and Delete return null.
            KeyValuePair<string, string[]> TabelNameAndPK = Helper.GetTabelNameAndPK<T>();
            string TableName = TabelNameAndPK.Key; IList<string> pkNames = TabelNameAndPK.Value;
            switch (OperationType)
            {
                case OperationEnum.Update: return UpdateSQL<T>(list, TableName, pkNames);
                case OperationEnum.Create: return InsertSQL<T>(list, TableName);
                case OperationEnum.Delete: return DeleteSQL<T>(list, TableName, pkNames);
                default: return null;
            }
        }
        #endregion

        #region 操作方式
        /// <summary>
        /// 修改SQL构建
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="TableName"></param>
        /// <param name="pkNames"></param>
        /// <returns></returns>
        static ArrayList UpdateSQL<T>(IList<T> list, string TableName, IList<string> pkNames)
        {
            ArrayList updateSql = new ArrayList();

            // Returns null for an empty table name or a null or empty list. Otherwise it returns
            // one update statement per entity.
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                PropertyInfo[] properties = typeof(T).GetProperties();

                using (var dbHelper = new DataAccess())
                {
                    StringBuilder sbCondition = new StringBuilder();

                    // A deferred query over the properties of T named in the key list, so its
                    // order follows the property order of T, not the config.
                    var pks = properties.Where(s => pkNames.Contains(s.Name));
                    foreach (var item in list)
                    {
                        StringBuilder sbItem = new StringBuilder();
                        foreach (var p in pks)
                        {
                            var PropertyName = p.Name;
                            if (sbItem.Length > 0)
                                sbItem.Append(" and ");
                            sbItem.Append(PropertyName + " = " + ValueToSql(p.GetValue(item, null)));
                        }
                        if (sbItem.Length > 0)
                        {
                            if (sbCondition.Length > 0)
                                sbCondition.Append(" or ");
                            // Example: keys ID and LINE with two entities give (ID = 1 and LINE =
                            // 2) or (ID = 3 and LINE = 4), which fetches every current row in one
                            // query.
                            sbCondition.Append("(" + sbItem + ")");
                        }
                    }
                    // 判断是否其它人已经修改
                    var dtOldLists = dbHelper.GetTable("select * from " + TableName + " where " + sbCondition, null, null, System.Data.CommandType.Text).ToList<T>();

                    // The optimistic concurrency column, matched by name ignoring case. When T
                    // lacks it, only each row's existence is checked.
                    var LastModifyB_dateOld = properties.Where(s => s.Name.ToUpper() == "EB_LASTMODIFY_DATETIME").FirstOrDefault();

                    StringBuilder LogSb = new StringBuilder();
                    for (int i = 0; i < list.Count; i++)
                    {
                        var current = list[i];
                        var oldItems = dtOldLists;
                        foreach (var p in pks)
                        {
                            // Narrows the fetched rows to those whose every key matches the
                            // current entity. The key values are compared as ToString text, so
                            // values of different numeric types match when their text agrees.
                            oldItems = oldItems.Where(s => p.GetValue(current, null).ToString() == p.GetValue(s, null).ToString()).ToList();
                        }
                        if (oldItems.Count == 0)
                            LogSb.Append(string.Format("数据有误，第 {0} 行不存在\r\n", i));
                        else if (LastModifyB_dateOld != null)
                        {
                            // The timestamp the caller holds must equal the stored one as text, or
                            // the row is reported as changed elsewhere. Messages use the
                            // zero-based list index.
                            if (LastModifyB_dateOld.GetValue(current, null).ToString() != LastModifyB_dateOld.GetValue(oldItems[0], null).ToString())
                                LogSb.Append(string.Format("数据有误，第 {0} 行已在其它地方更新，请重新编辑\r\n", i));
                        }
                    }
                    // All problems are gathered first and thrown together, so a batch with any bad
                    // row yields no statements at all.
                    if (LogSb.Length > 0)
                        throw new Exception(LogSb.ToString());
                }

                for (int i = 0; i < list.Count; i++)
                {
                    string whereSql = "";
                    StringBuilder sbItem = new StringBuilder();
                    foreach (var p in properties)
                    {
                        // Key and timestamp properties go into the where clause with the caller's
                        // values, so the update matches only a row still holding the old
                        // timestamp. The timestamp is also set to the current time.
                        if (pkNames.Contains(p.Name) || p.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                        {
                            if (whereSql.Length == 0)
                                whereSql = " where " + p.Name + " = " + ValueToSql(p.GetValue(list[i], null));
                            else
                                whereSql += " and " + p.Name + " = " + ValueToSql(p.GetValue(list[i], null));
                            if (p.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                                sbItem.Append(p.Name + " = " + ValueToSql(DateTime.Now) + ",");
                        }
                        else
                        {
                            // Creation columns are never overwritten. Every other property goes
                            // into the set list, and a null value is written as null.
                            if (p.Name.ToUpper() != "EB_CREATE_DATETIME" && p.Name.ToUpper() != "EB_CREATEBY")
                                sbItem.Append(p.Name + " = " + ValueToSql(p.GetValue(list[i], null)) + ",");
                        }

                    }
                    if (sbItem.Length > 0)
                    {
                        // Drops the trailing comma. Example: update T set NAME =
                        // 'a',EB_LASTMODIFY_DATETIME = <now> where ID = 1 and
                        // EB_LASTMODIFY_DATETIME = <old>.
                        sbItem.Length -= 1;
                        sbItem.Append(whereSql);
                        updateSql.Add(@"update " + TableName + @" set " + sbItem);
                    }
                }
                return updateSql;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 新增
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        static ArrayList InsertSQL<T>(IList<T> list, string TableName)
        {
            ArrayList insertSql = new ArrayList();
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                PropertyInfo[] properties = typeof(T).GetProperties();
                if (properties.Length > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        StringBuilder colName = new StringBuilder();
                        StringBuilder colValue = new StringBuilder();
                        // Every public property becomes a column, so each one must exist in the
                        // table.
                        colName.Append("insert into " + TableName + " (");
                        foreach (var p in properties)
                        {

                            colName.Append(p.Name + ",");
                            // Creation and last-modify timestamps take the current time, whatever
                            // the entity holds.
                            if (p.Name.ToUpper() == "EB_CREATE_DATETIME" || p.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                            {
                                colValue.Append(ValueToSql(DateTime.Now) + ",");
                            }
                            else
                            {
                                colValue.Append(ValueToSql(p.GetValue(list[i], null)) + ",");
                            }
                        }
                        // Removes the trailing commas from both lists. Example: insert into T
                        // (ID,NAME) values(1,'a').
                        colValue.Length -= 1;
                        colName.Length -= 1;
                        colName.Append(") values(" + colValue + ")");
                        insertSql.Add(colName.ToString());
                    }
                }
                return insertSql;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="TableName"></param>
        /// <param name="pkNames"></param>
        /// <returns></returns>
        static ArrayList DeleteSQL<T>(IList<T> list, string TableName, IList<string> pkNames)
        {
            ArrayList updateSql = new ArrayList();
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                PropertyInfo[] properties = typeof(T).GetProperties();

                // Only key properties form the where clause. With none found the result is an
                // empty list, so a statement without a where clause is never produced.
                var pks = properties.Where(s => pkNames.Contains(s.Name)).ToArray();
                if (pks.Length > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        StringBuilder colName = new StringBuilder();
                        foreach (var p in pks)
                        {
                            if (colName.Length == 0)
                                colName.Append(" where " + p.Name + " = " + ValueToSql(p.GetValue(list[i], null)));
                            else
                                colName.Append(" and " + p.Name + " = " + ValueToSql(p.GetValue(list[i], null)));
                        }
                        // Example: keys ID and LINE give delete from T where ID = 1 and LINE = 2.
                        updateSql.Add("delete from " + TableName + colName.ToString());
                    }
                }
                return updateSql;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region 将.Net中的数据转为类型为数据库插入做准备
        /// <summary>
        /// Strings are single-quoted with inner quotes doubled and the text &amp;nbsp turned into a
        /// space, so O'Neil becomes 'O''Neil'. DateTime values go through parse. Other System types
        /// use ToString, and null or non-System types give the literal null.
        /// </summary>
        public static string ValueToSql(object value)
        {
            if (value != null)
            {
                if (value.GetType() == typeof(string) || value.GetType() == typeof(string))
                {
                    return "'" + ((string)value).Replace("'", "''").Replace("&nbsp", " ") + "'";
                }
                else if (value.GetType() == typeof(DateTime))
                {
                    return parse(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else if (value.GetType() == typeof(DateTime?))
                {
                    return parse(((DateTime?)value).HasValue ? ((DateTime?)value).Value.ToString("yyyy-MM-dd HH:mm:ss") : "");
                }
                else if (value.GetType().Namespace == "System")
                {
                    return value.ToString();
                }
                else
                {
                    return "null";
                }
            }
            else
            {
                return "null";
            }
        }
        #endregion

        #region  根据数据类型返回具体数据值并赋值
        /// <summary>
        /// 根据数据类型返回具体数据值
        /// </summary>
        /// <param name="str"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static object StringToValue(string str, Type type)
        {
            // Empty or null text gives the type's zero value, or DateTime.MinValue for dates. Any
            // other text is parsed and throws when it does not fit the type. Unlisted types return
            // the string unchanged.
            if (type == typeof(decimal))
            {
                return string.IsNullOrEmpty(str) ? 0 : decimal.Parse(str);
            }
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return string.IsNullOrEmpty(str) ? DateTime.MinValue : DateTime.Parse(str);
            }
            if (type == typeof(int))
            {
                return string.IsNullOrEmpty(str) ? 0 : int.Parse(str);
            }
            if (type == typeof(float))
            {
                return string.IsNullOrEmpty(str) ? 0 : float.Parse(str);
            }
            if (type == typeof(double))
            {
                return string.IsNullOrEmpty(str) ? 0 : double.Parse(str);
            }
            if (type == typeof(bool))
            {
                return string.IsNullOrEmpty(str) ? false : bool.Parse(str);
            }
            return str;
        }
        #endregion

        #region 根据数据库日期类型字符串，做 日期类型转换
        private static string parse(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                data = data.Trim();

                // Re-parses the text so the literal below always has the yyyy-MM-dd HH:mm:ss
                // layout. Text that does not parse as a date throws.
                DateTime dtVerify = DateTime.Parse(data);

                // The DbType setting is compared case-insensitively. ORACLE yields a to_date
                // expression and SQL yields CONVERT with style 120. Any other value gives a plain
                // quoted string, and empty input gives null.
                string DbType = ConfigurationManager.AppSettings["DbType"].ToUpper();
                if (DbType == "ORACLE")
                {
                    return "to_date('" + dtVerify.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
                }
                else if (DbType == "SQL")
                {
                    return "CONVERT(varchar(30),'" + dtVerify.ToString("yyyy-MM-dd HH:mm:ss") + "',120)";
                }
                return "'" + dtVerify.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            }
            else
            {
                return "null";
            }
        }
        #endregion
    }
}
