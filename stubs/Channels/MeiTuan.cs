// Stand-in for MeiTuan's pay-code API (MT, SelriTo/src/MeiTuan/mt_ctl.cs): requests signed with SHA1, JSON
// replies {err_code, err_str, orderid}. Answers mcreatepaycodeorder (POST form: the barcode order, never paid at
// once), mqueryorderstatus (err_code "0" paid, "" still paying) and mrefundorder (full refund by orderid), for the
// one app of Web.config. The order number is outno.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Newtonsoft.Json;

namespace Channels
{
    public class MeiTuan : Channel
    {
        public override string Path { get { return "/meituan/api/"; } }

        public override void Answer(HttpContext context)
        {
            Dictionary<string, string> f = Fields(context.Request);
            string fn = context.Request.Path.Substring(context.Request.Path.LastIndexOf('/') + 1);
            // sign = SHA1 of the sign key + the sorted lower-case keys each followed by its value.
            string text = ConfigurationManager.AppSettings["MT_sign_key"] + string.Concat(f.Where(p => p.Key != "sign")
                .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key.ToLower() + p.Value));
            if (Get(f, "sign") != Sha1(text) || Get(f, "app_key") != ConfigurationManager.AppSettings["MT_app_key"])
            {
                Reply(context, "1001", "签名错误或app_key不存在", null);
                return;
            }
            Order o;
            switch (fn)
            {
                case "mcreatepaycodeorder":
                    if (Get(f, "partnerid") != ConfigurationManager.AppSettings["MT_partnerid"])
                    {
                        Reply(context, "1001", "partnerid不存在", null);
                        return;
                    }
                    Record.Open("MT", Get(f, "outno"), Fen(Get(f, "amount")));
                    Reply(context, "0", "", null);
                    break;
                case "mqueryorderstatus":
                    o = Record.Find("MT", Get(f, "outno"));
                    if (o == null) Reply(context, "1002", "订单不存在", null);
                    else Reply(context, o.Paid ? "0" : "", o.Paid ? "" : "用户支付中", o.TradeNo);
                    break;
                case "mrefundorder":
                    o = Record.Find("MT", Get(f, "orderid"));
                    Refund r;
                    string why = o == null ? "订单不存在" : Record.AddRefund(o, Record.NewId("RF"), o.Fee - o.Refunded, out r);
                    if (why == null) Reply(context, "0", "", o.TradeNo);
                    else Reply(context, "1003", why == "AMOUNT" ? "订单已全额退款" : why == "NOTPAID" ? "订单未支付" : why, null);
                    break;
                default:
                    Reply(context, "1004", "不支持的接口:" + fn, null);
                    break;
            }
        }

        static void Reply(HttpContext context, string code, string msg, string orderid)
        {
            Write(context, JsonConvert.SerializeObject(new { err_code = code, err_str = msg, orderid = orderid }), "application/json");
        }
    }
}
