/*
 * Holds five string keys for an ali refund query: the order pair out_trade_no and trade_no, plus
 * out_request_no, alipay_refund_no and refund_amount. No property validates or requires another,
 * so any combination may be left null.
 */
using System;

namespace SelriTo
{
    //支付宝退款查询请求参数
    [Serializable]
    public class ali_refundquery_req_param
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

        private string _out_request_no;
        public string out_request_no
        {
            get { return _out_request_no; }
            set { _out_request_no = value; }
        }

        private string _alipay_refund_no;
        public string alipay_refund_no
        {
            get { return _alipay_refund_no; }
            set { _alipay_refund_no = value; }
        }

        /// <summary>
        /// Stored unparsed. Nothing ties it to an ali_refund_req_param amount.
        /// </summary>
        private string _refund_amount;
        public string refund_amount
        {
            get { return _refund_amount; }
            set { _refund_amount = value; }
        }
    }
}
