/*
 * Declares the WCF contract of the system service. It covers login, EbParams system parameters,
 * user maintenance with lock and unlock, functional and data-permission roles, log writing and a
 * log report, task records, and notices with detail lines. It also covers saving data-permission
 * conditions and a tree of EB dimension nodes looked up by code, parent and level. Filtered
 * lookups take MemoryCondition lists from Common. SaveDataPermit reaches its condition types
 * through global::Model, because inside namespace SYSBase the bare name Model resolves to
 * SYSBase.Model.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYSBase.Model;
using SYSBase.DAL;

using System.Data;
using Common;

namespace SYSBase
{
    /// <summary>
    /// Only members marked OperationContract join the contract. The defaults on Query_Sysparm and
    /// SysLogReport are C# call-site defaults and are not carried in the service metadata.
    /// </summary>
    [ServiceContract]
    public interface ISYS
    {
        #region user

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="code"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        [OperationContract]
        UserInfo login(string code, string pwd);

        #endregion



        #region SysParam

        /// <summary>
        /// 查询EbSysParam 表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns> 
        [OperationContract]
        EbParams Get_SysparamById(string id);


        /// <summary>
        /// 修改EbSysParam 表
        /// </summary>
        /// <param name="alter"></param>
        [OperationContract]
        void Update_Sysparam(EbParams alter);


        /// <summary>
        /// 插入EbSysParam 表
        /// </summary>
        /// <param name="newitem"></param>
        [OperationContract]
        void Create_Sysparam(EbParams newitem);


        /// <summary>
        /// 查询EbSysParam 表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns> 
        [OperationContract]
        IList<EbParams> Query_Sysparm(IList<MemoryCondition> list = null);


        /// <summary>
        /// 删除EbSysParam 表
        /// </summary>
        /// <param name="del"></param>
        [OperationContract]
        void Delete_SysParm(EbParams del);

        /// <summary>
        /// 删除EbSysParam表
        /// </summary>
        /// <param name="del"></param>
        [OperationContract]
        void Delete_SysParmas(List<string> del);


        #endregion

        #region 用户管理

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="user"></param>
        [OperationContract]
        void SYSInfo_ChangePwd(UserInfo user);

        /// <summary>
        /// UserUnlock takes a list of strings, Get_LockUser returns UserInfo records, and lockUsers
        /// takes a single Usercode and reports a bool.
        /// </summary>
        [OperationContract]
        void UserUnlock(List<string> list);
        [OperationContract]
        IList<UserInfo> Get_LockUser();
        [OperationContract]
        bool lockUsers(string Usercode);

        /// <summary>
        /// 保存人员用户信息
        /// </summary>
        /// <param name="user"></param>
        [OperationContract]
        void Save_UserInfo(UserInfo user);


        /// <summary>
        /// 删除人员用户
        /// </summary>
        /// <param name="user"></param>
        [OperationContract]
        void Delete_UserInfo(UserInfo user);

        /// <summary>
        /// 删除人员用户
        /// </summary>
        /// <param name="del"></param>
        [OperationContract]
        void Delete_UserInfos(List<string> del);



        /// <summary>
        /// 更新人员用户信息
        /// </summary>
        /// <param name="user"></param>
        [OperationContract]
        void Update_UserInfo(UserInfo user);

        /// <summary>
        /// D得到人员用户信息
        /// </summary>
        /// <param name="condition"></param>
        [OperationContract]
        IList<UserInfo> Get_UserInfo(List<MemoryCondition> condition);

        /// <summary>
        /// Looks up one UserInfo by a string id, unlike Get_UserInfo, which filters with a
        /// MemoryCondition list.
        /// </summary>
        [OperationContract]
        UserInfo Get_UsesrInfoById(string id);


        #endregion

        #region 权限管理

        /// <summary>
        /// Functional roles travel as whole RoleInfo objects for save, update and delete, and
        /// permissions are listed as PermitInfo.
        /// </summary>
        [OperationContract]
        IList<PermitInfo> Permission_GetPermitList();

        /// <summary>
        /// 获取全部的角色
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IList<RoleInfo> Permission_GetRoleList();

        [OperationContract]
        void Permission_SaveRole(RoleInfo role);

        [OperationContract]
        void Permission_UpdateRole(RoleInfo role);

        /// <summary>
        /// Delete takes the full RoleInfo, while Permission_DataPermit_Delete below takes only a
        /// code string.
        /// </summary>
        [OperationContract]
        void Permission_DeleteRole(RoleInfo role);


        /// <summary>
        /// Data-permission roles use EB_DATA_ROLE, a type separate from the RoleInfo roles above.
        /// </summary>
        [OperationContract]
        void Permission_DataPermit_Save(EB_DATA_ROLE role);

        [OperationContract]
        void Permission_DataPermit_Update(EB_DATA_ROLE role);

        [OperationContract]
        void Permission_DataPermit_Delete(string code);

        /// <summary>
        /// Takes one id string yet returns a list of EB_DATA_ROLE.
        /// </summary>
        [OperationContract]
        IList<EB_DATA_ROLE> Permission_GetDataRole(string id);

        /// <summary>
        /// The return type is spelled with its full SYSBase.Model name. The lookup takes a role
        /// string and a permit string together.
        /// </summary>
        [OperationContract]
        SYSBase.Model.EB_DATAPERMIT_RULE GetDataPermit(string role, string permit);


        /// <summary>
        /// Returns a map from string keys to bool flags for one data role code.
        /// </summary>
        [OperationContract]
        Dictionary<string, bool> Get_DataPermitHaving(string data_role_code);

        #endregion

        #region 系统日志
        /// <summary>
        /// The four log writers have distinct names rather than overloads, because operation names
        /// within a WCF contract must be unique. Beyond message and level, the variants add an IP
        /// address, a user id, or both.
        /// </summary>
        [OperationContract]
        bool WriteLog(String message, LogType t);

        [OperationContract]
        bool WriteLogWithIp(String message, LogType t,String IpAddress);

        [OperationContract]
        bool WriteLogWithUser(String message, LogType t,String UserId);

        [OperationContract]
        bool WriteLogWithAll(String message, LogType t, String IpAddress, String UserId);

        /// <summary>
        /// Both date bounds are nullable, usercode defaults to null at the call site, and the
        /// report comes back as a DataSet.
        /// </summary>
        [OperationContract]
        DataSet SysLogReport(DateTime? datefrom, DateTime? dateto, string level, string usercode = null);
        #endregion

        #region 任务日志
        /// <summary>
        /// EbTask_GetList takes no filter, while EbTask_GetListBycode narrows the list by a user
        /// code string.
        /// </summary>
        [OperationContract]
        IList<EbTask> EbTask_GetList();
        [OperationContract]
        IList<EbTask> EbTask_GetListBycode(String usercode);
        [OperationContract]
        void EbTask_Update(EbTask update);
        [OperationContract]
        void EbTask_Delete(EbTask del);
        /// <summary>
        /// Unlike update and delete, insert returns an int.
        /// </summary>
        [OperationContract]
        int EbTask_Insert(EbTask insert);
        #endregion

        #region 公告管理
        /// <summary>
        /// Create and update each send a notice header together with its EB_NOTICES_DETAIL lines in
        /// a single call and return a bool.
        /// </summary>
        [OperationContract]
        bool NoticesCreate(EB_NOTICES notices, List<EB_NOTICES_DETAIL> detailList);
        [OperationContract]
        bool NoticesUpdate(EB_NOTICES notices, List<EB_NOTICES_DETAIL> detailList);
        /// <summary>
        /// Deletes a batch of notices passed as full EB_NOTICES objects rather than codes.
        /// </summary>
        [OperationContract]
        bool NoticesDetele(IList<EB_NOTICES> list);
        #endregion

        #region 数据权限
        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="details"></param>
        /// <param name="rolecode"></param>
        /// <param name="permitcode"></param>
        /// <returns></returns>
        [OperationContract]
        bool SaveDataPermit(global::Model.EB_CONDITION obj, List<global::Model.EB_CONDITION_DETAIL> details, string rolecode, string permitcode);
        #endregion

        #region EB集团维度
        /// <summary>
        /// 获取全部的EB维度树
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IList<EB_DISMENSIONALITY> GetAllEBDismension();
        /// <summary>
        /// 根据Parent字段值获取EB维度节点
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        [OperationContract]
        IList<EB_DISMENSIONALITY> GetEBDismensionByParent(string parent);
        /// <summary>
        /// 新增EB维度值
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [OperationContract]
        bool AddEBDismension(EB_DISMENSIONALITY model);
        /// <summary>
        /// 根据LEVE值获取EB维度数据列表
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        [OperationContract]
        IList<EB_DISMENSIONALITY> GetEBDismensionByLevel(decimal level);
        /// <summary>
        /// 根据EB_DIM_CODE删除EB集团维度数据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [OperationContract]
        bool DeleteEBDismension(string code);
        /// <summary>
        /// 获取EB维度层级
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IList<decimal> GetEBDismensionLevel();
        /// <summary>
        /// 修改EB维度数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateEBDismension(EB_DISMENSIONALITY model);
        /// <summary>
        /// 根据EB_DIM_CODE（主键）获取EB维度数据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [OperationContract]
        EB_DISMENSIONALITY GetEBDismensionByCode(string code);

        /// <summary>
        /// 根据EB_DIM_CODE获取子列表
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [OperationContract]
        IList<EB_DISMENSIONALITY> GetEBDismensionByRootCode(string code);
        #endregion

        #region EB集团商户维度
         /// <summary>
         /// This compiles even though the method shares its name with its return type. Where a type
         /// name is expected, C# looks up only types, so UserDepartment in the return type means
         /// the type, not this method.
         /// </summary>
         [OperationContract]
        IList<UserDepartment> UserDepartment();
        #endregion
    }







}
