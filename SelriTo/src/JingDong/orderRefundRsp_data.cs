/*
 * Carries the fields of one refund result as a mutable object whose lowercase, underscore-named
 * properties each pass straight through to one private field without validation; string fields
 * start as null and amount starts at 0 until assigned.
 */
using System;

namespace SelriTo.JingDong
{
    public class orderRefundRsp_data
    {
        /// <summary>
        /// 订单号
        /// </summary>
        private String orderNo;
        /// <summary>
        /// 退款单号
        /// </summary>
        private String refundNo;
        private String tradeNo;
        /// <summary>
        /// 商户号
        /// </summary>
        private String merchantNo;
        private String statusValue;
        /// <summary>
        /// 退款金额
        /// </summary>
        private double amountValue;
        /// <summary>
        /// 退款时间，格式为yyyy-MM-ddHH:mm:ss
        /// </summary>
        private String refundTime;
        /// <summary>
        /// Free text with no length or content rule applied here.
        /// </summary>
        private String noteValue;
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
        public String trade_no
        {
            get { return tradeNo; }
            set { tradeNo = value; }
        }
        public String merchant_no
        {
            get { return merchantNo; }
            set { merchantNo = value; }
        }
        public String status
        {
            get { return statusValue; }
            set { statusValue = value; }
        }
        /// <summary>
        /// Unlike refund_amount on refundqueryRsp_data, this amount is a number, so code copying
        /// values between the two classes must convert it.
        /// </summary>
        public double amount
        {
            get { return amountValue; }
            set { amountValue = value; }
        }
        /// <summary>
        /// Kept as text, so the format noted on the field is not checked when set.
        /// </summary>
        public String refund_time
        {
            get { return refundTime; }
            set { refundTime = value; }
        }
        public String note
        {
            get { return noteValue; }
            set { noteValue = value; }
        }
    }
}
