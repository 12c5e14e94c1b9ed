// Stand-in for the payment channels' servers (all but WeChat Pay, which has stubs/WxPay): the host. Every request
// reaches the one Channel whose Path its path starts with; pay.ashx?channel=<name>&order=<number> stands for the
// buyer and pays that order in the Record. Channel also holds the few helpers the channel files share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Channels
{
    /// <summary>One channel's server: answers the requests under Path, from and into the Record.</summary>
    public abstract class Channel
    {
        public abstract string Path { get; }

        public abstract void Answer(HttpContext context);

        /// <summary>The query string and form fields of a request (form wins).</summary>
        public static Dictionary<string, string> Fields(HttpRequest request)
        {
            var d = new Dictionary<string, string>();
            foreach (string k in request.QueryString.AllKeys.Where(k => k != null)) d[k] = request.QueryString[k];
            foreach (string k in request.Form.AllKeys.Where(k => k != null)) d[k] = request.Form[k];
            return d;
        }

        public static string Body(HttpRequest request, Encoding encoding = null)
        {
            request.InputStream.Position = 0;
            return new StreamReader(request.InputStream, encoding ?? Encoding.UTF8).ReadToEnd();
        }

        public static string Get(Dictionary<string, string> d, string key)
        {
            string v;
            return d.TryGetValue(key, out v) && v != null ? v : "";
        }

        /// <summary>k=v pairs sorted by key (ordinal), empty values and the keys named left out, joined by &amp;.</summary>
        public static string Join(Dictionary<string, string> d, params string[] leaveOut)
        {
            return string.Join("&", d.Where(p => !string.IsNullOrEmpty(p.Value) && !leaveOut.Contains(p.Key))
                .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>Lower-case hex MD5 of the text (UTF-8 unless given).</summary>
        public static string Md5(string text, Encoding encoding = null)
        {
            using (var md5 = MD5.Create()) return Hex(md5.ComputeHash((encoding ?? Encoding.UTF8).GetBytes(text)));
        }

        /// <summary>Lower-case hex SHA1 of the UTF-8 text.</summary>
        public static string Sha1(string text)
        {
            using (var sha1 = SHA1.Create()) return Hex(sha1.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>Whether sign (base64) is the SHA1withRSA signature of the UTF-8 text under the public key (RSA XML).</summary>
        public static bool RsaSigned(string text, string sign, string publicKeyXml)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(publicKeyXml);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(text), new SHA1CryptoServiceProvider(), Convert.FromBase64String(sign));
                }
            }
            catch (FormatException)
            {
                return false;
            }
        }

        static string Hex(byte[] hash)
        {
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        /// <summary>An amount in yuan ("0.05") as fen; -1 where it is no amount.</summary>
        public static long Fen(string yuan)
        {
            decimal d;
            return decimal.TryParse(yuan, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? (long)Math.Round(d * 100) : -1;
        }

        public static string Yuan(long fen)
        {
            return (fen / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static void Write(HttpContext context, string text, string contentType = "text/plain", Encoding encoding = null)
        {
            context.Response.ContentEncoding = encoding ?? Encoding.UTF8;
            context.Response.ContentType = contentType;
            context.Response.Write(text);
        }
    }

    public class Host : IHttpHandler
    {
        static readonly List<Channel> channels = typeof(Channel).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(Channel).IsAssignableFrom(t))
            .Select(t => (Channel)Activator.CreateInstance(t)).OrderByDescending(c => c.Path.Length).ToList();

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string path = context.Request.Path;
            if (path.EndsWith("/pay.ashx", StringComparison.OrdinalIgnoreCase))
            {
                Channel.Write(context, Record.Pay(context.Request["channel"], context.Request["order"]));
                return;
            }
            Channel channel = channels.FirstOrDefault(c => path.StartsWith(c.Path, StringComparison.OrdinalIgnoreCase));
            if (channel == null)
            {
                context.Response.StatusCode = path == "/" ? 200 : 404;
                Channel.Write(context, "payment channels stand-in: " + string.Join(" ", channels.Select(c => c.Path)));
                return;
            }
            lock (Record.Sync)
            {
                channel.Answer(context);
            }
        }
    }
}
