/*
 * Reads and writes department dimension nodes: every read goes through SelectSql plus an optional
 * filter and a fixed order by level then id, and every write goes through Run as a one-statement
 * transaction. Each read and write opens and disposes its own DataAccess, so the check and the
 * update in DeleteEBDismension run on separate connections. Rows become EB_DISMENSIONALITY objects
 * through ConvertTable.ToList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SYSBase.Model;

namespace SYSBase.DAL
{
    /// <summary>
    /// 部门维度树（EB_DISMENSIONALITY 表，EB_ID 为主键，EB_PARENT_CODE 指向父节点，
    /// EB_ISDELETE = 1 为已删除），HaveChild 为 1 表示有未删除的子节点
    /// </summary>
    public static class DimensionBLL
    {
        /// <summary>
        /// HaveChild is computed per row by a correlated EXISTS, so it reflects the table at query
        /// time and is never stored; logically deleted rows never appear.
        /// </summary>
        private const string SelectSql = "select d.*, case when exists (select 1 from EB_DISMENSIONALITY c where c.EB_PARENT_CODE = d.EB_ID and c.EB_ISDELETE = 0) then 1 else 0 end as HaveChild from EB_DISMENSIONALITY d where d.EB_ISDELETE = 0";

        /// <summary>
        /// where must start with " and " because SelectSql already ends in a where clause; an empty
        /// string returns every undeleted node.
        /// </summary>
        private static IList<EB_DISMENSIONALITY> Query(string where, List<dsParams> l_dp)
        {
            using (DataAccess da = new DataAccess())
            {
                return ConvertTable.ToList<EB_DISMENSIONALITY>(da.GetTable(SelectSql + where + " order by d.EB_LEVEL, d.EB_ID", l_dp));
            }
        }

        /// <summary>
        /// Every write passes the true flag with a node-missing message, the same pairing ChangePwd
        /// uses with its own message.
        /// </summary>
        private static bool Run(string sql, List<dsParams> l_dp)
        {
            using (DataAccess da = new DataAccess())
            {
                return da.TransRunQuery(new List<TransParams>() { new TransParams(sql, l_dp, true, "节点不存在") });
            }
        }

        public static IList<EB_DISMENSIONALITY> GetAllEBDismension()
        {
            return Query("", null);
        }

        public static IList<EB_DISMENSIONALITY> GetEBDismensionByParent(string parent)
        {
            return Query(" and d.EB_PARENT_CODE = ?", new List<dsParams>() { new dsParams("EB_PARENT_CODE", parent) });
        }

        public static IList<EB_DISMENSIONALITY> GetEBDismensionByLevel(decimal level)
        {
            return Query(" and d.EB_LEVEL = ?", new List<dsParams>() { new dsParams("EB_LEVEL", level) });
        }

        public static IList<EB_DISMENSIONALITY> GetEBDismensionByRootCode(string code)
        {
            return Query(" and d.EB_ROOT_CODE = ?", new List<dsParams>() { new dsParams("EB_ROOT_CODE", code) });
        }

        public static EB_DISMENSIONALITY GetEBDismensionByCode(string code)
        {
            // Returns null when the id is missing or the node is logically deleted, because
            // SelectSql filters EB_ISDELETE = 0.
            return Query(" and d.EB_ID = ?", new List<dsParams>() { new dsParams("EB_ID", code) }).FirstOrDefault();
        }

        /// <summary>
        /// 所有未删除节点用到的级别，从小到大
        /// </summary>
        public static IList<decimal> GetEBDismensionLevel()
        {
            using (DataAccess da = new DataAccess())
            {
                DataTable dt = da.GetTable("select distinct EB_LEVEL from EB_DISMENSIONALITY where EB_ISDELETE = 0 order by EB_LEVEL");
                // Convert.ToDecimal accepts whatever numeric type the driver returns for EB_LEVEL.
                return dt.AsEnumerable().Select(r => Convert.ToDecimal(r["EB_LEVEL"])).ToList();
            }
        }

        public static bool AddEBDismension(EB_DISMENSIONALITY model)
        {
            // One timestamp fills both the create and last-modify columns, so a new node shows
            // equal values.
            DateTime now = DateTime.Now;
            // EB_ISDELETE comes from the model rather than being forced to 0; a model with 1
            // inserts a node that no read here returns.
            return Run("insert into EB_DISMENSIONALITY (EB_ID, EB_DESC, EB_PARENT_CODE, EB_LEVEL, EB_CREATE_DATETIME, EB_LASTMODIFY_DATETIME, EB_LASTMODIFYBY, EB_CREATEBY, EB_ISDELETE, EB_CHILDREN_LABEL, EB_DELETEABLE, EB_ROOT_CODE) values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                new List<dsParams>()
                {
                    new dsParams("EB_ID", model.EB_ID), new dsParams("EB_DESC", model.EB_DESC), new dsParams("EB_PARENT_CODE", model.EB_PARENT_CODE),
                    new dsParams("EB_LEVEL", model.EB_LEVEL), new dsParams("EB_CREATE_DATETIME", now), new dsParams("EB_LASTMODIFY_DATETIME", now),
                    new dsParams("EB_LASTMODIFYBY", model.EB_LASTMODIFYBY), new dsParams("EB_CREATEBY", model.EB_CREATEBY), new dsParams("EB_ISDELETE", model.EB_ISDELETE),
                    new dsParams("EB_CHILDREN_LABEL", model.EB_CHILDREN_LABEL), new dsParams("EB_DELETEABLE", model.EB_DELETEABLE), new dsParams("EB_ROOT_CODE", model.EB_ROOT_CODE)
                });
        }

        public static bool UpdateEBDismension(EB_DISMENSIONALITY model)
        {
            // EB_CREATE_DATETIME, EB_CREATEBY and EB_ISDELETE are not in the set list, so this
            // method never changes them and cannot restore a deleted node.
            return Run("update EB_DISMENSIONALITY set EB_DESC = ?, EB_PARENT_CODE = ?, EB_LEVEL = ?, EB_LASTMODIFY_DATETIME = ?, EB_LASTMODIFYBY = ?, EB_CHILDREN_LABEL = ?, EB_DELETEABLE = ?, EB_ROOT_CODE = ? where EB_ID = ?",
                new List<dsParams>()
                {
                    new dsParams("EB_DESC", model.EB_DESC), new dsParams("EB_PARENT_CODE", model.EB_PARENT_CODE), new dsParams("EB_LEVEL", model.EB_LEVEL),
                    new dsParams("EB_LASTMODIFY_DATETIME", DateTime.Now), new dsParams("EB_LASTMODIFYBY", model.EB_LASTMODIFYBY), new dsParams("EB_CHILDREN_LABEL", model.EB_CHILDREN_LABEL),
                    new dsParams("EB_DELETEABLE", model.EB_DELETEABLE), new dsParams("EB_ROOT_CODE", model.EB_ROOT_CODE), new dsParams("EB_ID", model.EB_ID)
                });
        }

        /// <summary>
        /// 逻辑删除：EB_ISDELETE 置 1；有未删除的子节点时不删除，返回 false
        /// </summary>
        public static bool DeleteEBDismension(string code)
        {
            // Node A with one undeleted child B has HaveChild 1, so deleting A returns false until
            // B is deleted; if A is not found among undeleted rows, the check is skipped and the
            // update still runs.
            EB_DISMENSIONALITY node = GetEBDismensionByCode(code);
            if (node != null && node.HaveChild > 0)
            {
                return false;
            }
            return Run("update EB_DISMENSIONALITY set EB_ISDELETE = 1, EB_LASTMODIFY_DATETIME = ? where EB_ID = ?",
                new List<dsParams>() { new dsParams("EB_LASTMODIFY_DATETIME", DateTime.Now), new dsParams("EB_ID", code) });
        }
    }
}
