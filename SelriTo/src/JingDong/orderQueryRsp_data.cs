/*
 * Holds the fields of one order query result as a plain mutable object: each public property reads
 * and writes one private field directly, with no checking, trimming or conversion, so whatever a
 * caller assigns is returned unchanged.
 */
using System;

namespace SelriTo.JingDong
{
    public class orderQueryRsp_data
    {
        /// <summary>
        /// 订单号
        /// </summary>
        private String orderNo;
        private String tradeNo;
        /// <summary>
        /// 商户编号
        /// </summary>
        private String merchantNo;
        private String userValue;
        private String payTime;
        /// <summary>
        /// Stays 0 until set, so a missing value and a real zero look the same to readers of
        /// promotionAmount.
        /// </summary>
        private double promotionAmountValue;
        private String descValue;
        /// <summary>
        /// Status is kept as raw text, and this class defines no set of allowed values.
        /// </summary>
        private String statusValue;
        public String order_no
        {
            get { return orderNo; }
            set { orderNo = value; }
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
        public String user
        {
            get { return userValue; }
            set { userValue = value; }
        }
        public String pay_time
        {
            get { return payTime; }
            set { payTime = value; }
        }
        public double promotionAmount
        {
            get { return promotionAmountValue; }
            set { promotionAmountValue = value; }
        }
        public String desc
        {
            get { return descValue; }
            set { descValue = value; }
        }
        public String status
        {
            get { return statusValue; }
            set { statusValue = value; }
        }
    }
}
