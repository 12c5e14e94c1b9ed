/*
 * Wraps two SOAP operations: each public method calls a paired method that packs its arguments for
 * Invoke and returns the reply string, then parses that string. The three partial response classes
 * each add a PropertyChanged event with the same raise helper.
 */
using System.ComponentModel;
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace SelriTo.JalmeLin
{
    /// <summary>
    /// SOAP代理（服务引用的另一半）：地址取appSettings FY_Url；mPay、CheckPayResult返回的字符串
    /// 装入XmlDocument，调用方取其子节点Result。服务的命名空间与参数名不在源码中，这里按调用处命名。
    /// </summary>
    [WebServiceBinding(Name = "mpaySoap", Namespace = "http://tempuri.org/")]
    public class mpay : SoapHttpClientProtocol
    {
        public mpay()
        {
            this.Url = ConfigurationSettings.AppSettings["FY_Url"];
        }

        public XmlNode mPay(string userID, string password, string payType, string payVersion, string txDate, string mallID, string storeCode, string ip, string orderNo,
            string cashierNo, string subject, string totalFee, string authCode, string remark, string tradeNo, string appKey, string timeStamp)
        {
            return ToXml(mPayResult(userID, password, payType, payVersion, txDate, mallID, storeCode, ip, orderNo, cashierNo, subject, totalFee, authCode, remark, tradeNo, appKey, timeStamp));
        }

        public XmlNode CheckPayResult(string userID, string password, string tradeNo, string appKey, string timeStamp)
        {
            return ToXml(CheckPayResultResult(userID, password, tradeNo, appKey, timeStamp));
        }

        /// <summary>
        /// Maps this method to the mPay operation, wrapped document/literal, with the reply taken
        /// from the mPayResult element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/mPay", RequestElementName = "mPay", RequestNamespace = "http://tempuri.org/", ResponseElementName = "mPayResponse", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("mPayResult")]
        public string mPayResult(string userID, string password, string payType, string payVersion, string txDate, string mallID, string storeCode, string ip, string orderNo,
            string cashierNo, string subject, string totalFee, string authCode, string remark, string tradeNo, string appKey, string timeStamp)
        {
            // The name given to Invoke must be this method's own C# name, since Invoke finds the
            // SOAP attributes by it, and the array must list the arguments in parameter order;
            // renaming the method without changing this string breaks the call.
            object[] results = this.Invoke("mPayResult", new object[] { userID, password, payType, payVersion, txDate, mallID, storeCode, ip, orderNo, cashierNo, subject, totalFee, authCode, remark, tradeNo, appKey, timeStamp });
            return (string)results[0];
        }

        /// <summary>
        /// Maps to the CheckPayResult operation, with the reply taken from the CheckPayResultResult
        /// element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CheckPayResult", RequestElementName = "CheckPayResult", RequestNamespace = "http://tempuri.org/", ResponseElementName = "CheckPayResultResponse", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CheckPayResultResult")]
        public string CheckPayResultResult(string userID, string password, string tradeNo, string appKey, string timeStamp)
        {
            // Same rule as mPayResult: the Invoke name and the order of the five arguments must
            // match this signature.
            object[] results = this.Invoke("CheckPayResultResult", new object[] { userID, password, tradeNo, appKey, timeStamp });
            return (string)results[0];
        }

        private static XmlNode ToXml(string result)
        {
            XmlDocument doc = new XmlDocument();
            // LoadXml throws XmlException when the reply is not well-formed XML, and that
            // exception reaches the caller of mPay or CheckPayResult.
            doc.LoadXml(result);
            // The document itself, not its root element, is returned.
            return doc;
        }
    }

    public partial class mPayResponse
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public partial class CheckPayResultResponse
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Same copy-then-check pattern as mPayResponse.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public partial class CheckPayResultByOrgDocResponse
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Same copy-then-check pattern as mPayResponse.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
