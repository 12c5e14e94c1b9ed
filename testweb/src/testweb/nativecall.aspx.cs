/*
 * Writes the XML string from PaymentSvc_V2.precreate_xml as the entire page body, sent with a
 * UTF-8 XML content type.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Web.Services.Protocols;
using System.Security.Cryptography;

namespace testweb
{
    public partial class nativecall : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string logpath = System.Configuration.ConfigurationSettings.AppSettings["logpath"];

            String tradestr = SelriTo.PaymentSvc_V2.precreate_xml();

            Response.ContentType = "text/xml;charset=utf-8";
            // Clear drops any output already buffered, so the reply holds only the XML.
            Response.Clear();
            Response.Write(tradestr);
            // End stops page processing here, so no page markup is appended after the XML.
            Response.End();
        }
    }
}
