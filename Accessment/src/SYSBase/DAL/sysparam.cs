/*
 * Reads and writes key/value rows of EB_SYSPARAM, each method opening and disposing its own
 * DataAccess. Single-row writes use RunQuery directly, while the batch delete gathers one
 * statement per key into a single TransRunQuery call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Common;
using SYSBase.Model;

namespace SYSBase.DAL
{
    /// <summary>
    /// 系统参数（EB_SYSPARAM 表，STR_KEY 为主键）
    /// </summary>
    public static class sysparam
    {
        private static IList<EbParams> DataTableToObj(DataTable source)
        {
            List<EbParams> list = new List<EbParams>();
            foreach (DataRow row in source.Rows)
            {
                // Values are copied with ToString, so a database null becomes an empty string
                // rather than null.
                list.Add(new EbParams() { StrKey = row["STR_KEY"].ToString(), StrValue = row["STR_VALUE"].ToString() });
            }
            return list;
        }

        public static EbParams Get_SysparamById(string id)
        {
            using (DataAccess da = new DataAccess())
            {
                IList<EbParams> list = DataTableToObj(da.GetTable("select * from EB_SYSPARAM where STR_KEY = ?", new List<dsParams>() { new dsParams("STR_KEY", id) }));
                // Null when no row has that key, otherwise the one matching row.
                return list.Count == 0 ? null : list[0];
            }
        }

        public static void update_SysparamBySql(EbParams alter)
        {
            using (DataAccess da = new DataAccess())
            {
                // Only STR_VALUE changes; STR_KEY identifies the row and cannot be changed through
                // this method.
                da.RunQuery("update EB_SYSPARAM set STR_VALUE = ? where STR_KEY = ?", new List<dsParams>() { new dsParams("STR_VALUE", alter.StrValue), new dsParams("STR_KEY", alter.StrKey) });
            }
        }

        public static void Create_SysparmBySql(EbParams newitem)
        {
            using (DataAccess da = new DataAccess())
            {
                da.RunQuery("insert into EB_SYSPARAM (STR_KEY, STR_VALUE) values (?, ?)", new List<dsParams>() { new dsParams("STR_KEY", newitem.StrKey), new dsParams("STR_VALUE", newitem.StrValue) });
            }
        }

        /// <summary>
        /// 按条件查询，条件的 Field 为列名
        /// </summary>
        public static IList<EbParams> Query_SysparamBySql(IList<MemoryCondition> list)
        {
            using (DataAccess da = new DataAccess())
            {
                // getwhere takes flag by reference; it starts as null and whatever comes back is
                // not used here, while the returned text is appended straight after the table
                // name.
                string flag = null;
                return DataTableToObj(da.GetTable("select * from EB_SYSPARAM" + Common.Single.getwhere(list, ref flag)));
            }
        }

        public static void delete_SysparamBySql(EbParams del)
        {
            using (DataAccess da = new DataAccess())
            {
                da.RunQuery("delete from EB_SYSPARAM where STR_KEY = ?", new List<dsParams>() { new dsParams("STR_KEY", del.StrKey) });
            }
        }

        /// <summary>
        /// 按参数编码批量删除，在一个事务中执行
        /// </summary>
        public static void delete_Sysparms(List<string> del)
        {
            List<TransParams> l_tp = new List<TransParams>();
            // Each key becomes its own delete statement in the same transaction; a duplicate key
            // only repeats a delete, and an empty list adds no statements.
            foreach (string key in del)
            {
                // Uses the two-argument TransParams, without the flag and message that
                // DimensionBLL's writes pass.
                l_tp.Add(new TransParams("delete from EB_SYSPARAM where STR_KEY = ?", new List<dsParams>() { new dsParams("STR_KEY", key) }));
            }
            using (DataAccess da = new DataAccess())
            {
                da.TransRunQuery(l_tp);
            }
        }
    }
}
