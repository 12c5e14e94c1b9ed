// Stand-in for fshows' "liquidation" gateway as HM_ZFB and HM_WX (ZalveFen/ZalveFen_ctl.cs) call it: a form POST of
// app_id, method, version, content (URL-encoded JSON) and sign, SHA1withRSA of "app_id=..&content=<URL-encoded
// content>&method=..&version=..", answered by JSON {success, error_code, error_message, return_value{...}}.
// Answers fshows.liquidation.submerchant.alipay.trade.precreate / .pay (HM_ZFB, camelCase reply),
// fshows.liquidation.wx.trade.precreate / .pay (HM_WX, snake_case reply), fshows.liquidation.alipay.trade.query (both)
// and fshows.liquidation.pay.refund (the whole order). Query and refund do not tell the pair apart, so both are
// channel "HM"; the buyer pays its out_trade_no. The merchants it knows: appSettings hm_<app_id> = the app's RSA
// public key (XML of RSACryptoServiceProvider).
using System;
using System.Configuration;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Channels
{
    public class ZalveFen : Channel
    {
        public override string Path { get { return "/fshows/liquidation"; } }

        public override void Answer(HttpContext context)
        {
            var f = Fields(context.Request);
            string key = ConfigurationManager.AppSettings["hm_" + Get(f, "app_id")];
            JObject reply;
            if (key == null)
                reply = Fail("INVALID_APP_ID", "app_id不存在");
            else if (!RsaSigned("app_id=" + Get(f, "app_id") + "&content=" + HttpUtility.UrlEncode(Get(f, "content")) + "&method=" + Get(f, "method") + "&version=" + Get(f, "version"), Get(f, "sign"), key))
                reply = Fail("SIGN_ERROR", "签名错误");
            else
            {
                JObject content = JObject.Parse(Get(f, "content"));
                string no = (string)content["out_trade_no"];
                Order o;
                switch (Get(f, "method"))
                {
                    case "fshows.liquidation.submerchant.alipay.trade.precreate":
                        o = Record.Open("HM", no, Fen((string)content["total_amount"]));
                        reply = Ok(new JObject { ["outTradeNo"] = o.No, ["qrCode"] = "https://qr.alipay.com/" + o.TradeNo });
                        break;
                    case "fshows.liquidation.wx.trade.precreate":
                        o = Record.Open("HM", no, Fen((string)content["total_fee"]));
                        reply = Ok(new JObject { ["out_trade_no"] = o.No, ["qr_code"] = "weixin://wxpay/bizpayurl?pr=" + o.TradeNo });
                        break;
                    case "fshows.liquidation.submerchant.alipay.trade.pay":
                        o = Record.Open("HM", no, Fen((string)content["total_amount"]));
                        reply = o.Paid ? Ok(new JObject { ["tradeNo"] = o.TradeNo }) : Fail("USERPAYING", "等待用户付款");
                        break;
                    case "fshows.liquidation.wx.trade.pay":
                        o = Record.Open("HM", no, Fen((string)content["total_fee"]));
                        reply = o.Paid ? Ok(new JObject { ["transaction_id"] = o.TradeNo }) : Fail("USERPAYING", "等待用户付款");
                        break;
                    case "fshows.liquidation.alipay.trade.query":
                        o = Record.Find("HM", no) ?? Record.Find("HM", (string)content["trade_no"]);
                        if (o == null) reply = Fail("TRADE_NOT_EXIST", "交易不存在");
                        else if (!o.Paid) reply = Ok(new JObject { ["trade_state_desc"] = "WAIT_BUYER_PAY" });
                        else reply = Ok(new JObject { ["out_trade_no"] = o.No, ["trade_no"] = o.TradeNo, ["buyer_logon_id"] = o.Buyer });
                        break;
                    case "fshows.liquidation.pay.refund":
                        o = Record.Find("HM", no) ?? Record.Find("HM", (string)content["trade_no"]);
                        Refund r = null;
                        string why = o == null ? "TRADE_NOT_EXIST" : Record.AddRefund(o, (string)content["out_refund_no"], o.Fee, out r);
                        if (why != null) reply = Fail(why == "AMOUNT" ? "REFUND_AMOUNT_EXCEED" : why, why == "AMOUNT" ? "退款金额超过可退金额" : why == "NOTPAID" ? "订单未支付" : "交易不存在");
                        else reply = Ok(new JObject { ["out_refund_no"] = r.No, ["refund_no"] = r.Id });
                        break;
                    default:
                        reply = Fail("INVALID_METHOD", "不支持的接口:" + Get(f, "method"));
                        break;
                }
            }
            Write(context, reply.ToString(Formatting.None), "application/json");
        }

        static JObject Ok(JObject value)
        {
            return new JObject { ["success"] = "true", ["return_value"] = value };
        }

        static JObject Fail(string code, string message)
        {
            return new JObject { ["success"] = "false", ["error_code"] = code, ["error_message"] = message };
        }
    }
}
