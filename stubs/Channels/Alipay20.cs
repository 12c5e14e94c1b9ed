// Stand-in for Alipay's OpenAPI gateway (openapi.alipay.com/gateway.do) as ALI_20 (Alipay20/ali_ctl.cs through the
// Aop.Api client) calls it: a form POST of app_id, method, biz_content (JSON), ... signed SHA1withRSA (sign_type RSA)
// over the sorted non-empty fields, answered by JSON {"<method with '_'>_response":{code, msg, ...}}, code 10000 for
// success. Answers alipay.trade.precreate, alipay.trade.pay, alipay.trade.query, alipay.trade.refund and
// alipay.trade.fastpay.refund.query; the buyer pays its out_trade_no. The merchants it knows: appSettings
// alipay20_<app_id> = the app's RSA public key (XML of RSACryptoServiceProvider).
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Channels
{
    public class Alipay20 : Channel
    {
        public override string Path { get { return "/openapi/gateway.do"; } }

        public override void Answer(HttpContext context)
        {
            var f = Fields(context.Request);
            string method = Get(f, "method"), key = ConfigurationManager.AppSettings["alipay20_" + Get(f, "app_id")];
            JObject reply;
            if (key == null)
                reply = Fail("40002", "Invalid Arguments", "isv.invalid-app-id");
            else if (Get(f, "sign_type") != "RSA" || !RsaSigned(Join(f, "sign"), Get(f, "sign"), key))
                reply = Fail("40002", "Invalid Arguments", "isv.invalid-signature");
            else
            {
                JObject biz = JObject.Parse(Get(f, "biz_content"));
                switch (method)
                {
                    case "alipay.trade.precreate": reply = Precreate(biz); break;
                    case "alipay.trade.pay": reply = Pay(biz); break;
                    case "alipay.trade.query": reply = Query(biz); break;
                    case "alipay.trade.refund": reply = DoRefund(biz); break;
                    case "alipay.trade.fastpay.refund.query": reply = RefundQuery(biz); break;
                    default: reply = Fail("40004", "Business Failed", "isv.invalid-method"); break;
                }
            }
            Write(context, new JObject { [method.Replace('.', '_') + "_response"] = reply }.ToString(Formatting.None), "application/json");
        }

        static JObject Precreate(JObject biz)
        {
            Order o = Record.Open("ALI_20", (string)biz["out_trade_no"], Fen((string)biz["total_amount"]));
            return Ok(new JObject { ["out_trade_no"] = o.No, ["qr_code"] = "https://qr.alipay.com/" + o.TradeNo });
        }

        static JObject Pay(JObject biz)
        {
            // The buyer's auth_code is not read and nothing is charged here. The order stays at
            // code 10003 until pay.ashx pays it, whereas the real gateway charges that code.
            Order o = Record.Open("ALI_20", (string)biz["out_trade_no"], Fen((string)biz["total_amount"]));
            if (!o.Paid) return new JObject { ["code"] = "10003", ["msg"] = "等待用户付款" };
            return Ok(Paid(o));
        }

        static JObject Query(JObject biz)
        {
            Order o = Record.Find("ALI_20", (string)biz["out_trade_no"]) ?? Record.Find("ALI_20", (string)biz["trade_no"]);
            if (o == null) return Fail("40004", "Business Failed", "ACQ.TRADE_NOT_EXIST");
            if (!o.Paid) return Ok(new JObject { ["trade_status"] = "WAIT_BUYER_PAY" });
            JObject paid = Paid(o);
            paid["trade_status"] = "TRADE_SUCCESS";
            paid["send_pay_date"] = o.PaidTime.ToString("yyyy-MM-dd HH:mm:ss");
            return Ok(paid);
        }

        static JObject Paid(Order o)
        {
            return new JObject
            {
                ["out_trade_no"] = o.No, ["trade_no"] = o.TradeNo, ["total_amount"] = Yuan(o.Fee), ["buyer_user_id"] = o.Buyer,
                ["fund_bill_list"] = new JArray(new JObject { ["fund_channel"] = "ALIPAYACCOUNT", ["amount"] = Yuan(o.Fee) })
            };
        }

        static JObject DoRefund(JObject biz)
        {
            Order o = Record.Find("ALI_20", (string)biz["trade_no"]) ?? Record.Find("ALI_20", (string)biz["out_trade_no"]);
            if (o == null) return Fail("40004", "Business Failed", "ACQ.TRADE_NOT_EXIST");
            Refund r;
            string why = Record.AddRefund(o, (string)biz["out_request_no"], Fen((string)biz["refund_amount"]), out r);
            if (why == "NOTPAID") return Fail("40004", "Business Failed", "ACQ.TRADE_STATUS_ERROR");
            if (why != null) return Fail("40004", "Business Failed", "ACQ.REFUND_AMT_NOT_EQUAL_TOTAL");
            return Ok(new JObject { ["out_trade_no"] = o.No, ["trade_no"] = o.TradeNo, ["buyer_user_id"] = o.Buyer });
        }

        static JObject RefundQuery(JObject biz)
        {
            // Looks the order up by out_trade_no only; the real gateway also finds it by trade_no.
            Order o = Record.Find("ALI_20", (string)biz["out_trade_no"]);
            Refund r = o == null ? null : o.Refunds.FirstOrDefault(x => x.No == (string)biz["out_request_no"]);
            if (r == null) return Fail("40004", "Business Failed", "ACQ.TRADE_NOT_EXIST");
            return Ok(new JObject { ["out_trade_no"] = o.No, ["trade_no"] = o.TradeNo, ["out_request_no"] = r.No, ["refund_amount"] = Yuan(r.Fee) });
        }

        static JObject Ok(JObject fields)
        {
            var reply = new JObject { ["code"] = "10000", ["msg"] = "Success" };
            reply.Merge(fields);
            return reply;
        }

        static JObject Fail(string code, string msg, string subCode)
        {
            return new JObject { ["code"] = code, ["msg"] = msg, ["sub_code"] = subCode };
        }
    }
}
