/*
 * Holds process-wide settings for the overseas payment gateway. The partner ID and signing key are
 * read once from appSettings when the class is first used, and the charset and sign type are fixed
 * to utf-8 and MD5. Every member is static, so a value assigned through Partner or Key changes it
 * for every caller in the app domain.
 */
using System.Configuration;
using System.Web;

namespace SelriTo.AlipayOverSea
{
	public class Config
	{
		//合作健的相关信息
		//合作伙伴ID
		private static string partner = "";
		//交易安全检验码，由字母和数字组成的32位字符
		private static string key = "";
		//编码格式：目前只支持utf-8
		private static string input_charset = "";
		//加密方式
		private static string sign_type= "";


        static Config()
        {
			// A missing appSettings entry yields null rather than an exception, so Partner and Key
			// can be null until they are assigned.
			partner = ConfigurationSettings.AppSettings["partner_oversea"];
            //读配置文件中key的配置值
			key = ConfigurationSettings.AppSettings["key_oversea"];

			//目前只支持utf-8
			input_charset = "utf-8";
			//目前只支持MD5加密
			sign_type = "MD5";
        }

        /// <summary>
        /// 商户的partner id
        /// </summary>
		public static string Partner
        {
            get { return partner; }
            set { partner = value; }
        }

        /// <summary>
        /// 交易安全检验码，由字母和数字组成的32位字符
        /// </summary>
		public static string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// 字符编码格式 目前仅支持 utf-8
        /// </summary>
		public static string Input_charset
        {
            get { return input_charset; }
        }

        /// <summary>
        /// 签名类型 目前仅支持MD5
        /// </summary>
		public static string Sign_type
        {
            get { return sign_type; }
        }
	}
}
