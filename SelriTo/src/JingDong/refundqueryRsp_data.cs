/*
 * Holds one refund query result as a mutable object; each public property passes directly to its
 * own private field with no checks, so every value, including the amount, stays exactly as the
 * caller set it, and unset fields remain null.
 */
using System;

namespace SelriTo.JingDong
{
    public class refundqueryRsp_data
    {
        /// <summary>
        /// 订单号
        /// </summary>
        private String orderNo;
        /// <summary>
        /// 退款单号
        /// </summary>
        private String refundNo;
        /// <summary>
        /// 原交易号
        /// </summary>
        private String originalTradeNo;
        /// <summary>
        /// 商户号
        /// </summary>
        private String merchantNo;
        private String statusValue;
        /// <summary>
        /// Stored as text rather than a number, so callers must parse it before doing arithmetic,
        /// and an empty or unparseable value is not rejected here.
        /// </summary>
        private String refundAmount;
        /// <summary>
        /// 退款时间，格式为yyyy-MM-ddHH:mm:ss
        /// </summary>
        private String refundTime;
        public String order_no
        {
            get { return orderNo; }
            set { orderNo = value; }
        }
        public String refund_no
        {
            get { return refundNo; }
            set { refundNo = value; }
        }
        public String original_trade_no
        {
            get { return originalTradeNo; }
            set { originalTradeNo = value; }
        }
        public String merchant_no
        {
            get { return merchantNo; }
            set { merchantNo = value; }
        }
        /// <summary>
        /// Raw status text; no allowed values are defined here.
        /// </summary>
        public String status
        {
            get { return statusValue; }
            set { statusValue = value; }
        }
        public String refund_amount
        {
            get { return refundAmount; }
            set { refundAmount = value; }
        }
        public String refund_time
        {
            get { return refundTime; }
            set { refundTime = value; }
        }
    }
}
