/*
 * Runs barcode payment, order query and refund against one payment channel, and rejects every
 * other operation of the interface. Each supported call works the same way: it reads merchant
 * credentials through get_payinfo and takes them out of payinfo. It then builds an ordered
 * key-value list, and a BuildSign_* method appends an uppercase MD5 "mac" computed over a fixed
 * subset of those keys. SB_R joins the list into a form body, and webpost sends it to ServerUrl.
 * The raw reply goes to ResHeader.ResObj and is parsed from JSON. Lambdas reading the parsed reply
 * go to the matching proxy method, which judges the result and may run the callback that fills the
 * returned OrderResult.
 */
using System.Text;
using System.Collections.Generic;
using Corelib;
using System;
using System.Web.Services;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Data;
using SelriTo.common;

namespace SelriTo.YiZhiFu
{
    /// <summary>
    /// Stateless apart from the static ServerUrl, so a single instance can serve any number of
    /// calls.
    /// </summary>
    class yzf_ctl : Ictl
    {

        /// <summary>
        /// Unsupported. ErrorCode "130" is set before throwing so the caller's header carries the
        /// code even though no result is returned.
        /// </summary>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
			throw new Exception("\u8BE5\u652F\u4ED8\u65B9\u5F0F\u6682\u4E0D\u652F\u6301\u8BE5\u529F\u80FD");
        }

        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // The credentials are removed right after reading, so the payinfo passed on to
            // CandPcheck and createandpay_proxy holds only the remaining settings.
            var payinfo = common.common.get_payinfo(ds, Request.Header, "YZF_merchantId", "YZF_sign_key");
            string YZF_merchantId = payinfo["YZF_merchantId"];
            string YZF_sign_key = payinfo["YZF_sign_key"];
            payinfo.Remove("YZF_merchantId");
            payinfo.Remove("YZF_sign_key");
            OrderResult OR = null;

            //风控统一检查
            common.Flow.CandPcheck(ds, payinfo, seq, Request, ref ResHeader);
            
            // List order matters. BuildSign_Order walks this list in sequence, so the signed
            // string is MERCHANTID, ORDERNO, ORDERREQNO, ORDERDATE, BARCODE, ORDERAMT in exactly
            // this order; reordering these entries changes the mac.
            List<KeyValuePair<string, string>> pArray = new List<KeyValuePair<string, string>>();
            pArray.Add(new KeyValuePair<string, string>("merchantId", YZF_merchantId));
            // orderNo carries the request CRC and orderReqNo the local sequence. orderquery and
            // refund later send the stored CRC and OUT_ID back under the same pairing.
            pArray.Add(new KeyValuePair<string, string>("orderNo", Request.Header.CRC));
            pArray.Add(new KeyValuePair<string, string>("orderReqNo", seq));
            // This is a 14-digit timestamp to the second; the query and refund requests send only
            // the 8-digit date.
            pArray.Add(new KeyValuePair<string, string>("orderDate", DateTime.Now.ToString("yyyyMMddHHmmss")));
            pArray.Add(new KeyValuePair<string, string>("channel", System.Configuration.ConfigurationSettings.AppSettings["YZF_channel"]));
            pArray.Add(new KeyValuePair<string, string>("busiType", System.Configuration.ConfigurationSettings.AppSettings["YZF_busiType"]));
            pArray.Add(new KeyValuePair<string, string>("storeId", Request.Header.StoreCode));
            pArray.Add(new KeyValuePair<string, string>("barcode", Request.RequestParam.DynamicID));
            // orderAmt and productAmt both carry the request total and attachAmt is "0". Only
            // orderAmt is signed.
            pArray.Add(new KeyValuePair<string, string>("orderAmt", Request.RequestParam.TotalFee));
            pArray.Add(new KeyValuePair<string, string>("productAmt", Request.RequestParam.TotalFee));
            pArray.Add(new KeyValuePair<string, string>("attachAmt", "0"));

            // The list is changed in place: BuildSign_Order appends the mac entry, so mac is
            // always the last field of the body.
            string postdata = RequestBuilder_Order(ref pArray, YZF_sign_key);
            string url = ServerUrl + "barcode/placeOrder ";
            // No certificate path is given, so webpost skips its client-certificate branch.
            string RawResponse = webpost(postdata, url, null, null);
            // The raw text is stored before parsing, so ResHeader keeps the reply exactly as the
            // channel sent it.
            ResHeader.ResObj = RawResponse;

            micropayRsp resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);

            // The trade number is stored only on a successful reply with a non-empty ourTransNo.
            // The row is found by both OUT_ID (seq) and CRC, so a row matching only one of them is
            // left unchanged.
            if (resp.success && resp.result != null && !string.IsNullOrEmpty(resp.result.ourTransNo))
            {
                //更新订单表该笔记录的交易号
                ds.RunQuery("update EB_ORDER_YZF set TRADE_NO=? where OUT_ID=? and CRC=?", new List<dsParams>() {
                    new dsParams("", resp.result.ourTransNo),
                    new dsParams("", seq),
                    new dsParams("", Request.Header.CRC)
                },CommandType.Text);      
            }

            // Paid means transStatus "B" together with success. The set {"A","C"} and the
            // orderquery method are handed to the proxy separately from that test, along with
            // readers for the status and the error text.
            proxy.createandpay_proxy(() => { return (resp != null && resp.result != null); }//支付方返回情况
                                        , () => { return (resp.result.transStatus == "B" && resp.success); }
                                        , new string[] { "A", "C" }
                                        , () => { return resp.result.transStatus; }
                                        , orderquery
                                        , () =>
                                        {
                                            // TradeNO re-checks success and result because this
                                            // callback is not limited to the paid case above. When
                                            // either is missing it falls back to an empty string.
                                            OR = new OrderResult()
                                            {
                                                OutID = seq,
                                                Status = "30",
                                                TotalFee = Request.RequestParam.TotalFee,
                                                ActualFee = "",
                                                CouponFee = "",
                                                TradeNO = (resp.success && resp.result != null) ? resp.result.ourTransNo : "",
                                                RefundOutID = "",
                                                RefundTradeNO = "",
                                                OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                                                BuyerID = "",
                                                TXdate = Request.Header.TXDate,
                                                TXType = "SA",
                                                ExtResult = ""
                                            };
                                        }
                                        , ref OR
                                        , ref ResHeader
                                        , ds
                                        , Request
                                        , seq
                                        , () => { return resp.errorCode.ToString() + " " + resp.errorMsg; }
                                        , () => { return resp.errorCode.ToString() + " " + resp.errorMsg; }
                                        , payinfo);
            // OR is passed by ref, so the value returned is whatever the proxy or the callback
            // left there, and null if neither assigned it.
            return OR;
        }

        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            var payinfo = common.common.get_payinfo(ds, Request.Header, "YZF_merchantId", "YZF_sign_key");
            string YZF_merchantId = payinfo["YZF_merchantId"];
            string YZF_sign_key = payinfo["YZF_sign_key"];
            payinfo.Remove("YZF_merchantId");
            payinfo.Remove("YZF_sign_key");
            OrderResult OR = null;
            DataTable dt = new DataTable();
            // Fills dt with the stored order row. The code reads Rows[0] without a count check, so
            // dt must hold at least one row here.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);
       
            List<KeyValuePair<string, string>> pArray = new List<KeyValuePair<string, string>>();
            pArray.Add(new KeyValuePair<string, string>("merchantId", YZF_merchantId));
            pArray.Add(new KeyValuePair<string, string>("orderNo", dt.Rows[0]["CRC"].ToString()));
            pArray.Add(new KeyValuePair<string, string>("orderReqNo", Request.RequestParam.OutID));
            // Only these four keys are signed, in this order, by BuildSign_Query. orderDate is the
            // current date, not the date of the original order.
            pArray.Add(new KeyValuePair<string, string>("orderDate", DateTime.Now.ToString("yyyyMMdd")));

            string postdata = RequestBuilder_Query(ref pArray, YZF_sign_key);
            string url = ServerUrl + "query/queryOrder";
            string RawResponse = webpost(postdata, url, null, null);
            ResHeader.ResObj = RawResponse;
            orderQueryRsp Response = common.common.JsonToObj<orderQueryRsp>(ResHeader.ResObj);

            // Success is status "A" or "B"; close is success with "B" and refundFlag "0". The
            // status text shows a non-zero refundFlag plus a legend (flag "2" gives "2( 0:…"),
            // otherwise transStatus.
            proxy.orderquery_proxy(() => { return (Response != null); }//支付方返回情况
                                    , () => { return (Response.result != null && (Response.result.transStatus == "A" || Response.result.transStatus == "B")); }//交易成功
                                    , () => { return (Response.success && Response.result.transStatus == "B" && Response.result.refundFlag == "0"); } //交易是否要关闭
                                    , () =>
                                    {
                                        // Unlike createandpay, no TXdate, OfficialDate or TXType
                                        // is set here. TradeNO comes from the channel's
                                        // ourTransNo.
                                        OR = new OrderResult()
                                        {
                                            OutID = Request.RequestParam.OutID,
                                            Status = "30",
                                            TotalFee = Request.RequestParam.TotalFee,
                                            ActualFee = "",
                                            CouponFee = "",
                                            TradeNO = Response.result.ourTransNo,
                                            RefundOutID = "",
                                            RefundTradeNO = "",
                                            BuyerID = ""
                                        };
                                    }	//设置返回信息
                                    , ref OR
                                    , ref ResHeader
                                    , ds
                                    , Request
                                    , () => { return (Response.result.refundFlag != null && Response.result.refundFlag != "0") ? Response.result.refundFlag + "( 0:退款，1:已退款，2部分退款，3:已冲正)" : Response.result.transStatus; }
                                    , () => { return Response.errorCode + " " + Response.errorMsg; }
                                    , () => { return "支付接口无返回信息"; }
                                    , null
                                    , "");
            return OR;
        }
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            // Refund needs a third credential, merchantPwd, which is both sent in the body and
            // included in the signature.
            var payinfo = common.common.get_payinfo(ds, Request.Header, "YZF_merchantId", "YZF_sign_key", "YZF_merchantPwd");
            string YZF_merchantId = payinfo["YZF_merchantId"];
            string YZF_sign_key = payinfo["YZF_sign_key"];
            string YZF_merchantPwd = payinfo["YZF_merchantPwd"];
            payinfo.Remove("YZF_merchantId");
            payinfo.Remove("YZF_sign_key");
            payinfo.Remove("YZF_merchantPwd");
            OrderResult OR = null;
            //退货业务逻辑校验
            DataTable dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);

            // Signed in list order: MERCHANTID, MERCHANTPWD, OLDORDERNO, OLDORDERREQNO,
            // REFUNDREQNO, REFUNDREQDATE, TRANSAMT, LEDGERDETAIL. The channel field is sent but
            // not signed.
            List<KeyValuePair<string, string>> pArray = new List<KeyValuePair<string, string>>();
            pArray.Add(new KeyValuePair<string, string>("merchantId", YZF_merchantId));
            pArray.Add(new KeyValuePair<string, string>("merchantPwd", YZF_merchantPwd));
            // The original order's CRC and OUT_ID come from the row RFcheck returns, tying this
            // refund to the earlier placeOrder request.
            pArray.Add(new KeyValuePair<string, string>("oldOrderNo", dt.Rows[0]["CRC"].ToString()));
            pArray.Add(new KeyValuePair<string, string>("oldOrderReqNo", dt.Rows[0]["OUT_ID"].ToString()));
            pArray.Add(new KeyValuePair<string, string>("refundReqNo", Request.Header.CRC));
            pArray.Add(new KeyValuePair<string, string>("refundReqDate", DateTime.Now.ToString("yyyyMMdd")));
            pArray.Add(new KeyValuePair<string, string>("channel", System.Configuration.ConfigurationSettings.AppSettings["YZF_channel_1"]));
            // transAmt is the stored order AMOUNT, while the OrderResult below reports
            // Request.RequestParam.RefundAmount as TotalFee.
            pArray.Add(new KeyValuePair<string, string>("transAmt", dt.Rows[0]["AMOUNT"].ToString()));
            pArray.Add(new KeyValuePair<string, string>("ledgerDetail", System.Configuration.ConfigurationSettings.AppSettings["YZF_ledgerDetail"]));
            

            string postdata = RequestBuilder_Refund(ref pArray, YZF_sign_key);
            string url = ServerUrl + "refund/commonRefund";
            string RawResponse = webpost(postdata, url, null, null);
            ResHeader.ResObj = RawResponse;
            // Only the success flag decides the refund; no transaction status is read from this
            // reply.
            orderRefundRsp Respose = common.common.JsonToObj<orderRefundRsp>(ResHeader.ResObj);
            //proxy
            proxy.refund_proxy(() => { return (Respose != null); }//支付方返回情况
                            , () => { return (Respose.success); }//是否退款成功
                            , () =>
                            {
                                // seq fills TradeNO, RefundOutID and RefundTradeNO. OutID and
                                // TXdate point back to the original order row.
                                OR = new OrderResult()
                                {
                                    TotalFee = Request.RequestParam.RefundAmount,
                                    OutID = dt.Rows[0]["OUT_ID"].ToString(),
                                    TradeNO = seq,
                                    TXdate = dt.Rows[0]["txdate"].ToString(),
                                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                                    TXType = "SR",
                                    Status = "30",
                                    RefundOutID = seq,
                                    RefundTradeNO = seq,
                                    BuyerID = ""
                                };
                            }//退款成功业务逻辑
                            , ref OR
                            , ref ResHeader
                            , ds
                            , Request
                            , () => { return Respose.errorMsg; }//退款失败返回信息
                            , () => { return "支付接口无返回信息"; }
                            , null);
            return OR;
        }
        /// <summary>
        /// Unsupported, handled like precreate.
        /// </summary>
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
			throw new Exception("\u8BE5\u652F\u4ED8\u65B9\u5F0F\u6682\u4E0D\u652F\u6301\u8BE5\u529F\u80FD");
        }

        /// <summary>
        /// Unsupported, handled like precreate.
        /// </summary>
        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
			throw new Exception("\u8BE5\u652F\u4ED8\u65B9\u5F0F\u6682\u4E0D\u652F\u6301\u8BE5\u529F\u80FD");
        }

        /// <summary>
        /// Unsupported, handled like precreate.
        /// </summary>
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
			throw new Exception("\u8BE5\u652F\u4ED8\u65B9\u5F0F\u6682\u4E0D\u652F\u6301\u8BE5\u529F\u80FD");
        }

        /// <summary>
        /// Read once when the type is first used, so a later change to the config value is not seen
        /// until the app domain restarts. Paths are appended directly, so the value must end with
        /// "/"; an empty or missing setting falls back to the built-in address.
        /// </summary>
        public static readonly string ServerUrl = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["YZF_url"]) ? "https://webpaywg.bestpay.com.cn/" : System.Configuration.ConfigurationSettings.AppSettings["YZF_url"];

        #region 支付签名生成

        /// <summary>
        /// Joins pairs as key=value with "&amp;" between them, and puts functionName before the
        /// first pair only. With null (all callers here) the prefix adds nothing: [(a,1),(b,2)]
        /// gives "a=1&amp;b=2". Values are not URL-encoded.
        /// </summary>
        static string SB_R(List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < l_kv.Count; i++)
            {
                sb.Append((sb.Length == 0 ? functionName : "&") + l_kv[i].Key + "=" + l_kv[i].Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 支付请求参数串
        /// </summary>
        /// <param name="l_kv"></param>
        /// <param name="YZF_sign_key"></param>
        /// <returns></returns>
        static string RequestBuilder_Order(ref List<KeyValuePair<string, string>> l_kv, string YZF_sign_key)
        {
            // The list is signed before it is joined, so the mac appended by BuildSign_Order is
            // part of the body.
            BuildSign_Order(l_kv, YZF_sign_key);
            return SB_R(l_kv, null);
        }

        static string RequestBuilder_Query(ref List<KeyValuePair<string, string>> l_kv, string YZF_sign_key)
        {
            // Same as RequestBuilder_Order but with the query's signed key set.
            BuildSign_Query(l_kv, YZF_sign_key);
            return SB_R(l_kv, null);
        }
        static string RequestBuilder_Refund(ref List<KeyValuePair<string, string>> l_kv, string YZF_sign_key)
        {
            // Same as RequestBuilder_Order but with the refund's signed key set.
            BuildSign_Refund(l_kv, YZF_sign_key);
            return SB_R(l_kv, null);
        }

        /// <summary>
        /// Key names are uppercased but values are kept as given. E.g.
        /// "MERCHANTID=m&amp;ORDERNO=c&amp;ORDERREQNO=s&amp;ORDERDATE=d&amp;BARCODE=b&amp;ORDERAMT=100&amp;KEY=k"
        /// is hashed and the hex uppercased. Keys outside the six are skipped, and a repeated key
        /// would be signed twice.
        /// </summary>
        static void BuildSign_Order(List<KeyValuePair<string, string>> l_kv, string YZF_sign_key)
        {
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                if (kv.Key == "merchantId" || kv.Key == "orderNo" || kv.Key == "orderReqNo" || kv.Key == "orderDate" || kv.Key == "barcode" || kv.Key == "orderAmt")
                {
                    sb.Append(string.Format("{0}={1}&", kv.Key.ToUpper(), kv.Value));
                }
            }

            sb.Append(string.Format("{0}={1}", "KEY", YZF_sign_key));

            // mac is not in the filter, so calling this twice on the same list appends a second
            // mac entry instead of replacing the first.
            l_kv.Add(new KeyValuePair<string, string>("mac", common.common.MD5(sb.ToString()).ToUpper()));

        }

        /// <summary>
        /// Same scheme as BuildSign_Order with four keys: MERCHANTID, ORDERNO, ORDERREQNO,
        /// ORDERDATE, then KEY.
        /// </summary>
        static void BuildSign_Query(List<KeyValuePair<string, string>> l_kv, string YZF_sign_key)
        {
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                if (kv.Key == "merchantId" || kv.Key == "orderNo" || kv.Key == "orderReqNo" || kv.Key == "orderDate")
                {
                    sb.Append(string.Format("{0}={1}&", kv.Key.ToUpper(), kv.Value));
                }
            }

            sb.Append(string.Format("{0}={1}", "KEY", YZF_sign_key));

            l_kv.Add(new KeyValuePair<string, string>("mac", common.common.MD5(sb.ToString()).ToUpper()));

        }
        /// <summary>
        /// Same scheme over eight refund keys; channel is excluded from the hash.
        /// </summary>
        static void BuildSign_Refund(List<KeyValuePair<string, string>> l_kv, string YZF_sign_key)
        {
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                if (kv.Key == "merchantId" ||
                    kv.Key == "merchantPwd" ||
                    kv.Key == "oldOrderNo" ||
                    kv.Key == "oldOrderReqNo" ||
                    kv.Key == "refundReqNo" ||
                    kv.Key == "refundReqDate" ||
                    kv.Key == "transAmt" ||
                    kv.Key == "ledgerDetail"
                    )

                {
                    sb.Append(string.Format("{0}={1}&", kv.Key.ToUpper(), kv.Value));
                }
            }

            sb.Append(string.Format("{0}={1}", "KEY", YZF_sign_key));

            l_kv.Add(new KeyValuePair<string, string>("mac", common.common.MD5(sb.ToString()).ToUpper()));

        }

        /// <summary>
        /// Returns only the YZF_app_key setting. The new ExtValue is replaced at once by the
        /// get_payinfo result.
        /// </summary>
        private static ExtValue GetUser(DataAccess ds, RequestHeader Header)
        {
            ExtValue ext = new ExtValue();
            ext = common.common.get_payinfo(ds, Header, "YZF_app_key");
            return ext;
        }
        #region HTTP请求
        /// <summary>
        /// 发起HTTP请求
        /// </summary>
        /// <param name="postdata">请求数据</param>
        /// <param name="url">请求的URL</param>
        /// <returns></returns>
        public static string webpost(string postdata, string url, string certpath = null, string certpwd = null)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            // With a certificate path, the PFX file is loaded with certpwd into the machine key
            // store. The validation callback is set on ServicePointManager, which affects every
            // HTTPS request in the process, not just this one.
            if (certpath != null)
            {
                string m_certFilePath = HttpContext.Current.Server.MapPath(certpath);

                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                httpWebRequest.ClientCertificates.Add(new X509Certificate2(HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));
            }


            CookieContainer cookieContainer = httpWebRequest.CookieContainer;
            httpWebRequest.KeepAlive = true;
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.Method = "POST";

            Encoding encode = System.Text.Encoding.UTF8;
            // ContentLength is the UTF-8 byte count, not the character count, so a two-character
            // Chinese value adds 6 bytes.
            byte[] btBodys = encode.GetBytes(postdata);
            httpWebRequest.ContentLength = btBodys.Length;
            Stream stream = httpWebRequest.GetRequestStream();
            stream.Write(btBodys, 0, btBodys.Length);
            // GetResponse throws a WebException for error HTTP statuses, so callers get an
            // exception rather than the error body.
            HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), encode);
            string responseContent = streamReader.ReadToEnd();
            httpWebResponse.Close();
            return responseContent;

        }

        /// <summary>
        /// Accepts a server certificate only when the TLS handshake reported no policy errors at
        /// all.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
                return true;
            return false;
        }
        #endregion
        #endregion
    }
}
