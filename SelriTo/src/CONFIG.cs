/*
 * Holds process-wide settings as static fields: most are read once from appSettings when the class
 * is first used, two are fixed terminal constants, and the two path fields stay null until some
 * code assigns them.
 */
using System.Configuration;
using System.Web;
using Renci.SshNet;

namespace SelriTo
{
    public class CONFIG
    {
       
        
        //lakala商户号。条码
        public static readonly string LKL_merchantNo = ConfigurationSettings.AppSettings["LKL_merchantNo"];
        //2.0 terminalid是被扫单神码
        public static readonly string LKLV2_terminalNo = "98765432";
        //2.0 B扫C订单 上送终端类型
        public static readonly string LKLV2_terminalType = "01";  
        
        //服务器端类型
        public static readonly string ConfigPos = ConfigurationSettings.AppSettings["ConfigPos"];

        //0,预发布 1 发布
        public static readonly string Status = ConfigurationSettings.AppSettings["Status"];
       
        #region 


        //服务器的  前置地址
        public static string JCLogPath;

        public static string BinPath;
        
       
        #endregion
    }
}
