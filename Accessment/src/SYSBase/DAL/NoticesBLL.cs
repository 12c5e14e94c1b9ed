/*
 * Writes notices and their recipient detail rows, sending each operation to
 * DataAccess.TransRunQuery as a single transaction. Create inserts the header with a parameterized
 * statement and adds generated inserts for the details. Update rewrites the header, then compares
 * stored details with the supplied list by EB_RECIPIENT, inserting new recipients and deleting
 * dropped ones. Delete marks headers with EB_ISDELETE = 1 and physically removes their details.
 * Each method first checks existence through Helper.Exists and rethrows any failure.
 */
using Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using SYSBase.Model;
using System.Data;
using System.Text;
using System.IO;





namespace SYSBase.DAL
{
    public class NoticesBLL
    {
        /// <summary>
        /// Both names are the Key of the pair Helper.GetTabelNameAndPK returns for the model type,
        /// resolved once when the class is first used; detailTableName feeds the raw SQL for detail
        /// rows below.
        /// </summary>
        private static String tableName = Common.Helper.GetTabelNameAndPK<EB_NOTICES>().Key;
        private static String detailTableName = Common.Helper.GetTabelNameAndPK<EB_NOTICES_DETAIL>().Key;
        /// <summary>
        ///  添加公告
        /// </summary>
        /// <param name="notices"></param>
        /// <param name="detailList"></param>
        /// <returns></returns>
        public static bool NoticesCreate(EB_NOTICES notices, List<EB_NOTICES_DETAIL> detailList)
        {
            try
            {
                // This check runs outside the transaction, before any statement is built.
                if (Helper.Exists<EB_NOTICES>(notices))
                {
                    throw new Exception("数据存在，请重新添加");
                }
                ArrayList arr = new ArrayList();
                List<TransParams> trans = new List<TransParams>();
                StringBuilder sb = new StringBuilder();
                // The placeholders are positional ?, so pList must be filled in exactly the order
                // of the column list.
                sb.Append(@"insert into EB_NOTICES( EB_NOTICES_CODE, 
                EB_TITLE,
                EB_PROMULGATOR,
                EB_TOP,
                EB_ISDELETE,
                EB_CREATE_DATETIME,
                EB_LASTMODIFY_DATETIME,
                EB_LASTMODIFYBY,
                EB_CREATEBY,
                EB_CONTENT
              ) VALUES ( ?, ?, ?, ?, ?,?,  ?, ?, ?, ? )");
                List<dsParams> pList = new List<dsParams>();
                // Null or empty text fields are stored as empty strings, while the remaining
                // fields are passed through unchanged.
                pList.Add(new dsParams("@EB_NOTICES_CODE", string.IsNullOrEmpty(notices.EB_NOTICES_CODE) ? string.Empty : notices.EB_NOTICES_CODE));
                pList.Add(new dsParams("@EB_TITLE", string.IsNullOrEmpty(notices.EB_TITLE) ? string.Empty : notices.EB_TITLE));
                pList.Add(new dsParams("@EB_PROMULGATOR", string.IsNullOrEmpty(notices.EB_PROMULGATOR) ? string.Empty : notices.EB_PROMULGATOR));
                pList.Add(new dsParams("@EB_TOP", notices.EB_TOP));
                pList.Add(new dsParams("@EB_ISDELETE", notices.EB_ISDELETE));
                // Both timestamps take the application server's clock at call time, not the
                // database's.
                pList.Add(new dsParams("@EB_CREATE_DATETIME", DateTime.Now));
                pList.Add(new dsParams("@EB_LASTMODIFY_DATETIME", DateTime.Now));
                pList.Add(new dsParams("@EB_LASTMODIFYBY", notices.EB_LASTMODIFYBY));
                pList.Add(new dsParams("@EB_CREATEBY", notices.EB_CREATEBY));
                pList.Add(new dsParams("@EB_CONTENT", notices.EB_CONTENT));
                 trans.Add(new TransParams(sb.ToString(), pList, false, "数据已在其它操作员处编辑，请刷新数据后重试"));

                // A null or empty detailList inserts only the header.
                if (detailList != null && detailList.Count > 0)
                {
                    arr.AddRange(Common.Public.OperationSQL<EB_NOTICES_DETAIL>(detailList, OperationEnum.Create));
                }

                foreach (string item in arr)
                {
                    trans.Add(new TransParams(item, null, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                }

                using (DataAccess dataAccess = new DataAccess())
                {
                    // The header insert is queued first and the detail inserts after it, so the
                    // header row exists before its details within the same transaction.
                    return dataAccess.TransRunQuery(trans, CommandType.Text);
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
        }


        public static bool NoticesUpdate(EB_NOTICES notices, List<EB_NOTICES_DETAIL> detailList)
        {
            try
            {
                // Update requires the notice to exist already, the mirror of the check in
                // NoticesCreate.
                if (!Helper.Exists<EB_NOTICES>(notices))
                {
                    throw new Exception("数据不存在");
                }
                using (DataAccess dataAccess = new DataAccess())
                {


                    ArrayList arr = new ArrayList();

                    List<TransParams> trans = new List<TransParams>();
                    StringBuilder sb = new StringBuilder();
                    // EB_NOTICES_CODE serves only as the key in the WHERE clause, and the creation
                    // columns are left untouched.
                    sb.Append(@"update EB_NOTICES set ");
                    sb.Append(" EB_TITLE = ? , ");
                    sb.Append(" EB_PROMULGATOR = ? , ");
                    sb.Append(" EB_TOP = ? , ");
                    sb.Append(" EB_ISDELETE = ? , ");
                    sb.Append(" EB_LASTMODIFY_DATETIME = ? , ");
                    sb.Append(" EB_LASTMODIFYBY=? , ");
                    sb.Append(" EB_CONTENT=?  ");
                    sb.Append(" where EB_NOTICES_CODE=?  ");
                    List<dsParams> pList = new List<dsParams>();
                    pList.Add(new dsParams("@EB_TITLE", string.IsNullOrEmpty(notices.EB_TITLE) ? string.Empty : notices.EB_TITLE));
                    pList.Add(new dsParams("@EB_PROMULGATOR", string.IsNullOrEmpty(notices.EB_PROMULGATOR) ? string.Empty : notices.EB_PROMULGATOR));
                    pList.Add(new dsParams("@EB_TOP", notices.EB_TOP));
                    pList.Add(new dsParams("@EB_ISDELETE", notices.EB_ISDELETE));
                    pList.Add(new dsParams("@EB_LASTMODIFY_DATETIME", DateTime.Now));
                    pList.Add(new dsParams("@EB_LASTMODIFYBY", notices.EB_LASTMODIFYBY));
                    pList.Add(new dsParams("@EB_CONTENT", notices.EB_CONTENT));
                    // The code is added last because its placeholder is the final one, in the
                    // WHERE clause.
                    pList.Add(new dsParams("@EB_NOTICES_CODE", notices.EB_NOTICES_CODE));
                    trans.Add(new TransParams( sb.ToString(), pList, false, "数据已在其它操作员处编辑，请刷新数据后重试"));



                    List<EB_NOTICES_DETAIL> insertList = new List<EB_NOTICES_DETAIL>();
                    List<EB_NOTICES_DETAIL> deleteList = new List<EB_NOTICES_DETAIL>();
                    // Single quotes are doubled before the code goes into the literal, and a null
                    // code becomes an empty string.
                    string sql = string.Format("select * from {0} where EB_NOTICES_CODE='{1}' ", detailTableName, (notices.EB_NOTICES_CODE ?? string.Empty).Replace("'", "''"));
                    // Stored details are read on the same connection before the transaction runs.
                    List<EB_NOTICES_DETAIL> ol1 = ConvertTable.ToList<EB_NOTICES_DETAIL>(dataAccess.GetTable(sql));

                    // Details are matched only on EB_RECIPIENT: stored {A,B} with supplied {B,C}
                    // deletes A, inserts C and leaves B untouched, so other changes to B's row are
                    // not written.
                    foreach (EB_NOTICES_DETAIL oldDetail in ol1)
                    {
                        // detailList must not be null here, unlike in NoticesCreate, or Where
                        // throws.
                        if (detailList.Where(o => o.EB_RECIPIENT == oldDetail.EB_RECIPIENT).ToList().Count == 0)
                        {
                            deleteList.Add(oldDetail);
                        }
                    }

                    foreach (var detail in detailList)
                    {
                        if (ol1.Where(o => o.EB_RECIPIENT == detail.EB_RECIPIENT).ToList().Count ==0)
                        {
                            insertList.Add(detail);
                        }
                    }
                    // Inserts are queued before deletes, and both come after the header update.
                    if (insertList.Count > 0)
                    {
                        arr.AddRange(Common.Public.OperationSQL(insertList, OperationEnum.Create));
                    }

                    if (deleteList.Count > 0)
                    {
                        arr.AddRange(Common.Public.OperationSQL(deleteList, OperationEnum.Delete));
                    }
                    foreach (string item in arr)
                    {
                        trans.Add(new TransParams(item, null, false, "数据已在其它操作员处编辑，请刷新数据后重试"))  ;
                    }
                    // The header update and all detail changes commit or fail together.
                    return dataAccess.TransRunQuery(trans, CommandType.Text);

                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Every notice is checked before any SQL is built, so one missing notice aborts the whole
        /// batch.
        /// </summary>
        public static bool NoticesDetele(IList<EB_NOTICES> list)
        {
            try
            {
                foreach (EB_NOTICES item in list)
                {
                    if (!Helper.Exists<EB_NOTICES>(item))
                    {
                        throw new Exception("数据不存在");
                    }
                }
                using (DataAccess dataAccess = new DataAccess())
                {
                    ArrayList arr = new ArrayList();

                    foreach (EB_NOTICES item in list)
                    {
                        // Headers are soft-deleted by setting the flag on the caller's objects, so
                        // the change stays visible to the caller after the call.
                        item.EB_ISDELETE = 1;
                        // Detail rows are removed outright, with quotes in the code doubled for
                        // the literal.
                        arr.Add(string.Format("delete from {0} where EB_NOTICES_CODE='{1}' ", detailTableName, (item.EB_NOTICES_CODE ?? string.Empty).Replace("'", "''")));
                    }
                    // The generated update statements persist the modified headers, including the
                    // new EB_ISDELETE value, after all detail deletes.
                    arr.AddRange(Common.Public.OperationSQL(list, OperationEnum.Update));

                    // This call takes the plain statement strings without parameters, unlike
                    // Create and Update.
                    return dataAccess.TransRunQuery(arr, CommandType.Text);

                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }




    }
}
