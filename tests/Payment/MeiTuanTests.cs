/*
 * Settles an MT barcode sale of 8 that the buyer paid beforehand and refunds it in full. A search
 * then finds both its rows, and the test checks the error for an order that does not exist.
 */
using System.Linq;
using System.Xml.Linq;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // MT (MeiTuan) through SelriToV2.asmx, against its stand-in stubs/Channels/MeiTuan.cs; the buyer pays outno.
    // A barcode sale is confirmed only by the order query that follows it (about 5 s).
    public class MeiTuanTests
    {
        static XElement Sale(string op, string param)
        {
            return Call(op, Header("MT"), param);
        }

        [Fact]
        public void ABarcodeSaleIsSettledAndRefunded()
        {
            string outid = Unique("M");
            BuyerPays("MT", outid);
            Assert.Equal("30", Field(Ok(Sale("CreateAndPay", "<OutID>" + outid + "</OutID><DynamicID>6200000000000001</DynamicID><TotalFee>8</TotalFee><Subject>test</Subject>")), "Status"));

            string refund = Unique("R");
            XElement refunded = Ok(Sale("Refund", RefundParam(refund, outid, 8)));
            Assert.Equal(refund, Field(refunded, "RefundOutID"));
            XElement found = Ok(Sale("Search", "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            // Sorting the flattened "TXType Status" strings makes the check independent of the
            // order the search returns its rows in; both rows are expected at status 30.
            Assert.Equal(new[] { "SA 30", "SR 30" }, Soap.Find(found, "OrderResults").Elements().Select(r => Field(r, "TXType") + " " + Field(r, "Status")).OrderBy(s => s));

            // An OutID that was never used gives code 901.
            XElement unknown = Sale("OrderQuery", "<OutID>" + Unique("NONE") + "</OutID>");
            Assert.Equal("901", Code(unknown));
            Assert.Equal("接口执行时异常:支付订单异常:订单不存在", Field(unknown, "ErrorMSG"));
        }
    }
}
