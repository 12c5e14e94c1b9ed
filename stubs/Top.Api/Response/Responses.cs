// Stand-in for the response classes of Taobao's TOP SDK (Top.Api.Response) for the
// alibaba.xlife.onsite.trade.* APIs, with the fields SelriTo/src/MiaoJie20 reads.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Top.Api.Response
{
    public class AlibabaXlifeOnsiteTradeCreateResponse : TopResponse
    {
        [JsonProperty("onsite_trade_create_response")]
        public OnsiteTradeCreateResponseDomain OnsiteTradeCreateResponse { get; set; }

        public class OnsiteTradeCreateResponseDomain
        {
            [JsonProperty("trade_status")]
            public string TradeStatus { get; set; }

            [JsonProperty("trade_no")]
            public string TradeNo { get; set; }

            [JsonProperty("buyer_id")]
            public string BuyerId { get; set; }
        }
    }

    public class AlibabaXlifeOnsiteTradeQueryResponse : TopResponse
    {
        [JsonProperty("onsite_trade_query_response")]
        public OnsiteTradeQueryResponseDomain OnsiteTradeQueryResponse { get; set; }

        public class OnsiteTradeQueryResponseDomain
        {
            [JsonProperty("trade_status")]
            public string TradeStatus { get; set; }

            [JsonProperty("total_amount")]
            public long TotalAmount { get; set; }

            [JsonProperty("invoice_amount")]
            public long InvoiceAmount { get; set; }

            [JsonProperty("store_total_marketing_fee")]
            public long StoreTotalMarketingFee { get; set; }

            [JsonProperty("trade_no")]
            public string TradeNo { get; set; }

            [JsonProperty("buyer_id")]
            public string BuyerId { get; set; }

            [JsonProperty("payment_days")]
            public string PaymentDays { get; set; }
        }
    }

    public class AlibabaXlifeOnsiteTradeRefundResponse : TopResponse
    {
        [JsonProperty("onsite_trade_refund_response")]
        public OnsiteTradeRefundResponseDomain OnsiteTradeRefundResponse { get; set; }

        public class OnsiteTradeRefundResponseDomain
        {
            [JsonProperty("fund_change")]
            public string FundChange { get; set; }

            [JsonProperty("refund_fee")]
            public long RefundFee { get; set; }

            [JsonProperty("refund_fund_fee")]
            public long RefundFundFee { get; set; }

            [JsonProperty("refund_store_marketing_fee")]
            public long RefundStoreMarketingFee { get; set; }

            [JsonProperty("refund_buy_promotion_fee")]
            public long RefundBuyPromotionFee { get; set; }

            [JsonProperty("trade_no")]
            public string TradeNo { get; set; }

            [JsonProperty("out_trade_no")]
            public string OutTradeNo { get; set; }

            [JsonProperty("buyer_id")]
            public string BuyerId { get; set; }
        }
    }

    public class AlibabaXlifeOnsiteTradeConfirmResponse : TopResponse
    {
        [JsonProperty("trade_no")]
        public string TradeNo { get; set; }
    }

    public class AlibabaXlifeOnsiteTradeListResponse : TopResponse
    {
        [JsonProperty("onsite_trade_query_response_list")]
        [JsonConverter(typeof(TopListConverter))]
        public List<OnsiteTradeQueryResponseDomain> OnsiteTradeQueryResponseList { get; set; } = new List<OnsiteTradeQueryResponseDomain>();

        public class OnsiteTradeQueryResponseDomain
        {
            [JsonProperty("gmt_payment")]
            public string GmtPayment { get; set; }

            [JsonProperty("buyer_id")]
            public string BuyerId { get; set; }

            [JsonProperty("trade_no")]
            public string TradeNo { get; set; }

            [JsonProperty("out_trade_no")]
            public string OutTradeNo { get; set; }

            [JsonProperty("total_amount")]
            public long TotalAmount { get; set; }

            [JsonProperty("buyer_total_promotion_fee")]
            public long BuyerTotalPromotionFee { get; set; }

            [JsonProperty("refund_list")]
            [JsonConverter(typeof(TopListConverter))]
            public List<RefundDomain> RefundList { get; set; } = new List<RefundDomain>();
        }

        public class RefundDomain
        {
            [JsonProperty("gmt_refund_pay")]
            public string GmtRefundPay { get; set; }

            [JsonProperty("out_refund_no")]
            public string OutRefundNo { get; set; }
        }
    }
}
