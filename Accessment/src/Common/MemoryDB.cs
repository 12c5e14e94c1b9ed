/*
 * Runs filtered, sorted and paged queries over DataRow sets kept in HttpRuntime.Cache under a
 * string key. Callers describe filters as MemoryCondition entries, which makeexp turns into an
 * expression that is compiled and applied with Where. biuldexp adds the filter and an optional
 * typed sort, and query pages that sequence into a MemoryResult. The generic query projects one
 * column of the filtered rows into a typed list. All three query methods throw if nothing is
 * cached under the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Linq.Expressions;
using System.Data;

namespace Common
{
    /// <summary>
    /// 自定义条件传递 
    /// </summary>
    public class MemoryCondition
    {
        public string ColumnName { set; get; }
        public string Value { set; get; }
        /// <summary>
        /// >,<,like,=等自定义
        /// </summary>
        public string Operation { set; get; }
        /// <summary>
        /// the param is and ,or 
        /// </summary>
        public BoolAndOr BoolAndOr { set; get; }
    }

    /// <summary>
    /// 内存缓存查询
    /// </summary>
    public partial class MemoryDB: IDisposable
    {
        public void Dispose()
        {
        }

        /// <summary>
        /// 内存缓存查询 支持分页。如果不分页查询的时候pagesize传null 才可以查出全部数据
        /// </summary>
        /// <param name="key">缓存名称key</param>
        /// <param name="Condition">查询条件</param>
        /// <param name="pagesize">每页显示条数</param>
        /// <returns>返回数据结果和总页数</returns>
        public static MemoryResult query(string key, IList<MemoryCondition> Condition, int? pagesize = null, int pageno = 0, SortParam sp = null)
        {
            // This empty table named "memory" is the result when the requested page starts past
            // the last record.
            MemoryResult result = new MemoryResult();
            result.result = new DataTable();
            result.result.TableName = "memory";
            ParallelQuery<DataRow> re = biuldexp(key, Condition, sp);
            // Count runs the parallel filter and sort once, and reading the rows below runs them
            // again, because the sequence is never materialized.
            result.recordcount = re.Count();
            if (pagesize != null)
            {
                // Ceiling division: 23 records with pagesize 10 give 2 + 1 = 3 pages, while 20
                // records give exactly 2.
                result.pagecount = result.recordcount / pagesize.Value + ((result.recordcount % pagesize) == 0 ? 0 : 1);

                //大于总条数的时候不分页查询。
                if (pagesize * (pageno - 1) < result.recordcount)
                {
                    // pageno counts from 1, so with pagesize 10, page 3 skips 20 rows and takes
                    // the remaining 3 of 23. Page 4 fails the check above and keeps the empty
                    // table.
                    result.result = re.Skip(pagesize.Value * (pageno - 1)).Take<DataRow>(pagesize.Value).CopyToDataTable<DataRow>();
                }
            }
            else
            {
                // CopyToDataTable throws when no row matches, so an unpaged query with no hits
                // keeps the empty table created above.
                result.result = re.Any() ? re.CopyToDataTable<DataRow>() : result.result;
            }
            // CopyToDataTable builds a new table, so the name is set again here to keep it
            // "memory" in every branch.
            result.result.TableName = "memory";
            return result;
        }


        /// <summary>
        /// 查询内存缓存返回一列值集合列表。
        /// </summary>
        /// <param name="key">缓存名称key</param>
        /// <param name="Codition">查询条件 </param>
        /// <param name="columnname">返回值列名 </param>
        /// <returns>一列数据集合</returns>
        public static List<T> query<T>(string key, IList<MemoryCondition> Codition, string columnname)
        {
            List<T> result = new List<T>();
            if (HttpRuntime.Cache[key] == null)
            {
                throw new Exception("数据为空，未加载内存缓存!");
            }
            // The (T) cast unboxes, so T must match the column's stored type exactly, for example
            // int for an Int32 column. A mismatch or a DBNull value throws InvalidCastException.
            result = (HttpRuntime.Cache[key] as ParallelQuery<DataRow>).Where(makeexp(Codition).Compile()).Select(c => { return (T)c[columnname]; }).ToList();
            return result;
        }

        /// <summary>
        /// 获取组织好的数据 带排序
        /// </summary>
        /// <param name="key"></param>
        /// <param name="l_mc"></param>
        /// <returns></returns>
        public static ParallelQuery<DataRow> biuldexp(string key, IList<MemoryCondition> l_mc, SortParam sp = null)
        {
            if (HttpRuntime.Cache[key] == null)
            {
                throw new Exception("数据为空，未加载内存缓存!");
            }

            // The cached item must be a ParallelQuery<DataRow>. Filtering stays lazy and parallel
            // until a caller enumerates the result.
            ParallelQuery<DataRow> p2 = (HttpRuntime.Cache[key] as ParallelQuery<DataRow>).Where(makeexp(l_mc).Compile());

            #region 排序
            if (sp != null)
            {
                // Each MType picks the key type passed to sorting, and date columns sort as
                // nullable DateTime. A type without a case leaves the order unchanged.
                switch (sp.Type)
                {
                    case MType.Mstring:
                        p2 = sorting<string>(p2, sp);
                        break;
                    case MType.Mint:
                        p2 = sorting<int>(p2, sp);
                        break;
                    case MType.Mdatetime:
                        p2 = sorting<DateTime?>(p2, sp);
                        break;
                    case MType.Mdouble:
                        p2 = sorting<double>(p2, sp);
                        break;
                }
            }
            #endregion
            return p2;
        }
    }
}
