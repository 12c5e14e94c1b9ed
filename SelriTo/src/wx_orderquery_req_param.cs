/*
 * Holds out_trade_no, trade_no and total_fee strings for a wx order query. wx_cancel_req_param
 * inherits it with nothing added, so a cancel request uses exactly these three fields.
 */
using System;

namespace SelriTo
{
    //微信订单查询接口请求参数
    [Serializable]
    public class wx_orderquery_req_param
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
