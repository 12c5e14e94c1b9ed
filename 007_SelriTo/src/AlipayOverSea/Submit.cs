using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace SelriTo.AlipayOverSea
{
    /// <summary>
    /// 请求支付宝境外网关：MD5签名后以表单POST提交，返回网关的XML应答
    /// </summary>
    public class Submit
    {
        /// <summary>
        /// 支付宝网关地址（树中无配置，取支付宝公开文档的地址）
        /// </summary>
        private static string GATEWAY_NEW = "https://mapi.alipay.com/gateway.do?_input_charset=" + Config.Input_charset;

        /// <summary>
        /// 签名（密钥取商户信息的key_oversea）并提交；提交的参数记入ResHeader.PostObj，返回网关应答的XML文本
        /// </summary>
        public static string BuildRequest(SortedDictionary<string, string> sParaTemp, ExtValue payinfo, ref ResponseHeader ResHeader)
        {
            Encoding code = Encoding.GetEncoding(Config.Input_charset);
            Dictionary<string, string> sPara = new Dictionary<string, string>();
            StringBuilder prestr = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in sParaTemp)
            {
                if (temp.Key.ToLower() != "sign" && temp.Key.ToLower() != "sign_type" && !string.IsNullOrEmpty(temp.Value))
                {
                    sPara.Add(temp.Key, temp.Value);
                    prestr.Append(prestr.Length == 0 ? "" : "&").Append(temp.Key).Append("=").Append(temp.Value);
                }
            }
            sPara.Add("sign", AlipayMD5.Sign(prestr.ToString(), payinfo["key_oversea"], Config.Input_charset));
            sPara.Add("sign_type", Config.Sign_type);

            StringBuilder sbPara = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in sPara)
            {
                sbPara.Append(sbPara.Length == 0 ? "" : "&").Append(temp.Key).Append("=").Append(HttpUtility.UrlEncode(temp.Value, code));
            }
            ResHeader.PostObj = sbPara.ToString();
            byte[] bytesRequestData = code.GetBytes(sbPara.ToString());

            HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(GATEWAY_NEW);
            myReq.Method = "POST";
            myReq.ContentType = "application/x-www-form-urlencoded";
            myReq.ContentLength = bytesRequestData.Length;
            using (Stream requestStream = myReq.GetRequestStream())
            {
                requestStream.Write(bytesRequestData, 0, bytesRequestData.Length);
            }
            using (HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse())
            using (StreamReader reader = new StreamReader(HttpWResp.GetResponseStream(), code))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
