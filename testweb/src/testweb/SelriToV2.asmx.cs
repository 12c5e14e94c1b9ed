/*
 * Exposes payment operations as ASMX web methods: pre-create, create-and-pay, order query, search,
 * refund, refund query and order-number retrieval. Every method except testconnect passes its
 * argument unchanged to the matching static method on PaymentSvc_V2 and returns that result. This
 * class adds no checks of its own and holds no state, so any change to request handling belongs in
 * PaymentSvc_V2. testconnect returns the server's current time as text without calling the payment
 * service.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using SelriTo;

namespace testweb
{
    /// <summary>
    /// SelriToV2 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class SelriToV2 : System.Web.Services.WebService
    {
        /// <summary>
        /// 预下单接口
        /// </summary>
        /// <param name="Request">请求参数</param>
        /// <returns>预下单响应</returns>
        [WebMethod]
        public PrecreateResponse PreCreate(PrecreateRequest Request)
        {
            // The request object reaches PaymentSvc_V2 exactly as SOAP deserialised it, so a
            // missing body arrives as null.
            return PaymentSvc_V2.precreate(Request);
        }

        /// <summary>
        /// 统一下单接口API
        /// </summary>
        /// <param name="Request">请求参数</param>
        /// <returns>统一下单响应</returns>
        [WebMethod]
        public CreateAndPayResponse CreateAndPay(CreateAndPayRequest Request)
        {
            return PaymentSvc_V2.createandpay(Request);
        }

        /// <summary>
        /// 订单查询接口
        /// </summary>
        /// <param name="Request">请求参数</param>
        /// <returns>订单查询响应</returns>
        [WebMethod]
        public OrderQueryResponse OrderQuery(OrderQueryRequest Request)
        {
            return PaymentSvc_V2.orderquery(Request);
        }

        /// <summary>
        /// 订单搜索接口
        /// </summary>
        /// <param name="Request">请求参数</param>
        /// <returns>搜索响应</returns>
        [WebMethod]
        public SearchResponse Search(SearchRequest Request)
        {
            return PaymentSvc_V2.search(Request);
        }

        /// <summary>
        /// 退款接口
        /// </summary>
        /// <param name="Request">请求参数</param>
        /// <returns>退款响应</returns>
        [WebMethod]
        public RefundResponse Refund(RefundRequest Request)
        {
            return PaymentSvc_V2.refund(Request);
        }

        /// <summary>
        /// 退款查询接口
        /// </summary>
        /// <param name="Request">请求参数</param>
        /// <returns>退款查询响应</returns>
        [WebMethod]
        public RefundResponse RefundQuery(RefundQueryRequest Request)
        {
            // Refund query shares RefundResponse with Refund, so clients read both replies with
            // the same schema.
            return PaymentSvc_V2.refundquery(Request);
        }

        /// <summary>
        /// Lets a client confirm the service answers without touching any payment code or
        /// configuration.
        /// </summary>
        [WebMethod]
        public String testconnect()
        {
            // DateTime.Now is the server's local time, and ToString uses the server culture, so
            // the text format varies by host settings.
            DateTime tt = DateTime.Now;

            return tt.ToString();
        }

        /// <summary>
        /// 新增，取出顶单号
        /// </summary>
        /// <param name="header">请求头</param>
        /// <returns>响应头</returns>
        [WebMethod]
        public OutIDResponse GetOutID(RequestHeader header)
        {
            // Only a request header is sent, with no order data, and the new order number comes
            // back in OutIDResponse.
            return PaymentSvc_V2.GetOutID(header);
        }
    }
}
