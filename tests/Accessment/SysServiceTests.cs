/*
 * Integration tests for the ISYS SOAP operations at SYSBase/SYS.svc, covering login, parameters,
 * users, locks, roles, permits, data permissions, logs, tasks, notices and dimensions. Request
 * bodies are written by hand: Obj emits a data-contract object, Full pads a [Serializable] model
 * with every remaining field as nil, and User, Role, Dimension, Param, Condition and Strings build
 * particular parameters on top of them. Call posts through Soap.Call, Result takes the result
 * element, and Value and IsNil read replies. Codes come from Key, so each test works on fresh
 * records it creates, reads back and usually deletes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace Tests.Accessment
{
    // SYSBase.ISYS served at SYSBase/SYS.svc (basicHttpBinding), called with plain SOAP envelopes.
    public class SysServiceTests
    {
        /// <summary>
        /// Data-contract namespace of the model types most operations take and return.
        /// </summary>
        const string M = Soap.Dc + "SYSBase.Model";
        /// <summary>
        /// Appended inside a start tag to send that element as nil; it declares the i prefix
        /// itself, so it works in any element without an outer declaration.
        /// </summary>
        const string Nil = " i:nil=\"true\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"";

        // Raw XML given as a member value.
        class Raw
        {
            /// <summary>
            /// Obj copies this text unescaped, which lets a nested object or list built by Obj or
            /// Full be passed as a member value.
            /// </summary>
            public string Xml;
            public Raw(string xml) { Xml = xml; }
        }

        static XElement Call(string op, string body = "")
        {
            return Soap.Call("SYSBase/SYS.svc", "ISYS", op, body);
        }

        /// <summary>
        /// Null when the reply has no element whose name ends in Result, as for void operations.
        /// </summary>
        static XElement Result(string op, string body = "")
        {
            return Soap.Result(Call(op, body));
        }

        static bool IsNil(XElement e)
        {
            // A missing element counts as nil too, so an absent result and xsi:nil="true" both
            // read as no value.
            return e == null || (string)e.Attribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance")) == "true";
        }

        static string Key(string prefix)
        {
            // Example: Key("U") is U followed by the first twelve of the GUID's 32 hex digits, 13
            // characters in all; the randomness keeps tests and repeated runs from reusing a code.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        // Name of the field behind an auto-property, as the serializer writes it for [Serializable] models.
        static string Auto(string property)
        {
            // Example: Auto("StrDesc") gives _x003C_StrDesc_x003E_k__BackingField, where _x003C_
            // and _x003E_ are the XML name encoding of the angle brackets in the field name.
            return "_x003C_" + property + "_x003E_k__BackingField";
        }

        static string Value(XElement e, string localName)
        {
            // Searches every descendant and takes the first match, so on a list it reads the first
            // row; gives null instead of throwing when nothing matches.
            XElement found = Soap.Find(e, localName);
            return found == null ? null : found.Value;
        }

        // <name xmlns:a="ns"><a:member>value</a:member>...</name>, members in ordinal order as the serializer wants them.
        static string Obj(string name, string ns, params object[] kv)
        {
            var sb = new StringBuilder("<" + name + " xmlns:a=\"" + ns + "\">");
            var pairs = new List<KeyValuePair<string, object>>();
            // kv alternates member name and value, so it must have even length and every even
            // entry must be a string.
            for (int i = 0; i < kv.Length; i += 2)
            {
                pairs.Add(new KeyValuePair<string, object>((string)kv[i], kv[i + 1]));
            }
            // Ordinal order compares character codes, so EB_CHILDREN_LABEL precedes EB_CREATEBY,
            // and uppercase letters precede underscore, which precedes lowercase; a culture-aware
            // sort could differ.
            foreach (var p in pairs.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                // A null value becomes an empty nil element rather than being left out, so the
                // member is still present in the message.
                if (p.Value == null)
                {
                    sb.Append("<a:" + p.Key + Nil + "/>");
                    continue;
                }
                // Raw text goes in as is, a DateTime is written to the second with no zone part,
                // and any other value goes through Soap.X, which formats it with the invariant
                // culture and escapes it.
                string text = p.Value is Raw ? ((Raw)p.Value).Xml
                    : p.Value is DateTime ? XmlConvert.ToString((DateTime)p.Value, "yyyy-MM-ddTHH:mm:ss")
                    : Soap.X(p.Value);
                sb.Append("<a:" + p.Key + ">" + text + "</a:" + p.Key + ">");
            }
            return sb.Append("</" + name + ">").ToString();
        }

        // A list of one Common.MemoryCondition: field = value.
        static string Condition(string name, string field, string value)
        {
            // The operator is fixed to Equal, and i:type marks the value as an xs:string so the
            // receiver reads it as a string rather than an untyped value.
            return "<" + name + " xmlns:a=\"" + Soap.Dc + "Common\"><a:MemoryCondition><a:Field>" + field + "</a:Field><a:Operator>Equal</a:Operator>"
                + "<a:value i:type=\"b:string\" xmlns:b=\"http://www.w3.org/2001/XMLSchema\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" + Soap.X(value) + "</a:value>"
                + "</a:MemoryCondition></" + name + ">";
        }

        // [Serializable] models need every field in the message: the ones not given are sent as nil.
        static readonly string[] UserFields = ("_dat_create_datetime _dat_entry_date _dat_lastmodify_datetime _dat_leave_date _dat_notice_date _dat_release_date "
            + "_eb_bigdep _eb_createby _eb_datapermit _ebhourly _ebisdelete _ext_info _int_level _roles _search_condition _str_address _str_address2 "
            + "_str_department _str_email _str_identityCard _str_islock _str_issue_user _str_lastmodifyby _str_login_name _str_login_pwd _str_mall_code "
            + "_str_martial_status _str_mobilephone _str_nickname _str_phoneno _str_sex _str_status _str_text _str_user_code _str_zip_code").Split(' ');
        /// <summary>
        /// Short property names mapped through Auto into the field names written for these
        /// [Serializable] models.
        /// </summary>
        static readonly string[] RoleFields = "DatCreateDatetime DatLastmodifyDatetime EbIsdelete Permits StrDesc StrLastmodifyby StrMallCode StrParentCode StrRoleCode Users"
            .Split(' ').Select(Auto).ToArray();
        static readonly string[] PermitFields = "DatCreateDatetime DatLastmodifyDatetime EbIcon EbIsDataPermit EbIsdelete EbUrl IntNodeLevel Roles StrDesc StrLastmodifyby StrModuleCode StrParentCode StrPermitCode"
            .Split(' ').Select(Auto).ToArray();

        static string Full(string name, string[] fields, params object[] kv)
        {
            // Only names actually given go into the set; every listed field not in it is appended
            // as a nil pair, and Obj then sorts the lot. A given name missing from the list is
            // still sent.
            var given = new HashSet<string>();
            for (int i = 0; i < kv.Length; i += 2)
            {
                given.Add((string)kv[i]);
            }
            return Obj(name, M, kv.Concat(fields.Where(f => !given.Contains(f)).SelectMany(f => new object[] { f, null })).ToArray());
        }

        static string Strings(string name, params string[] values)
        {
            // Each value becomes an escaped b:string element in the arrays namespace; no values
            // gives an empty list element.
            return "<" + name + " xmlns:b=\"" + Soap.Arrays + "\">" + string.Concat(values.Select(v => "<b:string>" + Soap.X(v) + "</b:string>")) + "</" + name + ">";
        }

        static string User(string name, string code, string pwd, string department = null, string roleCode = null)
        {
            // One timestamp serves both create and last-modify time, so the two are equal in the
            // message.
            DateTime now = DateTime.Now;
            // The login name is always N plus the code, which later tests read back. With a role
            // code, _roles holds one nested RoleInfo whose only set field is that code; without
            // one, _roles is nil.
            return Full(name, UserFields, "_str_user_code", code, "_str_login_pwd", pwd, "_str_login_name", "N" + code, "_str_mall_code", "M01",
                "_dat_create_datetime", now, "_dat_lastmodify_datetime", now, "_str_lastmodifyby", "test", "_int_level", 0,
                "_str_department", department, "_ebisdelete", "0", "_str_islock", "0",
                "_roles", roleCode == null ? null : new Raw(Full("a:RoleInfo", RoleFields, Auto("StrRoleCode"), roleCode)));
        }

        static string Role(string name, string code, string desc, params string[] permits)
        {
            // Each permit code becomes a PermitInfo with only its code and level 0 set; no permits
            // still sends an empty Permits element rather than nil, because a Raw of an empty
            // string is not null.
            DateTime now = DateTime.Now;
            return Full(name, RoleFields, Auto("StrRoleCode"), code, Auto("StrDesc"), desc, Auto("StrMallCode"), "M01", Auto("StrLastmodifyby"), "test",
                Auto("DatCreateDatetime"), now, Auto("DatLastmodifyDatetime"), now, Auto("EbIsdelete"), "0",
                Auto("Permits"), new Raw(string.Concat(permits.Select(p => Full("a:PermitInfo", PermitFields, Auto("StrPermitCode"), p, Auto("IntNodeLevel"), 0)))));
        }

        static string Dimension(string name, string id, string parent, int level, string desc = "node")
        {
            // EB_ROOT_CODE is the parent when one is given, else the node's own id. Example:
            // Dimension(child, root, 2) stores root as root code while a node under D00 stores
            // D00, which is why GetEBDismensionByRootCode(root) later returns only the child.
            return Obj(name, M, "EB_ID", id, "EB_DESC", desc, "EB_PARENT_CODE", parent, "EB_LEVEL", level, "EB_LASTMODIFYBY", "test",
                "EB_CREATEBY", "test", "EB_ISDELETE", 0, "EB_CHILDREN_LABEL", "sub", "EB_DELETEABLE", 1, "EB_ROOT_CODE", parent ?? id);
        }

        static string Param(string name, string key, string value)
        {
            return Obj(name, M, "str_key", key, "str_value", value);
        }

        static XElement Login(string code, string pwd)
        {
            // Both values are escaped; a wrong password must yield a nil result rather than a
            // fault.
            return Result("login", "<code>" + Soap.X(code) + "</code><pwd>" + Soap.X(pwd) + "</pwd>");
        }

        [Fact]
        public void SysLoginAnswersTheUserAndNilForAWrongPassword()
        {
            XElement user = Login("admin", "admin123");
            Assert.Equal("admin", Value(user, "_str_user_code"));
            Assert.True(IsNil(Login("admin", "wrong")));
        }

        [Fact]
        public void SysParametersCreateGetUpdateQueryDelete()
        {
            // Three fresh keys let both single and list deletion be checked at the end.
            string k1 = Key("K"), k2 = Key("K"), k3 = Key("K");
            Call("Create_Sysparam", Param("newitem", k1, "one"));
            Call("Create_Sysparam", Param("newitem", k2, "two"));
            Call("Create_Sysparam", Param("newitem", k3, "three"));
            Assert.Equal("one", Value(Result("Get_SysparamById", "<id>" + k1 + "</id>"), "str_value"));

            Call("Update_Sysparam", Param("alter", k1, "uno"));
            Assert.Equal("uno", Value(Result("Get_SysparamById", "<id>" + k1 + "</id>"), "str_value"));

            // STR_KEY is matched exactly against k2, so exactly one row must come back, still
            // holding two.
            XElement found = Result("Query_Sysparm", Condition("list", "STR_KEY", k2));
            Assert.Single(found.Elements());
            Assert.Equal("two", Value(found, "str_value"));

            // Delete_SysParm takes a whole parameter object while Delete_SysParmas takes a list of
            // keys; afterwards all three keys must read as nil.
            Call("Delete_SysParm", Param("del", k1, "uno"));
            Call("Delete_SysParmas", Strings("del", k2, k3));
            foreach (string k in new[] { k1, k2, k3 })
            {
                Assert.True(IsNil(Result("Get_SysparamById", "<id>" + k + "</id>")));
            }
        }

        [Fact]
        public void SysRuleMissingOrStaleParameterIsNil()
        {
            // An unknown key reads as nil, and an update aimed at a deleted key must not bring the
            // row back.
            Assert.True(IsNil(Result("Get_SysparamById", "<id>" + Key("NOPE") + "</id>")));
            string k = Key("K");
            Call("Create_Sysparam", Param("newitem", k, "old"));
            Call("Delete_SysParm", Param("del", k, "old"));
            Call("Update_Sysparam", Param("alter", k, "stale"));
            Assert.True(IsNil(Result("Get_SysparamById", "<id>" + k + "</id>")));
        }

        [Fact]
        public void SysChangePasswordTakesEffectAtLogin()
        {
            string code = Key("U");
            Call("Save_UserInfo", User("user", code, "old"));
            // The password change takes a whole user object; afterwards only the new password may
            // log in, and a change for an unknown code must fault.
            Call("SYSInfo_ChangePwd", User("user", code, "new"));
            Assert.Equal(code, Value(Login(code, "new"), "_str_user_code"));
            Assert.True(IsNil(Login(code, "old")));
            Assert.Throws<SoapFaultException>(() => Call("SYSInfo_ChangePwd", User("user", Key("NOUSER"), "x")));
        }

        [Fact]
        public void SysUsersSaveUpdateGetListDelete()
        {
            string a = Key("U"), b = Key("U"), c = Key("U");
            foreach (string code in new[] { a, b, c })
            {
                Call("Save_UserInfo", User("user", code, "pw"));
            }
            Assert.Equal("N" + a, Value(Result("Get_UsesrInfoById", "<id>" + a + "</id>"), "_str_login_name"));

            Call("Update_UserInfo", User("user", a, "pw2"));
            Assert.Equal("pw2", Value(Result("Get_UsesrInfoById", "<id>" + a + "</id>"), "_str_login_pwd"));

            // The condition field is qualified with userinfo., and matching b exactly must return
            // one user.
            XElement list = Result("Get_UserInfo", Condition("condition", "userinfo.str_user_code", b));
            Assert.Single(list.Elements());
            Assert.Equal(b, Value(list, "_str_user_code"));

            // Single delete sends the whole user, list delete only the codes; all three must then
            // read as nil.
            Call("Delete_UserInfo", User("user", a, "pw2"));
            Call("Delete_UserInfos", Strings("del", b, c));
            foreach (string code in new[] { a, b, c })
            {
                Assert.True(IsNil(Result("Get_UsesrInfoById", "<id>" + code + "</id>")));
            }
        }

        [Fact]
        public void SysLockListAndUnlock()
        {
            // The department dimension and the role are created first, then the user is saved
            // pointing at both.
            string dept = Key("D"), role = Key("R"), user = Key("U");
            Assert.True((bool)Result("AddEBDismension", Dimension("model", dept, "D00", 1)));
            Call("Permission_SaveRole", Role("role", role, "r"));
            Call("Save_UserInfo", User("user", user, "pw", dept, role));

            // lockUsers answers a boolean; the code must then appear in Get_LockUser and vanish
            // after UserUnlock, which takes a list of codes.
            Assert.True((bool)Result("lockUsers", "<Usercode>" + user + "</Usercode>"));
            Assert.Contains(user, Result("Get_LockUser").Elements().Select(e => Value(e, "_str_user_code")));
            Call("UserUnlock", Strings("list", user));
            Assert.DoesNotContain(user, Result("Get_LockUser").Elements().Select(e => Value(e, "_str_user_code")));
        }

        [Fact]
        public void SysRuleLockedUserIsFlaggedLockedAtLogin()
        {
            string user = Key("U");
            Call("Save_UserInfo", User("user", user, "pw"));
            // Login still answers a locked user, with _str_islock moving from 0 to 1 and back
            // after unlock.
            Assert.Equal("0", Value(Login(user, "pw"), "_str_islock"));
            Result("lockUsers", "<Usercode>" + user + "</Usercode>");
            Assert.Equal("1", Value(Login(user, "pw"), "_str_islock"));
            Call("UserUnlock", Strings("list", user));
            Assert.Equal("0", Value(Login(user, "pw"), "_str_islock"));
        }

        [Fact]
        public void SysPermitsAndRolesListSaveUpdateDelete()
        {
            XElement permits = Result("Permission_GetPermitList");
            Assert.Contains("P_USER", permits.Elements().Select(e => Value(e, Auto("StrPermitCode"))));

            string role = Key("R");
            Call("Permission_SaveRole", Role("role", role, "first", "P_SYS", "P_USER"));
            // The role list is searched for the fresh code, and its Permits list must hold the two
            // codes sent.
            XElement saved = Result("Permission_GetRoleList").Elements().Single(e => Value(e, Auto("StrRoleCode")) == role);
            Assert.Equal(2, Soap.Find(saved, Auto("Permits")).Elements().Count());

            // Updating with P_SYS alone must replace the role's permits rather than add to them,
            // and must store the new description.
            Call("Permission_UpdateRole", Role("role", role, "second", "P_SYS"));
            XElement updated = Result("Permission_GetRoleList").Elements().Single(e => Value(e, Auto("StrRoleCode")) == role);
            Assert.Equal("second", updated.Elements().Single(e => e.Name.LocalName == Auto("StrDesc")).Value);
            Assert.Single(Soap.Find(updated, Auto("Permits")).Elements());

            Call("Permission_DeleteRole", Role("role", role, "second"));
            Assert.DoesNotContain(role, Result("Permission_GetRoleList").Elements().Select(e => Value(e, Auto("StrRoleCode"))));
        }

        [Fact]
        public void SysDataRolesRulesAndSavedCondition()
        {
            string code = Key("DR"), cond = Key("C");
            // Data roles are sent with Obj alone, without Full's nil padding.
            Call("Permission_DataPermit_Save", Obj("role", M, "EB_ROLE_CODE", code, "EB_TEXT", "data role"));
            Call("Permission_DataPermit_Update", Obj("role", M, "EB_ROLE_CODE", code, "EB_TEXT", "renamed"));
            Assert.Equal("renamed", Value(Result("Permission_GetDataRole", "<id>" + code + "</id>"), "EB_TEXT"));

            string json = "[{\"Field\":\"STR_MALL_CODE\",\"Operator\":2,\"value\":\"M01\"}]";
            // Four parameters in one body: the condition, a list of its detail rows, the role code
            // and the permit code. These models use the Model namespace, not SYSBase.Model.
            Assert.True((bool)Result("SaveDataPermit",
                Obj("obj", Soap.Dc + "Model", "EB_ID", cond, "EB_MODULE", "P_USER", "EB_JSON", json, "EB_ISDEFAULT", "0", "EB_ISDATARULE", "1", "EB_LASTMODIFYBY", "test")
                + "<details xmlns:a=\"" + Soap.Dc + "Model\">" + Obj("a:EB_CONDITION_DETAIL", Soap.Dc + "Model", "EB_ID", Key("CD"), "EB_FIELD", "STR_MALL_CODE", "EB_VALUE", "M01", "EB_CONDITION_ID", cond) + "</details>"
                + "<rolecode>" + code + "</rolecode><permitcode>P_USER</permitcode>"));

            XElement rule = Result("GetDataPermit", "<role>" + code + "</role><permit>P_USER</permit>");
            // The stored rule must point back to the condition id and keep the JSON text character
            // for character.
            Assert.Equal(cond, Value(rule, "EB_CONTRALID"));
            Assert.Equal(json, Value(rule, "EB_RULE_TEXT"));
            // Get_DataPermitHaving answers key and value pairs; after saving, P_USER must map to
            // true for this role.
            XElement having = Result("Get_DataPermitHaving", "<data_role_code>" + code + "</data_role_code>");
            XElement pUser = having.Elements().Single(e => Value(e, "Key") == "P_USER");
            Assert.Equal("true", Value(pUser, "Value"));

            Call("Permission_DataPermit_Delete", "<code>" + code + "</code>");
            // After deletion the role lookup answers an empty list, and the rule for the same role
            // and permit reads as nil.
            Assert.Empty(Result("Permission_GetDataRole", "<id>" + code + "</id>").Elements());
            Assert.True(IsNil(Result("GetDataPermit", "<role>" + code + "</role><permit>P_USER</permit>")));
        }

        [Fact]
        public void SysLogsWriteAndReport()
        {
            string user = Key("LU"), tag = Key("msg");
            // Each message starts with this run's tag, so the report checks below pick out only
            // these entries.
            Assert.True((bool)Result("WriteLog", "<message>" + tag + " plain</message><t>Info</t>"));
            Assert.True((bool)Result("WriteLogWithIp", "<message>" + tag + " ip</message><t>Warn</t><IpAddress>10.0.0.1</IpAddress>"));
            Assert.True((bool)Result("WriteLogWithUser", "<message>" + tag + " user</message><t>Error</t><UserId>" + user + "</UserId>"));
            Assert.True((bool)Result("WriteLogWithAll", "<message>" + tag + " all</message><t>Error</t><IpAddress>10.0.0.2</IpAddress><UserId>" + user + "</UserId>"));

            // The range runs from midnight yesterday to midnight two days ahead, covering entries
            // just written in local time.
            string range = "<datefrom>" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ss") + "</datefrom><dateto>" + DateTime.Today.AddDays(2).ToString("yyyy-MM-ddTHH:mm:ss") + "</dateto>";
            // Filtering by user must return exactly the two entries written with a UserId; report
            // rows are the descendants named Table.
            XElement byUser = Result("SysLogReport", range + "<level></level><usercode>" + user + "</usercode>");
            var rows = byUser.Descendants().Where(e => e.Name.LocalName == "Table").ToList();
            Assert.Equal(new[] { tag + " all", tag + " user" }, rows.Select(r => Value(r, "eb_message")).OrderBy(s => s));
            Assert.Equal("10.0.0.2", Value(rows.Single(r => Value(r, "eb_message") == tag + " all"), "eb_ipaddress"));

            // With level WARN and a nil user, this run's only matching entry must be the one
            // written as Warn.
            XElement byLevel = Result("SysLogReport", range + "<level>WARN</level><usercode" + Nil + "/>");
            var messages = byLevel.Descendants().Where(e => e.Name.LocalName == "eb_message").Select(e => e.Value).Where(m => m.StartsWith(tag)).ToList();
            Assert.Equal(new[] { tag + " ip" }, messages);
            // With every filter nil, the report must include the entry written without IP or user.
            XElement all = Result("SysLogReport", "<datefrom" + Nil + "/><dateto" + Nil + "/><level" + Nil + "/><usercode" + Nil + "/>");
            Assert.Contains(tag + " plain", all.Descendants().Where(e => e.Name.LocalName == "eb_message").Select(e => e.Value));
        }

        [Fact]
        public void SysTasksInsertListUpdateDelete()
        {
            string user = Key("TU");
            DateTime from = DateTime.Today.AddHours(9);
            // Builds a task with the given code and title for this run's user, one hour long from
            // nine today.
            Func<string, int, string, string> task = (name, taskCode, title) => Obj(name, M, Auto("EbTaskCode"), taskCode, Auto("EbUserCode"), user, Auto("EbTitle"), title,
                Auto("EbDesc"), "desc", Auto("EbFrom"), from, Auto("EbTo"), from.AddHours(1), Auto("EbAllDay"), "0", Auto("EbColor"), 3);
            // Insert sends code 0 and must answer 1; the code the task actually gets is then read
            // back from the user's list.
            Assert.Equal(1, (int)Result("EbTask_Insert", task("insert", 0, "first")));

            XElement mine = Result("EbTask_GetListBycode", "<usercode>" + user + "</usercode>");
            Assert.Single(mine.Elements());
            int code = int.Parse(Value(mine, Auto("EbTaskCode")));
            Assert.Contains(code.ToString(), Result("EbTask_GetList").Elements().Select(e => Value(e, Auto("EbTaskCode"))));

            // Update and delete both identify the task by the code read back.
            Call("EbTask_Update", task("update", code, "second"));
            Assert.Equal("second", Value(Result("EbTask_GetListBycode", "<usercode>" + user + "</usercode>"), Auto("EbTitle")));

            Call("EbTask_Delete", task("del", code, "second"));
            Assert.Empty(Result("EbTask_GetListBycode", "<usercode>" + user + "</usercode>").Elements());
        }

        [Fact]
        public void SysNoticesCreateUpdateDelete()
        {
            string code = Key("N");
            // Builds a notice with this code; modified is null on create and update and the stored
            // time on delete.
            Func<string, string, DateTime?, string> notice = (name, title, modified) => Obj(name, M, "EB_NOTICES_CODE", code, "EB_TITLE", title, "EB_CONTENT", "text",
                "EB_PROMULGATOR", "admin", "EB_TOP", 0, "EB_ISDELETE", 0, "EB_CREATE_DATETIME", modified, "EB_LASTMODIFY_DATETIME", modified, "EB_LASTMODIFYBY", "admin", "EB_CREATEBY", "admin");
            Func<string[], string> details = rs => "<detailList xmlns:a=\"" + M + "\">" + string.Concat(rs.Select(r => Obj("a:EB_NOTICES_DETAIL", M, "EB_NOTICES_CODE", code, "EB_RECIPIENT", r))) + "</detailList>";

            // A create with recipients u1 and u2 must succeed, a second create with the same code
            // must fault, and an update must replace the recipients with u2 and u3.
            Assert.True((bool)Result("NoticesCreate", notice("notices", "first", null) + details(new[] { "u1", "u2" })));
            Assert.Throws<SoapFaultException>(() => Call("NoticesCreate", notice("notices", "again", null) + details(new string[0])));
            Assert.True((bool)Result("NoticesUpdate", notice("notices", "second", null) + details(new[] { "u2", "u3" })));

            // These checks read the notice tables directly with SQL.
            using (var da = Db.Corelib("accessment"))
            {
                Assert.Equal("second", da.GetStringValue("select EB_TITLE from EB_NOTICES where EB_NOTICES_CODE = '" + code + "'"));
                // group_concat with order by turns the recipients into one sorted comma list,
                // u2,u3 after the update.
                Assert.Equal("u2,u3", da.GetStringValue("select group_concat(EB_RECIPIENT order by EB_RECIPIENT) from EB_NOTICES_DETAIL where EB_NOTICES_CODE = '" + code + "'"));
                // The stored last-modify time is read back so the delete request carries the same
                // value.
                DateTime modified = (DateTime)da.GetTable("select EB_LASTMODIFY_DATETIME from EB_NOTICES where EB_NOTICES_CODE = '" + code + "'").Rows[0][0];

                // Deletion must only flag the notice with EB_ISDELETE 1 while removing all of its
                // recipient rows.
                Assert.True((bool)Result("NoticesDetele", "<list xmlns:a=\"" + M + "\">" + notice("a:EB_NOTICES", "second", modified) + "</list>"));
                Assert.Equal("1", da.GetStringValue("select EB_ISDELETE from EB_NOTICES where EB_NOTICES_CODE = '" + code + "'"));
                Assert.Equal("0", da.GetStringValue("select count(*) from EB_NOTICES_DETAIL where EB_NOTICES_CODE = '" + code + "'"));
            }
        }

        [Fact]
        public void SysDimensionsNineOperations()
        {
            string root = Key("DR"), child = Key("DC");
            // A root under D00 with one child, so each lookup below has a known answer.
            Assert.True((bool)Result("AddEBDismension", Dimension("model", root, "D00", 1)));
            Assert.True((bool)Result("AddEBDismension", Dimension("model", child, root, 2)));

            Assert.Contains(root, Result("GetAllEBDismension").Elements().Select(e => Value(e, "EB_ID")));
            Assert.Equal(new[] { child }, Result("GetEBDismensionByParent", "<parent>" + root + "</parent>").Elements().Select(e => Value(e, "EB_ID")));
            Assert.Contains(child, Result("GetEBDismensionByLevel", "<level>2</level>").Elements().Select(e => Value(e, "EB_ID")));
            Assert.Contains("2", Result("GetEBDismensionLevel").Elements().Select(e => e.Value));
            Assert.Equal(new[] { child }, Result("GetEBDismensionByRootCode", "<code>" + root + "</code>").Elements().Select(e => Value(e, "EB_ID")));
            // HaveChild reads 1 for a node that has a child.
            Assert.Equal("1", Value(Result("GetEBDismensionByCode", "<code>" + root + "</code>"), "HaveChild"));

            Assert.True((bool)Result("UpdateEBDismension", Dimension("model", child, root, 2, "renamed")));
            Assert.Equal("renamed", Value(Result("GetEBDismensionByCode", "<code>" + child + "</code>"), "EB_DESC"));

            // The child goes first; the root delete is expected to succeed only once the root has
            // no children, as the next test checks.
            Assert.True((bool)Result("DeleteEBDismension", "<code>" + child + "</code>"));
            Assert.True(IsNil(Result("GetEBDismensionByCode", "<code>" + child + "</code>")));
            Assert.True((bool)Result("DeleteEBDismension", "<code>" + root + "</code>"));
        }

        [Fact]
        public void SysRuleDimensionWithChildrenIsNotDeleted()
        {
            string root = Key("DR"), child = Key("DC");
            Result("AddEBDismension", Dimension("model", root, "D00", 1));
            Result("AddEBDismension", Dimension("model", child, root, 2));
            // Deletion answers false while a child exists, and the root must still be readable;
            // both rows stay behind.
            Assert.False((bool)Result("DeleteEBDismension", "<code>" + root + "</code>"));
            Assert.False(IsNil(Result("GetEBDismensionByCode", "<code>" + root + "</code>")));
        }

        [Fact]
        public void SysUserDepartments()
        {
            string dept = Key("D"), user = Key("U");
            Result("AddEBDismension", Dimension("model", dept, "D00", 1, "Sales"));
            Call("Save_UserInfo", User("user", user, "pw", dept));
            // UserDepartment must list the user with the department's code and name and the login
            // name that User builds.
            XElement mine = Result("UserDepartment").Elements().Single(e => Value(e, Auto("UserCode")) == user);
            Assert.Equal(dept, Value(mine, Auto("DepartmentCode")));
            Assert.Equal("Sales", Value(mine, Auto("DepartmentName")));
            Assert.Equal("N" + user, Value(mine, Auto("UserName")));
        }
    }
}
