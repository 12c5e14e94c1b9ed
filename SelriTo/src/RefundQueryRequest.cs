using System;

namespace SelriTo
{
    [Serializable]
    public class RefundQueryRequest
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
        refundquery_param RequestParam_;
        /// <summary>
        /// 参数对象
        /// </summary>
        public refundquery_param RequestParam
        {
            get { return RequestParam_; }
            set { RequestParam_ = value; }
        }
    }

    /// <summary>
    /// Only one of RefundOutID and RefundTradeNO is meant to identify the refund being queried; the
    /// other is left unset.
    /// </summary>
    [Serializable]
    public class refundquery_param
    {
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
        /// 退款方提供的退款请求号
        /// 请务必保证退款请求号的唯一性
        /// 同 blobfile.outid_ 查询退款 
        /// 退款方提供的退款请求号与支付平台
        /// 提供的退款请求号 请使用其中之一查询
        /// </summary>
        string RefundOutID_;
        /// <summary>
        /// 退款方提供的退款请求号
        /// 请务必保证退款请求号的唯一性
        /// 同 blobfile.outid_ 查询退款 
        /// 退款方提供的退款请求号与支付平台
        /// 提供的退款请求号 请使用其中之一查询
        /// </summary>
        public string RefundOutID
        {
            // RefundOutID is the refunder's own request number and carries the same uniqueness
            // rule as in refund_param.
            get { return RefundOutID_; }
            set { RefundOutID_ = value; }
        }

        /// <summary>
        /// 支付平台提供的退款请求号
        /// 同 blobfile.tradeno_ 查询退款 
        /// 支付平台提供的退款请求号与退款方
        /// 提供的退款请求号请使用其中之一查询
        /// </summary>
        string RefundTradeNO_;
        /// <summary>
        /// 支付平台提供的退款请求号
        /// 同 blobfile.tradeno_ 查询退款 
        /// 支付平台提供的退款请求号与退款方
        /// 提供的退款请求号请使用其中之一查询
        /// </summary>
        public string RefundTradeNO
        {
            // RefundTradeNO is the platform-side refund number, the alternative key to
            // RefundOutID.
            get { return RefundTradeNO_; }
            set { RefundTradeNO_ = value; }
        }

        /// <summary>
        /// 退款金额
        /// 预计可送到金额与实际金额相符才能正常退款
        /// 单位由退款方与支付平台约定
        /// </summary>
        string RefundAmount_;
        /// <summary>
        /// 退款金额
        /// 预计可送到金额与实际金额相符才能正常退款
        /// 单位由退款方与支付平台约定
        /// </summary>
        public string RefundAmount
        {
            // According to its own documentation the refund only goes through when this amount
            // matches the actual amount; its unit is the one agreed with the platform.
            get { return RefundAmount_; }
            set { RefundAmount_ = value; }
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

    /// <summary>
    /// One settlement statement row. Dates, times, amounts, rates and status are all plain strings,
    /// so sorting or summing them needs explicit parsing first.
    /// </summary>
    [Serializable]
    public class statement
    {
        /// <summary>
        /// 交易日期 YYYYMMDD
        /// </summary>
        string XF_TXDATE_;
        /// <summary>
        /// 交易日期 YYYYMMDD
        /// </summary>
        public string XF_TXDATE
        {
            // XF_TXDATE is YYYYMMDD and XF_TXTIME is HHMMSS; the two fields together give the
            // transaction moment, for example "20151208" and "143005".
            get { return XF_TXDATE_; }
            set { XF_TXDATE_ = value; }
        }
        /// <summary>
        /// 交易时间 HHMMSS
        /// </summary>
        string XF_TXTIME_;
        /// <summary>
        /// 交易时间 HHMMSS
        /// </summary>
        public string XF_TXTIME
        {
            get { return XF_TXTIME_; }
            set { XF_TXTIME_ = value; }
        }
        /// <summary>
        /// 卡号
        /// </summary>
        string XF_CARDNO_;
        /// <summary>
        /// 卡号
        /// </summary>
        public string XF_CARDNO
        {
            get { return XF_CARDNO_; }
            set { XF_CARDNO_ = value; }
        }

        /// <summary>
        /// 卡类型
        /// </summary>
        string XF_CARDTYPE_;
        /// <summary>
        /// 卡类型
        /// </summary>
        public string XF_CARDTYPE
        {
            get { return XF_CARDTYPE_; }
            set { XF_CARDTYPE_ = value; }
        }
        /// <summary>
        /// 交易动作 保留
        /// </summary>
        string XF_ACTION_;
        /// <summary>
        /// 交易动作 保留
        /// </summary>
        public string XF_ACTION
        {
            get { return XF_ACTION_; }
            set { XF_ACTION_ = value; }
        }


        /// <summary>
        /// 参考号 第三方系统的交易号(退款方的交易串号)
        /// </summary>
        string XF_REFERENCENO_;
        /// <summary>
        /// 参考号 第三方系统的交易号(退款方的交易串号)
        /// </summary>
        public string XF_REFERENCENO
        {
            get { return XF_REFERENCENO_; }
            set { XF_REFERENCENO_ = value; }
        }
        /// <summary>
        /// 交易金额
        /// </summary>
        string XF_AMOUNT_;
        /// <summary>
        /// 交易金额
        /// </summary>
        public string XF_AMOUNT
        {
            // XF_AMOUNT is the transaction amount and XF_CARDRATEAMT is the amount receivable on
            // the card; both are strings with no fixed unit stated.
            get { return XF_AMOUNT_; }
            set { XF_AMOUNT_ = value; }
        }
        /// <summary>
        /// 卡应收金额
        /// </summary>
        string XF_CARDRATEAMT_;
        /// <summary>
        /// 卡应收金额
        /// </summary>
        public string XF_CARDRATEAMT
        {
            get { return XF_CARDRATEAMT_; }
            set { XF_CARDRATEAMT_ = value; }
        }


        /// <summary>
        /// 终端号
        /// </summary>
        string XF_TERMINALID_;
        /// <summary>
        /// 终端号
        /// </summary>
        public string XF_TERMINALID
        {
            get { return XF_TERMINALID_; }
            set { XF_TERMINALID_ = value; }
        }



        /// <summary>
        /// 银行商户代码
        /// </summary>
        string XF_SUPPCODE_;
        /// <summary>
        /// 银行商户代码
        /// </summary>
        public string XF_SUPPCODE
        {
            get { return XF_SUPPCODE_; }
            set { XF_SUPPCODE_ = value; }
        }
        /// <summary>
        /// 流水状态
        /// N:未生成 Y:已生成 C:已撤消
        /// </summary>
        string XF_STATUS_;
        /// <summary>
        /// 流水状态
        /// N:未生成 Y:已生成 C:已撤消
        /// </summary>
        public string XF_STATUS
        {
            // XF_STATUS takes one letter: N means not generated, Y means generated and C means
            // cancelled. Any other value has no defined meaning here.
            get { return XF_STATUS_; }
            set { XF_STATUS_ = value; }
        }
        /// <summary>
        /// 联机入账操作员
        /// </summary>
        string XF_CONFIRMBY_;
        /// <summary>
        /// 联机入账操作员
        /// </summary>
        public string XF_CONFIRMBY
        {
            get { return XF_CONFIRMBY_; }
            set { XF_CONFIRMBY_ = value; }
        }

        /// <summary>
        /// 账号入账日期
        /// </summary>
        string XF_CONFIRMDATE_;
        /// <summary>
        /// 账号入账日期
        /// </summary>
        public string XF_CONFIRMDATE
        {
            get { return XF_CONFIRMDATE_; }
            set { XF_CONFIRMDATE_ = value; }
        }



        /// <summary>
        /// 导入日期
        /// </summary>
        string XF_IMPORTDATE_;
        /// <summary>
        /// 导入日期
        /// </summary>
        public string XF_IMPORTDATE
        {
            get { return XF_IMPORTDATE_; }
            set { XF_IMPORTDATE_ = value; }
        }
        /// <summary>
        /// 最后变更人
        /// </summary>
        string XF_LASTMODBY_;
        /// <summary>
        /// 最后变更人
        /// </summary>
        public string XF_LASTMODBY
        {
            get { return XF_LASTMODBY_; }
            set { XF_LASTMODBY_ = value; }
        }

        /// <summary>
        /// 最后变更时间
        /// </summary>
        string XF_LASTMODTIME_;
        /// <summary>
        /// 最后变更时间
        /// </summary>
        public string XF_LASTMODTIME
        {
            get { return XF_LASTMODTIME_; }
            set { XF_LASTMODTIME_ = value; }
        }

        /// <summary>
        /// 下单时间  是生成二维码时间
        /// </summary>
        string XF_ORDER_DATETIME_;
        /// <summary>
        /// 下单时间  是生成二维码时间
        /// </summary>
        public string XF_ORDER_DATETIME
        {
            get { return XF_ORDER_DATETIME_; }
            set { XF_ORDER_DATETIME_ = value; }
        }

        /// <summary>
        /// 流水号长度15
        ///  支付平台系统对应的订单号
        ///  适合银联的发卡行授权号获取
        /// </summary>
        string XF_TTORDERID_;
        /// <summary>
        /// 流水号长度15
        ///  支付平台系统对应的订单号
        ///  适合银联的发卡行授权号获取
        /// </summary>
        public string XF_TTORDERID
        {
            // XF_TTORDERID is documented as a 15-character serial number; this class does not
            // enforce that length.
            get { return XF_TTORDERID_; }
            set { XF_TTORDERID_ = value; }
        }

        /// <summary>
        /// 通道参数的appid 
        /// 用于ysepay开关
        /// </summary>
        string XF_APPID_;
        /// <summary>
        /// 通道参数的appid 
        /// 用于ysepay开关
        /// </summary>
        public string XF_APPID
        {
            // XF_APPID and XF_MCHID are channel parameters used as a switch for ysepay.
            get { return XF_APPID_; }
            set { XF_APPID_ = value; }
        }

        /// <summary>
        /// 通道参数的mchid 
        /// 用于ysepay开关
        /// </summary>
        string XF_MCHID_;
        /// <summary>
        /// 通道参数的mchid 
        /// 用于ysepay开关
        /// </summary>
        public string XF_MCHID
        {
            get { return XF_MCHID_; }
            set { XF_MCHID_ = value; }
        }



        /// <summary>
        /// 用户优惠金额
        /// </summary>
        string XF_PREFERENTIALAMT_;
        /// <summary>
        /// 用户优惠金额
        /// </summary>
        public string XF_PREFERENTIALAMT
        {
            get { return XF_PREFERENTIALAMT_; }
            set { XF_PREFERENTIALAMT_ = value; }
        }

        /// <summary>
        /// 卡费率
        /// </summary>
        string XF_CARDRATE_;
        /// <summary>
        /// 卡费率
        /// </summary>
        public string XF_CARDRATE
        {
            // XF_CARDRATE is kept as text, so its scale, whether a fraction or a percentage, is
            // not fixed by this class.
            get { return XF_CARDRATE_; }
            set { XF_CARDRATE_ = value; }
        }


    }

}
