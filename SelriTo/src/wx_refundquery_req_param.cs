/*
 * Holds wx refund-query keys: out_trade_no and trade_no for the order, out_refund_no, refund_id
 * and refund_fee. Each property is an independent get/set with no validation, so any subset may be
 * set and the rest stay null.
 */
using System;

namespace SelriTo
{
    //微信退款查询请求参数
    [Serializable]
    public class wx_refundquery_req_param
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

        private string _out_refund_no;
        public string out_refund_no
        {
            get { return _out_refund_no; }
            set { _out_refund_no = value; }
        }

        private string _refund_id;
        public string refund_id
        {
            get { return _refund_id; }
            set { _refund_id = value; }
        }

        /// <summary>
        /// Unparsed amount string, named as in wx_refund_req_param.
        /// </summary>
        private string _refund_fee;
        public string refund_fee
        {
            get { return _refund_fee; }
            set { _refund_fee = value; }
        }
    }
}
