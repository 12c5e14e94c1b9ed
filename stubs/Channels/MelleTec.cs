// Stand-in for MelleTec's payment server (SPRS_WX / SPRS_ZFB, SelriTo/src/MelleTec/sprs_ctl.cs), under
// SPRS_url = .../sprs/: POST forms pay (a QR order, paytype W01 WeChat or A01 Alipay, unpaid until the buyer pays its
// reqsn), query (the order of reqsn: trxstatus 2008 until paid, then 0000) and refund (trxamt fen of the order of
// oldreqsn), answered in JSON. Requests and replies are signed alike: upper-case hex MD5 of the non-empty fields but
// sign, sorted, as k=v&... with key=<SPRS_KEY> among them (the key itself is not sent). A request of another merchant
// or with a wrong sign gets retcode FAIL.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using Newtonsoft.Json;

namespace Channels
{
    public class MelleTec : Channel
    {
        public override string Path { get { return "/sprs/"; } }

        public override void Answer(HttpContext context)
        {
            Dictionary<string, string> req = Fields(context.Request);
            var res = new Dictionary<string, string> { { "retcode", "SUCCESS" } };
            if (Get(req, "cusid") != ConfigurationManager.AppSettings["SPRS_CUSID"] || Get(req, "appid") != ConfigurationManager.AppSettings["SPRS_APPID"] || Get(req, "sign") != Sign(req))
            {
                res["retcode"] = "FAIL";
                res["retmsg"] = "签名验证失败";
            }
            else if (context.Request.Path.EndsWith("/pay"))
            {
                Order o = Record.Open("SPRS", Get(req, "reqsn"), long.Parse(Get(req, "trxamt")));
                if (!o.Extra.ContainsKey("trxcode")) o.Extra["trxcode"] = Get(req, "paytype") == "W01" ? "VSP501" : "VSP511";
                res["trxid"] = o.TradeNo;
                res["trxstatus"] = "0000";
                res["payinfo"] = "https://sprs.stub.example/qr/" + o.TradeNo;
            }
            else if (context.Request.Path.EndsWith("/query"))
            {
                Order o = Record.Find("SPRS", Get(req, "reqsn"));
                if (o == null)
                {
                    res["retcode"] = "FAIL";
                    res["retmsg"] = "交易不存在";
                }
                else
                {
                    res["trxid"] = o.TradeNo;
                    res["trxcode"] = o.Extra["trxcode"];
                    res["trxamt"] = o.Fee.ToString();
                    res["trxstatus"] = o.Paid ? "0000" : "2008";
                    if (o.Paid) res["fintime"] = o.PaidTime.ToString("yyyyMMddHHmmss");
                }
            }
            else if (context.Request.Path.EndsWith("/refund"))
            {
                Order o = Record.Find("SPRS", Get(req, "oldreqsn"));
                Refund refund = null;
                long fee;
                string why = o == null ? "原交易不存在" : !long.TryParse(Get(req, "trxamt"), out fee) ? "退款金额错误" : Record.AddRefund(o, Get(req, "reqsn"), fee, out refund);
                res["trxstatus"] = why == null ? "0000" : "3999";
                if (why != null) res["errmsg"] = why == "NOTPAID" ? "原交易未支付" : why == "AMOUNT" ? "退款金额超过可退金额" : why;
                else
                {
                    res["trxid"] = refund.Id;
                    res["fintime"] = refund.Time.ToString("yyyyMMddHHmmss");
                }
            }
            else
            {
                res["retcode"] = "FAIL";
                res["retmsg"] = "不支持的接口";
            }
            res["sign"] = Sign(res);
            Write(context, JsonConvert.SerializeObject(res), "application/json");
        }

        static string Sign(Dictionary<string, string> fields)
        {
            var signed = new Dictionary<string, string>(fields);
            signed["key"] = ConfigurationManager.AppSettings["SPRS_KEY"];
            return Md5(Join(signed, "sign")).ToUpper();
        }
    }
}
