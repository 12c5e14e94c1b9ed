/*
 * Implements the Ictl payment operations against an HTTP service whose base URL comes from the
 * calvifen_url appSetting. Each supported operation loads the store's username and password
 * through GetUser and builds a key/value list that carries the MD5 of the password. It then calls
 * post, which signs the list in BuildSign, turns it into a query string in RequestBuilder and
 * issues a GET. Signing replaces and extends the list through ref, so callers read apb_nonce and
 * sign back from it afterwards. The JSON reply is deserialized and handed, with result-building
 * lambdas, to the common.proxy helpers. Refund query, reverse and statement always throw with
 * error code 130.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Corelib;
using System.Data;
using SelriTo.common;
using System.Net;
using System.Xml.Serialization;
namespace SelriTo.CALVIFEN
{
    class calvifen_ctl : SelriTo.common.Ictl
    {
        /// <summary>
        /// Read once when the type is initialised. A missing or empty appSetting falls back to the
        /// built-in address. Operation names are appended directly after this value, as the
        /// fallback's trailing slash allows.
        /// </summary>
        public static readonly string ServerUrl = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["calvifen_url"]) ? "http://203.0.113.10:8089/Home/WZQrcode/" : System.Configuration.ConfigurationSettings.AppSettings["calvifen_url"];
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // Left-pads the sequence to 20 characters, so "123" becomes seventeen zeros followed
            // by 123. A null seq stays null.
            if (seq != null) seq = seq.PadLeft(20, '0');
            ExtValue userinfo = GetUser(ds, Request.Header);
            PrecreateRequest reqinfo = Request;

            precreate_result PR = null;

            // Runs against the request header before any outbound request is built.
            common.Flow.checkcrc(ds, Request.Header, ref ResHeader);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("username", userinfo["calvifen_username"]));
            l_kv.Add(new KeyValuePair<string, string>("password", common.common.MD5(userinfo["calvifen_password"])));
            l_kv.Add(new KeyValuePair<string, string>("Pay", common.common.ConvertFee(reqinfo.RequestParam.TotalFee)));
            // orderName is added only when Subject is non-empty, so otherwise it is left out of
            // both the query and the signature.
            if (!string.IsNullOrEmpty(reqinfo.RequestParam.Subject)) l_kv.Add(new KeyValuePair<string, string>("orderName", reqinfo.RequestParam.Subject));
            l_kv.Add(new KeyValuePair<string, string>("orderSn", seq));

            var payResponse = common.common.JsonToObj<createPaymentQrcodeRsp>(post(ServerUrl, ref l_kv, "createPaymentQrcode"));

            // These two entries exist only because BuildSign appended them to the list that post
            // received by ref.
            userinfo.Add("apb_nonce", l_kv.Find(a => a.Key == "apb_nonce").Value);
            userinfo.Add("sign", l_kv.Find(a => a.Key == "sign").Value);

            // Precreate marks the record with type "0"; createandpay uses "1".
            userinfo.Add("type", "0");

            // PR stays null unless the proxy runs the builder lambda. The lambdas read payResponse
            // lazily, so the null check must come before the status check.
            common.proxy.precreate_proxy(() => payResponse != null, () => payResponse.status == 1, () =>
            {
                PR = new precreate_result()
                {
                    OutID = payResponse.order_sn,
                    PicUrl = payResponse.imgUrl,
                    QRCode = payResponse.imgUrl,
                };
            }, ref ResHeader, ds, Request, userinfo, seq, () => payResponse.msg, () => "支付接口无返回信息");
            return PR;
        }
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            if (seq != null) seq = seq.PadLeft(20, '0');
            ExtValue userinfo = GetUser(ds, Request.Header);
            CreateAndPayRequest reqinfo = Request;

            OrderResult OR = null;


            // The order check runs before the request is sent, using the same padded seq that is
            // later sent as orderSn.
            common.Flow.CandPcheck(ds, userinfo, seq, Request, ref ResHeader);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("username", userinfo["calvifen_username"]));
            l_kv.Add(new KeyValuePair<string, string>("password", common.common.MD5(userinfo["calvifen_password"])));
            l_kv.Add(new KeyValuePair<string, string>("PayMoney", common.common.ConvertFee(reqinfo.RequestParam.TotalFee)));
            l_kv.Add(new KeyValuePair<string, string>("ScanPayNo", reqinfo.RequestParam.DynamicID));
            l_kv.Add(new KeyValuePair<string, string>("orderName", reqinfo.RequestParam.Subject));
            l_kv.Add(new KeyValuePair<string, string>("orderSn", seq));

            // The raw reply text is kept on ResHeader.ResObj before it is parsed, which precreate
            // and orderquery do not do.
            ResHeader.ResObj = post(ServerUrl, ref l_kv, "scanQrcode");
            var resp = common.common.JsonToObj<scanQrcodeRsp>(ResHeader.ResObj);

            userinfo.Add("apb_nonce", l_kv.Find(a => a.Key == "apb_nonce").Value);
            userinfo.Add("sign", l_kv.Find(a => a.Key == "sign").Value);
            userinfo.Add("type", "1");

            // Passes status "3" in an array and this class's orderquery method as a delegate,
            // together with accessors for the status text and message.
            common.proxy.createandpay_proxy(() => resp != null, () => resp.status == 1, new string[] { "3" }, () => resp.status.ToString(), orderquery, () =>
            {
                // OutID is the local padded seq, while TradeNO comes from the service's order_sn.
                OR = new OrderResult()
                {
                    OutID = seq,
                    Status = "30", //成功  出于支付方式差异，这里返回的数据没有区分支付中
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = resp.order_sn,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                    BuyerID = resp.buyer_email,
                    TXdate = Request.Header.TXDate,
                    TXType = "SA",
                    ExtResult = ""
                };
            }, ref OR, ref ResHeader, ds, Request, seq, () => resp.status.ToString() + " " + resp.msg,
                () => "支付接口无返回信息", userinfo);
            return OR;

        }
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue userinfo = GetUser(ds, Request.Header);
            OrderResult OR = null;
            // Runs before the query is built, and the request is passed by ref, so
            // RequestParam.OutID is read only afterwards.
            common.common.orderquerysql(ds, ref Request, ref ResHeader);
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("username", userinfo["calvifen_username"]));
            l_kv.Add(new KeyValuePair<string, string>("password", common.common.MD5(userinfo["calvifen_password"])));
            l_kv.Add(new KeyValuePair<string, string>("order_sn", Request.RequestParam.OutID));
            var Response = common.common.JsonToObj<queryOrderRep>(post(ServerUrl, ref l_kv, "queryOrder"));

            userinfo.Add("apb_nonce", l_kv.Find(a => a.Key == "apb_nonce").Value);
            userinfo.Add("sign", l_kv.Find(a => a.Key == "sign").Value);
            // Records an empty buyer_email when the reply could not be parsed, so later lambdas
            // need not test for null.
            userinfo.Add("buyer_email", Response == null ? "" : Response.buyer_email);

            // The second condition is always true; success depends only on status == 1.
            common.proxy.orderquery_proxy(() => Response != null, () => true, () => Response.status == 1, () =>
            {
                OR = new OrderResult()
                {
                    OutID = Request.RequestParam.OutID,
                    Status = "30", //成功  出于支付方式差异，这里返回的数据没有区分支付中
                    TotalFee = Convert.ToInt32(Convert.ToDecimal(Response.total_fee) * 100).ToString(),
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = Response.order_sn,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    BuyerID = Response.buyer_email
                };
            }, ref OR, ref ResHeader, ds, Request, () => Response.status.ToString(), () => "", () => "支付接口无返回信息", null, "");
            return OR;
        }
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue userinfo = GetUser(ds, Request.Header);
            OrderResult OR = null;

            // Only the first row of the returned table is used; its OUT_ID, AMOUNT, TYPE, txdate
            // and BUYER_EMAIL columns feed the request and the result.
            DataTable dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, userinfo);
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("username", userinfo["calvifen_username"]));
            l_kv.Add(new KeyValuePair<string, string>("password", common.common.MD5(userinfo["calvifen_password"])));
            l_kv.Add(new KeyValuePair<string, string>("order_sn", dt.Rows[0]["OUT_ID"].ToString()));
            var mo = common.common.ConvertFee(Request.RequestParam.RefundAmount);
            // Sends the converted amount only when the requested refund does not exceed the stored
            // AMOUNT; otherwise "money" is sent as "0".
            l_kv.Add(new KeyValuePair<string, string>("money", Convert.ToDecimal(Request.RequestParam.RefundAmount) <= Convert.ToDecimal(dt.Rows[0]["AMOUNT"].ToString()) ? mo : "0"));
            // Rows with TYPE "0" are rejected with error code 130 before any request is sent.
            if (dt.Rows[0]["TYPE"].ToString() == "0")
            {
                ResHeader.ErrorCode = "130";
                throw new Exception("该支付方式付款码暂不支持退款");
            }
            ResHeader.ResObj = post(ServerUrl, ref l_kv, "qrcodeOrderCancle");
            var Respose = common.common.JsonToObj<qrcodeOrderCancleRsp>(ResHeader.ResObj);
            // TradeNO, RefundOutID and RefundTradeNO are all set to the local seq; OutID is the
            // stored original order.
            common.proxy.refund_proxy(() => Respose != null, () => Respose.status == 1, () => OR = new OrderResult()
            {
                TotalFee = Request.RequestParam.RefundAmount,
                OutID = dt.Rows[0]["OUT_ID"].ToString(),
                TradeNO = seq,
                TXdate = dt.Rows[0]["txdate"].ToString(),
                OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                TXType = "SR",
                Status = "30",    //成功  出于支付方式差异，这里返回的数据没有区分支付中   退款中 退款失败   //退款中扫码的返回状态和付款码的不一样
                RefundOutID = seq,
                RefundTradeNO = seq,
                BuyerID = dt.Rows[0]["BUYER_EMAIL"].ToString()
            }, ref OR, ref ResHeader, ds, Request, () => Respose.msg, () => "支付接口无返回信息", null);
            return OR;
        }
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // The error code is set before throwing, so callers that catch the exception can still
            // read it from ResHeader.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }
        /// <summary>
        /// The list is passed by ref so that the caller sees the sorted list with the nonce and
        /// signature that BuildSign appended.
        /// </summary>
        public static string post(string url, ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            using (WebClient wc = new WebClient())
            {
                string sparam = RequestBuilder(ref l_kv, functionName);
                // Sends a GET to the base URL followed by the function name and query string. The
                // response bytes are decoded with Encoding.Default.
                Byte[] data = wc.DownloadData(url + sparam);
                string res = System.Text.Encoding.Default.GetString(data);
                return res;
            }
        }
        public static string RequestBuilder(ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            BuildSign(ref l_kv);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < l_kv.Count; i++)
            {
                // The first pair gets functionName + "?" and every later pair gets "&". Keys and
                // values are URI-escaped, and nulls become empty strings.
                sb.Append((sb.Length == 0 ? functionName + "?" : "&") + Uri.EscapeDataString(l_kv[i].Key ?? "") + "=" + Uri.EscapeDataString(l_kv[i].Value ?? ""));
            }
            return sb.ToString();
        }

        private static void BuildSign(ref List<KeyValuePair<string, string>> l_kv)
        {
            // The nonce is the MD5 of the current tick count, so it changes on every call.
            string apb_nonce = common.common.MD5(DateTime.Now.Ticks.ToString());
            StringBuilder val = new StringBuilder();
            // OrderBy builds a new list, and assigning it through ref replaces the caller's list.
            // The nonce and sign entries added below come after the sorted pairs.
            l_kv = l_kv.OrderBy(a => a.Key).ToList();
            foreach (var kvp in l_kv)
            {
                // Keys are lowercased and values are used unescaped, with no separator between
                // pairs, for example "ordersn=Xpassword=Y". The signature therefore covers raw
                // values, while the URL carries escaped ones.
                val.Append(string.Format("{0}={1}", kvp.Key.ToLower(), kvp.Value));
            }
            // The nonce and then a fixed suffix are appended after the pairs, and the whole string
            // is MD5-hashed into the sign parameter.
            val.Append(apb_nonce);
            val.Append("&SIGN_KEY_PLACEHOLDER");
            l_kv.Add(new KeyValuePair<string, string>("apb_nonce", apb_nonce));
            l_kv.Add(new KeyValuePair<string, string>("sign", common.common.MD5(val.ToString())));
        }

        private static ExtValue GetUser(DataAccess ds, RequestHeader Header)
        {
            ExtValue extValue = new ExtValue();
            // Looks up credentials for the header's store code. When no row matches, it falls back
            // to get_payinfo with the same two key names; otherwise only the first row is used.
            DataTable tup_ = ds.GetTable("select * from eb_seller_calvifen where xf_storecode =  " + ds.parse(Header.StoreCode));
            if (tup_.Rows.Count == 0)
            {
                extValue = common.common.get_payinfo(ds, Header, new string[] { "calvifen_username", "calvifen_password" });
            }
            else
            {
                extValue.Add("calvifen_username", tup_.Rows[0]["CALVIFEN_USERNAME"].ToString());
                extValue.Add("calvifen_password", tup_.Rows[0]["CALVIFEN_PASSWORD"].ToString());
            }
            return extValue;
        }
    }
}
