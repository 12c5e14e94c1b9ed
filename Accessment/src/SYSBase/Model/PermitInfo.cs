/*
 * Serializable permission record with virtual members; Roles points to RoleInfo, whose Permits
 * points back, linking the two types many-to-many.
 */
using System;
using System.Collections.Generic;

namespace SYSBase.Model
{
    /// <summary>
    /// 权限信息实体类
    /// </summary>
    [Serializable]
    public class PermitInfo
    {
        public virtual string StrPermitCode { get; set; }

        public virtual string StrParentCode { get; set; }

        public virtual string StrModuleCode { get; set; }

        public virtual string StrDesc { get; set; }

        public virtual string EbUrl { get; set; }

        public virtual string EbIcon { get; set; }

        public virtual string EbIsdelete { get; set; }

        public virtual string EbIsDataPermit { get; set; }

        /// <summary>
        /// IntNodeLevel is a plain int that defaults to 0, whereas both timestamps are nullable and
        /// stay null when unset.
        /// </summary>
        public virtual int IntNodeLevel { get; set; }

        public virtual string StrLastmodifyby { get; set; }

        public virtual DateTime? DatCreateDatetime { get; set; }

        public virtual DateTime? DatLastmodifyDatetime { get; set; }

        /// <summary>
        /// Not initialized by the class, so it is null until assigned.
        /// </summary>
        public virtual IList<RoleInfo> Roles { get; set; }
    }
}
