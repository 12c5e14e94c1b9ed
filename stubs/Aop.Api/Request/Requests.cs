// Stand-in for the request classes of Alipay's OpenAPI SDK (Aop.Api.Request) that
// SelriTo/src/Alipay20/ali_ctl.cs uses: each names its gateway method and carries BizContent.
namespace Aop.Api.Request
{
    /// <summary>
    /// These classes only name a method and hold BizContent; the SDK's request classes also carry
    /// settings such as a notify URL and an API version, which these stubs cannot pass on.
    /// </summary>
    public class AlipayTradePrecreateRequest : IAopRequest<Aop.Api.Response.AlipayTradePrecreateResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.trade.precreate";
        }
    }

    public class AlipayTradePayRequest : IAopRequest<Aop.Api.Response.AlipayTradePayResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.trade.pay";
        }
    }

    public class AlipayTradeQueryRequest : IAopRequest<Aop.Api.Response.AlipayTradeQueryResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.trade.query";
        }
    }

    public class AlipayTradeRefundRequest : IAopRequest<Aop.Api.Response.AlipayTradeRefundResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.trade.refund";
        }
    }

    public class AlipayTradeFastpayRefundQueryRequest : IAopRequest<Aop.Api.Response.AlipayTradeFastpayRefundQueryResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.trade.fastpay.refund.query";
        }
    }

    public class AlipayTradeCancelRequest : IAopRequest<Aop.Api.Response.AlipayTradeCancelResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.trade.cancel";
        }
    }

    public class AlipayDataDataserviceBillDownloadurlQueryRequest : IAopRequest<Aop.Api.Response.AlipayDataDataserviceBillDownloadurlQueryResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.data.dataservice.bill.downloadurl.query";
        }
    }
}
