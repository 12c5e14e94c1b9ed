using System.Collections.Generic;
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // HM_ZFB and HM_WX as a till calls them (SOAP to SelriToV2.asmx, AccountMode 0), with the fshows stand-in
    // (stubs/Channels/ZalveFen.cs, which checks the RSA sign) in place of fshows' servers. The two Types differ in
    // their pay methods and reply casing, and share query and refund.
    public class ZalveFenTests
    {
        [Fact]
        public void QrOrdersArePaidWhenTheBuyerPaysThenSalesAndARefund()
        {
            string outid = null;
            foreach (string type in new[] { "HM_ZFB", "HM_WX" })
            {
                outid = Field(Ok(Call("PreCreate", Header(type), "<TotalFee>5</TotalFee><Subject>test</Subject>")), "OutID");
                Assert.Equal("666", Code(Call("OrderQuery", Header(type), "<OutID>" + outid + "</OutID>")));
                Assert.StartsWith("PAID", BuyerPays("HM", outid));
                Assert.Equal("30", Field(Ok(Call("OrderQuery", Header(type), "<OutID>" + outid + "</OutID>")), "Status"));

                string sale = Unique("P");
                BuyerPays("HM", sale);
                Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header(type), "<OutID>" + sale + "</OutID><DynamicID>281234567890123456</DynamicID><TotalFee>3</TotalFee><Subject>test</Subject>")), "Status"));
            }

            // HM refunds the whole order (no amount is sent), so a second refund is more than was paid.
            string refundid = Unique("R");
            Ok(Call("Refund", Header("HM_WX"), RefundParam(refundid, outid, 5)));
            using (var ds = Db.Corelib("selrito"))
            {
                Assert.Equal("5/30", ds.GetStringValue("select AMOUNT || '/' || STATUS from EB_ORDER_HM_WX where TXTYPE = 'SR' and OUT_REQUEST_NO = ?", new List<Corelib.dsParams> { new Corelib.dsParams("", refundid) }));
            }
            XElement more = Call("Refund", Header("HM_WX"), RefundParam(Unique("R"), outid, 5));
            Assert.Equal("1801", Code(more));
            Assert.Equal("接口执行时异常:退款异常:REFUND_AMOUNT_EXCEED 退款金额超过可退金额", Field(more, "ErrorMSG"));
        }
    }
}
