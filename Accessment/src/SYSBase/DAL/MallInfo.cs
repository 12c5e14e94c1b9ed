/*
 * Applies a list of XF_BSMALLID changes of one OperationEnum kind: Public.OperationSQL turns the
 * list into SQL, and DataAccess.TransRunQuery runs it.
 */
using System;
using System.Collections.Generic;
using SYSBase.Model;
using System.Data;
using Common;
using Model;



namespace SYSBase.DAL
{
    public  class MallInfo
    {
        /// <summary>
        /// 新增
        /// </summary>
        public static bool MallEdit(List<XF_BSMALLID> obj, OperationEnum OperationType)
        {

            try
            {

                // A null or empty list returns false without opening a DataAccess.
                if (obj != null && obj.Count > 0)
                {
                    using (DataAccess Dba = new DataAccess())
                    {
                        return Dba.TransRunQuery(Public.OperationSQL(obj, OperationType), CommandType.Text);
                    }

                }
                else
                {
                  
                    return false;
                }

            }
            catch (Exception ex)
            {

                // The rethrown exception keeps only the message, with an "SYS-" prefix.
                throw new Exception("SYS-" + ex.Message);
            }

        }
    }
}
