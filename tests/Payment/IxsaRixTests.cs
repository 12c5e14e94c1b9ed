/*
 * One theory runs each SYRINIX type through a QR order, a prepaid barcode sale, a rejected and an
 * accepted refund, and a search. Only the code of an unpaid QR query differs by type, and it is
 * passed in as unpaid.
 */
using System.Linq;
using System.Xml.Linq;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // SYRINIX_WX, _ZFB and _BDQB (IxsaRix pospay) through SelriToV2.asmx, against their stand-in
    // stubs/Channels/IxsaRix.cs; the buyer pays the order_no at the end of the QR code, or the buyer's code of a barcode sale.
    public class IxsaRixTests
    {
        [Theory]
        [InlineData("SYRINIX_WX", "1702")]
        [InlineData("SYRINIX_ZFB", "1701")]
        [InlineData("SYRINIX_BDQB", "1702")]
        public void AQrOrderAndABarcodeSaleArePaidAndRefunded(string type, string unpaid)
        {
            XElement qr = Ok(Call("PreCreate", Header(type), "<TotalFee>5</TotalFee><Subject>test</Subject>"));
            string query = "<OutID>" + Field(qr, "OutID") + "</OutID>";
            Assert.Equal(unpaid, Code(Call("OrderQuery", Header(type), query)));
            // The order_no the buyer pays is the text after the last '=' of the returned QR code.
            BuyerPays(type, Field(qr, "QRCode").Split('=').Last());
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header(type), query)), "Status"));

            // The buyer's code is also used as the DynamicID, and it is paid before the sale is
            // made.
            string outid = Unique("S"), code = Unique("13");
            BuyerPays(type, code);
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header(type), "<OutID>" + outid + "</OutID><DynamicID>" + code + "</DynamicID><TotalFee>3</TotalFee><Subject>test</Subject>")), "Status"));

            // A refund of 4 against a sale of 3 fails with 1702 for every type; a refund of 2 then
            // succeeds.
            XElement tooMuch = Call("Refund", Header(type), RefundParam(Unique("R"), outid, 4));
            Assert.Equal("1702", Code(tooMuch));
            Assert.StartsWith("接口执行时异常:退款通信异常:", Field(tooMuch, "ErrorMSG"));
            Ok(Call("Refund", Header(type), RefundParam(Unique("R"), outid, 2)));
            XElement found = Ok(Call("Search", Header(type), "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            // Each result row is flattened to "TXType Status TotalFee", so "SR 30 2" is the refund
            // of 2 at status 30.
            Assert.Contains("SR 30 2", Soap.Find(found, "OrderResults").Elements().Select(r => Field(r, "TXType") + " " + Field(r, "Status") + " " + Field(r, "TotalFee")));
        }
    }
}
