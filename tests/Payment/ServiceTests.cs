using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // The payment web service as a till calls it (SOAP to SelriToV2.asmx, JSON to cros_svc.aspx),
    // with the WeChat Pay stand-in (stubs/WxPay) in place of WeChat's servers.
    public class ServiceTests
    {
        /// <summary>
        /// This must match the key the service checks for this merchant, or every message built by
        /// Signed is rejected.
        /// </summary>
        const string PartnerKey = "wxstubkey0123456789abcdefABCDEF0";
        /// <summary>
        /// Falls back to a local port when WXPAY_URL is not set.
        /// </summary>
        static readonly string WxPay = Environment.GetEnvironmentVariable("WXPAY_URL") ?? "http://127.0.0.1:8109/";

        static string PreCreate(string fee = "1")
        {
            // Returns the OutID of a new unpaid QR order for fee, which tests then pay or query.
            return (string)Soap.Find(Ok(Call("PreCreate", Header(), "<TotalFee>" + fee + "</TotalFee><Subject>test</Subject>")), "OutID");
        }

        static string BuyerPays(string outid)
        {
            using (var client = new WebClient())
            {
                return client.UploadString(WxPay + "pay.ashx?out_trade_no=" + outid, "");
            }
        }

        // The order's status once paid, else what the channel answers (NOTPAY).
        static string Status(string outid)
        {
            XElement result = Call("OrderQuery", Header(), "<OutID>" + outid + "</OutID>");
            // ErrorCode 0 means the order is paid, and its Status is returned; any other code
            // yields Alert instead. One string therefore covers both states, e.g. NOTPAY and then
            // 30.
            return Code(result) == "0" ? (string)Soap.Find(result, "Status") : (string)Soap.Find(result, "Alert");
        }

        static string StoredStatus(string outid)
        {
            using (var ds = Db.Corelib("selrito"))
            {
                // Reads the SA row's STATUS directly rather than through the service, so the
                // notify test can see whether a message changed the stored order.
                return ds.GetStringValue("select STATUS from EB_ORDER_WX where TXTYPE = 'SA' and OUT_TRADE_NO = ?", new List<Corelib.dsParams> { new Corelib.dsParams("", outid) });
            }
        }

        static string Signed(Dictionary<string, string> fields)
        {
            // Builds the sign text: fields sorted by key in ordinal order, joined as key=value
            // with &, then &key= and the partner key. For example, {b=2, a=1} gives a=1&b=2&key=
            // followed by the key. Any sign field already in the dictionary would be included too,
            // so callers remove it before signing again.
            string text = string.Join("&", fields.OrderBy(f => f.Key, StringComparer.Ordinal).Select(f => f.Key + "=" + f.Value)) + "&key=" + PartnerKey;
            using (var md5 = MD5.Create())
            {
                // Stores the uppercase hex MD5 of the UTF-8 text, with BitConverter's dashes
                // removed, into the caller's own dictionary.
                fields["sign"] = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
            // Each field, sign included, becomes an element whose value is wrapped in CDATA, in
            // the dictionary's enumeration order.
            return "<xml>" + string.Concat(fields.Select(f => "<" + f.Key + "><![CDATA[" + f.Value + "]]></" + f.Key + ">")) + "</xml>";
        }

        [Fact]
        public void PreCreateGivesAQrCodeAndTheBuyersPaymentIsNotified()
        {
            XElement created = Ok(Call("PreCreate", Header(), "<TotalFee>1</TotalFee><Subject>test</Subject>"));
            Assert.StartsWith("weixin://wxpay/bizpayurl?pr=", Field(created, "QRCode"));
            string outid = Field(created, "OutID");
            // Before payment the query fails, so Status returns the channel's NOTPAY alert.
            Assert.Equal("NOTPAY", Status(outid));
            Assert.Contains("SUCCESS", BuyerPays(outid));
            Assert.Equal("30", Status(outid));
        }

        [Fact]
        public void CreateAndPayWhenTheBuyerHasPaid()
        {
            string outid = Unique("P");
            BuyerPays(outid);
            Ok(Call("CreateAndPay", Header(), "<OutID>" + outid + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>3</TotalFee><Subject>test</Subject>"));
            Assert.Equal("30", Status(outid));
        }

        [Fact]
        public void CreateAndPayPollsWhileTheBuyerIsStillPaying()
        {
            string outid = Unique("Q");
            // The buyer pays 3 s after CreateAndPay starts, so the call only succeeds if the
            // service keeps asking the channel until the payment arrives.
            var buyer = new Thread(() => { Thread.Sleep(3000); BuyerPays(outid); });
            buyer.Start();
            Ok(Call("CreateAndPay", Header(), "<OutID>" + outid + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>3</TotalFee><Subject>test</Subject>"));
            buyer.Join();
            Assert.Equal("30", Status(outid));
        }

        [Fact]
        public void RefundAndRefundQueryAndSearch()
        {
            string outid = PreCreate("5");
            BuyerPays(outid);
            string refundid = Unique("R");
            // Refunds 2 of the 5 paid, leaving part of the sale unrefunded.
            XElement refund = Ok(Call("Refund", Header(), RefundParam(refundid, outid, 2)));
            Assert.Equal("SR", (string)Soap.Find(refund, "TXType"));
            // RefundQuery by the till's RefundOutID must return the same RefundTradeNO that Refund
            // returned.
            Assert.Equal((string)Soap.Find(refund, "RefundTradeNO"), (string)Soap.Find(Ok(Call("RefundQuery", Header(), "<RefundOutID>" + refundid + "</RefundOutID>")), "RefundTradeNO"));

            XElement found = Ok(Call("Search", Header(), "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            // Search over today for this OutID finds the sale and its refund: two rows.
            Assert.Equal("2", (string)Soap.Find(found, "RecordCount"));
            Assert.Equal(new[] { "SA", "SR" }, Soap.Find(found, "OrderResults").Elements().Select(r => (string)Soap.Find(r, "TXType")).OrderBy(t => t));
        }

        [Fact]
        public void TestconnectAndGetOutId()
        {
            using (var client = new WebClient())
            {
                // testconnect answers with a time. Allowing a minute either side of the local
                // clock covers skew and slow calls.
                DateTime answered = DateTime.Parse(XElement.Parse(client.UploadString(Web.Payment + "SelriToV2.asmx/testconnect", "")).Value, System.Globalization.CultureInfo.InvariantCulture);
                Assert.InRange(answered, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
            XElement first = Soap.Post(Web.Payment + "SelriToV2.asmx", Soap.Tempuri + "GetOutID", "GetOutID", "<header>" + Header() + "</header>");
            XElement second = Soap.Post(Web.Payment + "SelriToV2.asmx", Soap.Tempuri + "GetOutID", "GetOutID", "<header>" + Header() + "</header>");
            string a = (string)Soap.Find(first, "OutID"), b = (string)Soap.Find(second, "OutID");
            Assert.NotEqual(a, b);
            // Two calls must give different OutIDs, each 1 to 20 characters long.
            Assert.InRange(a.Length, 1, 20);
        }

        [Fact]
        public void CrosSvcAnswersJson()
        {
            string outid = PreCreate();
            BuyerPays(outid);
            // Carries the same header fields as Till.Header, but in JSON, sent in the request form
            // field, with TXDate in yyyyMMddHHmmss form.
            string request = "{\"Header\":{\"MallID\":\"01\",\"StoreCode\":\"10301\",\"TillID\":\"01\",\"CashierNO\":\"TT\",\"CRC\":\"" + Unique("J") + "\",\"Type\":\"WX\",\"AccountMode\":\"0\",\"SellerID\":\"10301\",\"TXDate\":\"" + DateTime.Now.ToString("yyyyMMddHHmmss") + "\"},\"RequestParam\":{\"OutID\":\"" + outid + "\"}}";
            JObject answer = JObject.Parse(Web.PostForm(Web.Payment + "cros_svc.aspx?method=orderquery", new NameValueCollection { { "request", request } }));
            Assert.Equal("0", (string)answer["Header"]["ErrorCode"]);
            Assert.Equal(outid, (string)answer["Result"]["OutID"]);
        }

        [Fact]
        public void PayNotifyUrlConfirmsAPaidOrderWithAValidSign()
        {
            string outid = PreCreate("4");
            var notice = new Dictionary<string, string>
            {
                { "appid", "wxstub0000000001" }, { "mch_id", "1900000109" }, { "nonce_str", "n1" }, { "result_code", "SUCCESS" },
                { "return_code", "SUCCESS" }, { "out_trade_no", outid }, { "transaction_id", Unique("42") }, { "total_fee", "4" },
                { "cash_fee", "4" }, { "openid", "buyer" }, { "time_end", DateTime.Now.ToString("yyyyMMddHHmmss") }
            };
            // The copy is signed over total_fee 4, then total_fee is changed to 1 in the XML, so
            // the sign no longer matches the content. Signing a copy leaves notice without a sign
            // for the valid call below.
            string forged = Signed(new Dictionary<string, string>(notice)).Replace("<total_fee><![CDATA[4]]>", "<total_fee><![CDATA[1]]>");
            Assert.Contains("FAIL", Web.PostText(Web.Payment + "payNotifyUrl.aspx", forged, "text/xml"));
            // The refused notice leaves the stored sale at 10; only the correctly signed one moves
            // it to 30.
            Assert.Equal("10", StoredStatus(outid));
            string answer = Web.PostText(Web.Payment + "payNotifyUrl.aspx", Signed(notice), "text/xml");
            Assert.StartsWith("<xml><return_code><![CDATA[SUCCESS]]>", answer);
            Assert.Equal("30", StoredStatus(outid));
        }

        [Fact]
        public void NativecallPlacesTheOrderOfTheProduct()
        {
            string outid = PreCreate();
            // product_id carries the OutID of the QR order the buyer scanned.
            var call = new Dictionary<string, string> { { "appid", "wxstub0000000001" }, { "mch_id", "1900000109" }, { "nonce_str", "n2" }, { "openid", "buyer" }, { "is_subscribe", "N" }, { "product_id", outid } };
            XElement answer = XElement.Parse(Web.PostText(Web.Payment + "nativecall.aspx", Signed(call), "text/xml"));
            Assert.Equal("SUCCESS", (string)answer.Element("result_code"));
            Assert.False(string.IsNullOrEmpty((string)answer.Element("prepay_id")));
            // Signed added sign to call, so it is removed here and the next signature is computed
            // without it.
            call.Remove("sign");
            call["product_id"] = "NO-SUCH-ORDER";
            // An unknown product_id is answered with return_code FAIL even though the message is
            // correctly signed.
            Assert.Equal("FAIL", (string)XElement.Parse(Web.PostText(Web.Payment + "nativecall.aspx", Signed(call), "text/xml")).Element("return_code"));
        }

        [Fact]
        public void AccountModeOneReadsTheSellersRowBySellerId()
        {
            // Swaps AccountMode 0 with SellerID 10301 for AccountMode 1 with seller WXSTUB.
            // Replace does nothing if Header's text stops matching, and the test would then run in
            // mode 0.
            string header = Header().Replace("<AccountMode>0</AccountMode><SellerID>10301</SellerID>", "<AccountMode>1</AccountMode><SellerID>WXSTUB</SellerID>");
            string outid = Field(Ok(Call("PreCreate", header, "<TotalFee>1</TotalFee><Subject>test</Subject>")), "OutID");
            BuyerPays(outid);
            Assert.Equal("30", Status(outid));
        }

        [Fact]
        public void ACrcWithABackslashIsStoredAsSent()
        {
            // A backslash is appended to a unique CRC, and the stored CRC must equal the sent text
            // exactly.
            string crc = Unique("B") + "\\";
            string outid = Field(Ok(Call("PreCreate", Header(crc: crc), "<TotalFee>1</TotalFee><Subject>test</Subject>")), "OutID");
            using (var ds = Db.Corelib("selrito"))
            {
                Assert.Equal(crc, ds.GetStringValue("select CRC from EB_ORDER_WX where TXTYPE = 'SA' and OUT_TRADE_NO = ?", new List<Corelib.dsParams> { new Corelib.dsParams("", outid) }));
            }
        }

        [Fact]
        public void TheFlowRefusesWhatItMust()
        {
            string crc = Unique("D");
            Ok(Call("PreCreate", Header(crc: crc), "<TotalFee>1</TotalFee><Subject>test</Subject>"));
            // A second PreCreate with a CRC that has already been used is refused with 301.
            Assert.Equal("301", Code(Call("PreCreate", Header(crc: crc), "<TotalFee>1</TotalFee><Subject>test</Subject>")));

            string outid = PreCreate("1");
            BuyerPays(outid);
            // Querying the paid order of 1 with TotalFee 2 gives 606.
            Assert.Equal("606", Code(Call("OrderQuery", Header(), "<OutID>" + outid + "</OutID><TotalFee>2</TotalFee>")));

            // Refunding an OutID that has no sale gives 112.
            Assert.Equal("112", Code(Call("Refund", Header(), RefundParam(Unique("R"), Unique("NONE"), 1))));

            // CreateAndPay with the OutID of an existing paid order gives 601.
            Assert.Equal("601", Code(Call("CreateAndPay", Header(), "<OutID>" + outid + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>1</TotalFee><Subject>test</Subject>")));

            // The unknown Type XX is answered with 100 and a payment-type error message.
            XElement unknown = Call("OrderQuery", Header("XX"), "<OutID>x</OutID>");
            Assert.Equal("100", Code(unknown));
            Assert.Equal("支付类型不正确", (string)Soap.Find(unknown, "ErrorMSG"));
        }
    }
}
