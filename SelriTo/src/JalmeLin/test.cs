/*
 * Turns XML replies whose root element is Result into third_respnse objects for the operation
 * named by action, as a third_base subclass whose constructor sets fields to the FY_User,
 * FY_Password and FY_appKey setting names.
 */
using System.Web;
using System.Xml;
using Corelib;

namespace SelriTo.JalmeLin
{
    class test : common.third_base
    {
        public test()
        {
            fields = new string[] { "FY_User", "FY_Password", "FY_appKey" };
        }

        public virtual string GetRecult(DataAccess ds, RequestHeader Header, common.Operation action, string seq, PrecreateRequest PreRequest = null,
                CreateAndPayRequest CreRequest = null, OrderQueryRequest OrdRequest = null, RefundRequest RefRequest = null, RefundQueryRequest RefQRequest = null)
        {
            // Returns null for every combination of operation and arguments.
            return null; ;
        }


        public override common.third_respnse Parse(string response, common.Operation action)
        {
            common.third_respnse result = null;
            // A null or empty response yields null instead of a result object.
            if (!string.IsNullOrEmpty(response))
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(response);
                XmlNode root = xd.SelectSingleNode("Result");
                result = new common.third_respnse();
                // return_code feeds both error_code and status, and status is true only when the
                // code is exactly "0". The Result root and both child elements must exist, because
                // SelectSingleNode returns null for a missing node and InnerText would then throw.
                result.error_code = root.SelectSingleNode("return_code").InnerText;
                result.error_msg = root.SelectSingleNode("return_desc").InnerText;
                result.status = root.SelectSingleNode("return_code").InnerText == "0";
                switch (action)
                {
                    case common.Operation.precreate:
                        // A failed precreate stops here, so QRCode and out_trade_no are read only
                        // on success; the trade number is added to the inherited piev under
                        // TRADE_NO.
                        if (!result.status)
                            break;
                        result.qr_url = root.SelectSingleNode("QRCode").InnerText;
                        piev.Add("TRADE_NO", root.SelectSingleNode("out_trade_no").InnerText);
                        break;
                    case common.Operation.createandpay:
                        // Unlike precreate, createandpay sets fields and reads out_trade_no
                        // whether or not status is true.
                        result.fields = new string[] { "-100", "-998" };
                        result.tradeno = root.SelectSingleNode("out_trade_no").InnerText;
                        break;
                    case common.Operation.orderquery:
                        break;
                    case common.Operation.refund:
                        result.tradeno = root.SelectSingleNode("out_trade_no").InnerText;
                        break;
                    case common.Operation.refundquery:
                        break;
                    case common.Operation.reverse:
                        break;
                    case common.Operation.statement:
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

    }
}
