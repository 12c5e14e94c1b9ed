/*
 * Carries out the Ictl payment operations against an XML gateway, using the ZX_Url app setting as
 * the endpoint or a built-in default when it is empty. Each operation first reads merchant
 * settings with common.get_payinfo and builds a list of key/value pairs. RequestBuilder signs the
 * pairs and wraps them as XML, and webpost sends them. The raw reply is then stored in
 * ResHeader.ResObj and read from its <xml> root. Checks on status and result_code, the error texts
 * and the success result are passed as lambdas to the shared proxy helpers in SelriTo.common,
 * except in refundquery, which makes these checks inline. createandpay calls reverse when no
 * OrderResult was produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelriTo.common;
using Corelib;
using System.Data;
using System.Web.Security;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace SelriTo.ZhongXin
{
    class wx_ctl:Ictl
    {
        /// <summary>
        /// Read once, when the static fields are initialised. A missing or empty ZX_Url falls back
        /// to the default gateway address.
        /// </summary>
        public static string ServerUrl = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["ZX_Url"]) ? "https://pay.swiftpass.cn/pay/gateway" : System.Configuration.ConfigurationSettings.AppSettings["ZX_Url"];

        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // The error code is set before the throw so that the caller's response header carries
            // "130" together with the exception message.
            ResHeader.ErrorCode = "130";//auth错误
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// Sends a unified.trade.micropay request for order seq, using the buyer's DynamicID as
        /// auth_code, and lets createandpay_proxy interpret the reply. The success lambda fills OR;
        /// if OR is still null after the proxy returns, the same order is reversed.
        /// </summary>
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {

            //part1 查询信息
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, "zx_mch_id", "zx_device_info", "zx_groupno");
            OrderResult OR = null;
            string zx_mch_id = payinfo["zx_mch_id"];
            string zx_device_info = payinfo["zx_device_info"];
            string zx_groupno = payinfo["zx_groupno"];

            // The three gateway settings are read into locals and then removed, so that CandPcheck
            // receives payinfo without them.
            payinfo.Remove("zx_mch_id");
            payinfo.Remove("zx_device_info");
            payinfo.Remove("zx_groupno");

            //part2 创建交易,身份认证
            common.Flow.CandPcheck(ds, payinfo, seq, Request, ref ResHeader);
            // The order in which pairs are added does not matter for the signature, because
            // RequestBuilder sorts them by key. Null or empty values, such as an empty Subject,
            // are left out of both the signed string and the XML.
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();

            l_kv.Add(new KeyValuePair<string, string>("service", "unified.trade.micropay"));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", zx_mch_id));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", seq));
            l_kv.Add(new KeyValuePair<string, string>("device_info", Request.Header.TillID));
            l_kv.Add(new KeyValuePair<string, string>("body", Request.RequestParam.Subject));
            l_kv.Add(new KeyValuePair<string, string>("total_fee", Request.RequestParam.TotalFee));
            l_kv.Add(new KeyValuePair<string, string>("mch_create_ip", GetLocalIP()));
            l_kv.Add(new KeyValuePair<string, string>("auth_code", Request.RequestParam.DynamicID));
            // The CRC from the request header is sent as nonce_str.
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            // groupno is added only when that merchant setting is non-empty.
            if (!String.IsNullOrEmpty(zx_groupno))
            {
                l_kv.Add(new KeyValuePair<string, string>("groupno", zx_groupno));
            }

            // The signing key is the zx_device_info setting. The device_info field in the body is
            // a different value: it is the till id.
            string resp = webpost(RequestBuilder(l_kv, zx_device_info), ServerUrl);
            // The reply is stored before parsing, so it is still on the header if LoadXml or a
            // later node lookup throws.
            ResHeader.ResObj = resp;

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(resp);
            // All later lookups are relative to the <xml> root. A node the reply lacks gives null,
            // and reading its InnerText throws a NullReferenceException.
            XmlNode root = xd.SelectSingleNode("xml");

            // Everything is passed as lambdas, so reply nodes are read only when
            // createandpay_proxy invokes them. The proxy receives: success tests for status and
            // result_code equal to "0"; the listed codes; the reply code, taken from pay_result or
            // from err_code when pay_result is absent; orderquery as a callback; the builder that
            // sets OR; and the two error-text builders.
            SelriTo.common.proxy.createandpay_proxy(
                () => root.SelectSingleNode("status").InnerText == "0",
                () => root.SelectSingleNode("result_code").InnerText == "0",
                new string[] { "66227005", "USERPAYING", "NOTPAY" },
                () => (root.SelectSingleNode("pay_result") == null ? root.SelectSingleNode("err_code").InnerText : root.SelectSingleNode("pay_result").InnerText),
                orderquery,
                () =>
                {
                    // coupon_fee defaults to "0" when absent, and ActualFee is total_fee minus
                    // coupon_fee. For example, total_fee 1000 with coupon_fee 200 gives "800".
                    // Both values must be integer strings, or Convert.ToInt32 throws.
                    string coupon_fee = (root.SelectSingleNode("coupon_fee") == null ? "0" : root.SelectSingleNode("coupon_fee").InnerText);
                    OR = new OrderResult()
                    {
                        OutID = root.SelectSingleNode("out_trade_no").InnerText,
                        Status = "30",
                        TotalFee = root.SelectSingleNode("total_fee").InnerText,
                        ActualFee = (Convert.ToInt32(root.SelectSingleNode("total_fee").InnerText) - Convert.ToInt32(coupon_fee)).ToString(),
                        CouponFee = coupon_fee,
                        TradeNO = root.SelectSingleNode("transaction_id").InnerText,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = root.SelectSingleNode("openid").InnerText,
                        TXdate = Request.Header.TXDate,
                        TXType = "SA"
                    };


                },
                ref OR,
                ref ResHeader,
                ds, Request, seq,
                () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_msg").InnerText,
                () => root.SelectSingleNode("message").InnerText,
                null);
            // OR is still null when the proxy returned without calling the success builder. In
            // that case a query request is built with the same header, OutID seq and the original
            // TotalFee.
            if (OR == null)
            {
                OrderQueryRequest r = new OrderQueryRequest();
                r.Header = new RequestHeader();
                r.Header = Request.Header;
                r.RequestParam.OutID=seq;
                r.RequestParam.TotalFee = Request.RequestParam.TotalFee;
                // reverse runs orderquerysql itself and writes its own reply into
                // ResHeader.ResObj, replacing the payment reply. createandpay then returns null.
                reverse(ds, r, ref ResHeader);
            }
            return OR;
        }

        /// <summary>
        /// Queries a trade by OutID and/or TradeNO. Request is passed by ref to orderquerysql, so
        /// the ids sent are whatever that call leaves in Request.
        /// </summary>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, "zx_mch_id", "zx_device_info", "zx_groupno");
            OrderResult OR = null;

            common.common.orderquerysql(ds, ref Request, ref ResHeader);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();

            l_kv.Add(new KeyValuePair<string, string>("service", "unified.trade.query"));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["zx_mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            if (!String.IsNullOrEmpty(payinfo["zx_groupno"]))
            {
                l_kv.Add(new KeyValuePair<string, string>("groupno", payinfo["zx_groupno"]));
            }

            // Each id is sent only when it differs from "". A null id passes this test but is then
            // dropped by RequestBuilder.
            if (Request.RequestParam.OutID != "")
            {
                l_kv.Add(new KeyValuePair<string, string>("out_trade_no", Request.RequestParam.OutID));
            }

            if (Request.RequestParam.TradeNO != "")
            {
                l_kv.Add(new KeyValuePair<string, string>("transaction_id", Request.RequestParam.TradeNO));
            }

            string resp = webpost(RequestBuilder(l_kv, payinfo["zx_device_info"]), ServerUrl);

            ResHeader.ResObj = resp;

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(resp);
            XmlNode root = xd.SelectSingleNode("xml");





            // orderquery_proxy receives success tests for status, result_code and trade_state ==
            // "SUCCESS", the builder for OR, and the lambdas for trade_state and the error texts.
            // The OR built here leaves TXdate, OfficialDate and TXType unset.
            SelriTo.common.proxy.orderquery_proxy(
                () => root.SelectSingleNode("status").InnerText == "0",
                () => root.SelectSingleNode("result_code").InnerText == "0",
                () => root.SelectSingleNode("trade_state").InnerText == "SUCCESS",
                () =>
                {
                    string coupon_fee = (root.SelectSingleNode("coupon_fee") == null ? "0" : root.SelectSingleNode("coupon_fee").InnerText);
                    OR = new OrderResult()
                    {
                        OutID = root.SelectSingleNode("out_trade_no").InnerText,
                        Status = "30",
                        TotalFee = root.SelectSingleNode("total_fee").InnerText,
                        ActualFee = (Convert.ToInt32(root.SelectSingleNode("total_fee").InnerText) - Convert.ToInt32(coupon_fee)).ToString(),
                        CouponFee = coupon_fee,
                        TradeNO = root.SelectSingleNode("transaction_id").InnerText,
                        BuyerID= root.SelectSingleNode("openid").InnerText,
                        RefundOutID = "",
                        RefundTradeNO = ""
                    };

                },
                ref OR, ref ResHeader, ds, Request,
                () => root.SelectSingleNode("trade_state").InnerText,
                () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_msg").InnerText,
                () => root.SelectSingleNode("message").InnerText,
                null,
                "");

            return OR;


        }

        /// <summary>
        /// Sends unified.trade.refund with seq as the refund number. RFcheck returns the original
        /// trade; its first row gives OUT_ID and AMOUNT, which become out_trade_no and total_fee,
        /// while refund_fee is the requested RefundAmount.
        /// </summary>
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, "zx_mch_id", "zx_device_info", "zx_groupno");
            OrderResult OR = null;
            string zx_mch_id = payinfo["zx_mch_id"];
            string zx_device_info = payinfo["zx_device_info"];
            string zx_groupno = payinfo["zx_groupno"];

            payinfo.Remove("zx_mch_id");
            payinfo.Remove("zx_device_info");
            payinfo.Remove("zx_groupno");

            // Rows[0] is read below without a count check, so RFcheck must return at least one
            // row; with an empty table the indexer throws.
            DataTable dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();

            l_kv.Add(new KeyValuePair<string, string>("service", "unified.trade.refund"));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", zx_mch_id));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("out_refund_no", seq));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", dt.Rows[0]["OUT_ID"].ToString()));
            l_kv.Add(new KeyValuePair<string, string>("refund_fee", Request.RequestParam.RefundAmount));
            l_kv.Add(new KeyValuePair<string, string>("total_fee", dt.Rows[0]["AMOUNT"].ToString()));
            // op_user_id is the merchant id.
            l_kv.Add(new KeyValuePair<string, string>("op_user_id", zx_mch_id));

            if (!String.IsNullOrEmpty(zx_groupno))
            {
                l_kv.Add(new KeyValuePair<string, string>("groupno", zx_groupno));
            }

            string resp = webpost(RequestBuilder(l_kv, zx_device_info), ServerUrl);

            ResHeader.ResObj = resp;

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(resp);
            XmlNode root = xd.SelectSingleNode("xml");

            SelriTo.common.proxy.refund_proxy(
                () => root.SelectSingleNode("status").InnerText == "0",
                () => root.SelectSingleNode("result_code").InnerText == "0",
                () =>
                {
                    // TradeNO is filled from out_refund_no in the reply. TXdate and BuyerID come
                    // from the original trade row, and OfficialDate is looked up for txtype "SR"
                    // and seq.
                    OR = new OrderResult()
                    {
                        TotalFee = root.SelectSingleNode("refund_fee").InnerText,
                        OutID = root.SelectSingleNode("out_trade_no").InnerText,
                        TradeNO = root.SelectSingleNode("out_refund_no").InnerText,
                        TXdate = dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("refund_id").InnerText,
                        BuyerID=dt.Rows[0]["OPENID"].ToString()
                    };

                },
                ref OR, ref ResHeader, ds, Request,
                () => root.SelectSingleNode("err_code").InnerText,
                () => root.SelectSingleNode("message").InnerText,
                null);

            return OR;
        }

        /// <summary>
        /// Checks the refund state using out_trade_no and the stored REFUND_TRADE_NO from the first
        /// row returned by RFQcheck. Only the first refund entry in the reply is read
        /// (refund_status_0 and refund_fee_0).
        /// </summary>
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, "zx_mch_id", "zx_device_info", "zx_groupno");

            OrderResult OR = null;

            DataTable dt = common.Flow.RFQcheck(ds, Request, ref ResHeader);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();

            l_kv.Add(new KeyValuePair<string, string>("service", "unified.trade.refundquery"));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["zx_mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", dt.Rows[0]["OUT_ID"].ToString()));
            l_kv.Add(new KeyValuePair<string, string>("refund_id", dt.Rows[0]["REFUND_TRADE_NO"].ToString()));

            if (!String.IsNullOrEmpty(payinfo["zx_groupno"]))
            {
                l_kv.Add(new KeyValuePair<string, string>("groupno", payinfo["zx_groupno"]));
            }

            string resp = webpost(RequestBuilder(l_kv, payinfo["zx_device_info"]), ServerUrl);

            ResHeader.ResObj = resp;

            XmlDocument xd = new XmlDocument();

            // Every exception in this block, including the ones thrown below with codes "701" and
            // "702", is caught and rethrown with ErrorCode "703" and the prefixed message. Callers
            // therefore always see "703" when this method fails.
            try
            {
                xd.LoadXml(resp);
                XmlNode root = xd.SelectSingleNode("xml");

                if (root.SelectSingleNode("status").InnerText == "0")
                {
                    if (root.SelectSingleNode("result_code").InnerText == "0")
                    {
                        string refund_state = root.SelectSingleNode("refund_status_0").InnerText;

                        // PROCESSING is handled the same way as SUCCESS: a result is built and
                        // recorded locally.
                        if (refund_state == "SUCCESS" || refund_state == "PROCESSING")
                        {
                            // OfficialDate, RefundOutID, RefundTradeNO and BuyerID come from the
                            // stored row; only the fee and the trade ids come from the reply.
                            OR = new OrderResult()
                            {
                                TotalFee = root.SelectSingleNode("refund_fee_0").InnerText,
                                OutID = root.SelectSingleNode("out_trade_no").InnerText,
                                TradeNO = root.SelectSingleNode("transaction_id").InnerText,
                                TXdate = dt.Rows[0]["txdate"].ToString(),
                                OfficialDate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString()),
                                TXType = "SR",
                                Status = "30",
                                RefundOutID = dt.Rows[0]["REFUND_OUT_ID"].ToString(),
                                RefundTradeNO = dt.Rows[0]["REFUND_TRADE_NO"].ToString(),
                                BuyerID= dt.Rows[0]["OPENID"].ToString()
                            };
                            ResHeader.ErrorCode = "0";
                            // confirmrefund records the refund with this OR. If it throws, the
                            // catch below still reports "703", even though ErrorCode was already
                            // set to "0".
                            common.Flow.confirmrefund(ds, Request.Header, OR, null);
                        }
                        else
                        {
                            ResHeader.ErrorCode = "701";
                            throw new Exception("退款未完成，具体原因请登录微信支付平台查询,状态：" + refund_state);
                        }
                    }
                    else
                    {
                        ResHeader.ErrorCode = "701";
                        throw new Exception("查询微信退款异常:" + root.SelectSingleNode("err_code").InnerText + " " +
                            root.SelectSingleNode("err_msg").InnerText);
                    }
                }
                else
                {
                    ResHeader.ErrorCode = "702";
                    throw new Exception("微信接口通信异常:" + root.SelectSingleNode("message").InnerText);
                }

            }
            catch (Exception ex)
            {
                ResHeader.ErrorCode = "703";
                throw new Exception("接口执行时异常:" + ex.Message);
            }

            return OR;

        }

        /// <summary>
        /// Cancels a micropay order identified by OutID. reverse_proxy decides the outcome from
        /// status and result_code and uses the err_code/err_msg and message texts for failures.
        /// </summary>
        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, "zx_mch_id", "zx_device_info", "zx_groupno");

            common.common.orderquerysql(ds, ref Request, ref ResHeader);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();

            l_kv.Add(new KeyValuePair<string, string>("service", "unified.micropay.reverse"));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["zx_mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", Request.RequestParam.OutID));
            // The nonce here is the hash of the current tick count, not the CRC from the header.
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", DateTime.Now.Ticks.GetHashCode().ToString()));
            if (!String.IsNullOrEmpty(payinfo["zx_groupno"]))
            {
                l_kv.Add(new KeyValuePair<string, string>("groupno", payinfo["zx_groupno"]));
            }

            string resp = webpost(RequestBuilder(l_kv, payinfo["zx_device_info"]), ServerUrl);
            ResHeader.ResObj = resp;
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(resp);
            XmlNode root = xd.SelectSingleNode("xml");
            SelriTo.common.proxy.reverse_proxy(
                () => root.SelectSingleNode("status").InnerText == "0",
                () => root.SelectSingleNode("result_code").InnerText == "0",
                ref ResHeader, ds, Request,
                () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_msg").InnerText,
                () => root.SelectSingleNode("message").InnerText
            );

        }

        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            return "";
        }

        /// <summary>
        /// Builds the signed XML body. Non-empty pairs are sorted by key and joined as "k=v" with
        /// "&amp;", then "&amp;key=" plus the key is appended, and the result is MD5-hashed with
        /// HashPasswordForStoringInConfigFile, which returns upper-case hex. For example, pairs
        /// b=2, a=1 and c="" with key K sign the string "a=1&amp;b=2&amp;key=K".
        /// </summary>
        public static string RequestBuilder(List<KeyValuePair<string, string>> l_kv, string key)
        {
            StringBuilder prestr = new StringBuilder();
            int count = 0;
            foreach (KeyValuePair<string, string> kvp in l_kv.OrderBy(a => a.Key))
            {
                // Null or empty values are left out of the signed string, the same way the XML
                // loop below leaves them out.
                if (String.IsNullOrEmpty(kvp.Value))
                {
                    count++;
                    continue;
                }
                prestr.Append((count == 0 ? "" : "&") + kvp.Key + "=" + kvp.Value);
                count++;
            }

            prestr.Append("&key=" + key);

            string sign = FormsAuthentication.HashPasswordForStoringInConfigFile(prestr.ToString(), "MD5");

            StringBuilder sb = new StringBuilder();

            sb.Append("<xml>");
            // The XML keeps the list's insertion order rather than the sorted order and wraps each
            // value in CDATA. The sign element goes last.
            foreach (KeyValuePair<string, string> kvp in l_kv)
            {
                if (String.IsNullOrEmpty(kvp.Value))
                {
                    continue;
                }
                sb.Append("<" + kvp.Key + "><![CDATA[" + kvp.Value + "]]></" + kvp.Key + ">");
            }
            sb.Append("<sign><![CDATA[" + sign + "]]></sign>");
            sb.Append("</xml>");
            string str_post_data = sb.ToString();
            return str_post_data;
        }

        public static string GetLocalIP()
        {
            try
            {
                string HostName = System.Net.Dns.GetHostName(); //得到主机名

                IPHostEntry IpEntry = System.Net.Dns.GetHostEntry(HostName);

                for (int i = 0; i < IpEntry.AddressList.Length; i++)
                {
                    if (IpEntry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return IpEntry.AddressList[i].ToString();
                    }
                }
                return "127.0.0.1";
            }

            catch (Exception)
            {
                return "127.0.0.1";

            }
        }

        /// <summary>
        /// 向服务器端提交数据
        /// </summary>
        /// <param name="postdata">提交的数据</param>
        /// <param name="url">请求的url，如“https://pay.swiftpass.cn/pay/gateway”</param>
        public static string webpost(string postdata, string url, string certpath = null, string certpwd = null)
        {
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(url);
            // With certpath set, the path is mapped through the current HttpContext, so this
            // branch needs an active web request. ServerCertificateValidationCallback is a
            // process-wide setting, so it affects every later HTTPS request, not only this one.
            if (certpath != null)
            {
                string filePath = System.Web.HttpContext.Current.Server.MapPath(certpath);
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                Request.ClientCertificates.Add(new X509Certificate2(System.Web.HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));
            }

            CookieContainer cookieContainer = Request.CookieContainer;
            Request.KeepAlive = true;
            // The body is sent as UTF-8 under a form content type, and the whole reply is read
            // back as UTF-8 text.
            Request.ContentType = "application/x-www-form-urlencoded";
            Request.Method = "POST";
            Encoding encoding = Encoding.UTF8;//UTF-8类型
            byte[] postDataArray = encoding.GetBytes(postdata);
            // ContentLength must be the number of encoded bytes, not the string length, because
            // non-ASCII characters take several bytes in UTF-8.
            Request.ContentLength = postDataArray.Length;
            //得到请求流
            Stream requestStream = Request.GetRequestStream();
            //开始写数据，并且发送到服务器端
            requestStream.Write(postDataArray, 0, postDataArray.Length);
            //下面开始接受服务器端返回的消息
            HttpWebResponse response = (HttpWebResponse)Request.GetResponse();
            StreamReader streamResponse = new StreamReader(response.GetResponseStream(), encoding);
            string retString = streamResponse.ReadToEnd();
            response.Close();
            return retString;
        }

        /// <summary>
        /// 回调验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Returns true only when the TLS handshake reported no policy errors; any error, such
            // as a name mismatch or an untrusted chain, gives false.
            if (errors == SslPolicyErrors.None) {
                return true;
            }
            return false;
        }
    }
}
