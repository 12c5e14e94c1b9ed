/*
 * Reads permits, and roles with their permits, from the EB_PERMITINFO, EB_ROLEINFO and
 * EB_ROLEPERMIT tables through DataAccess, mapping each DataRow to model objects. Role writes are
 * built as lists of SQL text with quoted values passed through EscapeSql, and each list runs in
 * one TransRunQuery call. A role update rebuilds that role's permit links, then walks descendant
 * roles by StrParentCode and queues deletes for their permits outside the updated set. To do that
 * walk it first reloads every role through Permission_GetRoleListBySql. Every public method
 * rethrows failures as a new Exception whose message is "SYS" plus the original message.
 */
using SYSBase;
using SYSBase.Model;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Linq;

namespace SYSBase.DAL
{
    public static class Permission
    {
        /// <summary>
        /// Returns each permit row whose EB_ISDELETE is '0', in the order the table returns them; a
        /// DBNull date or node level becomes an empty string, which makes Parse throw into the
        /// catch.
        /// </summary>
        public static IList<PermitInfo> Permisssion_GetPermitListBySql()
        {
            using (DataAccess dal = new DataAccess())
            {
                try
                {
                    IList<PermitInfo> permitInfos = new List<PermitInfo>();
                    string sql = @"SELECT * FROM EB_PERMITINFO WHERE EB_ISDELETE='0'";
                    DataTable dtpermits = dal.GetTable(sql, null, null, CommandType.Text);
                    foreach (DataRow dr in dtpermits.Rows)
                    {
                        PermitInfo permitinfo = new PermitInfo();
                        permitinfo.DatCreateDatetime = DateTime.Parse(dr["EB_CREATE_DATETIME"].ToString());
                        permitinfo.DatLastmodifyDatetime = DateTime.Parse(dr["EB_LASTMODIFY_DATETIME"].ToString());
                        permitinfo.EbIcon = dr["EB_ICON"].ToString();
                        permitinfo.EbIsdelete = dr["EB_ISDELETE"].ToString();
                        // Both an empty string and DBNull (which ToString turns into "") become
                        // null, so callers can test a permit for having no link by checking for
                        // null.
                        permitinfo.EbUrl = dr["EB_URL"].ToString().Equals("") ? null : dr["EB_URL"].ToString();
                        permitinfo.IntNodeLevel = int.Parse(dr["INT_NODELEVEL"].ToString());
                        permitinfo.StrDesc = dr["STR_DESC"].ToString();
                        permitinfo.StrLastmodifyby = dr["EB_LASTMODIFYBY"].ToString();
                        permitinfo.StrModuleCode = dr["STR_MODULE_CODE"].ToString();
                        /*判断是否是顶级节目*/
                        permitinfo.StrParentCode = dr.Field<string>("STR_PARENTCODE") == "" ? null : dr.Field<string>("STR_PARENTCODE");
                        // The parent code line above reads DBNull as null and also maps "" to
                        // null, so top-level permits always carry a null parent.
                        permitinfo.StrPermitCode = dr["STR_PERMIT_CODE"].ToString();
                        permitinfo.EbIsDataPermit = dr["EB_ISDATAPERMIT"].ToString();
                        permitInfos.Add(permitinfo);
                    }
                    return permitInfos;
                }
                catch (Exception ex)
                {
                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Returns every EB_ROLEINFO row with no delete filter, and fills Permits using only two
        /// queries in total rather than one query per role.
        /// </summary>
        public static IList<RoleInfo> Permission_GetRoleListBySql()
        {
            using (DataAccess dal = new DataAccess())
            {
                try
                {
                    /*获得所有的角色列表，角色与权限的关系列表通过一条select语句直接从角色权限表与权限表取出，避免对每个角色循环查询关系列表，再用linq按角色筛选*/
                    List<RoleInfo> roleInfos = new List<RoleInfo>();
                    string sqlrole = "select * from eb_roleinfo";
                    // The join yields one row per role–permit pair, holding the role code plus all
                    // permit columns; deleted permits stay in the result and are filtered out per
                    // role below.
                    string rolepermit = @"select r.str_role_code,p.* from eb_rolepermit r join eb_permitinfo p on r.str_permit_code=p.str_permit_code";
                    DataTable dtroles = dal.GetTable(sqlrole, null, null, CommandType.Text);
                    DataTable dtrolepermit = dal.GetTable(rolepermit, null, null, CommandType.Text);
                    foreach (DataRow drrole in dtroles.Rows)
                    {
                        /*初始化没有具体的permitList对象集合的roleInfo*/
                        RoleInfo roleInfo = new RoleInfo();
                        roleInfo.DatCreateDatetime = DateTime.Parse(drrole["EB_CREATE_DATETIME"].ToString());
                        roleInfo.DatLastmodifyDatetime = DateTime.Parse(drrole["EB_LASTMODIFY_DATETIME"].ToString());
                        roleInfo.StrDesc = drrole["STR_DESC"].ToString();
                        roleInfo.StrLastmodifyby = drrole["EB_LASTMODIFYBY"].ToString();
                        roleInfo.StrMallCode = drrole["STR_MALL_CODE"].ToString();
                        // DBNull and "" both become null here, so root roles never match a parent
                        // code in del_children_role_permit.
                        roleInfo.StrParentCode = drrole["STR_PARENTCODE"].ToString() == "" ? null : drrole["STR_PARENTCODE"].ToString();
                        roleInfo.StrRoleCode = drrole["STR_ROLE_CODE"].ToString();
                        roleInfo.Users = null;
                        // ForAll runs the lambda on several threads at once, so results go into a
                        // thread-safe bag, and the order of the resulting Permits is not fixed.
                        ConcurrentBag<PermitInfo> pibs = new ConcurrentBag<PermitInfo>();
                        // The whole join table is scanned once per role. Example: with rows
                        // (A,p1,'0'), (A,p2,'1') and (B,p1,'0'), role A gets only p1.
                        dtrolepermit.AsEnumerable().AsParallel().Where(q => q.Field<string>("STR_ROLE_CODE") == roleInfo.StrRoleCode && q.Field<string>("EB_ISDELETE").Equals("0")).ForAll(pdr =>
                {
                    PermitInfo permitinfo = new PermitInfo();
                    permitinfo.DatCreateDatetime = Convert.ToDateTime(pdr["EB_CREATE_DATETIME"]);
                    permitinfo.DatLastmodifyDatetime = Convert.ToDateTime(pdr["EB_LASTMODIFY_DATETIME"]);
                    permitinfo.EbIcon = pdr.Field<string>("EB_ICON");
                    permitinfo.EbIsdelete = pdr.Field<string>("EB_ISDELETE");
                    // Unlike the permit list above, empty URL and parent strings are kept as read
                    // here; only DBNull becomes null.
                    permitinfo.EbUrl = pdr.Field<string>("EB_URL");
                    permitinfo.IntNodeLevel = int.Parse(pdr["INT_NODELEVEL"].ToString());
                    permitinfo.Roles = null;
                    permitinfo.StrDesc = pdr.Field<string>("STR_DESC");
                    permitinfo.StrLastmodifyby = pdr.Field<string>("EB_LASTMODIFYBY");
                    permitinfo.StrModuleCode = pdr.Field<string>("STR_MODULE_CODE");
                    permitinfo.StrParentCode = pdr.Field<string>("STR_PARENTCODE");
                    permitinfo.StrPermitCode = pdr.Field<string>("STR_PERMIT_CODE");
                    permitinfo.EbIsDataPermit = pdr.Field<string>("EB_ISDATAPERMIT");
                    pibs.Add(permitinfo);
                });
                        // ForAll has already returned at this point, so the bag is complete before
                        // it is copied to a list.
                        roleInfo.Permits = pibs.ToList();
                        roleInfos.Add(roleInfo);
                    }
                    return roleInfos;
                }
                catch (Exception ex)
                {
                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }
        /// <summary>
        /// Inserts the role with EB_ISDELETE 0, plus one EB_ROLEPERMIT row per permit, all in one
        /// transactional batch.
        /// </summary>
        public static void Permission_SaveRoleBySql(Model.RoleInfo role)
        {
            using (DataAccess dal = new DataAccess())
            {
                try
                {
                    // Text values are quoted after escaping, but the two dates go in unquoted, so
                    // dal.parse must return a complete SQL expression. A null parent code is
                    // formatted as an empty string and stored as ''.
                    string sqlRole = string.Format(@"INSERT INTO EB_ROLEINFO(STR_ROLE_CODE,STR_MALL_CODE,STR_DESC,EB_CREATE_DATETIME,EB_LASTMODIFY_DATETIME,EB_LASTMODIFYBY,STR_PARENTCODE,EB_ISDELETE)VALUES(
    '{0}',
    '{1}',
    '{2}',
     {3},
     {4},
    '{5}',
    '{6}',
    '{7}'
    
  )
", EscapeSql(role.StrRoleCode), EscapeSql(role.StrMallCode), EscapeSql(role.StrDesc), dal.parse(role.DatCreateDatetime.ToString()), dal.parse(role.DatLastmodifyDatetime.ToString()), EscapeSql(role.StrLastmodifyby), EscapeSql(role.StrParentCode), 0);
                    // The role insert comes first in the batch, ahead of its link rows.
                    ArrayList listsql = new ArrayList();
                    listsql.Add(sqlRole);

                    // When Permits is null, only the role row is inserted.
                    if (role.Permits != null)
                    {
                        foreach (PermitInfo permit in role.Permits)
                        {
                            string sqlPermit = string.Format(@"INSERT INTO EB_ROLEPERMIT(STR_ROLE_CODE, STR_PERMIT_CODE ) VALUES('{0}', '{1}')", EscapeSql(role.StrRoleCode), EscapeSql(permit.StrPermitCode));
                            listsql.Add(sqlPermit);
                        }
                    }
                    dal.TransRunQuery(listsql, CommandType.Text);
                }
                catch (Exception ex)
                {
                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Changes only the description, modifier and modify date, replaces the role's permit links
        /// with role.Permits, and then prunes permits from descendant roles, all in one batch.
        /// </summary>
        public static void Permission_UpdateRoleBySql(RoleInfo role)
        {
            using (DataAccess dal = new DataAccess())
            {
                try
                {
                    ArrayList listsql = new ArrayList();
                    string updateRole = "";
                    updateRole = string.Format("update eb_roleinfo set STR_DESC='{0}',EB_LASTMODIFYBY='{1}',EB_LASTMODIFY_DATETIME={2}  where STR_ROLE_CODE='{3}'", EscapeSql(role.StrDesc), EscapeSql(role.StrLastmodifyby), dal.parse(role.DatLastmodifyDatetime.ToString()), EscapeSql(role.StrRoleCode));
                    listsql.Add(updateRole);
                    // Deleting every link before re-inserting makes the final set equal
                    // role.Permits exactly, with no diff against the old links.
                    string sqldelpermit = string.Format("delete from eb_rolepermit where STR_ROLE_CODE='{0}'", EscapeSql(role.StrRoleCode));
                    listsql.Add(sqldelpermit);
                    if (role.Permits != null)
                    {
                        foreach (PermitInfo permission in role.Permits)
                        {
                            listsql.Add(string.Format("insert into eb_rolepermit(STR_ROLE_CODE,STR_PERMIT_CODE) VALUES('{0}','{1}')", EscapeSql(role.StrRoleCode), EscapeSql(permission.StrPermitCode)));
                        }
                    }
                    // A null Permits counts as empty, which queues a delete for every permit of
                    // every descendant.
                    List<PermitInfo> parentpermits = role.Permits == null ? new List<PermitInfo>() : role.Permits.ToList<PermitInfo>();
                    // The role list is read through its own connection before the batch runs, so
                    // descendants are checked against their pre-update permits. Example: new set
                    // {p1}, child C {p1,p2}, grandchild G {p2,p3}; this queues C/p2, G/p2 and
                    // G/p3.
                    del_children_role_permit(role.StrRoleCode, parentpermits, ref listsql, Permission_GetRoleListBySql());
                    dal.TransRunQuery(listsql, CommandType.Text);
                }
                catch (Exception ex)
                {
                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Appends to del one delete per descendant permit whose code is missing from
        /// parentpermits. It recurses depth-first through StrParentCode links and compares every
        /// level against the same top-level set.
        /// </summary>
        public static void del_children_role_permit(string roleparentcode, List<PermitInfo> parentpermits, ref ArrayList del, IList<RoleInfo> allrole)
        {
            try
            {
                IList<RoleInfo> childrens = allrole.AsParallel().Where(q => q.StrParentCode == roleparentcode).ToList();
                if (childrens != null)
                {
                    foreach (RoleInfo ri in childrens)
                    {
                        /*1，循环该角色的所有权限，验证父权限对象中不包含自己权限，则删除之，
                        2，递归到自己的下一个子角色，删除没有的权限，直到最后一级角色被删除完成*/
                        foreach (PermitInfo pi in ri.Permits)
                        {
                            // Matching is by permit code only, so permit objects loaded separately
                            // still compare equal.
                            if (!parentpermits.Select(a => a.StrPermitCode).Contains(pi.StrPermitCode))
                            {
                                del.Add(string.Format("delete from eb_rolepermit where STR_ROLE_CODE='{0}' and STR_PERMIT_CODE='{1}'", EscapeSql(ri.StrRoleCode), EscapeSql(pi.StrPermitCode)));
                            }
                        }
                        // Passing the same parentpermits down means a grandchild is limited by the
                        // top role's set, not by its own parent's trimmed set.
                        del_children_role_permit(ri.StrRoleCode, parentpermits, ref del, allrole);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SYS" + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Refuses to delete a role while any eb_userrole row references it; otherwise it removes
        /// the role's links and then the role in one transaction. Child roles are left untouched.
        /// </summary>
        public static void Permission_DeleteRoleBySql(RoleInfo role)
        {
            using (DataAccess dal = new DataAccess())
            {
                try
                {
                    string sqlfindroleuserleft = string.Format("select count(*) from eb_userrole where str_role_code='{0}'", EscapeSql(role.StrRoleCode));
                    string countsqlfindroleuserleft = dal.GetStringValue(sqlfindroleuserleft, null, CommandType.Text);
                    // GetStringValue returns text, so the count is parsed here; a non-numeric
                    // result throws into the catch.
                    if (int.Parse(countsqlfindroleuserleft) > 0)
                    {
                        // This is thrown inside the try, so the catch below wraps it again and the
                        // caller sees a message starting with "SYSSYS: ".
                        throw new Exception("SYS: 删除失败，有用户使用此角色");
                    }
                    ArrayList listsql = new ArrayList();
                    // Links are deleted before the role row, so no EB_ROLEPERMIT rows for the role
                    // remain once it is gone.
                    listsql.Add(string.Format("delete from eb_rolepermit where str_role_code='{0}'", EscapeSql(role.StrRoleCode)));
                    listsql.Add(string.Format("delete from eb_roleinfo where str_role_code='{0}'", EscapeSql(role.StrRoleCode)));
                    dal.TransRunQuery(listsql, CommandType.Text);
                }
                catch (Exception ex)
                {
                    throw new Exception("SYS" + ex.Message, ex.InnerException);
                }
            }
        }

        #region 备用的递归保留父权限集合的方法
        /// <summary>
        /// Behaves like del_children_role_permit, but takes the parent set as plain permit codes,
        /// so Contains compares strings directly.
        /// </summary>
        public static void del_children_role_permit2(string roleparentcode, List<string> parentpermits, ref ArrayList del, IList<RoleInfo> allrole)
        {
            try
            {
                IList<RoleInfo> childrens = allrole.AsParallel().Where(q => q.StrParentCode == roleparentcode).ToList();
                if (childrens != null)
                {
                    foreach (RoleInfo ri in childrens)
                    {
                        /*1，循环该角色的所有权限，验证父权限对象中不包含自己权限，则删除之，
                        2，递归到自己的下一个子角色，删除没有的权限，直到最后一级角色被删除完成*/
                        foreach (PermitInfo pi in ri.Permits)
                        {
                            if (!parentpermits.Contains(pi.StrPermitCode))
                            {
                                del.Add(string.Format("delete from eb_rolepermit where STR_ROLE_CODE='{0}' and STR_PERMIT_CODE='{1}'", EscapeSql(ri.StrRoleCode), EscapeSql(pi.StrPermitCode)));
                            }
                        }
                        del_children_role_permit2(ri.StrRoleCode, parentpermits, ref del, allrole);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SYS" + ex.Message, ex.InnerException);
            }
        }
        #endregion

        /*转义SQL字符串中的单引号*/
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal, turning it's
            // into it''s. A null comes back as null, which string.Format renders as empty.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
