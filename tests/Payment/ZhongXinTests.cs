/*
 * Settles a ZX barcode sale that is paid while CreateAndPay waits on it. It then refunds 2 of the
 * 5, queries that refund back, and sees a further refund of 4 refused with 701.
 */
using System.Threading;
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // ZX (swiftpass) through SelriToV2.asmx, against its stand-in in stubs/Channels.
    public class ZhongXinTests
    {
        [Fact]
        public void BarcodeSalePaidWhenTheBuyerPaysThenPartRefunded()
        {
            string sale = Unique("Z");
            string before = null;
            // The buyer thread first polls until the sale shows USERPAYING, which shows
            // CreateAndPay reached the channel before the payment, and only then pays. before
            // keeps the last Alert it saw.
            var buyer = new Thread(() =>
            {
                before = Field(QueryWhileWaiting("ZX", sale, "USERPAYING"), "Alert");
                BuyerPays("ZX", sale);
            });
            buyer.Start();
            XElement paid = Ok(Call("CreateAndPay", Header("ZX"), "<OutID>" + sale + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>5</TotalFee><Subject>test</Subject>"));
            buyer.Join();
            // Read after Join, so the buyer thread's write is visible. If USERPAYING never
            // appeared during polling, before holds another Alert and the test fails.
            Assert.Equal("USERPAYING", before);
            Assert.Equal("30", Field(paid, "Status"));

            string refundid = Unique("R");
            XElement refund = Ok(Call("Refund", Header("ZX"), RefundParam(refundid, sale, 2)));
            XElement found = Ok(Call("RefundQuery", Header("ZX"), "<RefundOutID>" + refundid + "</RefundOutID>"));
            Assert.Equal(Field(refund, "RefundTradeNO"), Field(found, "RefundTradeNO"));
            Assert.Equal("2", Field(found, "TotalFee"));

            XElement tooMuch = Call("Refund", Header("ZX"), RefundParam(Unique("R"), sale, 4));
            Assert.Equal("701", Code(tooMuch));
            Assert.StartsWith("接口执行时异常:退款异常:", Field(tooMuch, "ErrorMSG"));
        }
    }
}
