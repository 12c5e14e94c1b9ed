/*
 * Covers two Types on one gateway. With MJ20, a barcode sale waits inside CreateAndPay until the
 * buyer pays the sale's CRC. With MJ20Q, a voucher can be redeemed only after the buyer has paid
 * its code, and only once. Each flow ends with a refund, and Stored then checks that Search holds
 * exactly the sale and the refund, both at status 30.
 */
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // MJ20 and MJ20Q (one TOP gateway) through SelriToV2.asmx, against the stand-in stubs/Channels/MiaoJie.cs
    // (pay.ashx channel "MJ20"): the buyer pays a sale's CRC, or buys a voucher by paying its short code.
    public class MiaoJieTests
    {
        static void Stored(string type, string outid)
        {
            XElement found = Ok(Call("Search", Header(type), "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            // The TXType and Status pairs are sorted, so the assertion holds whatever order Search
            // returns rows in. Any third row, such as a second stored refund, fails it.
            Assert.Equal(new[] { "SA 30", "SR 30" }, Soap.Find(found, "OrderResults").Elements().Select(r => Field(r, "TXType") + " " + Field(r, "Status")).OrderBy(s => s));
        }

        static XElement Refund(string type, string outid, string fee)
        {
            // Each refund gets a fresh RefundOutID, so repeated calls differ only in outid and
            // fee.
            return Call("Refund", Header(type), RefundParam(Unique("R"), outid, fee));
        }

        [Fact]
        public void Mj20SaleIsPaidOnceTheBuyerPaysThenRefunded()
        {
            string crc = Unique("C"), outid = Unique("M");
            // The buyer pays 2 s after starting, so CreateAndPay on this thread must still be
            // waiting on the channel when the payment arrives. Join keeps the buyer's call inside
            // the test.
            var buyer = new Thread(() => { Thread.Sleep(2000); BuyerPays("MJ20", crc); });
            buyer.Start();
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("MJ20", crc), "<OutID>" + outid + "</OutID><DynamicID>280000000000000001</DynamicID><TotalFee>6</TotalFee><Subject>test</Subject>")), "Status"));
            buyer.Join();
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header("MJ20"), "<OutID>" + outid + "</OutID>")), "Status"));

            Assert.Equal("6", Field(Ok(Refund("MJ20", outid, "6")), "TotalFee"));
            Stored("MJ20", outid);

            // A second full refund of the same 6 is refused with 1202, after Stored has seen
            // exactly one SR row.
            XElement again = Refund("MJ20", outid, "6");
            Assert.Equal("1202", Code(again));
            Assert.StartsWith("接口执行时异常:退款通信异常:", Field(again, "ErrorMSG"));
        }

        [Fact]
        public void Mj20qRedeemsAVoucherOnceTheBuyerHasItThenRefunds()
        {
            string voucher = Unique("V"), outid = Unique("Q");
            string redeem = "<DynamicID>" + voucher + "</DynamicID><TotalFee>0</TotalFee><Subject>test</Subject>";
            // Before the buyer holds the voucher, redeeming it fails with 1202.
            Assert.Equal("1202", Code(Call("CreateAndPay", Header("MJ20Q"), "<OutID>" + Unique("Q") + "</OutID>" + redeem)));
            Assert.StartsWith("PAID", BuyerPays("MJ20", voucher));
            XElement sale = Ok(Call("CreateAndPay", Header("MJ20Q"), "<OutID>" + outid + "</OutID>" + redeem));
            Assert.Equal("30", Field(sale, "Status"));
            // TotalFee 0 is sent, yet the sale comes back at 5, the amount that ExtResult also
            // reports.
            Assert.Equal("5", Field(sale, "TotalFee"));
            Assert.Contains("{\"Channel\":\"CH\",\"Fee\":\"5\"", Field(sale, "ExtResult"));

            // A fresh OutID with the same voucher is still refused, so the once-only check follows
            // the voucher rather than the OutID.
            XElement twice = Call("CreateAndPay", Header("MJ20Q"), "<OutID>" + Unique("Q") + "</OutID>" + redeem);
            Assert.Equal("1201", Code(twice));
            Assert.Equal("接口执行时异常:支付订单异常:本兑换券已经核对过了", Field(twice, "ErrorMSG"));

            Assert.Equal("5", Field(Ok(Refund("MJ20Q", outid, "5")), "TotalFee"));
            Stored("MJ20Q", outid);
        }
    }
}
