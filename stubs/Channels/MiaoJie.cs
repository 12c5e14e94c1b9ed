// Stand-in for the TOP gateway (Taobao Open Platform, form POST to /router/rest) as MJ20 and MJ20Q call it
// (SelriTo/src/MiaoJie20 through stubs/Top.Api): alibaba.xlife.onsite.trade.create, .query (by trade_no or
// out_trade_no, or a voucher's short_trade_no), .refund and .confirm, signed with MD5 over the app secret. Orders
// are the Record's channel "MJ20": a sale under its out_trade_no (the till's CRC); a voucher is issued when the
// buyer pays its short code (pay.ashx?channel=MJ20&order=<code>), worth MJ20_voucher_fee fen, and is finished
// once confirmed.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Channels
{
    public class MiaoJie : Channel
    {
        public override string Path { get { return "/router/rest"; } }

        public override void Answer(HttpContext context)
        {
            Dictionary<string, string> f = Fields(context.Request);
            string method = Get(f, "method");
            JObject reply;
            // Only app_key and sign are checked here. The real TOP gateway also rejects a request
            // whose timestamp is too far from its own clock, which this stub never does.
            if (Get(f, "app_key") != ConfigurationManager.AppSettings["MJ20_appkey"] || Get(f, "sign") != Sign(f))
            {
                reply = Error("25", "Invalid signature", "");
            }
            else if (method == "alibaba.xlife.onsite.trade.create")
            {
                reply = Create(JObject.Parse(Get(f, "onsite_trade_create_request")));
            }
            else if (method == "alibaba.xlife.onsite.trade.query")
            {
                reply = Query(Get(f, "trade_no"), Get(f, "out_trade_no"), Get(f, "short_trade_no"));
            }
            else if (method == "alibaba.xlife.onsite.trade.refund")
            {
                reply = DoRefund(JObject.Parse(Get(f, "onsite_trade_refund_request")));
            }
            else if (method == "alibaba.xlife.onsite.trade.confirm")
            {
                reply = Confirm(JObject.Parse(Get(f, "onsite_trade_confirm_request")));
            }
            else
            {
                reply = Error("22", "Invalid method", "");
            }
            if (reply["error_response"] == null)
            {
                reply = new JObject { { method.Replace('.', '_') + "_response", reply } };
            }
            Write(context, reply.ToString(Newtonsoft.Json.Formatting.None), "application/json");
        }

        // MD5 (upper-case) of secret + key1value1key2value2... (sorted keys, empty values and sign left out) + secret.
        static string Sign(Dictionary<string, string> f)
        {
            // The sign is always worked out the MD5 way here, whatever sign_method the request
            // names. TOP also accepts an HMAC sign when sign_method is hmac, which this stub would
            // answer with code 25.
            string secret = ConfigurationManager.AppSettings["MJ20_appSecret"];
            return Md5(secret + string.Concat(f.Where(p => p.Key != "sign" && !string.IsNullOrEmpty(p.Value))
                .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + p.Value)) + secret).ToUpper();
        }

        static JObject Create(JObject req)
        {
            Order o = Record.Open("MJ20", (string)req["out_trade_no"], Convert.ToInt64((string)req["total_amount"]));
            return new JObject { { "onsite_trade_create_response", new JObject { { "trade_status", Status(o) }, { "trade_no", o.TradeNo }, { "buyer_id", o.Buyer } } } };
        }

        static JObject Query(string tradeNo, string outTradeNo, string shortTradeNo)
        {
            Order o;
            if (shortTradeNo != "")
            {
                o = Record.Open("MJ20", shortTradeNo, Convert.ToInt64(ConfigurationManager.AppSettings["MJ20_voucher_fee"]));
                o.Extra["voucher"] = "1";
                if (!o.Paid) return Error("15", "Remote service error", "isv.voucher-not-exist");
            }
            else
            {
                o = Record.Find("MJ20", tradeNo) ?? Record.Find("MJ20", outTradeNo);
                if (o == null) return Error("15", "Remote service error", "isv.trade-not-exist");
            }
            return new JObject { { "onsite_trade_query_response", new JObject { { "trade_status", Status(o) }, { "total_amount", o.Fee },
                { "invoice_amount", o.Fee }, { "store_total_marketing_fee", 0 }, { "trade_no", o.TradeNo }, { "buyer_id", o.Buyer } } } };
        }

        static JObject DoRefund(JObject req)
        {
            Order o = Record.Find("MJ20", (string)req["trade_no"]) ?? Record.Find("MJ20", (string)req["out_trade_no"]);
            if (o == null) return Error("15", "Remote service error", "isv.trade-not-exist");
            Refund r;
            string why = Record.AddRefund(o, (string)req["out_request_no"], (long?)req["refund_amount"] ?? 0, out r);
            if (why != null) return Error("15", "Remote service error", why == "NOTPAID" ? "isv.trade-not-paid" : "isv.refund-amount-invalid");
            return new JObject { { "onsite_trade_refund_response", new JObject { { "fund_change", "Y" }, { "refund_fee", r.Fee }, { "refund_fund_fee", r.Fee },
                { "refund_store_marketing_fee", 0 }, { "refund_buy_promotion_fee", 0 }, { "trade_no", o.TradeNo }, { "out_trade_no", o.No }, { "buyer_id", o.Buyer } } } };
        }

        static JObject Confirm(JObject req)
        {
            Order o = Record.Find("MJ20", (string)req["trade_no"]);
            if (o == null || !o.Paid) return Error("15", "Remote service error", "isv.trade-not-paid");
            if ((string)req["type"] == "pay") o.Extra["confirmed"] = "1";
            return new JObject { { "trade_no", o.TradeNo } };
        }

        static string Status(Order o)
        {
            return !o.Paid ? "WAIT_BUYER_PAY" : o.Extra.ContainsKey("voucher") && o.Extra.ContainsKey("confirmed") ? "TRADE_FINISHED" : "TRADE_SUCCESS";
        }

        static JObject Error(string code, string msg, string subCode)
        {
            return new JObject { { "error_response", new JObject { { "code", code }, { "msg", msg }, { "sub_code", subCode }, { "sub_msg", subCode } } } };
        }
    }
}
