/*
 * Static helpers for ASP.NET code: a read-through cache over HttpRuntime.Cache, JSON conversion
 * with JavaScriptSerializer, and an MD5 hex digest. The methods share no state except the
 * application-wide runtime cache that GetCache reads and writes.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Web.Caching;

namespace Common
{
    public class common
    {
        /// <summary>
        /// Returns the entry stored under key, or calls F to build it and stores it with an
        /// absolute expiry Minutes from now and no sliding renewal, so F runs again only after the
        /// entry expires or is evicted.
        /// </summary>
        public static T GetCache<T>(Func<T> F, string key, int Minutes)
        {
            T obj;
            if (HttpRuntime.Cache[key] == null)
            {
                obj = F.Invoke();
                HttpRuntime.Cache.Insert(key, obj, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration
                );
            }
            else { 
                  // A key that already holds a value of another type throws InvalidCastException
                  // here.
                  obj=  (T)HttpRuntime.Cache[key];
            }
            return obj;
        }
        /// <summary>
        /// 将集合、数组、类等对象序列化成json
        /// </summary>
        /// <param name="obj">集合、数组、类等对象</param>
        /// <returns>json</returns>
        public static string ObjToJson(object obj)
        {
            var sb = new StringBuilder();

            var serializer = new JavaScriptSerializer();

            // The serializer writes straight into the StringBuilder instead of returning a
            // separate string.
            serializer.Serialize(obj, sb);

            return sb.ToString();
        }
        /// <summary>
        /// 反序列化，用法：ArrayList arr =JsonToObj<ArrayList>(json)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T JsonToObj<T>(string json)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            T t = serializer.Deserialize<T>(json);
            return t;
        }
        /// <summary>
        /// md5加密
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public static string Encrypt(string strPwd)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Encoding.Default is the machine's ANSI code page, so the digest of non-ASCII input
            // depends on the server's locale.
            byte[] strDyptipe = System.Text.Encoding.Default.GetBytes(strPwd);
            byte[] result = md5.ComputeHash(strDyptipe);
            md5.Clear();
            String strPwdreturn = "";
            for (int i = 0; i != result.Length - 1; i++)
            {
                // Each byte becomes lowercase hex padded to two characters, e.g. 0x0A gives "0a".
                strPwdreturn += result[i].ToString("x").PadLeft(2, '0');
            }
            return strPwdreturn;

        }
    }
}
