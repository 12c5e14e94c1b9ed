// Stand-in for the FY payment server (FY_ALI / FY_WX / FY_CX, SelriTo/src/JalmeLin/ctl.cs): the SOAP 1.1 web
// service JalmeLin.asmx (namespace http://tempuri.org/) answering, as SelriTo/src/JalmeLin/mpay.cs calls them,
// mPay (payType *_Native: a QR order; *_MicroPay, SVC_Use: a barcode or stored-value card sale, unpaid until the buyer
// pays orderNo; *_Refund: refunds totalFee of the order of tradeNo) and CheckPayResult (the order of tradeNo). Each
// returns the text <Result><return_code/><return_desc/>[<QRCode/>][<out_trade_no/>]</Result>, return_code 0 for
// success. Nothing is signed: userID, password and appKey must be the merchant's (FY_User, FY_Password, FY_appKey).
using System.Configuration;
using System.Security;
using System.Web.Services;

namespace Channels
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class JalmeLin : WebService
    {
        [WebMethod]
        public string mPay(string userID, string password, string payType, string payVersion, string txDate, string mallID, string storeCode, string ip, string orderNo,
            string cashierNo, string subject, string totalFee, string authCode, string remark, string tradeNo, string appKey, string timeStamp)
        {
            if (!Merchant(userID, password, appKey)) return Result("-1", "用户名、密码或appKey错误");
            lock (Record.Sync)
            {
                if (payType.EndsWith("_Refund"))
                {
                    Order paid = Record.Find("FY", tradeNo);
                    if (paid == null) return Result("-1", "原交易不存在");
                    Refund refund;
                    string why = Record.AddRefund(paid, orderNo, Fee(totalFee), out refund);
                    if (why != null) return Result("-1", why == "NOTPAID" ? "原交易未支付" : "退款金额超过可退金额");
                    return Result("0", "退款成功", null, refund.Id);
                }
                Order o = Record.Open("FY", orderNo, Fee(totalFee));
                if (payType.EndsWith("_Native")) return Result("0", "下单成功", "https://fy.stub.example/qr/" + o.TradeNo, o.TradeNo);
                return o.Paid ? Result("0", "支付成功", null, o.TradeNo) : Result("-100", "等待用户付款");
            }
        }

        [WebMethod]
        public string CheckPayResult(string userID, string password, string tradeNo, string appKey, string timeStamp)
        {
            if (!Merchant(userID, password, appKey)) return Result("-1", "用户名、密码或appKey错误");
            lock (Record.Sync)
            {
                Order o = Record.Find("FY", tradeNo);
                if (o == null) return Result("-1", "交易不存在");
                return o.Paid ? Result("0", "支付成功") : Result("-100", "等待用户付款");
            }
        }

        /// <summary>totalFee is in fen; -1 where it is no amount.</summary>
        static long Fee(string totalFee)
        {
            long fen;
            return long.TryParse(totalFee, out fen) ? fen : -1;
        }

        static bool Merchant(string userID, string password, string appKey)
        {
            return userID == ConfigurationManager.AppSettings["FY_User"] && password == ConfigurationManager.AppSettings["FY_Password"] && appKey == ConfigurationManager.AppSettings["FY_appKey"];
        }

        static string Result(string code, string desc, string qrCode = null, string outTradeNo = null)
        {
            return "<Result><return_code>" + code + "</return_code><return_desc>" + SecurityElement.Escape(desc) + "</return_desc>"
                + (qrCode == null ? "" : "<QRCode>" + SecurityElement.Escape(qrCode) + "</QRCode>")
                + (outTradeNo == null ? "" : "<out_trade_no>" + outTradeNo + "</out_trade_no>") + "</Result>";
        }
    }
}
