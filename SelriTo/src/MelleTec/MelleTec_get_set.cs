/*
 * Holds one payment channel's responses as string properties with no logic. A base class carries a
 * return code and message. Each response type either lists flat fields, as order creation, query
 * and refund do, or wraps a nested data object, as micropay and refund query do. Every value,
 * including amounts, times, statuses and signatures, is kept as received text; nothing here parses
 * it or checks the signature.
 */
using System;

namespace SelriTo.MelleTec
{
    /// <summary>
    /// All five response classes below extend this, so a field added here appears on each of them.
    /// </summary>
    public class Rsp_base
    {
        private String _retcode;//唯一代码
        private String _retmsg;//返回信息

        public string retcode
        {
            get { return _retcode; }
            set { _retcode = value; }
        }
        /// <summary>
        /// Subclasses keep their own errmsg beside this retmsg, so one response can carry two
        /// different messages.
        /// </summary>
        public string retmsg
        {
            get { return _retmsg; }
            set { _retmsg = value; }
        }
    }

    /// <summary>
    /// Compared with orderQueryRsp, it carries payinfo but has no trxcode, trxamt or acct.
    /// </summary>
    public class unifiedorderRsp : Rsp_base
    {
        private String _cusid;//运营商号
        private String _appid;//接入应用号
        private String _trxid;//支付流水号
        private String _chnltrxid;//通道流水号
        private String _reqsn;//唯一订单号，作为一次交易的唯一性标识
        private String _randomstr;//随机字符串，该值与请求一致
        /// <summary>
        /// Because it is held as text, the success value 0000 has to be matched as the
        /// four-character string; parsing it to a number would make it equal to 0.
        /// </summary>
        private String _trxstatus;//支付状态，见文档，0000为支付成功，其他失败
        /// <summary>
        /// The value has fourteen digits: four for the year, then two each for month, day, hour,
        /// minute and second.
        /// </summary>
        private String _fintime;//支付完成时间格式:yyyyMMddHHmmss
        private String _errmsg;//错误描述，交易失败时表示失败原因
        private String _payinfo;//此值需要放置在微信客户端返回的JSON对象内，与上层业务组织数据共同调用JSPAPI
        /// <summary>
        /// For example, trxid=5 and appid=2 with an empty errmsg join as appid=2&amp;trxid=5 before
        /// the SHA1 step; the value is only stored here as received.
        /// </summary>
        private String _sign;//请求数据签名，生成规则：按照参数名ASCII码从小到大排序（字典序）；所有字段参与生成签名(signtype字段除外)，排除空值字段；使用URL键值对的格式（即key1=value1&key2=value2…）拼接成字符串string，使用签名秘钥signkey走SHA1算法生成签名

        public string cusid
        {
            get { return _cusid; }
            set { _cusid = value; }
        }

        public string appid
        {
            get { return _appid; }
            set { _appid = value; }
        }

        public string trxid
        {
            get { return _trxid; }
            set { _trxid = value; }
        }

        public string chnltrxid
        {
            get { return _chnltrxid; }
            set { _chnltrxid = value; }
        }

        public string reqsn
        {
            get { return _reqsn; }
            set { _reqsn = value; }
        }

        public string randomstr
        {
            get { return _randomstr; }
            set { _randomstr = value; }
        }

        public string trxstatus
        {
            get { return _trxstatus; }
            set { _trxstatus = value; }
        }

        public string fintime
        {
            get { return _fintime; }
            set { _fintime = value; }
        }

        public string errmsg
        {
            get { return _errmsg; }
            set { _errmsg = value; }
        }

        public string payinfo
        {
            get { return _payinfo; }
            set { _payinfo = value; }
        }

        public string sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
    }

    public class unifiedorderRsp_data
    {

    }


    /// <summary>
    /// Unlike the flat responses, this keeps its payload in a nested data object alongside the
    /// inherited code and message.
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

    public class micropayRsp_data
    {

    }

    /// <summary>
    /// This is the fullest flat response: it adds trxcode, trxamt and acct to the fields
    /// unifiedorderRsp carries, and drops payinfo.
    /// </summary>
    public class orderQueryRsp : Rsp_base
    {
        private String _cusid;//运营商号
        private String _appid;//应用编号
        private String _trxid;//支付流水号
        private String _chnltrxid;//通道流水
        private String _reqsn;//唯一订单号
        private String _trxcode;//交易码，见文档
        /// <summary>
        /// The amount is in fen, a hundredth of a yuan, so "150" stands for 1.50 yuan.
        /// </summary>
        private String _trxamt;//交易金额以“分”为单位
        private String _trxstatus;//支付状态，见文档
        private String _acct;//支付用户
        private String _fintime;//支付时间格式：yyyyMMddHHmmss
        private String _randomstr;//随机字符串，原样返回
        private String _errmsg;//错误描述
        /// <summary>
        /// The same joining rule as in unifiedorderRsp applies, and here it also covers trxcode,
        /// trxamt and acct whenever they are not empty.
        /// </summary>
        private String _sign;//生成规则：按照参数名ASCII码从小到大排序（字典序）；所有字段参与生成签名(signtype字段除外)，排除空值字段；使用URL键值对的格式（即key1=value1&key2=value2…）拼接成字符串string，使用签名秘钥signkey走SHA1算法生成签名
        
        public string cusid
        {
            get { return _cusid; }
            set { _cusid = value; }
        }

        public string appid
        {
            get { return _appid; }
            set { _appid = value; }
        }

        public string trxid
        {
            get { return _trxid; }
            set { _trxid = value; }
        }

        public string chnltrxid
        {
            get { return _chnltrxid; }
            set { _chnltrxid = value; }
        }

        public string reqsn
        {
            get { return _reqsn; }
            set { _reqsn = value; }
        }

        public string trxcode
        {
            get { return _trxcode; }
            set { _trxcode = value; }
        }

        public string trxamt
        {
            get { return _trxamt; }
            set { _trxamt = value; }
        }

        public string trxstatus
        {
            get { return _trxstatus; }
            set { _trxstatus = value; }
        }

        public string acct
        {
            get { return _acct; }
            set { _acct = value; }
        }

        public string fintime
        {
            get { return _fintime; }
            set { _fintime = value; }
        }
        public string randomstr
        {
            get { return _randomstr; }
            set { _randomstr = value; }
        }

        public string errmsg
        {
            get { return _errmsg; }
            set { _errmsg = value; }
        }

        public string sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
        
    }

    public class orderQueryRsp_data
    {

    }


    /// <summary>
    /// This refund reply has fewer fields than the query: it has no chnltrxid, trxcode, trxamt,
    /// acct or payinfo.
    /// </summary>
    public class orderRefundRsp : Rsp_base
    {
        private String _cusid;//运营商号
        private String _appid;//应用编号
        private String _trxid;//支付流水号
        private String _reqsn;//唯一订单号
        private String _trxstatus;//支付状态，见文档
        private String _fintime;//支付时间格式：yyyyMMddHHmmss
        private String _randomstr;//随机字符串，原样返回
        private String _errmsg;//错误描述
        private String _sign;//生成规则：按照参数名ASCII码从小到大排序（字典序）；所有字段参与生成签名(signtype字段除外)，排除空值字段；使用URL键值对的格式（即key1=value1&key2=value2…）拼接成字符串string，使用签名秘钥signkey走SHA1算法生成签名

        public string cusid
        {
            get { return _cusid; }
            set { _cusid = value; }
        }

        public string appid
        {
            get { return _appid; }
            set { _appid = value; }
        }

        public string trxid
        {
            get { return _trxid; }
            set { _trxid = value; }
        }
        public string reqsn
        {
            get { return _reqsn; }
            set { _reqsn = value; }
        }

        public string trxstatus
        {
            get { return _trxstatus; }
            set { _trxstatus = value; }
        }

        public string fintime
        {
            get { return _fintime; }
            set { _fintime = value; }
        }
        public string randomstr
        {
            get { return _randomstr; }
            set { _randomstr = value; }
        }

        public string errmsg
        {
            get { return _errmsg; }
            set { _errmsg = value; }
        }

        public string sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
    }

    public class orderRefundRsp_data
    {

    }

    /// <summary>
    /// Like micropayRsp, the refund query keeps its payload in a nested data object.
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

    public class refundqueryRsp_data
    {

    }
}
