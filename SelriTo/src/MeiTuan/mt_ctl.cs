/*
 * Connects store payment requests to a remote payment-code service: createandpay, orderquery and
 * refund each read MT_app_key from the store's pay settings, build a key/value parameter list,
 * sign it and send it. Each then passes the parsed JSON reply to a shared proxy routine, together
 * with delegates that test the reply and build the OrderResult. Signing happens inside the request
 * builders, which append a "sign" entry to the list they are given. Payment goes out as a form
 * POST body through webpost, while query and refund go out as GET query strings through post.
 * Precreate, refund query, reverse and statement are refused with error code 130.
 */
using System;
using System.CodeDom;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Linq;
using System.Web;
using System.Data;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace SelriTo.MeiTuan
{
    class mt_ctl : common.Ictl
    {
        /// <summary>
        /// Read once at type initialization; a missing or empty MT_url setting falls back to the
        /// built-in endpoint. Method names such as "mqueryorderstatus" are appended directly to
        /// this value, so it must end with a slash.
        /// </summary>
        public static readonly string ServerUrl = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["MT_url"]) ? "http://api.mallmaiton.meituan.com/api/" : ConfigurationSettings.AppSettings["MT_url"];

        public precreate_result precreate(Corelib.DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // The error code is set before throwing, so the caller's header still carries 130 when
            // it catches the exception.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public OrderResult createandpay(Corelib.DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // The app key is taken out and removed from the ext values, so the set passed to
            // CandPcheck and the proxy no longer holds it; the payment code token is added in its
            // place.
            ExtValue l_extvalue = common.common.get_payinfo(ds, Request.Header, "MT_app_key");
            string l_mt_app_key = l_extvalue["MT_app_key"];
            l_extvalue.Remove("MT_app_key");
            l_extvalue.Add("paycode_token", Request.RequestParam.DynamicID);
            OrderResult OR = null;
            // Runs before the request is built, so its checks come ahead of any remote call.
            common.Flow.CandPcheck(ds, l_extvalue, seq, Request, ref ResHeader);
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("app_key", l_mt_app_key));
            l_kv.Add(new KeyValuePair<string, string>("partnerid", ConfigurationSettings.AppSettings["MT_partnerid"]));
            l_kv.Add(new KeyValuePair<string, string>("amount", common.common.ConvertFee(Request.RequestParam.TotalFee)));
            l_kv.Add(new KeyValuePair<string, string>("outno", seq));
            l_kv.Add(new KeyValuePair<string, string>("poiid", Request.Header.StoreCode));
            l_kv.Add(new KeyValuePair<string, string>("paycode_token", Request.RequestParam.DynamicID));

            // With a null function name the body starts directly with the first key, e.g.
            // "app_key=K&partnerid=P&amount=A&outno=S&poiid=P&paycode_token=T&sign=X", and the
            // method name goes into the URL instead.
            var result = webpost(RequestBuilder(ref l_kv, null), ServerUrl + "mcreatepaycodeorder");
            // The raw reply is stored on the header before parsing, so the header holds the text
            // whatever the parse gives.
            ResHeader.ResObj = result;

            var resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);
            // The delegates read resp lazily, only when the proxy calls them; "0" is listed as the
            // success code, and orderquery is passed in as the follow-up query method.
            common.proxy.createandpay_proxy(() =>
            {
                return resp != null;
            },
            () => false,
            new string[] { "0" },
            () =>
            {
                return resp.err_code.ToString();
            },
            orderquery,
            () =>
            {
                // Built with Status "30" and the request's fee; actual fee, coupon fee and trade
                // number stay empty because no reply field is copied into this result.
                OR = new OrderResult
                {
                    OutID = seq,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = "",
                    RefundOutID = "",
                    RefundTradeNO = "",
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                    BuyerID = "",
                    TXdate = Request.Header.TXDate,
                    TXType = "SA",
                    ExtResult = ""
                };
            },
            ref OR,
            ref ResHeader,
            ds,
            Request,
            seq,
            () =>
            {
                return resp.err_code.ToString() + " " + resp.err_str;
            },
             () => "支付接口无返回信息",
             l_extvalue);
            return OR;
        }

        public OrderResult orderquery(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Same key handling as createandpay, but no payment token is added.
            ExtValue l_extvalue = common.common.get_payinfo(ds, Request.Header, "MT_app_key");
            string l_mt_app_key = l_extvalue["MT_app_key"];
            l_extvalue.Remove("MT_app_key");
            OrderResult OR = null;
            DataTable dtx = new DataTable();
            // orderquerysql takes Request and ResHeader by ref and fills dtx, so it can change the
            // request before OutID is read below.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dtx);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("app_key", l_mt_app_key));
            l_kv.Add(new KeyValuePair<string, string>("outno", Request.RequestParam.OutID));
            l_kv.Add(new KeyValuePair<string, string>("poiid", Request.Header.StoreCode));
            // Sent as a GET, e.g. ServerUrl +
            // "mqueryorderstatus?app_key=K&outno=O&poiid=P&sign=X".
            ResHeader.ResObj = post(ServerUrl, ref l_kv, "mqueryorderstatus");

            var Response = common.common.JsonToObj<orderQueryRsp>(ResHeader.ResObj);
            // The three tests are passed in order: a reply exists, it carries an orderid, and
            // err_code is "0". The builder copies that orderid into TradeNO.
            common.proxy.orderquery_proxy(() =>
            {
                return Response != null;
            },
            () => Response.orderid != null,
            () => Response.err_code == "0",
            () =>
            {
                OR = new OrderResult
                {
                    OutID = Request.RequestParam.OutID,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = Response.orderid,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    BuyerID = ""
                };
            },
            ref OR,
            ref ResHeader,
            ds,
            Request,
            () => Response.err_code,
            () => Response.err_str,
             () => "支付接口无返回信息",
             null,
             ""
             );
            return OR;
        }

        public OrderResult refund(Corelib.DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue l_extvalue = common.common.get_payinfo(ds, Request.Header, "MT_app_key");
            string l_mt_app_key = l_extvalue["MT_app_key"];
            l_extvalue.Remove("MT_app_key");
            OrderResult OR = null;
            // RFcheck returns a table whose first row supplies TRADE_NO, OUT_ID and txdate. With
            // no rows, Rows[0] throws before any request is sent.
            DataTable dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, l_extvalue);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("orderid", dt.Rows[0]["TRADE_NO"].ToString()));
            l_kv.Add(new KeyValuePair<string, string>("poiid", Request.Header.StoreCode));
            l_kv.Add(new KeyValuePair<string, string>("app_key", l_mt_app_key));
            // The request carries only the service orderid, store code and app key. RefundAmount
            // is not sent; it only reaches the result's TotalFee.
            ResHeader.ResObj = post(ServerUrl, ref l_kv, "mrefundorder");

            var Respose = common.common.JsonToObj<orderRefundRsp>(ResHeader.ResObj);
            common.proxy.refund_proxy(
            () => Respose != null,
            () => Respose.err_code == "0",
            () =>
            {
                // The refund's own sequence becomes RefundOutID, and the reply's orderid fills
                // both TradeNO and RefundTradeNO.
                OR = new OrderResult
                {
                    TotalFee = Request.RequestParam.RefundAmount,
                    OutID = dt.Rows[0]["OUT_ID"].ToString(),
                    TradeNO = Respose.orderid,
                    TXdate = dt.Rows[0]["txdate"].ToString(),
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                    TXType = "SR",
                    Status = "30",
                    RefundOutID = seq,
                    RefundTradeNO = Respose.orderid,
                    BuyerID = ""
                };
            },
            ref OR,
            ref ResHeader,
            ds,
            Request,
            () => Respose.err_str,
            () => "支付接口无返回信息",
            null
            );
            return OR;
        }

        public OrderResult refundquery(Corelib.DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public void reverse(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public string statement(Corelib.DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        static string post(string url, ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            // Although it is named post, it sends an HTTP GET: DownloadData fetches url plus the
            // signed query string, and the reply bytes are decoded as UTF-8.
            using (WebClient wc = new WebClient())
            {
                string parameter = RequestBuilder_get(ref l_kv, functionName);

                //上传参数                
                byte[] rspData = wc.DownloadData(url + parameter);
                string rspstr = Encoding.UTF8.GetString(rspData);
                return rspstr;
            }
        }

        /// <summary>
        /// 参数排序并拼接
        /// </summary>
        /// <param name="l_kv"></param>
        /// <returns></returns>
        static string RequestBuilder(ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            // Signing comes first, so the sign pair is written out last. Each call appends another
            // sign entry, so a list must go through a builder only once.
            BuildSign(l_kv);

            var strBuilder = new StringBuilder();

            //组装KeyValue值
            for (var i = 0; i < l_kv.Count; i++)
            {
                // The first pair is prefixed by functionName alone (nothing when it is null) and
                // later pairs by "&"; keys and values are joined exactly as given.
                strBuilder.Append((strBuilder.Length == 0 ? functionName + "" : "&") + l_kv[i].Key + "=" + l_kv[i].Value);
            }

            return strBuilder.ToString();
        }
        //拼接地址
        static string RequestBuilder_get(ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            BuildSign(l_kv);

            var strBuilder = new StringBuilder();

            //组装KeyValue值
            for (var i = 0; i < l_kv.Count; i++)
            {
                // Unlike RequestBuilder, a "?" follows the function name, e.g.
                // "mrefundorder?orderid=O&poiid=P&app_key=K&sign=X".
                strBuilder.Append((strBuilder.Length == 0 ? functionName + "?" : "&") + l_kv[i].Key + "=" + l_kv[i].Value);
            }

            return strBuilder.ToString();
        }

        static void BuildSign(List<KeyValuePair<string, string>> l_kv)
        {
            string l_nonceStr = common.common.MD5(DateTime.Now.Ticks.ToString());
            StringBuilder strBuilder = new StringBuilder();

            // Pairs are sorted by key and concatenated as lowercased key plus raw value with no
            // separators, e.g. app_key=K and outno=7 give "app_keyKoutno7". The MT_sign_key
            // setting is then prefixed before hashing.
            foreach (var info in l_kv.OrderBy(a => a.Key))
            {
                strBuilder.Append(string.Format("{0}{1}", info.Key.ToLower(), info.Value));
            }

            l_kv.Add(new KeyValuePair<string, string>("sign", EncryptToSHA1(ConfigurationSettings.AppSettings["MT_sign_key"] + strBuilder.ToString())));
        }

        /// <summary>
        /// Sha1加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string EncryptToSHA1(string str)
        {
            // Encoding.Default is the host's default code page, so the hash of non-ASCII text
            // depends on the machine, while ASCII input hashes the same everywhere.
            byte[] str1 = System.Text.Encoding.Default.GetBytes(str);
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            byte[] str2 = sha1.ComputeHash(str1);
            // BitConverter gives "AB-CD-..." pairs; removing the dashes and lowercasing yields 40
            // lowercase hex characters.
            string result = BitConverter.ToString(str2).Replace("-", "");
            return result.ToLower();
        }
        /// <summary>
        /// 获取支付信息（MT_app_key）
        /// </summary>
        /// <param name="Header"></param>
        /// <returns></returns>
        static ExtValue GetUser(Corelib.DataAccess ds, RequestHeader Header)
        {
            // Returns the full pay info with MT_app_key included; unlike the operations above, it
            // does not strip the key.
            ExtValue stu = new ExtValue();
            stu = common.common.get_payinfo(ds, Header, "MT_app_key");
            return stu;
        }

#region "HttpHelper"

        public static string webpost(string postdata, string url, string certpath = null, string certpwd = null)
        {
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
            // Certificate setup needs HttpContext.Current, so a cert path works only during an
            // ASP.NET request. Setting ServerCertificateValidationCallback changes validation for
            // every later request in the process, not just this one.
            if (certpath != null)
            {
                string certfullpath = HttpContext.Current.Server.MapPath(certpath);
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                webrequest.ClientCertificates.Add(new X509Certificate2(HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));//载入证书
            }

            CookieContainer cookieContainer = webrequest.CookieContainer;

            webrequest.KeepAlive = true;
            webrequest.ContentType = "application/x-www-form-urlencoded";
            webrequest.Method = "POST";
            Encoding encoding = Encoding.UTF8;
            byte[] paybody = encoding.GetBytes(postdata);
            // ContentLength must be set before GetRequestStream, and it is the UTF-8 byte count,
            // not the string length.
            webrequest.ContentLength = paybody.Length;

            //发送请求  
            Stream stream = webrequest.GetRequestStream();
            stream.Write(paybody, 0, paybody.Length);

            //获取返回值  
            HttpWebResponse webResponse = (HttpWebResponse)webrequest.GetResponse();
            StreamReader streamReader = new StreamReader(webResponse.GetResponseStream());
            string responsetext = streamReader.ReadToEnd();
            webResponse.Close();
            return responsetext;
        }

        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts a server certificate only when no policy error is reported.
            if (errors == SslPolicyErrors.None)
                return true;
            return false;
        }

#endregion
    }
}
