// Stand-in for Shouqianba's terminal API (WS_WX / WS_ZFB, SelriTo/src/WoSai/WS_ctl.cs): JSON POSTs whose header
// Authorization is "<sn> <md5(body + key)>", JSON replies {result_code, error_code, error_message, biz_response}.
// Answers /terminal/activate (the vendor of Web.config with its activation code; the terminal's key is derived from
// the vendor key and the terminal's sn, so a terminal stays known when this host restarts), /upay/v2/precreate,
// /upay/v2/pay, /upay/v2/query and /upay/v2/refund. The order number is client_sn; WS_WX and WS_ZFB share it ("WS").
using System;
using System.Configuration;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Channels
{
    public class WoSai : Channel
    {
        public override string Path { get { return "/shouqianba/"; } }

        static string VendorSn { get { return ConfigurationManager.AppSettings["WS_Vendor_sn"]; } }

        /// <summary>
        /// The terminal key here is MD5 of the vendor key and the sn, so it never changes.
        /// Shouqianba issues each terminal a key at activation and replaces it through
        /// /terminal/checkin, which this stub answers with NOT_FOUND.
        /// </summary>
        static string TerminalKey(string sn)
        {
            return Md5(ConfigurationManager.AppSettings["WS_Vendor_key"] + sn);
        }

        public override void Answer(HttpContext context)
        {
            string body = Body(context.Request);
            string[] auth = (context.Request.Headers["Authorization"] ?? "").Split(' ');
            string sn = auth[0], fn = context.Request.Path.Substring(Path.Length - 1);
            bool activate = fn == "/terminal/activate";
            string key = activate ? (sn == VendorSn ? ConfigurationManager.AppSettings["WS_Vendor_key"] : null) : TerminalKey(sn);
            JObject req;
            try { req = JObject.Parse(body); } catch (Exception) { req = null; }
            if (req == null || auth.Length != 2 || key == null || auth[1] != Md5(body + key) || (!activate && (string)req["terminal_sn"] != sn))
            {
                Reply(context, new JObject { ["result_code"] = "400", ["error_code"] = "ILLEGAL_SIGN", ["error_message"] = "签名错误" });
                return;
            }
            string client = (string)req["client_sn"];
            Order o = Record.Find("WS", client);
            switch (fn)
            {
                case "/terminal/activate":
                    if ((string)req["code"] != ConfigurationManager.AppSettings["WS_code"])
                    {
                        Reply(context, new JObject { ["result_code"] = "400", ["error_code"] = "INVALID_CODE", ["error_message"] = "激活码错误" });
                        return;
                    }
                    string terminal = Record.NewId("WT");
                    Biz(context, new JObject { ["terminal_sn"] = terminal, ["terminal_key"] = TerminalKey(terminal) });
                    return;
                case "/upay/v2/precreate":
                    o = Record.Open("WS", client, long.Parse((string)req["total_amount"]));
                    string qr = context.Request.Url.GetLeftPart(UriPartial.Authority) + "/pay.ashx?channel=WS&order=" + Uri.EscapeDataString(client);
                    Biz(context, new JObject { ["result_code"] = "PRECREATE_SUCCESS", ["data"] = new JObject { ["qr_code_image_url"] = qr } });
                    return;
                case "/upay/v2/pay":
                    o = Record.Open("WS", client, long.Parse((string)req["total_amount"]));
                    Biz(context, new JObject { ["result_code"] = o.Paid ? "PAY_SUCCESS" : "PAY_IN_PROGRESS", ["data"] = Data(o) });
                    return;
                case "/upay/v2/query":
                    if (o == null) Biz(context, Fail("UPAY_ORDER_NOT_EXISTS", "订单不存在"));
                    else Biz(context, new JObject { ["result_code"] = "SUCCESS", ["data"] = Data(o) });
                    return;
                case "/upay/v2/refund":
                    Refund r = null;
                    string why = o == null ? "订单不存在" : Record.AddRefund(o, (string)req["refund_request_no"], long.Parse((string)req["refund_amount"]), out r);
                    if (why != null) Biz(context, Fail("REFUND_" + why, why == "AMOUNT" ? "退款金额超过可退金额" : why == "NOTPAID" ? "订单未支付" : why));
                    else Biz(context, new JObject { ["result_code"] = "REFUND_SUCCESS", ["data"] = new JObject { ["trade_no"] = r.Id, ["channel_finish_time"] = r.Time.ToString("yyyyMMddHHmmss") } });
                    return;
            }
            Reply(context, new JObject { ["result_code"] = "404", ["error_code"] = "NOT_FOUND", ["error_message"] = "不支持的接口:" + fn });
        }

        static JObject Data(Order o)
        {
            return new JObject { ["sn"] = o.TradeNo, ["trade_no"] = o.TradeNo, ["status"] = o.Paid ? "SUCCESS" : "PAY_IN_PROGRESS" };
        }

        static JObject Fail(string code, string message)
        {
            return new JObject { ["result_code"] = "FAIL", ["error_code"] = code, ["error_message"] = message };
        }

        static void Biz(HttpContext context, JObject biz)
        {
            Reply(context, new JObject { ["result_code"] = "200", ["biz_response"] = biz });
        }

        static void Reply(HttpContext context, JObject reply)
        {
            Write(context, reply.ToString(), "application/json");
        }
    }
}
