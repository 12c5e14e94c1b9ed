using System;
using System.Collections.Generic;
using System.Data;
using Corelib;
using SelriTo;
using SelriTo.common;
using Xunit;

namespace Tests.Payment
{
    // The helpers every channel controller rests on, against the payment schema (database selrito).
    public class CommonTests
    {
        static RequestHeader Header(string mode = "0", string seller = null)
        {
            return new RequestHeader { Type = "WX", AccountMode = mode, SellerID = seller, StoreCode = "ST01", TillID = "T1" };
        }

        static void Order(DataAccess ds, string txtype, string outid, string tradeno, string refundno, string created)
        {
            ds.RunQuery("insert into EB_ORDER_WX (TXTYPE, OUT_TRADE_NO, TRADE_NO, OUT_REFUND_NO, TOTAL_FEE, STORECODE, TILLID, TXDATE, CREATE_DATE) values (?, ?, ?, ?, '100', 'ST01', 'T1', '20240601120000', " + ds.parsedate(created) + ")",
                new List<dsParams> { new dsParams("", txtype), new dsParams("", outid), new dsParams("", tradeno), new dsParams("", refundno) });
        }

        [Fact]
        public void GetPayinfoReadsTheSettingsOrTheSellerTable()
        {
            using (var ds = Db.Corelib("selrito"))
            {
                ExtValue fromConfig = common.get_payinfo(ds, Header("0"), "appid", "mch_id", "no_such_key");
                Assert.Equal("wx-config-appid", fromConfig["appid"]);
                Assert.Equal("1900000109", fromConfig["mch_id"]);
                Assert.DoesNotContain("no_such_key", fromConfig.Keys);

                ds.RunQuery("insert into EB_SELLER_WX (EB_SELLER_ID, STORECODE, APPID, MCH_ID) values ('SEL-P1', 'SEL-P1', 'wx-table-appid', '1900000200')");
                ExtValue fromTable = common.get_payinfo(ds, Header("1", "SEL-P1"), "appid", "mch_id");
                Assert.Equal("wx-table-appid", fromTable["appid"]);
                Assert.Equal("1900000200", fromTable["mch_id"]);

                var ex = Assert.ThrowsAny<Exception>(() => common.get_payinfo(ds, Header("1", "SEL-NONE"), "appid"));
                Assert.Equal("租户所选对应支付方式帐号不存在！", ex.Message);
            }
        }

        [Fact]
        public void GetOfldateFindsTheSaleAndTheRefund()
        {
            using (var ds = Db.Corelib("selrito"))
            {
                Order(ds, "SA", "OFL-SA-1", "TN-OFL-1", null, "2024-06-01 12:00:00");
                Order(ds, "SR", "OFL-SA-1", "TN-OFL-1", "OFL-SR-1", "2024-06-02 08:30:00");
                Assert.Equal("2024-06-01 12:00:00", common.get_ofldate(ds, Header(), "SA", "OFL-SA-1"));
                Assert.Equal("2024-06-02 08:30:00", common.get_ofldate(ds, Header(), "SR", "OFL-SR-1"));
                Assert.Equal("", common.get_ofldate(ds, Header(), "SA", "OFL-NONE"));
            }
        }

        [Fact]
        public void OrderquerysqlFillsTheMissingOrderNumber()
        {
            using (var ds = Db.Corelib("selrito"))
            {
                Order(ds, "SA", "OQ-1", "TN-OQ-1", null, "2024-06-01 12:00:00");
                var byTradeNo = new OrderQueryRequest { Header = Header(), RequestParam = new orderquery_param { TradeNO = "TN-OQ-1" } };
                var res = new ResponseHeader();
                common.orderquerysql(ds, ref byTradeNo, ref res);
                Assert.Equal("OQ-1", byTradeNo.RequestParam.OutID);
                Assert.Equal("100", byTradeNo.RequestParam.TotalFee);

                var byOutId = new OrderQueryRequest { Header = Header(), RequestParam = new orderquery_param { OutID = "OQ-1" } };
                DataTable dt = null;
                common.orderquerysql(ds, ref byOutId, ref res, ref dt);
                Assert.Equal("TN-OQ-1", byOutId.RequestParam.TradeNO);
                Assert.True(common.check_orderquery(Header(), dt));
            }
        }

        [Fact]
        public void RefundSourceSqlFindsTheSaleByOutIdOrTradeNo()
        {
            using (var ds = Db.Corelib("selrito"))
            {
                Order(ds, "SA", "RS-1", "TN-RS-1", null, "2024-06-01 12:00:00");
                var byOutId = new RefundRequest { Header = Header(), RequestParam = new refund_param { OutID = "RS-1", OriginalTXDate = "20240601" } };
                var byTradeNo = new RefundRequest { Header = Header(), RequestParam = new refund_param { TradeNO = "TN-RS-1", OriginalTXDate = "20240601" } };
                var otherDay = new RefundRequest { Header = Header(), RequestParam = new refund_param { OutID = "RS-1", OriginalTXDate = "20240602" } };
                Assert.Equal("TN-RS-1", ds.GetTable(common.refund_source_sql(ds, byOutId)).Rows[0]["TRADE_NO"].ToString());
                Assert.Equal("RS-1", ds.GetTable(common.refund_source_sql(ds, byTradeNo)).Rows[0]["OUT_TRADE_NO"].ToString());
                Assert.Equal(0, ds.GetTable(common.refund_source_sql(ds, otherDay)).Rows.Count);
            }
        }

        [Fact]
        public void CheckRefundqueryTellsWhetherTheRefundIsStored()
        {
            using (var ds = Db.Corelib("selrito"))
            {
                Order(ds, "SR", "CR-1", "TN-CR-1", "CR-SR-1", "2024-06-01 12:00:00");
                Assert.True(common.check_refundquery(ds, Header(), "CR-SR-1"));
                Assert.False(common.check_refundquery(ds, Header(), "CR-SR-2"));
            }
        }

        [Fact]
        public void LoopRequestPollsWhileTheBuyerIsPaying()
        {
            common.loop_interval = 0;
            var request = new OrderQueryRequest { Header = Header(), RequestParam = new orderquery_param { TotalFee = "100" } };
            int calls = 0;
            common.QueryFun paidOnThird = (DataAccess ds, OrderQueryRequest q, ref ResponseHeader h) =>
            {
                if (++calls < 3) { h.ErrorCode = "666"; throw new Exception("USERPAYING"); }
                h.ErrorCode = "00";
                return new OrderResult { OutID = q.RequestParam.OutID };
            };
            var res = new ResponseHeader();
            Assert.Equal("SEQ-1", common.loop_request(null, request, "SEQ-1", ref res, paidOnThird, new string[0]).OutID);
            Assert.Equal(3, calls);

            calls = 0;
            common.QueryFun neverPaid = (DataAccess ds, OrderQueryRequest q, ref ResponseHeader h) => { calls++; h.ErrorCode = "666"; throw new Exception("USERPAYING"); };
            Assert.ThrowsAny<Exception>(() => common.loop_request(null, request, "SEQ-2", ref res, neverPaid, new string[0]));
            Assert.Equal(common.loop_times, calls);
            Assert.Equal("666", res.ErrorCode);
        }

        [Fact]
        public void ConvertFeeTurnsFenIntoYuan()
        {
            Assert.Equal("12.34", common.ConvertFee("1234"));
            Assert.Equal("0.05", common.ConvertFee("5"));
        }

        [Fact]
        public void CtlFactoryKnowsTheChannelsAndRefusesTheRest()
        {
            Assert.IsType<SelriTo.tencent.wx_ctl>(Flow.CtlFactory(new RequestHeader { Type = "WX" }));
            Assert.Equal("指定的支付方式不存在", Assert.ThrowsAny<Exception>(() => Flow.CtlFactory(new RequestHeader { Type = "YD" })).Message);
        }
    }
}
