// Stand-in for DuoLaBao's open API (DLB_WX / DLB_ZFB, SelriTo/src/DuoLaBao/dlb_ctl.cs over HttpUtils.cs), under
// DLB_Url = .../duolabao: POST /passive/create (a barcode sale, unpaid until the buyer pays its requestNum), GET
// /order/payresult/{agentNum}/{shopNum}/{requestNum} (status INIT, SUCCESS or REFUND) and POST /order/refund (the rest
// of the order of requestNum), in JSON {result: success | fail, errorCode, errorMsg, data}. Every request carries the
// headers accessKey (the merchant's DLB_accessKey), timestamp and token: the upper-case hex SHA1 of
// secretKey=<DLB_secretKey>&timestamp=...&path=<request path>[&body=<the JSON body of a POST>].
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Channels
{
    public class DuoLaBao : Channel
    {
        public override string Path { get { return "/duolabao/"; } }

        public override void Answer(HttpContext context)
        {
            HttpRequest request = context.Request;
            string body = request.HttpMethod == "POST" ? Body(request) : null;
            string digest = "secretKey=" + ConfigurationManager.AppSettings["DLB_secretKey"] + "&timestamp=" + request.Headers["timestamp"]
                + "&path=" + request.Path + (body == null ? "" : "&body=" + body);
            object reply;
            if (request.Headers["accessKey"] != ConfigurationManager.AppSettings["DLB_accessKey"] || request.Headers["token"] != Sha1(digest).ToUpper())
                reply = Fail("TOKEN_ERROR", "签名验证失败");
            else if (request.Path.EndsWith("/passive/create"))
                reply = Create(JObject.Parse(body));
            else if (request.Path.Contains("/order/payresult/"))
                reply = PayResult(request.Path.Substring(request.Path.LastIndexOf('/') + 1));
            else if (request.Path.EndsWith("/order/refund"))
                reply = DoRefund(JObject.Parse(body));
            else
                reply = Fail("NOT_FOUND", "不支持的接口");
            Write(context, JsonConvert.SerializeObject(reply), "application/json");
        }

        static object Create(JObject req)
        {
            Record.Open("DLB", (string)req["requestNum"], Fen((string)req["amount"]));
            return new { result = "success" };
        }

        static object PayResult(string requestNum)
        {
            Order o = Record.Find("DLB", requestNum);
            if (o == null) return Fail("ORDER_NOT_EXIST", "订单不存在");
            var data = new Dictionary<string, string> { { "status", !o.Paid ? "INIT" : o.Refunds.Count > 0 ? "REFUND" : "SUCCESS" }, { "orderNum", o.TradeNo }, { "orderAmount", Yuan(o.Fee) } };
            if (o.Paid) data["completeTime"] = o.PaidTime.ToString("yyyy-MM-dd HH:mm:ss");
            if (o.Refunds.Count > 0) data["refundTime"] = o.Refunds[0].Time.ToString("yyyy-MM-dd HH:mm:ss");
            return new { result = "success", data = data };
        }

        static object DoRefund(JObject req)
        {
            Order o = Record.Find("DLB", (string)req["requestNum"]);
            if (o == null) return Fail("ORDER_NOT_EXIST", "订单不存在");
            Refund refund;
            string why = Record.AddRefund(o, Record.NewId("DLBR"), o.Fee - o.Refunded, out refund);
            if (why != null) return Fail("REFUND_FAIL", why == "NOTPAID" ? "订单未支付" : "订单已全额退款");
            return new { result = "success", data = new { orderNum = o.TradeNo, refundAmount = Yuan(refund.Fee) } };
        }

        static object Fail(string code, string msg)
        {
            return new { result = "fail", errorCode = code, errorMsg = msg };
        }
    }
}
