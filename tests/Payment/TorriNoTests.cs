using System.Threading;
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // DJ_WX (DJ_ALI differs only in its name) through SelriToV2.asmx, against the stand-in stubs/Channels/TorriNo.cs
    // (pay.ashx channel "DJ"; the buyer pays the OutID). An unpaid barcode sale is queried (5 s in) and confirmed.
    public class TorriNoTests
    {
        static XElement Dj(string op, string param)
        {
            // Every call gets a fresh DJ_WX header and so a new CRC.
            return Call(op, Header("DJ_WX"), param);
        }

        [Fact]
        public void QrOrderAndBarcodeSaleArePaidOnceTheBuyerPaysThenRefunded()
        {
            string qr = Unique("D");
            Ok(Dj("PreCreate", "<OutID>" + qr + "</OutID><TotalFee>7</TotalFee><Subject>test</Subject>"));
            XElement unpaid = Dj("OrderQuery", "<OutID>" + qr + "</OutID>");
            Assert.Equal("701", Code(unpaid));
            Assert.Equal("0", Field(unpaid, "Alert"));
            Assert.StartsWith("PAID", BuyerPays("DJ", qr));
            Assert.Equal("30", Field(Ok(Dj("OrderQuery", "<OutID>" + qr + "</OutID>")), "Status"));

            string sale = Unique("D");
            // The 2 s delay makes CreateAndPay wait on an unpaid sale before the payment lands.
            var buyer = new Thread(() => { Thread.Sleep(2000); BuyerPays("DJ", sale); });
            buyer.Start();
            Assert.Equal("30", Field(Ok(Dj("CreateAndPay", "<OutID>" + sale + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>4</TotalFee><Subject>test</Subject>")), "Status"));
            buyer.Join();

            string refund = Unique("R");
            Ok(Dj("Refund", RefundParam(refund, sale, 4)));
            XElement found = Ok(Dj("RefundQuery", "<RefundOutID>" + refund + "</RefundOutID>"));
            Assert.Equal("30", Field(found, "Status"));
            // RefundQuery echoes the RefundOutID it was asked for, along with status 30.
            Assert.Equal(refund, Field(found, "RefundOutID"));

            string refused = Unique("R");
            XElement over = Dj("Refund", RefundParam(refused, qr, 8));
            Assert.Equal("702", Code(over));
            Assert.Equal("接口执行时异常:退款通信异常:退款金额超过可退金额", Field(over, "ErrorMSG"));
            // RefundQuery for the refused refund's id answers 701 rather than returning a refund.
            Assert.Equal("701", Code(Dj("RefundQuery", "<RefundOutID>" + refused + "</RefundOutID>")));
        }
    }
}
