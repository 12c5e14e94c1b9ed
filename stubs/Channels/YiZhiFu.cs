// Stand-in for BestPay's merchant gateway (YZF, SelriTo/src/YiZhiFu/yzf_ctl.cs): POST forms with an MD5 mac,
// JSON replies {success, errorCode, errorMsg, result}. Answers barcode/placeOrder (transStatus B paid, A waiting for
// the buyer), query/queryOrder and refund/commonRefund, for the one merchant of Web.config. The order number is
// orderNo (the till's CRC); orderReqNo is kept with it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Newtonsoft.Json;

namespace Channels
{
    public class YiZhiFu : Channel
    {
        public override string Path { get { return "/bestpay/"; } }

        public override void Answer(HttpContext context)
        {
            Dictionary<string, string> f = Fields(context.Request);
            string path = context.Request.Path.Trim();
            // mac = upper-case MD5 of FIELD=v& over each call's fields, in this order, then KEY=<sign key>.
            string[] signed = path.EndsWith("placeOrder") ? new[] { "merchantId", "orderNo", "orderReqNo", "orderDate", "barcode", "orderAmt" }
                : path.EndsWith("queryOrder") ? new[] { "merchantId", "orderNo", "orderReqNo", "orderDate" }
                : new[] { "merchantId", "merchantPwd", "oldOrderNo", "oldOrderReqNo", "refundReqNo", "refundReqDate", "transAmt", "ledgerDetail" };
            string text = string.Concat(signed.Select(k => k.ToUpper() + "=" + Get(f, k) + "&")) + "KEY=" + ConfigurationManager.AppSettings["YZF_sign_key"];
            if (Get(f, "merchantId") != ConfigurationManager.AppSettings["YZF_merchantId"] || Get(f, "mac") != Md5(text).ToUpper())
            {
                Reply(context, "SIGN_ERROR", "商户号或签名错误", null);
                return;
            }
            Order o;
            if (path.EndsWith("placeOrder"))
            {
                o = Record.Open("YZF", Get(f, "orderNo"), long.Parse(Get(f, "orderAmt")));
                o.Extra["orderReqNo"] = Get(f, "orderReqNo");
                Reply(context, null, null, new { ourTransNo = o.TradeNo, transStatus = o.Paid ? "B" : "A" });
            }
            else if (path.EndsWith("queryOrder"))
            {
                o = Record.Find("YZF", Get(f, "orderNo"));
                if (o == null || o.Extra["orderReqNo"] != Get(f, "orderReqNo")) Reply(context, "TRADE_NOT_EXIST", "交易不存在", null);
                else Reply(context, null, null, new { ourTransNo = o.TradeNo, transStatus = o.Paid ? "B" : "A", refundFlag = o.Refunded == 0 ? "0" : o.Refunded < o.Fee ? "2" : "1" });
            }
            else if (path.EndsWith("commonRefund"))
            {
                o = Record.Find("YZF", Get(f, "oldOrderNo"));
                Refund r;
                string why = Get(f, "merchantPwd") != ConfigurationManager.AppSettings["YZF_merchantPwd"] ? "商户密码错误"
                    : o == null || o.Extra["orderReqNo"] != Get(f, "oldOrderReqNo") ? "原交易不存在" : Record.AddRefund(o, Get(f, "refundReqNo"), long.Parse(Get(f, "transAmt")), out r);
                if (why == null) Reply(context, null, null, null);
                else Reply(context, "REFUND_FAIL", why == "AMOUNT" ? "退款金额超过可退金额" : why == "NOTPAID" ? "原交易未支付" : why, null);
            }
            else
            {
                Reply(context, "NOT_SUPPORTED", "不支持的接口", null);
            }
        }

        static void Reply(HttpContext context, string errorCode, string errorMsg, object result)
        {
            Write(context, JsonConvert.SerializeObject(new { success = errorCode == null, errorCode = errorCode, errorMsg = errorMsg, result = result }), "application/json");
        }
    }
}
