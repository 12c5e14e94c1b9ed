// Stand-in for DefaultAopClient of Alipay's OpenAPI SDK (Aop.Api): builds the common parameters,
// signs them with the merchant's RSA key, posts the form to the gateway and parses the JSON reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Aop.Api.Util;
using Newtonsoft.Json.Linq;

namespace Aop.Api
{
    public class DefaultAopClient : IAopClient
    {
        private string serverUrl;
        private string appId;
        private string privateKeyPem;
        private string format;
        private string version;
        private string signType;
        private string alipayPublicKey;
        private string charset = "utf-8";

        public DefaultAopClient(string serverUrl, string appId, string privateKeyPem, string format, string version, string signType, string alipayPublicKey)
        {
            this.serverUrl = serverUrl;
            this.appId = appId;
            this.privateKeyPem = privateKeyPem;
            this.format = format;
            this.version = version;
            this.signType = signType;
            this.alipayPublicKey = alipayPublicKey;
        }

        public T Execute<T>(IAopRequest<T> request) where T : AopResponse
        {
            return Execute(request, null, null);
        }

        public T Execute<T>(IAopRequest<T> request, string accessToken, string appAuthToken) where T : AopResponse
        {
            string method = request.GetApiName();
            Dictionary<string, string> txtParams = new Dictionary<string, string>();
            txtParams.Add("app_id", appId);
            txtParams.Add("method", method);
            txtParams.Add("format", format);
            txtParams.Add("charset", charset);
            txtParams.Add("sign_type", signType);
            txtParams.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            txtParams.Add("version", version);
            txtParams.Add("biz_content", request.BizContent);
            if (!string.IsNullOrEmpty(accessToken))
            {
                txtParams.Add("auth_token", accessToken);
            }
            if (!string.IsNullOrEmpty(appAuthToken))
            {
                txtParams.Add("app_auth_token", appAuthToken);
            }
            txtParams.Add("sign", AopUtils.SignAopRequest(txtParams, privateKeyPem, charset, false, signType));

            string body = Post(serverUrl, txtParams);

            // Unlike the SDK's DefaultAopClient, which verifies the reply's sign with the Alipay
            // public key when one is given, this stub never uses alipayPublicKey and parses the
            // reply unchecked.
            JObject root = JObject.Parse(body);
            JToken node = root[method.Replace('.', '_') + "_response"] ?? root["error_response"];
            T rsp = node != null ? node.ToObject<T>() : Activator.CreateInstance<T>();
            rsp.Body = body;
            return rsp;
        }

        private string Post(string url, IDictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in parameters)
            {
                if (string.IsNullOrEmpty(kv.Value))
                {
                    continue;
                }
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                sb.Append(kv.Key).Append("=").Append(Uri.EscapeDataString(kv.Value));
            }
            byte[] data = Encoding.GetEncoding(charset).GetBytes(sb.ToString());

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded;charset=" + charset;
            req.ContentLength = data.Length;
            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(data, 0, data.Length);
            }
            using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
            using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.GetEncoding(charset)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
