using System;

namespace SelriTo
{
    /// <summary>
    /// BLOB 批量下载类
    /// </summary>
    [Serializable]
    public class SearchRequest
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
        search_param RequestParam_;
        /// <summary>
        /// 参数对象
        /// </summary>
        public search_param RequestParam
        {
            get { return RequestParam_; }
            set { RequestParam_ = value; }
        }
    }
    /// <summary>
    /// BLOB 批量下载参数类
    /// </summary>
    [Serializable]
    public class search_param
    {
        /// <summary>
        /// 查询日期起始值 
        /// 20151208 十进制 char型
        /// </summary>
        string FromDate_;
        /// <summary>
        /// 查询日期起始值 
        /// 20151208 十进制 char型
        /// </summary>
        public string FromDate
        {
            // FromDate and ToDate are eight-digit decimal strings such as "20151208" to
            // "20151209"; the span between them should not exceed 63 days.
            get { return FromDate_; }
            set { FromDate_ = value; }
        }


        /// <summary>
        /// 查询日期结束值 
        /// 注意 起始日期和结束日期的间隔不要超过63天(支持扩展)
        /// 20151209 十进制 char型
        /// </summary>
        string ToDate_;
        /// <summary>
        /// 查询日期结束值 
        /// 注意 起始日期和结束日期的间隔不要超过63天(支持扩展)
        /// 20151209 十进制 char型
        /// </summary>
        public string ToDate
        {
            get { return ToDate_; }
            set { ToDate_ = value; }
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
            // OutID, TradeNo, StoreCode and TillID narrow the search and may be left unset.
            get { return OutID_; }
            set { OutID_ = value; }
        }
        /// <summary>
        /// 原扫码支付交易支付平台提供的交易号
        /// </summary>
        string TradeNo_;
        /// <summary>
        /// 原扫码支付交易支付平台提供的交易号
        /// </summary>
        public string TradeNo
        {
            get { return TradeNo_; }
            set { TradeNo_ = value; }
        }

        /// <summary>
        /// 查询 交易点号
        /// </summary>
        string StoreCode_;
        /// <summary>
        /// 查询 交易点号
        /// </summary>
        public string StoreCode
        {
            get { return StoreCode_; }
            set { StoreCode_ = value; }
        }
        /// <summary>
        /// 查询 交易点的终端号
        /// </summary>
        string TillID_;
        /// <summary>
        /// 查询 交易点的终端号
        /// </summary>
        public string TillID
        {
            get { return TillID_; }
            set { TillID_ = value; }
        }

        /// <summary>
        /// 查询 交易代码 为 02付款 03 退款 
        /// 具体参见文档[支付应答码及交易码.xls]
        /// </summary>
        string TXDate_;
        /// <summary>
        /// 查询 交易代码 为 02付款 03 退款 
        /// 具体参见文档[支付应答码及交易码.xls]
        /// </summary>
        public string TXDate
        {
            // Despite its name, TXDate holds a transaction code, "02" for payment and "03" for
            // refund, not a date.
            get { return TXDate_; }
            set { TXDate_ = value; }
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

    }
}
