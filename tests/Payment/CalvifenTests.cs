/*
 * Takes CALVIFEN through a QR order that stays unpaid until the buyer pays and a barcode sale paid
 * in advance. It then tries a refund above the sale amount and a valid partial refund. A final
 * search finds that refund at status 30.
 */
using System.Linq;
using System.Xml.Linq;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // CALVIFEN through SelriToV2.asmx, against its stand-in stubs/Channels/Calvifen.cs; the buyer pays orderSn (the
    // order number left-padded with '0' to 20 characters).
    public class CalvifenTests
    {
        static XElement Sale(string op, string param)
        {
            return Call(op, Header("CALVIFEN"), param);
        }

        [Fact]
        public void QrAndBarcodeSalesAreSettledAndRefunded()
        {
            string qr = Field(Ok(Sale("PreCreate", "<TotalFee>5</TotalFee><Subject>test</Subject>")), "OutID");
            XElement unpaid = Sale("OrderQuery", "<OutID>" + qr + "</OutID>");
            // While unpaid, the query fails with code 701 and Alert 3.
            Assert.Equal("701", Code(unpaid));
            Assert.Equal("3", Field(unpaid, "Alert"));
            BuyerPays("CALVIFEN", qr);
            Assert.Equal("30", Field(Ok(Sale("OrderQuery", "<OutID>" + qr + "</OutID>")), "Status"));

            // Padded with '0' to 20 characters up front, so the OutID and the orderSn the buyer
            // pays are the same string.
            string outid = Unique("B").PadLeft(20, '0');
            BuyerPays("CALVIFEN", outid);
            XElement sale = Ok(Sale("CreateAndPay", "<OutID>" + outid + "</OutID><DynamicID>280000000000000001</DynamicID><TotalFee>6</TotalFee><Subject>test</Subject>"));
            Assert.Equal("30", Field(sale, "Status"));

            string original = "<OutID>" + outid + "</OutID><OriginalTXDate>" + Today + "</OriginalTXDate>";
            // A refund of 9 against a sale of 6 is refused with code 701; a refund of 4 then fits.
            XElement tooMuch = Sale("Refund", "<RefundOutID>" + Unique("R") + "</RefundOutID><RefundAmount>9</RefundAmount>" + original);
            Assert.Equal("701", Code(tooMuch));
            Assert.Equal("接口执行时异常:退款异常:退款金额错误", Field(tooMuch, "ErrorMSG"));
            string refund = Unique("R");
            Ok(Sale("Refund", "<RefundOutID>" + refund + "</RefundOutID><RefundAmount>4</RefundAmount>" + original));
            XElement found = Ok(Sale("Search", "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            Assert.Equal("30", Field(Soap.Find(found, "OrderResults").Elements().Single(r => Field(r, "RefundOutID") == refund), "Status"));
        }
    }
}
