// Stand-in for the swiftpass gateway of ZX (SelriTo/src/ZhongXin/wx_ctl.cs): signed XML (CDATA) POSTed to one
// address, the field "service" naming the call. Answers unified.trade.micropay, unified.trade.query,
// unified.trade.refund and unified.trade.refundquery for the one merchant of Web.config, from the Record (channel
// "ZX", order number = out_trade_no). Reply <xml>: status "0" when the call got through, result_code "0" when it did.
using System.Collections.Generic;
using System.Configuration;
using System.Web;

namespace Channels
{
    public class ZhongXin : Channel
    {
        public override string Path { get { return "/swiftpass/pay/gateway"; } }

        static string MchId { get { return ConfigurationManager.AppSettings["zx_mch_id"]; } }
        static string Key { get { return ConfigurationManager.AppSettings["zx_key"]; } }

        public override void Answer(HttpContext context)
        {
            var req = WxOverSea.Parse(Body(context.Request));
            Dictionary<string, string> res;
            if (req == null || Get(req, "mch_id") != MchId || Get(req, "sign") != WxOverSea.Sign(req, Key))
            {
                res = new Dictionary<string, string> { { "status", "400" }, { "message", "签名错误" } };
            }
            else
            {
                res = new Dictionary<string, string> { { "status", "0" }, { "result_code", "0" } };
                Answer(req, res);
            }
            // The reply carries no nonce_str or sign, unlike the swiftpass gateway, which signs
            // the replies it sends when status is 0.
            Write(context, WxOverSea.Build("xml", res), "text/xml");
        }

        static void Answer(Dictionary<string, string> req, Dictionary<string, string> res)
        {
            Order o;
            Refund r = null;
            switch (Get(req, "service"))
            {
                case "unified.trade.micropay":
                    o = Record.Open("ZX", Get(req, "out_trade_no"), long.Parse(Get(req, "total_fee")));
                    if (!o.Paid)
                    {
                        Fail(res, "USERPAYING", "需要用户输入支付密码");
                        break;
                    }
                    Paid(res, o);
                    break;
                case "unified.trade.query":
                    o = Record.Find("ZX", Get(req, "out_trade_no")) ?? Record.Find("ZX", Get(req, "transaction_id"));
                    if (o == null)
                    {
                        Fail(res, "ORDERNOTEXIST", "订单不存在");
                        break;
                    }
                    res["trade_state"] = o.Paid ? "SUCCESS" : "USERPAYING";
                    if (o.Paid)
                    {
                        Paid(res, o);
                    }
                    break;
                case "unified.trade.refund":
                    o = Record.Find("ZX", Get(req, "out_trade_no"));
                    string why = o == null ? "ORDERNOTEXIST" : Record.AddRefund(o, Get(req, "out_refund_no"), long.Parse(Get(req, "refund_fee")), out r);
                    if (why != null)
                    {
                        Fail(res, why == "AMOUNT" ? "REFUND_FEE_INVALID" : why == "NOTPAID" ? "TRADE_STATE_ERROR" : why, why == "AMOUNT" ? "退款金额大于可退金额" : "订单不能退款");
                        break;
                    }
                    res["out_trade_no"] = o.No;
                    res["out_refund_no"] = r.No;
                    res["refund_id"] = r.Id;
                    res["refund_fee"] = r.Fee.ToString();
                    break;
                case "unified.trade.refundquery":
                    r = Record.FindRefund("ZX", Get(req, "refund_id"), out o);
                    if (r == null || o.No != Get(req, "out_trade_no"))
                    {
                        Fail(res, "REFUNDNOTEXIST", "退款单不存在");
                        break;
                    }
                    res["out_trade_no"] = o.No;
                    res["transaction_id"] = o.TradeNo;
                    // Refunds read as SUCCESS at once, while swiftpass can also report them as
                    // PROCESSING.
                    res["refund_status_0"] = "SUCCESS";
                    res["refund_fee_0"] = r.Fee.ToString();
                    break;
                default:
                    res["status"] = "400";
                    res["message"] = "不支持的接口:" + Get(req, "service");
                    break;
            }
        }

        static void Paid(Dictionary<string, string> res, Order o)
        {
            res["out_trade_no"] = o.No;
            res["transaction_id"] = o.TradeNo;
            res["openid"] = o.Buyer;
            res["total_fee"] = o.Fee.ToString();
        }

        static void Fail(Dictionary<string, string> res, string code, string msg)
        {
            res["result_code"] = "1";
            res["err_code"] = code;
            res["err_msg"] = msg;
        }
    }
}
