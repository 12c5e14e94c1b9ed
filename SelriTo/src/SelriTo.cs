/*
 * Plain serializable data holders for a payment service. createandpay_param carries the fields of
 * a face-to-face charge request, and OrderResult describes one order or refund. The response
 * classes pair a ResponseHeader with either a single OrderResult or a searchresult holding many of
 * them. No class validates or converts anything: amounts, dates and statuses are all kept as
 * strings, so callers parse and format them. Each response creates its header when it is
 * constructed, but its Result stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace SelriTo
{
    #region 入参专区

    /// <summary>
    /// 当面付收款
    /// </summary>
    [Serializable]
    public class createandpay_param
    {
        /// <summary>
        /// The same OutID field appears in OrderResult, so a returned result can be matched to this
        /// request by comparing the two values.
        /// </summary>
        public string OutID { get; set; }  //商户支付订单号
        public string DynamicID { get; set; } //动态码
        /// <summary>
        /// The amount is a string, and no numeric type or format is enforced here, so the caller
        /// chooses the notation.
        /// </summary>
        public string TotalFee { get; set; }  //交易金额
        public string Subject { get; set; }   //支付名称
        public string ExtParam { get; set; }  //扩展参数
    }

    #endregion

    #region 出参专区

    /// <summary>
    /// 订单支付详细情况
    /// </summary>
    [Serializable]
    public class OrderResult
    {
        /// <summary>
        /// Every field is a string, including fees and dates. The refund fields sit beside the
        /// payment ones because RefundResponse reuses this type for refund results.
        /// </summary>
        public string SN { get; set; }
        public string TotalFee { get; set; }
        public string ActualFee { get; set; }
        public string CouponFee { get; set; }
        public string TradeNO { get; set; }
        public string OutID { get; set; }
        public string BuyerID { get; set; }
        public string RefundOutID { get; set; }
        public string RefundTradeNO { get; set; }
        public string TXType { get; set; }
        public string Status { get; set; }
        public string TXdate { get; set; }
        public string OfficialDate { get; set; }
        public string ExtResult { get; set; }
    }

    [Serializable]
    public class OrderQueryResponse
    {
        /// <summary>
        /// 查询返回结果
        /// </summary>
        private OrderResult _result;
        public OrderResult Result { get { return _result; } set { _result = value; }}
        /// <summary>
        /// Header is a public field initialized inline, while the other responses set a property in
        /// their constructor. Either way a new response starts with a non-null header that callers
        /// can still replace.
        /// </summary>
        public ResponseHeader Header = new ResponseHeader();
    }

    [Serializable]
    public class RefundResponse
    {
        private ResponseHeader _header;
        private OrderResult _result;
        /// <summary>
        /// Creating the header here means Header is non-null right after construction, while Result
        /// remains null.
        /// </summary>
        public RefundResponse(){Header = new ResponseHeader();}
        public ResponseHeader Header { get { return _header; } set { _header = value; } }
        public OrderResult Result { get { return _result; } set { _result = value; } }
    }

    [Serializable]
    public class SearchResponse
    {
        private ResponseHeader _header;
        private searchresult _result;
        public SearchResponse(){Header = new ResponseHeader();}
        public ResponseHeader Header { get { return _header; } set { _header = value; } }
        public searchresult Result { get { return _result; } set { _result = value; } }
    }

    [Serializable]
    public class searchresult
    {
        /// <summary>
        /// 筛选出的记录
        /// </summary>
        private int                   _recordcount;
        /// <summary>
        /// RecordCount is stored separately and is not derived from this list, so the two can
        /// differ. For example, a count of 50 alongside a list of 10 entries is representable.
        /// OrderResults is null until assigned.
        /// </summary>
        private List<OrderResult>    _orderresults;
        public int RecordCount { get { return _recordcount; } set { _recordcount = value; } }
        public List<OrderResult> OrderResults { get { return _orderresults; } set { _orderresults = value; } }
    }

    [Serializable]
    public class PayChannel
    {
        /// <summary>
        /// 支持的支付方式
        /// </summary>
        private string _channel;//方式
        /// <summary>
        /// Fee is a string like the other amounts, with no format enforced.
        /// </summary>
        private string _fee;//交易费用
        private string _paymentcode;//支付识别码
        private string _name;//方式名称
        public string Channel { get { return _channel; } set { _channel = value; } }
        public string Fee { get { return _fee; } set { _fee = value; } }
        public string PaymentCode { get { return _paymentcode; } set { _paymentcode = value; } }
        public string Name { get { return _name; } set { _name = value; } }
    }

    #endregion


    /// <summary>
    /// Holds the seller ID, a type value and extension text. Unlike the classes above, it is not
    /// marked [Serializable].
    /// </summary>
    public class OnlineRequestHeader
    {
        /// <summary>
        /// 请求头
        /// </summary>
        private string _sellerid;
        private string _type;
        private string _extparam;
        public string SellerID { get { return _sellerid; } set { _sellerid = value; } }
        public string Type { get { return _type; } set { _type = value; } }
        public string ExtParam { get { return _extparam; } set { _extparam = value; } }
    }
}
