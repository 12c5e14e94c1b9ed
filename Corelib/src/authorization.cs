/*
 * Gates callers on a licensing check. Unless the configured TTServerKey matches one fixed value,
 * it reads the clientkey row from EB_PARAMS once and requires it to decrypt through AESEncryption.
 * It then requires a running process named LicenseCheck, and throws an Exception with a message
 * when either check fails.
 */
using System;
using System.Linq;
using System.Configuration;
using System.ServiceModel;
namespace Corelib
{
    public class authorization
    {
        public static string TTServerKey = ConfigurationSettings.AppSettings["TTServerKey"] == null ? "" : ConfigurationSettings.AppSettings["TTServerKey"];
        /// <summary>
        /// Static, so after one successful decrypt every later call in this process skips the
        /// database read; a failure leaves it false, so the next call retries.
        /// </summary>
        public static bool haskey = false;
        public static string checkscript()
        {
            if (TTServerKey == "CalvaVioCloud")
                return "";
            else
            {
                if (!haskey)
                {

                    using (DataAccess DataAccess = new DataAccess())
                    {
                        var key = DataAccess.GetStringValue("select str_value from EB_PARAMS where str_key = 'clientkey'");
                        if (key == "")
                        {
                            throw new Exception("clientkey为空，请向供应商申请相应的授权clientkey");
                        }
                        else
                        {
                            key = AESEncryption.AESDecrypt(key);
                            haskey = true;
                        }
                    } 
                }



                bool haslicense = false;
                // This scan runs on every call. ProcessName has no file extension, and the
                // comparison is exact and case-sensitive.
                System.Diagnostics.Process[] pProcesses = System.Diagnostics.Process.GetProcesses();
                for (int i = 0; i < pProcesses.Length; i++)
                {

                    if (pProcesses[i].ProcessName == "LicenseCheck") //如果找到相应的进程名
                    {
                        haslicense = true;
                        break;
                    }
                }
                if (!haslicense)
                {
                    throw new Exception("授权服务程序未启动，请联系服务器管理员开启LicenseCheck服务程序，建议把服务加入开机启动中，以免服务器重启后还需手动开启！");
                }
                    return "";
               



            }

        }

    }
}
