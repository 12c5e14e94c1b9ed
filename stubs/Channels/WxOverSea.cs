// Stand-in for WeChat Pay overseas (WX_OS, SelriTo/src/tencentOverSea/wxoversea_ctl.cs): signed XML over POST.
// Answers pay/unifiedorder (api.mch.weixin.qq.com, reply <xml>) and cgi-bin/micropay.cgi, orderquery.cgi, refund.cgi,
// refundquery.cgi (payapi.wechat.com, reply <root>) for the one merchant of Web.config, from the Record (channel
// "WX_OS", order number = out_trade_no). Also holds the XML and sign helpers that ZhongXin.cs shares.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace Channels
{
    public class WxOverSea : Channel
    {
        public override string Path { get { return "/wxoversea/"; } }

        static string AppId { get { return ConfigurationManager.AppSettings["wxoversea_appid"]; } }
        static string MchId { get { return ConfigurationManager.AppSettings["wxoversea_mch_id"]; } }
        static string Key { get { return ConfigurationManager.AppSettings["wxoversea_key"]; } }

        public override void Answer(HttpContext context)
        {
            string api = context.Request.Path.Substring(context.Request.Path.LastIndexOf('/') + 1);
            string root = api == "unifiedorder" ? "xml" : "root";
            var req = Parse(Body(context.Request));
            Dictionary<string, string> res;
            // Every request is checked as MD5 whatever its sign_type says, so one signed with
            // HMAC-SHA256, which WeChat Pay's v2 API also accepts, fails here as 签名错误.
            if (req == null || Get(req, "appid") != AppId || Get(req, "mch_id") != MchId || Get(req, "sign") != Sign(req, Key))
            {
                res = new Dictionary<string, string> { { "return_code", "FAIL" }, { "return_msg", "签名错误" } };
            }
            else
            {
                res = new Dictionary<string, string> { { "return_code", "SUCCESS" }, { "result_code", "SUCCESS" } };
                Answer(api, req, res);
            }
            // The reply holds no nonce_str or sign, unlike WeChat Pay, which signs its successful
            // replies with the merchant key.
            Write(context, Build(root, res), "text/xml");
        }

        static void Answer(string api, Dictionary<string, string> req, Dictionary<string, string> res)
        {
            Order o;
            Refund r = null;
            switch (api)
            {
                case "unifiedorder":
                    o = Record.Open("WX_OS", Get(req, "out_trade_no"), long.Parse(Get(req, "total_fee")));
                    o.Extra["trade_type"] = "NATIVE";
                    // Only code_url is answered, and trade_type is set to NATIVE whatever the
                    // request asked, whereas WeChat Pay's unifiedorder reads trade_type, checks
                    // its required fields and also returns prepay_id.
                    res["code_url"] = "weixin://wxpay/bizpayurl?pr=" + o.TradeNo;
                    break;
                case "micropay.cgi":
                    o = Record.Open("WX_OS", Get(req, "out_trade_no"), long.Parse(Get(req, "order_amount")));
                    if (!o.Paid)
                    {
                        Fail(res, "USERPAYING", "需要用户输入支付密码");
                        break;
                    }
                    Paid(res, o);
                    break;
                case "orderquery.cgi":
                    o = Record.Find("WX_OS", Get(req, "out_trade_no")) ?? Record.Find("WX_OS", Get(req, "transaction_id"));
                    if (o == null)
                    {
                        Fail(res, "ORDERNOTEXIST", "此交易订单号不存在");
                        break;
                    }
                    res["trade_state"] = o.Paid ? "SUCCESS" : o.Extra.ContainsKey("trade_type") ? "NOTPAY" : "USERPAYING";
                    if (o.Paid)
                    {
                        Paid(res, o);
                    }
                    break;
                case "refund.cgi":
                    o = Record.Find("WX_OS", Get(req, "out_trade_no"));
                    string why = o == null ? "ORDERNOTEXIST" : Record.AddRefund(o, Get(req, "out_refund_no"), long.Parse(Get(req, "refund_amount")), out r);
                    if (why != null)
                    {
                        Fail(res, why == "AMOUNT" ? "INVALID_REQUEST" : why == "NOTPAID" ? "TRADE_STATE_ERROR" : why, why == "AMOUNT" ? "退款金额大于支付金额" : "订单不能退款");
                        break;
                    }
                    res["out_trade_no"] = o.No;
                    res["transaction_id"] = o.TradeNo;
                    res["out_refund_no"] = r.No;
                    res["refund_id"] = r.Id;
                    res["refund_amount"] = r.Fee.ToString();
                    break;
                case "refundquery.cgi":
                    r = Record.FindRefund("WX_OS", Get(req, "out_refund_no"), out o);
                    if (r == null || o.No != Get(req, "out_trade_no"))
                    {
                        Fail(res, "REFUNDNOTEXIST", "退款订单查询失败");
                        break;
                    }
                    res["out_trade_no"] = o.No;
                    res["transaction_id"] = o.TradeNo;
                    // A refund always reads as SUCCESS at once, while WeChat Pay may also report
                    // it as PROCESSING until the money is back.
                    res["refund_status_0"] = "SUCCESS";
                    res["out_refund_no_0"] = r.No;
                    res["refund_id_0"] = r.Id;
                    res["refund_amount_0"] = r.Fee.ToString();
                    break;
                default:
                    res["return_code"] = "FAIL";
                    res["return_msg"] = "不支持的接口:" + api;
                    break;
            }
        }

        static void Paid(Dictionary<string, string> res, Order o)
        {
            res["out_trade_no"] = o.No;
            res["transaction_id"] = o.TradeNo;
            res["openid"] = o.Buyer;
            res["order_amount"] = o.Fee.ToString();
            res["customer_payment_amount"] = o.Fee.ToString();
            res["coupon_amount"] = "0";
        }

        static void Fail(Dictionary<string, string> res, string code, string des)
        {
            res["result_code"] = "FAIL";
            res["err_code"] = code;
            res["err_code_des"] = des;
        }

        /// <summary>The child elements of the XML's root as a dictionary; null where it is no XML.</summary>
        public static Dictionary<string, string> Parse(string xml)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return null;
            }
            return doc.DocumentElement.ChildNodes.OfType<XmlElement>().ToDictionary(n => n.Name, n => n.InnerText);
        }

        /// <summary>WeChat's MD5 sign: the sorted non-empty k=v but sign, "&amp;key=" and the key; upper-case hex.</summary>
        public static string Sign(Dictionary<string, string> d, string key)
        {
            return Md5(Join(d, "sign") + "&key=" + key).ToUpper();
        }

        public static string Build(string root, Dictionary<string, string> d)
        {
            var sb = new StringBuilder("<" + root + ">");
            foreach (var p in d)
            {
                sb.Append("<" + p.Key + "><![CDATA[" + p.Value + "]]></" + p.Key + ">");
            }
            return sb.Append("</" + root + ">").ToString();
        }
    }
}
