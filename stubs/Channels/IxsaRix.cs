// Stand-in for the IxsaRix pospay server (SYRINIX_WX / SYRINIX_ZFB / SYRINIX_BDQB, SelriTo/src/IxsaRix/SYRINIX_ctl.cs):
// no signing, the login of Web.config (username, password) in every call; replies <article><item>...</item></article>.
// Answers, under /index.php/Admin/Pospay/: GET weixin, zfb, baibao (a QR order without code, a barcode sale with the
// buyer's code), GET checkwx, checkzfb, checkbfb (status "1" paid), POST refundwx, refundzfb, cancelbfb and inter (the
// login before cancelbfb). GET parameters are /key/value pairs after the name. The order a buyer pays is the order_no
// at the end of the QR code, or the buyer's code of a barcode sale; the channel is the Type (SYRINIX_WX, ...).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security;
using System.Web;

namespace Channels
{
    public class IxsaRix : Channel
    {
        public override string Path { get { return "/index.php/Admin/Pospay/"; } }

        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            { "weixin", "SYRINIX_WX" }, { "checkwx", "SYRINIX_WX" }, { "refundwx", "SYRINIX_WX" },
            { "zfb", "SYRINIX_ZFB" }, { "checkzfb", "SYRINIX_ZFB" }, { "refundzfb", "SYRINIX_ZFB" },
            { "baibao", "SYRINIX_BDQB" }, { "checkbfb", "SYRINIX_BDQB" }, { "cancelbfb", "SYRINIX_BDQB" }, { "inter", "" }
        };

        public override void Answer(HttpContext context)
        {
            Dictionary<string, string> f = Fields(context.Request);
            string[] parts = context.Request.RawUrl.Split('?')[0].Substring(Path.Length).Split('/');
            for (int i = 1; i + 1 < parts.Length; i += 2) f[parts[i]] = Uri.UnescapeDataString(parts[i + 1]);
            string fn = parts[0], ch;
            if (!types.TryGetValue(fn, out ch))
            {
                Error(context, "不支持的接口:" + fn);
                return;
            }
            if (Get(f, "username") != ConfigurationManager.AppSettings["SYRINIX_Login"] || Get(f, "password") != ConfigurationManager.AppSettings["SYRINIX_Pwd"])
            {
                Error(context, "用户名或密码错误");
                return;
            }
            Order o = Record.Find(ch, Get(f, "order_no") != "" ? Get(f, "order_no") : Get(f, "auth_code"));
            Refund r = null;
            string why = null;
            switch (fn)
            {
                case "inter":
                    Item(context, "msg", "登录成功");
                    return;
                case "weixin":
                case "zfb":
                case "baibao":
                    if (Get(f, "code") == "")
                    {
                        o = Record.Open(ch, Record.NewId("Q"), Fen(Get(f, "numscreen")));
                        string qr = context.Request.Url.GetLeftPart(UriPartial.Authority) + "/pay.ashx?channel=" + ch + "&order=" + o.TradeNo;
                        Item(context, "msg", "OK", "code_url", qr, "order_no", o.TradeNo);
                        return;
                    }
                    o = Record.Open(ch, Get(f, "code"), Fen(Get(f, "numscreen")));
                    o.Extra["mach_order_id"] = Get(f, "mach_order_id");
                    Item(context, "msg", o.Paid ? "OK" : "用户支付中", "result_code", o.Paid ? "SUCCESS" : "PAY_IN_PROGRESS", "code", o.Paid ? "10000" : "10003", "order_no", o.TradeNo);
                    return;
                case "checkwx":
                case "checkzfb":
                case "checkbfb":
                    if (o == null) Item(context, "msg", "订单不存在", "status", "0");
                    else Item(context, "msg", o.Paid ? "支付成功" : fn == "checkzfb" ? "支付失败" : "未支付", "status", o.Paid ? "1" : "0",
                        "out_trade_no", o.TradeNo, "mach_order_id", o.Extra.ContainsKey("mach_order_id") ? o.Extra["mach_order_id"] : "");
                    return;
                case "refundwx":
                    why = o == null ? "订单不存在" : Record.AddRefund(o, Record.NewId("RQ"), Fen(Get(f, "refund_fee")), out r);
                    break;
                case "refundzfb":
                    why = o == null ? "订单不存在" : Record.AddRefund(o, Get(f, "request_no") != "" ? Get(f, "request_no") : o.TradeNo, Fen(Get(f, "numscreen")), out r);
                    break;
                case "cancelbfb":
                    why = o == null ? "订单不存在" : Record.AddRefund(o, Record.NewId("RQ"), Fen(Get(f, "cashback_amount")), out r);
                    break;
            }
            if (why != null) Item(context, "code", "40004", "msg", why == "AMOUNT" ? "退款金额错误" : why == "NOTPAID" ? "订单未支付" : why);
            else Item(context, "code", "10000", "msg", fn == "cancelbfb" ? "退款请求处理中" : "退款成功", "out_trade_no", o.TradeNo, "refund_no", r.Id, "sp_refund_no", r.Id);
        }

        static void Error(HttpContext context, string msg)
        {
            Item(context, "msg", msg, "title", msg, "error", msg, "result_code", "FAIL", "code", "40001", "status", "0");
        }

        static void Item(HttpContext context, params string[] kv)
        {
            string item = string.Concat(Enumerable.Range(0, kv.Length / 2).Select(i => "<" + kv[2 * i] + ">" + SecurityElement.Escape(kv[2 * i + 1]) + "</" + kv[2 * i] + ">"));
            Write(context, "<?xml version=\"1.0\" encoding=\"utf-8\"?><article><item>" + item + "</item></article>", "text/xml");
        }
    }
}
