/*
 * Holds reply shapes for a remote pay service's login, micropay, unified order, refund and order
 * query calls. They are plain string properties with getters and setters, and carry no logic or
 * validation. Most types extend Rsp_base for the shared error code and message. The two records
 * types do not; they carry page counts and a list of order rows instead. Numbers, times and
 * statuses are all kept as text, so callers must parse them.
 */
namespace SelriTo.YouDian
{
	/**
	 * 用户登录验证
	 */
	
	public class Rsp_base {
		private string _errorcode;
		public string errorcode {
			get { return _errorcode; }
			set { _errorcode = value; }
		}
		private string _msg;
		public string msg {
			get { return _msg; }
			set { _msg = value; }
		}
	}
	
	/// <summary>
	/// Adds the logged-in user's names, picture, login and vip times and an access token. Each
	/// field is null unless set.
	/// </summary>
	public class loginRsp : Rsp_base
	{	
		private string _username;
		public string username
		{
			get { return _username; }
			set { _username = value; }
		}
		
		private string _wxname;
		public string wxname
		{
			get { return _wxname; }
			set { _wxname = value; }
		}
		
		private string _headerpic;
		public string headerpic
		{
			get { return _headerpic; }
			set { _headerpic = value; }
		}
		
		private string _logintime;
		public string logintime
		{
			get { return _logintime; }
			set { _logintime = value; }
		}
		
		private string _viptime;
		public string viptime
		{
			get { return _viptime; }
			set { _viptime = value; }
		}
		
		private string _access_token;
		public string access_token
		{
			get { return _access_token; }
			set { _access_token = value; }
		}
	}
	
	/// <summary>
	/// resetLoginRsp and orderRefundRsp add nothing, so these replies carry only errorcode and msg.
	/// </summary>
	public class resetLoginRsp : Rsp_base
	{
		
	}
	
	public class micropayRsp : Rsp_base
	{
		private string _order_sn;
		public string order_sn
		{
			get { return _order_sn; }
			set { _order_sn = value; }
		}
	}
	
	public class micropayStatusRsp : Rsp_base
	{
		private string _pay_time;
		public string pay_time
		{
			get { return _pay_time; }
			set { _pay_time = value; }
		}
	}
	
	/// <summary>
	/// Does not derive from Rsp_base, so a records reply has no errorcode or msg. Its page counts
	/// are strings.
	/// </summary>
	public class micropayRecordsRsp{
		private string _total;
		public string total
		{
			get { return _total; }
			set { _total = value; }
		}
		
		private string _totalPage;
		public string totalPage
		{
			get { return _totalPage; }
			set { _totalPage = value; }
		}
		
		private string _current_Page;
		public string current_Page
		{
			get { return _current_Page; }
			set { _current_Page = value; }
		}
		
		private string _successTotal;
		public string successTotal
		{
			get { return _successTotal; }
			set { _successTotal = value; }
		}
		
		/// <summary>
		/// One order row in a records page. It overlaps orderQueryRsp but has create_time and
		/// username in place of openid and order_status.
		/// </summary>
		public class _data{
			private string _order_sn;
			public string order_sn
			{
				get { return _order_sn; }
				set { _order_sn = value; }
			}
			
			private string _transaction_id;
			public string transaction_id
			{
				get { return _transaction_id; }
				set { _transaction_id = value; }
			}
			
			private string _order_price;
			public string order_price
			{
				get { return _order_price; }
				set { _order_price = value; }
			}
			
			private string _pay_status;
			public string pay_status
			{
				get { return _pay_status; }
				set { _pay_status = value; }
			}
			
			private string _pay_time;
			public string pay_time
			{
				get { return _pay_time; }
				set { _pay_time = value; }
			}
			
			private string _refund;
			public string refund
			{
				get { return _refund; }
				set { _refund = value; }
			}
			
			private string _create_time;
			public string create_time
			{
				get { return _create_time; }
				set { _create_time = value; }
			}
			
			private string _username;
			public string username
			{
				get { return _username; }
				set { _username = value; }
			}
		}
		
		/// <summary>
		/// Null until assigned, so a reply built without rows leaves data null rather than empty.
		/// Check it before iterating.
		/// </summary>
		private System.Collections.Generic.List<_data> _datalist;
		public System.Collections.Generic.List<_data> data
		{
			get { return _datalist; }
			set { _datalist = value; }
		}
	}
	
	public class unifiedorderRsp : Rsp_base
	{	
		private string _order_sn;
		public string order_sn
		{
			get { return _order_sn; }
			set { _order_sn = value; }
		}
		
		private string _code_url;
		public string code_url
		{
			get { return _code_url; }
			set { _code_url = value; }
		}
	}
	
	public class unifiedorderStatusRsp : Rsp_base
	{
		private string _pay_time;
		public string pay_time
		{
			get { return _pay_time; }
			set { _pay_time = value; }
		}
	}
	
	/// <summary>
	/// Reuses the micropay records shape unchanged, including the nested _data row type.
	/// </summary>
	public class unifiedorderRecordsRsp : micropayRecordsRsp{
		
	}
	
	public class orderRefundRsp : Rsp_base
	{
		
	}
	
	/// <summary>
	/// Extends the base outcome with the _data row fields except create_time and username, and adds
	/// openid and order_status.
	/// </summary>
	public class orderQueryRsp : Rsp_base{
		private string _order_sn;
		public string order_sn
		{
			get { return _order_sn; }
			set { _order_sn = value; }
		}
		
		private string _transaction_id;
		public string transaction_id
		{
			get { return _transaction_id; }
			set { _transaction_id = value; }
		}
		
		private string _order_price;
		public string order_price
		{
			get { return _order_price; }
			set { _order_price = value; }
		}
		
		private string _pay_status;
		public string pay_status
		{
			get { return _pay_status; }
			set { _pay_status = value; }
		}
		
		private string _pay_time;
		public string pay_time
		{
			get { return _pay_time; }
			set { _pay_time = value; }
		}
		
		private string _openid;
		public string openid
		{
			get { return _openid; }
			set { _openid = value; }
		}
		
		private string _refund;
		public string refund
		{
			get { return _refund; }
			set { _refund = value; }
		}
		
		private string _order_status;
		public string order_status
		{
			get { return _order_status; }
			set { _order_status = value; }
		}
	}
	
}
