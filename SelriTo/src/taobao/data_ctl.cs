/*
 * Writes payment transactions to the EB_ORDER_TB table by building SQL text in which every value
 * goes through ds.parsetext. createorder inserts a pending row with status '10'. updatestatus and
 * confirmorder later move it on, and confirmorder records the settled sale details. confirmrefund
 * finalises a refund row, or calls fillorder to insert a completed row when
 * common.check_refundquery returns false. The update statements treat status '30' as final and
 * skip rows already at '30'.
 */
using Corelib;
using System;
using System.Data;
using System.Web;

namespace SelriTo.taobao
{
    class data_ctl
    {
        /// <summary>
        /// Inserts the first row for a transaction, keyed by out_id, which is also stored as
        /// receipt_no; the refund fields default to empty strings.
        /// </summary>
        public static void createorder(tb_payinfo payinfo, DataAccess ds, string out_id, RequestHeader Header, string amount, string txtype,string out_refund_req_no="", string alipay_trade_no="")
        {
            int i;
            // amount must parse as a whole Int32, so "1200" passes, but "12.00", "" or a value
            // above 2147483647 throws before anything is written.
            if (!int.TryParse(amount, out i))
            {
                throw new Exception("金额参数格式不正确");
            }
            if (!ds.RunQuery("insert into EB_ORDER_TB(out_id,status,receipt_no,txtype,tillid,storecode,mallid,amount,crc,cashierno,terminal_type,out_refund_req_no,alipay_trade_no,txdate," +
                "APPKEY,APPSECRET,SESSIONKEY,shopcode" +
                ")values(" +
                ds.parsetext(out_id) + ",'10'," + ds.parsetext(out_id) + "," + ds.parsetext(txtype) + "," +
                ds.parsetext(Header.TillID) + "," + ds.parsetext(Header.StoreCode) + "," + ds.parsetext(Header.MallID) + "," + ds.parsetext(amount.ToString()) + "," + ds.parsetext(Header.CRC) + "," + ds.parsetext(Header.CashierNO) + "," + ds.parsetext(Header.TerminalType) + "," + ds.parsetext(out_refund_req_no) + "," + ds.parsetext(alipay_trade_no) + "," + ds.parsetext(Header.TXDate) + "," +
                ds.parsetext(payinfo.appkey) + "," +
                ds.parsetext(payinfo.appsecret) + "," +
                ds.parsetext(payinfo.sessionkey)+ "," +
                ds.parsetext(Header.BSStoreCode)+ "" +
                ")", null, System.Data.CommandType.Text))
            {
                // A false return from RunQuery means the insert failed, and the caller gets an
                // exception.
                throw new Exception("交易创建失败");
            }
        }
        /// <summary>
        /// Sets status to code on the row that matches out_id, txtype and the refund number; the
        /// RunQuery result is ignored.
        /// </summary>
        public static void updatestatus(DataAccess ds, string code, string out_id, string txtype, string out_refund_req_no="")
        {
            // An empty out_refund_req_no matches rows where that column is NULL; otherwise the
            // column must equal the given number. The status <> code guard makes a repeated call
            // change nothing, so last_modify_date keeps the time of the first change.
            ds.RunQuery("update EB_ORDER_TB set last_modify_date = sysdate, status = " + ds.parsetext(code) + " where status <> " + ds.parsetext(code) + " and txtype = " + ds.parsetext(txtype) + " and out_refund_req_no " + (out_refund_req_no == "" ? " is null " : " = " + ds.parsetext(out_refund_req_no)) + " and out_id = " + ds.parsetext(out_id), null, System.Data.CommandType.Text);
        }
        /// <summary>
        /// Copies the gateway result onto the row with this out_id that has txtype 'SA' and no
        /// refund number; a row already at '30' is left untouched.
        /// </summary>
        public static void confirmorder(DataAccess ds, string status, tb_orderresult result)
        {
            ds.RunQuery("update EB_ORDER_TB set last_modify_date = sysdate, "+
                "trade_no = "+ds.parsetext(result.trade_no)+
                ",alipay_trade_no = "+ds.parsetext(result.alipay_trade_no) +
                ",buyer_id = "+ ds.parsetext(result.buyer_id == null ? "" : result.buyer_id) +
                ",buyer_alipay_id =" + ds.parsetext(result.buyer_alipay_id == null ? "" : result.buyer_alipay_id) +
                ",buyer_nick=" + ds.parsetext(result.buyer_nick == null ? "" : result.buyer_nick) +
                ",seller_id = " + ds.parsetext(result.seller_id == null ? "" : result.seller_id) +
                ",seller_nick = "+ds.parsetext(result.seller_nick == null ? "" : result.seller_nick) + 
                ",seller_alipay_id = "+ds.parsetext(result.seller_alipay_id == null ? "" : result.seller_alipay_id) + 
                ",amount = "+ds.parsetext(result.amount) + 
                ",couponfee = "+ds.parsetext(result.couponfee) +
                ",actualfee = "+ds.parsetext(result.actualfee) +
                ",status = "+ds.parsetext(status) + 
                ",RESULTEXTOBJ = "+ds.parsetext(result.paychannels)+
                "  where status <> '30' and out_refund_req_no is null and txtype = 'SA' and out_id = " + ds.parsetext(result.out_id), null, System.Data.CommandType.Text);
        }
        public static void confirmrefund(DataAccess ds, tb_payinfo payinfo, RequestHeader header, tb_orderresult result)
        {
            // When check_refundquery returns true, the existing 'SR' row with this refund number
            // is set to '30' and given the refund number; otherwise fillorder inserts a new row.
            if (common.common.check_refundquery(ds, header, result.out_refund_req_no))
            {
                ds.RunQuery("update EB_ORDER_TB set last_modify_date = sysdate, "+
                    "trade_no = "+ds.parsetext(result.trade_no)+
                    ",buyer_id = "+ds.parsetext(result.buyer_id)+
                    ",buyer_alipay_id ="+ds.parsetext(result.buyer_alipay_id)+
                    ",buyer_nick="+ds.parsetext(result.buyer_nick)+
                    ",seller_id = "+ds.parsetext(result.seller_id)+
                    ",seller_nick = "+ds.parsetext(result.seller_nick)+
                    ",seller_alipay_id = "+ds.parsetext(result.seller_alipay_id)+
                    ",status = '30',"+
                    "ALIPAY_REFUND_NO = "+ds.parsetext(result.alipay_refund_no)+
                    "  where status <> '30' and txtype = 'SR' and out_refund_req_no = " + ds.parsetext(result.out_refund_req_no)+
                    " and 1 = 1 ", null, System.Data.CommandType.Text);
            }
            else
            {
                fillorder(ds, payinfo, header, result);
            }
        }
        /// <summary>
        /// Inserts a row that is already at status '30', with txtype 'SA' and an empty refund
        /// number. The amounts and buyer and seller data come from result, and the till data and
        /// credentials come from header and payinfo. Unlike confirmorder, it passes null buyer
        /// fields to parsetext unchanged.
        /// </summary>
        public static void fillorder(DataAccess ds, tb_payinfo payinfo, RequestHeader header, tb_orderresult result)
        {
            ds.RunQuery("insert into EB_ORDER_TB(out_id,status,receipt_no,txtype,tillid,storecode,mallid,amount,couponfee,actualfee,crc,cashierno,terminal_type,out_refund_req_no,alipay_trade_no,"+
                "buyer_id,buyer_alipay_id,buyer_nick,seller_id,seller_nick,seller_alipay_id,txdate,appkey,appsecret,sessionkey,shopcode"+
                ")values("+
                ds.parsetext(result.out_id) + ",'30'," + ds.parsetext(result.out_id) + "," + ds.parsetext("SA") + "," +
                ds.parsetext(header.TillID) + "," + ds.parsetext(header.StoreCode) + "," + ds.parsetext(header.MallID) + "," +
                ds.parsetext(result.amount.ToString()) + "," + ds.parsetext(result.couponfee.ToString()) + "," + ds.parsetext(result.actualfee.ToString()) + "," +
                ds.parsetext(header.CRC) + "," + ds.parsetext(header.CashierNO) + "," + ds.parsetext(header.TerminalType) + "," +
                ds.parsetext("") + "," + ds.parsetext(result.alipay_trade_no) + "," +
                ds.parsetext(result.buyer_id) + "," + ds.parsetext(result.buyer_alipay_id) + "," + ds.parsetext(result.buyer_nick) + "," +
                ds.parsetext(result.seller_id) + "," + ds.parsetext(result.seller_nick) + "," + ds.parsetext(result.seller_alipay_id) + "," +
                ds.parsetext(header.TXDate) + "," +
                ds.parsetext(payinfo.appkey) + "," +
                ds.parsetext(payinfo.appsecret) + "," +
                ds.parsetext(payinfo.sessionkey)+ "," +
                ds.parsetext(header.BSStoreCode)+
                ")",
            null, System.Data.CommandType.Text);
        }
    }
}
