/*
 * Records wallet payments and refunds for the overseas table EB_ORDER_ALI_OVERSEA, one row per
 * out_trade_no, txtype and out_request_no. createorder inserts a row at status '10' and
 * updatestatus moves it to another code. confirmorder completes the sale ('SA') row with trade and
 * buyer details. confirmrefund either completes an existing refund ('SR') row or, through
 * fillorder, inserts one already at '30'. The updates skip rows already at the target status or at
 * '30', so repeating a call changes nothing.
 */
using System.Web;
using Aop.Api;
using Aop.Api.Domain;
using Aop.Api.Request;
using Aop.Api.Response;
using Corelib;
using SelriTo.common;

namespace SelriTo.AlipayOverSea
{
    public class data_ctl
    {
        public static void createorder(DataAccess ds, string out_trade_no, RequestHeader req,
            string total_fee, string txtype, ali_payinfo payinfo, string out_request_no = "", string trade_no = "", string fee_type = "")
        {
            // total_fee must parse as a whole int, so "1500" passes but "15.00" or an empty string
            // throws before any insert; the original string, not tt, is what gets stored.
            int tt;
            if (!int.TryParse(total_fee, out tt))
            {
                throw new System.Exception("金额参数格式不正确");
            }
            // fee_type is written only by this insert and defaults to an empty value; a false
            // RunQuery result means no row was recorded, so the caller gets an exception.
            if (!ds.RunQuery(@"insert into EB_ORDER_ALI_OVERSEA(out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,out_request_no,trade_no,txdate,partner,key,fee_type,shopcode)values("
                   + ds.parse(out_trade_no) + @",'10'," + ds.parsetext(txtype) + "," + ds.parsetext(req.TillID) + @","
                   + ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," + ds.parsetext(total_fee.ToString()) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + @","
                   + ds.parsetext(req.TerminalType) + @"," + ds.parsetext(out_request_no) + @"," + ds.parsetext(trade_no) + @"," + ds.parsetext(req.TXDate) + "," + ds.parsetext(payinfo.partner)
                   + "," + ds.parsetext(payinfo.key) + "," + ds.parsetext(fee_type) + "," + ds.parsetext(req.BSStoreCode) + ")"))
            {
                throw new System.Exception("交易创建失败！");
            }
        }

        /// <summary>
        /// Because of the status &lt;&gt; code condition, a second call with the same code updates
        /// nothing and last_modify_date keeps its first value. An empty out_request_no matches rows
        /// where the column is null, which selects the sale row rather than a refund row.
        /// </summary>
        public static void updatestatus(DataAccess ds, string code, string out_trade_no, string txtype, string out_request_no = "")
        {
            //状态值不重复的时候修改
            ds.RunQuery("update EB_ORDER_ALI_OVERSEA set last_modify_date = sysdate, status = " + ds.parsetext(code)
                + @" where status <> " + ds.parsetext(code) + @" and txtype = " + ds.parsetext(txtype)
                + @" and out_request_no " + (out_request_no == "" ? " is null " : " = " + ds.parsetext(out_request_no)) + @" and out_trade_no = " + ds.parsetext(out_trade_no));
        }

        #region     确认刷卡结果，完成订单
        public static void confirmorder(DataAccess ds, string status, ali_orderresult result)
        {

            // The result is not checked, so matching zero rows, for example an order already at
            // '30', passes silently.
            ds.RunQuery(@"update EB_ORDER_ALI_OVERSEA set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no)
                + ",buyer_login_id = " + ds.parsetext(result.buyer_login_id)
                + @",buyer_user_id =" + ds.parsetext(result.buyer_user_id) + ",status = " + ds.parsetext(status)
                + @",RESULTEXTOBJ = ''  where status <> '30' and out_request_no is null and txtype = 'SA' and out_trade_no = " + ds.parsetext(result.out_trade_no));
        }
        #endregion

        #region     确认退款结果
        public static void confirmrefund(DataAccess ds, ali_payinfo payinfo, RequestHeader header, ali_orderresult result)
        {
            // The branch depends on whether check_refundquery finds the refund request by its
            // out_request_no.
            if (common.common.check_refundquery(ds, header, result.out_request_no))
            {
                // Rows already at '30' are excluded, so a repeated confirmation does not rewrite
                // ALIPAY_REFUND_NO.
                ds.RunQuery(@"update EB_ORDER_ALI_OVERSEA set last_modify_date = sysdate, trade_no = " + ds.parsetext(result.trade_no)
                        + ",buyer_login_id = " + ds.parsetext(result.buyer_login_id)
                        + @",buyer_user_id =" + ds.parsetext(result.buyer_user_id) + ",status = '30'" + @",ALIPAY_REFUND_NO = " + ds.parsetext(result.alipay_refund_no)
                        + @"  where status <> '30' and txtype = 'SR' and out_request_no = " + ds.parsetext(result.out_request_no) + " and out_trade_no = " + ds.parsetext(result.out_trade_no));
            }
            else
            {
                // 插入
                fillorder(ds, payinfo, header, result);
            }
        }

        #endregion

        public static void fillorder(DataAccess ds, ali_payinfo payinfo, RequestHeader req, ali_orderresult result)
        {
            // The new row is the refund itself, txtype 'SR' at status '30', with seller_id empty
            // and no fee_type column written.
            ds.RunQuery(@"insert into EB_ORDER_ALI_OVERSEA(out_trade_no,status,txtype,tillid,storecode,mallid,total_fee,crc,cashierno,terminal_type,out_request_no,alipay_refund_no,trade_no,seller_id,buyer_login_id,buyer_user_id,txdate,partner,key,shopcode)values("
                + ds.parse(result.out_trade_no) + @",'30'," + ds.parsetext("SR") + "," + ds.parsetext(req.TillID) + @","
                   + ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," + ds.parsetext(result.total_fee) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + @","
                   + ds.parsetext(req.TerminalType) + @"," + ds.parsetext(result.out_request_no) + @"," + ds.parsetext(result.alipay_refund_no) + @"," + ds.parsetext(result.trade_no) + @"," + ds.parsetext("") + @","
                   + ds.parsetext(result.buyer_login_id) + @"," + ds.parsetext(result.buyer_user_id) + @"," + ds.parsetext(req.TXDate) + @"," + ds.parsetext(payinfo.partner) + @"," + ds.parsetext(payinfo.key) + "," + ds.parsetext(req.BSStoreCode) + ")");
        }
    }
}
