/*
 * Posts signed parameters to a gateway: BuildRequestPara filters and signs the sorted parameters,
 * the internal BuildRequest URL-encodes them into a form body and POSTs it, and the public
 * overload only picks the key. The gateway address is built once when the type initializes, so a
 * later change to alipay_gateway has no effect on a running process.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace SelriTo.Alipay
{
    /// <summary>
    /// 请求支付宝网关：MD5签名后以表单POST提交，返回网关的XML应答
    /// </summary>
    public class Submit
    {
        /// <summary>
        /// 支付宝网关地址：设置 alipay_gateway，缺省为支付宝公开文档的地址
        /// </summary>
        private static string GATEWAY_NEW = (ConfigurationManager.AppSettings["alipay_gateway"] ?? "https://mapi.alipay.com/gateway.do") + "?_input_charset=" + Config.Input_charset;

        /// <summary>
        /// 去掉空值与签名参数，按key排序拼成"k=v&amp;..."，加上sign与sign_type
        /// </summary>
        private static Dictionary<string, string> BuildRequestPara(SortedDictionary<string, string> sParaTemp, string key)
        {
            Dictionary<string, string> sPara = new Dictionary<string, string>();
            StringBuilder prestr = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in sParaTemp)
            {
                // The key test ignores case, so Sign or SIGN are dropped too; empty or null values
                // are left out of both the signed string and the posted form.
                if (temp.Key.ToLower() != "sign" && temp.Key.ToLower() != "sign_type" && !string.IsNullOrEmpty(temp.Value))
                {
                    sPara.Add(temp.Key, temp.Value);
                    // Values are joined raw, without URL encoding, in key order: {b=2, a=1, c=""}
                    // gives a=1&b=2, which is what gets signed.
                    prestr.Append(prestr.Length == 0 ? "" : "&").Append(temp.Key).Append("=").Append(temp.Value);
                }
            }
            // sign is added after the string is built, so it never signs itself.
            sPara.Add("sign", AlipayMD5.Sign(prestr.ToString(), key, Config.Input_charset));
            sPara.Add("sign_type", Config.Sign_type);
            return sPara;
        }

        /// <summary>
        /// 签名（密钥取商户信息的key）并提交，返回网关应答的XML文本
        /// </summary>
        public static string BuildRequest(SortedDictionary<string, string> sParaTemp, ExtValue payinfo)
        {
            string posted;
            // The posted form text is discarded here; the AlipayOverSea wrapper keeps it.
            return BuildRequest(sParaTemp, payinfo["key"], out posted);
        }

        /// <summary>
        /// 以key签名并提交；posted为提交的表单文本
        /// </summary>
        internal static string BuildRequest(SortedDictionary<string, string> sParaTemp, string key, out string posted)
        {
            Dictionary<string, string> sPara = BuildRequestPara(sParaTemp, key);
            Encoding code = Encoding.GetEncoding(Config.Input_charset);
            StringBuilder sbPara = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in sPara)
            {
                // Only values are URL-encoded, in the same charset as the request body and the
                // reply reader.
                sbPara.Append(sbPara.Length == 0 ? "" : "&").Append(temp.Key).Append("=").Append(HttpUtility.UrlEncode(temp.Value, code));
            }
            posted = sbPara.ToString();
            byte[] bytesRequestData = code.GetBytes(posted);

            HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(GATEWAY_NEW);
            myReq.Method = "POST";
            myReq.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is the encoded byte count, which differs from the character count for
            // multibyte charsets.
            myReq.ContentLength = bytesRequestData.Length;
            using (Stream requestStream = myReq.GetRequestStream())
            {
                requestStream.Write(bytesRequestData, 0, bytesRequestData.Length);
            }
            // A non-success HTTP status makes GetResponse throw WebException, so callers get an
            // exception instead of an error body.
            using (HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse())
            using (StreamReader reader = new StreamReader(HttpWResp.GetResponseStream(), code))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
