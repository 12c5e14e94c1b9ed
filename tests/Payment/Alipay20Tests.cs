/*
 * Drives one ALI_20 till session end to end. A QR order stays waiting until the buyer pays it, and
 * a barcode sale is paid by the buyer in advance. The session ends with a partial refund, a lookup
 * of that refund, and a refund larger than what is left.
 */
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // ALI_20 as a till calls it (SOAP to SelriToV2.asmx, AccountMode 0), with the OpenAPI gateway stand-in
    // (stubs/Channels/Alipay20.cs, which checks the RSA sign) in place of Alipay's servers.
    public class Alipay20Tests
    {
        [Fact]
        public void QrOrderIsPaidWhenTheBuyerPaysThenSaleRefundAndRefundQuery()
        {
            string outid = Field(Ok(Call("PreCreate", Header("ALI_20"), "<TotalFee>9</TotalFee><Subject>test</Subject>")), "OutID");
            XElement waiting = Call("OrderQuery", Header("ALI_20"), "<OutID>" + outid + "</OutID>");
            Assert.Equal("666", Code(waiting));
            Assert.Equal("WAIT_BUYER_PAY", Field(waiting, "Alert"));
            Assert.StartsWith("PAID", BuyerPays("ALI_20", outid));
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header("ALI_20"), "<OutID>" + outid + "</OutID>")), "Status"));

            string sale = Unique("P");
            // Paying against the sale's OutID before CreateAndPay lets the stub find the sale
            // already paid, so the call returns status 30 straight away.
            BuyerPays("ALI_20", sale);
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("ALI_20"), "<OutID>" + sale + "</OutID><DynamicID>281234567890123456</DynamicID><TotalFee>3</TotalFee><Subject>test</Subject>")), "Status"));

            string refundid = Unique("R");
            Ok(Call("Refund", Header("ALI_20"), RefundParam(refundid, outid, 4)));
            XElement found = Ok(Call("RefundQuery", Header("ALI_20"), "<RefundOutID>" + refundid + "</RefundOutID>"));
            Assert.Equal(refundid, Field(found, "RefundOutID"));
            Assert.Equal("4", Field(found, "TotalFee"));
            // The QR order was 9 and 4 of it is already refunded, so 6 exceeds the remaining 5 and
            // the refund is refused with code 401.
            XElement more = Call("Refund", Header("ALI_20"), RefundParam(Unique("R"), outid, 6));
            Assert.Equal("401", Code(more));
            Assert.Equal("接口执行时异常:退款异常:Business Failed", Field(more, "ErrorMSG"));
        }
    }
}
