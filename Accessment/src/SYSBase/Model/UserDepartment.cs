/*
 * Serializable pairing of a user's code and name with a department's code and name; it holds no
 * logic.
 */
using System;

namespace SYSBase.Model
{
    /// <summary>
    /// 用户对应的部门
    /// </summary>
    [Serializable]
    public class UserDepartment
    {
        public virtual string UserCode { get; set; }

        public virtual string UserName { get; set; }

        public virtual string DepartmentCode { get; set; }

        public virtual string DepartmentName { get; set; }
    }
}
