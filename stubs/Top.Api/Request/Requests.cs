// Stand-in for the request classes of Taobao's TOP SDK (Top.Api.Request) for the
// alibaba.xlife.onsite.trade.* APIs that SelriTo/src/MiaoJie20 calls: each names its API and
// hands its fields (domain objects as JSON) to the client.
using System.Collections.Generic;
using Newtonsoft.Json;
using Top.Api.Response;

namespace Top.Api.Request
{
    internal static class TopParams
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public static void Add(IDictionary<string, string> parameters, string name, object value)
        {
            if (value == null)
            {
                return;
            }
            // Null is skipped but an empty string is added, whereas the SDK's TopDictionary drops
            // both on Add; the stub client drops empty values later, when it signs and posts.
            parameters.Add(name, value is string ? (string)value : JsonConvert.SerializeObject(value, settings));
        }
    }

    /// <summary>
    /// The SDK's request classes also carry a Validate method that checks required fields before
    /// the call; this one has none.
    /// </summary>
    public class AlibabaXlifeOnsiteTradeCreateRequest : ITopRequest<AlibabaXlifeOnsiteTradeCreateResponse>
    {
        public OnsiteTradeCreateRequestDomain OnsiteTradeCreateRequest_ { get; set; }

        public string GetApiName()
        {
            return "alibaba.xlife.onsite.trade.create";
        }

        public IDictionary<string, string> GetParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            TopParams.Add(parameters, "onsite_trade_create_request", OnsiteTradeCreateRequest_);
            return parameters;
        }

        public class OnsiteTradeCreateRequestDomain
        {
            [JsonProperty("out_trade_no")]
            public string OutTradeNo { get; set; }

            [JsonProperty("auth_code")]
            public string AuthCode { get; set; }

            [JsonProperty("total_amount")]
            public string TotalAmount { get; set; }

            [JsonProperty("subject")]
            public string Subject { get; set; }

            [JsonProperty("store_id_type")]
            public string StoreIdType { get; set; }

            [JsonProperty("store_id")]
            public string StoreId { get; set; }

            [JsonProperty("goods_detail_list")]
            public List<GoodsDetailDomain> GoodsDetailList { get; set; }
        }

        public class GoodsDetailDomain
        {
            [JsonProperty("goods_id")]
            public string GoodsId { get; set; }

            [JsonProperty("goods_name")]
            public string GoodsName { get; set; }

            [JsonProperty("quantity")]
            public string Quantity { get; set; }
        }
    }

    public class AlibabaXlifeOnsiteTradeQueryRequest : ITopRequest<AlibabaXlifeOnsiteTradeQueryResponse>
    {
        public string TradeNo { get; set; }

        public string OutTradeNo { get; set; }

        public string ShortTradeNo { get; set; }

        public string GetApiName()
        {
            return "alibaba.xlife.onsite.trade.query";
        }

        public IDictionary<string, string> GetParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            TopParams.Add(parameters, "trade_no", TradeNo);
            TopParams.Add(parameters, "out_trade_no", OutTradeNo);
            TopParams.Add(parameters, "short_trade_no", ShortTradeNo);
            return parameters;
        }
    }

    public class AlibabaXlifeOnsiteTradeRefundRequest : ITopRequest<AlibabaXlifeOnsiteTradeRefundResponse>
    {
        public OnsiteTradeRefundRequestDomain OnsiteTradeRefundRequest_ { get; set; }

        public string GetApiName()
        {
            return "alibaba.xlife.onsite.trade.refund";
        }

        public IDictionary<string, string> GetParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            TopParams.Add(parameters, "onsite_trade_refund_request", OnsiteTradeRefundRequest_);
            return parameters;
        }

        public class OnsiteTradeRefundRequestDomain
        {
            [JsonProperty("trade_no")]
            public string TradeNo { get; set; }

            [JsonProperty("out_trade_no")]
            public string OutTradeNo { get; set; }

            [JsonProperty("refund_amount")]
            public long? RefundAmount { get; set; }

            [JsonProperty("out_request_no")]
            public string OutRequestNo { get; set; }

            [JsonProperty("refund_reason")]
            public string RefundReason { get; set; }

            [JsonProperty("store_id_type")]
            public string StoreIdType { get; set; }

            [JsonProperty("store_id")]
            public string StoreId { get; set; }
        }
    }

    public class AlibabaXlifeOnsiteTradeConfirmRequest : ITopRequest<AlibabaXlifeOnsiteTradeConfirmResponse>
    {
        public OnsiteTradeConfirmRequestDomain OnsiteTradeConfirmRequest_ { get; set; }

        public string GetApiName()
        {
            return "alibaba.xlife.onsite.trade.confirm";
        }

        public IDictionary<string, string> GetParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            TopParams.Add(parameters, "onsite_trade_confirm_request", OnsiteTradeConfirmRequest_);
            return parameters;
        }

        public class OnsiteTradeConfirmRequestDomain
        {
            [JsonProperty("trade_no")]
            public string TradeNo { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }
        }
    }

    public class AlibabaXlifeOnsiteTradeListRequest : ITopRequest<AlibabaXlifeOnsiteTradeListResponse>
    {
        public string StoreIdType { get; set; }

        public string StoreId { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public long? Limit { get; set; }

        public string Type { get; set; }

        public string StartKey { get; set; }

        public string GetApiName()
        {
            return "alibaba.xlife.onsite.trade.list";
        }

        public IDictionary<string, string> GetParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            TopParams.Add(parameters, "store_id_type", StoreIdType);
            TopParams.Add(parameters, "store_id", StoreId);
            TopParams.Add(parameters, "start_time", StartTime);
            TopParams.Add(parameters, "end_time", EndTime);
            TopParams.Add(parameters, "limit", Limit);
            TopParams.Add(parameters, "type", Type);
            TopParams.Add(parameters, "start_key", StartKey);
            return parameters;
        }
    }
}
