/*
 * Declares the WCF contract of the assessment service. It has one Query entry point chosen by a
 * QueryModel value, save and delete of picker conditions, and mall editing. It also has create,
 * update and delete actions plus lookups for assessments, floors, stores, management types, items,
 * options and industries. The enums below are sent as message values.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using Model;
using Common;
using System.Collections;
using Newtonsoft.Json;

[ServiceContract]
public interface IService_Svc
{
    #region 查询
    /// <summary>
    /// The C# compiler inserts the defaults for size, pagesize, pageno, isPager and sp at the call
    /// site. They apply only to callers compiled against this interface, not to clients generated
    /// from the service metadata.
    /// </summary>
    [OperationContract]
     MemoryResult Query(QueryModel Model, IList<MemoryCondition> Condition, Int32? size = null,
        Int32 pagesize = 100, Int32 pageno = 0, Boolean isPager = false, SortParam sp = null);

    #endregion

    #region 拾取器
    [OperationContract]
    Boolean PickupSave(EB_CONDITION obj, List<EB_CONDITION_DETAIL> details);

    [OperationContract]
    Boolean PickupDelete(String id);
    #endregion

    #region 商场管理
    [OperationContract]
    Boolean MallEdit(List<XF_BSMALLID> obj,Common.OperationEnum OperationType);
    #endregion

    #region 考核
    [OperationContract]
    void SetAccessment(List<string> datestrs);
    [OperationContract]
    List<Accessment.EB_ACCESSMENT> GetAccessment(string EB_ACCESS_ID=null);

    [OperationContract]
    void AccessmentAction(Accessment.EB_ACCESSMENT obj,Accessment.OperationEnum op);

    [OperationContract]
    List<Accessment.EB_FLOOR> GetFloor(string text);

    [OperationContract]
    List<Accessment.EB_STORE> GetStore(string EB_FLOOR_ID);

    [OperationContract]
    void ManagementTypeAction(Accessment.EB_MANAGEMENT_TYPE obj, Accessment.OperationEnum op);

    [OperationContract]
    void ManagementItemAction(Accessment.EB_MANAGEMENT_ITEM obj, Accessment.OperationEnum op);

    [OperationContract]
    void ItemOptionAction(Accessment.EB_ITEM_OPTION obj, Accessment.OperationEnum op);

    [OperationContract]
    List<Accessment.EB_MANAGEMENT_TYPE> GetManagementType(string EB_INDUSTRY_ID = null);

    [OperationContract]
    List<Accessment.EB_MANAGEMENT_ITEM> GetManagementItem(string EB_TYPE_ID);

    [OperationContract]
    List<Accessment.XF_ITEMOPTION> GetOption(string EB_ITEM_ID);

    [OperationContract]
    List<Accessment.EB_INDUSTRY> GetIndustry();

    [OperationContract]
    List<Accessment.EB_ITEM_OPTION> GetOptionByID(string EB_OPTION_ID);
    #endregion
}

/// <summary>
/// A DataContract enum serializes only members marked EnumMember, so a new member without it fails
/// when sent. Members are sent by name, so renaming any of them, the Chinese-named ones included,
/// changes the contract.
/// </summary>
[DataContract]
public enum QueryModel
{
    [EnumMember]
    Mall,
    [EnumMember]
    数据权限模块列,
    [EnumMember]
    拾取器查询,
    [EnumMember]
    拾取器明细查询,
    [EnumMember]
    TypeInfo,
    [EnumMember]
    NoticesQuery
}

public enum eDbtype
{
    SQL,
    OLEDB,
    ODBC
}

namespace Accessment
{
    /// <summary>
    /// Update, Create and Delete sit at the same positions (0 to 2) as in Common.OperationEnum, and
    /// UpdateNoCheck is 3. The two are still distinct types and need a cast to convert.
    /// </summary>
    public enum OperationEnum
    {
        Update,
        Create,
        Delete,
        UpdateNoCheck
    }
}
