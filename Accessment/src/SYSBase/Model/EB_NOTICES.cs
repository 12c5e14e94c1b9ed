/*
 * Defines EB_NOTICES, the data-contract entity for the header of a notice. SYSSQL's NoticesCreate
 * and NoticesUpdate pass it to NoticesBLL together with a list of EB_NOTICES_DETAIL rows, and
 * NoticesDetele passes a list of them. Each public property is a plain get/set over its own
 * private field, with no validation, and is marked [DataMember] so that it is serialized.
 * IsReference = true makes the DataContractSerializer write an instance shared within one object
 * graph once and refer to it by id at its other places.
 */
namespace SYSBase.Model
{
    using System.Runtime.Serialization;
    /// <summary>
    /// 公告主表实体
    /// </summary>
    [DataContract(IsReference = true)]
    public class EB_NOTICES
    {
        #region Private Members

        /// <summary>
        /// The backing fields carry no [DataMember], so serialization goes through the properties.
        /// A new instance starts with null strings and dates and with 0 for EB_TOP and EB_ISDELETE.
        /// </summary>
        private string _eb_notices_code;
        private string _eb_title;
        private string _eb_content;
        private string _eb_promulgator;
        /// <summary>
        /// EB_TOP and EB_ISDELETE hold decimals rather than booleans. Nothing in this class
        /// restricts them to particular values.
        /// </summary>
        private decimal _eb_top;
        private decimal _eb_isdelete;
        /// <summary>
        /// Both timestamps are nullable, so a notice can be built and serialized before either one
        /// is assigned.
        /// </summary>
        private System.DateTime? _eb_create_datetime;
        private System.DateTime? _eb_lastmodify_datetime;
        private string _eb_lastmodifyby;
        private string _eb_createby;

        #endregion

        #region Public(Model) Members

        /// <summary>
        /// 公告编码
        /// </summary>
        [DataMember]
        public virtual string EB_NOTICES_CODE
        {
            get { return _eb_notices_code; }
            set { _eb_notices_code = value; }
        }
        /// <summary>
        /// 公告标题
        /// </summary>
        [DataMember]
        public virtual string EB_TITLE
        {
            get { return _eb_title; }
            set { _eb_title = value; }
        }
        /// <summary>
        /// 公告内容
        /// </summary>
        [DataMember]
        public virtual string EB_CONTENT
        {
            get { return _eb_content; }
            set { _eb_content = value; }
        }
        /// <summary>
        /// EB_PROMULGATOR has no summary but is serialized like every other property.
        /// </summary>
        [DataMember]
        public virtual string EB_PROMULGATOR
        {
            get { return _eb_promulgator; }
            set { _eb_promulgator = value; }
        }
        /// <summary>
        /// 置顶
        /// </summary>
        [DataMember]
        public virtual decimal EB_TOP
        {
            get { return _eb_top; }
            set { _eb_top = value; }
        }
        /// <summary>
        /// 逻辑删除
        /// </summary>
        [DataMember]
        public virtual decimal EB_ISDELETE
        {
            get { return _eb_isdelete; }
            set { _eb_isdelete = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public virtual System.DateTime? EB_CREATE_DATETIME
        {
            get { return _eb_create_datetime; }
            set { _eb_create_datetime = value; }
        }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        [DataMember]
        public virtual System.DateTime? EB_LASTMODIFY_DATETIME
        {
            get { return _eb_lastmodify_datetime; }
            set { _eb_lastmodify_datetime = value; }
        }
        /// <summary>
        /// 最后修改人
        /// </summary>
        [DataMember]
        public virtual string EB_LASTMODIFYBY
        {
            get { return _eb_lastmodifyby; }
            set { _eb_lastmodifyby = value; }
        }
        /// <summary>
        /// 发起人
        /// </summary>
        [DataMember]
        public virtual string EB_CREATEBY
        {
            get { return _eb_createby; }
            set { _eb_createby = value; }
        }        

        #endregion
    }
}
