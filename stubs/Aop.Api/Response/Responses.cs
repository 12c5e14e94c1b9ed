// Stand-in for the response classes of Alipay's OpenAPI SDK (Aop.Api.Response) that
// SelriTo/src/Alipay20/ali_ctl.cs reads; the JSON names are the gateway's reply fields.
using System.Collections.Generic;
using Aop.Api.Domain;
using Newtonsoft.Json;

namespace Aop.Api.Response
{
    public class AlipayTradePrecreateResponse : AopResponse
    {
        [JsonProperty("out_trade_no")]
        public string OutTradeNo { get; set; }

        [JsonProperty("qr_code")]
        public string QrCode { get; set; }
    }

    public class AlipayTradePayResponse : AopResponse
    {
        [JsonProperty("out_trade_no")]
        public string OutTradeNo { get; set; }

        [JsonProperty("trade_no")]
        public string TradeNo { get; set; }

        [JsonProperty("total_amount")]
        public string TotalAmount { get; set; }

        [JsonProperty("buyer_user_id")]
        public string BuyerUserId { get; set; }

        [JsonProperty("fund_bill_list")]
        public List<TradeFundBill> FundBillList { get; set; }
    }

    /// <summary>
    /// Derives from AlipayTradePayResponse here, so it also reads that class's fields; the SDK's
    /// AlipayTradeQueryResponse derives from AopResponse directly.
    /// </summary>
    public class AlipayTradeQueryResponse : AlipayTradePayResponse
    {
        [JsonProperty("trade_status")]
        public string TradeStatus { get; set; }

        [JsonProperty("send_pay_date")]
        public string SendPayDate { get; set; }
    }

    public class AlipayTradeRefundResponse : AopResponse
    {
        [JsonProperty("out_trade_no")]
        public string OutTradeNo { get; set; }

        [JsonProperty("trade_no")]
        public string TradeNo { get; set; }

        [JsonProperty("buyer_user_id")]
        public string BuyerUserId { get; set; }
    }

    public class AlipayTradeFastpayRefundQueryResponse : AopResponse
    {
        [JsonProperty("out_trade_no")]
        public string OutTradeNo { get; set; }

        [JsonProperty("trade_no")]
        public string TradeNo { get; set; }

        [JsonProperty("out_request_no")]
        public string OutRequestNo { get; set; }

        [JsonProperty("refund_amount")]
        public string RefundAmount { get; set; }
    }

    /// <summary>
    /// This class has no fields here, unlike the SDK's class, which also reads trade_no,
    /// out_trade_no, retry_flag and action.
    /// </summary>
    public class AlipayTradeCancelResponse : AopResponse
    {
    }

    public class AlipayDataDataserviceBillDownloadurlQueryResponse : AopResponse
    {
        [JsonProperty("bill_download_url")]
        public string BillDownloadUrl { get; set; }
    }
}
