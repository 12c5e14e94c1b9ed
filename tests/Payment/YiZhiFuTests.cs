using System.Linq;
using System.Xml.Linq;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // YZF (BestPay) through SelriToV2.asmx, against its stand-in stubs/Channels/YiZhiFu.cs; the buyer pays orderNo,
    // which is the sale's CRC.
    public class YiZhiFuTests
    {
        [Fact]
        public void ABarcodeSaleIsSettledAndRefunded()
        {
            string crc = Unique("C"), outid = Unique("Y");
            BuyerPays("YZF", crc);
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("YZF", crc), "<OutID>" + outid + "</OutID><DynamicID>5100000000000001</DynamicID><TotalFee>9</TotalFee><Subject>test</Subject>")), "Status"));
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header("YZF"), "<OutID>" + outid + "</OutID>")), "Status"));

            string refund = Unique("R");
            Ok(Call("Refund", Header("YZF"), RefundParam(refund, outid, 9)));
            XElement found = Ok(Call("Search", Header("YZF"), "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            // Single fails the test unless exactly one Search row carries this RefundOutID.
            Assert.Equal("30", Field(Soap.Find(found, "OrderResults").Elements().Single(r => Field(r, "RefundOutID") == refund), "Status"));

            Assert.Equal("112", Code(Call("Refund", Header("YZF"), RefundParam(Unique("R"), Unique("NONE"), 1))));
        }
    }
}
