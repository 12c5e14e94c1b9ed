/*
 * Serializable role record with virtual members; Permits links back to PermitInfo.Roles and Users
 * to UserInfo, and the class creates neither list.
 */
using System;
using System.Collections.Generic;

namespace SYSBase.Model
{
    /// <summary>
    /// 角色信息实体类
    /// </summary>
    [Serializable]
    public class RoleInfo
    {
        public virtual string StrRoleCode { get; set; }

        public virtual string StrParentCode { get; set; }

        public virtual string StrDesc { get; set; }

        public virtual string StrMallCode { get; set; }

        public virtual string EbIsdelete { get; set; }

        public virtual string StrLastmodifyby { get; set; }

        public virtual DateTime? DatCreateDatetime { get; set; }

        public virtual DateTime? DatLastmodifyDatetime { get; set; }

        public virtual IList<PermitInfo> Permits { get; set; }

        /// <summary>
        /// Null until assigned, so check before iterating.
        /// </summary>
        public virtual IList<UserInfo> Users { get; set; }
    }
}
