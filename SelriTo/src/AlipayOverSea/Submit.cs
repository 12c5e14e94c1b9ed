/*
 * Signs with the payinfo key_oversea value through the Alipay Submit code, then records the exact
 * posted form in ResHeader.PostObj before returning the gateway reply.
 */
using System.Collections.Generic;

namespace SelriTo.AlipayOverSea
{
    /// <summary>
    /// 请求支付宝境外网关：MD5签名后以表单POST提交，返回网关的XML应答
    /// </summary>
    public class Submit
    {
        /// <summary>
        /// 签名（密钥取商户信息的key_oversea）并提交；提交的参数记入ResHeader.PostObj，返回网关应答的XML文本
        /// </summary>
        public static string BuildRequest(SortedDictionary<string, string> sParaTemp, ExtValue payinfo, ref ResponseHeader ResHeader)
        {
            string posted;
            // Shares the gateway address built by the domestic Submit.
            string reply = SelriTo.Alipay.Submit.BuildRequest(sParaTemp, payinfo["key_oversea"], out posted);
            ResHeader.PostObj = posted;
            return reply;
        }
    }
}
