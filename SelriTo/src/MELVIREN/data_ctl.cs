/*
 * Records payment orders in EB_ORDER_MELVIREN with SQL built by joining values that pass through
 * ds.parsetext, while the numeric fee fields are appended as they are. createorder inserts a row
 * at status '10' from the request header. updatestatus, confirmorder and confirmrefund then move a
 * matching row to a new status, and fillorder inserts a row that is already at '30'. Each update
 * skips rows already at its target status, so repeating the call changes nothing further.
 */
using System;

namespace SelriTo.MELVIREN
{
    class data_ctl
    {
        /// <summary>
        /// Status is always written as '10'. SHOPCODE takes req.BSStoreCode, and couponfee and
        /// actualfee default to 0 when not given.
        /// </summary>
        public static void createorder(Corelib.DataAccess ds, string out_id, RequestHeader req, string amount, string txtype, string trade_no, string refund_out_id = "", string wx_trade_no = "", Int64 couponfee = 0, Int64 actualfee = 0)
        {
            ds.RunQuery(
                "insert into EB_ORDER_MELVIREN(OUT_ID,TRADE_NO,TXTYPE,STATUS,AMOUNT,TXDATE,TILLID,MALLID,CRC,CASHIERNO,STORECODE,REFUND_OUT_ID,WX_TRADE_NO,SHOPCODE,COUPONFEE,ACTUALFEE)values("
            + ds.parsetext(out_id) + ","
            + ds.parsetext(trade_no) + ","
            + ds.parsetext(txtype) + ",'10',"
            + ds.parsetext(amount) + ","
            + ds.parsetext(req.TXDate) + ","
            + ds.parsetext(req.TillID) + ","
            + ds.parsetext(req.MallID) + ","
            + ds.parsetext(req.CRC) + ","
            + ds.parsetext(req.CashierNO) + ","
            + ds.parsetext(req.StoreCode) + ","
            + ds.parsetext(refund_out_id) + ","
            + ds.parsetext(wx_trade_no) + ","
            + ds.parsetext(req.BSStoreCode) + ","
            + couponfee + ","
            + actualfee + ")");
        }

        public static void updatestatus(Corelib.DataAccess ds, string code, string out_id, string txtype, string refund_out_id = "")
        {
            // An empty refund_out_id matches rows whose REFUND_OUT_ID is null, which are the rows
            // createorder wrote without one. A non-empty value matches that one refund. For
            // example, code '30', txtype 'SA' and refund_out_id "" update only the null-refund SA
            // row for out_id that is not yet '30'.
            ds.RunQuery("update EB_ORDER_MELVIREN set last_modify_date = sysdate, status = " + ds.parsetext(code) + " where status <> " + ds.parsetext(code) + " and txtype = " + ds.parsetext(txtype) + " and refund_out_id " + (refund_out_id == "" ? " is null " : " = " + ds.parsetext(refund_out_id)) + " and out_id = " + ds.parsetext(out_id));
        }

        public static void confirmorder(Corelib.DataAccess ds, string status, melviren_orderresult result)
        {
            // Only the SA row with no refund id is matched. Its trade numbers, amount and fees are
            // overwritten from result.
            ds.RunQuery("update EB_ORDER_MELVIREN set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no)
                + ",WX_TRADE_NO = " + ds.parsetext(result.wx_trade_no) + ",amount = " + ds.parsetext(result.amount)
                + ",couponfee = " + result.couponfee + ",actualfee = " + result.actualfee + ",status = " + ds.parsetext(status) + "  where status <> '30' and refund_out_id is null and txtype = 'SA' and out_id = " + ds.parsetext(result.out_id));
        }

        public static void fillorder(Corelib.DataAccess ds, RequestHeader req, melviren_orderresult result)
        {
            // REFUND_OUT_ID is not in the column list, and TXTYPE comes from result rather than
            // from a parameter.
            ds.RunQuery("insert into EB_ORDER_MELVIREN(OUT_ID,TRADE_NO,WX_TRADE_NO,TXTYPE,STATUS,AMOUNT,TXDATE,TILLID,MALLID,CRC,CASHIERNO,STORECODE,SHOPCODE,ACTUALFEE,COUPONFEE)values("
            + ds.parsetext(result.out_id) + ","
            + ds.parsetext(result.trade_no) + ","
            + ds.parsetext(result.wx_trade_no) + ","
            + ds.parsetext(result.txtype) + ",'30',"
            + ds.parsetext(result.amount) + ","
            + ds.parsetext(result.txdate) + ","
            + ds.parsetext(req.TillID) + ","
            + ds.parsetext(req.MallID) + ","
            + ds.parsetext(req.CRC) + ","
            + ds.parsetext(req.CashierNO) + ","
            + ds.parsetext(req.StoreCode) + ","
            + ds.parsetext(req.BSStoreCode) + ","
            + result.actualfee + ","
            + result.couponfee + ")");
        }

        public static void confirmrefund(Corelib.DataAccess ds, RequestHeader header, melviren_orderresult result)
        {
            // The refund row is found by REFUND_OUT_ID together with the header CRC, not by
            // out_id.
            ds.RunQuery("update EB_ORDER_MELVIREN set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no)
                + ",REFUND_TRADE_NO = " + ds.parsetext(result.refund_trade_no) + ",REFUND_WX_TRADE_NO = " + ds.parsetext(result.refund_wx_trade_no) + ",AMOUNT = " + ds.parsetext(result.amount)
                + ",REFUND_COUPONFEE = " + result.refund_couponfee + ",REFUND_ACTUALFEE = " + result.refund_actualfee + ",status ='30' where status <> '30' and txtype = 'SR' and REFUND_OUT_ID = " + ds.parsetext(result.refund_out_id) + " and crc = " + ds.parsetext(header.CRC));
        }

    }
}
