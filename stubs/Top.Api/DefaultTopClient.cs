// Stand-in for DefaultTopClient of Taobao's TOP SDK (Top.Api): adds the system parameters, signs
// them with MD5 over the app secret, posts the form to the gateway and parses the JSON reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Top.Api
{
    public class DefaultTopClient : ITopClient
    {
        private string serverUrl;
        private string appKey;
        private string appSecret;

        public DefaultTopClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        public T Execute<T>(ITopRequest<T> request, string session) where T : TopResponse
        {
            // The SDK's client runs the request's Validate method first and returns an error
            // response if the check fails; no check is made here.
            string method = request.GetApiName();
            Dictionary<string, string> txtParams = new Dictionary<string, string>(request.GetParameters());
            txtParams.Add("method", method);
            txtParams.Add("app_key", appKey);
            txtParams.Add("session", session);
            txtParams.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            txtParams.Add("format", "json");
            txtParams.Add("v", "2.0");
            txtParams.Add("sign_method", "md5");
            txtParams.Add("sign", Sign(txtParams, appSecret));

            // Everything goes in the form body, whereas the SDK sends the system parameters such
            // as method, sign and timestamp in the query string instead.
            string body = Post(serverUrl, txtParams);

            JObject root = JObject.Parse(body);
            JToken node = root[method.Replace('.', '_') + "_response"] ?? root["error_response"];
            T rsp = node != null ? node.ToObject<T>() : Activator.CreateInstance<T>();
            rsp.Body = body;
            return rsp;
        }

        /// <summary>
        /// MD5 of secret + key1value1key2value2... (non-empty values, keys sorted) + secret, upper-case hex.
        /// </summary>
        private static string Sign(IDictionary<string, string> parameters, string secret)
        {
            StringBuilder sb = new StringBuilder(secret);
            foreach (KeyValuePair<string, string> kv in parameters.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                if (!string.IsNullOrEmpty(kv.Value))
                {
                    sb.Append(kv.Key).Append(kv.Value);
                }
            }
            sb.Append(secret);
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                StringBuilder hex = new StringBuilder();
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("X2"));
                }
                return hex.ToString();
            }
        }

        private static string Post(string url, IDictionary<string, string> parameters)
        {
            string form = string.Join("&", parameters
                .Where(kv => !string.IsNullOrEmpty(kv.Value))
                .Select(kv => kv.Key + "=" + Uri.EscapeDataString(kv.Value)));
            byte[] data = Encoding.UTF8.GetBytes(form);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            req.ContentLength = data.Length;
            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(data, 0, data.Length);
            }
            using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
            using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
