/*
 * Data-contract class carrying a role code and its display text as two virtual string properties,
 * both serialized through DataMember attributes.
 */
namespace SYSBase.Model
{
    [System.Runtime.Serialization.DataContract]
    public class EB_DATA_ROLE
    {
        /// <summary>
        /// 角色名称
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public virtual string EB_TEXT
        {
            get; set;
        }

        /// <summary>
        /// 角色代码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public virtual string EB_ROLE_CODE
        {
            get; set;
        }
    }
}
