/*
 * Sends QR precreate, refund and refund query requests to a remote pay service through
 * ReqApiPortTypeClient, and records the results through data_ctl. Each call builds a
 * pipe-delimited request and wraps it with tp_encrypt. It sends the request under an action name
 * ("pay", "bak" or "qry"), unwraps the reply with tp_decrypt and splits it into fields. A first
 * field of "00" means success, and any other value is copied into the response header. Every
 * method returns the reply fields as JSON, or an empty string if it stops before calling out.
 */
using System;
using System.Data;
using Corelib;
using SelriTo.common;
using System.Web.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services;
using SelriTo.melviren_service;
using comm;
using SelriTo.alipay;
using SelriTo.YouDian;

namespace SelriTo.MELVIREN
{
	internal class melviren_ctl
	{	
		/// <summary>
		/// Returns an empty string without calling out when checkcrc rejects the header. The
		/// request is store code, till, seq, cashier, the constant 5 and the converted fee, each
		/// followed by a pipe.
		/// </summary>
		public static string precreate(DataAccess ds,string seq,PrecreateRequest Request,ref precreate_response res){
			if(!common.common.checkcrc(ds,Request.Header,"EB_ORDER_MELVIREN",ref res.header)){
				return "";
			}
			
			string rtnStr = "";
			string strTotalfee = common.common.ConvertFee(Request.RequestParam.TotalFee);
			 
			StringBuilder strSrc = new StringBuilder();
			strSrc.Append(Request.Header.BSStoreCode + "|");
			strSrc.Append(Request.Header.TillID + "|");
			strSrc.Append(seq + "|");
			strSrc.Append(Request.Header.CashierNO + "|");
			strSrc.Append("5|");
			strSrc.Append(strTotalfee + "|");
			
			using(ReqApiPortTypeClient client = new ReqApiPortTypeClient()){
				rtnStr = client.ReqApi("pay",tp_encrypt(strSrc.ToString()));
			}
			string rst = tp_decrypt(rtnStr);
			string[] param = rst.Split('|');
			// A reply of 15 or fewer fields throws. Indexes up to 11 are read on the refund paths.
			if(param.Length <= 15){
				throw new Exception("第三方接口返回接口字符串格式不正确");
			}
			
			rtnStr = common.common.ObjToJson(param);
			
			if(param[0] != "ERROR" && param[0] == "00"){
				res.header.errorcode = "0";
				res.header.errormsg = "";
				res.melviren_result = new melviren_qrcoderesult(){out_id = seq,qrcode = param[2] , picurl = param[3]};
				
				//插入交易记录	
				if(common.common.get_ofldate(ds,Request.Header,"SA",seq) == ""){
					data_ctl.createorder(ds,seq,Request.Header,Request.RequestParam.TotalFee,"SA",param[2], "", "", 0L, 0L); 
				}    
			}else
			{
				res.header.errorcode = param[0];
				res.header.errormsg = param[1];
			}
			return rtnStr;			
		}
		
		/// <summary>
		/// Makes no remote call: always answers code 430 with a fixed message, clears ali_result
		/// and returns empty.
		/// </summary>
		public static string createandpay(DataAccess ds,string seq,CreateAndPayRequest Request,ref createandpay_response res){
			res.header.errorcode  = "430";
			res.header.errormsg = "支付宝暂时不支持线下退款查询功能";
			res.ali_result = null;
			return "";		
		}
		
		/// <summary>
		/// Without a matching original sale from refund_source_sql, this answers 112 and sends
		/// nothing.
		/// </summary>
		public static string refund(DataAccess ds,string seq,RefundRequest Request,ref refund_response res){
			if(!common.common.checkcrc(ds,Request.Header,"EB_ORDER_MELVIREN",ref res.header)){
				return "";
			}
			
			string rtnStr = "";
           	DataTable dt = ds.GetTable(common.common.refund_source_sql(ds,Request),null,null);
           	
           	// The SR row copies the original sale's out_id, trade_no, wx_trade_no and fees, with
           	// seq as its refund out id. If an SR row for this seq already exists, only an alert is
           	// set and the refund is still sent.
           	if(dt.Rows.Count >0){
           		//插入退款交易记录	
				if(ds.GetStringValue("select 1 from EB_ORDER_MELVIREN where REFUND_OUT_ID = " + ds.parse(seq) +" and txtype = 'SR'",null,CommandType.Text) == ""){
					data_ctl.createorder(ds,dt.Rows[0]["out_id"].ToString(),Request.Header,Request.RequestParam.RefundAmount,"SR"
					                     ,dt.Rows[0]["trade_no"].ToString(),seq,dt.Rows[0]["wx_trade_no"].ToString(),Convert.ToInt64(dt.Rows[0]["couponfee"].ToString())
					                     ,Convert.ToInt64(dt.Rows[0]["actualfee"].ToString()));
				}else{
					res.header.alert = "RefundOutIDExist";
				}				
				
				string strTotalfee = common.common.ConvertFee(Request.RequestParam.RefundAmount);
				
				StringBuilder strSrc = new StringBuilder();
				strSrc.Append(dt.Rows[0]["trade_no"].ToString() + "|");
				strSrc.Append(strTotalfee + "|");
				
				string str = "";
				using(ReqApiPortTypeClient client = new ReqApiPortTypeClient()){
					str = client.ReqApi("bak",tp_encrypt(strSrc.ToString()));
				}
				
				
				string rst = tp_decrypt(str);
				string[] param = rst.Split('|');
				
				if(param.Length <= 15){
					throw new Exception("第三方接口返回接口字符串格式不正确");
				}
				rtnStr = common.common.ObjToJson(param);
				
				if(param[0] != "ERROR" && param[0] == "00"){
					
					// Decimal text loses its dot to become a long, so "10.00" becomes 1000 and
					// "2.50" becomes 250. The amount is refund actual plus refund coupon, 1250
					// here.
					res.melviren_result = new melviren_orderresult()
					{
						wx_trade_no = param[5],
						out_id = param[4],
						amount = (Convert.ToInt64(param[10].Replace(".","")) + Convert.ToInt64(param[11].Replace(".",""))).ToString(),									
						status = "30",
						trade_no = param[2],
						txtype = "SR",
						txdate = Request.Header.TXDate,
						refund_wx_trade_no = param[9],
						refund_trade_no = param[8],
						refund_out_id = seq,
						couponfee =  Convert.ToInt64(param[7].Replace(".","")),
						actualfee = Convert.ToInt64(param[6].Replace(".","")),
						refund_actualfee = Convert.ToInt64(param[10].Replace(".","")),
						refund_couponfee = Convert.ToInt64(param[11].Replace(".","")),
						officialdate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString())
					};
					
					data_ctl.confirmrefund(ds,Request.Header,res.melviren_result);
					res.header.errorcode = "0"; 
					res.header.errormsg = "";
				}
				else
				{
					// A rejected refund marks the SR row with status 50 and reports code 110 with
					// the remote error field.
					data_ctl.updatestatus(ds,"50",dt.Rows[0]["out_id"].ToString(),"SR",seq);
					res.header.errorcode = "110";
					res.header.errormsg = "第三方接口返回错误号：" + param[1];  
				}
				
           	}else{
           		res.header.errorcode = "112";
				res.header.errormsg = "在指定的原交易日:" + Request.RequestParam.OriginalTXDate + " storecode:" + Request.Header.StoreCode + " 找不到编号为：" + Request.RequestParam.TradeNO + "的原销售单";
				
           	}
			return rtnStr;		
		}
		
		/// <summary>
		/// Does no checkcrc and finds the refund with refundquerysql. A missing row answers 512
		/// without calling out. On "00" it builds the same result as refund, with refund_out_id
		/// taken from the request, and confirms it again.
		/// </summary>
		public static string refundquery(DataAccess ds,RefundQueryRequest Request,ref refund_response res){
			string rtnStr = "";
			string sql = common.common.refundquerysql(ds,Request);
			
			DataTable dt = ds.GetTable(sql,null,null);
			
			if(dt.Rows.Count > 0){
				
				StringBuilder strSrc = new StringBuilder();
				strSrc.Append(dt.Rows[0]["trade_no"].ToString() + "|");
				
				string str = "";
				using(ReqApiPortTypeClient client = new ReqApiPortTypeClient()){
					str = client.ReqApi("qry",tp_encrypt(strSrc.ToString()));
				}
				
				string rst = tp_decrypt(str);
				string[] param = rst.Split('|');
				
				if(param.Length <= 15){
					throw new Exception("第三方接口返回接口字符串格式不正确");
				}
				rtnStr = common.common.ObjToJson(param);
				
				if(param[0] != "ERROR" && param[0] == "00"){
					
					res.melviren_result = new melviren_orderresult()
					{
						wx_trade_no = param[5],
						out_id = param[4],
						amount = (Convert.ToInt64(param[10].Replace(".","")) + Convert.ToInt64(param[11].Replace(".",""))).ToString(),						
						status = "30",
						trade_no = param[2],
						txtype = "SR",
						txdate = Request.Header.TXDate,
						refund_wx_trade_no = param[9],
						refund_trade_no = param[8],
						refund_out_id = Request.RequestParam.RefundOutID,
						couponfee =  Convert.ToInt64(param[7].Replace(".","")),
						actualfee = Convert.ToInt64(param[6].Replace(".","")),
						refund_actualfee = Convert.ToInt64(param[10].Replace(".","")),
						refund_couponfee = Convert.ToInt64(param[11].Replace(".","")),
						officialdate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString())				
					};
					
					data_ctl.confirmrefund(ds,Request.Header,res.melviren_result);
					res.header.errorcode = "0"; 
					res.header.errormsg = "";
				}
				else
				{
					res.header.errorcode = "110";
					res.header.errormsg = "第三方接口返回错误号：" + param[1];  
				}		
           	}else{
           		res.header.errorcode = "512";
           		res.header.errormsg = "该终端上，找不到匹配的退款交易";
           	}
			return rtnStr;	
		}
		
		/// <summary>
		/// Picks a random key cell in row 1 to 449 and column 1 to 127, since Random.Next excludes
		/// its upper bound. For example, column 7 reads A007. The sign is the MD5 hex of
		/// encoded|key|, and the row and column travel with the text so the reader can fetch the
		/// same key.
		/// </summary>
		public static string tp_encrypt(string param){
			string key = "";
			Random rnd = new Random();
			string rowno = rnd.Next(1,450).ToString();
			string colno = rnd.Next(1,128).ToString();
			
			using(DataAccess keyds = new DataAccess(null,null,null)){
				key = keyds.GetStringValue("select A" + colno.PadLeft(3,'0') + " from SS_SECRET_KEY where ROWNO = '" + rowno + "'",null,CommandType.Text);
			}
			
			string encoded = Des.DESEnCode(param,key);
			string sign = FormsAuthentication.HashPasswordForStoringInConfigFile(encoded + "|" + key + "|","MD5");
			return encoded + "|" + sign + "|" + rowno + "|" + colno + "|";
		}
		
		/// <summary>
		/// A tp_encrypt-style string ends with a pipe and splits into five parts, which is what the
		/// more-than-four check requires. An unparsable column becomes 0. An empty key or a sign
		/// mismatch, compared ignoring case, throws before decoding.
		/// </summary>
		public static string tp_decrypt(string param){
			string[] parts = param.Split('|');
			string key = "";
			if(parts.Length > 4){
				uint colno;
				uint.TryParse(parts[3],out colno);
				using(DataAccess keyds = new DataAccess(null,null,null)){
					key = keyds.GetStringValue("select A" + colno.ToString().PadLeft(3,'0') + " from SS_SECRET_KEY where ROWNO = " + keyds.parse(parts[2]),null,CommandType.Text);
				}
				string sign = FormsAuthentication.HashPasswordForStoringInConfigFile(parts[0] + "|" + key + "|","MD5");
				if(string.IsNullOrEmpty(key) || !string.Equals(sign,parts[1],StringComparison.OrdinalIgnoreCase)){
					throw new Exception("第三方接口返回接口字符串格式不正确");
				}
				return Des.DESDeCode(parts[0],key);
			}else{
				throw new Exception("第三方接口返回接口字符串格式不正确");
			}
		}
	}
}
