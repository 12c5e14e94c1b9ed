// Stand-in for WeChat Pay's merchant API (v2, signed XML over HTTP POST): answers pay/unifiedorder,
// pay/micropay, pay/orderquery, pay/refundquery, secapi/pay/refund and secapi/pay/reverse for the one
// merchant of Web.config, from its own in-memory record of orders and refunds. pay.ashx stands for the
// buyer: POST pay.ashx?out_trade_no=... pays that order (or the next micropay with that number) and then
// posts WeChat's pay-result notice to the order's notify_url.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;

namespace WxPay
{
    public class Gateway : IHttpHandler
    {
        class Refund
        {
            public string OutRefundNo, RefundId, Fee, Status;
        }

        class Order
        {
            public string OutTradeNo, TotalFee, NotifyUrl, TradeType, State, TransactionId, OpenId, TimeEnd, PrepayId, Body;
            public List<Refund> Refunds = new List<Refund>();
        }

        static readonly object sync = new object();
        static readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        static readonly HashSet<string> prepaid = new HashSet<string>();
        static long counter = DateTime.Now.Ticks % 100000000;

        static string AppId { get { return ConfigurationManager.AppSettings["appid"]; } }
        static string MchId { get { return ConfigurationManager.AppSettings["mch_id"]; } }
        static string Key { get { return ConfigurationManager.AppSettings["key"]; } }

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            // The API is picked by the last path segment alone, so pay/refund and
            // secapi/pay/refund land alike, and no client certificate is asked for, while WeChat
            // Pay requires the merchant's API certificate on the secapi calls.
            string api = context.Request.Path.Substring(context.Request.Path.LastIndexOf('/') + 1);
            string reply;
            if (api == "pay.ashx")
            {
                reply = Pay(context.Request.QueryString["out_trade_no"] ?? context.Request.Form["out_trade_no"], context.Request.QueryString["openid"]);
                context.Response.ContentType = "text/plain; charset=utf-8";
            }
            else if (context.Request.HttpMethod != "POST")
            {
                reply = "WeChat Pay merchant API stand-in";
                context.Response.ContentType = "text/plain; charset=utf-8";
            }
            else
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                reply = Answer(api, body);
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            context.Response.Write(reply);
        }

        static string Answer(string api, string body)
        {
            Dictionary<string, string> req;
            try
            {
                req = Parse(body);
            }
            catch (Exception)
            {
                return Fail("XML格式错误");
            }
            if (Get(req, "mch_id") != MchId || Get(req, "appid") != AppId)
            {
                return Fail("mch_id或appid错误");
            }
            // The sign is checked with MD5 alone, and any sign_type field is not read, whereas
            // WeChat Pay also accepts HMAC-SHA256 signs when sign_type asks for them.
            if (Get(req, "sign") != Sign(req, Key))
            {
                return Fail("签名错误");
            }
            lock (sync)
            {
                switch (api)
                {
                    case "unifiedorder":
                        return UnifiedOrder(req);
                    case "micropay":
                        return MicroPay(req);
                    case "orderquery":
                        return OrderQuery(req);
                    case "refund":
                        return DoRefund(req);
                    case "refundquery":
                        return RefundQuery(req);
                    case "reverse":
                        return Reverse(req);
                    default:
                        return Fail("不支持的接口:" + api);
                }
            }
        }

        static string UnifiedOrder(Dictionary<string, string> req)
        {
            string missing = Missing(req, "out_trade_no", "total_fee", "body", "notify_url", "trade_type");
            if (missing != null)
            {
                return Fail("缺少参数" + missing);
            }
            Order o;
            if (orders.TryGetValue(req["out_trade_no"], out o))
            {
                if (o.State == "SUCCESS" || o.State == "REFUND")
                {
                    return Business(req, "ORDERPAID", "该订单已支付");
                }
                if (o.TotalFee != req["total_fee"] || o.TradeType != req["trade_type"])
                {
                    return Business(req, "INVALID_REQUEST", "201 商户订单号重复");
                }
            }
            else
            {
                o = new Order { OutTradeNo = req["out_trade_no"], TotalFee = req["total_fee"], NotifyUrl = req["notify_url"], TradeType = req["trade_type"], State = "NOTPAY", Body = req["body"], PrepayId = "wx" + DateTime.Now.ToString("yyyyMMddHHmmss") + Next().ToString("D16") };
                orders[o.OutTradeNo] = o;
            }
            var res = Success(req);
            res["trade_type"] = o.TradeType;
            res["prepay_id"] = o.PrepayId;
            if (o.TradeType == "NATIVE")
            {
                res["code_url"] = "weixin://wxpay/bizpayurl?pr=" + o.PrepayId.Substring(o.PrepayId.Length - 7);
            }
            return Build(res);
        }

        static string MicroPay(Dictionary<string, string> req)
        {
            string missing = Missing(req, "auth_code", "out_trade_no", "total_fee", "body");
            if (missing != null)
            {
                return Fail("缺少参数" + missing);
            }
            Order o;
            if (orders.TryGetValue(req["out_trade_no"], out o))
            {
                if (o.State == "SUCCESS" || o.State == "REFUND")
                {
                    return Business(req, "ORDERPAID", "该订单已支付");
                }
                if (o.TotalFee != req["total_fee"])
                {
                    return Business(req, "OUT_TRADE_NO_USED", "商户订单号重复");
                }
            }
            else
            {
                o = new Order { OutTradeNo = req["out_trade_no"], TotalFee = req["total_fee"], TradeType = "MICROPAY", State = "USERPAYING", Body = req["body"] };
                orders[o.OutTradeNo] = o;
            }
            if (prepaid.Remove(o.OutTradeNo))
            {
                MarkPaid(o, null);
            }
            if (o.State != "SUCCESS")
            {
                return Business(req, "USERPAYING", "需要用户输入支付密码");
            }
            var res = Success(req);
            Paid(res, o);
            return Build(res);
        }

        static string OrderQuery(Dictionary<string, string> req)
        {
            Order o = Find(req);
            if (o == null)
            {
                return Business(req, "ORDERNOTEXIST", "此交易订单号不存在");
            }
            var res = Success(req);
            res["out_trade_no"] = o.OutTradeNo;
            res["trade_state"] = o.State;
            if (o.TransactionId != null)
            {
                Paid(res, o);
                res["trade_state"] = o.State;
            }
            res["trade_state_desc"] = o.State == "SUCCESS" ? "支付成功" : o.State == "REFUND" ? "转入退款" : o.State == "USERPAYING" ? "需要用户输入支付密码" : o.State == "REVOKED" ? "已撤销" : "订单未支付";
            return Build(res);
        }

        static string DoRefund(Dictionary<string, string> req)
        {
            string missing = Missing(req, "out_refund_no", "total_fee", "refund_fee", "op_user_id");
            if (missing != null)
            {
                return Fail("缺少参数" + missing);
            }
            Order o = Find(req);
            if (o == null)
            {
                return Business(req, "ORDERNOTEXIST", "订单不存在");
            }
            if (o.State != "SUCCESS" && o.State != "REFUND")
            {
                return Business(req, "TRADE_STATE_ERROR", "订单状态错误");
            }
            Refund r = o.Refunds.FirstOrDefault(x => x.OutRefundNo == req["out_refund_no"]);
            if (r == null)
            {
                int refunded = o.Refunds.Sum(x => int.Parse(x.Fee));
                int fee;
                if (req["total_fee"] != o.TotalFee || !int.TryParse(req["refund_fee"], out fee) || fee <= 0)
                {
                    return Business(req, "INVALID_REQUEST", "订单金额或退款金额与之前请求不一致");
                }
                if (refunded + fee > int.Parse(o.TotalFee))
                {
                    return Business(req, "INVALID_REQUEST", "退款金额大于支付金额");
                }
                // A new refund is recorded as SUCCESS at once, so refundquery never shows it as
                // still processing; WeChat Pay accepts a refund first and completes it afterwards,
                // with refundquery reporting PROCESSING until then.
                r = new Refund { OutRefundNo = req["out_refund_no"], RefundId = "5030" + DateTime.Now.ToString("yyyyMMdd") + Next().ToString("D17"), Fee = req["refund_fee"], Status = "SUCCESS" };
                o.Refunds.Add(r);
                o.State = "REFUND";
            }
            var res = Success(req);
            res["transaction_id"] = o.TransactionId;
            res["out_trade_no"] = o.OutTradeNo;
            res["out_refund_no"] = r.OutRefundNo;
            res["refund_id"] = r.RefundId;
            res["refund_fee"] = r.Fee;
            res["total_fee"] = o.TotalFee;
            res["cash_fee"] = o.TotalFee;
            return Build(res);
        }

        static string RefundQuery(Dictionary<string, string> req)
        {
            Order o = Find(req);
            if (o == null)
            {
                o = orders.Values.FirstOrDefault(x => x.Refunds.Any(r => r.OutRefundNo == Get(req, "out_refund_no") || r.RefundId == Get(req, "refund_id")));
            }
            List<Refund> list = o == null ? new List<Refund>() : o.Refunds.Where(r => (Get(req, "out_refund_no") == "" || r.OutRefundNo == Get(req, "out_refund_no")) && (Get(req, "refund_id") == "" || r.RefundId == Get(req, "refund_id"))).ToList();
            if (list.Count == 0)
            {
                return Business(req, "REFUNDNOTEXIST", "退款订单查询失败");
            }
            var res = Success(req);
            res["transaction_id"] = o.TransactionId;
            res["out_trade_no"] = o.OutTradeNo;
            res["total_fee"] = o.TotalFee;
            res["cash_fee"] = o.TotalFee;
            res["refund_count"] = list.Count.ToString();
            for (int i = 0; i < list.Count; i++)
            {
                res["out_refund_no_" + i] = list[i].OutRefundNo;
                res["refund_id_" + i] = list[i].RefundId;
                res["refund_fee_" + i] = list[i].Fee;
                res["refund_status_" + i] = list[i].Status;
            }
            res["refund_fee"] = list.Sum(r => int.Parse(r.Fee)).ToString();
            return Build(res);
        }

        static string Reverse(Dictionary<string, string> req)
        {
            Order o = Find(req);
            if (o == null)
            {
                return Business(req, "ORDERNOTEXIST", "订单不存在");
            }
            // Reverse marks the order REVOKED whatever its state, even when paid or refunded, and
            // always answers recall N without moving money or refunds, whereas WeChat Pay refunds
            // a paid order that it reverses.
            o.State = "REVOKED";
            var res = Success(req);
            res["recall"] = "N";
            return Build(res);
        }

        /// <summary>
        /// The buyer pays: an open order becomes SUCCESS and its notify_url gets the notice; a number
        /// not yet ordered is kept, so the micropay that comes with it succeeds at once.
        /// </summary>
        static string Pay(string outTradeNo, string openid)
        {
            if (string.IsNullOrEmpty(outTradeNo))
            {
                return "FAIL missing out_trade_no";
            }
            Order o;
            lock (sync)
            {
                if (!orders.TryGetValue(outTradeNo, out o))
                {
                    prepaid.Add(outTradeNo);
                    return "PREPAID " + outTradeNo;
                }
                if (o.State != "NOTPAY" && o.State != "USERPAYING")
                {
                    return "FAIL " + o.State;
                }
                MarkPaid(o, openid);
            }
            if (string.IsNullOrEmpty(o.NotifyUrl))
            {
                return "PAID " + o.TransactionId;
            }
            var notice = new Dictionary<string, string>();
            notice["return_code"] = "SUCCESS";
            notice["result_code"] = "SUCCESS";
            notice["appid"] = AppId;
            notice["mch_id"] = MchId;
            notice["nonce_str"] = Nonce();
            notice["is_subscribe"] = "N";
            notice["fee_type"] = "CNY";
            Paid(notice, o);
            // The notice is posted once and synchronously, and the merchant's answer comes back as
            // the text of pay.ashx; WeChat Pay instead repeats the notice on a schedule until the
            // merchant answers SUCCESS.
            try
            {
                return "PAID " + o.TransactionId + " NOTIFY " + Post(o.NotifyUrl, Build(notice));
            }
            catch (Exception ex)
            {
                return "PAID " + o.TransactionId + " NOTIFY FAILED " + ex.Message;
            }
        }

        static void MarkPaid(Order o, string openid)
        {
            o.State = "SUCCESS";
            o.TransactionId = "4200" + DateTime.Now.ToString("yyyyMMdd") + Next().ToString("D16");
            o.OpenId = string.IsNullOrEmpty(openid) ? "oStubBuyer0000000000000001" : openid;
            o.TimeEnd = DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        static void Paid(Dictionary<string, string> res, Order o)
        {
            res["openid"] = o.OpenId;
            res["trade_type"] = o.TradeType;
            res["bank_type"] = "CFT";
            res["total_fee"] = o.TotalFee;
            res["cash_fee"] = o.TotalFee;
            res["transaction_id"] = o.TransactionId;
            res["out_trade_no"] = o.OutTradeNo;
            res["time_end"] = o.TimeEnd;
        }

        static Order Find(Dictionary<string, string> req)
        {
            Order o;
            if (orders.TryGetValue(Get(req, "out_trade_no"), out o))
            {
                return o;
            }
            string tid = Get(req, "transaction_id");
            return tid == "" ? null : orders.Values.FirstOrDefault(x => x.TransactionId == tid);
        }

        static long Next()
        {
            return ++counter;
        }

        static string Nonce()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        static string Get(Dictionary<string, string> d, string k)
        {
            string v;
            return d.TryGetValue(k, out v) ? v : "";
        }

        static string Missing(Dictionary<string, string> req, params string[] keys)
        {
            return keys.FirstOrDefault(k => Get(req, k) == "");
        }

        static Dictionary<string, string> Success(Dictionary<string, string> req)
        {
            var res = new Dictionary<string, string>();
            res["return_code"] = "SUCCESS";
            res["return_msg"] = "OK";
            res["appid"] = AppId;
            res["mch_id"] = MchId;
            res["nonce_str"] = Nonce();
            res["result_code"] = "SUCCESS";
            return res;
        }

        static string Business(Dictionary<string, string> req, string code, string des)
        {
            var res = Success(req);
            res["result_code"] = "FAIL";
            res["err_code"] = code;
            res["err_code_des"] = des;
            return Build(res);
        }

        static string Fail(string msg)
        {
            return "<xml><return_code><![CDATA[FAIL]]></return_code><return_msg><![CDATA[" + msg + "]]></return_msg></xml>";
        }

        static Dictionary<string, string> Parse(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var d = new Dictionary<string, string>();
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    d[n.Name] = n.InnerText;
                }
            }
            return d;
        }

        /// <summary>
        /// WeChat's MD5 sign: non-empty fields but sign, sorted by name, as k=v joined by '&amp;',
        /// then "&amp;key=" and the merchant key; upper-case hex of the UTF-8 bytes.
        /// </summary>
        static string Sign(Dictionary<string, string> d, string key)
        {
            var text = string.Join("&", d.Where(p => p.Key != "sign" && !string.IsNullOrEmpty(p.Value)).OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value)) + "&key=" + key;
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
            }
        }

        static string Build(Dictionary<string, string> d)
        {
            d["sign"] = Sign(d, Key);
            var sb = new StringBuilder("<xml>");
            foreach (var p in d.Where(p => p.Value != null))
            {
                sb.Append("<" + p.Key + "><![CDATA[" + p.Value + "]]></" + p.Key + ">");
            }
            return sb.Append("</xml>").ToString();
        }

        static string Post(string url, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            byte[] data = Encoding.UTF8.GetBytes(body);
            request.ContentLength = data.Length;
            using (var s = request.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
