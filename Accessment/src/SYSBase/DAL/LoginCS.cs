/*
 * Signs a user in by reading EB_USERINFO for a matching code and password, then builds a UserInfo
 * with its first role and that role's permits. It also stores comma-separated user lists for the
 * same, sibling, ancestor and descendant roles, per-permit data-rule conditions and the user's
 * default search conditions. The hierarchy SQL is chosen by da.DBType. Encrypt separately turns a
 * string into lowercase hex from an MD5 digest; loginBySql does not call it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SYSBase.Model;
using System.Data;
using System.Security.Cryptography;
using Common;
using System.Net.NetworkInformation;

namespace SYSBase.DAL
{
    public static class Logincs
    {
        /// <summary>
        /// 登入逻辑
        /// </summary>
        /// <param name="usercode">用户账号</param>
        /// <param name="pwd">用户密码</param>
        /// <returns>UserInfo实体</returns>
        public static UserInfo loginBySql(string usercode, string pwd)
        {
            // One DataAccess serves every query below and is disposed when the method returns a
            // user, returns null or throws.
            using (DataAccess da = new DataAccess())
            {
                try
                {
                    // The password is compared exactly as passed in, and both values go through
                    // da.parse before being spliced into the SQL; if several rows match, only the
                    // first is read.
                    string sql = string.Format(@"SELECT * FROM EB_USERINFO WHERE STR_USER_CODE={0} AND STR_LOGIN_PWD={1}", da.parse(usercode), da.parse(pwd));
                    DataTable dtUser = da.GetTable(sql, null, null, CommandType.Text);
                    // A failed match yields null rather than an exception, so callers must test
                    // for null.
                    if (dtUser.Rows.Count == 0) return null;

                    //获取角色
                    DataTable dtrole = da.GetTable($@"SELECT * FROM EB_ROLEINFO WHERE STR_ROLE_CODE IN (SELECT STR_ROLE_CODE FROM EB_USERROLE WHERE STR_USER_CODE ={da.parse(usercode)})", null, null, CommandType.Text);

                    //根据角色获取权限
                    string sqlPermit = ""; DataTable dtPermit = new DataTable();
                    // Only the first role row feeds the permit query; with no role, dtPermit stays
                    // empty and the permit loop runs zero times.
                    if (dtrole.Rows.Count > 0)
                    {
                        sqlPermit = $@"SELECT P.* FROM  EB_PERMITINFO P JOIN EB_ROLEPERMIT R ON P.STR_PERMIT_CODE=R.STR_PERMIT_CODE WHERE R.STR_ROLE_CODE={da.parse(dtrole.Rows[0]["STR_ROLE_CODE"].ToString())}";
                        dtPermit = da.GetTable(sqlPermit, null, null, CommandType.Text);
                    }

                    UserInfo user = new UserInfo();
                    // ToString turns a DBNull into an empty string, and DateTime.Parse then throws
                    // FormatException; the nullable date columns use Field<DateTime?>, which maps
                    // DBNull to null instead.
                    user.DatCreateDatetime = DateTime.Parse(dtUser.Rows[0]["EB_CREATE_DATETIME"].ToString());
                    user.DatLastmodifyDatetime = DateTime.Parse(dtUser.Rows[0]["EB_LASTMODIFY_DATETIME"].ToString());
                    user.EbBigDep = dtUser.Rows[0]["EB_BIGDEPARTMENT"].ToString();
                    user.EbIsdelete = dtUser.Rows[0]["EB_ISDELETE"].ToString();
                    user.IntLevel = Convert.ToDecimal(dtUser.Rows[0]["INT_LEVEL"]);
                    user.StrAddress = dtUser.Rows[0]["STR_ADDRESS"].ToString();
                    user.StrAddress2 = dtUser.Rows[0]["STR_ADDRESS2"].ToString();
                    user.StrDepartment = dtUser.Rows[0]["STR_DEPARTMENT"].ToString();
                    user.StrEmail = dtUser.Rows[0]["STR_EMAIL"].ToString();
                    user.StrEntryDate = dtUser.Rows[0].Field<DateTime?>("STR_ENTRY_DATE");
                    user.StrIdentityCard = dtUser.Rows[0]["STR_IDENTIYCARD"].ToString();
                    user.StrIsLock = dtUser.Rows[0]["STR_ISLOCK"].ToString();
                    user.StrIssueUser = dtUser.Rows[0]["STR_ISSUE_USER"].ToString();
                    user.StrLastmodifyby = dtUser.Rows[0]["EB_LASTMODIFYBY"].ToString();
                    user.StrLeaveDate = dtUser.Rows[0].Field<DateTime?>("STR_LEAVEDATE");
                    user.StrLoginName = dtUser.Rows[0]["STR_LOGIN_NAME"].ToString();
                    user.StrLoginPwd = dtUser.Rows[0]["STR_LOGIN_PWD"].ToString();
                    user.StrMallCode = dtUser.Rows[0]["STR_MALL_CODE"].ToString();
                    user.StrMaritalStatus = dtUser.Rows[0]["STR_MARITIAL_STATUS"].ToString();
                    user.StrMobilePhone = dtUser.Rows[0]["STR_MOBILEPHONE"].ToString();
                    user.StrNoticeDate = dtUser.Rows[0].Field<DateTime?>("STR_NOTICE_DATE");
                    user.StrPhoneNo = dtUser.Rows[0]["STR_PHNOENO"].ToString();
                    user.StrReleaseDate = dtUser.Rows[0].Field<DateTime?>("STR_RELEASE_DATE");
                    user.StrSex = dtUser.Rows[0]["STR_SEX"].ToString();
                    user.StrStatus = dtUser.Rows[0]["STR_STATUS"].ToString();
                    user.StrText = dtUser.Rows[0]["STR_TEXT"].ToString();
                    user.StrUserCode = dtUser.Rows[0]["STR_USER_CODE"].ToString();
                    user.StrZipCode = dtUser.Rows[0]["STR_ZIP_CODE"].ToString();
                    user.EbDataPermit = dtUser.Rows[0]["EB_DATAPERMIT"].ToString();
               
                    List<PermitInfo> lstPermit = new List<PermitInfo>();
                    foreach (DataRow item in dtPermit.Rows)
                    {
                        PermitInfo permit = new PermitInfo();
                        permit.DatCreateDatetime = DateTime.Parse(item["EB_CREATE_DATETIME"].ToString());
                        permit.DatLastmodifyDatetime = DateTime.Parse(item["EB_LASTMODIFY_DATETIME"].ToString());
                        permit.EbIcon = item["EB_ICON"].ToString();
                        permit.EbIsdelete = item["EB_ISDELETE"].ToString();
                        permit.EbUrl = item["EB_URL"].ToString();
                        permit.IntNodeLevel = Convert.ToInt32(item["INT_NODELEVEL"].ToString());
                        permit.StrDesc = item["STR_DESC"].ToString();
                        permit.StrLastmodifyby = item["EB_LASTMODIFYBY"].ToString();
                        permit.StrModuleCode = item["STR_MODULE_CODE"].ToString();
                        // An empty string and a DBNull (which Field<string> returns as null) both
                        // end up as a null parent code.
                        permit.StrParentCode = item.Field<string>("STR_PARENTCODE") == "" ? null : item.Field<string>("STR_PARENTCODE");
                        permit.StrPermitCode = item["STR_PERMIT_CODE"].ToString();
                        lstPermit.Add(permit);
                    }


                    List<RoleInfo> lstRole = new List<RoleInfo>();
                    // At most one RoleInfo is built, from the same first role row used for the
                    // permit query, and it carries the whole permit list.
                    if (dtrole.Rows.Count > 0)
                    {
                        lstRole.Add(new RoleInfo
                        {
                            DatCreateDatetime = DateTime.Parse(dtrole.Rows[0]["EB_CREATE_DATETIME"].ToString()),
                            EbIsdelete = dtrole.Rows[0]["EB_ISDELETE"].ToString(),
                            Permits = lstPermit,
                            DatLastmodifyDatetime = DateTime.Parse(dtrole.Rows[0]["EB_LASTMODIFY_DATETIME"].ToString()),
                            StrDesc = dtrole.Rows[0]["STR_DESC"].ToString(),
                            StrLastmodifyby = dtrole.Rows[0]["EB_LASTMODIFYBY"].ToString(),
                            StrMallCode = dtrole.Rows[0]["STR_MALL_CODE"].ToString(),
                            StrParentCode = dtrole.Rows[0]["STR_PARENTCODE"].ToString(),
                            StrRoleCode = dtrole.Rows[0]["STR_ROLE_CODE"].ToString()
                        });


                    }
                    #region 角色用户信息

                    user.Roles = lstRole;
                    user.Ext_Info.Add("CurrentUser", user.StrUserCode);
                    // Role-based user lists and data-permit rules load only when a role exists;
                    // otherwise CurrentUser is the only Ext_Info entry added here.
                    if (user.Roles.Count > 0)
                    {
                        // Comma-joined codes of every user holding the same role, the current user
                        // included; e.g. users u1 and u2 give "u1,u2".
                        user.Ext_Info.Add("CurrentRole", string.Join(",", da.GetTable(@"select str_user_code from eb_userrole where Str_Role_Code=" + da.parse(user.Roles[0].StrRoleCode), null, null, CommandType.Text).AsEnumerable().Select(a => a.Field<string>("str_user_code"))));
                        // Users of every role sharing this role's parent. A DBNull parent reads as
                        // "" through ToString, which switches the SQL to 'is null', so top-level
                        // roles group together instead of matching nothing.
                        user.Ext_Info.Add("SameRole", string.Join(",", da.GetTable(@"select str_user_code from eb_userrole where Str_Role_Code in (select str_role_code from eb_roleinfo where Str_Parentcode" + (string.IsNullOrEmpty(user.Roles[0].StrParentCode) ? " is null )" : "=" + da.parse(user.Roles[0].StrParentCode) + " )"), null, null, CommandType.Text).AsEnumerable().Select(a => a.Field<string>("str_user_code"))));
                        // DBType picks the SQL dialect for the hierarchy walk; a value matching
                        // none of the three cases adds neither UpRole nor UnderRole.
                        switch (da.DBType)
                        {
                            case "ORACLE":
                                // CONNECT BY starts at the parent role and climbs through each
                                // row's parent, so for role C under B under A it yields B and A.
                                // Their users are unioned with every user whose Int_Level is '1',
                                // and UNION drops duplicates.
                                user.Ext_Info.Add("UpRole", string.Join(",", da.GetTable($@"select str_user_code from eb_userrole where Str_Role_Code in (Select Str_Role_Code From Eb_Roleinfo start with Str_Role_Code=" + da.parse(user.Roles[0].StrParentCode) + " connect by prior Str_Parentcode=Str_Role_Code) union select Str_User_Code from eb_userinfo where Int_Level='1' ", null, null, CommandType.Text).AsEnumerable().Select(action => action.Field<string>("str_user_code"))));
                                // The walk starts at roles whose parent is the current role and
                                // descends, yielding children, grandchildren and deeper, but not
                                // the current role itself.
                                user.Ext_Info.Add("UnderRole", string.Join(",", da.GetTable($@"select str_user_code from eb_userrole where Str_Role_Code in (Select Str_Role_Code From Eb_Roleinfo start with Str_Parentcode=" + da.parse(user.Roles[0].StrRoleCode) + " connect by prior Str_Role_Code= Str_Parentcode ) ", null, null, CommandType.Text).AsEnumerable().Select(a => a.Field<string>("str_user_code"))));

                                break;
                            case "SQL":

                                // The anchor is the parent role, and each step joins the previous
                                // row's parent code to a role code. A cycle in parent codes stops
                                // at SQL Server's default limit of 100 recursion levels with an
                                // error.
                                user.Ext_Info.Add("UpRole", string.Join(",", da.GetTable($@"With RootNodeCTE(str_role_code,STR_PARENTCODE) 
As 
( 
Select  str_role_code,STR_PARENTCODE From eb_roleinfo Where  STR_ROLE_CODE=" + da.parse(user.Roles[0].StrParentCode) + @" 
Union All 
Select eb_roleinfo.STR_ROLE_CODE,eb_roleinfo.STR_PARENTCODE From RootNodeCTE 
Inner Join eb_roleinfo
On RootNodeCTE.STR_PARENTCODE = eb_roleinfo.STR_ROLE_CODE 
) 

select str_user_code from eb_userrole where Str_Role_Code in ( Select str_role_code From RootNodeCTE ) union select Str_User_Code from eb_userinfo where Int_Level='1' ", null, null, CommandType.Text).AsEnumerable().Select(action => action.Field<string>("str_user_code"))));
                                // The anchor is the current role itself, and each step adds the
                                // roles whose parent is already in the set, so users of the
                                // current role are included.
                                user.Ext_Info.Add("UnderRole", string.Join(",", da.GetTable($@"With RootNodeCTE(str_role_code,STR_PARENTCODE) 
As 
( 
Select  str_role_code,STR_PARENTCODE From eb_roleinfo Where  STR_ROLE_CODE=" + da.parse(user.Roles[0].StrRoleCode) + @" 
Union All 
Select eb_roleinfo.STR_ROLE_CODE,eb_roleinfo.STR_PARENTCODE From RootNodeCTE 
Inner Join eb_roleinfo
On RootNodeCTE.STR_ROLE_CODE  = eb_roleinfo.STR_PARENTCODE
) 

select str_user_code from eb_userrole where Str_Role_Code in ( Select str_role_code From RootNodeCTE )", null, null, CommandType.Text).AsEnumerable().Select(a => a.Field<string>("str_user_code"))));
                                break;
                            case "MYSQL":
                                // Runs the same CTEs with WITH RECURSIVE and passes the role code
                                // as a positional ? parameter through dsParams with an empty name,
                                // instead of splicing in da.parse output.
                                user.Ext_Info.Add("UpRole", string.Join(",", da.GetTable(@"With Recursive RootNodeCTE(str_role_code,STR_PARENTCODE) As ( Select str_role_code,STR_PARENTCODE From eb_roleinfo Where STR_ROLE_CODE=? Union All Select eb_roleinfo.STR_ROLE_CODE,eb_roleinfo.STR_PARENTCODE From RootNodeCTE Inner Join eb_roleinfo On RootNodeCTE.STR_PARENTCODE = eb_roleinfo.STR_ROLE_CODE ) select str_user_code from eb_userrole where Str_Role_Code in ( Select str_role_code From RootNodeCTE ) union select Str_User_Code from eb_userinfo where Int_Level='1' ", new List<dsParams> { new dsParams("", user.Roles[0].StrParentCode) }, null, CommandType.Text).AsEnumerable().Select(action => action.Field<string>("str_user_code"))));
                                user.Ext_Info.Add("UnderRole", string.Join(",", da.GetTable(@"With Recursive RootNodeCTE(str_role_code,STR_PARENTCODE) As ( Select str_role_code,STR_PARENTCODE From eb_roleinfo Where STR_ROLE_CODE=? Union All Select eb_roleinfo.STR_ROLE_CODE,eb_roleinfo.STR_PARENTCODE From RootNodeCTE Inner Join eb_roleinfo On RootNodeCTE.STR_ROLE_CODE = eb_roleinfo.STR_PARENTCODE ) select str_user_code from eb_userrole where Str_Role_Code in ( Select str_role_code From RootNodeCTE )", new List<dsParams> { new dsParams("", user.Roles[0].StrRoleCode) }, null, CommandType.Text).AsEnumerable().Select(a => a.Field<string>("str_user_code"))));
                                break;
                        }
                        // Maps the bracketed placeholders to the comma lists just built;
                        // DataPermit.replace_mc receives this map with each rule's conditions.
                        Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();//替换条件
                        keyValuePairs.Add("[当前用户]", user.Ext_Info["CurrentUser"]);
                        keyValuePairs.Add("[当前角色]", user.Ext_Info["CurrentRole"]);
                        keyValuePairs.Add("[同级角色]", user.Ext_Info["SameRole"]);
                        keyValuePairs.Add("[下级角色]", user.Ext_Info["UnderRole"]);
                        keyValuePairs.Add("[上级角色]", user.Ext_Info["UpRole"]);
                        #endregion
                        #region  加载权限类型
                        // Each rule row whose Eb_Rule_Code equals EbDataPermit adds one Ext_Info
                        // entry keyed by Eb_Permit_Code; the left join keeps rules that have no
                        // condition row.
                        foreach (DataRow ruler in da.GetTable("select  R.Eb_Permit_Code,Con.Eb_Json from Eb_Datapermit_Rule r left join Eb_Condition con on r.Eb_Contralid=con.Eb_Id where R.Eb_Rule_Code=" + da.parse(user.EbDataPermit), null, null, CommandType.Text).Rows)
                        {
                            List<MemoryCondition> l_mcs = common.JsonToObj<List<MemoryCondition>>(ruler["Eb_Json"].ToString());
                            List<MemoryCondition> l_rubmcs = new List<MemoryCondition>();
                            if (l_mcs.Count > 0)//如果加载权限后，增加and data=0 权限
                            {
                                // The loaded conditions become the subCondition of a single data =
                                // 0 wrapper and are joined to it with And. An empty list leaves
                                // l_rubmcs empty, and that empty list is what gets stored.
                                l_rubmcs.Add(new MemoryCondition { Field = "data", Logic = MLogic.And, Operator = MOperator.Equal, subCondition = new SubCondition { l_Condition = l_mcs, toParentLogic = MLogic.And }, value = "0" });
                            }
                            // The stored value is JSON text of the conditions after placeholder
                            // substitution.
                            user.Ext_Info.Add((ruler["Eb_Permit_Code"]).ToString(), common.ObjToJson(DataPermit.replace_mc(l_rubmcs, keyValuePairs)));
                        }
                    }
                    #endregion
                    #region 判断登录用户是否存在默认过滤条件
                    // Runs whether or not a role was found: default ('1'), non-data-rule ('0')
                    // conditions last edited by this user load into SearchCondition keyed by
                    // Eb_Module.
                    foreach (DataRow con in da.GetTable($@"select * from eb_condition where  Eb_Isdefault='1' and  Eb_Isdatarule='0' and Eb_Lastmodifyby={da.parse(user.StrUserCode)}", null, null, CommandType.Text).Rows)
                    {
                        user.SearchCondition.Add(con["Eb_Module"].ToString(), common.JsonToObj<List<MemoryCondition>>(con["Eb_Json"].ToString()));
                    }
                    #endregion
                    return user;
                }
                catch (Exception e)
                {
                    // Every failure is rethrown as a plain Exception with a 【SYS】 prefix plus
                    // message text; the original is not attached as InnerException, so its type
                    // and stack trace are lost.
                    throw new Exception("【SYS】" + e.Message + e.InnerException);

                }

            }
        }


        public static string Encrypt(string strPwd)
        {
            MD5 md5 = new MD5CryptoServiceProvider();//创建MD5对象
            // The hash depends on Encoding.Default, so stored hashes match only where the same
            // default encoding produced them.
            byte[] myByte = Encoding.Default.GetBytes(strPwd);
            byte[] OutputStr = md5.ComputeHash(myByte);//对输入的密码进行md5加密
            md5.Clear();//释放资源
            string pwd = "";
            for (int i = 0; i < OutputStr.Length - 1; i++)
            {
                // Each written byte becomes two lowercase hex digits, with PadLeft adding the
                // leading zero below 16; e.g. 0x0A gives "0a" and 0xFF gives "ff".
                pwd += OutputStr[i].ToString("x").PadLeft(2, '0');//将加密后的结果转为字符串，进行判断时应将密码先进行md5加密在转为字符串，再与和数据库中进行比较
            }
            return pwd;
        }

        
    }
}
