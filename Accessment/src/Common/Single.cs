/*
 * Builds SQL SELECT statements for a single table from lists of MemoryCondition filters, runs them
 * through DataAccess, and returns the rows together with paging counts in a MemoryResult. query
 * starts a "select * from" statement, optionally with the EB_ISDELETE filter, and passes it to
 * querySQL. querySQL appends the clause built by getwhere, can count the matching rows, adds the
 * sort and the paging call, fetches the table, then caps it to size. getwhere walks the conditions
 * and picks SQL text by value type, operator and And/Or logic, calling itself for nested
 * sub-conditions. The flag string, passed by ref, decides whether the clause opens with " where
 * (", with " and (" or with no prefix, and numeric normalizes the numbers used in Between and In
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Globalization;
using Common;

namespace Common
{
    /// <summary>
    /// 单表操作
    /// </summary>
    public class Single
    {   
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="tablename">表名</param>
        /// <param name="Condition">条件</param>
        /// <param name="size">查询数量</param>
        /// <param name="pagesize">每页显示条数</param>
        /// <param name="pageno">显示页数</param>
        /// <param name="isPager">是否分页</param>
        /// <param name="sp">排序</param>
        /// <param name="flag">是否删除</param>
        /// <param name="showtotal">是否显示总数</param>
        public static MemoryResult query(string tablename, IList<MemoryCondition> Condition, int? size, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null, string flag = null, bool showtotal = true)
        {
            // The base statement selects every column. tablename goes into the SQL text as given.
            string sql = "select * from " + tablename;

            // Only the exact string "false" adds the deletion filter. Because flag is still
            // non-empty and not "true", getwhere then opens its clause with " and (" so that it
            // joins this where. With flag null or empty, getwhere opens with " where (" instead.
            if (flag == "false") {
                sql += " where EB_ISDELETE = '0'";
            }
            // Every argument is forwarded unchanged, so query differs from querySQL only in
            // building the starting statement itself.
            return querySQL(sql, Condition, size, pagesize, pageno, isPager, sp, flag, showtotal);
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sql">原始sql语句</param>
        /// <param name="Condition">条件</param>
        /// <param name="size">查询数量</param>
        /// <param name="pagesize">每页显示条数</param>
        /// <param name="pageno">显示页数</param>
        /// <param name="isPager">是否分页</param>
        /// <param name="sp">排序</param>
        /// <param name="flag">是否删除</param>
        /// <param name="showtotal">是否显示总数</param>
        public static MemoryResult querySQL(string sql, IList<MemoryCondition> Condition, int? size, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null, string flag = null, bool showtotal = true)
        {
            // The result object is created before the DataAccess is opened, so it can be returned
            // with ErrorMsg set when a query step throws.
            MemoryResult mr = new MemoryResult();
            // One DataAccess serves the count, the paging rewrite and the fetch. The using
            // disposes it on the normal return and on the early return from the catch.
            using (DataAccess da = new DataAccess()) {
                // The where clause is built and appended before the try block. An exception from
                // getwhere, such as a bad cast or a missing Between bound, therefore propagates
                // out of querySQL instead of being stored in ErrorMsg.
                sql += getwhere(Condition, ref flag);
                try {
                    // The total is counted only when both showtotal and isPager are set. It is
                    // taken before the order by and the paging are added, so the count subquery
                    // wraps only the filtered statement.
                    if (showtotal && isPager) {
                        // GetStringValue returns the count as text. If that text is not an
                        // integer, int.Parse throws and the catch below reports the error.
                        mr.recordcount = int.Parse(da.GetStringValue("select count(1) from (" + sql + ")"));
                        // mr.recordcount / pagesize is integer division, so this is already the
                        // floor; for example, 205 / 100 gives 2, and the round-up happens further
                        // down. A pagesize of 0 throws DivideByZeroException here, which the catch
                        // turns into ErrorMsg.
                        mr.pagecount = (int)Math.Floor((double)(mr.recordcount / pagesize));
                    }

                    // A null sp leaves the row order to the database.
                    if (sp != null)
                    {
                        // An ascending sort adds no keyword, and any other direction appends "
                        // desc ". For example, Field NAME sorted descending gives " order by NAME
                        // desc ". sp.Field goes into the SQL text as given.
                        sql += " order by " + sp.Field + (sp.SortDirection == Direction.ASC ? "" : " desc ");
                    }

                    // Paging is applied after the sort has been appended, so datapagerSql receives
                    // the ordered statement along with pageno and pagesize.
                    if (isPager)
                        sql = da.datapagerSql(pageno, pagesize, sql, null);

                    // The final statement, which may be the paged one, is executed and its table
                    // stored in mr.result.
                    mr.result = da.GetTable(sql);
                    // The returned table is always named "Data" when the fetch succeeds.
                    mr.result.TableName = "Data";
                }
                catch (Exception e)
                {
                    // Any failure in counting, paging or fetching ends the call here with the
                    // exception message. Fields set before the failure, such as recordcount, keep
                    // their values.
                    mr.ErrorMsg = e.Message;
                    return mr;
                }
   
                // size is applied after the database call, to the table already fetched and, when
                // isPager is set, already paged.
                if (size != null)
                {
                    // The fetched table is replaced by the result of tools.DtSelectTop for the
                    // given size.
                    mr.result = tools.DtSelectTop((int)size, mr.result);
                    if (isPager)
                    {
                        // The total is capped at size and the page count recomputed. For example,
                        // 350 matches with size 120 and pagesize 50 give recordcount 120 and
                        // pagecount 120 / 50 = 2, which the step below raises to 3.
                        mr.recordcount = mr.recordcount > (int)size ? (int)size : mr.recordcount;
                        mr.pagecount = (int)Math.Floor((double)(mr.recordcount / pagesize));
                    }
                }

                if (isPager) {
                    // This rounds the floored page count up when a partial last page remains. For
                    // example, 205 records with pagesize 100 give pagecount 2, and 2 * 100 = 200 <
                    // 205 raises it to 3. An exact 200 stays at 2.
                    if(mr.pagecount*pagesize < mr.recordcount)
                        mr.pagecount+=1;
                }
            }

            return mr;
        }
        /// <summary>
        /// 获取条件
        /// </summary>
        public static string getwhere(IList<MemoryCondition> l_mc, ref string flag)
        {
            // Inside getwhere the DataAccess is used only for da.parse in the date branches. Each
            // recursive call for a sub-condition opens its own instance.
            using (DataAccess da = new DataAccess())
            {
                StringBuilder where = new StringBuilder();
                // A null list yields an empty string with no prefix, so the caller's statement
                // runs unfiltered, apart from any deletion filter already in it.
                if (l_mc == null)
                    return "";
                // flag chooses the opening. Null or empty gives " where (". "true" gives nothing,
                // which is used for nested groups whose parenthesis the caller opens. Any other
                // value gives " and (", for a statement that already has a where. The seed 1=1
                // gives every fragment, each starting with its own " and " or " or ", something to
                // follow.
                if (string.IsNullOrEmpty(flag))
                {
                    where.Append(" where (");
                }
                else if (flag != "true")
                {//有删除标志
                    where.Append(" and (");
                }
                where.Append("1=1");
                // Each condition adds one fragment in list order. A condition skipped by continue
                // adds nothing, and its subCondition is skipped with it, because continue jumps
                // past the sub-condition handling below.
                foreach (MemoryCondition mc in l_mc)
                {
                    // subwhere collects this condition's text and is appended to the clause after
                    // the sub-condition step, which may overwrite it.
                    string subwhere = "";
                    string f = mc.Field;
                    // Only the four listed types produce text. A condition of any other type can
                    // contribute only through its subCondition.
                    switch (mc.Type)
                    {
                        case MType.Mstring: {
                            // Convert.ToString turns null into an empty string, so both null and
                            // empty values are skipped. IsNull is the exception, because it needs
                            // no value.
                            if (string.IsNullOrEmpty(Convert.ToString(mc.value)) && mc.Operator != MOperator.IsNull)
                            {
                                continue;
                            }
                            string v = Convert.ToString(mc.value);
                            // Single quotes are doubled so that a value such as it's becomes it''s
                            // and stays inside one quoted literal. This runs before the split, so
                            // every In, Between and LikeIn part is escaped too.
                            if (v != null) v = v.Replace("'", "''");
                            // Splitting on commas always gives at least one part. Between reads
                            // the first two parts, and In, NotIn, LikeIn and NotLikeIn use every
                            // part. The remaining operators use the whole value, commas included.
                            string[] vs = v.Split(',');
                            //and or condition special deal
                            if(mc.Logic == MLogic.And)
                            {//只有and才运行
                            // In this branch every fragment starts with " and ", so it narrows the
                            // group. Operators outside this switch leave subwhere empty.
                            switch (mc.Operator)
			                {
                                case MOperator.Like:
                                    // The value is wrapped in % on both sides. For example, field
                                    // NAME with value ab gives " and NAME like '%ab%'".
                                    subwhere += " and " + f + " like '%" + v + "%'";
                                    break;
                                case MOperator.NotLike:
                                    subwhere += " and " + f + " not like '%" + v + "%'";
			                        break;
                                case MOperator.Equal:
                                    subwhere += " and " + f + "= '" + v + "'";
                                    break;
                                case MOperator.NotEqual:
                                    subwhere += " and " + f + "!= '" + v + "'";
			                        break;
                                case MOperator.LargeThan:
                                    // The string range operators quote the value like every other
                                    // string case, unlike the Mint and Mdouble branches, which
                                    // write bare numbers.
                                    subwhere += " and " + f + "> '" + v + "'";
			                        break;
                                case MOperator.LargeEqualThan:
                                    subwhere += " and " + f + " >= '" + v + "'";
			                        break;
                                case MOperator.LessThan:
                                    subwhere += " and " + f + " < '" + v + "'";
			                        break;
                                case MOperator.LessEqualThan:
                                    subwhere += " and " + f + " <= '" + v + "'";
			                        break;
                                case MOperator.Between:
                                    // The value must contain at least two comma-separated parts;
                                    // for example, "a,z" gives " and F between 'a' and 'z'". With
                                    // only one part, vs[1] throws IndexOutOfRangeException, which
                                    // escapes querySQL.
                                    subwhere += " and " + f + " between '" + vs[0] + "' and '" + vs[1] + "'";
			                        break;
                                case MOperator.IsNull:
                                    subwhere += " and " + f + " is null";
			                        break;
                                case MOperator.In:
                                    // Each part is quoted and followed by a comma. For example,
                                    // "a,b" builds " and F in ('a','b',", and the Remove below
                                    // turns it into " and F in ('a','b')".
                                    subwhere += " and " + f + " in (";
                                    foreach (string temp in vs)
                                    {
                                        subwhere += "'" + temp + "',";
                                    }
                                    // Because empty values were skipped earlier, at least one part
                                    // was written, so the character removed is always the trailing
                                    // comma.
                                    subwhere = subwhere.Remove(subwhere.Length - 1);
                                    subwhere += ")";
			                        break;
                                case MOperator.NotIn:
                                    subwhere += " and " + f + " not in (";
                                    foreach (string temp in vs)
                                    {
                                        subwhere += "'" + temp + "',";
                                    }
                                    subwhere = subwhere.Remove(subwhere.Length - 1);
                                    subwhere += ")";
			                        break;
                                case MOperator.LikeIn:
                                    if (vs.Length > 0)
                                    {
                                        // Each part is placed inside square brackets within the
                                        // like pattern, and the terms are joined with or inside
                                        // one parenthesis. For example, "a,b" gives " and (F like
                                        // '%[a]%' or F like '%[b]%')".
                                        StringBuilder subwherelike = new StringBuilder(" and (");
                                        foreach (string temp in vs)
                                        {
                                            subwherelike.Append(f + " like '%[" + temp + "]%' or ");
                                        }
                                        // Shortening by 4 drops the final " or " that the loop
                                        // left after the last term.
                                        subwherelike.Length = subwherelike.Length - 4;
                                        subwhere += subwherelike + ")";
                                    }
                                    break;
                                case MOperator.NotLikeIn:
                                    if (vs.Length > 0)
                                    {
                                        foreach (string temp in vs)
                                        {
                                            // Each part becomes its own and-joined not like term,
                                            // so a row must match none of the bracketed patterns.
                                            subwhere += " and " + f + " not like '%[" + temp + "]%' ";
                                        }
                                    }
                                    break;
			                }
                            }
                            else
                            {//or 特殊处理
                                // Any Logic value other than And lands here. The fragments have
                                // the same shapes as in the And branch but start with " or ".
                                switch (mc.Operator)
			                {
                                case MOperator.Like:
                                    subwhere += " or " + f + " like '%" + v + "%'";
                                    break;
                                case MOperator.NotLike:
                                    subwhere += " or " + f + " not like '%" + v + "%'";
			                        break;
                                case MOperator.Equal:
                                    subwhere += " or " + f + "= '" + v + "'";
                                    break;
                                case MOperator.NotEqual:
                                    subwhere += " or " + f + "!= '" + v + "'";
			                        break;
                                case MOperator.LargeThan:
                                    subwhere += " or " + f + "> '" + v + "'";
			                        break;
                                case MOperator.LargeEqualThan:
                                    subwhere += " or " + f + " >= '" + v + "'";
			                        break;
                                case MOperator.LessThan:
                                    subwhere += " or " + f + " < '" + v + "'";
			                        break;
                                case MOperator.LessEqualThan:
                                    subwhere += " or " + f + " <= '" + v + "'";
			                        break;
                                case MOperator.Between:
                                    subwhere += " or " + f + " between '" + vs[0] + "' and '" + vs[1] + "'";
			                        break;
                                case MOperator.IsNull:
                                    subwhere += " or " + f + " is null";
			                        break;
                                case MOperator.In:
                                    subwhere += " or " + f + " in (";
                                    foreach (string temp in vs)
                                    {
                                        subwhere += "'" + temp + "',";
                                    }
                                    subwhere = subwhere.Remove(subwhere.Length - 1);
                                    subwhere += ")";
			                        break;
                                case MOperator.NotIn:
                                    subwhere += " or " + f + " not in (";
                                    foreach (string temp in vs)
                                    {
                                        subwhere += "'" + temp + "',";
                                    }
                                    subwhere = subwhere.Remove(subwhere.Length - 1);
                                    subwhere += ")";
			                        break;
                                case MOperator.LikeIn:
                                    if (vs.Length > 0)
                                    {
                                        // The or-joined LikeIn group is wrapped in one
                                        // parenthesis, so it attaches to the preceding text as a
                                        // single or term.
                                        StringBuilder subwherelike = new StringBuilder(" or (");
                                        foreach (string temp in vs)
                                        {
                                            subwherelike.Append(f + " like '%[" + temp + "]%' or ");
                                        }
                                        subwherelike.Length = subwherelike.Length - 4;
                                        subwhere += subwherelike + ")";
                                    }
                                    break;
                                case MOperator.NotLikeIn:
                                    if (vs.Length > 0)
                                    {
                                        // Here the terms inside the parenthesis are joined with "
                                        // and", so the group holds only when no part matches.
                                        StringBuilder subwherelike = new StringBuilder(" or (");
                                        foreach (string temp in vs)
                                        {
                                            subwherelike.Append(f + " not like '%[" + temp + "]%' and");
                                        }
                                        // Shortening by 4 drops the " and" written after the last
                                        // term.
                                        subwherelike.Length = subwherelike.Length - 4;
                                        subwhere += subwherelike + ")";
                                    }
                                    break;
			                }
                            }
			            }
			                break;
                        // Integer conditions write bare numbers. Equal, NotEqual, Like, NotLike
                        // and the range operators read the value itself, while Between, In and
                        // NotIn read its comma-separated text.
                        case MType.Mint: {
                            // Only a null value is skipped. An empty string is not, unlike in the
                            // string branch.
                            if (mc.value == null && mc.Operator != MOperator.IsNull)
                            {
                                continue;
                            }
                            string v = Convert.ToString(mc.value);
                            // The split is used only by Between, In and NotIn. Those cases accept
                            // a string value, which the single-value cases below do not.
                            string[] vs = v.Split(',');
                            //and or condition special deal
                            if(mc.Logic == MLogic.And)
                            {//只有and才运行
                            switch (mc.Operator)
                        {
                            case MOperator.Equal:
                                // This is an unboxing cast, so the value must be a boxed Int32. A
                                // boxed long, short or string throws InvalidCastException, which
                                // propagates out of querySQL. For example, 3 gives " and F=3".
                                int calue = (int)mc.value;
                                subwhere += " and " + f + "=" + calue;
                                break;
                            case MOperator.NotEqual:
                                int cvalue = (int)mc.value;
                                subwhere += " and " + f + "!= " + cvalue;
                                break;
                            case MOperator.Like:
                                int evalue = (int)mc.value;
                                // For Like, the number is turned into a quoted pattern; for
                                // example, 12 gives " and F like '%12%'".
                                subwhere += " and " + f + " like '%" + evalue + "%'";
                                break;
                            case MOperator.NotLike:
                                int avalue = (int)mc.value;
                                subwhere += " and " + f + " not like '%" + avalue + "%'";
                                break;
                            case MOperator.LargeThan:
                                int ivalue = (int)mc.value;
                                subwhere += " and " + f + ">" + ivalue;
                                break;
                            case MOperator.LargeEqualThan:
                                int kvalue = (int)mc.value;
                                subwhere += " and " + f + " >=" + kvalue;
                                break;
                            case MOperator.LessThan:
                                int wvalue = (int)mc.value;
                                subwhere += " and " + f + " <" + wvalue;
                                break;
                            case MOperator.LessEqualThan:
                                int yvalue = (int)mc.value;
                                subwhere += " and " + f + " <=" + yvalue;
                                break;
                            case MOperator.Between:
                                // Both bounds go through numeric, so "1,10" gives " and F between
                                // 1 and 10". A non-numeric part throws FormatException, and a
                                // missing second part throws IndexOutOfRangeException.
                                subwhere += " and " + f + " between " + numeric(vs[0]) + " and " + numeric(vs[1]);
                                break;
                            case MOperator.IsNull:
                                subwhere += " and " + f + " is null";
                                break;
                            case MOperator.In:
                                // Each part is normalized by numeric and written unquoted. For
                                // example, "1, 2.5" gives " and F in (1,2.5)", since numeric
                                // allows surrounding spaces and does not require whole numbers.
                                subwhere += " and " + f + " in (";
                                foreach (string temp in vs)
                                {
                                    subwhere += numeric(temp) + ",";
                                }
                                subwhere = subwhere.Remove(subwhere.Length - 1);
                                subwhere += ")";
                                break;
                            case MOperator.NotIn:
                                subwhere += " and " + f + " not in (";
                                foreach (string temp in vs)
                                {
                                    subwhere += numeric(temp) + ",";
                                }
                                subwhere = subwhere.Remove(subwhere.Length - 1);
                                subwhere += ")";
                                break;
                        }
                            }
                            else
                            {//or 特殊处理
                                // This is the or version of the integer cases, with the same value
                                // rules: the unboxing cast for single values and numeric for
                                // Between and list parts.
                                switch (mc.Operator)
                                {
                                    case MOperator.Equal:
                                        int calue = (int)mc.value;
                                        subwhere += " or " + f + "=" + calue;
                                        break;
                                    case MOperator.NotEqual:
                                        int cvalue = (int)mc.value;
                                        subwhere += " or " + f + "!= " + cvalue;
                                        break;
                                    case MOperator.Like:
                                        int evalue = (int)mc.value;
                                        subwhere += " or " + f + " like '%" + evalue + "%'";
                                        break;
                                    case MOperator.NotLike:
                                        int avalue = (int)mc.value;
                                        subwhere += " or " + f + " not like '%" + avalue + "%'";
                                        break;
                                    case MOperator.LargeThan:
                                        int ivalue = (int)mc.value;
                                        subwhere += " or " + f + ">" + ivalue;
                                        break;
                                    case MOperator.LargeEqualThan:
                                        int kvalue = (int)mc.value;
                                        subwhere += " or " + f + " >=" + kvalue;
                                        break;
                                    case MOperator.LessThan:
                                        int wvalue = (int)mc.value;
                                        subwhere += " or " + f + " <" + wvalue;
                                        break;
                                    case MOperator.LessEqualThan:
                                        int yvalue = (int)mc.value;
                                        subwhere += " or " + f + " <=" + yvalue;
                                        break;
                                    case MOperator.Between:
                                        subwhere += " or " + f + " between " + numeric(vs[0]) + " and " + numeric(vs[1]);
                                        break;
                                    case MOperator.IsNull:
                                        subwhere += " or " + f + " is null";
                                        break;
                                    case MOperator.In:
                                        subwhere += " or " + f + " in (";
                                        foreach (string temp in vs)
                                        {
                                            subwhere += numeric(temp) + ",";
                                        }
                                        subwhere = subwhere.Remove(subwhere.Length - 1);
                                        subwhere += ")";
                                        break;
                                    case MOperator.NotIn:
                                        subwhere += " or " + f + " not in (";
                                        foreach (string temp in vs)
                                        {
                                            subwhere += numeric(temp) + ",";
                                        }
                                        subwhere = subwhere.Remove(subwhere.Length - 1);
                                        subwhere += ")";
                                        break;
                                }   
                            }
                        }
			                break;
                        // Date conditions pass every value through da.parse and insert its result
                        // without adding quotes. Convert.ToDateTime is used only where a day is
                        // added.
                        case MType.Mdatetime: {
						    // Only a null value is skipped here. An IsNull condition with no value
						    // still produces " is null".
						    if (mc.value == null && mc.Operator != MOperator.IsNull)
                            {
                                continue;
                            }
                            string v = Convert.ToString(mc.value);
                            string[] vs = v.Split(',');
                            if(mc.Logic == MLogic.And)
                            {//只有and才运行
                            switch (mc.Operator)
                        {
                            case MOperator.Equal:
                                // Equal becomes a one-day range from the value up to, but not
                                // including, the same moment one day later. A midnight value
                                // therefore matches that whole calendar day.
                                subwhere += " and " + f + " >= " + da.parse(mc.value.ToString()) + " and " + f + " <" + da.parse(Convert.ToDateTime(mc.value).AddDays(1).ToString());
                                break;
                            case MOperator.NotEqual:
                                // NotEqual is the complement of the Equal range, parenthesized so
                                // that its inner or stays inside this term.
                                subwhere += " and (" + f + " < " + da.parse(mc.value.ToString()) + " or " + f + " >=" + da.parse(Convert.ToDateTime(mc.value).AddDays(1).ToString()) + ")";
                                break;
                            case MOperator.Like:
                                // For Like and NotLike, the parsed value is used as the pattern
                                // itself, and no % wildcards are added here.
                                subwhere += " and " + f + " like " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.NotLike:
                                subwhere += " and " + f + " not like " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LargeThan:
                                subwhere += " and " + f + " > " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LargeEqualThan:
                                subwhere += " and " + f + " >= " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LessThan:
                                subwhere += " and " + f + " < " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LessEqualThan:
                                subwhere += " and " + f + " <= " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.Between:
                                // The upper bound is moved one day later before parsing, so rows
                                // on the second date are included. vs[1] must convert with
                                // Convert.ToDateTime, or FormatException is thrown.
                                subwhere += " and " + f + " between " + da.parse(vs[0]) + " and " + da.parse(Convert.ToDateTime(vs[1]).AddDays(1).ToString());
                                break;
                            case MOperator.IsNull:
                                subwhere += " and " + f + " is null";
                                break;
                            case MOperator.In:
                                // The seed 1=0 lets every part be added as " or F like ...", and
                                // the whole list sits in one parenthesis. With a single part, the
                                // group reduces to that one like term.
                                subwhere += " and (1=0";
                                foreach (string temp in vs)
                                {
                                    subwhere += " or " + f + " like " + da.parse(temp);
                                }
                                subwhere += ")";
                                break;
                            case MOperator.NotIn:
                                // Each part becomes a separate and-joined not like term, so a row
                                // must match none of them.
                                foreach (string temp in vs)
                                {
                                    subwhere += " and " + f + " not like " + da.parse(temp);
                                }
                                break;
                        }
                            }
                            else
                            {//or 特殊处理
                                // In the or branch, Equal and NotEqual compare directly with = and
                                // != instead of using the one-day range. Between uses both parts
                                // as given, without the extra day.
                                switch (mc.Operator)
                        {
                            case MOperator.Equal:
                                subwhere += " or " + f + "=" + da.parse(mc.value.ToString());
                                break;
                            case MOperator.NotEqual:
                                subwhere += " or " + f + "!= " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.Like:
                                subwhere += " or " + f + " like " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.NotLike:
                                subwhere += " or " + f + " not like " + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LargeThan:
                                subwhere += " or " + f + ">" + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LargeEqualThan:
                                subwhere += " or " + f + " >=" + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LessThan:
                                subwhere += " or " + f + " <" + da.parse(mc.value.ToString());
                                break;
                            case MOperator.LessEqualThan:
                                subwhere += " or " + f + " <=" + da.parse(mc.value.ToString());
                                break;
                            case MOperator.Between:
                                subwhere += " or " + f + " between " + da.parse(vs[0]) + " and " + da.parse(vs[1]);
                                break;
                            case MOperator.IsNull:
                                subwhere += " or " + f + " is null";
                                break;
                            case MOperator.In:
                                // Each part is added as its own " or F like" term with no
                                // enclosing parenthesis. NotIn does the same with not like.
                                foreach (string temp in vs)
                                {
                                    subwhere += " or " + f + " like " + da.parse(temp);
                                }
                                break;
                            case MOperator.NotIn:
                                foreach (string temp in vs)
                                {
                                    subwhere += " or " + f + " not like " + da.parse(temp);
                                }
                                break;
                        }
                            }
			            }
			                break;
                        case MType.Mdouble:
                            {
                                // Only a null value is skipped. Other values go on to the
                                // conversion below.
                                if (mc.value == null && mc.Operator != MOperator.IsNull)
                                {
                                    continue;
                                }
                                string v = Convert.ToString(mc.value);
                                string[] vs = v.Split(',');
                                if(mc.Logic == MLogic.And)
                                {//只有and才运
                                switch (mc.Operator)
                                {
                                    case MOperator.Equal:
                                        double dvalue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + "=" + dvalue;
                                        break;
                                    case MOperator.NotEqual:
                                        double ivlaue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + "!=" + ivlaue;
                                        break;
                                    case MOperator.Like:
                                        double yvalue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + " like '%" + yvalue + "%'";
                                        break;
                                    case MOperator.NotLike:
                                        double wvalue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + " not like '%" + wvalue + "%'";
                                        break;
                                    case MOperator.LargeThan:
                                        double avlaue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + ">" + avlaue;
                                        break;
                                    case MOperator.LargeEqualThan:
                                        double nvalue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + " >=" + nvalue;
                                        break;
                                    case MOperator.LessThan:
                                        double bvalue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + " <" + bvalue;
                                        break;
                                    case MOperator.LessEqualThan:
                                        double mvalue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + " <=" + mvalue;
                                        break;
                                    case MOperator.Between:
                                        // Both bounds go through numeric, so "0.5,2" gives " and F
                                        // between 0.5 and 2". A missing or non-numeric part
                                        // throws.
                                        subwhere += " and " + f + " between " + numeric(vs[0]) + " and " + numeric(vs[1]);
                                        break;
                                    case MOperator.IsNull:
                                        subwhere += " and " + f + " is null";
                                        break;
                                    case MOperator.In:
                                        double xvalue = Convert.ToDouble(mc.value);
                                        subwhere += " and " + f + " in (";
                                        foreach (string temp in vs)
                                        {
                                            subwhere += numeric(temp) + ",";
                                        }
                                        subwhere = subwhere.Remove(subwhere.Length - 1);
                                        subwhere += ")";
                                        break;
                                    case MOperator.NotIn:
                                        // The list parts are normalized by numeric and written
                                        // unquoted, as in the integer branch.
                                        subwhere += " and " + f + " not in (";
                                        foreach (string temp in vs)
                                        {
                                            subwhere += numeric(temp) + ",";
                                        }
                                        subwhere = subwhere.Remove(subwhere.Length - 1);
                                        subwhere += ")";
                                        break;
                                }
                                }
                                else
                                {//or 特殊处理
                                    // This is the or version of the decimal cases, with the same
                                    // conversions.
                                    switch (mc.Operator)
                                {
                                    case MOperator.Equal:
                                        double dvalue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + "=" + dvalue;
                                        break;
                                    case MOperator.NotEqual:
                                        double ivlaue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + "!=" + ivlaue;
                                        break;
                                    case MOperator.Like:
                                        double yvalue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + " like '%" + yvalue + "%'";
                                        break;
                                    case MOperator.NotLike:
                                        double wvalue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + " not like '%" + wvalue + "%'";
                                        break;
                                    case MOperator.LargeThan:
                                        double avlaue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + ">" + avlaue;
                                        break;
                                    case MOperator.LargeEqualThan:
                                        double nvalue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + " >=" + nvalue;
                                        break;
                                    case MOperator.LessThan:
                                        double bvalue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + " <" + bvalue;
                                        break;
                                    case MOperator.LessEqualThan:
                                        double mvalue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + " <=" + mvalue;
                                        break;
                                    case MOperator.Between:
                                        subwhere += " or " + f + " between " + numeric(vs[0]) + " and " + numeric(vs[1]);
                                        break;
                                    case MOperator.IsNull:
                                        subwhere += " or " + f + " is null";
                                        break;
                                    case MOperator.In:
                                        double xvalue = Convert.ToDouble(mc.value);
                                        subwhere += " or " + f + " in (";
                                        foreach (string temp in vs)
                                        {
                                            subwhere += numeric(temp) + ",";
                                        }
                                        subwhere = subwhere.Remove(subwhere.Length - 1);
                                        subwhere += ")";
                                        break;
                                    case MOperator.NotIn:
                                        subwhere += " or " + f + " not in (";
                                        foreach (string temp in vs)
                                        {
                                            subwhere += numeric(temp) + ",";
                                        }
                                        subwhere = subwhere.Remove(subwhere.Length - 1);
                                        subwhere += ")";
                                        break;
                                }
                                }
			            }
			                break;
                    }
                    // Sub-conditions are handled after the value switch for every condition that
                    // was not skipped by continue.
                    if (mc.subCondition != null)
                    {

                        // An empty sub-list leaves this condition's own fragment unchanged.
                        if (mc.subCondition.l_Condition.Count > 0) {
                            // Setting flag to "true" makes the recursive call emit no prefix,
                            // because the parenthesis is opened here. Since flag is passed by ref,
                            // the caller's variable is also left as "true".
                            flag = "true";
                            if(mc.subCondition.toParentLogic == MLogic.And){
                                // The nested clause returns "1=1 ...)" including its closing
                                // parenthesis, which closes the one opened here. For example,
                                // sub-conditions [A Equal x] give " and (1=1 and A= 'x')".
                                // Assigning to subwhere discards any fragment the switch built for
                                // this condition itself.
                                subwhere = " and (" + getwhere(mc.subCondition.l_Condition, ref flag);
                            }
                            // A toParentLogic that is neither And nor Or keeps the condition's own
                            // fragment and drops the sub-list.
                            if (mc.subCondition.toParentLogic == MLogic.Or)
                            {
                                subwhere = " or (" + getwhere(mc.subCondition.l_Condition, ref flag);
                            }

                        }
                    }

                    where.Append(subwhere);
                }
                where.Append(")");
                // The closing parenthesis balances the " where (" or " and (" prefix, or, in a
                // nested call, the parenthesis the caller opened. For example, with flag null,
                // [NAME Like ab (string), AGE Equal 3 (int)] gives " where (1=1 and NAME like
                // '%ab%' and AGE=3)".
                return where.ToString();
            }
        }

        /// <summary>
        /// numeric parses the text with invariant culture and NumberStyles.Float, which allows
        /// surrounding spaces, a sign, a decimal point and an exponent. It then rewrites the number
        /// in invariant form, so " -3.10 " becomes "-3.10", because decimal keeps trailing zeros.
        /// Text that is not a number throws FormatException, and a number outside decimal's range
        /// throws OverflowException.
        /// </summary>
        private static string numeric(string s)
        {
            return decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }

}
