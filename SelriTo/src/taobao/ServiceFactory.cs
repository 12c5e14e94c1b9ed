/*
 * Builds one shared Top API client from the url, appkey and appsecret app settings, which are read
 * once when the class loads.
 */
using System.Configuration;
using Top.Api;
using Corelib;

namespace SelriTo.taobao {
    public class ServiceFactory {
        private static string url = ConfigurationSettings.AppSettings["url"];
        private static string appkey = ConfigurationSettings.AppSettings["appkey"];
        private static string appsecret = ConfigurationSettings.AppSettings["appsecret"];

        private static ITopClient svc_client;
        public static ITopClient Svc_client {
            get {
                // Created on first access; later calls return the same instance.
                if (svc_client == null) {
                    svc_client = new DefaultTopClient(url, appkey, appsecret);
                }
                return svc_client;
            }
        }
    }
}
