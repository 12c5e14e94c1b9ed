/*
 * Plain data classes that describe replies from a payment gateway's order-initialisation,
 * barcode-payment, query, cancel and refund-query calls. Each reply class inherits the three
 * result fields of Rsp_base and adds one data property whose type holds the payload for that call.
 * Every member is a get/set property over a private field, with no validation.
 */
using System;

namespace SelriTo.JingDong
{
    /// <summary>
    /// Result fields shared by every reply. All three are strings, so the success flag is read as
    /// text, not as a number or bool.
    /// </summary>
    public class Rsp_base
    {
        //0-success，1-false
        private string _is_success;
        //错误码
        private string _fail_code;
        //错误原因
        private string _fail_reason;
        public string is_success
        {
            get { return _is_success; }
            set { _is_success = value; }
        }
        public string fail_code
        {
            get { return _fail_code; }
            set { _fail_code = value; }
        }
        public string fail_reason
        {
            get { return _fail_reason; }
            set { _fail_reason = value; }
        }
    }
    #region 初始化受理订单接口
    /// <summary>
    /// Reply to the order-initialisation call; its payload carries only the QR code string.
    /// </summary>
    public class unifiedorderRsp : Rsp_base
    {
        private unifiedorderRsp_data _data;
        public unifiedorderRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    public class unifiedorderRsp_data
    {
        //二维码串
        private string _qrcode;
        public string qrcode
        {
            get { return _qrcode; }
            set { _qrcode = value; }
        }
    }
    #endregion
    #region 条码支付接口
    /// <summary>
    /// Reply to the barcode payment call; data stays null until something assigns it.
    /// </summary>
    public class micropayRsp : Rsp_base
    {
        private micropayRsp_data _data;
        public micropayRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    /// <summary>
    /// Payment details: the two money values are Double, while pay_time and every identifier are
    /// kept as raw strings without parsing.
    /// </summary>
    public class micropayRsp_data
    {
        //订单金额
        private Double _amount;
        //我们的唯一流水号
        private string _order_no;
        //京东返回的交易号
        private string _trade_no;
        //标识用户唯一标识
        private string _user;
        //优惠金额
        private Double _promotionAmount;
        //商户号
        private string _merchant_no;
        //支付时间
        private string _pay_time;
        //门店编号
        private string _sub_mer;
        //收银员编号
        private string _term_no;
        //额外信息
        private string _extra_info;
        public Double amount
        {
            get { return _amount; }
            set { _amount = value; }
        }
        public string order_no
        {
            get { return _order_no; }
            set { _order_no = value; }
        }
        public string trade_no
        {
            get { return _trade_no; }
            set { _trade_no = value; }
        }
        public string user
        {
            get { return _user; }
            set { _user = value; }
        }
        public Double promotionAmount
        {
            get { return _promotionAmount; }
            set { _promotionAmount = value; }
        }
        public string merchant_no
        {
            get { return _merchant_no; }
            set { _merchant_no = value; }
        }
        public string pay_time
        {
            get { return _pay_time; }
            set { _pay_time = value; }
        }
        public string sub_mer
        {
            get { return _sub_mer; }
            set { _sub_mer = value; }
        }
        public string term_no
        {
            get { return _term_no; }
            set { _term_no = value; }
        }
        public string extra_info
        {
            get { return _extra_info; }
            set { _extra_info = value; }
        }
    }
    #endregion
    #region 订单查询
    /// <summary>
    /// Reply to the order query; orderQueryRsp_data supplies the payload.
    /// </summary>
    public class orderQueryRsp : Rsp_base
    {
        private orderQueryRsp_data _data;
        public orderQueryRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    #endregion
    #region 撤销接口
    /// <summary>
    /// Reply to the cancel call, wrapping orderRefundRsp_data.
    /// </summary>
    public class orderRefundRsp : Rsp_base
    {
        private orderRefundRsp_data _data;
        public orderRefundRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    #endregion
    #region 退款查询
    /// <summary>
    /// Reply to the refund query, wrapping refundqueryRsp_data.
    /// </summary>
    public class refundqueryRsp : Rsp_base
    {
        private refundqueryRsp_data _data;
        public refundqueryRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    #endregion
}
