using System;

namespace SelriTo
{
    /// <summary>
    /// Header and RequestParam start out null; a caller that builds this type directly must set
    /// both before it is serialized.
    /// </summary>
    [Serializable]
    public class RefundRequest
    {
        /// <summary>
        /// 头部对象
        /// </summary>
        RequestHeader Header_;
        /// <summary>
        /// 头部对象
        /// </summary>
        public RequestHeader Header
        {
            get { return Header_; }
            set { Header_ = value; }
        }

        /// <summary>
        /// 参数对象
        /// </summary>
        refund_param RequestParam_;
        /// <summary>
        /// 参数对象
        /// </summary>
        public refund_param RequestParam
        {
            get { return RequestParam_; }
            set { RequestParam_ = value; }
        }
    }

    /// <summary>
    /// RefundOutID must be unique per refund request according to its own documentation, so reusing
    /// one for a second refund breaks that rule.
    /// </summary>
    [Serializable]
    public class refund_param
    {
        /// <summary>
        /// 退款方提供的退款请求号
        /// 请务必保证退款请求号的唯一性
        /// </summary>
        string RefundOutID_;
        /// <summary>
        /// 退款方提供的退款请求号
        /// 请务必保证退款请求号的唯一性
        /// </summary>
        public string RefundOutID
        {
            get { return RefundOutID_; }
            set { RefundOutID_ = value; }
        }


        /// <summary>
        /// 原扫码支付交易退款方提供的交易号
        /// </summary>
        string OutID_;
        /// <summary>
        /// 原扫码支付交易退款方提供的交易号
        /// </summary>
        public string OutID
        {
            get { return OutID_; }
            set { OutID_ = value; }
        }
        /// <summary>
        /// 原扫码支付交易支付平台提供的交易号
        /// </summary>
        string TradeNO_;
        /// <summary>
        /// 原扫码支付交易支付平台提供的交易号
        /// </summary>
        public string TradeNO
        {
            get { return TradeNO_; }
            set { TradeNO_ = value; }
        }

        /// <summary>
        /// 退款金额
        /// 需表达的金额单位由退款方与支付平台约定
        /// </summary>
        string RefundAmount_;
        /// <summary>
        /// 退款金额
        /// 需表达的金额单位由退款方与支付平台约定
        /// </summary>
        public string RefundAmount
        {
            // RefundAmount has no fixed unit; its meaning depends on the unit agreed with the
            // payment platform, so it cannot be compared with TotalFee without knowing that
            // agreement.
            get { return RefundAmount_; }
            set { RefundAmount_ = value; }
        }


        /// <summary>
        /// 原交易时间
        /// 从原交易单号信息中解析出的交易时间
        /// 日期 YYYYMMDD
        /// </summary>
        string OriginalTXDate_;
        /// <summary>
        /// 原交易时间
        /// 从原交易单号信息中解析出的交易时间
        /// 日期 YYYYMMDD
        /// </summary>
        public string OriginalTXDate
        {
            // OriginalTXDate is eight digits in YYYYMMDD form, for example "20151208", and is
            // taken from the original transaction number.
            get { return OriginalTXDate_; }
            set { OriginalTXDate_ = value; }
        }


        /// <summary>
        /// 扩展参数
        /// </summary>
        string ExtParam_;
        /// <summary>
        /// 扩展参数
        /// </summary>
        public string ExtParam
        {
            get { return ExtParam_; }
            set { ExtParam_ = value; }
        }

        /// <summary>
        /// 原扫码支付交易动态码
        /// </summary>
        string DynamicID_;
        /// <summary>
        /// 原扫码支付交易动态码
        /// </summary>
        public string DynamicID
        {
            get { return DynamicID_; }
            set { DynamicID_ = value; }
        }


        /// <summary>
        /// 交易金额
        /// 部分退款的情况下 本参数不为空
        /// 需表达的金额单位由退款方与支付平台约定
        /// </summary>
        string TotalFee_;
        /// <summary>
        /// 交易金额
        /// 部分退款的情况下 本参数不为空
        /// 需表达的金额单位由退款方与支付平台约定
        /// </summary>
        public string TotalFee
        {
            // TotalFee is expected to be non-empty for a partial refund, where RefundAmount is
            // smaller than the original transaction amount.
            get { return TotalFee_; }
            set { TotalFee_ = value; }
        }
    }
}
