namespace SYSBase.Model
{
    using System.Runtime.Serialization;
    /// <summary>
    /// 公告明细实体（公告的接收人）
    /// </summary>
    [DataContract(IsReference = true)]
    public class EB_NOTICES_DETAIL
    {
        /// <summary>
        /// 公告编码
        /// </summary>
        [DataMember]
        public virtual string EB_NOTICES_CODE { get; set; }

        /// <summary>
        /// 接收人
        /// </summary>
        [DataMember]
        public virtual string EB_RECIPIENT { get; set; }
    }
}
