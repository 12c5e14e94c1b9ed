/*
 * Holds one user's account, contact, personal and employment data as a serializable object whose
 * virtual properties read and write private fields directly, with no checks or conversion. The
 * constructor sets the defaults. Most strings start empty, the deletion flag starts as "0", and
 * both dictionaries are created empty. Roles and four of the six dates start null, while the
 * create and last-modify dates start at DateTime.MinValue. Callers fill the object through the
 * setters and read it back through the getters; no member depends on another or needs a call
 * order.
 */
using System;
using System.Collections.Generic;
using Common;

namespace SYSBase.Model
{
    /// <summary>
    /// 用户信息实体类
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public UserInfo()
        {
            // Strings start empty rather than null, so callers can compare them or call string
            // methods on a new instance without a null check; StrAddress2 and the hourly field are
            // not set here and stay null.
            _str_mall_code = string.Empty;
            _str_user_code = string.Empty;
            _str_login_name = string.Empty;
            _str_login_pwd = string.Empty;
            // These two dates default to DateTime.MinValue, not null, so HasValue is already true
            // on a new instance; code that asks whether they were ever set must compare against
            // MinValue instead.
            _dat_create_datetime = DateTime.MinValue;
            _dat_lastmodify_datetime = DateTime.MinValue;
            _str_lastmodifyby = string.Empty;
            _int_level = 0;
            _str_identityCard = string.Empty;
            _str_sex = string.Empty;
            _str_martial_status = string.Empty;
            _str_phoneno = string.Empty;
            _str_email = string.Empty;
            _str_address = string.Empty;
            _str_issue_user = string.Empty;
            // The release, notice, entry and leave dates start null, so their HasValue stays false
            // until a value is assigned.
            _dat_release_date = null;
            _dat_notice_date = null;
            _str_islock = string.Empty;
            // Roles starts null rather than as an empty list, so code that iterates or counts it
            // must check for null first.
            _roles = null;
            _str_nickname = string.Empty;
            _str_department = string.Empty;
            _str_zip_code = string.Empty;
            _str_status = string.Empty;
            _str_mobilephone = string.Empty;
            _dat_entry_date = null;
            _dat_leave_date = null;
            _str_text = string.Empty;
            // A new instance carries "0" in the deletion flag until a caller changes it.
            _ebisdelete = "0";
            _eb_bigdep = string.Empty;
            // Both dictionaries are created here so Add and indexer writes work at once; their
            // setters can still replace them with another instance or with null.
            _ext_info = new Dictionary<string, string>();
            _eb_createby = string.Empty;
            _search_condition = new Dictionary<string, List<MemoryCondition>>();
            _eb_datapermit = string.Empty;
        }

        #region 字段
        /// <summary>
        /// Under [Serializable] every field below is part of the serialized form, including both
        /// dictionaries; serializing an instance that holds roles or saved conditions also needs
        /// RoleInfo and MemoryCondition to be serializable.
        /// </summary>
        private string _eb_createby;			//建立人
        private string _eb_datapermit;			//数据权限
		private string _str_mall_code;			//商号
		private string _str_user_code;			//用户编码
		private string _str_login_name;			//登录名
		private string _str_login_pwd;			//登录密码
		private DateTime? _dat_create_datetime;	//创建日期
		private DateTime? _dat_lastmodify_datetime;//最近修改日期
		private string _str_lastmodifyby;		//最近操作者ID
		private string _ebisdelete;				//删除标志
		/// <summary>
		/// The level is stored as a decimal and defaults to 0.
		/// </summary>
		private decimal _int_level;				//权限等级
		/// <summary>
		/// The setter keeps the caller's list by reference, so later changes to that list show
		/// through Roles.
		/// </summary>
		private IList<RoleInfo> _roles;			//关联角色列表
        private string _str_identityCard;        // 身份证号码
        private string _str_sex;                 // 性别        1:男:2:女
        private string _str_martial_status;      // 婚姻状况    1:未婚:2:离异:3:已婚:4:单身:5:丧偶
        private string _str_phoneno;             //电话号码
        private string _str_email;               // 邮箱
        private string _str_address;             // 住址
        private string _str_issue_user;          // 发卡人
        private DateTime? _dat_release_date;      // 发证日期
        private DateTime? _dat_notice_date;       // 检查日期
        private string _str_islock;              // 是否锁定（非锁定）
        private string _str_nickname;			//姓名
        private string _str_department;			//部门
        private string _str_zip_code;			//邮编
        private string _str_status;				//状态
        private string _str_mobilephone;		//手机号
        private DateTime? _dat_entry_date;		//入职日期
        private DateTime? _dat_leave_date;		//离职日期
        private string _str_text;				//备注
        private string _str_address2;			//地址2
        private string _eb_bigdep;              //大部门
        private string _ebhourly;               //钟点工
        /// <summary>
        /// Keys are unique: Add with an existing key throws, while the indexer overwrites the old
        /// value.
        /// </summary>
        private Dictionary<string, string> _ext_info; //扩展信息
        //查询保存
        private Dictionary<string, List<MemoryCondition>> _search_condition;

        #endregion

		#region 属性
        
        /// <summary>
        /// 创建人
        /// </summary>
        public virtual string EbCreateby
        {
            // Each property below is a plain get and set over its own field, declared virtual so a
            // subclass can override it; none validates, trims or copies the value.
            get { return _eb_createby; }
            set { _eb_createby = value; }
        }
        /// <summary>
        /// 数据权限
        /// </summary>
        public virtual string EbDataPermit
        {
            get { return _eb_datapermit; }
            set { _eb_datapermit = value; }
        }
		/// <summary>
		/// 删除标志
		/// </summary>
		public virtual string EbIsdelete
		{
			get { return _ebisdelete; }
			set { _ebisdelete = value; }
		}
		/// <summary>
		/// 地址2
		/// </summary>
		public virtual string StrAddress2
		{
			// On a new instance this returns null, not an empty string, because the constructor
			// leaves its field unset.
			get { return _str_address2; }
			set { _str_address2 = value; }
		}
		/// <summary>
		/// 姓名
		/// </summary>
		public virtual string StrNickName
		{
			get { return _str_nickname; }
			set { _str_nickname = value; }
		}
		/// <summary>
		/// 部门
		/// </summary>
		public virtual string StrDepartment
		{
			get { return _str_department; }
			set { _str_department = value; }
		}
		/// <summary>
		/// 邮编
		/// </summary>
		public virtual string StrZipCode
		{
			get { return _str_zip_code; }
			set { _str_zip_code = value; }
		}
		/// <summary>
		/// 状态
		/// </summary>
		public virtual string StrStatus
		{
			get { return _str_status; }
			set { _str_status = value; }
		}
		/// <summary>
		/// 手机号
		/// </summary>
		public virtual string StrMobilePhone
		{
			get { return _str_mobilephone; }
			set { _str_mobilephone = value; }
		}
		/// <summary>
		/// 入职日期
		/// </summary>
		public virtual DateTime? StrEntryDate
		{
			// Typed DateTime? despite the Str prefix, like the other date properties here; it
			// starts null.
			get { return _dat_entry_date; }
			set { _dat_entry_date = value; }
		}
		/// <summary>
		/// 离职日期
		/// </summary>
		public virtual DateTime? StrLeaveDate
		{
			get { return _dat_leave_date; }
			set { _dat_leave_date = value; }
		}
		/// <summary>
		/// 备注
		/// </summary>
		public virtual string StrText
		{
			get { return _str_text; }
			set { _str_text = value; }
		}
        /// <summary>
        /// 是否锁定
        /// </summary>
        public virtual string StrIsLock
        {
            get { return _str_islock; }
            set { _str_islock = value; }
        }

        /// <summary>
        /// 查询保存
        /// </summary>
        public virtual Dictionary<string, List<MemoryCondition>> SearchCondition
        {
            // The getter hands out the live dictionary, so conditions added or removed through it
            // change this object, and a new instance starts with no keys.
            get { return _search_condition; }
            set { _search_condition = value; }
        }
        /// <summary>
        /// 检查日期
        /// </summary>
        public virtual DateTime? StrNoticeDate
        {
            get { return _dat_notice_date; }
            set { _dat_notice_date = value; }
        }
        /// <summary>
        /// 发证日期
        /// </summary>
        public virtual DateTime? StrReleaseDate
        {
            get { return _dat_release_date; }
            set { _dat_release_date = value; }
        }
        /// <summary>
        /// 发卡人
        /// </summary>
        public virtual string StrIssueUser
        {
            get { return _str_issue_user; }
            set { _str_issue_user = value; }
        }
        /// <summary>
        /// 住址
        /// </summary>
        public virtual string StrAddress
        {
            get { return _str_address; }
            set { _str_address = value; }
        }
        /// <summary>
        /// 邮箱
        /// </summary>
        public virtual string StrEmail
        {
            get { return _str_email; }
            set { _str_email = value; }
        }
        /// <summary>
        /// 电话号码
        /// </summary>
        public virtual string StrPhoneNo
        {
            get { return _str_phoneno; }
            set { _str_phoneno = value; }
        }
        /// <summary>
        /// 婚姻状况
        /// </summary>
        public virtual string StrMaritalStatus
        {
            get { return _str_martial_status; }
            set { _str_martial_status = value; }
        }
        /// <summary>
        /// 性别
        /// </summary>
        public virtual string StrSex
        {
            get { return _str_sex; }
            set { _str_sex = value; }
        }
        /// <summary>
        /// 身份证号码
        /// </summary>
        public virtual string StrIdentityCard
        {
            get { return _str_identityCard; }
            set { _str_identityCard = value; }
        }
        /// <summary>
		/// 关联角色列表
		/// </summary>
		public virtual IList<RoleInfo> Roles
		{
			// Returns null on a new instance until a list is assigned.
			get { return _roles; }
			set { _roles = value; }
		}
        /// <summary>
        /// 商号
        /// </summary>
        public virtual string StrMallCode
        {
            get { return _str_mall_code; }
            set { _str_mall_code = value; }
        }
        /// <summary>
        /// 用户编码
        /// </summary>
        public virtual string StrUserCode
        {
            get { return _str_user_code; }
            set { _str_user_code = value; }
        }
        /// <summary>
        /// 登录名
        /// </summary>
        public virtual string StrLoginName
        {
            get { return _str_login_name; }
            set { _str_login_name = value; }
        }
        /// <summary>
        /// 登录密码
        /// </summary>
        public virtual string StrLoginPwd
        {
            get { return _str_login_pwd; }
            set { _str_login_pwd = value; }
        }
        /// <summary>
        /// 创建日期
        /// </summary>
        public virtual DateTime? DatCreateDatetime
        {
            // Because of the MinValue default, this yields a value rather than null unless a
            // caller explicitly assigns null.
            get { return _dat_create_datetime; }
            set { _dat_create_datetime = value; }
        }
        /// <summary>
        /// 最近修改日期
        /// </summary>
        public virtual DateTime? DatLastmodifyDatetime
        {
            get { return _dat_lastmodify_datetime; }
            set { _dat_lastmodify_datetime = value; }
        }
        /// <summary>
        /// 最近操作者ID
        /// </summary>
        public virtual string StrLastmodifyby
        {
            get { return _str_lastmodifyby; }
            set { _str_lastmodifyby = value; }
        }
        /// <summary>
        /// 大部门
        /// </summary>
        public virtual string EbBigDep
        {
            get { return _eb_bigdep; }
            set { _eb_bigdep = value; }
        }

        /// <summary>
        /// Extension data as string pairs; the getter returns the live dictionary, empty on a new
        /// instance, and assigning null here makes later reads return null.
        /// </summary>
        public virtual Dictionary<string, string> Ext_Info
        {
            get { return _ext_info; }
            set { _ext_info = value; }
        }

        /// <summary>
		/// 权限等级
		/// </summary>
		public virtual decimal IntLevel
		{
			// Returns the decimal level, 0 until set.
			get { return _int_level; }
			set { _int_level = value; }
		}
        #endregion
    }
}
