/*
 * Holds the base addresses of two hosted web applications, each of which an environment variable
 * can override. Two helpers POST to a URL and return the response as text.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Tests
{
    // HTTP calls to the applications that scripts/test.sh hosts on 127.0.0.1.
    public static class Web
    {
        public static string Accessment = Environment.GetEnvironmentVariable("ACCESSMENT_URL") ?? "http://127.0.0.1:8108/";
        public static string Payment = Environment.GetEnvironmentVariable("PAYMENT_URL") ?? "http://127.0.0.1:8105/";

        public static string PostForm(string url, NameValueCollection form)
        {
            using (var client = new WebClient())
            {
                // UploadValues sends the fields URL-encoded, and the response bytes are decoded as
                // UTF-8 whatever charset the response declares.
                return Encoding.UTF8.GetString(client.UploadValues(url, "POST", form));
            }
        }

        public static string PostText(string url, string body, string contentType)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = contentType;
                return client.UploadString(url, body);
            }
        }
    }
}
