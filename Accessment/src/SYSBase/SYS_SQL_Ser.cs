/*
 * Provides the system-management service as SYSSQL, which implements ISYS. Nearly every method
 * passes its arguments unchanged to a static method in SYSBase.DAL or in the notice, dimension,
 * logging or data-permission helpers, and returns that result as it is. Work done in this class
 * itself is limited to setting NLS_LANG in the constructor and to GetDataPermit, which builds and
 * runs its own query. The class keeps no instance fields, so one instance can serve any mix of
 * calls. SYS_SQL_Ser inherits all of this.
 */
namespace SYSBase
{
    using Model;
    using SYSBase.DAL;
    using SYSBase.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using Common;

    public class SYSSQL : ISYS
    {
        public SYSSQL()
        {
            // NLS_LANG is the variable that Oracle client software reads for language and
            // character set, here Simplified Chinese with the ZHS16GBK character set. The variable
            // is set on the process environment, so it also applies to other code in the same
            // process, and every new instance sets it again.
            Environment.SetEnvironmentVariable("NLS_LANG", "SIMPLIFIED CHINESE_CHINA.ZHS16GBK");
        }

        public IList<UserDepartment> UserDepartment()
        {
            
                return UserInfoHelp.UserDepartment();
            
        }
        #region 登陆
        public UserInfo login(string code, string pwd)
        {

            // The code and password are passed straight through, and any checking of them happens
            // in Logincs.loginBySql.
            return Logincs.loginBySql(code, pwd);

        }
        #endregion 登陆

        #region 系统设定
        /// <summary>
        /// The system-parameter methods forward to SYSBase.DAL.sysparam. Create, update and single
        /// delete take an EbParams, Delete_SysParmas takes a list of strings, and Query_Sysparm
        /// passes its condition list on unchanged.
        /// </summary>
        public EbParams Get_SysparamById(string id)
        {
            return SYSBase.DAL.sysparam.Get_SysparamById(id);
        }

        public void Update_Sysparam(EbParams alter)
        {

            SYSBase.DAL.sysparam.update_SysparamBySql(alter);

        }

        public void Create_Sysparam(EbParams newitem)
        {

            SYSBase.DAL.sysparam.Create_SysparmBySql(newitem);

        }

        public IList<EbParams> Query_Sysparm(IList<Common.MemoryCondition> list)
        {

            return SYSBase.DAL.sysparam.Query_SysparamBySql(list);
        }

        public void Delete_SysParm(EbParams del)
        {
            SYSBase.DAL.sysparam.delete_SysparamBySql(del);
        }

        public void Delete_SysParmas(List<string> del)
        {
            SYSBase.DAL.sysparam.delete_Sysparms(del);
        }
        #endregion

        #region 个人信息
        /// <summary>
        /// The whole UserInfo is handed to ChangePwdBySql, which chooses the fields it reads.
        /// </summary>
        public void SYSInfo_ChangePwd(UserInfo user)
        {
            SYSBase.DAL.ChangePwd.ChangePwdBySql(user);
        }
        #endregion

        #region 解锁
        /// <summary>
        /// 解锁用户的后台方法
        /// </summary>
        public void UserUnlock(List<string> list)
        {

            // The DAL class is fully qualified because inside SYSSQL the bare name UserUnlock
            // binds to this method rather than to SYSBase.DAL.UserUnlock. The method returns
            // nothing, so a failure reaches the caller only as an exception whose message starts
            // with "SYS".
            SYSBase.DAL.UserUnlock.UnlockUsersBySql(list);
        }
        /// <summary>
        /// 获取锁定用户
        /// </summary>
        /// <returns>返回锁定用户的List</returns>
        public IList<UserInfo> Get_LockUser()
        {
            // The list has one entry for each locked user and role row, and Roles is null on every
            // entry.
            return SYSBase.DAL.UserUnlock.GetUserOFLocking();
        }
        /// <summary>
        /// 锁定用户
        /// </summary>
        /// <param name="Usercode">员工的编码</param>
        /// <returns>可行则返回true,不可行则返回false</returns>
        public bool lockUsers(string Usercode)
        {
            // Locks one code per call, whereas unlocking takes a whole list.
            return SYSBase.DAL.UserUnlock.lockUsersBySql(Usercode);
        }
        #endregion 解锁

        #region 员工信息
        /// <summary>
        /// 保存员工信息
        /// </summary>
        /// <param name="user">要保存的用户信息</param>
        public void Save_UserInfo(UserInfo user)
        {
            // Saving, updating, deleting and querying users all go through UserInfoHelp.
            // Delete_UserInfos takes a list of strings instead of UserInfo objects.
            SYSBase.DAL.UserInfoHelp.UserInfo_SaveUserInfoBySql(user);

        }

        public void Delete_UserInfo(UserInfo user)
        {

            SYSBase.DAL.UserInfoHelp.UserInfo_DeleteUserInfoBySql(user);

        }

        public void Delete_UserInfos(List<String> del)
        {
            SYSBase.DAL.UserInfoHelp.UserInfo_DeleteUserInfos(del);
        }
        public void Update_UserInfo(UserInfo user)
        {
            SYSBase.DAL.UserInfoHelp.UserInfo_UpdateUserInfoBySql(user);
        }
        public IList<UserInfo> Get_UserInfo(List<Common.MemoryCondition> condition)
        {
            return SYSBase.DAL.UserInfoHelp.UserInfo_GetUserListBySql(condition);
        }
        public UserInfo Get_UsesrInfoById(string id)
        {
            return SYSBase.DAL.UserInfoHelp.UserInfo_GetUserById(id);
        }
        #endregion ...

        #region 员工权限
        public IList<PermitInfo> Permission_GetPermitList()
        {
            // The permission and role methods forward to SYSBase.DAL.Permission. The three
            // role-changing methods take the whole RoleInfo.
            return SYSBase.DAL.Permission.Permisssion_GetPermitListBySql();
        }

        public IList<RoleInfo> Permission_GetRoleList()
        {
            return SYSBase.DAL.Permission.Permission_GetRoleListBySql();
        }

        public void Permission_SaveRole(RoleInfo role)
        {
                       
            SYSBase.DAL.Permission.Permission_SaveRoleBySql(role);

        }

        public void Permission_UpdateRole(RoleInfo role)
        {

            SYSBase.DAL.Permission.Permission_UpdateRoleBySql(role);

        }

        public void Permission_DeleteRole(RoleInfo role)
        {
            SYSBase.DAL.Permission.Permission_DeleteRoleBySql(role);
        }

        #endregion ...

        #region 日志记录
        /// <summary>
        /// 写日志,到默认位置
        /// </summary>
        /// <param name="message">日志信息字符串</param>
        /// <param name="t">日志类型</param>
        public bool WriteLog(string message, LogType t)
        {

            // Each logging method returns the bool from the matching Log4net method without
            // changing it. The variants differ only in whether an IP address, a user id or both
            // are passed along.
            return Log4net.WirteEntry(message, t);
        }
        /// <summary>
        /// 保存日志逻辑方法,此方法具有IP值
        /// </summary>
        /// <param name="message">日志详细</param>
        /// <param name="t">日志等级</param>
        /// <param name="IpAddress">IP地址</param>
        public bool WriteLogWithIp(string message, LogType t, string IpAddress)
        {

            return Log4net.WirteEntryWithIp(message, t, IpAddress);
        }
        /// <summary>
        /// 保存日志UserId
        /// </summary>
        /// <param name="message">日志详细</param>
        /// <param name="t">日志等级</param>
        /// <param name="UserId">用户名称</param>
        public bool WriteLogWithUser(string message, LogType t, string UserId)
        {

            return Log4net.WirteEntryWithUser(message, t, UserId);
        }
        /// <summary>
        /// 保存日志的全方位方法,可用IP值,也可用UserID
        /// </summary>
        /// <param name="message">日志详细</param>
        /// <param name="t">日志等级</param>
        /// <param name="IpAddress">IP地址</param>
        /// <param name="UserId">用户名称</param>
        public bool WriteLogWithAll(string message, LogType t, string IpAddress, string UserId)
        {

            return Log4net.WirteEntryWithAll(message, t, IpAddress, UserId);

        }

        /// <summary>
        /// 获取系统日志
        /// </summary>
        public DataSet SysLogReport(DateTime? datefrom, DateTime? dateto, string level, string usercode)
        {
            // Nullable date bounds, level and user code are passed through unchanged, and a
            // DataSet comes back as built by Log4net.SysLogReport.
            return Log4net.SysLogReport(datefrom, dateto, level, usercode);
        }
        #endregion ...

        #region 任务处理
        /// <summary>
        /// 根据sql语句获取所有任务信息
        /// </summary>
        public IList<EbTask> EbTask_GetList()
        {
            // Uses the same Task.getBySql as EbTask_GetListBycode, passing string.Empty where that
            // method passes a user code.
            return SYSBase.DAL.Task.getBySql(string.Empty);
        }

        public IList<EbTask> EbTask_GetListBycode(string usercode)
        {
            return SYSBase.DAL.Task.getBySql(usercode);
        }

        /// <summary>
        /// 根据sql语句修改单个任务
        /// </summary>
        public void EbTask_Update(EbTask update)
        {
            SYSBase.DAL.Task.updateBySql(update);
        }

        /// <summary>
        /// 根据sql语句删除单个任务
        /// </summary>
        public void EbTask_Delete(EbTask delete)
        {
            SYSBase.DAL.Task.deleteBySql(delete);
        }

        /// <summary>
        /// 根据sql语句插入一个任务
        /// </summary>
        public int EbTask_Insert(EbTask insert)
        {
            // Returns the int from Task.insertBySql unchanged, unlike the update and delete
            // methods, which return nothing.
            return SYSBase.DAL.Task.insertBySql(insert);
        }
        #endregion

        #region 数据权限
        /// <summary>
        /// The data-role methods forward to DataPermit. Save and Update take the whole
        /// EB_DATA_ROLE, while Delete takes only a code string.
        /// </summary>
        public void Permission_DataPermit_Save(EB_DATA_ROLE role)
        {
            DataPermit.Permission_DataPermit_Save(role);
        }
        public void Permission_DataPermit_Update(EB_DATA_ROLE role)
        {
            DataPermit.Permission_DataPermit_Update(role);
        }
        public void Permission_DataPermit_Delete(string code)
        {
            DataPermit.Permission_DataPermit_Delete(code);
        }
        public IList<EB_DATA_ROLE> Permission_GetDataRole(string id)
        {
            return DataPermit.Permission_GetDataRole(id);
        }
        public SYSBase.Model.EB_DATAPERMIT_RULE GetDataPermit(string role, string permit)
        {
            // Both values go through da.parse before being appended, which produces "select * from
            // EB_DATAPERMIT_RULE where EB_RULE_CODE=<role> AND EB_PERMIT_CODE=<permit>".
            StringBuilder sbsql = new StringBuilder("select * from EB_DATAPERMIT_RULE where EB_RULE_CODE=");
            using (DataAccess da = new DataAccess())
            {
                sbsql.Append(da.parse(role));
                sbsql.Append(" AND EB_PERMIT_CODE=");
                sbsql.Append(da.parse(permit));
                // ConvertTable.ToList maps the rows to EB_DATAPERMIT_RULE objects. FirstOrDefault
                // returns null when no rule matches and the first row when several match. The
                // return inside the using still disposes the DataAccess after the table has been
                // read.
                return ConvertTable.ToList<SYSBase.Model.EB_DATAPERMIT_RULE>(da.GetTable(sbsql.ToString())).FirstOrDefault();
            }
        }

        public Dictionary<string, bool> Get_DataPermitHaving(string data_role_code)
        {
            return DataPermit.Get_DataPermitHaving(data_role_code);
        }
        #endregion

        #region 公告通知
        /// <summary>
        /// 保存公告主表和明细表
        /// </summary>
        public bool NoticesCreate(EB_NOTICES notices, List<EB_NOTICES_DETAIL> detailList)
        {
            // The notice header and its detail list are handed over together, and the bool that
            // NoticesBLL reports is returned as it is.
            return NoticesBLL.NoticesCreate(notices, detailList);
        }
        /// <summary>
        /// 更新公告主表和明细表
        /// </summary>
        public bool NoticesUpdate(EB_NOTICES notices, List<EB_NOTICES_DETAIL> detailList)
        {
            return NoticesBLL.NoticesUpdate(notices, detailList);
        }
        /// <summary>
        /// 逻辑删除公告
        /// </summary>
        public bool NoticesDetele(IList<EB_NOTICES> list)
        {
            return NoticesBLL.NoticesDetele(list);
        }
        #endregion

        #region 部门管理

        /// <summary>
        /// 绑定tree
        /// </summary>
        public IList<EB_DISMENSIONALITY> GetAllEBDismension()
        {
            // The department-tree methods forward to DimensionBLL. They return its list, entity or
            // bool unchanged and take a parent code, root code, level or code as the lookup key.
            return DimensionBLL.GetAllEBDismension();
        }

        /// <summary>
        /// 根据parent获取所有子节点
        /// </summary>
        public IList<EB_DISMENSIONALITY> GetEBDismensionByParent(string parent)
        {
            return DimensionBLL.GetEBDismensionByParent(parent);
        }
        /// <summary>
        /// 新增节点
        /// </summary>
        public bool AddEBDismension(EB_DISMENSIONALITY model)
        {
            return DimensionBLL.AddEBDismension(model);
        }
        /// <summary>
        /// 根据级别获取当前级别下的所有节点
        /// </summary>
        public IList<EB_DISMENSIONALITY> GetEBDismensionByLevel(decimal level)
        {
            return DimensionBLL.GetEBDismensionByLevel(level);
        }
        /// <summary>
        /// 根据code删除指定ntreeviwe节点
        /// </summary>
        public bool DeleteEBDismension(string code)
        {
            return DimensionBLL.DeleteEBDismension(code);
        }

        /// <summary>
        /// 获取处于所有ebdismension的级别级别
        /// </summary>
        public IList<decimal> GetEBDismensionLevel()
        {
            return DimensionBLL.GetEBDismensionLevel();
        }

        /// <summary>
        /// 修改EBDismension表
        /// </summary>
        public bool UpdateEBDismension(EB_DISMENSIONALITY model)
        {
            return DimensionBLL.UpdateEBDismension(model);
        }

        /// <summary>
        /// 根据code查询实体
        /// </summary>
        /// <returns>返回一个实体</returns>
        public EB_DISMENSIONALITY GetEBDismensionByCode(string code)
        {
            return DimensionBLL.GetEBDismensionByCode(code);
        }

        /// <summary>
        /// 根据父节点code获取子节点集合
        /// </summary>
        public IList<EB_DISMENSIONALITY> GetEBDismensionByRootCode(string code)
        {
            return DimensionBLL.GetEBDismensionByRootCode(code);
        }
        #endregion

        /// <summary>
        /// 保存数据权限：包括头table和条件集
        /// </summary>
        /// <param name="obj">主条件对象：and，or</param>
        /// <param name="details">条件集集合</param>
        /// <param name="rolecode">角色名称</param>
        public bool SaveDataPermit(global::Model.EB_CONDITION obj, List<global::Model.EB_CONDITION_DETAIL> details, string rolecode, string permitcode)
        {
            // global:: is needed because inside namespace SYSBase the name Model would bind to
            // SYSBase.Model rather than to the top-level Model namespace that holds EB_CONDITION.
            return DataPermit.SaveDataPermit(obj, details, rolecode, permitcode);
        }

    }

    /// <summary>
    /// Derives from SYSSQL, so constructing it runs the base constructor and sets NLS_LANG in the
    /// same way.
    /// </summary>
    public class SYS_SQL_Ser : SYSSQL
    {
        public void DoWork()
        {
        }
    }
}
