/*
 * Holds out_trade_no, trade_no and total_fee as unchecked strings for an ali order query.
 * ali_cancel_req_param derives from it without adding members, so a cancel request carries exactly
 * these three fields.
 */
using System;

namespace SelriTo
{
    //支付宝订单查询请求参数
    [Serializable]
    public class ali_orderquery_req_param
    {
        private string _out_trade_no;
        public string out_trade_no
        {
            get { return _out_trade_no; }
            set { _out_trade_no = value; }
        }

        private string _trade_no;
        public string trade_no
        {
            get { return _trade_no; }
            set { _trade_no = value; }
        }

        private string _total_fee;
        public string total_fee
        {
            get { return _total_fee; }
            set { _total_fee = value; }
        }
    }
}
