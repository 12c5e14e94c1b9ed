/*
 * Serializable refund request body that names the original order by out_id and trade_no and gives
 * the amount to refund in fen as a string.
 */
using System;

namespace SelriTo
{
    [Serializable]
    public class melviren_refund_req_param
    {
        private string _out_id;
        /// <summary>
        /// 原订单订单号，不能为空
        /// </summary>
        public string out_id
        {
            get { return _out_id; }
            set { _out_id = value; }
        }

        private string _trade_no;
        /// <summary>
        /// 交易平台订单号，不能为空
        /// </summary>
        public string trade_no
        {
            get { return _trade_no; }
            set { _trade_no = value; }
        }

        private string _refund_amount;
        /// <summary>
        /// 退款金额，单位是分，不能为空
        /// </summary>
        public string refund_amount
        {
            // The setters accept any string, null or empty included. For example, a refund of 3
            // yuan is given as "300".
            get { return _refund_amount; }
            set { _refund_amount = value; }
        }
        
    }
}
