// Stand-in for TradeFundBill of Alipay's OpenAPI SDK (Aop.Api.Domain): one entry of the
// fund_bill_list in a pay or query reply.
using Newtonsoft.Json;

namespace Aop.Api.Domain
{
    public class TradeFundBill
    {
        [JsonProperty("fund_channel")]
        public string FundChannel { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }
    }
}
