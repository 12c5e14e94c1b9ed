/*
 * Holds out_trade_no, trade_no, org_txdate and refund_fee strings for a wx refund. The layout
 * matches ali_refund_req_param except that the amount is named refund_fee.
 */
using System;

namespace SelriTo
{
    //微信退款请求参数
    [Serializable]
    public class wx_refund_req_param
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

        
        private string _org_txdate;
        public string org_txdate
        {
            get { return _org_txdate; }
            set { _org_txdate = value; }
        }

        /// <summary>
        /// Kept as text. Nothing here checks it against the order's total_fee.
        /// </summary>
        private string _refund_fee;
        public string refund_fee
        {
            get { return _refund_fee; }
            set { _refund_fee = value; }
        }
    }
}
