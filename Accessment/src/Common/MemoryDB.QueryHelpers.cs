/*
 * Helpers for in-memory queries over DataRow sets: sorting orders a parallel row sequence by one
 * column, and InArray turns a comma-separated string into a typed array. MemoryResult is the
 * serializable envelope that Query returns.
 */
using Model;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Common
{
    public partial class MemoryDB
    {
        #region 内存查询处理开始

        /// <summary>
        /// T must match the column's stored type because Field&lt;T&gt; casts each value, and
        /// sp.Type is not read. Any direction other than ASC sorts descending. The lambda captures
        /// sp, so sp.Field is read only when the query runs.
        /// </summary>
        public static ParallelQuery<DataRow> sorting<T>(ParallelQuery<DataRow> pa, SortParam sp)
        {
            OrderedParallelQuery<DataRow> q;
            if (sp.SortDirection == Direction.ASC)
            {
                q = pa.OrderBy(o => o.Field<T>(sp.Field));
            }
            else
            {
                q= pa.OrderByDescending(o => o.Field<T>(sp.Field));
            }
            return q.AsParallel();
        }

        public static T[] InArray<T>(string value, Func<string,T> DoConvert)
        { 
            // Nothing is trimmed or dropped: "3, 5,,8" gives "3", " 5", "" and "8", and each is
            // passed to DoConvert.
            string[] strs = value.Split(',');
            T[] result = new T[strs.Length];
            for (Int32 i = 0; i < strs.Length; i++)
            {
                result[i] = DoConvert(strs[i]);
            }
            return result;
        }

        #endregion
    }

    [DataContract]
    public class MemoryResult
    {
        [DataMember]
        public Int32 recordcount;
        [DataMember]
        public Int32 pagecount;
        [DataMember]
        public DataTable result;
        [DataMember]
        public String ErrorMsg;
    }
}
