using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;

namespace Tests.Accessment
{
    // Posts plain SOAP 1.1 envelopes (basicHttpBinding) to the store assessment site's .svc services.
    public static class Soap
    {
        public const string Tempuri = "http://tempuri.org/";
        public const string Dc = "http://schemas.datacontract.org/2004/07/";
        public const string Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        public static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        // Calls operation op of contract (e.g. "ISYS") served at path (e.g. "SYSBase/SYS.svc").
        // body is the XML of the operation's parameters (elements in the tempuri namespace by default).
        // Returns the <opResponse> element; a SOAP fault throws SoapFaultException.
        public static XElement Call(string path, string contract, string op, string body = "")
        {
            return Post(Web.Accessment + path, Tempuri + contract + "/" + op, op, body);
        }

        // Posts operation op with SOAPAction action to url (the .asmx service takes Tempuri + op).
        public static XElement Post(string url, string action, string op, string body)
        {
            string envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + "<" + op + " xmlns=\"" + Tempuri + "\">" + body + "</" + op + ">"
                + "</s:Body></s:Envelope>";
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new StringContent(envelope, Encoding.UTF8, "text/xml");
            request.Headers.Add("SOAPAction", "\"" + action + "\"");
            HttpResponseMessage response = client.SendAsync(request).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            XElement first;
            try
            {
                first = XDocument.Parse(text).Root.Element(Env + "Body").Elements().First();
            }
            catch (Exception ex)
            {
                throw new Exception("HTTP " + (int)response.StatusCode + " " + op + ": " + text, ex);
            }
            if (first.Name == Env + "Fault")
            {
                throw new SoapFaultException(op + ": " + (string)first.Element("faultstring") + "\n" + first);
            }
            return first;
        }

        // The <opResult> element of a response (null for void operations).
        public static XElement Result(XElement response)
        {
            return response.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Result"));
        }

        // Escapes a value for use in element text.
        public static string X(object value)
        {
            return new XText(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)).ToString();
        }

        // The first descendant with this local name, whatever its namespace.
        public static XElement Find(XElement e, string localName)
        {
            return e.Descendants().FirstOrDefault(d => d.Name.LocalName == localName);
        }
    }

    public class SoapFaultException : Exception
    {
        public SoapFaultException(string message) : base(message)
        {
        }
    }
}
