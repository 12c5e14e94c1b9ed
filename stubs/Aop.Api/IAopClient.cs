// Stand-in for the client interfaces of Alipay's OpenAPI SDK (Aop.Api), which no package registry
// serves; only what SelriTo/src/Alipay20/ali_ctl.cs calls.
using Newtonsoft.Json;

namespace Aop.Api
{
    public interface IAopClient
    {
        T Execute<T>(IAopRequest<T> request) where T : AopResponse;

        T Execute<T>(IAopRequest<T> request, string accessToken, string appAuthToken) where T : AopResponse;
    }

    /// <summary>
    /// One gateway API: its method name and the JSON business content.
    /// </summary>
    public interface IAopRequest<T> where T : AopResponse
    {
        string GetApiName();

        string BizContent { get; set; }
    }

    /// <summary>
    /// Common fields of every "&lt;method&gt;_response" object; Body keeps the raw reply text.
    /// </summary>
    public abstract class AopResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("sub_code")]
        public string SubCode { get; set; }

        [JsonProperty("sub_msg")]
        public string SubMsg { get; set; }

        [JsonIgnore]
        public string Body { get; set; }
    }
}
