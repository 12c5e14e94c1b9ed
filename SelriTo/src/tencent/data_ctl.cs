/*
 * Writes and updates order rows in EB_ORDER_WX, building each SQL statement as text with every
 * value passed through ds.parse or ds.parsetext. createorder inserts a row at status 10, and
 * updatestatus moves a sale or refund row to a new status code. confirmorder writes the paid
 * result onto a sale. confirmrefund either marks an existing refund row done or, through
 * fillorder, inserts a row that is already complete.
 */
using System;
using Corelib;

namespace SelriTo.tencent
{
    class data_ctl
    {
        /// <summary>
        /// total_fee must parse as an int, or the method throws before any insert. The row starts
        /// at status 10 and also stores the request header fields and the payinfo keys. A false
        /// result from RunQuery is turned into a "transaction creation failed" exception.
        /// </summary>
        public static void createorder(wx_payinfo payinfo, DataAccess ds, string out_trade_no, RequestHeader req, string total_fee, string body, string txtype, string out_refund_no = "", string trade_no = "", string openid = "")
        {
            int int_fee;
            if (!int.TryParse(total_fee, out int_fee))
                throw new Exception("金额参数格式不正确");
            if (!ds.RunQuery("insert into EB_ORDER_WX(out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,body,crc,cashierno,terminal_type,out_refund_no,trade_no,txdate,openid,APPID,APPKEY,PARTNERKEY,PARTNERID,shopcode)" +
                "values(" + ds.parse(out_trade_no) + ",'10'," + ds.parsetext(txtype) + "," +
                ds.parsetext(req.TillID) + ","+ds.parsetext(req.StoreCode) + "," +ds.parsetext(req.MallID)+","+ ds.parsetext(total_fee.ToString()) + "," + ds.parsetext(body) + "," + ds.parsetext(req.CRC) + "," +
                ds.parsetext(req.CashierNO) + "," +  ds.parsetext(req.TerminalType) + "," + ds.parsetext(out_refund_no) + "," + ds.parsetext(trade_no) + "," + ds.parsetext(req.TXDate) + "," +
                ds.parsetext(openid) + "," + ds.parsetext(payinfo.appid) + "," + ds.parsetext(payinfo.appkey) + "," + ds.parsetext(payinfo.partnerkey) + "," + ds.parsetext(payinfo.partnerid) + "," +  ds.parsetext(req.BSStoreCode) + ")"))
                throw new Exception("交易创建失败！");
        }


        /// <summary>
        /// An empty out_refund_no matches rows whose out_refund_no is null, meaning sales. The
        /// status &lt;&gt; code condition makes a repeated call with the same code change nothing
        /// and leaves last_modify_date as it is.
        /// </summary>
        public static void updatestatus(DataAccess ds,string code, string out_trade_no, string txtype, string out_refund_no = "")
        {
            ds.RunQuery("update EB_ORDER_WX set last_modify_date = sysdate, status = " + ds.parsetext(code) +
            " where status <> " + ds.parsetext(code) + " and txtype = " + ds.parsetext(txtype) + " and out_refund_no " +
            (out_refund_no == "" ? " is null " : " = " + ds.parsetext(out_refund_no)) + " and out_trade_no = " + ds.parsetext(out_trade_no) + "");
        }

        /// <summary>
        /// Only affects a sale row (type SA, no refund number) that is not yet at status 30, so a
        /// second confirmation does not overwrite it. RESULTEXTOBJ is reset to an empty value.
        /// </summary>
        public static void confirmorder(DataAccess ds,string status, wx_orderresult result)
        {
            ds.RunQuery("update EB_ORDER_WX set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no) + ",status = " + ds.parsetext(status) + ",actualfee = " + ds.parsetext(result.actualfee) +
             ",couponfee = " + ds.parsetext(result.couponfee) + ",openid = " + ds.parsetext(result.openid) + ",RESULTEXTOBJ = ''  where status <> '30' and out_refund_no is null and "
             + "txtype = 'SA' and out_trade_no = " + ds.parsetext(result.out_trade_no) + "");
        }

        public static void confirmrefund(DataAccess ds, wx_payinfo payinfo, RequestHeader header, wx_orderresult result)
        {
          
                // When check_refundquery returns true for this refund number, the existing SR row
                // is set to status 30 with the refund id. Otherwise a finished row is inserted
                // through fillorder.
                if (common.common.check_refundquery(ds, header, result.out_refund_no))
                {
                    ds.RunQuery("update EB_ORDER_WX set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no) + ",status = '30',REFUND_ID = " + ds.parsetext(result.refund_id) + 
                   "  where status <> '30' and txtype = 'SR' and out_refund_no = " + ds.parsetext(result.out_refund_no) + " and 1 = 1 ");
                }
                else
                {
                    fillorder(ds, payinfo, header, result);
                }
        }

        /// <summary>
        /// Inserts a row already at status 30. The type is SR when out_refund_no is present and SA
        /// otherwise. Unlike createorder, the RunQuery result is not checked.
        /// </summary>
        public static void fillorder(DataAccess ds, wx_payinfo payinfo, RequestHeader req, wx_orderresult result)
        {
            ds.RunQuery("insert into EB_ORDER_WX(out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,out_refund_no,refund_id,trade_no,txdate,openid,actualfee,couponfee,appid,partnerkey,shopcode)values(" + ds.parse(result.out_trade_no) + ",'30'," +
               ds.parsetext(string.IsNullOrEmpty(result.out_refund_no) ? "SA" : "SR") + "," + ds.parsetext(req.TillID) +   "," + ds.parsetext(req.StoreCode) + "," +  ds.parsetext(req.MallID) + "," + ds.parsetext(result.total_fee) + "," + ds.parsetext(req.CRC) + "," +
                ds.parsetext(req.CashierNO) + "," + ds.parsetext(req.TerminalType) + "," + ds.parsetext(result.out_refund_no) + "," + ds.parsetext(result.refund_id) + "," + ds.parsetext(result.trade_no) + "," +
                ds.parsetext(req.TXDate) + "," + ds.parsetext(result.openid) + "," + ds.parsetext(result.actualfee) + "," + ds.parsetext(result.couponfee) + "," + ds.parsetext(payinfo.appid) + "," +
                ds.parsetext(payinfo.partnerkey) + "," + ds.parsetext(req.BSStoreCode) +  ")");
        }



    }
}
