/*
 * Records Baidu payment orders and refunds as rows of EB_ORDER_BAIDU by building SQL text and
 * passing it to DataAccess.RunQuery. createorder inserts a pending row with status '10', and
 * fillorder inserts a finished row with status '30'. updatestatus, confirmorder and confirmrefund
 * then move existing rows forward, each skipping rows already at its target status, so a repeated
 * call changes nothing. Only createorder checks the RunQuery result.
 */
using System;
using Corelib;

namespace SelriTo.baidu
{
    public class data_ctl
    {
        /// <summary>
        /// 创建订单
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="out_id"></param>
        /// <param name="req"></param>
        /// <param name="total_fee"></param>
        /// <param name="txtype">
        /// SA:申请撤单或支付
        /// SC:用户手工撤单
        /// SR:申请退货
        /// SV:用户手工退货
        /// </param>
        /// <param name="payinfo"></param>
        public static void createorder(DataAccess ds, string out_id, RequestHeader req, string total_fee, string txtype, baidu_payinfo payinfo,string refund_out_id="",string trade_no="")
        {
            // The parse is only a format check: "1250" passes, while "12.50", "" or a value above
            // int.MaxValue throws before any SQL runs. The insert stores the original string, not
            // total_fee_n.
            int total_fee_n;
            if (!(int.TryParse(total_fee, out total_fee_n)))
            {
                throw new Exception("金额参数格式不正确");
            }
            // A false result from RunQuery becomes an exception. out_id goes through ds.parse
            // while every other value goes through ds.parsetext.
            if (!ds.RunQuery(
                "insert into EB_ORDER_BAIDU(out_id,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,refund_out_id,trade_no,txdate,baidu_id,baidu_key,shopcode)" +
                "values(" + ds.parse(out_id) + ",'10'," + ds.parsetext(txtype) + "," + ds.parsetext(req.TillID) + "," + ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," + ds.parsetext(total_fee.ToString()) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + "," + ds.parsetext(req.TerminalType) + "," + ds.parsetext(refund_out_id) + "," + ds.parsetext(trade_no) + "," + ds.parsetext(req.TXDate) + "," + ds.parsetext(payinfo.baidu_id) + "," + ds.parsetext(payinfo.baidu_key) + "," + ds.parsetext(req.BSStoreCode) + ")"
                ))
            {
                throw new Exception("交易创建失败！");
            }

        }

        public static void updatestatus(DataAccess ds, string code, string out_id, string txtype, string refund_out_id = "")
        {
            // An empty refund_out_id selects by "refund_out_id is null", and any other value
            // selects by equality: out_id "A1" with "" updates the row without a refund id, while
            // "R1" touches only that refund's row. The status guard makes a second call with the
            // same code update nothing.
            ds.RunQuery("update EB_ORDER_BAIDU set last_modify_date = sysdate, status = " + ds.parsetext(code)  + " where status <> " + ds.parsetext(code)  + " and txtype = " + ds.parsetext(txtype)  + " and refund_out_id " + ((refund_out_id == "") ? " is null " : " = " + ds.parsetext(refund_out_id) ) + " and out_id = " + ds.parsetext(out_id));

        }




        public static void confirmorder(DataAccess ds, string status,baidu_orderresult result)
        {
            // Only the sale row (txtype 'SA', null refund_out_id) not yet at '30' is updated, so a
            // row already at '30' keeps its trade_no and fees. RESULTEXTOBJ is reset to '' on each
            // confirm.
            ds.RunQuery("update EB_ORDER_BAIDU set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no) + ",actualfee = " + ds.parsetext(result.actual_fee) + ",couponfee = " + ds.parsetext(result.coupon_fee) + ",status = " + ds.parsetext(status)  + ",RESULTEXTOBJ = ''  where status <> '30' and refund_out_id is null and txtype = 'SA' and out_id = " + ds.parsetext(result.out_id));
        }

        public static void confirmrefund(DataAccess ds, RequestHeader header, baidu_orderresult result)
        {
            // Refund rows are matched by refund_out_id plus the request's CRC rather than by
            // out_id, and are set straight to '30'.
            ds.RunQuery("update EB_ORDER_BAIDU set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no)  + ",status = '30',refund_trade_no = " + ds.parsetext(result.refund_trade_no)  + "  where status <> '30' and txtype = 'SR' and refund_out_id = " + ds.parsetext(result.refund_out_id)  + " and crc = " + ds.parsetext(header.CRC));

        }

        public static void fillorder(DataAccess ds , RequestHeader req, baidu_orderresult result,baidu_payinfo payinfo)
        {

            // Unlike createorder, the amounts come from the result with no format check, the row
            // starts at '30' as an 'SA' sale, and a failed insert raises nothing here.
            ds.RunQuery(
                "insert into EB_ORDER_BAIDU(out_id,status,txtype,tillid,storecode,mallid,total_fee,actualfee,couponfee,crc,cashierno,terminal_type,refund_out_id,trade_no,txdate,baidu_id,baidu_key,shopcode)" +
                "values(" + ds.parse(result.out_id) + ",'30'," + ds.parsetext("SA") + "," + ds.parsetext(req.TillID) +
                "," + ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," +
                ds.parsetext(result.total_fee) + "," + ds.parsetext(result.actual_fee) + "," + ds.parsetext(result.coupon_fee) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + "," + ds.parsetext(req.TerminalType) + "," + ds.parsetext("") +
                "," + ds.parsetext(result.trade_no) + "," + ds.parsetext(req.TXDate)
                + "," + ds.parsetext(payinfo.baidu_id) + "," + ds.parsetext(payinfo.baidu_key) + "," + ds.parsetext(req.BSStoreCode) + ")");


        }
    }
}
