/*
 * Runs BAIDU QR and barcode sales through payment, a rejected over-refund, a partial refund, and a
 * search that finds that refund settled. It then checks that the channel's stop switch turns
 * requests away.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SelriTo;
using SelriTo.common;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // BAIDU (Baifubao) through SelriToV2.asmx, against its stand-in stubs/Channels/Baidu.cs; the buyer pays order_no.
    public class BaiduTests
    {
        static XElement Sale(string op, string param)
        {
            return Call(op, Header("BAIDU"), param);
        }

        [Fact]
        public void QrAndBarcodeSalesAreSettledAndRefunded()
        {
            string qr = Field(Ok(Sale("PreCreate", "<TotalFee>5</TotalFee><Subject>test</Subject>")), "OutID");
            // Before the buyer pays, the query returns code 801 instead of success.
            Assert.Equal("801", Code(Sale("OrderQuery", "<OutID>" + qr + "</OutID>")));
            BuyerPays("BAIDU", qr);
            Assert.Equal("30", Field(Ok(Sale("OrderQuery", "<OutID>" + qr + "</OutID>")), "Status"));

            string outid = Unique("B");
            BuyerPays("BAIDU", outid);
            Assert.Equal("30", Field(Ok(Sale("CreateAndPay", "<OutID>" + outid + "</OutID><DynamicID>310000000000000001</DynamicID><TotalFee>7</TotalFee><Subject>测试</Subject>")), "Status"));

            string original = "<OutID>" + outid + "</OutID><OriginalTXDate>" + Today + "</OriginalTXDate>";
            // The sale was 7, so a refund of 9 is refused with code 802. Both refunds name the
            // sale and its date, Today.
            XElement tooMuch = Sale("Refund", "<RefundOutID>" + Unique("R") + "</RefundOutID><RefundAmount>9</RefundAmount>" + original);
            Assert.Equal("802", Code(tooMuch));
            Assert.Equal("接口执行时异常:退款通信异常:3退款失败", Field(tooMuch, "ErrorMSG"));
            string refund = Unique("R");
            Ok(Sale("Refund", "<RefundOutID>" + refund + "</RefundOutID><RefundAmount>3</RefundAmount>" + original));
            XElement found = Ok(Sale("Search", "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            // Single picks the one result row for this refund, and the test fails if that row is
            // missing or repeated.
            Assert.Equal("30", Field(Soap.Find(found, "OrderResults").Elements().Single(r => Field(r, "RefundOutID") == refund), "Status"));
        }

        // The stop switch of Flow.checkstop, set for BAIDU in tests/App.config.
        [Fact]
        public void AStoppedChannelIsRefused()
        {
            var header = new ResponseHeader();
            // checkstop writes the error code into the header passed by ref and then throws, so
            // the code can still be read after the exception is caught.
            Exception ex = Assert.ThrowsAny<Exception>(() => Flow.checkstop(new RequestHeader { Type = "BAIDU" }, ref header));
            Assert.Equal("820", header.ErrorCode);
            Assert.Equal("该支付方式已禁止支付操作", ex.Message);
        }
    }
}
