/*
 * Updates and deletes notice detail rows as a batch. Each call opens its own DataAccess, gets the
 * statement list from Common.Public.OperationSQL, and runs it through TransRunQuery in a single
 * transaction, so the whole list applies or none of it does, and the using block closes the
 * connection afterwards.
 */
using Runtime_Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace SYSBase.DAL
{
    public class NoticesDetailBLL
    {
        /// <summary>
        /// Taken once, at type initialization, from the Key of the pair returned for the model
        /// type.
        /// </summary>
        private static string tableName = Common.Helper.GetTabelNameAndPK<SYSBase.Model.EB_NOTICES_DETAIL>().Key;

        /// <summary>
        /// 更新公告详情
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool NoticesDetailUpdate(List<SYSBase.Model.EB_NOTICES_DETAIL> list)
        {
            try
            {
                // Every row is checked before any connection is opened; the first missing row
                // throws, and nothing is written.
                foreach (Model.EB_NOTICES_DETAIL model in list)
                {
                    if (!Common.Helper.Exists(model)) throw new Exception("数据不存在");
                }
                using (DataAccess db = new DataAccess())
                {
                    ArrayList sqlarray = Common.Public.OperationSQL(list, Common.OperationEnum.Update);
                    return db.TransRunQuery(sqlarray, CommandType.Text);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 删除公告详情
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool NoticesDetailDelete(List<SYSBase.Model.EB_NOTICES_DETAIL> list)
        {
            try
            {
                // No existence check here; TransRunQuery's ArrayList overload turns the row check
                // off, so deleting rows that are already gone does not fail.
                using (DataAccess db = new DataAccess())
                {
                    ArrayList sqlarray = Common.Public.OperationSQL(list, Common.OperationEnum.Delete);
                    return db.TransRunQuery(sqlarray, CommandType.Text);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
