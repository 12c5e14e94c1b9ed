/*
 * Pays a DLB_WX barcode sale while CreateAndPay is in progress. It then checks the order query, a
 * full refund with its stored row, and a refund of an order that never existed.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // DLB_WX (SelriTo/src/DuoLaBao) through SelriToV2.asmx, against its stand-in in stubs/Channels. The buyer pays the
    // sale's CRC (the channel's requestNum). DLB_ZFB runs the same lines.
    public class DuoLaBaoTests
    {
        [Fact]
        public void BarcodeSalePaidWhenTheBuyerPaysThenRefunded()
        {
            string sale = Unique("D"), crc = Unique("C");
            // The buyer pays the crc two seconds after the sale starts, and the same crc goes in
            // the sale's header. CreateAndPay is still expected to return status 30 once the
            // payment lands. Join makes sure the payment thread has finished before the order is
            // queried.
            var buyer = new Thread(() => { Thread.Sleep(2000); BuyerPays("DLB", crc); });
            buyer.Start();
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("DLB_WX", crc), "<OutID>" + sale + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>9</TotalFee><Subject>test</Subject>")), "Status"));
            buyer.Join();
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header("DLB_WX"), "<OutID>" + sale + "</OutID>")), "Status"));

            string refundid = Unique("R");
            // The whole 9 is refunded, and the reply and the stored SR row are both checked.
            XElement refund = Ok(Call("Refund", Header("DLB_WX"), RefundParam(refundid, sale, 9)));
            Assert.Equal("9", Field(refund, "TotalFee"));
            using (var ds = Db.Corelib("selrito"))
            {
                Assert.Equal("30", ds.GetStringValue("select STATUS from EB_ORDER_DLB_WX where TXTYPE = 'SR' and OUT_REQUEST_NO = ?", new List<Corelib.dsParams> { new Corelib.dsParams("", refundid) }));
            }

            // Refunding an order that was never made returns code 112.
            Assert.Equal("112", Code(Call("Refund", Header("DLB_WX"), RefundParam(Unique("R"), Unique("NONE"), 9))));
        }
    }
}
