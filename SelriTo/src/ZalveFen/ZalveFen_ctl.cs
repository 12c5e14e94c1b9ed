/*
 * Builds signed requests to a single remote payment gateway for QR precreate, barcode pay, order
 * query and refund, posts them, and turns the JSON replies into result objects. Each call first
 * pulls HM_app_id and StoreId from the store's pay settings. It then builds an inner content list
 * and serialises it to compact JSON with BuildSign. That JSON is URL-encoded and put into an outer
 * list with method, app_id and version, and that list is RSA-signed. The outer list is form-posted
 * through webpost, which also appends the exchange to a daily log file. The parsed reply is handed
 * to the shared proxy helpers together with lambdas that build the result. Refund query, reverse
 * and statement always fail with error code 130.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Net;
using System.Xml;
using System.Management;
using System.Text;
using Corelib;
using System.Security.Cryptography;
using System.Data;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;
using static SelriTo.ZalveFen.ZalveFen_obj;
using SelriTo.common;
using System.Configuration;

namespace SelriTo.ZalveFen
{
    /// <summary>
    /// Gateway implementation of Ictl; all state is per call except the static Url and the shared
    /// log lock used by SendLog.
    /// </summary>
    public class ZalveFen_ctl : Ictl
    {
        /// <summary>
        /// Read once when the class is first used, from the HM_URL app setting; every post in this
        /// class goes to this address.
        /// </summary>
        public static readonly string Url = ConfigurationSettings.AppSettings["HM_URL"];

        /// <summary>
        /// Returns a QR-code result for Header.Type HM_ZFB or HM_WX; the return value stays null
        /// unless the proxy runs the action that fills PR.
        /// </summary>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "HM_app_id", "StoreId" });

            // Both credentials are taken out of payinfo so that the remaining entries, not the app
            // id or store id, are what later reaches precreate_proxy.
            String HM_app_id = payinfo["HM_app_id"]; payinfo.Remove("HM_app_id");
            String StoreId = payinfo["StoreId"]; payinfo.Remove("StoreId");
            // Runs before any list is built, so if it throws, nothing is posted.
            Flow.checkcrc(ds, Request.Header, ref ResHeader);

            precreate_result PR = null;
            String postdata = "";
            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> kv1 = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> fkv = new List<KeyValuePair<string, string>>();
            // For HM_ZFB the store id is wrapped in its own list so BuildSign can turn it into the
            // nested sub_merchant object, e.g. StoreId "S1" gives {"merchant_id":"S1"}.
            if (Request.Header.Type == "HM_ZFB")
            {
                kv = new List<KeyValuePair<string, string>>();
                kv.Add(new KeyValuePair<string, string>("merchant_id", StoreId));
                kv1 = new List<KeyValuePair<string, string>>();
                kv1.Add(new KeyValuePair<string, string>("out_trade_no", seq));
                kv1.Add(new KeyValuePair<string, string>("total_amount", common.common.ConvertFee(Request.RequestParam.TotalFee)));
                kv1.Add(new KeyValuePair<string, string>("subject", Request.Header.StoreCode));
                // BuildSign in IsConOrSub mode parses this value back into a JSON object, so
                // content carries "sub_merchant":{"merchant_id":"S1"} and not a quoted string.
                kv1.Add(new KeyValuePair<string, string>("sub_merchant", BuildSign(kv, "IsConOrSub")));
                fkv = new List<KeyValuePair<string, string>>();
                fkv.Add(new KeyValuePair<string, string>("method", "fshows.liquidation.submerchant.alipay.trade.precreate"));
            }
            else if (Request.Header.Type == "HM_WX")
            {
                // For HM_WX the store id goes straight into content as store_id, and there is no
                // nested sub-merchant object.
                kv1 = new List<KeyValuePair<string, string>>();
                kv1.Add(new KeyValuePair<string, string>("body", HttpUtility.UrlEncode("商品")));
                kv1.Add(new KeyValuePair<string, string>("out_trade_no", seq));
                kv1.Add(new KeyValuePair<string, string>("total_fee", common.common.ConvertFee(Request.RequestParam.TotalFee)));
                // The loop keeps the last IPv4 (InterNetwork) address of this host, so with
                // several adapters the later one wins; with none, ips stays "".
                String ips = "";
                IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                foreach (IPAddress ip in addressList)
                {
                    if (ip.AddressFamily.ToString() == "InterNetwork")
                    {
                        ips = ip.ToString();
                    }
                }
                kv1.Add(new KeyValuePair<string, string>("spbill_create_ip", ips));
                kv1.Add(new KeyValuePair<string, string>("store_id", StoreId));
                fkv = new List<KeyValuePair<string, string>>();
                fkv.Add(new KeyValuePair<string, string>("method", "fshows.liquidation.wx.trade.precreate"));
            }
            // If Type is neither value, fkv is still the empty list from its declaration, so the
            // request goes out with no method pair.
            fkv.Add(new KeyValuePair<string, string>("app_id", HM_app_id));
            fkv.Add(new KeyValuePair<string, string>("version", "1.0"));
            // Content is the compact JSON of kv1, URL-encoded, and is added before signing so the
            // signature covers it in that encoded form.
            fkv.Add(new KeyValuePair<string, string>("content", HttpUtility.UrlEncode(BuildSign(kv1, "IsConOrSub"))));
            // The signed text is the four pairs in key order, e.g.
            // "app_id=A&content=...&method=...&version=1.0". The URL-encoded signature is then
            // appended as a fifth pair.
            fkv.Add(new KeyValuePair<string, string>("sign", HttpUtility.UrlEncode(RSA.Sign(BuildSign(fkv, "IsSign")))));
            // The body is all five pairs in key order joined with &, with app_id first and version
            // last and sign between method and version.
            postdata = webpost(BuildSign(fkv, "IsPost"), Url);

            // The sent pairs and the raw reply are kept on the response header before parsing, so
            // they are recorded even if the reply cannot be turned into an object.
            ResHeader.PostObj = common.common.ObjToJson(fkv);
            ResHeader.ResObj = postdata;
            unifiedorderRsp payResponse = common.common.JsonToObj<unifiedorderRsp>(ResHeader.ResObj);
            // Marks the extra info passed to the proxy with RESULTEXTOBJ = "P".
            payinfo.Add("RESULTEXTOBJ", "P");
            if (Request.Header.Type == "HM_ZFB")
            {
                // Arguments, in order: a null-reply test, a success test (case-insensitive
                // "TRUE"), and the action that fills PR from return_value. The two message lambdas
                // supply the reply's success text or a fixed no-reply message.
                proxy.precreate_proxy(() => payResponse != null, () => payResponse.success.ToUpper() == "TRUE", () =>
                {
                    PR = new precreate_result()
                    {
                        OutID = payResponse.return_value.outTradeNo,
                        PicUrl = payResponse.return_value.qrCode,
                        QRCode = payResponse.return_value.qrCode
                    };
                }, ref ResHeader, ds, Request, payinfo, seq, () => payResponse.success, () => "支付接口无返回信息");
            }
            else if (Request.Header.Type == "HM_WX")
            {
                // Same call as the HM_ZFB branch, except that the HM_WX reply fields are read in
                // snake_case (out_trade_no, qr_code).
                proxy.precreate_proxy(() => payResponse != null, () => payResponse.success.ToUpper() == "TRUE", () =>
                {
                    PR = new precreate_result()
                    {
                        OutID = payResponse.return_value.out_trade_no,
                        PicUrl = payResponse.return_value.qr_code,
                        QRCode = payResponse.return_value.qr_code
                    };
                }, ref ResHeader, ds, Request, payinfo, seq, () => payResponse.success, () => "支付接口无返回信息");
            }
            // Null when the proxy did not run the result action.
            return PR;
        }

        /// <summary>
        /// Barcode payment: the customer's scanned code, DynamicID, is sent as auth_code, and OR
        /// starts as an empty OrderResult that the proxy may replace by ref.
        /// </summary>
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "HM_app_id", "StoreId" });

            String HM_app_id = payinfo["HM_app_id"]; payinfo.Remove("HM_app_id");
            String StoreId = payinfo["StoreId"]; payinfo.Remove("StoreId");
            OrderResult OR = new OrderResult();
            String postdata = "";
            XmlDocument doc = new XmlDocument();
            // Called after the credentials are removed, so payinfo here holds only the remaining
            // pay settings.
            Flow.CandPcheck(ds, payinfo, seq, Request, ref ResHeader);
            List<KeyValuePair<string, string>> kv = null;
            List<KeyValuePair<string, string>> kv1 = null;
            List<KeyValuePair<string, string>> fkv = null;
            if (Request.Header.Type == "HM_ZFB")
            {
                kv = new List<KeyValuePair<string, string>>();
                kv.Add(new KeyValuePair<string, string>("merchant_id", StoreId));
                kv1 = new List<KeyValuePair<string, string>>();
                kv1.Add(new KeyValuePair<string, string>("out_trade_no", seq));
                // Only the HM_ZFB request names the scene as "bar_code"; the HM_WX request sends
                // auth_code without a scene.
                kv1.Add(new KeyValuePair<string, string>("scene", "bar_code"));
                kv1.Add(new KeyValuePair<string, string>("auth_code", Request.RequestParam.DynamicID));
                kv1.Add(new KeyValuePair<string, string>("total_amount", common.common.ConvertFee(Request.RequestParam.TotalFee)));
                kv1.Add(new KeyValuePair<string, string>("subject", Request.Header.StoreCode));
                kv1.Add(new KeyValuePair<string, string>("sub_merchant", BuildSign(kv, "IsConOrSub")));
                fkv = new List<KeyValuePair<string, string>>();
                fkv.Add(new KeyValuePair<string, string>("method", "fshows.liquidation.submerchant.alipay.trade.pay"));
            }
            else if (Request.Header.Type == "HM_WX")
            {
                kv1 = new List<KeyValuePair<string, string>>();
                // HM_WX sends the store code as body here, where precreate sends a fixed
                // URL-encoded text.
                kv1.Add(new KeyValuePair<string, string>("body", Request.Header.StoreCode));
                kv1.Add(new KeyValuePair<string, string>("out_trade_no", seq));
                kv1.Add(new KeyValuePair<string, string>("total_fee", common.common.ConvertFee(Request.RequestParam.TotalFee)));
                String ips = "";
                IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                foreach (IPAddress ip in addressList)
                {
                    if (ip.AddressFamily.ToString() == "InterNetwork")
                    {
                        ips = ip.ToString();
                    }
                }
                kv1.Add(new KeyValuePair<string, string>("spbill_create_ip", ips));
                kv1.Add(new KeyValuePair<string, string>("auth_code", Request.RequestParam.DynamicID));
                kv1.Add(new KeyValuePair<string, string>("store_id", StoreId));
                fkv = new List<KeyValuePair<string, string>>();
                fkv.Add(new KeyValuePair<string, string>("method", "fshows.liquidation.wx.trade.pay"));
            }

            // kv1 and fkv start as null in this method, so an unknown Type makes these Add calls
            // throw NullReferenceException before anything is posted.
            fkv.Add(new KeyValuePair<string, string>("app_id", HM_app_id));
            fkv.Add(new KeyValuePair<string, string>("version", "1.0"));
            fkv.Add(new KeyValuePair<string, string>("content", HttpUtility.UrlEncode(BuildSign(kv1, "IsConOrSub"))));
            fkv.Add(new KeyValuePair<string, string>("sign", HttpUtility.UrlEncode(RSA.Sign(BuildSign(fkv, "IsSign")))));
            postdata = webpost(BuildSign(fkv, "IsPost"), Url);
            ResHeader.PostObj = common.common.ObjToJson(fkv);
            ResHeader.ResObj = postdata;
            micropayRsp resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);
            if (Request.Header.Type == "HM_ZFB")
            {
                // This class's orderquery is passed as a delegate, so the proxy is able to query
                // the order with the same credentials and settings, and the empty array is passed
                // as its string list.
                proxy.createandpay_proxy(
                    () => resp != null, () => resp.success.ToUpper() == "TRUE", new string[] { },
                    () => resp.success, orderquery, () =>
                {
                    // Status "30", BuyerID "Unknown" and ExtResult "C" are fixed values. OutID is
                    // our own seq and TradeNO is the gateway's tradeNo.
                    OR = new OrderResult()
                    {
                        OutID = seq,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = resp.return_value.tradeNo,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = "Unknown",
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = "C"
                    };
                }, ref OR, ref ResHeader, ds, Request, seq, () => resp.error_code + " " + resp.error_message, () => resp.error_code + " " + resp.error_message, payinfo);
            }
            else if (Request.Header.Type == "HM_WX")
            {
                // Same as the HM_ZFB call; only the trade number field differs (transaction_id).
                proxy.createandpay_proxy(() => resp != null, () => resp.success.ToUpper() == "TRUE", new string[] { },
                   () => resp.success, orderquery, () =>
                   {
                       OR = new OrderResult()
                       {
                           OutID = seq,
                           Status = "30",
                           TotalFee = Request.RequestParam.TotalFee,
                           ActualFee = "",
                           CouponFee = "",
                           TradeNO = resp.return_value.transaction_id,
                           RefundOutID = "",
                           RefundTradeNO = "",
                           OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                           BuyerID = "Unknown",
                           TXdate = Request.Header.TXDate,
                           TXType = "SA",
                           ExtResult = "C"
                       };
                   }, ref OR, ref ResHeader, ds, Request, seq, () => resp.error_code + " " + resp.error_message, () => resp.error_code + " " + resp.error_message, payinfo);
            }
            // Either the empty OrderResult from the start or the one built by the action.
            return OR;
        }

        /// <summary>
        /// Looks up an order by OutID and TradeNO; the result is null unless the proxy runs the
        /// action.
        /// </summary>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "HM_app_id", "StoreId" });

            String HM_app_id = payinfo["HM_app_id"]; payinfo.Remove("HM_app_id");
            String StoreId = payinfo["StoreId"]; payinfo.Remove("StoreId");

            // Filled by orderquerysql through ref; it is not read again in this method.
            DataTable myda = new DataTable();

            OrderResult OR = null;
            String postdata = "";
            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> kv1 = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> fkv = new List<KeyValuePair<string, string>>();

            // Request is passed by ref, so OutID and TradeNO read below are whatever this call
            // leaves in it.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref myda); //支付管理中orderquery公共方法

            kv1 = new List<KeyValuePair<string, string>>();
            kv1.Add(new KeyValuePair<string, string>("out_trade_no", Request.RequestParam.OutID));
            kv1.Add(new KeyValuePair<string, string>("trade_no", Request.RequestParam.TradeNO));
            fkv = new List<KeyValuePair<string, string>>();
            // The method name is fixed here and does not depend on Header.Type.
            fkv.Add(new KeyValuePair<string, string>("method", "fshows.liquidation.alipay.trade.query"));
            fkv.Add(new KeyValuePair<string, string>("app_id", HM_app_id));
            fkv.Add(new KeyValuePair<string, string>("version", "1.0"));
            fkv.Add(new KeyValuePair<string, string>("content", HttpUtility.UrlEncode(BuildSign(kv1, "IsConOrSub"))));
            fkv.Add(new KeyValuePair<string, string>("sign", HttpUtility.UrlEncode(RSA.Sign(BuildSign(fkv, "IsSign")))));

            postdata = webpost(BuildSign(fkv, "IsPost"), Url);
            ResHeader.ResObj = postdata;
            micropayRsp resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);

            // The third lambda is true when the reply has an empty trade_state_desc. The action
            // copies out_trade_no, trade_no and buyer_logon_id from the reply, and TotalFee comes
            // from the request rather than the reply.
            proxy.orderquery_proxy(() => resp != null, () => resp.success.ToUpper() == "TRUE",() => string.IsNullOrEmpty(resp.return_value.trade_state_desc), () =>
            {
                OR = new OrderResult()
                {
                    OutID = resp.return_value.out_trade_no,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = resp.return_value.trade_no,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    BuyerID = resp.return_value.buyer_logon_id,
                    ExtResult = ""
                };
            }, ref OR, ref ResHeader, ds, Request, () => "", () => resp.error_code + " " + resp.error_message, () => "支付接口无返回信息", null, "");
            return OR;
        }

        /// <summary>
        /// Refunds the full recorded amount of an earlier order; the refund's own number is seq.
        /// </summary>
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "HM_app_id", "StoreId" });

            String HM_app_id = payinfo["HM_app_id"]; payinfo.Remove("HM_app_id");
            String StoreId = payinfo["StoreId"]; payinfo.Remove("StoreId");
            OrderResult OR = null;
            String postdata = "";
            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> kv1 = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> fkv = new List<KeyValuePair<string, string>>();

            // An empty table means no matching earlier order, and the method throws before
            // building any request.
            DataTable dt = Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);
            if (dt.Rows.Count == 0)
                throw new Exception("该订单不存在！");

            kv1 = new List<KeyValuePair<string, string>>();
            // Only the first row is used for the original out id, trade number and, below, the
            // amount.
            kv1.Add(new KeyValuePair<string, string>("out_trade_no", dt.Rows[0]["OUT_ID"].ToString()));
            kv1.Add(new KeyValuePair<string, string>("trade_no", dt.Rows[0]["TRADE_NO"].ToString()));
            kv1.Add(new KeyValuePair<string, string>("out_refund_no", seq));

            fkv = new List<KeyValuePair<string, string>>();
            fkv.Add(new KeyValuePair<string, string>("method", "fshows.liquidation.pay.refund"));
            fkv.Add(new KeyValuePair<string, string>("app_id", HM_app_id));
            fkv.Add(new KeyValuePair<string, string>("version", "1.0"));
            fkv.Add(new KeyValuePair<string, string>("content", HttpUtility.UrlEncode(BuildSign(kv1, "IsConOrSub"))));
            fkv.Add(new KeyValuePair<string, string>("sign", HttpUtility.UrlEncode(RSA.Sign(BuildSign(fkv, "IsSign")))));

            postdata = webpost(BuildSign(fkv, "IsPost"), Url);
            ResHeader.ResObj = postdata;
            micropayRsp resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);

            // On success, RefundOutID and RefundTradeNO are both set to seq, and TXdate is the
            // local time when the result is built.
            proxy.refund_proxy(() => resp != null, () => resp.success.ToUpper() == "TRUE", () => {
                OR = new OrderResult()
                {
                    TotalFee = dt.Rows[0]["AMOUNT"].ToString(),
                    OutID = resp.return_value.out_refund_no,
                    TradeNO = resp.return_value.refund_no,
                    TXdate = DateTime.Now.ToString(),
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                    TXType = "SR",
                    Status = "30",
                    RefundOutID = seq,
                    RefundTradeNO = seq,
                    BuyerID = "",
                    ExtResult = ""
                };
            }, ref OR, ref ResHeader, ds, Request, () => resp.error_code + " " + resp.error_message, () => resp.error_code + " " + resp.error_message, null);
            return OR;
        }

        /// <summary>
        /// Sets error code 130 first so the header carries it when the exception reaches the
        /// caller.
        /// </summary>
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// Same fixed failure as refundquery: error code 130, then throw.
        /// </summary>
        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// Same fixed failure: error code 130, then throw.
        /// </summary>
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// 模拟GET消息
        /// </summary>
        /// <param name="postdata">附加在地址后的参数</param>
        /// <param name="url">请求地址</param>
        public static string webget(string postdata, string url)
        {
            // Disposed after the single download.
            using (WebClient myWebClient = new WebClient())
            {
                // Postdata is appended as is, with no separator, so the caller must supply any "?"
                // or "&".
                url = url + postdata;
                byte[] responseArray = myWebClient.DownloadData(url); // 获取网页字节数组
                // The reply bytes are always decoded as UTF-8, whatever charset the server
                // declares.
                string returnContent = Encoding.UTF8.GetString(responseArray);
                return returnContent;
            }
        }

        /// <summary>
        /// 模拟POST消息
        /// </summary>
        /// <param name="postdata">表单数据</param>
        /// <param name="url">请求地址</param>
        public static string webpost(string postdata, string url)
        {
            //定义一个请求
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            //设置属性
            webRequest.ContentType = @"application/x-www-form-urlencoded";
            webRequest.Method = "POST";
            Encoding encoding = Encoding.UTF8;
            byte[] bs = encoding.GetBytes(postdata);
            // ContentLength must be set before GetRequestStream; HttpWebRequest rejects setting it
            // once the body stream has been opened.
            webRequest.ContentLength = bs.Length;
            //写数据到request对象里
            using (Stream reqStream = webRequest.GetRequestStream())
                reqStream.Write(bs, 0, bs.Length);
            //发送请求，获取返回请求对象
            string sResult;
            // GetResponse throws WebException for an error status or a failed connection, so in
            // those cases nothing is logged or returned.
            using (HttpWebResponse webResp = (HttpWebResponse)webRequest.GetResponse())
            //从返回请求里读取数据
            using (StreamReader objStreamReader = new StreamReader(webResp.GetResponseStream(), encoding))
                sResult = objStreamReader.ReadToEnd();
            // Logs the full URL, the posted body including the signature, and the reply, after the
            // reply has been read.
            SendLog("请求地址：" + url + "\r\n 请求参数：" + postdata + "\r\n 返回：" + sResult);
            return sResult;
        }

        /// <summary>
        /// Appends one entry to a per-day file under the site root's Logs folder, with each entry
        /// starting on a new line with "*".
        /// </summary>
        public static void SendLog(string log)
        {
            string logPath = HostingEnvironment.MapPath("/") + @"Logs";
            log = "\r\n*" + log;
            // The file name uses the local date, in the form Log_yyyy_MM_dd.txt, so a new file
            // starts each day.
            string path = logPath + @"\" + "Log_" + DateTime.Now.Date.ToString("yyyy_MM_dd") + ".txt";
            if (!Directory.Exists(logPath))
                Directory.CreateDirectory(logPath);
            // The shared lock stops two requests from opening the same file at once; the directory
            // check above runs outside it.
            lock (common.common.LogLock)
            {
                StreamWriter sw = new StreamWriter(path, true);
                sw.Write(log);
                sw.Close();
            }
        }

        /// <summary>
        /// Turns a key/value list into one string in one of three ways. IsSign and IsPost give
        /// key=value pairs joined by &amp;. IsConOrSub and any other mode give a JSON object. Keys
        /// are always sorted first, so the order the pairs were added does not matter.
        /// </summary>
        static string BuildSign(List<KeyValuePair<string, string>> l_kv, string type)
        {
            string str = "";
            StringBuilder sb = new StringBuilder();
            // The sorted copy replaces the parameter, so the caller's list is not reordered.
            l_kv = l_kv.OrderBy(a => a.Key).ToList();
            JObject jb = JObject.Parse("{}");
            // Both & modes strip the leading & with Remove(0, 1), which throws on an empty list.
            // IsSign is called before "sign" is added, so the signed text never contains its own
            // signature.
            if (type == "IsSign")
            {
                foreach (KeyValuePair<string, string> item in l_kv.OrderBy(a => a.Key))
                {
                    KeyValuePair<string, string> kv = item;
                    if (kv.ToString() != "sign")
                    {
                        sb.Append(String.Format("&{0}={1}", kv.Key, kv.Value));
                    }
                }
                str = sb.Remove(0, 1).ToString();
            }
            else if (type == "IsConOrSub")
            {
                foreach (KeyValuePair<string, string> item in l_kv.OrderBy(a => a.Key))
                {
                    KeyValuePair<string, string> kv = item;
                    if (kv.Key == "sub_merchant")
                    {
                        // Only sub_merchant is parsed as nested JSON, so its value must itself be
                        // a valid JSON object or JObject.Parse throws.
                        jb[kv.Key] = JObject.Parse(kv.Value);
                    }
                    else
                    {
                        jb[kv.Key] = kv.Value;
                    }
                }
                str = jb.ToString();
            }
            else if (type == "IsPost")
            {
                // Values are joined without encoding here; content and sign are URL-encoded before
                // they are added, and the other values are sent as given.
                foreach (KeyValuePair<string, string> item in l_kv.OrderBy(a => a.Key))
                {
                    KeyValuePair<string, string> kv = item;
                    sb.Append(String.Format("&{0}={1}", kv.Key, kv.Value));
                }
                str = sb.Remove(0, 1).ToString();
            }
            else
            {
                // Any other mode string gives plain string-valued JSON, with no nested
                // sub_merchant.
                foreach (KeyValuePair<string, string> item in l_kv.OrderBy(a => a.Key))
                {
                    KeyValuePair<string, string> kv = item;
                    jb[kv.Key] = kv.Value;
                }
                str = jb.ToString();
            }
            // Strips the line breaks and indentation from JObject.ToString, giving e.g.
            // {"merchant_id":"S1"}. It also removes every backslash and every space inside values,
            // so "a b" is sent as "ab".
            String str1 = str.Replace("\r\n", "").Replace("\\", "").Replace(" ", "");
            return str1;

        }
    }
}
