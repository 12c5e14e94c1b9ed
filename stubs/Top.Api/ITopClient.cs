// Stand-in for the client interfaces of Taobao's TOP SDK (Top.Api), which no package registry
// serves; only what SelriTo/src/MiaoJie20 and SelriTo/src/taobao call.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Top.Api
{
    public interface ITopClient
    {
        T Execute<T>(ITopRequest<T> request, string session) where T : TopResponse;
    }

    /// <summary>
    /// One TOP API: its method name and its application parameters (domain objects as JSON).
    /// </summary>
    public interface ITopRequest<T> where T : TopResponse
    {
        string GetApiName();

        IDictionary<string, string> GetParameters();
    }

    /// <summary>
    /// Error fields of a TOP "error_response"; Body keeps the raw reply text.
    /// </summary>
    public abstract class TopResponse
    {
        [JsonProperty("code")]
        public string ErrCode { get; set; }

        [JsonProperty("msg")]
        public string ErrMsg { get; set; }

        [JsonProperty("sub_code")]
        public string SubErrCode { get; set; }

        [JsonProperty("sub_msg")]
        public string SubErrMsg { get; set; }

        [JsonIgnore]
        public string Body { get; set; }
    }

    /// <summary>
    /// TOP writes a JSON list either as an array or wrapped in an object holding one array.
    /// </summary>
    public class TopListConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken t = JToken.Load(reader);
            if (t is JObject)
            {
                foreach (JProperty p in ((JObject)t).Properties())
                {
                    if (p.Value is JArray)
                    {
                        return p.Value.ToObject(objectType, serializer);
                    }
                }
                return Activator.CreateInstance(objectType);
            }
            return t.ToObject(objectType, serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
