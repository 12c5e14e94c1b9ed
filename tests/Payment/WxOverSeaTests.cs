using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // WeChat Pay overseas (Type WX_OS) through SelriToV2.asmx, against its stand-in in stubs/Channels.
    public class WxOverSeaTests
    {
        /// <summary>
        /// Appended to each refund's RequestParam here, so both refunds carry an ExtParam with
        /// currency HKD.
        /// </summary>
        const string Currency = "<ExtParam>{\"Currency\":\"HKD\"}</ExtParam>";

        static XElement Query(string outid)
        {
            return Call("OrderQuery", Header("WX_OS"), "<OutID>" + outid + "</OutID>");
        }

        [Fact]
        public void PaidWhenTheBuyerPaysThenPartRefunded()
        {
            string qr = Field(Ok(Call("PreCreate", Header("WX_OS"), "<TotalFee>5</TotalFee><Subject>test</Subject>")), "OutID");
            Assert.Equal("NOTPAY", Field(Query(qr), "Alert"));
            BuyerPays("WX_OS", qr);
            Assert.Equal("30", Field(Ok(Query(qr)), "Status"));

            string sale = Unique("P");
            // Paid before CreateAndPay, so the sale is settled on its first call.
            BuyerPays("WX_OS", sale);
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("WX_OS"), "<OutID>" + sale + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>5</TotalFee><Subject>test</Subject>")), "Status"));

            string refundid = Unique("R");
            XElement refund = Ok(Call("Refund", Header("WX_OS"), RefundParam(refundid, sale, 2) + Currency));
            XElement found = Ok(Call("RefundQuery", Header("WX_OS"), "<RefundOutID>" + refundid + "</RefundOutID>"));
            Assert.Equal(Field(refund, "RefundTradeNO"), Field(found, "RefundTradeNO"));
            Assert.Equal("2", Field(found, "TotalFee"));

            // 4 on top of the 2 already refunded is more than the 5 paid.
            XElement tooMuch = Call("Refund", Header("WX_OS"), RefundParam(Unique("R"), sale, 4) + Currency);
            Assert.Equal("601", Code(tooMuch));
            Assert.StartsWith("接口执行时异常:退款异常:", Field(tooMuch, "ErrorMSG"));
        }
    }
}
