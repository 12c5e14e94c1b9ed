/*
 * Loads header data-permission rules and per-field rules from the database, parses their JSON rule
 * text into MemoryCondition lists, and serves them by permit code through common.GetCache.
 * GetDataRule picks one header rule by permit code and control id, parses a fresh copy of its
 * conditions, and renames fields and values through replace_mc and convertmc. GetParamTable and
 * GetParamField describe the tables listed for a permit and their columns. The remaining methods
 * maintain data roles and their rules; SaveDataPermit swaps a role's condition and rule rows in
 * one TransRunQuery batch built from ConditionDeleteParams and ConditionInsertParams.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Common
{
    /// <summary>
    /// 数据权限类
    /// </summary>
    public class DataPermit
    {
        /// <summary>
        /// 获取表头数据权限规则 
        /// </summary>
        /// <returns></returns>
        public static List<EB_DATAPERMIT_RULE> DataPermitRules()
        {
            // Reads the whole EB_DATAPERMIT_RULE table on every call; GetDataRule reaches it only
            // as the loader passed to common.GetCache. An empty EB_RULE_TEXT leaves Rule_Obj null
            // instead of being parsed.
            using (DataAccess DA = new DataAccess())
            {
                List<EB_DATAPERMIT_RULE> lstPRULE = new List<EB_DATAPERMIT_RULE>();
                DataTable DT = DA.GetTable("select * from EB_DATAPERMIT_RULE", null, null, CommandType.Text);
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    EB_DATAPERMIT_RULE Mod = new EB_DATAPERMIT_RULE()
                    {
                        EB_RULE_CODE = DT.Rows[i]["EB_RULE_CODE"].ToString(),
                        EB_PERMIT_CODE = DT.Rows[i]["EB_PERMIT_CODE"].ToString(),
                        EB_CONTRALID = DT.Rows[i]["EB_CONTRALID"].ToString(),
                        EB_RULE_TEXT = DT.Rows[i]["EB_RULE_TEXT"].ToString(),
                        Rule_Obj = (DT.Rows[i]["EB_RULE_TEXT"].ToString() == "" ? null : common.JsonToObj<List<MemoryCondition>>(DT.Rows[i]["EB_RULE_TEXT"].ToString()))
                    };
                    lstPRULE.Add(Mod);
                }
                return lstPRULE;
            }
        }
        /// <summary>
        /// 从数据库中获得数据权限规则
        /// </summary>
        /// <param name="EB_PERMIT_CODE"></param>
        /// <param name="dic">字段匹配Dictionary Key是原始字段 Value是待替换字段</param>
        /// <returns></returns>
        public static List<MemoryCondition> GetDataRule(string EB_PERMIT_CODE, string EB_CONTRALID = "", Dictionary<string, string> dic = null)
        {
            // The list comes from common.GetCache with DataPermitRules as its loader under the key
            // "DataRuleText", so the same rule objects can be returned to many callers.
            var lstResult = common.GetCache(DataPermitRules, "DataRuleText", 60);
            // Single throws when no rule, or more than one rule, has this permit code and control
            // id; EB_CONTRALID defaults to the empty string, so callers that omit it only match
            // rules stored with an empty control id.
            EB_DATAPERMIT_RULE Mod = lstResult.Single(o => o.EB_PERMIT_CODE == EB_PERMIT_CODE && o.EB_CONTRALID == EB_CONTRALID);
            // The text is parsed again rather than reusing Rule_Obj because convertmc rewrites
            // conditions in place; working on a fresh copy keeps the cached Rule_Obj unchanged. A
            // rule with empty text yields null.
            List<MemoryCondition> result = replace_mc(Mod.Rule_Obj == null ? null : common.JsonToObj<List<MemoryCondition>>(Mod.EB_RULE_TEXT), dic);
            return result;
        }
        /// <summary>
        /// 获得参数配置中ARGUMENT获得表名 WTPM_PERSON,CALL_INFO
        /// </summary>
        /// <param name="EB_PERMIT_CODE"></param>
        /// <returns></returns>
        public static List<EB_P_TABLES> GetParamTable(string EB_PERMIT_CODE)
        {
            // Only the first EB_PERMITINFO row for the code is used; with no row the result is an
            // empty list.
            using (DataAccess DA = new DataAccess())
            {
                List<EB_P_TABLES> lstTabes = new List<EB_P_TABLES>();
                DataTable DT = DA.GetTable("select EB_TABLES from EB_PERMITINFO where EB_PERMITCODE = " + DA.parse(EB_PERMIT_CODE), null, null, CommandType.Text);
                if (DT.Rows.Count > 0)
                {
                    // Split does not trim, so "WTPM_PERSON,CALL_INFO" gives two table names, while
                    // a space after a comma stays part of the next name and then matches no table
                    // in GetParamField.
                    string[] sTables = DT.Rows[0]["EB_TABLES"].ToString().Split(',');
                    for (int i = 0; i < sTables.Length; i++)
                    {
                        EB_P_TABLES table = new EB_P_TABLES();
                        table.TABLENAME = sTables[i];
                        // Each table name triggers its own column query through GetParamField,
                        // with a separate DataAccess.
                        table.FIELDS = GetParamField(sTables[i]);
                        lstTabes.Add(table);
                    }
                }
                return lstTabes;
            }
        }
        /// <summary>
        /// 获得表中的字段
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static List<EB_P_TABLE_FIELD> GetParamField(string table)
        {
            using (DataAccess DA = new DataAccess())
            {
                List<EB_P_TABLE_FIELD> lstFields = new List<EB_P_TABLE_FIELD>();
                // USER_TAB_COLS is Oracle's view of columns in the current user's tables;
                // TABLE_NAME is compared exactly, so the name must match its stored case. An
                // unknown table gives an empty field list.
                DataTable DT = DA.GetTable("select * from USER_TAB_COLS where TABLE_NAME = " + DA.parse(table), null, null, CommandType.Text);
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    EB_P_TABLE_FIELD field = new EB_P_TABLE_FIELD();
                    field.COLUMN_NAME = DT.Rows[i]["COLUMN_NAME"].ToString();
                    field.DATA_TYPE = DT.Rows[i]["DATA_TYPE"].ToString();
                    lstFields.Add(field);
                }
                return lstFields;
            }
        }
        /// <summary>
        /// 获得明细数据权限规则
        /// </summary>
        /// <returns></returns>
        public static List<EB_FIELDPERMIT_RULE> GetFieldRules()
        {
            // Loader for the field-rule cache used by GetRuleText; as with DataPermitRules, empty
            // rule text leaves Rule_Obj null.
            using (DataAccess DA = new DataAccess())
            {
                List<EB_FIELDPERMIT_RULE> lstPRULE = new List<EB_FIELDPERMIT_RULE>();
                DataTable DT = DA.GetTable("select * from EB_FIELDPERMIT_RULE", null, null, CommandType.Text);
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    EB_FIELDPERMIT_RULE Mod = new EB_FIELDPERMIT_RULE()
                    {
                        EB_PERMIT_CODE = DT.Rows[i]["EB_PERMIT_CODE"].ToString(),
                        EB_FIELD = DT.Rows[i]["EB_FIELD"].ToString(),
                        EB_RULE_TEXT = DT.Rows[i]["EB_RULE_TEXT"].ToString(),
                        Rule_Obj = (DT.Rows[i]["EB_RULE_TEXT"].ToString() == "" ? null : common.JsonToObj<List<MemoryCondition>>(DT.Rows[i]["EB_RULE_TEXT"].ToString())),
                    };
                    lstPRULE.Add(Mod);
                }
                return lstPRULE;
            }
        }
        /// <summary>
        /// 获得明细数据权限集合模型
        /// </summary>
        /// <param name="EB_PERMIT_CODE">明细数据的参数</param>
        /// <returns></returns>
        public static List<EB_FIELDPERMIT_RULE> GetRuleText(string EB_PERMIT_CODE)
        {
            // Unlike GetDataRule, this returns the cached rule objects themselves and never fails
            // on a missing permit code: with no match the list is empty.
            var FieldPermit = common.GetCache(GetFieldRules, "FieldRuleText", 60);
            List<EB_FIELDPERMIT_RULE> lstMod = FieldPermit.Where(o => o.EB_PERMIT_CODE == EB_PERMIT_CODE).ToList();
            return lstMod;
        }
        /// <summary>
        /// 如果需要字段匹配就替换
        /// </summary>
        /// <param name="l_mc"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static List<MemoryCondition> replace_mc(List<MemoryCondition> l_mc, Dictionary<string, string> dic)
        {
            // Null in gives null out, which GetDataRule passes on for rules without conditions.
            if (l_mc == null)
            {
                return null;
            }
            List<MemoryCondition> l = new List<MemoryCondition>(l_mc.Count);
            // convertmc edits each condition in place and returns the same object, so the method
            // returns the list passed in, with its items already renamed; nested sub-condition
            // lists are handled by the recursive call.
            foreach (var mc in l_mc)
            {
                var m = convertmc(mc, dic);
                if (mc.subCondition != null)
                {
                    m.subCondition = mc.subCondition;
                    m.subCondition.l_Condition = replace_mc(mc.subCondition.l_Condition, dic);
                }
                l.Add(m);
            }
            return l_mc;
        }
        /// <summary>
        /// Renames only when a dictionary is given and the condition has both a non-empty Field and
        /// a non-null value. Example: with dic {"A_CODE":"B_CODE"}, a condition with Field "A_CODE"
        /// and value "x" becomes Field "B_CODE"; a value whose string form is itself a key, say
        /// "A_CODE", is replaced by "B_CODE" as well.
        /// </summary>
        public static MemoryCondition convertmc(MemoryCondition mc, Dictionary<string, string> dic)
        {
            if (dic != null)
            {
                if (!string.IsNullOrEmpty(mc.Field) && mc.value != null)
                {
                    if (dic.Keys.Contains(mc.Field))
                    {
                        mc.Field = dic[mc.Field];
                    }
                    if (dic.Keys.Contains(mc.value.ToString()))
                    {
                        mc.value = dic[mc.value.ToString()];
                    }
                }
            }
            return mc;
        }

        /// <summary>
        /// 新增数据角色
        /// </summary>
        public static void Permission_DataPermit_Save(SYSBase.Model.EB_DATA_ROLE role)
        {
            using (DataAccess DA = new DataAccess())
            {
                DA.RunQuery("insert into EB_DATA_ROLE (EB_ROLE_CODE, EB_TEXT) values (?, ?)", new List<dsParams>() { new dsParams("EB_ROLE_CODE", role.EB_ROLE_CODE), new dsParams("EB_TEXT", role.EB_TEXT) });
            }
        }
        /// <summary>
        /// 修改数据角色名称
        /// </summary>
        public static void Permission_DataPermit_Update(SYSBase.Model.EB_DATA_ROLE role)
        {
            using (DataAccess DA = new DataAccess())
            {
                DA.RunQuery("update EB_DATA_ROLE set EB_TEXT = ? where EB_ROLE_CODE = ?", new List<dsParams>() { new dsParams("EB_TEXT", role.EB_TEXT), new dsParams("EB_ROLE_CODE", role.EB_ROLE_CODE) });
            }
        }
        /// <summary>
        /// 删除数据角色及其数据权限规则
        /// </summary>
        public static void Permission_DataPermit_Delete(string code)
        {
            using (DataAccess DA = new DataAccess())
            {
                // Both deletes go to TransRunQuery in one list, rules for the role first and the
                // role row second.
                DA.TransRunQuery(new List<TransParams>()
                {
                    new TransParams("delete from EB_DATAPERMIT_RULE where EB_RULE_CODE = ?", new List<dsParams>() { new dsParams("EB_RULE_CODE", code) }),
                    new TransParams("delete from EB_DATA_ROLE where EB_ROLE_CODE = ?", new List<dsParams>() { new dsParams("EB_ROLE_CODE", code) })
                });
            }
        }
        /// <summary>
        /// 获取数据角色，id 为空时返回全部
        /// </summary>
        public static IList<SYSBase.Model.EB_DATA_ROLE> Permission_GetDataRole(string id)
        {
            using (DataAccess DA = new DataAccess())
            {
                // Null or empty id returns every role ordered by EB_ROLE_CODE; otherwise the list
                // holds the matching role or is empty.
                if (string.IsNullOrEmpty(id))
                {
                    return ConvertTable.ToList<SYSBase.Model.EB_DATA_ROLE>(DA.GetTable("select * from EB_DATA_ROLE order by EB_ROLE_CODE"));
                }
                return ConvertTable.ToList<SYSBase.Model.EB_DATA_ROLE>(DA.GetTable("select * from EB_DATA_ROLE where EB_ROLE_CODE = ?", new List<dsParams>() { new dsParams("EB_ROLE_CODE", id) }));
            }
        }
        /// <summary>
        /// 每个需要数据权限的权限编号（EB_ISDATAPERMIT = '1'）是否已为该数据角色设置规则
        /// </summary>
        public static Dictionary<string, bool> Get_DataPermitHaving(string data_role_code)
        {
            using (DataAccess DA = new DataAccess())
            {
                Dictionary<string, bool> result = new Dictionary<string, bool>();
                // Every permit with EB_ISDATAPERMIT = '1' gets an entry, using a correlated count
                // of this role's rules for that permit.
                DataTable DT = DA.GetTable("select p.STR_PERMIT_CODE, (select count(1) from EB_DATAPERMIT_RULE r where r.EB_PERMIT_CODE = p.STR_PERMIT_CODE and r.EB_RULE_CODE = ?) as THECOUNT from EB_PERMITINFO p where p.EB_ISDATAPERMIT = '1'", new List<dsParams>() { new dsParams("EB_RULE_CODE", data_role_code) });
                foreach (DataRow row in DT.Rows)
                {
                    // A count of 2 gives true and 0 gives false; the indexer overwrites rather
                    // than throwing if the same permit code comes back twice.
                    result[row["STR_PERMIT_CODE"].ToString()] = Convert.ToInt32(row["THECOUNT"]) > 0;
                }
                return result;
            }
        }
        /// <summary>
        /// 保存数据角色在某权限上的规则：替换原有的条件及明细，规则指向新条件，规则描述为条件的 EB_JSON
        /// </summary>
        public static bool SaveDataPermit(global::Model.EB_CONDITION obj, List<global::Model.EB_CONDITION_DETAIL> details, string rolecode, string permitcode)
        {
            using (DataAccess DA = new DataAccess())
            {
                List<TransParams> l_tp = new List<TransParams>();
                // The id of the condition behind the current rule, looked up before anything is
                // removed so its old condition and details can be deleted in the same batch.
                string old = DA.GetStringValue("select EB_CONTRALID from EB_DATAPERMIT_RULE where EB_RULE_CODE = ? and EB_PERMIT_CODE = ?", new List<dsParams>() { new dsParams("EB_RULE_CODE", rolecode), new dsParams("EB_PERMIT_CODE", permitcode) });
                if (old != "")
                {
                    l_tp.AddRange(ConditionDeleteParams(old));
                }
                l_tp.Add(new TransParams("delete from EB_DATAPERMIT_RULE where EB_RULE_CODE = ? and EB_PERMIT_CODE = ?", new List<dsParams>() { new dsParams("EB_RULE_CODE", rolecode), new dsParams("EB_PERMIT_CODE", permitcode) }));
                // Null details become an empty list so ConditionInsertParams can loop over them;
                // obj.EB_ID must already be set, as it becomes the details' parent id and the
                // rule's EB_CONTRALID.
                l_tp.AddRange(ConditionInsertParams(obj, details ?? new List<global::Model.EB_CONDITION_DETAIL>()));
                l_tp.Add(new TransParams("insert into EB_DATAPERMIT_RULE (EB_RULE_CODE, EB_PERMIT_CODE, EB_CONTRALID, EB_RULE_TEXT) values (?, ?, ?, ?)", new List<dsParams>()
                {
                    new dsParams("EB_RULE_CODE", rolecode), new dsParams("EB_PERMIT_CODE", permitcode), new dsParams("EB_CONTRALID", obj.EB_ID), new dsParams("EB_RULE_TEXT", obj.EB_JSON)
                }));
                // Old condition and details, old rule, new condition and details, new rule: all
                // statements go to one TransRunQuery call, and its result is returned.
                return DA.TransRunQuery(l_tp);
            }
        }
        /// <summary>
        /// 删除一个条件及其明细的语句
        /// </summary>
        public static List<TransParams> ConditionDeleteParams(string id)
        {
            // Details are listed before their condition row, both keyed by the same id.
            return new List<TransParams>()
            {
                new TransParams("delete from EB_CONDITION_DETAIL where EB_CONDITION_ID = ?", new List<dsParams>() { new dsParams("EB_CONDITION_ID", id) }),
                new TransParams("delete from EB_CONDITION where EB_ID = ?", new List<dsParams>() { new dsParams("EB_ID", id) })
            };
        }
        /// <summary>
        /// 写入条件及其明细（明细指向该条件）的语句
        /// </summary>
        public static List<TransParams> ConditionInsertParams(global::Model.EB_CONDITION obj, List<global::Model.EB_CONDITION_DETAIL> details)
        {
            // The condition's insert statements come first in the list, ahead of its details.
            List<TransParams> l_tp = Accessment.Public.OperationSQLParams<global::Model.EB_CONDITION>(obj, Accessment.OperationEnum.Create);
            foreach (var d in details)
            {
                // The parent id is copied onto the caller's detail objects before their SQL is
                // generated, so the detail inserts carry the link.
                d.EB_CONDITION_ID = obj.EB_ID;
            }
            l_tp.AddRange(Accessment.Public.OperationSQLParams<global::Model.EB_CONDITION_DETAIL>(details, Accessment.OperationEnum.Create));
            return l_tp;
        }

    }
    /// <summary>
    /// One table name from EB_PERMITINFO.EB_TABLES together with its columns as read by
    /// GetParamField.
    /// </summary>
    public class EB_P_TABLES
    {
        private string p_tablename;
        public string TABLENAME
        {
            get { return p_tablename; }
            set { p_tablename = value; }
        }

        private List<EB_P_TABLE_FIELD> p_tablefield;
        public List<EB_P_TABLE_FIELD> FIELDS
        {
            get { return p_tablefield; }
            set { p_tablefield = value; }
        }
    }
    /// <summary>
    /// One column's name and data type as read from USER_TAB_COLS.
    /// </summary>
    public class EB_P_TABLE_FIELD
    {
        private string p_columnname;
        public string COLUMN_NAME
        { get { return p_columnname; } set { p_columnname = value; } }
        private string p_datatype;
        public string DATA_TYPE
        { get { return p_datatype; } set { p_datatype = value; } }
    }
    /// <summary>
    /// 表头数据权限规则模型
    /// </summary>
    public class EB_DATAPERMIT_RULE
    {
        /// <summary>
        /// 规则编号
        /// </summary>
        private string p_rule_code;

        /// <summary>
        /// Holds the data role code: SaveDataPermit writes the role code here and
        /// Permission_DataPermit_Delete matches on it.
        /// </summary>
        public string EB_RULE_CODE
        {
            get { return p_rule_code; }
            set { p_rule_code = value; }
        }
        /// <summary>
        /// 权限编号
        /// </summary>
        private string p_permit_ruleid;

        public string EB_PERMIT_CODE
        {
            get { return p_permit_ruleid; }
            set { p_permit_ruleid = value; }
        }
        /// <summary>
        /// 环节权限
        /// </summary>
        private string p_contralid;

        /// <summary>
        /// GetDataRule matches on this together with EB_PERMIT_CODE, and SaveDataPermit stores the
        /// EB_ID of the rule's EB_CONDITION row here.
        /// </summary>
        public string EB_CONTRALID
        {
            get { return p_contralid; }
            set { p_contralid = value; }
        }
        /// <summary>
        /// 规则描述
        /// </summary>
        private string p_rule_text;

        /// <summary>
        /// JSON list of MemoryCondition; DataPermitRules parses it into Rule_Obj, leaving Rule_Obj
        /// null when the text is empty, and SaveDataPermit fills it from the condition's EB_JSON.
        /// </summary>
        public string EB_RULE_TEXT
        {
            get { return p_rule_text; }
            set { p_rule_text = value; }
        }

        /// <summary>
        /// 数据权限模型
        /// </summary>
        public List<MemoryCondition> Rule_Obj { get; set; }
    }
    /// <summary>
    /// 明细数据权限规则模型
    /// </summary>
    public class EB_FIELDPERMIT_RULE
    {
        /// <summary>
        /// 权限编号
        /// </summary>
        private string p_permit_ruleid;

        public string EB_PERMIT_CODE
        {
            get { return p_permit_ruleid; }
            set { p_permit_ruleid = value; }
        }
        /// <summary>
        ///字段
        /// </summary>
        private string p_field;

        public string EB_FIELD
        {
            get { return p_field; }
            set { p_field = value; }
        }
        /// <summary>
        /// 规则描述
        /// </summary>
        private string p_rule_text;

        /// <summary>
        /// Parsed by GetFieldRules into Rule_Obj in the same way, null when empty.
        /// </summary>
        public string EB_RULE_TEXT
        {
            get { return p_rule_text; }
            set { p_rule_text = value; }
        }
        /// <summary>
        /// 明细数据权限模型
        /// </summary>
        public List<MemoryCondition> Rule_Obj { get; set; }
    }
}
