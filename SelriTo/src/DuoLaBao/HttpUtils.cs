/*
 * Sends HTTP requests with caller-supplied headers and reads the whole reply as a string in the
 * given charset. DoPost encodes the JSON body with that charset, DoGet builds the path from the
 * data dictionary, and both go through GetWebRequest and GetResponseAsString.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace SelriTo.DuoLaBao
{
    /// <summary>
    /// HTTP调用：POST发送JSON报文，GET把agentNum/shopNum/requestNum拼到路径上（与签名的路径一致），头部带accessKey/timestamp/token
    /// </summary>
    public class HttpUtils
    {
        public string DoPost(string url, string body, IDictionary<string, string> headers, string charset)
        {
            HttpWebRequest req = GetWebRequest(url, "POST", headers);
            req.ContentType = "application/json;charset=" + charset;
            byte[] postData = Encoding.GetEncoding(charset).GetBytes(body);
            // ContentLength uses the encoded byte count, which can exceed the character count.
            req.ContentLength = postData.Length;
            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(postData, 0, postData.Length);
            }
            return GetResponseAsString(req, charset);
        }

        public string DoGet(string url, IDictionary<string, string> data, IDictionary<string, string> headers, string charset)
        {
            // requestNum wins over orderNum: with agentNum A1, shopNum S1 and requestNum R9 the
            // url gains /A1/S1/R9; with only orderNum O5 it gains /A1/S1/with/O5; with neither it
            // stays unchanged.
            if (data.ContainsKey("requestNum") && !string.IsNullOrEmpty(data["requestNum"]))
            {
                // agentNum and shopNum must then be present, or the indexer throws
                // KeyNotFoundException; values are appended without escaping.
                url = url + "/" + data["agentNum"] + "/" + data["shopNum"] + "/" + data["requestNum"];
            }
            else if (data.ContainsKey("orderNum") && !string.IsNullOrEmpty(data["orderNum"]))
            {
                url = url + "/" + data["agentNum"] + "/" + data["shopNum"] + "/with/" + data["orderNum"];
            }
            HttpWebRequest req = GetWebRequest(url, "GET", headers);
            req.ContentType = "application/json;charset=" + charset;
            return GetResponseAsString(req, charset);
        }

        private HttpWebRequest GetWebRequest(string url, string method, IDictionary<string, string> headers)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Headers.Add rejects restricted headers such as Content-Type, so those must be
                // set through request properties instead.
                req.Headers.Add(header.Key, header.Value);
            }
            return req;
        }

        private string GetResponseAsString(HttpWebRequest req, string charset)
        {
            using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
            using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.GetEncoding(charset)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
