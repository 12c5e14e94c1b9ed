/*
 * Implements one payment channel behind the shared Ictl interface, covering four calls: creating a
 * QR-code order, paying with a scanned code, querying an order and refunding it. Each call first
 * reads the store's agent number and signing key. It then builds an ordered list of form fields,
 * appends an HMAC-MD5 signature over the field values, posts the form to the configured server and
 * parses the JSON reply. Success checks and builders for the result and error texts are passed as
 * lambdas to the shared proxy helpers, which fill ResHeader and the returned result. Precreate and
 * query replies are reshaped when data holds no nested object and, on success, are checked against
 * their hmac. Refund query, reverse and statement reject the call with error code 130.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Corelib;
using System.Web;
using System.Net;
using System.IO;
using System.Configuration;
using SelriTo.common;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;


namespace SelriTo.DuoLaBao_ZFB
{
    class dlb_zfb_ctl : common.Ictl
    {
        /// <summary>
        /// Read once when the class is first used; every request URL is this value with
        /// merInterface.action appended directly, so any path separator has to be part of the
        /// setting.
        /// </summary>
        public static readonly string ServerUrl = ConfigurationSettings.AppSettings["DLB_ZFB_Url"];

        //拉取收款码连接
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // The agent number and signing key are taken out and then removed from appinfo, so the
            // ExtValue later handed to the proxy helper carries only the remaining pay settings.
            ExtValue appinfo = common.common.get_payinfo(ds, Request.Header, "DLB_ZFB_agentNo", "DLB_ZFB_key");
            string DLB_ZFB_agentNo = appinfo["DLB_ZFB_agentNo"];
            string DLB_ZFB_key = appinfo["DLB_ZFB_key"];
            appinfo.Remove("DLB_ZFB_agentNo");
            appinfo.Remove("DLB_ZFB_key");
            precreate_result PR = null;

            //流程
            Flow.checkcrc(ds, Request.Header, ref ResHeader);
            List<KeyValuePair<string, string>> SignList = new List<KeyValuePair<string, string>>();
            SignList.Add(new KeyValuePair<string, string>("cmd", "AGENTCREATEORDER"));
            SignList.Add(new KeyValuePair<string, string>("agentNo", DLB_ZFB_agentNo));
            string SHOP = "";
            // When DLB_ZFB_model is "1", the store code is mapped through xf_store_dlb to its shop
            // id, falling back to the store code when the lookup gives null or an empty id; any
            // other setting sends the store code as is. All four calls repeat this choice.
            if (System.Configuration.ConfigurationSettings.AppSettings["DLB_ZFB_model"] == "1")
            {
                SHOP = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?", new List<dsParams>() { new dsParams("xf_storecode", Request.Header.StoreCode) }, CommandType.Text);
                SignList.Add(new KeyValuePair<string, string>("shopNo", string.IsNullOrEmpty(SHOP) ? Request.Header.StoreCode : SHOP));
            }
            else
            {
                SignList.Add(new KeyValuePair<string, string>("shopNo", Request.Header.StoreCode));
            }
           
            // The header CRC is sent as requestId; orderquery and refund later send the stored CRC
            // under the same name to refer to this order.
            SignList.Add(new KeyValuePair<string, string>("requestId", Request.Header.CRC));
            SignList.Add(new KeyValuePair<string, string>("amount", common.common.ConvertFee(Request.RequestParam.TotalFee)));
            // These empty fields add nothing to the signed value string but are still sent as
            // empty key= pairs in the body.
            SignList.Add(new KeyValuePair<string, string>("callbackUrl", ""));
            SignList.Add(new KeyValuePair<string, string>("description", ""));
            SignList.Add(new KeyValuePair<string, string>("extraInfo", ""));
            // RequestBuilder appends the hmac field to SignList and joins all pairs into the form
            // body.
            string response = webpost(RequestBuilder(ref SignList, null, DLB_ZFB_key), ServerUrl + "merInterface.action");
            // Searching from index 2 skips the reply's own opening brace, so this branch runs when
            // data holds no nested object. The two characters after the six-character marker
            // data": are swapped for {}, so "data":"" becomes "data":{} and binds as an empty
            // object. errorMsg is renamed to match the errorMessage member that the error text
            // below reads.
            if ((response.IndexOf('{', 2) < 0 || response.IndexOf('}', 2) < 0))
            {
                string temp_quota = "data\":";
                int pos_quota = response.IndexOf(temp_quota) + 6;
                response = response.Remove(pos_quota, 2);
                response = response.Insert(response.IndexOf(temp_quota) + 6, "{}");
                response = response.Replace("errorMsg", "errorMessage");
            }
            // The raw reply is stored on the header before parsing, so it is set even if
            // deserialization or the signature check throws.
            ResHeader.ResObj = response;
            unifiedorderRsp payResponse = common.common.JsonToObj<unifiedorderRsp>(ResHeader.ResObj);
            // Only successful replies are checked; a signature mismatch throws here instead of
            // reaching the proxy.
            if (payResponse.result == "1")  //返回正常
            {
                if (!Check_Mac(response, payResponse.hmac, DLB_ZFB_key))
                {
                    throw new Exception("签名不一致");
                }
            }

            // PR is assigned only inside the success callback, so it stays null unless the proxy
            // runs that callback; the returned URL fills both PicUrl and QRCode.
            proxy.precreate_proxy(() => payResponse != null, () => payResponse.result == "1", () =>
            {
                PR = new precreate_result
                {
                    OutID = seq,
                    PicUrl = payResponse.data.url,
                    QRCode = payResponse.data.url
                };
            }, ref ResHeader, ds, Request,
            appinfo, seq, () => payResponse.errorCode + " " + payResponse.errorMessage, () => "支付接口无返回信息");

            return PR;
        }

        //付款码支付
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            //用到的参数
            //AGENTALIPAYSCANPAY
            ExtValue appinfo = common.common.get_payinfo(ds, Request.Header, "DLB_ZFB_agentNo", "DLB_ZFB_key");
            string DLB_ZFB_agentNo = appinfo["DLB_ZFB_agentNo"];
            string DLB_ZFB_key = appinfo["DLB_ZFB_key"];
            // The command name is also copied into ExtResult of a successful result.
            string cmd = "AGENTALIPAYSCANPAY";
            appinfo.Remove("DLB_ZFB_agentNo");
            appinfo.Remove("DLB_ZFB_key");
            OrderResult OR = null;

            //流程
            Flow.CandPcheck(ds, appinfo, seq, Request, ref ResHeader);
            // The HMAC input is the values of cmd, agentNo, authCode, shopNo, requestId and amount
            // concatenated in this order, and DynamicID is sent as authCode.
            List<KeyValuePair<string, string>> SignList = new List<KeyValuePair<string, string>>();
            SignList.Add(new KeyValuePair<string, string>("cmd", cmd));
            SignList.Add(new KeyValuePair<string, string>("agentNo", DLB_ZFB_agentNo));
            SignList.Add(new KeyValuePair<string, string>("authCode", Request.RequestParam.DynamicID));
            string SHOP = "";
            if(System.Configuration.ConfigurationSettings.AppSettings ["DLB_ZFB_model"]=="1")
            {
                SHOP = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?", new List<dsParams>() { new dsParams("xf_storecode", Request.Header.StoreCode) }, CommandType.Text);
                SignList.Add(new KeyValuePair<string, string>("shopNo",  string.IsNullOrEmpty (SHOP)? Request.Header.StoreCode:SHOP));
            }
            else
            {
                SignList.Add(new KeyValuePair<string, string>("shopNo", Request.Header.StoreCode));
            }
         
            SignList.Add(new KeyValuePair<string, string>("requestId", Request.Header.CRC));
            SignList.Add(new KeyValuePair<string, string>("amount", common.common.ConvertFee(Request.RequestParam.TotalFee)));
            // Unlike precreate and orderquery, this reply is neither reshaped nor
            // signature-checked before parsing.
            string response = webpost(RequestBuilder(ref SignList, null, DLB_ZFB_key), ServerUrl + "merInterface.action");

            ResHeader.ResObj = response;
            micropayRsp resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);
            // The proxy gets resp.result as the timeout code and orderquery as the function for
            // following up the order; the success result carries status 30 and the header CRC as
            // TradeNO.
            proxy.createandpay_proxy(
//有返回结果
            () => resp != null && resp.result != null,
//付款成功
            () => resp.result == "1",
//sendtimeout指令清单，不发送该超时指令
            new string[] { },
//超时代码
            () => resp.result,
//订单查询函数
            orderquery,
//成功时获取结果
            () => OR = new OrderResult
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
            }, ref OR, ref ResHeader, ds, Request, seq,
//付款失败时获取结果
            () => resp.errorCode + " " + resp.errorMsg,
            () => resp.errorCode + " " + resp.errorMsg, appinfo);

            // OR is passed to the proxy by ref as well as set in the callback, so either may
            // supply the value returned here.
            return OR;
        }

        //订单状态查询
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            //用到的参数
            ExtValue appinfo = common.common.get_payinfo(ds, Request.Header, "DLB_ZFB_agentNo", "DLB_ZFB_key");
            string DLB_ZFB_agentNo = appinfo["DLB_ZFB_agentNo"];
            string DLB_ZFB_key = appinfo["DLB_ZFB_key"];
            appinfo.Remove("DLB_ZFB_agentNo");
            appinfo.Remove("DLB_ZFB_key");
            OrderResult OR = null;

            //流程

            DataTable dt = new DataTable();
            // orderquerysql fills dt with the stored order; STORECODE and CRC are read from its
            // first row, so an empty table makes dt.Rows[0] throw.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);
            List<KeyValuePair<string, string>> SignList = new List<KeyValuePair<string, string>>();
            SignList.Add(new KeyValuePair<string, string>("cmd", "AGENTQUERY"));
            SignList.Add(new KeyValuePair<string, string>("agentNo", DLB_ZFB_agentNo));
            string SHOP = "";
            if (System.Configuration.ConfigurationSettings.AppSettings["DLB_ZFB_model"] == "1")
            {
                SHOP = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?", new List<dsParams>() { new dsParams("xf_storecode", dt.Rows[0]["STORECODE"].ToString()) }, CommandType.Text);
                SignList.Add(new KeyValuePair<string, string>("shopNo", string.IsNullOrEmpty(SHOP) ? dt.Rows[0]["STORECODE"].ToString() : SHOP));
            }
            else
            {
                SignList.Add(new KeyValuePair<string, string>("shopNo", dt.Rows[0]["STORECODE"].ToString()));
            }
            // The stored CRC is sent as requestId, the same value sent when the order was created
            // or paid.
            SignList.Add(new KeyValuePair<string, string>("requestId", dt.Rows[0]["CRC"].ToString()));
            string response = webpost(RequestBuilder(ref SignList, null, DLB_ZFB_key), ServerUrl + "merInterface.action");
            // Same reshaping as in precreate but without the errorMsg rename, because the error
            // text here reads errorMsg.
            if ((response.IndexOf('{', 2) < 0 || response.IndexOf('}', 2) < 0))
            {
                string temp_quota = "data\":";
                int pos_quota = response.IndexOf(temp_quota) + 6;
                response = response.Remove(pos_quota, 2);
                response = response.Insert(response.IndexOf(temp_quota) + 6, "{}");
            }
            ResHeader.ResObj = response;
            orderQueryRsp Response = common.common.JsonToObj<orderQueryRsp>(ResHeader.ResObj);
            if (Response.result == "1")  //返回正常
            {
                if (!Check_Mac(response, Response.hmac, DLB_ZFB_key))
                {
                    throw new Exception("签名不一致");
                }
            }

            // The order counts as paid only when the status is SUCCESS. For the status text, INIT
            // maps to the in-payment message, and any other non-SUCCESS status gets the refund
            // message with refundTime appended. In the result, amount fills ActualFee, saveAmount
            // fills CouponFee and bankOrderNo fills BuyerID.
            proxy.orderquery_proxy(() => Response != null, () => Response.result == "1", () => Response.data.status == "SUCCESS",
         //获取OrderResult
            () => OR = new OrderResult
            {
                OutID = Request.RequestParam.OutID,
                Status = "30",
                TotalFee = Request.RequestParam.TotalFee,
                ActualFee = Response.data.amount,
                CouponFee = Response.data.saveAmount,
                TradeNO = Response.data.requestId,
                RefundOutID = "",
                RefundTradeNO = "",
                BuyerID = Response.data.bankOrderNo,
                TXdate = Response.data.orderTime
            }, ref OR, ref ResHeader, ds, Request,
            () => Response.data.status != "SUCCESS" ? Response.data.status == "INIT" ? "INIT:付款中" : "REFUND：已退款,退款时间为：" + Response.data.refundTime : Response.data.status,
        //处理不成功的情况
            () => Response.errorCode + " " + Response.errorMsg,
            () => "支付接口无返回信息",
            null, "");

            return OR;
        }


        //退款
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            //用到的参数
            ExtValue appinfo = common.common.get_payinfo(ds, Request.Header, "DLB_ZFB_agentNo", "DLB_ZFB_key");
            string DLB_ZFB_agentNo = appinfo["DLB_ZFB_agentNo"];
            string DLB_ZFB_key = appinfo["DLB_ZFB_key"];
            appinfo.Remove("DLB_ZFB_agentNo");
            appinfo.Remove("DLB_ZFB_key");
            OrderResult OR = null;

            //流程
            DataTable dt = Flow.RFcheck(ds, seq, Request, ref ResHeader, appinfo);
            // RFcheck returns the stored original order; its first row supplies STORECODE, CRC,
            // OUT_ID and txdate below.
            List<KeyValuePair<string, string>> SignList = new List<KeyValuePair<string, string>>();
            // Only cmd, agentNo, shopNo and requestId are signed and sent; no amount goes to the
            // server, and RefundAmount is only copied into TotalFee of the result.
            SignList.Add(new KeyValuePair<string, string>("cmd", "AGENTREFUND"));
            SignList.Add(new KeyValuePair<string, string>("agentNo", DLB_ZFB_agentNo));
            string SHOP = "";
            if(System.Configuration.ConfigurationSettings.AppSettings ["DLB_ZFB_model"]=="1")
            {
                SHOP = ds.GetStringValue("select xf_duolabaoid from xf_store_dlb where xf_storecode=?", new List<dsParams>() { new dsParams("xf_storecode", dt.Rows[0]["STORECODE"].ToString()) }, CommandType.Text);
                SignList.Add(new KeyValuePair<string, string>("shopNo", string.IsNullOrEmpty(SHOP) ? dt.Rows[0]["STORECODE"].ToString() : SHOP));
            }
            else
            {
                SignList.Add(new KeyValuePair<string, string>("shopNo", dt.Rows[0]["STORECODE"].ToString()));
            }
          
            SignList.Add(new KeyValuePair<string, string>("requestId", dt.Rows[0]["CRC"].ToString()));
            string response = webpost(RequestBuilder(ref SignList, null, DLB_ZFB_key), ServerUrl + "merInterface.action");
            // The refund reply is neither reshaped nor signature-checked.
            ResHeader.ResObj = response;
            orderRefundRsp Respose = common.common.JsonToObj<orderRefundRsp>(ResHeader.ResObj);

            // On success the refund seq is stored as both RefundOutID and RefundTradeNO beside the
            // original OUT_ID and CRC, with type SR; on failure only errorMsg is reported.
            proxy.refund_proxy(() => Respose != null, () => Respose.result == "1",
            () => OR = new OrderResult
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
            }, ref OR, ref ResHeader, ds, Request,
            () => Respose.errorMsg,
            () => "支付接口无返回信息", null);

            return OR;
        }

        //退款查询
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Error code 130 is set on the header before throwing, so the caller can read it along
            // with the exception message.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        //冲正
        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Rejected with code 130, as in refundquery.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }
        //获取对账单
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            // Rejected with code 130, as in refundquery.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// Joins the pairs as key=value separated by &amp;, in list order and without URL encoding;
        /// functionName, or an empty string when it is null, prefixes only the first pair. For
        /// example, cmd=AGENTQUERY and agentNo=A1 with a null name give
        /// cmd=AGENTQUERY&amp;agentNo=A1.
        /// </summary>
        private static string SB_R(List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            StringBuilder SB = new StringBuilder();
            for (int kvi = 0; kvi < l_kv.Count; kvi++)
            {
                SB.Append((SB.Length != 0 ? "&" : functionName ?? "") + l_kv[kvi].Key + "=" + l_kv[kvi].Value);
            }
            return SB.ToString();
        }

        /// <summary>
        /// The caller's list is changed in place: the hmac pair is appended before joining, so it
        /// is the last field of the body.
        /// </summary>
        private static string RequestBuilder(ref List<KeyValuePair<string, string>> l_kv, string functionName, string key)
        {
            BuildSign(l_kv, key);
            return SB_R(l_kv, functionName);
        }

        /// <summary>
        /// Signs only the values, joined with no keys or separators in list order; values
        /// AGENTQUERY, A1, S1 and R1 give the HMAC input AGENTQUERYA1S1R1.
        /// </summary>
        private static void BuildSign(List<KeyValuePair<string, string>> l_kv, string key)
        {
            StringBuilder SB = new StringBuilder();
            string SBS = "";
            foreach (KeyValuePair<string, string> temp in l_kv)
            {
                SBS += temp.Value;
            }
            l_kv.Add(new KeyValuePair<string, string>("hmac", GetHMACMD5(SBS, key)));
        }
        /// <summary>
        /// Reads the DLB_ZFB_APP_KEY pay setting for the header's store through get_payinfo.
        /// </summary>
        private static ExtValue GetUser(DataAccess ds, RequestHeader Header)
        {
            ExtValue user = new ExtValue();
            user = common.common.get_payinfo(ds, Header, "DLB_ZFB_APP_KEY");
            return user;
        }
        /// <summary>
        /// Posts postdata as a UTF-8 form body and returns the whole reply decoded as UTF-8. A
        /// non-success HTTP status makes GetResponse throw a WebException, so no error body is
        /// returned.
        /// </summary>
        public static string webpost(string postdata, string url, string certpath = null, string certpwd = null)
        {
            //init httpwebrequest & httpwebresponse
            HttpWebRequest httpWebReq = (HttpWebRequest)WebRequest.Create(url);
            // A client certificate is attached only when certpath is given; the path is resolved
            // through HttpContext.Current, so this branch needs a current web request.
            if (certpath != null)
            {
                string path = HttpContext.Current.Server.MapPath(certpath);
                // This sets the process-wide validation callback, so it also applies to later
                // HTTPS requests elsewhere in the application domain.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                httpWebReq.ClientCertificates.Add(new X509Certificate2(HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));
            }
            CookieContainer cookie = httpWebReq.CookieContainer;
            httpWebReq.KeepAlive = true;
            httpWebReq.ContentType = "application/x-www-form-urlencoded";
            httpWebReq.Method = "POST";
            Encoding received = Encoding.UTF8;
            // ContentLength is the UTF-8 byte count, not the character count, so multi-byte
            // characters are sized correctly.
            byte[] data = received.GetBytes(postdata);
            httpWebReq.ContentLength = data.Length;
            Stream outputStream = httpWebReq.GetRequestStream();
            outputStream.Write(data, 0, data.Length);
            HttpWebResponse httpWebResp = (HttpWebResponse)httpWebReq.GetResponse();
            StreamReader returnStream = new StreamReader(httpWebResp.GetResponseStream(), received);
            string str = returnStream.ReadToEnd();
            httpWebResp.Close();
            return (str);
        }
        /// <summary>
        /// Accepts the server certificate only when there are no SSL policy errors.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {

            if (errors == SslPolicyErrors.None)
                return   true;
            return   false;
        }
        /// <summary>
        /// Returns the HMAC-MD5 of source keyed by pwd, both UTF-8 encoded, as 32 lowercase hex
        /// characters.
        /// </summary>
        public static string GetHMACMD5(string source, string pwd)
        {
            HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(pwd));
            byte[] b = hmac.ComputeHash(Encoding.UTF8.GetBytes(source));
            hmac.Clear();
            // BitConverter gives text such as AB-0F, which becomes ab0f; lowercase matters because
            // Check_Mac compares with ==, so the reply's hmac has to match exactly.
            return BitConverter.ToString(b).Replace("-", "").ToLower();
        }

        private bool Check_Mac(string source, string hmac, string key)
        {
            // The signed text runs from the first { at or after index 2 to the first } anywhere in
            // the reply, which is the first nested object when it has no inner braces; for a
            // reshaped reply it is just {}.
            int pos1 = source.IndexOf("{", 2);
            int pos2 = source.IndexOf("}");
            string hmacsource = source.Substring(pos1, pos2 - pos1 + 1);
            // The reply is checked with the given key, which callers pass as the per-store key
            // used to sign the request.
            string checkmac = GetHMACMD5(hmacsource, key);
            if (checkmac == hmac)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
