/*
 * Holds the inputs for an ali refund: out_trade_no, trade_no, org_txdate and refund_amount, all as
 * strings.
 */
using System;

namespace SelriTo
{
    //支付宝退款请求参数
    [Serializable]
    public class ali_refund_req_param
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
        /// Refund amount kept as text. Nothing here compares it with an order's total_fee or checks
        /// that it is positive.
        /// </summary>
        private string _refund_amount;
        public string refund_amount
        {
            get { return _refund_amount; }
            set { _refund_amount = value; }
        }
    }
}
