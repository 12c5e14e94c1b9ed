/*
 * Builds SQL statements from objects by reflection, renders values as SQL text, and wraps a few
 * single-query database lookups and date and check-digit helpers. OperationSQL and
 * OperationSQLParams accept one object or a collection. They get the table name and key columns
 * from Helper.GetTabelNameAndPK<T> and dispatch on OperationEnum to a builder that emits one
 * statement per element. The older builders inline values through ValueToSql and parse, and parse
 * reads the DbType app setting; the newer ones emit ? placeholders with ordered dsParams lists
 * wrapped in TransParams. For the Update operation, both paths first read the stored rows and
 * reject the whole batch if any row is missing or its EB_LASTMODIFY_DATETIME differs. The
 * remaining methods each open their own DataAccess for one query, or compute purely in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OracleClient;
using System.Reflection;
using System.Configuration;

namespace Accessment
{
    public static class Public
    {
        #region 扩展方法-日期
        /// <summary>
        /// 周次
        /// </summary>
        public static int WeeksOfYear(this DateTime Date)
        {
            // Weeks start on Sunday: week 1 runs from January 1 to the first Saturday, and each
            // later Sunday-to-Saturday block adds one.
            int y = Date.Year;
            DateTime d = new DateTime(y, 1, 1);
            int a1 = (int)d.DayOfWeek;
            // a2 is the number of days in week 1; Sunday is 0 in DayOfWeek, so a year starting on
            // a Sunday gets a full seven-day first week.
            int a2 = 7 - a1;
            // a3 counts days after week 1. Example: if January 1 is a Wednesday, a2 = 4; day 5
            // gives a3 = 1 and week 2, day 11 gives a3 = 7 and still week 2, day 12 gives a3 = 8
            // and week 3.
            int a3 = Date.DayOfYear - a2;
            if (a3 > 0)
            {
                int ww;
                // Ceiling of a3 / 7, then plus one to count week 1 itself.
                if (a3 % 7 == 0)
                    ww = a3 / 7;
                else
                    ww = a3 / 7 + 1;

                return ww + 1;
            }
            // a3 <= 0 means the date lies inside week 1.
            return 1;
        }
        /// <summary>
        /// 获取季度
        /// </summary>
        public static int QuarterOfYear(this DateTime Date)
        {
            // Maps months 1-3 to 1, 4-6 to 2 and so on. Month 3: (3 - 0) / 3 = 1, minus 1 because
            // the remainder is 0, plus 1 gives 1; month 4: (4 - 1) / 3 = 1, minus 0, plus 1 gives
            // 2.
            return (Date.Month - Date.Month % 3) / 3 - (Date.Month % 3 != 0 ? 0 : 1) + 1;

        }
        #endregion

        #region 扩展方法对象

        #region SQL 语句生成    
        /// <summary>
        /// 批量生成SQL语句(T必须对应数据库中的一条记录)
        /// </summary>      
        /// <param name="obj">单个对象或对象集合</param>    
        /// <param name="OperationType">生成的SQL类型</param>
        [Obsolete("该函数已过时，请使用OperationSQLParams函数")]
        public static System.Collections.ArrayList OperationSQL<T>(this object obj, OperationEnum OperationType)
        {
            // Any IEnumerable argument, including a string, is enumerated with each element cast
            // to T; anything else is cast to T as a single item.
            var list = new List<T>();
            try
            {
                if (obj as System.Collections.IEnumerable != null)
                {
                    foreach (T t in (System.Collections.IEnumerable)obj)
                    {
                        list.Add(t);
                    }
                }
                else
                {
                    list.Add((T)obj);
                }
            }
            catch (Exception ex)
            {
                // Cast failures are rethrown as a plain Exception carrying only the message, so
                // the original exception type and stack trace are not kept.
                throw new Exception(ex.Message);
            }
            // list is a List<T>, so overload resolution picks the IList<T> overload below rather
            // than calling this method again.
            return OperationSQL<T>(list, OperationType);

        }

        [Obsolete("该函数已过时，请使用OperationSQLParams函数")]
        public static System.Collections.ArrayList OperationSQL<T>(this IList<T> list, OperationEnum OperationType)
        {
            // Key is the table name and Value holds the key column names; the builders match these
            // against property names case-sensitively.
            var tableInfo = Helper.GetTabelNameAndPK<T>();
            string TableName = tableInfo.Key;
            string[] pkNames = tableInfo.Value;
            switch (OperationType)
            {
                case OperationEnum.Update: return UpdateSQL(list, TableName, pkNames);
                case OperationEnum.Create: return InsertSQL(list, TableName);
                case OperationEnum.Delete: return DeleteSQL(list, TableName, pkNames);
                case OperationEnum.UpdateNoCheck: return UpdateNoCheckSQL(list, TableName, pkNames);
                // Operation values other than these four yield null rather than an empty list.
                default: return null;
            }
        }

        [Obsolete("该函数已过时，请使用UpdateSQLParams函数")]
        private static System.Collections.ArrayList UpdateSQL<T>(IList<T> list, string TableName, IList<string> pkNames)
        {
            System.Collections.ArrayList coll = new System.Collections.ArrayList();

            // A missing table name or a null or empty list returns null, not an empty list.
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                var dsInfo = typeof(T).GetProperties();
                using (var dl = new DataAccess(null, null, null))
                {
                    // pkString becomes an OR of one AND group per item, with values inlined via
                    // ValueToSql. For example, two items keyed on A and B give (A = 1 and B = 'x')
                    // or (A = 2 and B = 'y').
                    var pkString = new StringBuilder();
                    var pks = dsInfo.Where(s => pkNames.Contains(s.Name));
                    foreach (var t in list)
                    {

                        var pkStrTemp = new StringBuilder();
                        foreach (var d in pks)
                        {
                            PropertyInfo ds = d;
                            if (pkStrTemp.Length > 0)
                                pkStrTemp.Append(" and ");
                            pkStrTemp.Append(ds.Name + " = " + ValueToSql(ds.GetValue(t, null)));
                        }
                        if (pkStrTemp.Length > 0)
                        {
                            if (pkString.Length > 0)
                                pkString.Append(" or ");
                            pkString.Append("(" + pkStrTemp + ")");
                        }
                    }
                    // Reads the current rows for every item in one query, so the whole batch is
                    // checked before any statement is built.
                    var dbList = ConvertTable.ToList<T>(dl.GetTable("select * from " + TableName + " where " + pkString, null,null, CommandType.Text), null);
                    // The concurrency column is optional; without it only row existence is
                    // checked.
                    var checkTimeP = dsInfo.Where(s => s.Name.ToUpper() == "EB_LASTMODIFY_DATETIME").FirstOrDefault();
                    StringBuilder errorD = new StringBuilder();
                    for (int i = 0; i < list.Count; i++)
                    {
                        var retO = dbList;
                        foreach (var d in pks)
                        {
                            var t = list[i];
                            // Narrows the stored rows to the one whose key values match item i.
                            // Values are compared as strings because == on the boxed values from
                            // GetValue would compare references. ToList evaluates at once, while d
                            // and t still hold this iteration's values.
                            retO = retO.Where((x) => d.GetValue(t, null).ToString() == d.GetValue(x, null).ToString()).ToList();

                        }
                        // Row numbers in the messages are 0-based indexes into list.
                        if (retO.Count == 0)
                            errorD.Append(string.Format("数据有误，第 {0} 行不存在\r\n", i));
                        else if (checkTimeP != null)
                        {
                            // A differing last-modify value means the stored row changed after the
                            // item was read; both values are compared through ToString.
                            if (checkTimeP.GetValue(list[i], null).ToString() != checkTimeP.GetValue(retO[0], null).ToString())
                                errorD.Append(string.Format("数据有误，第 {0} 行已在其它地方更新，请重新编辑\r\n", i));
                        }
                    }
                    // All problems are gathered into one exception, so no statement is generated
                    // if any item fails.
                    if (errorD.Length > 0)
                        throw new Exception(errorD.ToString());
                }
                for (int i = 0; i < list.Count; i++)
                {
                    var dsValue = new StringBuilder();
                    var whereString = "";
                    // Creation columns are kept out of the SET list, so an update does not
                    // overwrite them.
                    foreach (var d in dsInfo)
                    {
                        PropertyInfo ds = d;
                        // Key columns and the last-modify column go into the WHERE clause with the
                        // item's values. The last-modify column is also set to the current time,
                        // so the update matches no row if the stored last-modify value changed in
                        // the meantime.
                        if (pkNames.Contains(ds.Name)
                            || ds.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                        {
                            if (whereString.Length == 0)
                                whereString = " where " + ds.Name + " = " + ValueToSql(ds.GetValue(list[i], null));
                            else
                                whereString += " and " + ds.Name + " = " + ValueToSql(ds.GetValue(list[i], null));
                            if (ds.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                                dsValue.Append(ds.Name + " = " + ValueToSql(DateTime.Now) + ",");
                        }
                        else if (ds.Name.ToUpper() != "EB_CREATE_DATETIME"
                            && ds.Name.ToUpper() != "EB_CREATEBY")
                            dsValue.Append(ds.Name + " = " + ValueToSql(ds.GetValue(list[i], null)) + ",");
                    }
                    if (dsValue.Length > 0)
                    {
                        // Drops the trailing comma; if nothing went into SET, no statement is
                        // produced for that item.
                        dsValue.Length -= 1;
                        dsValue.Append(whereString);
                        coll.Add("update " + TableName + " set " + dsValue);
                    }
                }
                return coll;
            }

            return null;
        }

        [Obsolete("该函数已过时，请使用InsertSQLParams函数")]
        private static System.Collections.ArrayList InsertSQL<T>(IList<T> list, string TableName)
        {
            System.Collections.ArrayList coll = new System.Collections.ArrayList();
            // Returns null for a missing table name or an empty list; a type with no public
            // properties gives an empty list.
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                var DataSource = typeof(T).GetProperties();
                if (DataSource.Length > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        T t = Activator.CreateInstance<T>();
                        var dsName = new StringBuilder();
                        var dsValue = new StringBuilder();
                        dsName.Append("insert into " + TableName + " (");
                        foreach (var d in DataSource)
                        {
                            dsName.Append(d.Name + ",");
                            // Both timestamps get the current time on insert, ignoring the item's
                            // values. Every other public property, including collection-typed
                            // ones, becomes a column.
                            if (d.Name.ToUpper() == "EB_CREATE_DATETIME" || d.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                                dsValue.Append(ValueToSql(DateTime.Now) + ",");
                            else dsValue.Append(ValueToSql(d.GetValue(list[i], null)) + ",");
                        }
                        // Removes the trailing commas from both the column list and the value
                        // list.
                        dsValue.Length -= 1;
                        dsName.Length -= 1;
                        dsName.Append(") values(" + dsValue + ")");
                        coll.Add(dsName.ToString());
                    }
                }
                return coll;
            }
            return null;
        }

        [Obsolete("该函数已过时，请使用DeleteSQLParams函数")]
        private static System.Collections.ArrayList DeleteSQL<T>(IList<T> list, string TableName, IList<string> pkNames)
        {
            System.Collections.ArrayList coll = new System.Collections.ArrayList();
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                // Only key properties are used. A type with no matching key property yields an
                // empty list, so no DELETE without a WHERE clause is produced.
                var DataSource = typeof(T).GetProperties().Where(s => pkNames.Contains(s.Name)).ToArray();
                if (DataSource.Length > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        T t = Activator.CreateInstance<T>();
                        var dsValue = new StringBuilder();
                        foreach (var d in DataSource)
                        {
                            if (dsValue.Length == 0)
                                dsValue.Append(" where " + d.Name + " = " + ValueToSql(d.GetValue(list[i], null)));
                            else
                                dsValue.Append(" and " + d.Name + " = " + ValueToSql(d.GetValue(list[i], null)));
                        }
                        // Each item gets its own statement, with its keys joined by and.
                        coll.Add("delete from " + TableName + dsValue);
                    }
                }
                return coll;
            }
            return null; ;
        }

        [Obsolete("该函数已过时，请使用UpdateNoCheckSQLParams函数")]
        private static System.Collections.ArrayList UpdateNoCheckSQL<T>(IList<T> list, string TableName, IList<string> pkNames)
        {
            System.Collections.ArrayList coll = new System.Collections.ArrayList();

            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                // Unlike UpdateSQL, this does not read rows back first, and the WHERE clause holds
                // only key columns.
                var DataSource = typeof(T).GetProperties();
                for (int i = 0; i < list.Count; i++)
                {
                    var dsValue = new StringBuilder();
                    var whereString = "";
                    foreach (var d in DataSource)
                    {
                        if (pkNames.Contains(d.Name))
                        {
                            if (whereString.Length == 0)
                                whereString = " where " + d.Name + " = " + ValueToSql(d.GetValue(list[i], null));
                            else
                                whereString += " and " + d.Name + " = " + ValueToSql(d.GetValue(list[i], null));
                            // The last-modify column is stamped with the current time only when it
                            // is itself a key. Otherwise it falls to the branch below and is set
                            // from the item's own value.
                            if (d.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                                dsValue.Append(d.Name + " = " + ValueToSql(DateTime.Now) + ",");
                        }
                        else if (d.Name.ToUpper() != "EB_CREATE_DATETIME"
                            && d.Name.ToUpper() != "EB_CREATEBY")
                            dsValue.Append(d.Name + " = " + ValueToSql(d.GetValue(list[i], null)) + ",");
                    }
                    if (dsValue.Length > 0)
                    {
                        dsValue.Length -= 1;
                        dsValue.Append(whereString);
                        coll.Add("update " + TableName + " set " + dsValue);
                    }

                }
                return coll;
            }
            return null;
        }







        /// <summary>
        /// 批量生成SQL语句(T必须对应数据库中的一条记录)
        /// </summary>      
        /// <param name="obj">单个对象或对象集合</param>    
        /// <param name="OperationType">生成的SQL类型</param>
        public static List<TransParams> OperationSQLParams<T>(this object obj, OperationEnum OperationType)
        {
            var list = new List<T>();
            try
            {
                if (obj as System.Collections.IEnumerable != null)
                {
                    foreach (T t in (System.Collections.IEnumerable)obj)
                    {
                        list.Add(t);
                    }
                }
                else
                {
                    list.Add((T)obj);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            // Resolves to the IList<T> overload, as in OperationSQL.
            return OperationSQLParams<T>(list, OperationType);

        }


        public static List<TransParams> OperationSQLParams<T>(this IList<T> list, OperationEnum OperationType)
        {
            // Same dispatch as OperationSQL, but the builders return statements with ?
            // placeholders plus dsParams values instead of inlined literals. Unknown operation
            // values still return null.
            var tableInfo = Helper.GetTabelNameAndPK<T>();
            string TableName = tableInfo.Key;
            string[] pkNames = tableInfo.Value;
            switch (OperationType)
            {
                case OperationEnum.Update: return UpdateSQLParams(list, TableName, pkNames);
                case OperationEnum.Create: return InsertSQLParams(list, TableName);
                case OperationEnum.Delete: return DeleteSQLParams(list, TableName, pkNames);
                case OperationEnum.UpdateNoCheck: return UpdateNoCheckSQLParams(list, TableName, pkNames);
                default: return null;
            }
        }

        /// <summary>
        /// 对应列的属性：集合类型的属性（如 EB_MANAGEMENT_ITEM.l_option）不是列
        /// </summary>
        private static PropertyInfo[] ColumnProperties<T>()
        {
            // The string check is needed because string implements IEnumerable. Arrays and other
            // collections are dropped, so a List<> or byte[] property produces no column.
            return typeof(T).GetProperties().Where(p => p.PropertyType == typeof(string) || !typeof(System.Collections.IEnumerable).IsAssignableFrom(p.PropertyType)).ToArray();
        }

        private static List<TransParams> UpdateSQLParams<T>(IList<T> list, string TableName, IList<string> pkNames)
        {

            var coll = new List<TransParams>();

            // A missing table name or an empty list returns an empty list rather than null.
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                var dsInfo = ColumnProperties<T>();
                using (var dl = new DataAccess(null, null, null))
                {
                    // Parameters are added in the same order as the ? marks in pkString, since
                    // placeholders match by position. The same column name repeats once per item.
                    var sqlParamsList = new List<dsParams>();
                    var pkString = new StringBuilder();
                    var pks = dsInfo.Where(s => pkNames.Contains(s.Name));
                    foreach (var t in list)
                    {

                        var pkStrTemp = new StringBuilder();
                        foreach (var d in pks)
                        {
                            PropertyInfo ds = d;
                            if (pkStrTemp.Length > 0)
                                pkStrTemp.Append(" and ");
                            pkStrTemp.Append(ds.Name + " = ?");
                            sqlParamsList.Add(new dsParams(ds.Name, ds.GetValue(t, null)));
                        }
                        if (pkStrTemp.Length > 0)
                        {
                            if (pkString.Length > 0)
                                pkString.Append(" or ");
                            pkString.Append("(" + pkStrTemp + ")");
                        }
                    }
                    // The read query has the same OR-of-AND shape as in UpdateSQL, with values
                    // passed as parameters.
                    var dbList = ConvertTable.ToList<T>(dl.GetTable("select * from " + TableName + " where " + pkString, sqlParamsList, null, CommandType.Text), null);
                    var checkTimeP = dsInfo.Where(s => s.Name.ToUpper() == "EB_LASTMODIFY_DATETIME").FirstOrDefault();
                    StringBuilder errorD = new StringBuilder();
                    for (int i = 0; i < list.Count; i++)
                    {
                        var retO = dbList;
                        foreach (var d in pks)
                        {
                            var t = list[i];
                            // Values are compared as strings because == on the boxed values from
                            // GetValue would compare references. ToList evaluates at once, while d
                            // and t still refer to this iteration.
                            retO = retO.Where((x) => d.GetValue(t, null).ToString() == d.GetValue(x, null).ToString()).ToList();

                        }
                        if (retO.Count == 0)
                            errorD.Append(string.Format("数据有误，第 {0} 行不存在\r\n", i));
                        else if (checkTimeP != null)
                        {
                            if (checkTimeP.GetValue(list[i], null).ToString() != checkTimeP.GetValue(retO[0], null).ToString())
                                errorD.Append(string.Format("数据有误，第 {0} 行已在其它地方更新，请重新编辑\r\n", i));
                        }
                    }
                    // Any missing or stale item aborts the whole batch before statements are
                    // built; the indexes in the message are 0-based.
                    if (errorD.Length > 0)
                        throw new Exception(errorD.ToString());
                }
                for (int i = 0; i < list.Count; i++)
                {
                    var sqlParamsList = new List<dsParams>();
                    // WHERE parameters are kept apart and appended after the SET parameters. The
                    // WHERE clause follows SET in the text, so this keeps parameter order equal to
                    // placeholder order.
                    var whereParamsList = new List<dsParams>();
                    var dsValue = new StringBuilder();
                    var whereString = "";
                    foreach (var d in dsInfo)
                    {
                        PropertyInfo ds = d;
                        if (pkNames.Contains(ds.Name)
                            || ds.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                        {
                            if (whereString.Length == 0)
                                whereString = " where " + ds.Name + " = ?";
                            else
                                whereString += " and " + ds.Name + " = ?";
                            // The _ prefix keeps WHERE parameter names distinct from SET names,
                            // since the last-modify column appears in both.
                            whereParamsList.Add(new dsParams("_" + ds.Name, ds.GetValue(list[i], null)));
                            // Example: properties ID (key), NAME and EB_LASTMODIFY_DATETIME, in
                            // that order, give 'update T set NAME = ?,EB_LASTMODIFY_DATETIME = ?
                            // where ID = ? and EB_LASTMODIFY_DATETIME = ?'. The parameters are
                            // NAME, the current time, _ID and the old last-modify value.
                            if (ds.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                            {
                                dsValue.Append(ds.Name + " = ?,");
                                sqlParamsList.Add(new dsParams("EB_LASTMODIFY_DATETIME", DateTime.Now));
                            }
                        }
                        else if (ds.Name.ToUpper() != "EB_CREATE_DATETIME"
                            && ds.Name.ToUpper() != "EB_CREATEBY")
                        {
                            dsValue.Append(ds.Name + " = ?,");
                            sqlParamsList.Add(new dsParams(ds.Name, ds.GetValue(list[i], null)));
                        }
                    }
                    if (dsValue.Length > 0)
                    {
                        // Drops the trailing comma; an item whose only columns are keys or
                        // creation columns yields no statement.
                        dsValue.Length -= 1;
                        dsValue.Append(whereString);
                        if (whereParamsList.Count > 0)
                            sqlParamsList.AddRange(whereParamsList);
                        // Each TransParams holds one item's full statement text and its parameters
                        // in placeholder order.
                        coll.Add(new TransParams("update " + TableName + " set " + dsValue, sqlParamsList, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                    }
                }
            }
            return coll;
        }

        private static List<TransParams> InsertSQLParams<T>(IList<T> list, string TableName)
        {
            var coll = new List<TransParams>();
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                // Collection-typed properties are skipped here, unlike in InsertSQL.
                var DataSource = ColumnProperties<T>();
                if (DataSource.Length > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var sqlParamsList = new List<dsParams>();
                        var dsName = new StringBuilder();
                        var dsValue = new StringBuilder();
                        dsName.Append("insert into " + TableName + " (");
                        foreach (var d in DataSource)
                        {
                            dsName.Append(d.Name + ",");
                            dsValue.Append("?,");
                            // One ? per column, with parameters in column order; both timestamp
                            // columns get the current time instead of the item's values.
                            if (d.Name.ToUpper() == "EB_CREATE_DATETIME" || d.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                                sqlParamsList.Add(new dsParams(d.Name, DateTime.Now));
                            else sqlParamsList.Add(new dsParams(d.Name, d.GetValue(list[i], null)));
                        }
                        dsValue.Length -= 1;
                        dsName.Length -= 1;
                        dsName.Append(") values(" + dsValue + ")");
                        coll.Add(new TransParams(dsName.ToString(), sqlParamsList, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                    }
                }
            }
            return coll;
        }

        private static List<TransParams> DeleteSQLParams<T>(IList<T> list, string TableName, IList<string> pkNames)
        {
            var coll = new List<TransParams>();
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                // Key properties come from all public properties, not from ColumnProperties. With
                // no key property, no statement is produced.
                var DataSource = typeof(T).GetProperties().Where(s => pkNames.Contains(s.Name)).ToArray();
                if (DataSource.Length > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var sqlParamsList = new List<dsParams>();
                        T t = Activator.CreateInstance<T>();
                        var dsValue = new StringBuilder();
                        foreach (var d in DataSource)
                        {
                            if (dsValue.Length == 0)
                                dsValue.Append(" where " + d.Name + " = ?");
                            else
                                dsValue.Append(" and " + d.Name + " = ?");
                            // Parameter order follows the ? marks in the WHERE clause.
                            sqlParamsList.Add(new dsParams(d.Name, d.GetValue(list[i], null)));
                        }
                        coll.Add(new TransParams("delete from " + TableName + dsValue, sqlParamsList, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                    }
                }
            }
            return coll;
        }

        private static List<TransParams> UpdateNoCheckSQLParams<T>(IList<T> list, string TableName, IList<string> pkNames)
        {
            var coll = new List<TransParams>();
            if (!string.IsNullOrEmpty(TableName) && list != null && list.Count > 0)
            {
                // Builds the same statements as UpdateSQLParams but skips reading rows first. The
                // old last-modify value still goes into the WHERE clause, so a concurrent change
                // makes the update match no row.
                var DataSource = ColumnProperties<T>();
                for (int i = 0; i < list.Count; i++)
                {
                    var sqlParamsList = new List<dsParams>();
                    var whereParamsList = new List<dsParams>();
                    var dsValue = new StringBuilder();
                    var whereString = "";
                    foreach (var d in DataSource)
                    {
                        if (pkNames.Contains(d.Name)
                            || d.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                        {
                            if (whereString.Length == 0)
                                whereString = " where " + d.Name + " = ?";
                            else
                                whereString += " and " + d.Name + " = ?";
                            whereParamsList.Add(new dsParams("_" + d.Name, d.GetValue(list[i], null)));
                            if (d.Name.ToUpper() == "EB_LASTMODIFY_DATETIME")
                            {
                                dsValue.Append(d.Name + " = ?,");
                                sqlParamsList.Add(new dsParams(d.Name, DateTime.Now));
                            }
                        }
                        else if (d.Name.ToUpper() != "EB_CREATE_DATETIME"
                            && d.Name.ToUpper() != "EB_CREATEBY")
                        {
                            dsValue.Append(d.Name + " = ?,");
                            sqlParamsList.Add(new dsParams(d.Name, d.GetValue(list[i], null)));
                        }
                    }
                    if (dsValue.Length > 0)
                    {
                        dsValue.Length -= 1;
                        dsValue.Append(whereString);
                        // Appended after the SET parameters to keep them in placeholder order.
                        sqlParamsList.AddRange(whereParamsList);
                        coll.Add(new TransParams("update " + TableName + " set " + dsValue, sqlParamsList, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                    }

                }
            }
            return coll;
        }

       
        #endregion


        #endregion
        #region 扩展方法  string  sql转换

        public static string ValueToSql(Object value)
        {
            // Renders a value as SQL literal text for the inlined builders.
            if (value == null)
                return "null";
            // Strings are quoted with single quotes doubled, so O'Neil becomes 'O''Neil', and the
            // text &nbsp is replaced by a space. DateTime goes through parse for the configured
            // database. Other types from the System namespace use ToString, and anything else,
            // such as a user-defined type, renders as null.
            if (value.GetType() == typeof(string) || value.GetType() == typeof(String))
                return "'" + ((string)value).Replace("'", "''").Replace("&nbsp", " ") + "'";
            else if (value.GetType() == typeof(DateTime))
                return parse(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
            else if (value.GetType() == typeof(DateTime?))
                return parse(((DateTime?)value).HasValue ? ((DateTime?)value).Value.ToString("yyyy-MM-dd HH:mm:ss") : "");
            else if (value.GetType().Namespace == "System")
                return value.ToString();

            else return "null";
        }

        private static Object StringToValue(string str, Type type)
        {
            // Empty text gives 0, DateTime.MinValue or false, and unlisted types return the string
            // itself. The literal 0 in each conditional is converted to that branch's type, so the
            // boxed result is a decimal, float or double, not an int.
            if (type == typeof(decimal))
                return string.IsNullOrEmpty(str) ? 0 : decimal.Parse(str);
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
                return string.IsNullOrEmpty(str) ? DateTime.MinValue : DateTime.Parse(str);
            else if (type == typeof(int))
                return string.IsNullOrEmpty(str) ? 0 : int.Parse(str);
            else if (type == typeof(float))
                return string.IsNullOrEmpty(str) ? 0 : float.Parse(str);
            else if (type == typeof(double))
                return string.IsNullOrEmpty(str) ? 0 : double.Parse(str);
            else if (type == typeof(bool))
                return !string.IsNullOrEmpty(str) && bool.Parse(str);
            return str;
        }

        private static string parse(string data)
        {
            // Empty input renders as null. The text is parsed to a DateTime and formatted again,
            // so it must be parseable in the current culture.
            if (!string.IsNullOrEmpty(data))
            {
                data = data.Trim();
                DateTime dt = DateTime.Parse(data);
                // The DbType app setting must exist, since ToUpper on a missing value throws.
                var s = ConfigurationManager.AppSettings["DbType"].ToUpper();
                // ORACLE gives a to_date call, SQL gives a CONVERT with style 120, and any other
                // value gives a plain quoted yyyy-MM-dd HH:mm:ss string.
                if (s == "ORACLE")
                {
                    return "to_date('" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
                }
                else if (s == "SQL")
                {
                    return "CONVERT(varchar(30),'" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "',120)";
                }
                else
                {
                    return "'" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                }

            }
            else
                return "null";
        }



        #endregion
        #region 查询月结状态

        public static DateTime? GetMonthendstatusObj()
        {

            using (DataAccess dl = new DataAccess(null, null, null))
            {

                // Joins month-end entries to their day-list rows by year and month, ordered by day
                // descending. The first row is therefore the latest day in a month that has a
                // month-end entry; no rows gives null.
                DataTable dc = dl.GetTable("select ebext2.eb_datetime from EB_ENDOFMONTH ebext1 inner join EB_DAYLIST ebext2 on ebext1.eb_year = ebext2.eb_year and ebext1.eb_month = ebext2.eb_month order by ebext2.eb_datetime desc", null, null, CommandType.Text);
                if (dc.Rows.Count > 0)
                {
                    return (DateTime)dc.Rows[0][0];
                }
                return null;
            }
        }
        #endregion

        #region sql数据库 共用函数
        /// <summary>
        /// 返回某个时期积分余额
        /// </summary>
        /// <param name="XfVipcode">会员卡号</param>
        /// <param name="expirydate">截至日期</param>
        public static decimal CurrBonus(string XfVipcode,DateTime expirydate)
        {
            using (DataAccess dl = new DataAccess(null, null, null))
            {
                // The card code must exist in xf_vip; a zero count throws before the sum is read.
                var sql = "select count(*) from xf_vip where xf_vipcode = ?";
                var s = dl.GetStringValue(sql, new List<dsParams> { new dsParams("xf_vipcode", XfVipcode) }, CommandType.Text);
                if (s == "0")
                {
                    throw new Exception("vip卡号已不存在");
                }
                else
                {
                    // Sums the card's bonus-pool entries whose expiry date is on or after the date
                    // part of expirydate. The date is inlined via DataAccess.parse, while the card
                    // code stays a parameter.
                    var sql1 = "select sum(xf_bonus) from eb_bonuspool where " 
                        +" eb_expirydate>=" + dl.parse(expirydate.Date.ToString()) + "  and  xf_vipcode = ?";
                    var s1= dl.GetStringValue(sql1, new List<dsParams> { new dsParams("xf_vipcode", XfVipcode) }, CommandType.Text);
                    // An empty result, as when no entry matches, is returned as 0.
                    if (string.IsNullOrEmpty(s1))
                    {
                        return 0;
                    }
                    else
                    {
                        return Convert.ToDecimal(s1);
                    }
                }
            }
        }
        /// <summary>
        /// 查询某段时间返回的余额
        /// </summary>
        /// <param name="vipcode">会员卡号</param>
        /// <param name="start">开始日期</param>
        /// <param name="end">结束日期</param>
        public static decimal GetRangeBonus(string vipcode,DateTime start,DateTime end)
        {
            using (DataAccess dl = new DataAccess(null, null, null))
            {
                var sql = "select count(*) from xf_vip where xf_vipcode = ?";
                var s = dl.GetStringValue(sql, new List<dsParams> { new dsParams("xf_vipcode", vipcode) }, CommandType.Text);
                if (s == "0")
                {
                    throw new Exception("vip卡号已不存在");
                }
                else
                {
                    // Counts entries created from the start of start's day up to, but not
                    // including, midnight after end's day, so all of the end day counts. Entries
                    // must also not have expired as of today.
                    var sql1 = "select sum(xf_bonus) from eb_bonuspool where  eb_create_datetime >= "+ dl.parse(start.Date.ToString())
                        + " and eb_create_datetime<" + dl.parse(end.Date.AddDays(1).ToString())
                    + " and  eb_expirydate>="+ dl.parse(DateTime.Today.Date.ToString())+"  and  xf_vipcode = ?";
                    var s1 = dl.GetStringValue(sql1, new List<dsParams> { new dsParams("xf_vipcode", vipcode) }, CommandType.Text);
                    if (string.IsNullOrEmpty(s1))
                    {
                        return 0;
                    }
                    else
                    {
                            return Convert.ToDecimal(s1);
                    }
                }
            }
        }

        /// <summary>
        /// 卡号验证
        /// </summary>
        /// <param name="vipcode">会员卡号</param>
        public static bool CardNoValidate(string vipcode)
        {
            // The last character is the check digit and the rest is the body; a code of length 0
            // or 1 fails. Any non-digit character makes int.Parse throw.
            if (vipcode.Length > 1)
            {
                var ss = vipcode.ToArray();
                int sum = 0;
                // In both branches the parity choice leaves the body digit next to the check digit
                // undoubled. Doubling falls on every second digit leftward from the one before it,
                // and doubled values above 9 lose 9: 7 gives 14 - 9 = 5.
                if ((vipcode.Length - 1) % 2 == 0)
                {
                    for (int i = 0; i < ss.Length - 1; ++i)
                    {
                        int t = int.Parse(ss[i].ToString());
                        sum += (i % 2 == 0 ? (((t * 2 > 9) ? ((t * 2) - 9) : (t * 2))) : t);
                    }
                }
                else
                {
                    for (int i = 0; i < ss.Length - 1; ++i)
                    {
                        int t = int.Parse(ss[i].ToString());
                        sum += (i % 2 != 0 ? (((t * 2 > 9) ? ((t * 2) - 9) : (t * 2))) : t);
                    }
                }
                // The code is valid when the body sum mod 10 equals the check digit. Example: 1238
                // has body 1,2,3 (odd length, so odd indexes double), giving 1 + 4 + 3 = 8, which
                // matches the final 8.
                if (sum % 10 == int.Parse(ss.Last().ToString()))
                    return true;
                return false;
            }
            return false;
        }
        /// <summary>
        /// 计算截至日期
        /// </summary>
        /// <param name="starttime">开始日期</param>
        /// <param name="period">有效年数</param>
        public static DateTime GetExpirydate(DateTime? starttime, decimal period)
        {
            // With no start date, the result is the current moment rather than a computed expiry.
            if (!starttime.HasValue)
                return DateTime.Now;
            DateTime expirytime = starttime.Value;
            // period is truncated to whole years, so 2.9 adds two.
            expirytime = expirytime.AddYears((int)period);
            expirytime = expirytime.Date;
            // Moves to the first day of the month, then forward one month and back one day,
            // landing on the month's last day. A start on the 15th with period 2 ends on the last
            // day of the same month two years later.
            expirytime = expirytime.AddDays(1 - starttime.Value.Day);
            expirytime = expirytime.AddMonths(1);
            return expirytime.AddDays(-1);
        }

        /// <summary>
        /// 获取单据号
        /// </summary>
        /// <param name="doctype">单据类型</param>
        /// <param name="serlength">单据号流水号长度</param>
        public static string GetDocno(string storeCode, string doctype, int serlength, bool doctypeprefix, bool storecodeprefix)
        {
            long l;
            string docno = "";
            // The D format pads the sequence number with zeros to at least serlength digits and
            // never shortens it.
            string fomart = "D" + serlength;
            using (DataAccess dl = new DataAccess(null, null, null))
            {
                // The number comes from the DOCNO_SEQUENCE database sequence via dual, so each
                // call uses up one value.
                l = long.Parse(dl.GetStringValue("select DOCNO_SEQUENCE.NextVal from dual", null, CommandType.Text));
            }
            // Example: doctype SO, storeCode AB01, serlength 6, sequence 42 and both prefixes on
            // give SOAB000042. The store prefix needs a storeCode of at least two characters, or
            // Substring throws.
            docno = string.Format("{0}{1}{2}", doctypeprefix ? doctype : "", storecodeprefix ? storeCode.Substring(0, 2) : "", l.ToString(fomart));
            return docno;
        }
        /// <summary>
        /// 获取会员卡Key (需加上字符检验)
        /// </summary>
        /// <param name="prefix">前缀</param>
        /// <param name="length">生成号码（不包括前缀）的长度</param>
        public static string GetNextVipCode(string prefix, int length)
        {
            using (DataAccess dl = new DataAccess(null, null, null))
            {
                var l = long.Parse(dl.GetStringValue("select VIP_SEQUENCE.NextVal from dual", null, CommandType.Text));
                // Zero-padded to at least length digits; longer numbers are not cut, and a null or
                // empty prefix adds nothing.
                return string.IsNullOrEmpty(prefix) ? l.ToString().PadLeft(length, '0') : prefix + l.ToString().PadLeft(length, '0');
            }
        }
        /// <summary>
        /// 检验日期格式
        /// </summary>
        /// <param name="yyyymmdd">必填</param>
        /// <param name="hhmmss">null或正确格式</param>
        /// <returns>正确日期格式</returns>
        public static DateTime CheckTimeFormat(string yyyymmdd, string hhmmss)
        {
            // The date part must be exactly eight characters, and the time part, when given,
            // exactly six; every failure throws the same exception.
            if (!string.IsNullOrEmpty(yyyymmdd) && yyyymmdd.Length == 8)
            {
                DateTime dt = DateTime.MinValue;
                // Rebuilt as yyyy-MM-dd text, plus HH:mm:ss when a time is given, so TryParse can
                // check that the digits form a real date and time; a month of 13 fails there.
                string formatStr = string.Format("{0}-{1}-{2}", yyyymmdd.Substring(0, 4), yyyymmdd.Substring(4, 2), yyyymmdd.Substring(6, 2));
                if (!string.IsNullOrEmpty(hhmmss))
                {
                    if (hhmmss.Length == 6)
                    {
                        formatStr += string.Format(" {0}:{1}:{2}", hhmmss.Substring(0, 2)
                        , hhmmss.Substring(2, 2), hhmmss.Substring(4, 2));
                    }
                    else
                        throw new Exception("日期格式错误");
                }
                if (DateTime.TryParse(formatStr, out dt))
                    return dt;
                else
                    throw new Exception("日期格式错误");

            }
            else
                throw new Exception("日期格式错误");
        }
        #endregion
    }
}
