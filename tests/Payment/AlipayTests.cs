/*
 * Covers the ALI and ALI_OS channels from PreCreate or CreateAndPay through payment, refund and
 * refund limits. It checks both the SOAP replies and the refund rows stored in the selrito
 * database. ALI_OS requests carry the HKD currency ExtParam. Its barcode sale runs on a second
 * thread, so the test can query and pay while the sale is still pending.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // ALI and ALI_OS as a till calls them (SOAP to SelriToV2.asmx, AccountMode 0), with the Alipay gateway stand-in
    // (stubs/Channels/Alipay.cs) in place of Alipay's servers.
    public class AlipayTests
    {
        /// <summary>
        /// Appended to every ALI_OS request so that the oversea channel receives a currency.
        /// </summary>
        const string Hkd = "<ExtParam>{\"Currency\":\"HKD\"}</ExtParam>";

        static string Sale(string outid, int fee)
        {
            return "<OutID>" + outid + "</OutID><DynamicID>281234567890123456</DynamicID><TotalFee>" + fee + "</TotalFee><Subject>test</Subject>";
        }

        /// <summary>
        /// Reads the stored refund row (TXTYPE 'SR') for a refund id as fee and status joined by
        /// '/'. For example, a refund of 2 at status 30 reads as "2/30". When no row matches, it
        /// returns whatever GetStringValue gives. The table name is joined into the SQL, so callers
        /// pass literal names.
        /// </summary>
        static string StoredRefund(string table, string refundid)
        {
            using (var ds = Db.Corelib("selrito"))
            {
                return ds.GetStringValue("select TOTAL_FEE || '/' || STATUS from " + table + " where TXTYPE = 'SR' and OUT_REQUEST_NO = ?", new List<Corelib.dsParams> { new Corelib.dsParams("", refundid) });
            }
        }

        [Fact]
        public void AliQrOrderIsPaidWhenTheBuyerPaysThenSaleAndRefunds()
        {
            string outid = Field(Ok(Call("PreCreate", Header("ALI"), "<TotalFee>5</TotalFee><Subject>test</Subject>")), "OutID");
            Assert.Equal("WAIT_BUYER_PAY", Field(Call("OrderQuery", Header("ALI"), "<OutID>" + outid + "</OutID>"), "Alert"));
            Assert.StartsWith("PAID", BuyerPays("ALI", outid));
            Assert.Equal("30", Field(Ok(Call("OrderQuery", Header("ALI"), "<OutID>" + outid + "</OutID>")), "Status"));

            string sale = Unique("P");
            BuyerPays("ALI", sale);
            Assert.Equal("30", Field(Ok(Call("CreateAndPay", Header("ALI"), Sale(sale, 3))), "Status"));

            string refundid = Unique("R");
            Ok(Call("Refund", Header("ALI"), RefundParam(refundid, outid, 2)));
            Assert.Equal("2/30", StoredRefund("EB_ORDER_ALI", refundid));
            // The order was 5 and 2 of it is refunded, so 4 exceeds the remaining 3 and is refused
            // with code 401.
            XElement more = Call("Refund", Header("ALI"), RefundParam(Unique("R"), outid, 4));
            Assert.Equal("401", Code(more));
            Assert.Equal("接口执行时异常:退款异常:REFUND_AMT_RESTRICTION", Field(more, "ErrorMSG"));
        }

        [Fact]
        public void AliOsSaleIsPaidWhenTheBuyerPaysThenRefundAndRefundQuery()
        {
            string sale = Unique("P");
            XElement paid = null;
            // The call is started on its own thread because the sale stays pending until the buyer
            // pays. paid is read only after Join, which also makes the thread's write to it
            // visible here.
            var till = new Thread(() => paid = Call("CreateAndPay", Header("ALI_OS"), Sale(sale, 5) + Hkd));
            till.Start();
            // Waits for the order to report WAIT_BUYER_PAY, so that payment happens only once the
            // sale is known to be waiting.
            XElement waiting = QueryWhileWaiting("ALI_OS", sale, "WAIT_BUYER_PAY");
            Assert.Equal("666", Code(waiting));
            Assert.Equal("WAIT_BUYER_PAY", Field(waiting, "Alert"));
            Assert.StartsWith("PAID", BuyerPays("ALI_OS", sale));
            till.Join();
            Assert.Equal("30", Field(Ok(paid), "Status"));
            Assert.Equal("ALIPAY", Field(Ok(Call("OrderQuery", Header("ALI_OS"), "<OutID>" + sale + "</OutID>")), "ExtResult"));

            string refundid = Unique("R");
            Ok(Call("Refund", Header("ALI_OS"), RefundParam(refundid, sale, 2) + Hkd));
            Assert.Equal("2/30", StoredRefund("EB_ORDER_ALI_OVERSEA", refundid));
            // For ALI_OS, RefundQuery is given the refund amount and the currency along with the
            // refund id.
            XElement found = Ok(Call("RefundQuery", Header("ALI_OS"), "<RefundOutID>" + refundid + "</RefundOutID><RefundAmount>2</RefundAmount>" + Hkd));
            Assert.Equal(refundid, Field(found, "RefundOutID"));
            Assert.Equal("2", Field(found, "TotalFee"));
            // Of the 5 paid, 2 is already refunded, so 4 more exceeds the remaining 3.
            XElement more = Call("Refund", Header("ALI_OS"), RefundParam(Unique("R"), sale, 4) + Hkd);
            Assert.Equal("401", Code(more));
            Assert.Equal("接口执行时异常:退款异常:FAIL", Field(more, "ErrorMSG"));
        }
    }
}
