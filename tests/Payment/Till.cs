using System;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Tests.Accessment;
using Xunit;

namespace Tests.Payment
{
    // A till calling the payment web service (SOAP to SelriToV2.asmx), and the buyer paying at a channel's stand-in.
    public static class Till
    {
        public static readonly string Channels = Environment.GetEnvironmentVariable("CHANNELS_URL") ?? "http://127.0.0.1:8110/";

        public static string Today { get { return DateTime.Now.ToString("yyyyMMdd"); } }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        // The request header of store 10301, AccountMode 0; extra is more header elements (e.g. ExtParam).
        public static string Header(string type = "WX", string crc = null, string extra = "")
        {
            return "<MallID>01</MallID><StoreCode>10301</StoreCode><BSStoreCode>10301</BSStoreCode><TillID>01</TillID><CashierNO>TT</CashierNO>"
                + "<CRC>" + (crc ?? Unique("C")) + "</CRC><Type>" + type + "</Type><AccountMode>0</AccountMode><SellerID>10301</SellerID>"
                + "<TXDate>" + DateTime.Now.ToString("yyyyMMddHHmmss") + "</TXDate>" + extra;
        }

        // The RequestParam of a refund of fee (fen) of today's sale outid.
        public static string RefundParam(string refundid, string outid, object fee)
        {
            return "<RefundOutID>" + refundid + "</RefundOutID><OutID>" + outid + "</OutID><RefundAmount>" + fee + "</RefundAmount><OriginalTXDate>" + Today + "</OriginalTXDate>";
        }

        public static XElement Call(string op, string header, string param)
        {
            return Soap.Result(Soap.Post(Web.Payment + "SelriToV2.asmx", Soap.Tempuri + op, op,
                "<Request><Header>" + header + "</Header><RequestParam>" + param + "</RequestParam></Request>"));
        }

        public static string Code(XElement result)
        {
            return (string)Soap.Find(result, "ErrorCode");
        }

        public static string Field(XElement result, string name)
        {
            return (string)Soap.Find(result, name);
        }

        public static XElement Ok(XElement result)
        {
            Assert.True(Code(result) == "0", result.ToString());
            return result;
        }

        // The order query while a sale waits for the buyer: asked again (for up to 10 s) until its Alert is the waiting state,
        // as the sale may not have reached the channel yet.
        public static XElement QueryWhileWaiting(string type, string outid, string alert)
        {
            XElement answer = null;
            for (int i = 0; i < 20 && (answer == null || Field(answer, "Alert") != alert); i++)
            {
                Thread.Sleep(500);
                answer = Call("OrderQuery", Header(type), "<OutID>" + outid + "</OutID>");
            }
            return answer;
        }

        // The buyer pays the order of that number at the channels' stand-in (stubs/Channels).
        public static string BuyerPays(string channel, string order)
        {
            using (var client = new WebClient())
            {
                return client.DownloadString(Channels + "pay.ashx?channel=" + Uri.EscapeDataString(channel) + "&order=" + Uri.EscapeDataString(order));
            }
        }
    }
}
