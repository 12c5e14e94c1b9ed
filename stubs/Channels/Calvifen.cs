// Stand-in for the CALVIFEN QR-code server (SelriTo/src/CALVIFEN/calvifen_ctl.cs): signed GET requests, JSON
// replies with status 1 (success), 3 (waiting for the buyer) or 2 (refused). Answers createPaymentQrcode (QR order),
// scanQrcode (barcode pay), queryOrder and qrcodeOrderCancle (refund) for the one user of Web.config. The order
// number is orderSn / order_sn (the merchant's number, which the server answers as its order_sn).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Newtonsoft.Json;

namespace Channels
{
    public class Calvifen : Channel
    {
        // The signing key as the given caller writes it (a placeholder, kept as given).
        const string SignKey = "&SIGN_KEY_PLACEHOLDER";

        public override string Path { get { return "/calvifen/Home/WZQrcode/"; } }

        public override void Answer(HttpContext context)
        {
            Dictionary<string, string> f = Fields(context.Request);
            string fn = context.Request.Path.Substring(context.Request.Path.LastIndexOf('/') + 1);
            // sign = MD5 of the sorted lower-case k=v (no separator, empty values kept) + apb_nonce + the key.
            string text = string.Concat(f.Where(p => p.Key != "apb_nonce" && p.Key != "sign").OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase)
                .Select(p => p.Key.ToLower() + "=" + p.Value)) + Get(f, "apb_nonce") + SignKey;
            if (Get(f, "sign") != Md5(text) || Get(f, "username") != ConfigurationManager.AppSettings["calvifen_username"]
                || Get(f, "password") != Md5(ConfigurationManager.AppSettings["calvifen_password"]))
            {
                Reply(context, new { status = 2, msg = "签名错误或用户名密码错误" });
                return;
            }
            Order o;
            switch (fn)
            {
                case "createPaymentQrcode":
                    o = Record.Open("CALVIFEN", Get(f, "orderSn"), Fen(Get(f, "Pay")));
                    Reply(context, new { status = 1, msg = "", order_sn = o.No, imgUrl = "calvifen://qrcode/" + o.TradeNo });
                    break;
                case "scanQrcode":
                    o = Record.Open("CALVIFEN", Get(f, "orderSn"), Fen(Get(f, "PayMoney")));
                    Reply(context, o.Paid ? (object)new { status = 1, msg = "", order_sn = o.No, buyer_email = o.Buyer } : new { status = 3, msg = "等待用户付款" });
                    break;
                case "queryOrder":
                    o = Record.Find("CALVIFEN", Get(f, "order_sn"));
                    Reply(context, o == null ? new { status = 2, msg = "订单不存在" } : !o.Paid ? (object)new { status = 3, msg = "等待用户付款" }
                        : new { status = 1, msg = "", order_sn = o.No, total_fee = Yuan(o.Fee), buyer_email = o.Buyer });
                    break;
                case "qrcodeOrderCancle":
                    o = Record.Find("CALVIFEN", Get(f, "order_sn"));
                    Refund r;
                    string why = o == null ? "订单不存在" : Record.AddRefund(o, Record.NewId("RF"), Fen(Get(f, "money")), out r);
                    Reply(context, why == null ? new { status = 1, msg = "退款成功" } : new { status = 2, msg = why == "AMOUNT" ? "退款金额错误" : why == "NOTPAID" ? "订单未支付" : why });
                    break;
                default:
                    Reply(context, new { status = 2, msg = "不支持的接口:" + fn });
                    break;
            }
        }

        static void Reply(HttpContext context, object reply)
        {
            Write(context, JsonConvert.SerializeObject(reply), "application/json");
        }
    }
}
