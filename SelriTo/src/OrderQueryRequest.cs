using System;

namespace SelriTo
{
    /// <summary>
    /// Every field is carried as text, so an amount or identifier passes through this class exactly
    /// as the caller wrote it, with no parsing or range check here.
    /// </summary>
    [Serializable]
    public class OrderQueryRequest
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
        orderquery_param RequestParam_;
        /// <summary>
        /// 参数对象
        /// </summary>
        public orderquery_param RequestParam
        {
            get { return RequestParam_; }
            set { RequestParam_ = value; }
        }


    }

    /// <summary>
    /// TotalFee is documented as a whole number of fen; a value such as "1250" means 12.50 yuan,
    /// and "12.50" does not fit that rule.
    /// </summary>
    [Serializable]
    public class orderquery_param
    {
        /// <summary>
        /// 二维码请求返回的方案编号。
        /// 可以是以下一种：StoreCode+TillID+OutID 
        /// 也可以是 TID + OutID
        /// </summary>
        string OutID_;
        /// <summary>
        /// 二维码请求返回的方案编号。
        /// 可以是以下一种：StoreCode+TillID+OutID 
        /// 也可以是 TID + OutID
        /// </summary>
        public string OutID
        {
            get { return OutID_; }
            set { OutID_ = value; }
        }

        /// <summary>
        /// 支付平台的交易号
        /// </summary>
        string TradeNO_;
        /// <summary>
        /// 支付平台的交易号
        /// </summary>
        public string TradeNO
        {
            get { return TradeNO_; }
            set { TradeNO_ = value; }
        }

        /// <summary>
        /// 总金额 整数 单位：分人民币
        /// </summary>
        string TotalFee_;
        /// <summary>
        /// 总金额 整数 单位：分人民币
        /// </summary>
        public string TotalFee
        {
            get { return TotalFee_; }
            set { TotalFee_ = value; }
        }

        /// <summary>
        /// 扩展参数    xml 格式的文本 
        /// 目前 区域渠道 的 PID 需要设　置　在这里
        /// </summary>
        string ExtParam_;
        /// <summary>
        /// 扩展参数    xml 格式的文本 
        /// 目前 区域渠道 的 PID 需要设　置　在这里
        /// </summary>
        public string ExtParam
        {
            // ExtParam is free XML text; this class neither validates nor escapes it, so the
            // caller must supply well-formed XML.
            get { return ExtParam_; }
            set { ExtParam_ = value; }
        }
    }
}
