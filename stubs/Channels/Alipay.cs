// Stand-in for Alipay's gateway (mapi.alipay.com/gateway.do: a form POST signed with MD5 of the sorted non-empty
// fields and the merchant key, an XML reply <alipay><is_success/><error/><response><alipay>...). It serves two channels,
// told apart by the service they send:
// ALI (Alipay/ali_ctl.cs): alipay.acquire.precreate, alipay.acquire.createandpay, alipay.acquire.query,
// alipay.acquire.refund; the buyer pays its out_trade_no.
// ALI_OS (AlipayOverSea/alioversea_ctl.cs): alipay.acquire.overseas.spot.pay, alipay.acquire.overseas.query,
// alipay.acquire.overseas.spot.refund (its refundquery sends the refund again); the buyer pays its partner_trans_id.
// The merchants it knows: appSettings alipay_<partner> = MD5 key.
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace Channels
{
    public class Alipay : Channel
    {
        public override string Path { get { return "/mapi/gateway.do"; } }

        public override void Answer(HttpContext context)
        {
            var f = Fields(context.Request);
            string key = ConfigurationManager.AppSettings["alipay_" + Get(f, "partner")];
            string reply;
            if (key == null)
                reply = Error("ILLEGAL_PARTNER");
            else if (Get(f, "sign_type") != "MD5" || Get(f, "sign") != Md5(Join(f, "sign", "sign_type") + key))
                reply = Error("ILLEGAL_SIGN");
            else
                switch (Get(f, "service"))
                {
                    case "alipay.acquire.precreate": reply = Precreate(f); break;
                    case "alipay.acquire.createandpay": reply = Pay(f); break;
                    case "alipay.acquire.query": reply = Query(f); break;
                    case "alipay.acquire.refund": reply = DoRefund("ALI", f, "out_trade_no", "out_request_no"); break;
                    case "alipay.acquire.overseas.spot.pay": reply = PayOverSea(f); break;
                    case "alipay.acquire.overseas.query": reply = QueryOverSea(f); break;
                    case "alipay.acquire.overseas.spot.refund": reply = DoRefund("ALI_OS", f, "partner_trans_id", "partner_refund_id"); break;
                    default: reply = Error("ILLEGAL_SERVICE"); break;
                }
            Write(context, reply, "text/xml");
        }

        static string Precreate(Dictionary<string, string> f)
        {
            Order o = Record.Open("ALI", Get(f, "out_trade_no"), Fen(Get(f, "total_fee")));
            return Ok(new XElement("result_code", "SUCCESS"), new XElement("out_trade_no", o.No),
                new XElement("qr_code", "https://qr.alipay.com/" + o.TradeNo), new XElement("pic_url", "https://qr.alipay.com/" + o.TradeNo + ".png"));
        }

        static string Pay(Dictionary<string, string> f)
        {
            // The buyer's code in the request is not read, and nothing is charged on this call.
            // The order stays unpaid and is answered as in process until pay.ashx pays it, whereas
            // the real gateway charges the buyer's code itself.
            Order o = Record.Open("ALI", Get(f, "out_trade_no"), Fen(Get(f, "total_fee")));
            if (!o.Paid) return Ok(new XElement("result_code", "ORDER_SUCCESS_PAY_INPROCESS"));
            return Ok(new[] { new XElement("result_code", "ORDER_SUCCESS_PAY_SUCCESS") }.Concat(Paid(o)).ToArray());
        }

        static string Query(Dictionary<string, string> f)
        {
            Order o = Record.Find("ALI", Get(f, "out_trade_no")) ?? Record.Find("ALI", Get(f, "trade_no"));
            if (o == null) return Fail("TRADE_NOT_EXIST");
            if (!o.Paid) return Ok(new XElement("result_code", "SUCCESS"), new XElement("trade_status", "WAIT_BUYER_PAY"));
            return Ok(new[] { new XElement("result_code", "SUCCESS"), new XElement("trade_status", "TRADE_SUCCESS"), new XElement("total_fee", Yuan(o.Fee)) }.Concat(Paid(o)).ToArray());
        }

        static XElement[] Paid(Order o)
        {
            return new[] { new XElement("out_trade_no", o.No), new XElement("trade_no", o.TradeNo), new XElement("buyer_logon_id", o.Buyer),
                new XElement("fund_bill_list", new XElement("TradeFundBill", new XElement("fund_channel", "10"), new XElement("amount", Yuan(o.Fee)))) };
        }

        static string PayOverSea(Dictionary<string, string> f)
        {
            // As in the domestic barcode pay, the buyer's code is not charged here; only pay.ashx
            // marks the order paid.
            Order o = Record.Open("ALI_OS", Get(f, "partner_trans_id"), Fen(Get(f, "trans_amount")));
            o.Extra["currency"] = Get(f, "currency");
            if (!o.Paid) return Ok(new XElement("result_code", "UNKNOW"));
            return Ok(new[] { new XElement("result_code", "SUCCESS") }.Concat(PaidOverSea(o)).ToArray());
        }

        static string QueryOverSea(Dictionary<string, string> f)
        {
            Order o = Record.Find("ALI_OS", Get(f, "partner_trans_id")) ?? Record.Find("ALI_OS", Get(f, "alipay_trans_id"));
            if (o == null) return Fail("TRADE_NOT_EXIST");
            if (!o.Paid) return Ok(new XElement("result_code", "SUCCESS"), new XElement("alipay_trans_status", "WAIT_BUYER_PAY"));
            // The query reads payment_inst beside is_success, the pay reply under response/alipay.
            return Reply(new[] { new XElement("result_code", "SUCCESS"), new XElement("alipay_trans_status", "TRADE_SUCCESS"),
                new XElement("trans_amount", Yuan(o.Fee)), new XElement("currency", o.Extra["currency"]) }.Concat(PaidOverSea(o)).ToArray(), new XElement("payment_inst", "ALIPAY"));
        }

        static XElement[] PaidOverSea(Order o)
        {
            return new[] { new XElement("partner_trans_id", o.No), new XElement("alipay_trans_id", o.TradeNo),
                new XElement("alipay_buyer_login_id", o.Buyer), new XElement("payment_inst", "ALIPAY") };
        }

        /// <summary>Refunds part of the order; a refund number seen before answers that refund again.</summary>
        static string DoRefund(string channel, Dictionary<string, string> f, string orderField, string refundField)
        {
            Order o = Record.Find(channel, Get(f, orderField)) ?? Record.Find(channel, Get(f, "trade_no"));
            if (o == null) return Fail("TRADE_NOT_EXIST");
            Refund r;
            string why = Record.AddRefund(o, Get(f, refundField), Fen(Get(f, "refund_amount")), out r);
            if (why != null) return Fail(why == "NOTPAID" ? "TRADE_STATUS_ERROR" : "REFUND_AMT_RESTRICTION");
            if (channel == "ALI")
                return Ok(new XElement("result_code", "SUCCESS"), new XElement("out_trade_no", o.No), new XElement("trade_no", o.TradeNo), new XElement("buyer_logon_id", o.Buyer));
            return Ok(new XElement("result_code", "SUCCESS"), new XElement("partner_trans_id", o.No), new XElement("refund_amount", Yuan(r.Fee)));
        }

        static string Ok(params XElement[] fields)
        {
            return Reply(fields);
        }

        static string Reply(XElement[] fields, params XElement[] besideResponse)
        {
            return new XElement("alipay", new XElement("is_success", "T"), besideResponse, new XElement("response", new XElement("alipay", fields))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>A refused request: result_code FAIL and why.</summary>
        static string Fail(string why)
        {
            return Ok(new XElement("result_code", "FAIL"), new XElement("detail_error_des", why));
        }

        /// <summary>A request the gateway does not take (partner, sign, service).</summary>
        static string Error(string why)
        {
            return new XElement("alipay", new XElement("is_success", "F"), new XElement("error", why)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
