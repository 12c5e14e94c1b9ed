/*
 * Answers a payment notification callback by writing the string returned by
 * PaymentSvc_V2.precreate_notify and ending the response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelriTo;

namespace testweb
{
    public partial class payNotifyUrl : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

            string backvalue=PaymentSvc_V2.precreate_notify();

            Response.Write(backvalue);
            // Ending the response here stops page processing, so no page markup is rendered after
            // the returned text.
            Response.End();

        }
    }
}
