/*
 * Computes and checks a lowercase hex MD5 signature over a string with the key appended, encoded
 * in a caller-named charset; Verify just recomputes it with Sign and compares the two.
 */
using System.Text;
using System.Security.Cryptography;

namespace SelriTo.Alipay
{
    public sealed class AlipayMD5
    {
		/// <summary>
		/// 生成签名结果
		/// </summary>
		/// <param name="prestr">要签名的字符串</param>
		/// <param name="key">密钥</param>
		/// <param name="_input_charset">编码格式</param>
		/// <returns>签名结果</returns>
		public static string Sign(string prestr, string key, string _input_charset)
		{
			StringBuilder sb = new StringBuilder(32);
			
			prestr = prestr + key;
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] t = md5.ComputeHash(System.Text.Encoding.GetEncoding(_input_charset).GetBytes(prestr));
			for (int i = 0; i < t.Length; i++)
			{
				// Each byte becomes two lowercase hex digits (for example 10 gives "0a"), so the
				// 16-byte digest yields 32 characters.
				sb.Append(t[i].ToString("x").PadLeft(2, '0'));
			}
			
			return sb.ToString();
		}
		/// <summary>
		/// 验证签名
		/// </summary>
		public static bool Verify( string prestr, string sign, string key ,string _input_charset)
		{
			string mysign = Sign(prestr, key, _input_charset);
			// The comparison is exact and case-sensitive, so an uppercase hex signature does not
			// match.
			if(mysign == sign) return true;
			else return false;
		}
    }
}
