using System.Collections.Generic;
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // SPRS_WX (SelriTo/src/MelleTec) through SelriToV2.asmx, against its stand-in in stubs/Channels, which signs its
    // replies with the merchant key. The buyer pays the OutID (the channel's reqsn). SPRS_ZFB runs the same lines.
    public class MelleTecTests
    {
        [Fact]
        public void QrOrderPaidByTheBuyerThenRefunded()
        {
            // PreCreate's OutID is the number the buyer later pays. Ok fails the test unless
            // ErrorCode is 0.
            string sale = Field(Ok(Call("PreCreate", Header("SPRS_WX"), "<TotalFee>6</TotalFee><Subject>test</Subject>")), "OutID");
            XElement unpaid = Call("OrderQuery", Header("SPRS_WX"), "<OutID>" + sale + "</OutID>");
            Assert.Equal("1901", Code(unpaid));
            Assert.StartsWith("订单状态为：2008", Field(unpaid, "Alert"));
            Assert.StartsWith("PAID", BuyerPays("SPRS", sale));
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header("SPRS_WX"), "<OutID>" + sale + "</OutID>")), "Status"));

            // A refund of 7 against a sale of 6 must be refused before the exact refund is made.
            XElement tooMuch = Call("Refund", Header("SPRS_WX"), RefundParam(Unique("R"), sale, 7));
            Assert.Equal("1901", Code(tooMuch));
            Assert.StartsWith("接口执行时异常:退款异常:订单状态为：3999", Field(tooMuch, "ErrorMSG"));

            string refundid = Unique("R");
            Assert.Equal("SR", Field(Ok(Call("Refund", Header("SPRS_WX"), RefundParam(refundid, sale, 6))), "TXType"));
            using (var ds = Db.Corelib("selrito"))
            {
                // The refund row is looked up by the refund's own OUT_REQUEST_NO, not by the
                // sale's OutID, and the id is passed as a bound parameter.
                Assert.Equal("30", ds.GetStringValue("select STATUS from EB_ORDER_SPRS_WX where TXTYPE = 'SR' and OUT_REQUEST_NO = ?", new List<Corelib.dsParams> { new Corelib.dsParams("", refundid) }));
            }
        }
    }
}
