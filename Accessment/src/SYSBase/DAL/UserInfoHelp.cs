/*
 * Reads and writes users and their role links in Oracle tables through DataAccess, building every
 * statement as SQL text. Each public method opens its own DataAccess in a using block, so no
 * connection or state is shared between calls. Reads turn DataTable rows into UserInfo and
 * RoleInfo objects field by field. Writes collect statements into an ArrayList and hand them to
 * TransRunQuery in a fixed order, so role links are removed or added next to the user row they
 * belong to. Except for UserDepartment, failures are rethrown as a new Exception whose message is
 * prefixed with SYS.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections;
using System.Collections.Generic;
using SYSBase.Model;
using Common;
using System.Data.OracleClient;
namespace SYSBase.DAL
{
  public  class UserInfoHelp
    {
      /// <summary>
      /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
      /// O'Neil becomes O''Neil. Null is returned as null, which string concatenation then writes
      /// as nothing.
      /// </summary>
      private static string Escape(string value)
      {
          return value == null ? null : value.Replace("'", "''");
      }
      /// <summary>
      /// Returns one UserInfo per joined row, not one per user. A user linked to two roles comes
      /// back twice, each copy holding a single role. A user with no role gets a RoleInfo whose
      /// fields are all null because of the left joins.
      /// </summary>
      public static IList<UserInfo> UserInfo_GetUserListBySql(IList<MemoryCondition> condition)
      {
          using (DataAccess dataacces = new DataAccess(null, null, null))
          {
              try
              {
                  IList<UserInfo> userinfos = new List<UserInfo>();
                  // Left joins keep users who have no role or department. The fixed int_level=0
                  // filter ends with a space so that appended conditions follow it cleanly.
                  string sqlstring = @"select userinfo.*,roleinfo.*,dep.eb_desc from eb_userinfo userinfo left join
 eb_userrole userrole on userinfo.str_user_code=userrole.str_user_code left join eb_dismensionality dep on userinfo.str_department=dep.eb_id left join eb_roleinfo roleinfo   on userrole.str_role_code=roleinfo.str_role_code 
left join xf_bsmallid mal on userinfo.str_mall_code=mal.xf_mallid where userinfo.int_level=0 ";
                  if (condition != null)
                  {
                      // The connector starts as and because the query already has a WHERE clause.
                      // It is passed by reference, so getwhere may change it while joining the
                      // conditions.
                      string where = "and";
                      sqlstring = sqlstring + Common.Single.getwhere(condition, ref where);
                  }
                  
                  DataTable table = dataacces.GetTable(sqlstring,null,null,CommandType.Text);
                  UserInfo oneuserinfo;
                  RoleInfo onerole;
                  foreach (DataRow dr in table.Rows)
                  {
                      oneuserinfo = new UserInfo();
                      // Field<DateTime?> and Field<string> return null for a database null, so
                      // these reads tolerate empty columns. Field<decimal> for INT_LEVEL would
                      // throw on null, which the int_level=0 filter rules out.
                      oneuserinfo.DatCreateDatetime =dr.Field<DateTime?>("EB_CREATE_DATETIME");
                      oneuserinfo.DatLastmodifyDatetime=dr.Field<DateTime?>("EB_LASTMODIFY_DATETIME");
                      oneuserinfo.EbBigDep=dr.Field<string>("EB_BIGDEPARTMENT");
                      oneuserinfo.EbIsdelete=dr.Field<string>("EB_ISDELETE");
                      oneuserinfo.IntLevel=dr.Field<decimal>("INT_LEVEL");
                      oneuserinfo.StrAddress=dr.Field<string>("STR_ADDRESS");
                      oneuserinfo.StrAddress2=dr.Field<string>("STR_ADDRESS2");
                      oneuserinfo.StrDepartment=dr.Field<string>("STR_DEPARTMENT");
                      oneuserinfo.StrEmail=dr.Field<string>("STR_EMAIL");
                      oneuserinfo.StrEntryDate=dr.Field<DateTime?>("STR_ENTRY_DATE");
                      oneuserinfo.StrIdentityCard=dr.Field<string>("str_identiycard");
                      oneuserinfo.StrIsLock=dr.Field<string>("STR_ISLOCK");
                      oneuserinfo.StrIssueUser=dr.Field<string>("STR_ISSUE_USER");
                      oneuserinfo.StrLastmodifyby=dr.Field<string>("EB_LASTMODIFYBY");
                      oneuserinfo.StrLeaveDate=dr.Field<DateTime?>("STR_LEAVEDATE");
                      oneuserinfo.StrLoginName=dr.Field<string>("STR_LOGIN_NAME");
                      oneuserinfo.StrLoginPwd=dr.Field<string>("STR_LOGIN_PWD");
                      oneuserinfo.StrMallCode=dr.Field<string>("STR_MALL_CODE");
                      oneuserinfo.StrMaritalStatus=dr.Field<string>("STR_MARITIAL_STATUS");
                      oneuserinfo.StrMobilePhone=dr.Field<string>("STR_MOBILEPHONE");
                      oneuserinfo.StrNoticeDate=dr.Field<DateTime?>("STR_NOTICE_DATE");
                      oneuserinfo.StrPhoneNo=dr.Field<string>("STR_PHNOENO");
                      oneuserinfo.StrReleaseDate=dr.Field<DateTime?>("STR_RELEASE_DATE");
                      oneuserinfo.StrSex=dr.Field<string>("STR_SEX");
                      oneuserinfo.StrStatus=dr.Field<string>("STR_STATUS");
                      oneuserinfo.StrText=dr.Field<string>("STR_TEXT");
                      oneuserinfo.StrUserCode=dr.Field<string>("STR_USER_CODE");
                      oneuserinfo.StrZipCode=dr.Field<string>("STR_ZIP_CODE");
                      oneuserinfo.EbCreateby = dr.Field<string>("eb_createby");
                      oneuserinfo.EbDataPermit = dr.Field<string>("EB_DATAPERMIT");
                      oneuserinfo.Roles = new List<RoleInfo>();
                      
                      
                      // Columns that exist in both eb_userinfo and eb_roleinfo are read here with
                      // a trailing 1, so the role fields come from the second copy of each
                      // duplicated name rather than from the user's.
                      onerole = new RoleInfo();
                      onerole.Permits = null;
                      onerole.DatCreateDatetime =dr.Field<DateTime?>("eb_create_datetime1");
                      onerole.DatLastmodifyDatetime=dr.Field<DateTime?>("eb_lastmodify_datetime1");
                      onerole.EbIsdelete=dr.Field<string>("eb_isdelete1");
                      onerole.StrDesc=dr.Field<string>("str_desc");
                      onerole.StrLastmodifyby = dr.Field<string>("eb_lastmodifyby1");
                      onerole.StrMallCode=dr.Field<string>("str_mall_code1");
                      onerole.StrParentCode=dr.Field<string>("str_parentcode");
                      onerole.StrRoleCode=dr.Field<string>("str_role_code");
                      onerole.Users = null;
                      oneuserinfo.Roles.Add(onerole);
                      userinfos.Add(oneuserinfo);
                  }
                  return userinfos;
              }
              catch (Exception s)
              {
                  // The new exception keeps the caught message with a SYS prefix but attaches the
                  // caught exception's InnerException, not the caught exception itself.
                  throw new Exception("SYS"+s.Message,s.InnerException);
              }
          }
      }
      /// <summary>
      /// 根据主键获取用户信息
      /// </summary>
      /// <param name="id"></param>
      /// <returns></returns>
      public static UserInfo UserInfo_GetUserById(string id)
      {
          using (DataAccess dataacces = new DataAccess(null, null, null))
          {
              try
              {
                  UserInfo user = new UserInfo();
                  // Both queries filter on the same escaped id. The user query keeps only
                  // int_level 0 rows, while the role query does not look at level.
                  string usersql = @"select * from eb_userinfo where int_level=0  and str_user_code='" + Escape(id) + "'";
                  string rolesql = "select ur.str_user_code,r.* from eb_roleinfo r,eb_userrole ur where ur.str_role_code=r.str_role_code and ur.str_user_code='" + Escape(id)+"'";
                  // Roles are fetched up front into one table and matched to the user in memory
                  // below.
                  DataTable roleinfos = dataacces.GetTable(rolesql,null,null,CommandType.Text);
                  // If several rows share the code, each pass overwrites user and rebuilds Roles,
                  // so the last row wins. With no rows, user stays an empty object.
                  foreach (DataRow dr in dataacces.GetTable(usersql,null,null,CommandType.Text).Rows)
                  {
                      // Unlike the list query, these dates are read as non-nullable DateTime, so a
                      // null create or modify date raises InvalidCastException, which the catch
                      // below rewraps.
                      user.DatCreateDatetime =  new DateTime?(dr.Field<DateTime>("EB_CREATE_DATETIME"));
                      user.DatLastmodifyDatetime= new DateTime?( dr.Field<DateTime>("EB_LASTMODIFY_DATETIME"));
                      user.EbBigDep = dr.Field<string>("EB_BIGDEPARTMENT");
                      user.EbIsdelete = dr.Field<string>("EB_ISDELETE");
                      user.IntLevel = dr.Field<decimal>("INT_LEVEL");
                      user.StrAddress = dr.Field<string>("STR_ADDRESS");
                      user.StrAddress2 = dr.Field<string>("STR_ADDRESS2");
                      user.StrDepartment = dr.Field<string>("STR_DEPARTMENT");
                      user.StrEmail = dr.Field<string>("STR_EMAIL");
                      user.StrEntryDate = dr.Field<DateTime?>("STR_ENTRY_DATE");
                      user.StrIdentityCard = dr.Field<string>("str_identiycard");
                      user.StrIsLock = dr.Field<string>("STR_ISLOCK");
                      user.StrIssueUser = dr.Field<string>("STR_ISSUE_USER");
                      user.StrLastmodifyby = dr.Field<string>("EB_LASTMODIFYBY");
                      user.StrLeaveDate = dr.Field<DateTime?>("STR_LEAVEDATE");
                      user.StrLoginName = dr.Field<string>("STR_LOGIN_NAME");
                      user.StrLoginPwd = dr.Field<string>("STR_LOGIN_PWD");
                      user.StrMallCode = dr.Field<string>("STR_MALL_CODE");
                      user.StrMaritalStatus = dr.Field<string>("STR_MARITIAL_STATUS");
                      user.StrMobilePhone = dr.Field<string>("STR_MOBILEPHONE");
                      user.StrNoticeDate = dr.Field<DateTime?>("STR_NOTICE_DATE");
                      user.StrPhoneNo = dr.Field<string>("STR_PHNOENO");
                      user.StrReleaseDate = dr.Field<DateTime?>("STR_RELEASE_DATE");
                      user.StrSex = dr.Field<string>("STR_SEX");
                      user.StrStatus = dr.Field<string>("STR_STATUS");
                      user.StrText = dr.Field<string>("STR_TEXT");
                      user.StrUserCode = dr.Field<string>("STR_USER_CODE");
                      user.StrZipCode = dr.Field<string>("STR_ZIP_CODE");
                      user.EbCreateby = dr.Field<string>("EB_CREATEBY");
                      user.EbDataPermit = dr.Field<string>("EB_DATAPERMIT");
                      user.Roles = new List<RoleInfo>();
                      // Keeps only role rows whose STR_USER_CODE equals this user's code.
                      // AsParallel without AsOrdered does not keep row order, so Roles may come
                      // back in any order.
                      foreach (DataRow s in roleinfos.AsEnumerable().AsParallel().Where(p => p.Field<string>("STR_USER_CODE") == user.StrUserCode))
                      {
                          RoleInfo role = new RoleInfo();
                          role.Permits = null;
                          role.DatCreateDatetime = new DateTime?(s.Field<DateTime>("eb_create_datetime"));
                          role.DatLastmodifyDatetime = new DateTime?(s.Field<DateTime>("eb_lastmodify_datetime"));
                          role.EbIsdelete = s.Field<string>("eb_isdelete");
                          role.StrDesc = s.Field<string>("str_desc");
                          role.StrLastmodifyby = s.Field<string>("eb_lastmodifyby");
                          role.StrMallCode = s.Field<string>("str_mall_code");
                          role.StrParentCode = s.Field<string>("str_parentcode");
                          role.StrRoleCode = s.Field<string>("str_role_code");
                          role.Users = null;
                          user.Roles.Add(role);
                      }
                  }
                 // A user counts as found only if the loop filled StrUserCode. An unknown id, or a
                 // row whose code is null, returns null instead of the empty object.
                 if(string.IsNullOrEmpty(user.StrUserCode))
                  return null;
                 return user;
              }
              catch (Exception s)
              {
                  throw new Exception("SYS"+s.Message,s.InnerException);
              }
          }
      }
      /// <summary>
      /// 获取角色列表
      /// </summary>
      /// <returns></returns>
      public static IList<RoleInfo> UserInfo_GetRoleListBySql()
      {
          using (DataAccess dataacces = new DataAccess(null, null, null))
          {
              try
              {
                IList<RoleInfo> roles = new List<RoleInfo>();
                // Reads every row of eb_roleinfo with no filter on eb_isdelete or level.
                string sql = "select * from eb_roleinfo";
                
                DataTable sr =  dataacces.GetTable(sql,null,null,CommandType.Text);
                RoleInfo role;
                foreach (DataRow dr in sr.Rows)
                {
                    role = new RoleInfo();
                    // Non-nullable DateTime reads mean one role with a null create or modify date
                    // makes the whole call fail.
                    role.DatCreateDatetime = new DateTime?(dr.Field<DateTime>("eb_create_datetime"));
                    role.DatLastmodifyDatetime = new DateTime?(dr.Field<DateTime>("eb_lastmodify_datetime"));
                    role.EbIsdelete = dr.Field<string>("eb_isdelete");
                    // Permits and Users are left null, so callers that need them must load them
                    // separately.
                    role.Permits = null;
                    role.StrDesc = dr.Field<string>("str_desc");
                    role.StrLastmodifyby = dr.Field<string>("eb_lastmodifyby");
                    role.StrMallCode = dr.Field<string>("str_mall_code");
                    role.StrParentCode = dr.Field<string>("str_parentcode");
                    role.StrRoleCode = dr.Field<string>("str_role_code");
                    role.Users = null;
                    roles.Add(role);
                }
                return roles;
              }
              catch (Exception ex)
              {
                  throw new Exception("SYS"+ex.Message,ex.InnerException);
              }
          }
      }
      /// <summary>
      /// 修改用户
      /// </summary>
      /// <param name="user"></param>
      public static void UserInfo_UpdateUserInfoBySql(UserInfo user)
      {
          using (DataAccess dataacces = new DataAccess(null, null, null))
          {
              try
              {
                  // Statements are collected in run order: update the user row, drop all of the
                  // user's role links, then add at most one link back.
                  ArrayList sqllist = new ArrayList();
                  // {0} receives the empty first argument and does not appear in the text, so the
                  // real values start at {1}. Escaped values get quotes from the template; parse
                  // results are placed without added quotes. An unset entry or leave date becomes
                  // bare null. str_issue_user, str_release_date, str_notice_date, str_islock,
                  // eb_createby, eb_isdelete and int_level are not in the SET list and keep their
                  // stored values.
                  string sql = string.Format("update eb_userinfo set eb_datapermit={1},str_department='{2}',str_sex='{3}',\r\nstr_login_pwd='{4}',str_login_name='{5}',STR_MARITIAL_STATUS='{6}',str_identiycard='{7}',str_address='{8}',str_address2='{9}',\r\nstr_zip_code='{10}',str_phnoeno='{11}',str_entry_date={12},str_email='{13}',str_mobilephone='{14}',str_leavedate={15},str_status='{16}',eb_lastmodifyby='{17}',\r\neb_lastmodify_datetime={18},str_text='{19}',eb_bigdepartment='{20}',str_mall_code='{21}' where str_user_code='{22}'", "" ,
                      dataacces.parse(user.EbDataPermit),Escape(user.StrDepartment),Escape(user.StrSex),Escape(user.StrLoginPwd),Escape(user.StrLoginName),Escape(user.StrMaritalStatus),
                      Escape(user.StrIdentityCard),Escape(user.StrAddress),Escape(user.StrAddress2),Escape(user.StrZipCode),Escape(user.StrPhoneNo),
                      user.StrEntryDate.HasValue?dataacces.parse(user.StrEntryDate.ToString()):"null",
                      Escape(user.StrEmail),Escape(user.StrMobilePhone),
                      user.StrLeaveDate.HasValue?dataacces.parse(user.StrLeaveDate.ToString()):"null",
                      Escape(user.StrStatus),Escape(user.StrLastmodifyby),
                      dataacces.parse(user.DatLastmodifyDatetime.ToString()),  Escape(user.StrText),Escape(user.EbBigDep),Escape(user.StrMallCode),Escape(user.StrUserCode));
                  sqllist.Add(sql);
                  // Every existing link is removed first, so only the role added below remains. If
                  // Roles is null or empty, the user ends up with no role at all.
                  sqllist.Add("delete from eb_userrole where str_user_code=" + dataacces.parse(user.StrUserCode));
                  if (user.Roles != null && user.Roles.Count > 0)
                  {
                      // Only Roles[0] is stored; any further roles on the object are ignored.
                      sqllist.Add("insert into eb_userrole(str_role_code,str_user_code) values("+dataacces.parse(user.Roles[0].StrRoleCode)+","+dataacces.parse(user.StrUserCode)+")");
                  }
                  // The three statements go to TransRunQuery together, in the order they were
                  // added.
                  dataacces.TransRunQuery(sqllist, CommandType.Text);
              }
              catch (Exception ex)
              {
                  throw new Exception("SYS"+ex.Message,ex.InnerException);
              }
          }
      }
      /// <summary>
      /// 插入用户
      /// </summary>
      /// <param name="user"></param>
      public static void UserInfo_SaveUserInfoBySql(UserInfo user)
      {
          using (DataAccess dataacces = new DataAccess(null, null, null))
          {
              try
              {
                  // The existence check runs as its own query before the insert batch. The count
                  // comes back as text and is parsed with Int32.Parse.
                  string aa = dataacces.GetStringValue("select count(*) from eb_userinfo where str_user_code='"+Escape(user.StrUserCode)+"'",null,CommandType.Text);
                  if (Int32.Parse(aa) > 0)
                      throw new Exception("该员工编号已被使用！");
                  ArrayList sqllist = new ArrayList();
                  // Values are filled by position: {0} to {29} must line up with the column list,
                  // so a new column needs a name and an argument at the same position. STR_ISLOCK
                  // ({17}) and EB_ISDELETE ({27}) are always written as '0'. Unset nullable dates
                  // pass through ToString, which gives an empty string, unlike the update path
                  // that writes null.
                  string sql = string.Format(@"
INSERT INTO EB_USERINFO
  (
    STR_USER_CODE,
    STR_MALL_CODE,
    STR_LOGIN_NAME,
    STR_LOGIN_PWD,
    EB_CREATE_DATETIME,
    EB_LASTMODIFY_DATETIME,
    EB_LASTMODIFYBY,
    INT_LEVEL,
    STR_IDENTIYCARD,
    STR_SEX,
    STR_MARITIAL_STATUS,
    STR_PHNOENO,
    STR_EMAIL,
    STR_ADDRESS,
    STR_ISSUE_USER,
    STR_RELEASE_DATE,
    STR_NOTICE_DATE,
    STR_ISLOCK,
    
    STR_DEPARTMENT,
    EB_DATAPERMIT,
    STR_ZIP_CODE,
    STR_STATUS,
    STR_MOBILEPHONE,
    STR_ENTRY_DATE,
    STR_LEAVEDATE,
    STR_TEXT,
    STR_ADDRESS2,
    EB_ISDELETE,
    EB_BIGDEPARTMENT,
    EB_CREATEBY
  )
  VALUES
  (
    {0},
    {1},
    {2},
    {3},
    {4},
    {5},
    {6},
    {7},
    {8},
    {9},
    {10},
    {11},
    {12},
    {13},
    {14},
    {15},
    {16},
    {17},
    {18},
    {19},
    {20},
    {21},
    {22},
    {23},
    {24},
    {25},
    {26},
    {27},
    {28},
    {29}
    
  )
",dataacces.parse(user.StrUserCode),dataacces.parse(user.StrMallCode),
 dataacces.parse(user.StrLoginName),dataacces.parse(user.StrLoginPwd),dataacces.parse(user.DatCreateDatetime.ToString()),
  dataacces.parse(user.DatLastmodifyDatetime.ToString()), dataacces.parse(user.StrLastmodifyby),
  dataacces.parse(user.IntLevel.ToString()), dataacces.parse(user.StrIdentityCard), dataacces.parse(user.StrSex),
   dataacces.parse(user.StrMaritalStatus), dataacces.parse(user.StrPhoneNo), dataacces.parse(user.StrEmail),
   dataacces.parse(user.StrAddress), dataacces.parse(user.StrIssueUser), dataacces.parse(user.StrReleaseDate.ToString()),
   dataacces.parse(user.StrNoticeDate.ToString()), "'0'", 
  dataacces.parse(user.StrDepartment),dataacces.parse(user.EbDataPermit) , 
 dataacces.parse(user.StrZipCode), dataacces.parse(user.StrStatus), dataacces.parse(user.StrMobilePhone),
  dataacces.parse(user.StrEntryDate.ToString()), dataacces.parse(user.StrLeaveDate.ToString()), dataacces.parse(user.StrText),
   dataacces.parse(user.StrAddress2), "'0'" ,dataacces.parse(user.EbBigDep), dataacces.parse(user.EbCreateby));
                  sqllist.Add(sql);
                  // Only the first role is linked, and a user saved with no roles gets no
                  // eb_userrole row.
                  if (user.Roles != null && user.Roles.Count > 0)
                  {
                      string sql2 = "insert into eb_userrole(str_role_code,str_user_code) values("+dataacces.parse(user.Roles[0].StrRoleCode)+","+dataacces.parse(user.StrUserCode)+")";
                      sqllist.Add(sql2);
                  }
                  // The insert and the optional link go to TransRunQuery together, user row first
                  // and link after it.
                  dataacces.TransRunQuery(sqllist, CommandType.Text);
              }
              catch (Exception s)
              {
                  throw new Exception("SYS"+s.Message,s.InnerException);
              }
          }
      }
      /// <summary>
      /// 根据主键删除用户
      /// </summary>
      /// <param name="user"></param>
      public static void UserInfo_DeleteUserInfoBySql(UserInfo user)
      {
          using (DataAccess dataacces = new DataAccess(null, null, null))
          {
              try
              {
                  // Looks up the code in eb_userinfo without the int_level filter, so a user of
                  // any level can be found and deleted.
                  string sqls = dataacces.GetStringValue("select count(*) from eb_userinfo where str_user_code='"+Escape(user.StrUserCode)+"'",null,CommandType.Text);
                  if(int.Parse(sqls)==0)
                  {
                      // Thrown inside the try, so it reaches the caller with the SYS prefix.
                      throw new Exception("你所删除的用户已不存在！");
                  }
                  // Removes every eb_userinfo row with this code; only eb_userinfo is touched by
                  // this method.
                  dataacces.RunQuery("delete from eb_userinfo where str_user_code='" + Escape(user.StrUserCode) + "'", null, CommandType.Text);
              }
              catch (Exception ex)
              {
                 throw new Exception("SYS"+ex.Message,ex.InnerException);
              }
          }
      }
      /// <summary>
      /// 批量删除用户
      /// </summary>
      /// <param name="del"></param>
      public static void UserInfo_DeleteUserInfos(List<string>del)
      {
          using (DataAccess dataacces = new DataAccess(null, null, null))
          {
              try
              {
                  // Each code adds two statements, its role links first and then its user row, so
                  // n codes yield 2n statements; for example, three codes give six.
                  ArrayList sqllist = new ArrayList();
                  // A null list throws here and is rewrapped by the catch, and an empty list sends
                  // an empty batch.
                  foreach (string s in del)
                  {
                      sqllist.Add("delete from eb_userrole where str_user_code='"+Escape(s)+"'");
                      sqllist.Add("delete from eb_userinfo where str_user_code='"+Escape(s)+"'");
                  }
                  dataacces.TransRunQuery(sqllist,CommandType.Text);
              }
              catch (Exception ex)
              {
                 throw new Exception("SYS"+ex.Message,ex.InnerException);
              }
          }
      }
      /// <summary>
      /// 用户对应的部门
      /// </summary>
      /// <returns></returns>
      public static IList<UserDepartment> UserDepartment()
      {
          // Not wrapped in try/catch, so database errors reach the caller unchanged rather than
          // with the SYS prefix.
          using (DataAccess dataaccess = new DataAccess(null, null, null))
          {
              // The inner join leaves out users whose str_department matches no eb_id, and no
              // int_level filter is applied.
              string sql = "select u.str_user_code ,u.str_login_name,u.str_department,d.eb_desc from eb_userinfo u join  eb_dismensionality d on u.str_department=d.eb_id ";
              DataTable rs = dataaccess.GetTable(sql, null, null, CommandType.Text);
              // An empty result returns a new empty list, the same outcome the loop would give.
              if (rs.Rows.Count == 0)
              {
                  return new List<UserDepartment>();
              }
              List<UserDepartment> users = new List<UserDepartment>();
              foreach (DataRow dr in rs.Rows)
              {
                  // The indexer plus ToString turns a database null into an empty string rather
                  // than null.
                  users.Add(new UserDepartment { DepartmentCode=dr["str_department"].ToString(),DepartmentName=dr["eb_desc"].ToString(),UserCode=dr["str_user_code"].ToString(),UserName=dr["str_login_name"].ToString()});
              }
              return users;
          }
      }
    }
}
