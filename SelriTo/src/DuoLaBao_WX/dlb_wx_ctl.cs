/*
 * Connects four payment operations to one remote service: precreate returns a code URL,
 * createandpay charges a customer-presented auth code, orderquery checks an order and refund
 * reverses one. Each operation reads an agent number and signing key from the store's payment
 * settings. It then builds an ordered key/value list, appends an HMAC-MD5 over the values, posts
 * the list form-encoded to ServerUrl plus "merInterface.action" and parses the JSON reply. The
 * parsed reply goes to a matching proxy method, which calls the lambdas given here to judge the
 * reply and fill the result. refundquery, reverse and statement only set error code 130 and throw.
 */
using SelriTo.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Corelib;
using System.Data;
using System.Web;
using System.Net;
using System.IO;
using System.Configuration;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.Security;
using System.Net.Security;

namespace SelriTo.DuoLaBao_WX
{
    class dlb_wx_ctl : Ictl
    {

        /// <summary>
        /// Read once when the type is first used; every call appends "merInterface.action"
        /// directly, so the configured value must already end with the path separator.
        /// </summary>
        public static readonly string ServerUrl = ConfigurationSettings.AppSettings["DLB_WX_Url"];

        //预下单     
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // Both settings are removed from exV after being read, so the ExtValue later handed to
            // the proxy no longer carries the agent number or signing key.
            ExtValue exV = common.common.get_payinfo(ds, Request.Header, "DLB_WX_agentNo", "DLB_WX_key");

            //注入dlb_wx_ctl通用信息
            string agentNo = exV["DLB_WX_agentNo"];
            string Key = exV["DLB_WX_key"];
            exV.Remove("DLB_WX_agentNo");
            exV.Remove("DLB_WX_key");

            precreate_result PR = null;

            // Runs before any field is built or posted, with the same ref ResHeader the rest of
            // the method fills.
            Flow.checkcrc(ds, Request.Header, ref ResHeader);

            //参数填充
            //主管理类
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            // Insertion order matters: BuildSign concatenates the values in list order, so moving
            // or inserting a field changes the hmac the server expects.
            l_kv.Add(new KeyValuePair<string, string>("cmd", "AGENTCREATEORDER"));//接口类型
            l_kv.Add(new KeyValuePair<string, string>("agentNo", agentNo));//代理商编号 由系统平台分配
            string shopNo = "";
            //20180504添加门店判断
            if (ConfigurationSettings.AppSettings["DLB_WX_model"] == "1")
            {
                // With DLB_WX_model set to "1" the store code is mapped through xf_store_dlb; a
                // null or empty lookup falls back to the raw store code, so an unmapped store
                // "S01" still sends shopNo=S01.
                shopNo = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?",
                   new List<dsParams> {
                   new dsParams("xf_storecode", Request.Header.StoreCode)
               }, CommandType.Text);
                l_kv.Add(new KeyValuePair<string, string>("shopNo", !string.IsNullOrEmpty(shopNo) ? shopNo : Request.Header.StoreCode));//商户编号 由系统平台分配
            }
            else
            {
                l_kv.Add(new KeyValuePair<string, string>("shopNo", Request.Header.StoreCode));//商户编号 由系统平台分配
            }
            //end
            l_kv.Add(new KeyValuePair<string, string>("requestId", Request.Header.CRC));//订单编号
            l_kv.Add(new KeyValuePair<string, string>("amount", common.common.ConvertFee(Request.RequestParam.TotalFee)));//金额
            // Empty fields still appear in the body as "callbackUrl=" but add nothing to the
            // signed value string.
            l_kv.Add(new KeyValuePair<string, string>("callbackUrl", ""));//通知地址 回调
            l_kv.Add(new KeyValuePair<string, string>("description", ""));//订单描述
            l_kv.Add(new KeyValuePair<string, string>("extraInfo", ""));//其他扩展参数 保留

            //处理响应包
            string webres = webpost(RequestBuilder(ref l_kv, null, Key), ServerUrl + "merInterface.action", null, null);
            //去除data\"后面的""
            if (webres.IndexOf("{", 2) < 0 || webres.IndexOf("}", 2) < 0)
            {
                // The patch runs when no "{" or no "}" appears from index 2 on, meaning data holds
                // no object. It skips the six characters of data": and removes the next two,
                // expected to be "". It then inserts {} so the reply still deserializes, turning
                // "data":"" into "data":{}.
                string c = "data\":";
                int n = webres.IndexOf(c) + 6;
                webres = webres.Remove(n, 2);
                webres = webres.Insert(webres.IndexOf(c) + 6, "{}");
                // The error lambda below reads errorMessage from unifiedorderRsp, so the reply's
                // errorMsg key is renamed to match.
                webres = webres.Replace("errorMsg", "errorMessage");
            }
            //end
            ResHeader.ResObj = webres;
            unifiedorderRsp payResponse = common.common.JsonToObj<unifiedorderRsp>(ResHeader.ResObj);

            // The signature is checked only when result is "1"; a mismatch throws before the proxy
            // runs, so no result is built.
            if (payResponse.result == "1")
            {
                if (!Check_Mac(webres, payResponse.hmac, Key))
                    throw new Exception("签名不一致");
            }

            // PR is set only inside the success action, so the method returns null unless the
            // proxy invokes it.
            proxy.precreate_proxy(
                () => payResponse != null, () => payResponse.result == "1",
                () =>
                {
                    // The same URL fills both PicUrl and QRCode.
                    PR = new precreate_result
                    { OutID = seq, PicUrl = payResponse.data.url, QRCode = payResponse.data.url };
                },
                ref ResHeader, ds, Request, exV, seq,
                () => payResponse.errorCode + " " + payResponse.errorMessage,
                () => "支付接口无返回信息");
            return PR;
        }

        //正扫
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue exV = common.common.get_payinfo(ds, Request.Header, "DLB_WX_agentNo", "DLB_WX_key");//注入dlb_wx_ctl通用信息

            string agentNo = exV["DLB_WX_agentNo"];
            string Key = exV["DLB_WX_key"];
            exV.Remove("DLB_WX_agentNo");
            exV.Remove("DLB_WX_key");
            // The command name is also returned in ExtResult of the built result.
            string cmd = "AGENTWXSCANPAY";
            OrderResult OR = null;

            Flow.CandPcheck(ds, exV, seq, Request, ref ResHeader);//CandPflow标准
            //参数填充
            //主管理类
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("cmd", cmd));//接口类型
            l_kv.Add(new KeyValuePair<string, string>("agentNo", agentNo));//代理商编号 由系统平台分配
            // authCode is the third field, so its value sits between agentNo and shopNo in the
            // signed string.
            l_kv.Add(new KeyValuePair<string, string>("authCode", Request.RequestParam.DynamicID));//扫码设备授权码

            string shopNo = "";
            //20180504添加门店判断
            if (ConfigurationSettings.AppSettings["DLB_WX_model"] == "1")
            {
                shopNo = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?",
                new List<dsParams> {
                   new dsParams("xf_storecode", Request.Header.StoreCode)
               }, CommandType.Text);
                l_kv.Add(new KeyValuePair<string, string>("shopNo", !string.IsNullOrEmpty(shopNo) ? shopNo : Request.Header.StoreCode));//商户编号 由系统平台分配
            }
            else
            {
                l_kv.Add(new KeyValuePair<string, string>("shopNo", Request.Header.StoreCode));//商户编号 由系统平台分配
            }
            //end
           
            l_kv.Add(new KeyValuePair<string, string>("requestId", Request.Header.CRC));//订单编号
            l_kv.Add(new KeyValuePair<string, string>("amount", common.common.ConvertFee(Request.RequestParam.TotalFee)));//订单金额

            //处理响应包
            string webres = webpost(RequestBuilder(ref l_kv, null, Key), ServerUrl + "merInterface.action", null, null);
            // Unlike precreate, this reply is neither patched nor signature-checked before
            // parsing.
            ResHeader.ResObj = webres;
            micropayRsp resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);

            // A reply whose result field is null counts as no reply. The success action marks
            // Status 30 and uses the header CRC as TradeNO, the same value sent as requestId.
            proxy.createandpay_proxy(
            () => resp != null && resp.result != null,//judgepayresp,
            () => resp.result == "1",
            new string[] { },
            () => resp.result
            , this.orderquery//回调函数  订单查询
            , () =>
               {
                   //正扫响应包 为当前交易
                   OR = new OrderResult
                   {
                       OutID = seq,
                       Status = "30",
                       TotalFee = Request.RequestParam.TotalFee,
                       ActualFee = "",
                       CouponFee = "",
                       TradeNO = Request.Header.CRC,
                       RefundOutID = "",
                       RefundTradeNO = "",
                       OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                       BuyerID = "",
                       TXdate = Request.Header.TXDate,
                       TXType = "SA",
                       ExtResult = cmd
                   };
               }
            , ref OR
            , ref ResHeader
            , ds
            , Request
            , seq
            , () => resp.errorCode.ToString() + " " + resp.errorMsg//对话失败返回信息
            , () => resp.errorCode.ToString() + " " + resp.errorMsg//交易失败返回信息
            , exV);

            return OR;
        }
      
        //查询订单
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue exV = common.common.get_payinfo(ds, Request.Header, "DLB_WX_agentNo", "DLB_WX_key");//注入dlb_wx_ctl通用信息

            string agentNo = exV["DLB_WX_agentNo"];
            string Key = exV["DLB_WX_key"];
            exV.Remove("DLB_WX_agentNo");
            exV.Remove("DLB_WX_key");
            OrderResult OR = null;

            //主调函数信息截取
            DataTable dt = new DataTable();
            // orderquerysql fills dt, and the code below reads STORECODE and CRC from row 0, so
            // the lookup must yield at least one row.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);//orderquery2flow标准

            //主管理类
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("cmd", "AGENTQUERY"));//接口类型
            string shopNo = "";
            l_kv.Add(new KeyValuePair<string, string>("agentNo", agentNo));//代理商编号 由系统平台分配
                      //20180504添加门店判断
            if (ConfigurationSettings.AppSettings["DLB_WX_model"] == "1")
            {
                // The store used here is the one stored with the original order, not the store in
                // the current request header.
                shopNo = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?",
                  new List<dsParams> {
                   new dsParams("xf_storecode", dt.Rows[0]["STORECODE"].ToString())
               }, CommandType.Text);
                l_kv.Add(new KeyValuePair<string, string>("shopNo", !string.IsNullOrEmpty(shopNo) ? shopNo : dt.Rows[0]["STORECODE"].ToString()));//商户编号 由系统平台分配
            }
            else
            {
                l_kv.Add(new KeyValuePair<string, string>("shopNo", dt.Rows[0]["STORECODE"].ToString()));//商户编号 由系统平台分配
            }
            //end
            l_kv.Add(new KeyValuePair<string, string>("requestId", dt.Rows[0]["CRC"].ToString()));//订单编号

            //处理响应包
            string webres = webpost(RequestBuilder(ref l_kv, null, Key), ServerUrl + "merInterface.action", null, null);
            //去除data\"后面的""
            if (webres.IndexOf("{", 2) < 0 || webres.IndexOf("}", 2) < 0)
            {
                string c = "data\":";
                int n = webres.IndexOf(c) + 6;
                webres = webres.Remove(n, 2);
                // No errorMsg rename here, because orderQueryRsp is read through errorMsg in the
                // failure lambda below.
                webres = webres.Insert(webres.IndexOf(c) + 6, "{}");
            }
            //end
            ResHeader.ResObj = webres;
            orderQueryRsp Response = common.common.JsonToObj<orderQueryRsp>(ResHeader.ResObj);

            if (Response.result == "1")
            {
                if (!Check_Mac(webres, Response.hmac, Key))
                    throw new Exception("签名不一致");
            }

            // The third predicate requires data.status SUCCESS. For other statuses the text lambda
            // returns "INIT:付款中" for INIT; any other value gets the refund text with
            // data.refundTime appended.
            proxy.orderquery_proxy(
                () => Response != null, () => Response.result == "1",
                () => Response.data.status == "SUCCESS",
                () =>
                 {
		                // Amounts come from the reply: amount becomes ActualFee, saveAmount
		                // becomes CouponFee, bankOrderNo becomes BuyerID and the reply's requestId
		                // becomes TradeNO.
		                OR = new OrderResult
		                {
		                    OutID = Request.RequestParam.OutID,
		                    Status = "30",
		                    TotalFee = Request.RequestParam.TotalFee,
		                    ActualFee = Response.data.amount,
		                    CouponFee = Response.data.saveAmount,
		                    TradeNO = Response.data.requestId,
		                    RefundOutID = "",
		                    RefundTradeNO = "",
		                    BuyerID =  Response.data.bankOrderNo,
		                    TXdate = Response.data.orderTime
		                };
		             },
                     ref OR, ref ResHeader, ds, Request,
                     () => Response.data.status != "SUCCESS" ? (Response.data.status == "INIT" ? "INIT:付款中" : "REFUND：已退款,退款时间为：" + Response.data.refundTime) : Response.data.status,
                     () => Response.errorCode + " " + Response.errorMsg,
                     () => "支付接口无返回信息", null, "");
            return OR;

        }

        //退款
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue exV = common.common.get_payinfo(ds, Request.Header, "DLB_WX_agentNo", "DLB_WX_key");//注入dlb_wx_ctl通用信息

            string agentNo = exV["DLB_WX_agentNo"];
            string Key = exV["DLB_WX_key"];
            exV.Remove("DLB_WX_agentNo");
            exV.Remove("DLB_WX_key");
            OrderResult OR = null;

            //主调函数信息截取
            DataTable dt = Flow.RFcheck(ds, seq, Request, ref ResHeader, exV);

            //参数填充
            //主管理类
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            // No amount field is sent; Request.RequestParam.RefundAmount only appears as TotalFee
            // in the built result.
            l_kv.Add(new KeyValuePair<string, string>("cmd", "AGENTREFUND"));//接口类型
            l_kv.Add(new KeyValuePair<string, string>("agentNo", agentNo));//代理商编号 由系统平台分配
            string shopNo = "";
            //20180504添加门店判断
            if (ConfigurationSettings.AppSettings["DLB_WX_model"] == "1")
            {
                shopNo = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?",
                    new List<dsParams> {
                   new dsParams("xf_storecode", dt.Rows[0]["STORECODE"].ToString())
               }, CommandType.Text);
                l_kv.Add(new KeyValuePair<string, string>("shopNo", !string.IsNullOrEmpty(shopNo) ? shopNo : dt.Rows[0]["STORECODE"].ToString()));//商户编号 由系统平台分配
            }
            else
            {
                l_kv.Add(new KeyValuePair<string, string>("shopNo", dt.Rows[0]["STORECODE"].ToString()));//商户编号 由系统平台分配
            }
            //end
            l_kv.Add(new KeyValuePair<string, string>("requestId", dt.Rows[0]["CRC"].ToString()));//订单编号

            //处理响应包
            string webres = webpost(RequestBuilder(ref l_kv, null, Key), ServerUrl + "merInterface.action", null, null);
            ResHeader.ResObj = webres;
            // The refund reply is parsed without patching or a signature check, and only errorMsg
            // is used for the failure text.
            orderRefundRsp Respose = common.common.JsonToObj<orderRefundRsp>(ResHeader.ResObj);

            proxy.refund_proxy(
                () => Respose != null, () => Respose.result == "1",
                () =>
                   {
                       //退款响应包 为原交易
                       OR = new OrderResult
                       {
                           TotalFee = Request.RequestParam.RefundAmount,
                           OutID = dt.Rows[0]["OUT_ID"].ToString(),
                           TradeNO = dt.Rows[0]["CRC"].ToString(),
                           TXdate = dt.Rows[0]["txdate"].ToString(),
                           OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                           TXType = "SR",
                           Status = "30",
                           RefundOutID = seq,
                           RefundTradeNO = seq,
                           BuyerID = ""
                       };
                   },
                ref OR, ref ResHeader, ds, Request,
                () => Respose.errorMsg,
                () => "支付接口无返回信息", null);
            return OR;
        }

        //退款查询
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // The code is set on the ref header before throwing, so the caller sees 130 along with
            // the exception.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        //撤销
        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        //下载对账单
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        #region  辅助方法
        #region 按顺序key=value使用&连接起来
        /// <summary>
        /// The conditional binds looser than ??, so the first pair is prefixed by functionName (or
        /// nothing when null) and later pairs by "&amp;". Values are not URL-encoded;
        /// [("cmd","AGENTQUERY"),("agentNo","7")] with null gives "cmd=AGENTQUERY&amp;agentNo=7".
        /// </summary>
        private static string SB_R(List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            //构造url参数，由key=value&key=value组成字符
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < l_kv.Count; i++)
            {
                sb.Append(((sb.Length == 0) ? functionName ?? "" : "&") + l_kv[i].Key + "=" + l_kv[i].Value);
            }
            return sb.ToString();

        }
        #endregion
        #region 请求参数最终
        /// <summary>
        /// BuildSign appends hmac to the caller's list, so it must run before SB_R to make hmac the
        /// last field. Building twice from one list would sign the first hmac as well.
        /// </summary>
        private static string RequestBuilder(ref List<KeyValuePair<string, string>> l_kv, string functionName, string key)
        {
            BuildSign(l_kv, key);
            return SB_R(l_kv, functionName);
        }
        #endregion

        #region 签名构造
        /// <summary>
        /// Only values are joined, with no keys or separators; values "AGENTQUERY", "A1", "S1",
        /// "R1" are signed as "AGENTQUERYA1S1R1" with the store key.
        /// </summary>
        private static void BuildSign(List<KeyValuePair<string, string>> l_kv, string key)
        {
            //构造签名
            StringBuilder sb = new StringBuilder();
            string value_format = "";

            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                value_format += kv.Value;
            }
            l_kv.Add(new KeyValuePair<string, string>("hmac", GetHMACMD5(value_format, key)));
        }
        #endregion
        #region 私有
        /// <summary>
        /// The first ExtValue is replaced by whatever get_payinfo returns for DLB_WX_APP_KEY.
        /// </summary>
        private static ExtValue GetUser(DataAccess ds, RequestHeader Header)
        {
            ExtValue exV = new ExtValue();
            exV = common.common.get_payinfo(ds, Header, "DLB_WX_APP_KEY");

            return exV;
        }

        /// <summary>
        /// Sends postdata as a UTF-8 form body and returns the reply read as UTF-8; a non-success
        /// HTTP status makes GetResponse throw WebException. Callers in this class pass no
        /// certificate.
        /// </summary>
        public static string webpost(string postdata, string url, string certpath = null, string certpwd = null)
        {
            HttpWebRequest Web_Request = (HttpWebRequest)WebRequest.Create(url);//创建网络请求对象，用于连接目标网络应用程序
            if (certpath != null)
            {
                string path = HttpContext.Current.Server.MapPath(certpath);
                // Assigning ServicePointManager's callback affects every HTTPS connection in the
                // process, not just this request.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                // The certificate path is resolved through HttpContext.Current, so this branch
                // needs an active web request context.
                Web_Request.ClientCertificates.Add(new X509Certificate2(HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));
            }
            System.Net.CookieContainer cookie = Web_Request.CookieContainer;//声明一个cookie对象
            Web_Request.KeepAlive = true;//长连接    
            Web_Request.ContentType = "application/x-www-form-urlencoded";
            Web_Request.Method = "POST";

            Encoding encoding = Encoding.UTF8;
            byte[] bytesRequest = encoding.GetBytes(postdata);
            Web_Request.ContentLength = bytesRequest.Length;

            Stream writeStream = Web_Request.GetRequestStream();
            writeStream.Write(bytesRequest, 0, bytesRequest.Length);

            HttpWebResponse Web_Response = (HttpWebResponse)Web_Request.GetResponse();//对网络请求返回的响应初始化，得到返回结果
            StreamReader Sr = new StreamReader(Web_Response.GetResponseStream(), encoding);//根据结果流对象初始化一个读取器
            string Html = Sr.ReadToEnd();//读取返回的字符串
            Web_Response.Close();
            return Html;//返回请求的内容，给调用方
        }
        //回调方法
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            //仅在证书校验无错误时通过
            if (errors == SslPolicyErrors.None)
                return true;
            return false;
        }
        //HMAC-MD5签名
        public static string GetHMACMD5(string source, string pwd)
        {
            // Both key and message are UTF-8 encoded. The 16-byte hash becomes 32 lowercase hex
            // characters, e.g. "AB-CD-…" from BitConverter turns into "abcd…".
            HMACMD5 md5 = new HMACMD5(Encoding.UTF8.GetBytes(pwd));


            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
            // Clear disposes the HMAC instance once the hash is computed.
            md5.Clear();

            return BitConverter.ToString(s).Replace("-", "").ToLower();
        }
        //二次签名校验
        private bool Check_Mac(string source, string hmac, string key)
        {
            // a is the first "{" from index 2 and b is the first "}" anywhere, so for
            // {"result":"1","data":{"url":"u"},"hmac":"h"} the signed text is {"url":"u"}. If no
            // "{" follows index 2, a is -1 and Substring throws ArgumentOutOfRangeException.
            int a = source.IndexOf("{", 2);
            int b = source.IndexOf("}");
            string json = source.Substring(a, b - a + 1);
            // The response is checked with the given key, the same per-store key that was used
            // to sign the request.
            string s = GetHMACMD5(json, key);

            // The comparison is exact and case-sensitive, matching the lowercase hex that
            // GetHMACMD5 produces.
            if (s == hmac)
            {
                return true;
            }
            else
                return false;
        }

        #endregion
        #endregion
    }
}
