/*
 * Defines serializable data holders for the refund response and for search, cancel, refund and
 * refund-query requests. Each class only stores values behind plain get/set properties, with no
 * logic or validation, so callers fill and read them directly. Amounts and dates are carried as
 * strings, so any parsing or format checking happens in the code that consumes these objects.
 */
using System;
using System.Web.Script.Serialization;
using Corelib;
using SelriTo.alipay;
using SelriTo.alipay.param;
using SelriTo.alipay.result;
using SelriTo.melviren.param;
using SelriTo.melviren.result;
using SelriTo.wx.param;
using SelriTo.wx.result;
using SelriTo.RabbitMqChannel;

namespace SelriTo
{
    #region
    /// <summary>
    /// 退款响应参数
    /// </summary>
    [Serializable()]
    public class refund_response
    {
        /// <summary>
        /// The header is created up front, so it is never null on a new response, unlike the four
        /// result properties, which stay null until something assigns them.
        /// </summary>
        public responseheader header = new responseheader();
        /// <summary>
        /// Each result slot holds the outcome for one payment channel; nothing here stops more than
        /// one from being set, so readers should check which ones are non-null.
        /// </summary>
        private tb_orderresult _tb_result;
        public tb_orderresult tb_result { get { return _tb_result; } set { _tb_result = value; } }
        private ali_orderresult _ali_result;
        public ali_orderresult ali_result { get { return _ali_result; } set { _ali_result = value; } }
        private wx_orderresult _wx_result;
        public wx_orderresult wx_result { get { return _wx_result; } set { _wx_result = value; } }
        private melviren_orderresult _melviren_result;
        public melviren_orderresult melviren_result { get { return _melviren_result; } set { _melviren_result = value; } }
    }

    /// <summary>
    /// 查询请求参数
    /// </summary>
    [Serializable()]
    public class tb_search_req_param
    {
        /// <summary>
        /// from_date and to_date bound the search, but as plain strings nothing here checks their
        /// order or format.
        /// </summary>
        private string _from_date;//起始日期
        public string from_date { get { return _from_date; } set { _from_date = value; } }
        private string _to_date;//结束日期
        public string to_date { get { return _to_date; } set { _to_date = value; } }
        /// <summary>
        /// Every filter is optional at this level: unset properties stay null, and the class
        /// requires no particular one.
        /// </summary>
        private string _alipay_order_id;//支付宝订单号
        public string alipay_order_id { get { return _alipay_order_id; } set { _alipay_order_id = value; } }
        private string _out_id;//商户外部订单号,商户订单号不能含有中文字符
        public string out_id { get { return _out_id; } set { _out_id = value; } }
        private string _storecode;//门店号
        public string storecode { get { return _storecode; } set { _storecode = value; } }
        private string _tillid;//收银机号
        public string tillid { get { return _tillid; } set { _tillid = value; } }
        private string _txdate;//交易日期
        public string txdate { get { return _txdate; } set { _txdate = value; } }
    }

    /// <summary>
    /// 撤销请求参数
    /// </summary>
    [Serializable()]
    public class tb_cancel_req_param : tb_orderquery_req_param
    {
   
    }

    /// <summary>
    /// 退款请求参数
    /// </summary>
    [Serializable()]
    public class tb_refund_req_param
    {
        private string _out_id;//商户外部订单号,商户订单号不能含有中文字
        public string out_id { get { return _out_id; } set { _out_id = value; } }
        private string _alipay_trade_no;//支付宝订单号
        public string alipay_trade_no { get { return _alipay_trade_no; } set { _alipay_trade_no = value; } }
        private string _org_txdate;//原交易日期
        public string org_txdate { get { return _org_txdate; } set { _org_txdate = value; } }
        /// <summary>
        /// The amount is a string, so a value such as "12.50" passes through unchanged; this class
        /// does no conversion or range check.
        /// </summary>
        private string _refund_amount;//退款金额
        public string refund_amount { get { return _refund_amount; } set { _refund_amount = value; } }
    }

    /// <summary>
    /// 退款查询请求参数
    /// </summary>
    [Serializable()]
    public class tb_refundquery_req_param
    {
        /// <summary>
        /// The query carries two sets of identifiers: those of the original payment and those of
        /// the original refund, each in merchant and Alipay forms.
        /// </summary>
        private string _out_id;//原支付时商户外部订单号
        public string out_id { get { return _out_id; } set { _out_id = value; } }
        private string _alipay_trade_no;//原下单时支付宝的交易号
        public string alipay_trade_no { get { return _alipay_trade_no; } set { _alipay_trade_no = value; } }
        private string _out_refund_req_no;//原退款时商户外部订单号
        public string out_refund_req_no { get { return _out_refund_req_no; } set { _out_refund_req_no = value; } }
        private string _alipay_refund_no;//原退款时支付宝返回的退款号
        public string alipay_refund_no { get { return _alipay_refund_no; } set { _alipay_refund_no = value; } }
        /// <summary>
        /// With the unit given as yuan, "1.00" here means one yuan.
        /// </summary>
        private string _refund_amount;//退款金额(货币单位为元)
        public string refund_amount { get { return _refund_amount; } set { _refund_amount = value; } }
    }
    #endregion
}
