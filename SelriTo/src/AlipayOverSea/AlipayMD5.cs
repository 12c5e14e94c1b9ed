/*
 * Produces and checks MD5 signatures. Sign appends the key to the already-sorted parameter string,
 * hashes its bytes in the given charset and returns lowercase hex. Verify recomputes that value
 * and compares it with the supplied one.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SelriTo.AlipayOverSea
{
    public sealed class AlipayMD5
    {

        /// <summary>
        /// 生成签名结果
        /// </summary>
        /// <param name="prestr">已排序要签名的字符串</param>
        /// <param name="key">商家校验码</param>
        /// <param name="_input_charset">字符编码格式 目前支持 utf-8</param>
        /// <returns>签名结果字符串</returns>
        public static string Sign(string prestr, string key, string _input_charset)
        {
            StringBuilder sb = new StringBuilder(32);

            // The key goes after the parameters, so the digest covers prestr followed by key, and
            // reversing the order gives a different signature.
            prestr = prestr + key;

            MD5 md5 = new MD5CryptoServiceProvider();
            Byte[] t = md5.ComputeHash(Encoding.GetEncoding(_input_charset).GetBytes(prestr));
            for (int i = 0; i < t.Length; i++)
            {
                // Each byte becomes two lowercase hex digits. For example, 10 gives "a", padded to
                // "0a", so the 16-byte hash yields 32 characters.
                sb.Append(t[i].ToString("x").PadLeft(2, '0'));
            }

            return sb.ToString();
        }


        /// <summary>
        /// 生成签名结果
        /// </summary>
        /// <param name="prestr">已排序要签名的字符串</param>
        /// <param name="sign">签名结果</param>
        /// <param name="key">商家校验码</param>
        /// <param name="_input_charset">字符编码格式 目前支持 utf-8</param>
        /// <returns>验证签名是否正确，是true，否false</returns>
        public static bool Verify(string prestr, string sign, string key, string _input_charset)
        {
            string mysign = Sign(prestr, key, _input_charset);
            // String equality is ordinal and case-sensitive, so an uppercase hex signature does
            // not match.
            if (mysign == sign)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
