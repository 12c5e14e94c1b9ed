/*
 * Service entry points that keep no per-instance state: each call builds a fresh helper or
 * DataAccess, forwards its arguments and returns that helper's result. The only shared data is the
 * static QueryTables map, which turns a QueryModel into the table name passed to
 * Common.Single.query. Pickup saves and deletes build lists of TransParams through DataPermit and
 * run them in one TransRunQuery call, so the list order is the order the statements run.
 */
using System.Collections.Generic;
using Common;
using Model;

/// <summary>
/// 实现 IService_Svc（Accessment/MainService.svc）：每个操作把参数交给做事的帮助类
/// </summary>
public class Service_Svc : IService_Svc
{
    /// <summary>
    /// Query 的数据源：QueryModel 对应的表
    /// </summary>
    private static readonly Dictionary<QueryModel, string> QueryTables = new Dictionary<QueryModel, string>()
    {
        { QueryModel.Mall, "XF_BSMALLID" },
        { QueryModel.数据权限模块列, "EB_PERMITINFO" },
        { QueryModel.拾取器查询, "EB_CONDITION" },
        { QueryModel.拾取器明细查询, "EB_CONDITION_DETAIL" },
        { QueryModel.TypeInfo, "EB_MANAGEMENT_TYPE" },
        { QueryModel.NoticesQuery, "EB_NOTICES" }
    };

    public MemoryResult Query(QueryModel Model, IList<MemoryCondition> Condition, int? size = null, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null)
    {
        // Only the six QueryModel values in QueryTables are accepted; any other value makes the
        // indexer throw KeyNotFoundException before a query runs. Paging and sort arguments pass
        // through unchanged.
        return Common.Single.query(QueryTables[Model], Condition, size, pagesize, pageno, isPager, sp);
    }

    /// <summary>
    /// 保存拾取器条件：同一 EB_ID 的原条件及明细先删除，再写入条件和明细（明细指向该条件），在一个事务中执行
    /// </summary>
    public bool PickupSave(EB_CONDITION obj, List<EB_CONDITION_DETAIL> details)
    {
        // The delete parameters must stay ahead of the insert parameters; reversing them would
        // remove the rows just written.
        List<TransParams> l_tp = DataPermit.ConditionDeleteParams(obj.EB_ID);
        l_tp.AddRange(DataPermit.ConditionInsertParams(obj, details));
        using (DataAccess da = new DataAccess())
        {
            return da.TransRunQuery(l_tp);
        }
    }

    public bool PickupDelete(string id)
    {
        using (DataAccess da = new DataAccess())
        {
            // Reuses the delete list that PickupSave places first, here as a transaction of its
            // own.
            return da.TransRunQuery(DataPermit.ConditionDeleteParams(id));
        }
    }

    public bool MallEdit(List<XF_BSMALLID> obj, OperationEnum OperationType)
    {
        return SYSBase.DAL.MallInfo.MallEdit(obj, OperationType);
    }

    public void SetAccessment(List<string> datestrs)
    {
        // A new Accessment_HP is made per call, so nothing is kept between calls; the same holds
        // for the Struct_HP and Management_HP calls below.
        new Accessment.Accessment_HP().SetAccessment(datestrs);
    }

    public List<Accessment.EB_ACCESSMENT> GetAccessment(string EB_ACCESS_ID = null)
    {
        return new Accessment.Accessment_HP().GetAccessment(EB_ACCESS_ID);
    }

    public void AccessmentAction(Accessment.EB_ACCESSMENT obj, Accessment.OperationEnum op)
    {
        new Accessment.Accessment_HP().AccessmentAction(obj, op);
    }

    public List<Accessment.EB_FLOOR> GetFloor(string text)
    {
        return new Accessment.Struct_HP().GetFloor(text);
    }

    public List<Accessment.EB_STORE> GetStore(string EB_FLOOR_ID)
    {
        return new Accessment.Struct_HP().GetStore(EB_FLOOR_ID);
    }

    public List<Accessment.EB_INDUSTRY> GetIndustry()
    {
        return new Accessment.Struct_HP().GetIndustry();
    }

    public void ManagementTypeAction(Accessment.EB_MANAGEMENT_TYPE obj, Accessment.OperationEnum op)
    {
        new Accessment.Management_HP().ManagementTypeAction(obj, op);
    }

    public void ManagementItemAction(Accessment.EB_MANAGEMENT_ITEM obj, Accessment.OperationEnum op)
    {
        new Accessment.Management_HP().ManagementItemAction(obj, op);
    }

    public void ItemOptionAction(Accessment.EB_ITEM_OPTION obj, Accessment.OperationEnum op)
    {
        new Accessment.Management_HP().ItemOptionAction(obj, op);
    }

    public List<Accessment.EB_MANAGEMENT_TYPE> GetManagementType(string EB_INDUSTRY_ID = null)
    {
        return new Accessment.Management_HP().GetManagementType(EB_INDUSTRY_ID);
    }

    public List<Accessment.EB_MANAGEMENT_ITEM> GetManagementItem(string EB_TYPE_ID)
    {
        return new Accessment.Management_HP().GetManagementItem(EB_TYPE_ID);
    }

    public List<Accessment.XF_ITEMOPTION> GetOption(string EB_ITEM_ID)
    {
        using (DataAccess ds = new DataAccess())
        {
            // The DataAccess is created here and handed to GetOption, so this method owns it and
            // disposes it once the list has been returned.
            return new Accessment.Management_HP().GetOption(EB_ITEM_ID, ds);
        }
    }

    public List<Accessment.EB_ITEM_OPTION> GetOptionByID(string EB_OPTION_ID)
    {
        return new Accessment.Management_HP().GetOptionByID(EB_OPTION_ID);
    }
}
