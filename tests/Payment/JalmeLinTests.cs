/*
 * Covers FY_WX QR and barcode sales and an FY_CX card sale, each paid by the buyer. All but the
 * FY_WX barcode sale are refunded through Refunded, which checks the reply and the stored refund
 * row. Both types share the EB_ORDER_FY table and use the FY key when the buyer pays.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // FY_WX and FY_CX (SelriTo/src/JalmeLin) through SelriToV2.asmx, against the stand-in stubs/Channels/JalmeLin.asmx.
    // FY_ALI runs the lines of FY_WX but for the payType's name.
    public class JalmeLinTests
    {
        /// <summary>
        /// Refunds the given amount of a sale under a new refund id and expects TXType SR back. It
        /// then looks the row up in EB_ORDER_FY by REFUND_OUT_ID rather than OUT_REQUEST_NO and
        /// expects status 30.
        /// </summary>
        static void Refunded(string type, string sale, string fee)
        {
            string refundid = Unique("R");
            XElement refund = Ok(Call("Refund", Header(type), RefundParam(refundid, sale, fee)));
            Assert.Equal("SR", Field(refund, "TXType"));
            using (var ds = Db.Corelib("selrito"))
            {
                Assert.Equal("30", ds.GetStringValue("select STATUS from EB_ORDER_FY where TXTYPE = 'SR' and REFUND_OUT_ID = ?", new List<Corelib.dsParams> { new Corelib.dsParams("", refundid) }));
            }
        }

        [Fact]
        public void QrOrderAndBarcodeSalePaidByTheBuyerThenRefunded()
        {
            string qr = Field(Ok(Call("PreCreate", Header("FY_WX"), "<TotalFee>5</TotalFee><Subject>test</Subject>")), "OutID");
            XElement unpaid = Call("OrderQuery", Header("FY_WX"), "<OutID>" + qr + "</OutID>");
            // While unpaid, the query fails with code 702 and has -100 in its message.
            Assert.Equal("702", Code(unpaid));
            Assert.Contains("-100", Field(unpaid, "ErrorMSG"));
            Assert.StartsWith("PAID", BuyerPays("FY", qr));
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header("FY_WX"), "<OutID>" + qr + "</OutID>")), "Status"));
            // The QR order of 5 is refunded in full.
            Refunded("FY_WX", qr, "5");

            string sale = Unique("P");
            BuyerPays("FY", sale);
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("FY_WX"), "<OutID>" + sale + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>3</TotalFee><Subject>test</Subject>")), "Status"));

            // A refund of an order that was never made returns code 112.
            Assert.Equal("112", Code(Call("Refund", Header("FY_WX"), RefundParam(Unique("R"), Unique("NONE"), 3))));
        }

        [Fact]
        public void StoredValueCardSalePaidThenRefunded()
        {
            // FY_CX refuses PreCreate with code 130, so it is tested only as a barcode sale.
            Assert.Equal("130", Code(Call("PreCreate", Header("FY_CX"), "<TotalFee>5</TotalFee><Subject>test</Subject>")));
            string sale = Unique("P");
            BuyerPays("FY", sale);
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("FY_CX"), "<OutID>" + sale + "</OutID><DynamicID>8888000011112222</DynamicID><TotalFee>7</TotalFee><Subject>test</Subject>")), "Status"));
            // The card sale of 7 is refunded in full.
            Refunded("FY_CX", sale, "7");
        }
    }
}
