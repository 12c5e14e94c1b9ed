/*
 * Declares the contracts that each payment channel controller implements, plus the list of
 * in-store operation names. Ictl covers the in-store flows: code generation, scan-and-pay, order
 * query, refund, refund query, reversal and statement. Every Ictl method takes the shared
 * DataAccess and a ResponseHeader passed by ref, so the implementation can set error codes or
 * alerts for the caller. Ionline covers online pay and refund, and Itopup covers top-up order
 * creation.
 */
using Corelib;
using Renci.SshNet;
using System.Xml.Serialization;

namespace SelriTo.common
{
    public interface Ictl
    {
        /// <summary>
        /// 生成支付二维码
        /// </summary>
        precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader);
        /// <summary>
        /// 被扫下单并支付
        /// </summary>
        OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader res);
        /// <summary>
        /// 订单查询
        /// </summary>
        OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader res);
        /// <summary>
        /// 退款
        /// </summary>
        OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader res);
        /// <summary>
        /// 退款查询
        /// </summary>
        OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader res);
        /// <summary>
        /// 冲正
        /// </summary>
        void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader);
        /// <summary>
        /// 交易对帐
        /// </summary>
        string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader);

    }

    /// <summary>
    /// Online methods take no ResponseHeader; their outcome travels inside the returned
    /// OnlineResponseBody.
    /// </summary>
    public interface Ionline
    {
        /// <summary>
        /// 线上通道支付
        /// </summary>
        OnlineResponseBody<OnlinePayResponse> onlinepay(DataAccess ds, string seq, OnlineRequestBody<OnlinePayParam> Request);
        /// <summary>
        /// 线上通道退款
        /// </summary>
        OnlineResponseBody<OnlineRefundResponse> onlinerefund(DataAccess ds, string seq, OnlineRequestBody<OnlineRefundParam> Request);
    }

    public interface Itopup
    {

        OrderResult topupcreate(DataAccess ds, string seq, BaseRequest<TopupCreateParam> Request, ref ResponseHeader ResHeader);

    }
    
}
namespace SelriTo.common
{
    /// <summary>
    /// Names exactly the seven Ictl methods; the online and top-up operations have no members here.
    /// </summary>
    public enum Operation { precreate, createandpay, orderquery, refund, refundquery, reverse, statement };
}
