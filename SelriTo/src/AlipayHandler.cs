using System;
using System.Security.Cryptography;
using System.Web;
using System.IO.Compression;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Web.Security;
using System.Data.OracleClient;
using System.Net.Security;
using Renci.SshNet.Common;
using Renci.SshNet.Messages.Authentication;
using Renci.SshNet;
using System.Web.Services;
using Newtonsoft.Json;
namespace SelriTo
{
    /// <summary>
    /// 网关收款参数
    /// </summary>
    [Serializable]
    public class OnlinePayParam
    {
        /// <summary>
        /// 标题
        /// </summary>
        private string subject;
        /// <summary>
        /// 金额
        /// </summary>
        private string total_fee;
        /// <summary>
        /// 商户外部订单，需控制length避免超过70字符
        /// </summary>
        private string outID;
        /// <summary>
        /// 业务参数传递，JSON格式字符串，附加类型：USER 用户附加数据
        /// </summary>
        private string extParam;
        /// <summary>
        /// 标题
        /// </summary>
        public string Subject
        {
            // Under binary serialization the private field names (subject, total_fee, outID,
            // extParam) are what gets stored, so renaming a field breaks reading instances
            // serialized earlier.
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// 金额
        /// </summary>
        public string Total_fee
        {
            get { return total_fee; }
            set { total_fee = value; }
        }
        /// <summary>
        /// 商户外部订单，需控制length避免超过70字符
        /// </summary>
        public string OutID
        {
            // The setter stores the value unchanged and checks nothing, so keeping the order id
            // under 70 characters is up to the caller.
            get { return outID; }
            set { outID = value; }
        }
        /// <summary>
        /// 业务参数传递，JSON格式字符串，附加类型：USER 用户附加数据，FORCE_PAY_TOOLS 强制交易方式包括CREDIT_PAY和PCREDIT_PAY，各交易方式以英文逗号隔开，MATCH_PERSION_IDS 匹配的用户ID，注意如果该值存在，代表只有匹配在该值内的用户才可以支付
        /// </summary>
        public string ExtParam
        {
            // The text is passed on as given, with no JSON check here. Key names must match the
            // listed ones exactly, including MATCH_PERSION_IDS. Once that key is present, only the
            // users it lists can pay.
            get { return extParam; }
            set { extParam = value; }
        }
    }
    /// <summary>
    /// 网关退款参数
    /// </summary>
    [Serializable]
    public class OnlineRefundParam
    {
        /// <summary>
        /// 标题
        /// </summary>
        private string subject;
        /// <summary>
        /// 金额
        /// </summary>
        private string total_fee;
        /// <summary>
        /// 商户外部订单，需控制length避免超过70字符
        /// </summary>
        private string outID;
        /// <summary>
        /// 业务参数传递，JSON格式字符串，附加类型：USER 用户附加数据
        /// </summary>
        private string extParam;
        /// <summary>
        /// 标题
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// 金额
        /// </summary>
        public string Total_fee
        {
            get { return total_fee; }
            set { total_fee = value; }
        }
        /// <summary>
        /// 商户外部订单，需控制length避免超过70字符
        /// </summary>
        public string OutID
        {
            // The same rule applies as for the payment order id: nothing here enforces the
            // 70-character limit.
            get { return outID; }
            set { outID = value; }
        }
        /// <summary>
        /// 业务参数传递，JSON格式字符串，附加类型：USER 用户附加数据，FORCE_PAY_TOOLS 强制交易方式包括CREDIT_PAY和PCREDIT_PAY，各交易方式以英文逗号隔开，MATCH_PERSION_IDS 匹配的用户ID，注意如果该值存在，代表只有匹配在该值内的用户才可以支付
        /// </summary>
        public string ExtParam
        {
            get { return extParam; }
            set { extParam = value; }
        }
    }
    /// <summary>
    /// 网关收款返回值
    /// </summary>
    [Serializable]
    public class OnlinePayResponse
    {
        /// <summary>
        /// 支付链接 err_code=200，errmsg返回支付链接，商户通过这个链接生成二维码；否则进行统一异常处理。
        /// </summary>
        private string url;
        /// <summary>
        /// 支付链接 err_code=200，errmsg返回支付链接，商户通过这个链接生成二维码；否则进行统一异常处理。
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
    }
    /// <summary>
    /// 网关退款返回值
    /// </summary>
    [Serializable]
    public class OnlineRefundResponse
    {
        /// <summary>
        /// 支付链接 err_code=200，errmsg返回支付链接，商户通过这个链接生成二维码；否则进行统一异常处理。
        /// </summary>
        private string url;
        /// <summary>
        /// 支付链接 err_code=200，errmsg返回支付链接，商户通过这个链接生成二维码；否则进行统一异常处理。
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
    }
    /// <summary>
    /// 令牌参数
    /// </summary>
    [Serializable]
    public class GetTokenParam
    {
        /// <summary>
        /// 用户商户唯一ID
        /// </summary>
        private string sellerID;
        /// <summary>
        /// 请求授权码
        /// </summary>
        private string key;
        /// <summary>
        /// 用户商户唯一ID
        /// </summary>
        public string SellerID
        {
            get { return sellerID; }
            set { sellerID = value; }
        }
        /// <summary>
        /// 请求授权码
        /// </summary>
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
    }
    /// <summary>
    /// 充值记录生成参数
    /// </summary>
    [Serializable]
    public class TopupCreateParam
    {
        /// <summary>
        /// 用户商户内部唯一订单号
        /// </summary>
        private string outID;
        /// <summary>
        /// 标准的字符串数字（单位：元）
        /// </summary>
        private string totalFee;
        /// <summary>
        /// 做该笔充值操作的用户id
        /// </summary>
        private string userID;
        /// <summary>
        /// 用户商户内部唯一订单号
        /// </summary>
        public string OutID
        {
            get { return outID; }
            set { outID = value; }
        }
        /// <summary>
        /// 标准的字符串数字（单位：元）
        /// </summary>
        public string TotalFee
        {
            // The amount is a plain decimal string in yuan, e.g. "12.50" for twelve yuan fifty. It
            // is stored as text, with no parsing or rounding at this point.
            get { return totalFee; }
            set { totalFee = value; }
        }
        /// <summary>
        /// 做该笔充值操作的用户id
        /// </summary>
        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }
    }
    /// <summary>
    /// 账单下载返回值
    /// </summary>
    public class StatementResponse
    {
        /// <summary>
        /// 响应头
        /// </summary>
        private ResponseHeader header;
        /// <summary>
        /// base64内容，如果文件内容长度为0，content不含有此字段，为 gzip 文件压缩后 content 对应的 Byte 用 base64url 转码后的结果，详见 base64 转码规则。
        /// </summary>
        private string content;
        public StatementResponse()
        {
            // Creating the header here means Header is never null right after construction, so
            // code that fills header fields from a reply needs no null check. Only setting Header
            // to null explicitly undoes this.
            this.Header = new ResponseHeader();
        }
        /// <summary>
        /// 响应头
        /// </summary>
        public ResponseHeader Header
        {
            get { return header; }
            set { header = value; }
        }
        /// <summary>
        /// base64内容，如果文件内容长度为0，content不含有此字段，为 gzip 文件压缩后 content 对应的 Byte 用 base64url 转码后的结果，详见 base64 转码规则。
        /// </summary>
        public string Content
        {
            // Content stays null when the statement file is empty, so check for null before
            // decoding. To decode, swap '-' for '+' and '_' for '/', then pad with '=' to a
            // multiple of four (a 22-character value takes "=="). Run Convert.FromBase64String on
            // the result and unzip the bytes with GZipStream.
            get { return content; }
            set { content = value; }
        }
    }
    /// <summary>
    /// 钱台订单查询请求参数
    /// </summary>
    [Serializable]
    public class melviren_orderquery_req_param
    {
        /// <summary>
        /// 外部订单ID
        /// </summary>
        private string m_out_id;
        /// <summary>
        /// 平台交易号
        /// </summary>
        private string m_trade_no;
        /// <summary>
        /// 交易金额
        /// </summary>
        private string m_amount;
        /// <summary>
        /// 外部订单ID
        /// </summary>
        public string out_id
        {
            // No attributes rename these lowercase properties, so under Json.NET their names are
            // the keys written and read. Renaming one changes the message format.
            get { return m_out_id; }
            set { m_out_id = value; }
        }
        /// <summary>
        /// 平台交易号
        /// </summary>
        public string trade_no
        {
            get { return m_trade_no; }
            set { m_trade_no = value; }
        }
        /// <summary>
        /// 交易金额
        /// </summary>
        public string amount
        {
            get { return m_amount; }
            set { m_amount = value; }
        }
    }
    /// <summary>
    /// 钱台订单查询返回参数
    /// </summary>
    [Serializable]
    public class melviren_orderresult
    {
        /// <summary>
        /// 外部订单ID
        /// </summary>
        private string m_out_id;
        /// <summary>
        /// 交易金额
        /// </summary>
        private string m_amount;
        /// <summary>
        /// 优惠金额
        /// </summary>
        private long m_couponfee;
        /// <summary>
        /// 实际支付金额
        /// </summary>
        private long m_actualfee;
        /// <summary>
        /// 平台交易号
        /// </summary>
        private string m_trade_no;
        /// <summary>
        /// 微信交易号(如果微信退款成功，这里会对应一个微信的退款交易号)也就是如果退款会返回原交易的微信交易号
        /// </summary>
        private string m_wx_trade_no;
        /// <summary>
        /// 交易类型
        /// </summary>
        private string m_txtype;
        /// <summary>
        /// 交易状态
        /// </summary>
        private string m_status;
        /// <summary>
        /// 交易日期
        /// </summary>
        private string m_txdate;
        /// <summary>
        /// 退款外部订单ID
        /// </summary>
        private string m_refund_out_id;
        /// <summary>
        /// 退款平台交易号
        /// </summary>
        private string m_refund_trade_no;
        /// <summary>
        /// 退款微信的交易号
        /// </summary>
        private string m_refund_wx_trade_no;
        /// <summary>
        /// 退款优惠金额
        /// </summary>
        private long m_refund_couponfee;
        /// <summary>
        /// 退款实际支付金额
        /// </summary>
        private long m_refund_actualfee;
        /// <summary>
        /// 官方退款成功时间
        /// </summary>
        private string m_officialdate;
        /// <summary>
        /// 外部订单ID
        /// </summary>
        public string out_id
        {
            // The property names double as the keys read from the query reply, so they must stay
            // as they are.
            get { return m_out_id; }
            set { m_out_id = value; }
        }
        /// <summary>
        /// 交易金额
        /// </summary>
        public string amount
        {
            // amount is text while the fee fields are integers, so amount must be parsed before
            // any sum or comparison with them.
            get { return m_amount; }
            set { m_amount = value; }
        }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public long couponfee
        {
            // couponfee, actualfee and the two refund fees are long, so a value missing from the
            // reply reads as 0 and cannot be told apart from a real zero. For an order with no
            // refund, the refund fees also stay 0.
            get { return m_couponfee; }
            set { m_couponfee = value; }
        }
        /// <summary>
        /// 实际支付金额
        /// </summary>
        public long actualfee
        {
            get { return m_actualfee; }
            set { m_actualfee = value; }
        }
        /// <summary>
        /// 平台交易号
        /// </summary>
        public string trade_no
        {
            get { return m_trade_no; }
            set { m_trade_no = value; }
        }
        /// <summary>
        /// 微信交易号(如果微信退款成功，这里会对应一个微信的退款交易号)也就是如果退款会返回原交易的微信交易号
        /// </summary>
        public string wx_trade_no
        {
            get { return m_wx_trade_no; }
            set { m_wx_trade_no = value; }
        }
        /// <summary>
        /// 交易类型
        /// </summary>
        public string txtype
        {
            get { return m_txtype; }
            set { m_txtype = value; }
        }
        /// <summary>
        /// 交易状态
        /// </summary>
        public string status
        {
            get { return m_status; }
            set { m_status = value; }
        }
        /// <summary>
        /// 交易日期
        /// </summary>
        public string txdate
        {
            // txdate and officialdate are kept as plain strings with no fixed format here, so any
            // date arithmetic needs a parse in the format the reply uses.
            get { return m_txdate; }
            set { m_txdate = value; }
        }
        /// <summary>
        /// 退款外部订单ID
        /// </summary>
        public string refund_out_id
        {
            get { return m_refund_out_id; }
            set { m_refund_out_id = value; }
        }
        /// <summary>
        /// 退款平台交易号
        /// </summary>
        public string refund_trade_no
        {
            get { return m_refund_trade_no; }
            set { m_refund_trade_no = value; }
        }
        /// <summary>
        /// 退款微信的交易号
        /// </summary>
        public string refund_wx_trade_no
        {
            get { return m_refund_wx_trade_no; }
            set { m_refund_wx_trade_no = value; }
        }
        /// <summary>
        /// 退款优惠金额
        /// </summary>
        public long refund_couponfee
        {
            get { return m_refund_couponfee; }
            set { m_refund_couponfee = value; }
        }
        /// <summary>
        /// 退款实际支付金额
        /// </summary>
        public long refund_actualfee
        {
            get { return m_refund_actualfee; }
            set { m_refund_actualfee = value; }
        }
        /// <summary>
        /// 官方退款成功时间
        /// </summary>
        public string officialdate
        {
            get { return m_officialdate; }
            set { m_officialdate = value; }
        }
    }
}
