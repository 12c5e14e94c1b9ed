/*
 * Records Alipay sales and refunds in the EB_ORDER_ALI table. Each method builds SQL text from
 * request header, account and result fields, passes every value through ds.parsetext, and runs it
 * with ds.RunQuery. createorder inserts a new row. updatestatus and confirmorder then move that
 * row to another status. confirmrefund either completes a pending refund row or, through
 * fillorder, inserts an already finished one. Rows are matched on out_trade_no together with
 * txtype and out_request_no, and a sale is matched by a null request number.
 */
using Corelib;
using System;
using System.Data;

namespace SelriTo.Alipay
{
    public class data_ctl
    {
        /// <summary>
        /// Creates the pending row for a transaction at status '10', keeping the header's till,
        /// store, cashier and date fields along with the account's partner and key.
        /// </summary>
        public static void createorder(DataAccess ds
            , string out_trade_no, RequestHeader req, String total_fee, string txtype
            , ali_payinfo payinfo
            , string out_request_no = "", string trade_no = "")
        {
            int nfee;
            // The amount must parse as a 32-bit integer, so "12.50", "" or null throws before any
            // SQL is built. The parsed value is not used afterwards, and the original text is what
            // gets stored.
            if (!Int32.TryParse(total_fee, out nfee))
            {
                throw new Exception("金额参数格式不正确");
            }

            string sql = "insert into EB_ORDER_ALI" +
                "(out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,out_request_no,trade_no,txdate,partner,key,shopcode)" +
                "values(" +
                ds.parsetext(out_trade_no) + ",'10'," +
                ds.parsetext(txtype) + "," +
                ds.parsetext(req.TillID) + "," +
                ds.parsetext(req.StoreCode) + "," +
                ds.parsetext(req.MallID) + "," +
                ds.parsetext(total_fee.ToString()) + "," +
                ds.parsetext(req.CRC) + "," +
                ds.parsetext(req.CashierNO) + "," +
                ds.parsetext(req.TerminalType) + "," +
                ds.parsetext(out_request_no) + "," +
                ds.parsetext(trade_no) + "," +
                ds.parsetext(req.TXDate) + "," +
                ds.parsetext(payinfo.partner) + "," +
                ds.parsetext(payinfo.key) + "," +
                ds.parsetext(req.BSStoreCode) + ")";


            // createorder is the only method here that turns a false RunQuery result into an
            // exception, so its caller knows the row was not written.
            if (!ds.RunQuery(sql, null, CommandType.Text))
            {

                throw new Exception("交易创建失败！");
            }
        }



        /// <summary>
        /// Moves one row to status code. Rows already at code are skipped, so a repeated call
        /// changes nothing and leaves last_modify_date alone. RunQuery's result is discarded, so an
        /// update that matches no row is silent.
        /// </summary>
        public static void updatestatus(DataAccess ds,
    string code, string out_trade_no, string txtype, string out_request_no = "")
        {

            string sql = "update EB_ORDER_ALI set last_modify_date = sysdate, " +
                "status = " + ds.parsetext(code) +
                " where status <> " + ds.parsetext(code) +
                " and txtype = " + ds.parsetext(txtype) +
                " and out_request_no " + (out_request_no == "" ? " is null " : " = " + ds.parsetext(out_request_no)) +
                " and out_trade_no = " + ds.parsetext(out_trade_no);
            ds.RunQuery(sql, null, CommandType.Text);
        }



        /// <summary>
        /// Writes the Alipay trade number and buyer ids onto the sale row (txtype 'SA', null
        /// request number), sets the given status and clears RESULTEXTOBJ. A row already at '30' is
        /// left untouched, so a late confirmation cannot change a finished sale.
        /// </summary>
        public static void confirmorder(DataAccess ds,
            string status, ali_orderresult result)
        {

            string sql = "update EB_ORDER_ALI set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no)
                + ",buyer_login_id = " + ds.parsetext(result.buyer_login_id)
                + ",buyer_user_id =" + ds.parsetext(result.buyer_user_id)
                + ",status = " + ds.parsetext(status) + ",RESULTEXTOBJ = ''  where status <> '30' and out_request_no is null and txtype = 'SA' and out_trade_no = " + ds.parsetext(result.out_trade_no);

            ds.RunQuery(sql, null, CommandType.Text);
        }

        /// <summary>
        /// If a refund request row exists, it is marked complete. Otherwise the refund is inserted
        /// as a finished row.
        /// </summary>
        public static void confirmrefund(DataAccess ds, ali_payinfo payinfo, RequestHeader header, ali_orderresult result)
        {
            //如果退款申请还存在
            if (common.common.check_refundquery(ds, header, result.out_request_no))
            {
                // Matches on out_request_no and out_trade_no. Skipping rows already at '30' keeps a
                // repeated confirmation from rewriting the refund number.
                string sql = "update EB_ORDER_ALI set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no)
                    + ",buyer_login_id = " + ds.parsetext(result.buyer_login_id)
                    + ",buyer_user_id =" + ds.parsetext(result.buyer_user_id)
                    + ",status = '30',ALIPAY_REFUND_NO = " + ds.parsetext(result.alipay_refund_no)
                    + "  where status <> '30' and txtype = 'SR' and out_request_no = " + ds.parsetext(result.out_request_no) + " and out_trade_no = " + ds.parsetext(result.out_trade_no);

                // The result is ignored. If no row matches, for example because it is already at
                // '30', nothing is written and no insert follows.
                ds.RunQuery(sql, null, CommandType.Text);
            }
            else
            {
                //退款＋支付的记录入表中。
                fillorder(ds, payinfo, header, result);

            }

        }

        /// <summary>
        /// Inserts the refund, already complete ('30'), with txtype 'SR' and the refund request and
        /// refund numbers. seller_id is always stored as an empty value.
        /// </summary>
        public static void fillorder(DataAccess ds,
            ali_payinfo payinfo, RequestHeader req, ali_orderresult result)
        {

            // total_fee and the trade and refund numbers come from the Alipay result. Till, store,
            // cashier and date come from the request header.
            string sql = "insert into EB_ORDER_ALI" +
                "(out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,out_request_no,alipay_refund_no,trade_no,seller_id,buyer_login_id,buyer_user_id,txdate,partner,key,shopcode)" +
                "values(" +
                ds.parsetext(result.out_trade_no) + ",'30'," +
                ds.parsetext("SR") + "," +
                ds.parsetext(req.TillID) + "," +
                ds.parsetext(req.StoreCode) + "," +
                ds.parsetext(req.MallID) + "," +
                ds.parsetext(result.total_fee) + "," +
                ds.parsetext(req.CRC) + "," +
                ds.parsetext(req.CashierNO) + "," +
                ds.parsetext(req.TerminalType) + "," +
                ds.parsetext(result.out_request_no) + "," +
                ds.parsetext(result.alipay_refund_no) + "," +
                ds.parsetext(result.trade_no) + "," +
                ds.parsetext("") + "," +
                ds.parsetext(result.buyer_login_id) + "," +
                ds.parsetext(result.buyer_user_id) + "," +
                ds.parsetext(req.TXDate) + "," +
                ds.parsetext(payinfo.partner) + "," +
                ds.parsetext(payinfo.key) + "," +
                ds.parsetext(req.BSStoreCode) + ")";
            // The insert result is not checked, so a failed insert does not reach confirmrefund.
            ds.RunQuery(sql, null, CommandType.Text);

        }

    }




}
