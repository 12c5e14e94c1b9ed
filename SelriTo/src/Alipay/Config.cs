/*
 * Holds the Alipay settings as static properties. A static constructor reads partner and key from
 * appSettings and fixes the character set to utf-8 and the signing method to MD5.
 */
namespace SelriTo.Alipay
{
    /// <summary>
    /// 但业务所需参数有所调整时，请修改这里的参数，但使用的所有参数都会来此取，方便维护
    /// </summary>
    public class Config
    {
        #region 字段
        private static string partner = "";
        private static string key = "";
        private static string input_charset = "";
        private static string sign_type = "";
        #endregion

        /// <summary>
        /// Runs once before any member of Config is first used. The Partner and Key setters can
        /// later overwrite the loaded values; Input_charset and Sign_type have no setter, so they
        /// keep these fixed values.
        /// </summary>
        static Config()
        {
            //↓↓↓↓↓↓↓↓↓↓请在这里配置您的基本信息↓↓↓↓↓↓↓↓↓↓↓↓↓↓↓

            //合作身份者ID，以2088开头由16位纯数字组成的字符串
            partner = System.Configuration.ConfigurationSettings.AppSettings["partner"];

            //安全检验码，以数字和字母组成的32位字符
            key = System.Configuration.ConfigurationSettings.AppSettings["key"];

            //字符编码格式 目前支持 gbk 或 utf-8
            input_charset = "utf-8";

            //签名方式 不需修改
            sign_type = "MD5";

            //↑↑↑↑↑↑↑↑↑↑请在这里配置您的基本信息↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑
        }

        #region 属性
        /// <summary>
        /// 获取或设置合作者身份ID
        /// </summary>
        public static string Partner
        {
            get { return partner; }
            set { partner = value; }
        }
        /// <summary>
        /// 获取或设置商户的私钥
        /// </summary>
        public static string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// 获取字符编码格式
        /// </summary>
        public static string Input_charset
        {
            get { return input_charset; }
        }

        /// <summary>
        /// 获取签名方式
        /// </summary>
        public static string Sign_type
        {
            get { return sign_type; }
        }
        #endregion
    }
}
