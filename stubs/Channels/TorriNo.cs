// Stand-in for TorriNo's pay server as DJ_ALI and DJ_WX call it (SelriTo/src/TorriNo/ctl.cs): one GET address
// per merchant, /torrino/<TorriNo_flag>, serves every call, told apart by its parameters: precreate (order, subject,
// total_fee, code=alipay|wxpay, store), pay (the same with code=<buyer's code>, type=alipay|wxpay), refund (order,
// store, total_fee, sign = MD5 of the sorted k=v& and key=<AppSecret>) and query (order, store; for orderquery and
// refundquery). JSON {status, msg, data}; data.status "0" unpaid, "1" paid, "2" refunded. Orders are the Record's
// channel "DJ" under the till's order number.
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Channels
{
    public class TorriNo : Channel
    {
        public override string Path { get { return "/torrino/"; } }

        public override void Answer(HttpContext context)
        {
            Dictionary<string, string> f = Fields(context.Request);
            Order o = Record.Find("DJ", Get(f, "order"));
            long fee;
            long.TryParse(Get(f, "total_fee"), out fee);
            JObject data = null;
            string msg = "";
            Refund r;
            if (context.Request.Path != Path + ConfigurationManager.AppSettings["TorriNo_flag"])
            {
                msg = "商户不存在";
            }
            else if (f.ContainsKey("sign"))
            {
                if (Get(f, "sign") != Md5(Join(f, "sign") + "&key=" + ConfigurationManager.AppSettings["AppSecret"])) msg = "签名错误";
                else if (o == null) msg = "订单不存在";
                else if (Record.AddRefund(o, Record.NewId("DJR"), fee, out r) != null) msg = o.Paid ? "退款金额超过可退金额" : "订单未支付";
                else data = new JObject { { "status", "2" } };
            }
            else if (f.ContainsKey("type"))
            {
                o = Record.Open("DJ", Get(f, "order"), fee);
                data = new JObject { { "status", Status(o) }, { "account", o.Buyer } };
            }
            else if (f.ContainsKey("total_fee"))
            {
                o = Record.Open("DJ", Get(f, "order"), fee);
                data = new JObject { { "id", o.TradeNo }, { "type", Get(f, "code") == "alipay" ? "ALIPAY" : "WEIXIN" },
                    { "qr_url", context.Request.Url.GetLeftPart(System.UriPartial.Authority) + "/pay.ashx?channel=DJ&order=" + HttpUtility.UrlEncode(o.No) } };
            }
            else if (o == null) msg = "订单不存在";
            else data = new JObject { { "status", Status(o) }, { "account", o.Buyer } };
            JObject reply = new JObject { { "status", data != null }, { "msg", msg } };
            if (data != null) reply["data"] = data;
            Write(context, reply.ToString(Newtonsoft.Json.Formatting.None), "application/json");
        }

        static string Status(Order o)
        {
            return o.Refunds.Count > 0 ? "2" : o.Paid ? "1" : "0";
        }
    }
}
