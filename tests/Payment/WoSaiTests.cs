using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Tests.Accessment;
using Xunit;
using static Tests.Payment.Till;

namespace Tests.Payment
{
    // WS_WX (Shouqianba; WS_ZFB differs only in its payway) through SelriToV2.asmx, against its stand-in
    // stubs/Channels/WoSai.cs; the buyer pays client_sn, the OutID ("WS"). The barcode sale polls once (about 5 s).
    public class WoSaiTests
    {
        static XElement Sale(string op, string param)
        {
            return Call(op, Header("WS_WX"), param);
        }

        [Fact]
        public void AQrOrderAndABarcodeSaleArePaidAndRefunded()
        {
            using (var ds = Db.Corelib("selrito"))
            {
                // Seller 10301's terminal is activated again on first use.
                ds.RunQuery("update EB_SELLER_WS set WS_TERMINAL_SN = null, WS_TERMINAL_KEY = null where EB_SELLER_ID = '10301'");
            }
            string qr = Field(Ok(Sale("PreCreate", "<TotalFee>5</TotalFee><Subject>test</Subject>")), "OutID");
            Assert.Equal("PAY_IN_PROGRESS", Field(Sale("OrderQuery", "<OutID>" + qr + "</OutID>"), "Alert"));
            BuyerPays("WS", qr);
            Assert.Equal("30", Field(Ok(Sale("OrderQuery", "<OutID>" + qr + "</OutID>")), "Status"));

            string outid = Unique("W");
            var buyer = new Thread(() => { Thread.Sleep(2000); BuyerPays("WS", outid); });
            buyer.Start();
            Assert.Equal("30", Field(Ok(Sale("CreateAndPay", "<OutID>" + outid + "</OutID><DynamicID>134567890123456789</DynamicID><TotalFee>3</TotalFee><Subject>test</Subject>")), "Status"));
            buyer.Join();

            XElement tooMuch = Sale("Refund", RefundParam(Unique("R"), outid, 4));
            Assert.Equal("1501", Code(tooMuch));
            Assert.StartsWith("接口执行时异常:退款异常:", Field(tooMuch, "ErrorMSG"));
            Ok(Sale("Refund", RefundParam(Unique("R"), outid, 2)));
            XElement found = Ok(Sale("Search", "<FromDate>" + Today + "</FromDate><ToDate>" + Today + "</ToDate><OutID>" + outid + "</OutID>"));
            Assert.Contains("SR 30 2", Soap.Find(found, "OrderResults").Elements().Select(r => Field(r, "TXType") + " " + Field(r, "Status") + " " + Field(r, "TotalFee")));
        }

        // Sellers 10301 and 10302 each have a terminal of their own; QR orders of both at once are each signed and sent
        // with their seller's terminal, and each request writes the one log file. A till with no SellerID has the
        // configured terminal (none here), never the terminal of a seller served before it.
        [Fact]
        public void QrOrdersOfTwoSellersAtOnceAreAllTaken()
        {
            using (var ds = Db.Corelib("selrito"))
            {
                ds.RunQuery("delete from EB_SELLER_WS where EB_SELLER_ID = '10302'");
                ds.RunQuery("insert into EB_SELLER_WS (EB_SELLER_ID, STORECODE, WS_CODE) values ('10302', '10301', '73450001')");
            }
            var codes = new string[30];
            var tills = Enumerable.Range(0, codes.Length).Select(i => new Thread(() =>
            {
                string header = Header("WS_WX").Replace("<SellerID>10301<", "<SellerID>" + (10301 + i % 2) + "<");
                codes[i] = Code(Call("PreCreate", header, "<TotalFee>2</TotalFee><Subject>test</Subject>"));
            })).ToList();
            tills.ForEach(t => t.Start());
            tills.ForEach(t => t.Join());
            Assert.All(codes, c => Assert.Equal("0", c));
            Assert.NotEqual("0", Code(Call("PreCreate", Header("WS_WX").Replace("<SellerID>10301</SellerID>", ""), "<TotalFee>2</TotalFee><Subject>test</Subject>")));
        }
    }
}
