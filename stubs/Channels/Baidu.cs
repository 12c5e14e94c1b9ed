// Stand-in for Baifubao (BAIDU, SelriTo/src/baidu/baidu_ctl.cs): signed GET requests whose query is GBK, replies
// in GBK. Answers /o2o/0/code/0/create/0 (QR order), /o2o/0/b2c/0/api/0/pay/0 (barcode pay), .../query_trans/0
// (order query) and /api/0/refund (XML reply), for the one merchant (sp_no) of Web.config. The order number is order_no.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace Channels
{
    public class Baidu : Channel
    {
        static readonly Encoding Gbk = Encoding.GetEncoding("GBK");

        public override string Path { get { return "/baifubao/"; } }

        public override void Answer(HttpContext context)
        {
            string raw = context.Request.RawUrl, path = context.Request.Path;
            NameValueCollection q = HttpUtility.ParseQueryString(raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : "", Gbk);
            bool refund = path.EndsWith("/api/0/refund");
            // The QR order's output_type comes after its sign and is not signed; every other field but sign is.
            string text = string.Join("&", q.AllKeys.Where(k => k != null && k != "sign" && !(k == "output_type" && path.EndsWith("/create/0")))
                .OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + q[k])) + "&key=" + ConfigurationManager.AppSettings["baidu_key"];
            if (q["sp_no"] != ConfigurationManager.AppSettings["baidu_id"] || !string.Equals(q["sign"], Md5(text), StringComparison.OrdinalIgnoreCase))
            {
                Reply(context, refund ? Xml("5", null, null) : Json("5", "签名错误或商户号不存在", null));
                return;
            }
            Order o = path.EndsWith("/query_trans/0") || refund ? Record.Find("BAIDU", q["order_no"]) : Record.Open("BAIDU", q["order_no"], long.Parse(q["total_amount"]));
            if (refund)
            {
                Refund r = null;
                string why = o == null ? "NOTFOUND" : Record.AddRefund(o, q["sp_refund_no"], long.Parse(q["cashback_amount"]), out r);
                Reply(context, why == null ? Xml("1", o, r) : Xml(why == "AMOUNT" ? "3" : "2", null, null));
            }
            else if (path.EndsWith("/create/0"))
            {
                Reply(context, Json("0", "", "bfb://pay?sp_no=" + q["sp_no"] + "&order_no=" + o.No));
            }
            else if (o == null)
            {
                Reply(context, Json("2", "订单不存在", null));
            }
            else if (path.EndsWith("/pay/0") && !o.Paid)
            {
                Reply(context, Json("69556", "等待用户支付", null));
            }
            else
            {
                // pay_result: 2 paid, 1 not paid (what the query reads); the pay answer says OK.
                Reply(context, Json("0", o.Paid ? "OK" : "", new { sp_no = q["sp_no"], order_no = o.No, bfb_order_no = o.TradeNo, total_amount = o.Fee.ToString(), pay_result = o.Paid ? "2" : "1" }));
            }
        }

        static string Json(string ret, string msg, object content)
        {
            return JsonConvert.SerializeObject(new { ret = ret, msg = msg, content = content });
        }

        static string Xml(string code, Order o, Refund r)
        {
            return "<response><ret_code>" + code + "</ret_code>" + (r == null ? "" : "<cashback_amount>" + r.Fee + "</cashback_amount><bfb_order_no>" + o.TradeNo
                + "</bfb_order_no><order_no>" + o.No + "</order_no>") + "</response>";
        }

        static void Reply(HttpContext context, string text)
        {
            Write(context, text, text.StartsWith("<") ? "text/xml" : "application/json", Gbk);
        }
    }
}
