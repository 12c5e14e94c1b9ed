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
            var lstResult = common.GetCache(DataPermitRules, "DataRuleText", 60);
            EB_DATAPERMIT_RULE Mod = lstResult.Single(o => o.EB_PERMIT_CODE == EB_PERMIT_CODE && o.EB_CONTRALID == EB_CONTRALID);
            List<MemoryCondition> result = replace_mc(Mod.Rule_Obj, dic);
            return result;
        }
        /// <summary>
        /// 获得参数配置中ARGUMENT获得表名 WTPM_PERSON,CALL_INFO
        /// </summary>
        /// <param name="EB_PERMIT_CODE"></param>
        /// <returns></returns>
        public static List<EB_P_TABLES> GetParamTable(string EB_PERMIT_CODE)
        {
            using (DataAccess DA = new DataAccess())
            {
                List<EB_P_TABLES> lstTabes = new List<EB_P_TABLES>();
                DataTable DT = DA.GetTable("select EB_TABLES from EB_PERMITINFO where EB_PERMITCODE = " + DA.parse(EB_PERMIT_CODE), null, null, CommandType.Text);
                if (DT.Rows.Count > 0)
                {
                    string[] sTables = DT.Rows[0]["EB_TABLES"].ToString().Split(',');
                    for (int i = 0; i < sTables.Length; i++)
                    {
                        EB_P_TABLES table = new EB_P_TABLES();
                        table.TABLENAME = sTables[i];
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
            List<MemoryCondition> l = new List<MemoryCondition>(l_mc.Count);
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

    }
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

        public string EB_CONTRALID
        {
            get { return p_contralid; }
            set { p_contralid = value; }
        }
        /// <summary>
        /// 规则描述
        /// </summary>
        private string p_rule_text;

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
