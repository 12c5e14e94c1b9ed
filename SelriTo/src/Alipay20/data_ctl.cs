/*
 * Reads and writes Alipay trade rows in the EB_ORDER_ALI table through DataAccess. Each SQL
 * statement is built by concatenating values that pass through ds.parse or ds.parsetext.
 * createorder inserts a new row with status '10'. updatestatus, confirmorder and confirmrefund
 * later change matching rows, and each of them has a "status <> target" condition, so running the
 * same update again skips rows that already have the target status. confirmrefund asks
 * common.check_refundquery whether to update an existing refund row, and when it returns false it
 * calls fillorder to insert a finished refund row.
 */
using System;
using SelriTo.common;
using Corelib;
using System.Web.Security;
using SelriTo.ZhongXin;

namespace SelriTo.Alipay20
{
    public class data_ctl
    {
        /// <summary>
        /// 创建交易记录
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="out_trade_no"></param>
        /// <param name="req"></param>
        /// <param name="total_fee"></param>
        /// <param name="txtype"></param>
        /// <param name="payinfo"></param>
        /// <param name="out_request_no"></param>
        /// <param name="trade_no"></param>
        public static void createorder(DataAccess ds, string out_trade_no, RequestHeader req, string total_fee, string txtype, ali_payinfo payinfo, string out_request_no = "", string trade_no = "")
        {
            // The parse only validates the amount; the SQL stores the total_fee string as it was
            // given. For example, "100" passes, while "1.00", "" or "99999999999" (outside Int32
            // range) throw before the insert runs.
            int tmp = 0;
            if (!Int32.TryParse(total_fee, out tmp))
            {
                throw new Exception("金额参数格式不正确");
            }
            // out_trade_no goes through ds.parse, while every other value goes through
            // ds.parsetext. The optional out_request_no and trade_no default to empty strings, and
            // partner and key are copied from payinfo.
            bool res = ds.RunQuery("insert into EB_ORDER_ALI(" +
            "out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,out_request_no,trade_no,txdate,partner,key,shopcode)values(" +
            ds.parse(out_trade_no) + ",'10'," + ds.parsetext(txtype) + "," + ds.parsetext(req.TillID) + "," +
            ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," +
            ds.parsetext(total_fee.ToString()) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + "," +
            ds.parsetext(req.TerminalType) + "," + ds.parsetext(out_request_no) + "," + ds.parsetext(trade_no) + "," +
            ds.parsetext(req.TXDate) + "," + ds.parsetext(payinfo.partner) + "," + ds.parsetext(payinfo.key) + "," + ds.parsetext(req.BSStoreCode) + ")");

            // RunQuery signals failure by returning false, and this turns that into an exception
            // so the caller does not go on with a trade that was not recorded.
            if (!res)
            {
                throw new Exception("交易创建失败！");
            }
        }
        /// <summary>
        /// 修改交易记录状态
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="code"></param>
        /// <param name="out_trade_no"></param>
        /// <param name="txtype"></param>
        /// <param name="out_request_no"></param>
        public static void updatestatus(DataAccess ds, string code, string out_trade_no, string txtype, string out_request_no = "")
        {
            // Rows are matched on out_trade_no, txtype and out_request_no. An empty out_request_no
            // is compared with "is null" instead of "= ''". Because of the "status <> code"
            // condition, rows already at code are not matched and their last_modify_date stays
            // unchanged.
            ds.RunQuery("update EB_ORDER_ALI set last_modify_date = sysdate, status = " + ds.parsetext(code) + " where status <> "
                + ds.parsetext(code) + " and txtype = " + ds.parsetext(txtype) + " and out_request_no "
                + (out_request_no == "" ? " is null " : " = " + ds.parsetext(out_request_no)) +
                " and out_trade_no = " + ds.parsetext(out_trade_no));
        }

        /// <summary>
        /// 更改订单状态,成功交易
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="status">订单状态30</param>
        /// <param name="result">支付宝返回值</param>
        public static void confirmorder(DataAccess ds, string status, ali_orderresult result)
        {
            // Only the sale row for result.out_trade_no is updated: txtype 'SA' with a NULL
            // out_request_no, and only while its status is not '30'. The status argument is
            // written as given, the trade number and buyer ids from the result are stored, and
            // RESULTEXTOBJ is cleared.
            ds.RunQuery("update EB_ORDER_ALI set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no) +
                ",buyer_login_id = " + ds.parsetext(result.buyer_login_id) + ",buyer_user_id =" + ds.parsetext(result.buyer_user_id) +
                ",status = " + ds.parsetext(status) + ",RESULTEXTOBJ = ''  where status <> '30' and out_request_no is null and txtype = 'SA' and out_trade_no = "
                + ds.parsetext(result.out_trade_no));

        }

        /// <summary>
        /// 更改订单状态,成功交易
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="payinfo"></param>
        /// <param name="header"></param>
        /// <param name="result">支付宝返回值</param>
        public static void confirmrefund(DataAccess ds, ali_payinfo payinfo, RequestHeader header, ali_orderresult result)
        {
            // check_refundquery decides from the header and the refund request number which branch
            // runs: updating the existing refund row, or inserting one through fillorder.
            if (common.common.check_refundquery(ds, header, result.out_request_no))
            {
                // The 'SR' row must match both out_request_no and out_trade_no. It gets status
                // '30' and the Alipay refund number, and a row that is already at '30' is left
                // unchanged.
                ds.RunQuery("update EB_ORDER_ALI set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no) +
                ",buyer_login_id = " + ds.parsetext(result.buyer_login_id) + ",buyer_user_id =" + ds.parsetext(result.buyer_user_id) +
                ",status = '30',ALIPAY_REFUND_NO = " + ds.parsetext(result.alipay_refund_no) +
                "  where status <> '30' and txtype = 'SR' and out_request_no = "
                + ds.parsetext(result.out_request_no) + " and out_trade_no = " + ds.parsetext(result.out_trade_no));
            }
            else
            {
                fillorder(ds, payinfo, header, result);
            }
        }

        /// <summary>
        /// 没有匹配到原始交易,新建交易记录
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="payinfo"></param>
        /// <param name="req"></param>
        /// <param name="result"></param>
        public static void fillorder(DataAccess ds, ali_payinfo payinfo,RequestHeader req, ali_orderresult result)
        {
            // The inserted row is the refund: txtype 'SR' with status '30'. seller_id is always
            // left empty.
            ds.RunQuery("insert into EB_ORDER_ALI(" +
               "out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,out_request_no,alipay_refund_no,trade_no,seller_id,buyer_login_id,buyer_user_id,txdate,partner,key,shopcode)values(" +
               ds.parse(result.out_trade_no) + ",'30'," + ds.parsetext("SR") + "," + ds.parsetext(req.TillID) + "," +
               ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," +
               ds.parsetext(result.total_fee) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + "," +
               ds.parsetext(req.TerminalType) + "," + ds.parsetext(result.out_request_no) + "," + ds.parsetext(result.alipay_refund_no) + "," + ds.parsetext(result.trade_no) + "," +
               ds.parsetext("") + "," + ds.parsetext(result.buyer_login_id) + "," +
               ds.parsetext(result.buyer_user_id) + "," + ds.parsetext(req.TXDate) + "," + ds.parsetext(payinfo.partner) + "," + ds.parsetext(payinfo.key) + "," + ds.parsetext(req.BSStoreCode) + ")");
        }
    }
}
