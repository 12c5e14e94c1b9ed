/*
 * Serializable refund query body with two pairs of identifiers: out_id and trade_no for the
 * original order, and refund_out_id and refund_trade_no for the refund itself. It also holds the
 * refund amount. All five are strings with no checks, so unset fields stay null.
 */
using System;

namespace SelriTo
{
    [Serializable]
    public class melviren_refundquery_req_param
    {

        private string  _out_id;
        /// <summary>
        /// 原订单订单号
        /// </summary>
        public string out_id
        {
            get { return _out_id; }
            set { _out_id = value; }
        }

        private string _trade_no;
        /// <summary>
        /// 原订单交易号
        /// </summary>
        public string trade_no
        {
            get { return _trade_no; }
            set { _trade_no = value; }
        }
        private string _refund_out_id;
        /// <summary>
        /// 退款订单订单号
        /// </summary>
        public string refund_out_id
        {
            get { return _refund_out_id; }
            set { _refund_out_id = value; }
        }

        private string _refund_trade_no;
        /// <summary>
        /// 退款交易号
        /// </summary>
        public string refund_trade_no
        {
            get { return _refund_trade_no; }
            set { _refund_trade_no = value; }
        }

        private string _refund_amount;
        /// <summary>
        /// 退款金额
        /// </summary>
        public string refund_amount
        {
            // Kept as a string, like the refund request's refund_amount, which is counted in fen.
            // This class does not state or check a unit itself.
            get { return _refund_amount; }
            set { _refund_amount = value; }
        }
        
    }
}
