/*
 * Writes a user's new password and modification time to EB_USERINFO as a single-statement
 * transaction.
 */
using System;
using System.Collections.Generic;
using SYSBase.Model;

namespace SYSBase.DAL
{
    /// <summary>
    /// 修改登录密码
    /// </summary>
    public static class ChangePwd
    {
        /// <summary>
        /// 把用户的 StrLoginPwd 写为新密码，用户不存在时抛出异常
        /// </summary>
        public static void ChangePwdBySql(UserInfo user)
        {
            List<TransParams> l_tp = new List<TransParams>();
            // The ? placeholders carry no names, so the parameter list follows their order; the
            // true flag and message go with the missing-user rule in the method's summary.
            l_tp.Add(new TransParams("update EB_USERINFO set STR_LOGIN_PWD = ?, EB_LASTMODIFY_DATETIME = ? where STR_USER_CODE = ?",
                new List<dsParams>() { new dsParams("STR_LOGIN_PWD", user.StrLoginPwd), new dsParams("EB_LASTMODIFY_DATETIME", DateTime.Now), new dsParams("STR_USER_CODE", user.StrUserCode) },
                true, "用户不存在"));
            using (DataAccess da = new DataAccess())
            {
                da.TransRunQuery(l_tp);
            }
        }
    }
}
