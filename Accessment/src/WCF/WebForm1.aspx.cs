/*
 * On load, reads a JPEG from a fixed local path and Base64-encodes it. It wraps the encoded
 * picture in an event with a fixed ID and description, serializes it to JSON and passes it to
 * EventCreate. This runs the full path that decodes the picture and saves the file and record.
 */
using System;
using System.Web.UI;

namespace WCF
{
    public class WebForm1 : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string file = @"E:\20141103121035.jpg";
            System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open);
            // The buffer is sized to the whole file and filled with a single Read call.
            byte[] buffer = new byte[fs.Length];
            fs.Position = 0;
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();
            string tt = Convert.ToBase64String(buffer);

            Accessment.Event_HP ev = new Accessment.Event_HP();
            Accessment.EB_EVENT event1 = new Accessment.EB_EVENT() { 
                EB_EVENT_ID = "667",
                EB_DESC="66889",
                EB_PIC = tt
            };
            string s = Transform.ObjectToJson(event1).ToString();
            bool f = ev.EventCreate(s);
        }
    }
}
