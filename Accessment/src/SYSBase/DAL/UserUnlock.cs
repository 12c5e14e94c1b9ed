/*
 * Reads, locks and unlocks user accounts in eb_userinfo by switching the str_islock column between
 * '1' and '0'. Each public method opens its own DataAccess in a using block and wraps every
 * caller-supplied code in da.parse before adding it to the SQL text. Any failure is rethrown as a
 * new Exception whose message starts with "SYS". UnlockUsersBySql runs VerifyUnlockUserList first,
 * then counts the matching locked rows before it issues the update, so a list that names no locked
 * user ends in an exception. No state is kept between calls.
 */
namespace SYSBase.DAL
{
    using Model;
    using SYSBase.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    /// <summary>
    /// Holds only static methods. SYSSQL sends its lock, unlock and locked-list calls here.
    /// </summary>
    public class UserUnlock
    {
        /// <summary>
        /// 获取所有被锁定用户的字典
        /// </summary>
        public static IList<UserInfo> GetUserOFLocking()
        {
            // The using block disposes the DataAccess both when the method returns and when the
            // catch rethrows.
            using (DataAccess da = new DataAccess())
            {
                #region  底层取数据
                try
                {
                    List<UserInfo> userInfos = new List<UserInfo>();
                    // The inner joins return a locked user once for each EB_USERROLE row. A user
                    // is left out if it has no role row, or if its str_department matches no eb_id
                    // in EB_DISMENSIONALITY.
                    DataTable tb = da.GetTable("select A.*,B.STR_ROLE_CODE,C.eb_desc from eb_userinfo A join EB_USERROLE B on A.STR_USER_CODE = B.STR_USER_CODE and A.str_islock='1' join EB_DISMENSIONALITY C on A.str_department=C.eb_id");
                    UserInfo info;
                    foreach (DataRow dr in tb.Rows)
                    {
                        info = new UserInfo();
                        #region//赋值
                        // Field<DateTime> and Field<decimal> throw on DBNull, so
                        // EB_CREATE_DATETIME, EB_LASTMODIFY_DATETIME and INT_LEVEL must be filled
                        // for every locked user. The entry, leave, notice and release dates are
                        // read as DateTime? and come back as null instead.
                        info.DatCreateDatetime = dr.Field<DateTime>("EB_CREATE_DATETIME");
                        info.DatLastmodifyDatetime = dr.Field<DateTime>("EB_LASTMODIFY_DATETIME");
                        info.EbBigDep = dr.Field<string>("EB_BIGDEPARTMENT");
                        info.EbIsdelete = dr.Field<string>("EB_ISDELETE");
                        info.IntLevel = dr.Field<decimal>("INT_LEVEL");
                        info.StrAddress = dr.Field<string>("STR_ADDRESS");
                        info.StrAddress2 = dr.Field<string>("STR_ADDRESS2");
                        info.StrDepartment = dr.Field<string>("STR_DEPARTMENT");
                        info.StrEmail = dr.Field<string>("STR_EMAIL");
                        info.StrEntryDate = dr.Field<DateTime?>("STR_ENTRY_DATE");
                        info.StrIdentityCard = dr.Field<string>("str_identiycard");
                        info.StrIsLock = dr.Field<string>("STR_ISLOCK");
                        info.StrIssueUser = dr.Field<string>("STR_ISSUE_USER");
                        info.StrLastmodifyby = dr.Field<string>("EB_LASTMODIFYBY");
                        info.StrLeaveDate = dr.Field<DateTime?>("STR_LEAVEDATE");
                        info.StrLoginName = dr.Field<string>("STR_LOGIN_NAME");
                        info.StrLoginPwd = dr.Field<string>("STR_LOGIN_PWD");
                        info.StrMallCode = dr.Field<string>("STR_MALL_CODE");
                        info.StrMaritalStatus = dr.Field<string>("STR_MARITIAL_STATUS");
                        info.StrMobilePhone = dr.Field<string>("STR_MOBILEPHONE");
                        // StrNickName receives the role code from the joined EB_USERROLE row, and
                        // StrText receives the department's eb_desc from EB_DISMENSIONALITY.
                        // Neither comes from an eb_userinfo column.
                        info.StrNickName = dr.Field<string>("STR_ROLE_CODE");
                        info.StrNoticeDate = dr.Field<DateTime?>("STR_NOTICE_DATE");
                        info.StrPhoneNo = dr.Field<string>("STR_PHNOENO");
                        info.StrReleaseDate = dr.Field<DateTime?>("STR_RELEASE_DATE");
                        info.StrSex = dr.Field<string>("STR_SEX");
                        info.StrStatus = dr.Field<string>("STR_STATUS");
                        info.StrText = dr.Field<string>("EB_DESC");
                        info.StrUserCode = dr.Field<string>("STR_USER_CODE");
                        info.StrZipCode = dr.Field<string>("STR_ZIP_CODE");
                        #endregion
                        // Roles are not loaded here, so every returned UserInfo has a null Roles.
                        info.Roles = null;
                        userInfos.Add(info);
                    }
                  
                    return userInfos;
                }
                catch (Exception e)
                {
                    // "SYS" is prefixed to the message. The new exception gets the caught
                    // exception's InnerException as its inner exception, not the caught exception
                    // itself.
                    throw new Exception("SYS" + e.Message, e.InnerException);
                }
            #endregion
            }
        }

        /// <summary>
        /// 根据编码锁定用户
        /// </summary>
        public static bool lockUsersBySql(string Usercode)
        {
            using (DataAccess da = new DataAccess())
            {
                try
                {
                    string updatestr = "";
                    // Nothing checks whether the code exists or is already locked. The method
                    // returns whatever RunQuery reports for this single-row update.
                    updatestr = "update eb_userinfo set str_islock='1' where str_user_code=" + da.parse(Usercode);

                    return da.RunQuery(updatestr);
                }
                catch (Exception e)
                {
                    throw new Exception("SYS" + e.Message, e.InnerException);
                }
            }
        }

        /// <summary>
        /// 根据编码解锁用户
        /// </summary>
        /// <param name="unlockUserList">编码集合</param>
        public static void UnlockUsersBySql(List<string> unlockUserList)
        {
            using (DataAccess da = new DataAccess())
            {
                try
                {
                    //验证传入列表
                    try
                    {
                        // A validation error first gets "SYS-" here and then another "SYS" from
                        // the outer catch. A list with a null entry therefore reaches the caller
                        // as "SYSSYS-员工编号不能为空".
                        VerifyUnlockUserList(unlockUserList);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("SYS-" + e.Message);
                    }

                    // sb holds the WHERE body that both statements share. Its leading space joins
                    // it to the trailing "where", and the parentheses keep str_islock='1' applying
                    // to every OR branch. For ["A","B"] it becomes " str_islock='1' and
                    // (str_user_code=<A> or str_user_code=<B> )", with each code in the form
                    // da.parse returns.
                    StringBuilder sb = new StringBuilder(" str_islock='1' and (");
                    string StrSql = "update eb_userinfo set str_islock='0' where";
                    string strSql2 = "select count(*) from eb_userinfo where";

                    for (int i = 0; i < unlockUserList.Count; i++)
                    {
                        // Only the first code is added without " or ", so the parenthesised list
                        // does not start with a dangling operator.
                        if (i.Equals(0))
                        {
                            sb.Append("str_user_code=" + da.parse(unlockUserList[i]));
                        }
                        else

                            sb.Append(" or str_user_code=" + da.parse(unlockUserList[i]));
                    }
                    sb.Append(" )");
                    //验证员工是否记录
                    if (int.Parse(da.GetStringValue(strSql2 + sb.ToString())).Equals(0))
                    {
                        // The count covers the whole list, so this exception is thrown only when
                        // none of the codes is locked. If only A of ["A","B"] is locked, the count
                        // is 1, A is unlocked and B is ignored without an error.
                        throw new Exception("SYS-员工编号不存在或没有被锁定");
                    }
                    //执行语句
                    da.RunQuery(StrSql + sb.ToString());

                }
                catch (Exception e)
                {
                    throw new Exception("SYS" + e.Message, e.InnerException);
                }
            }
        }

        /// <summary>
        /// 验证解锁员工列表
        /// </summary>
        /// <param name="unlockUserList">被解锁员工编码列表</param>
        private static void VerifyUnlockUserList(List<string> unlockUserList)
        {
            // A null list is rejected before the loop, so the loop and the later Count never see
            // null.
            if (unlockUserList == null)
            {
                throw new Exception("解锁员工列表不能为空");
            }
            foreach (string s in unlockUserList)
            {
                if (s == null)
                { throw new Exception("员工编号不能为空"); }
                // The accepted range is Length < 50: a 49-character code passes and a 50-character
                // code throws.
                if (!(s.Length < 50))
                {
                    throw new Exception("员工编号的位数应过长！");
                }

            }
        }

    }
}
