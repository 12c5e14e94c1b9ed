/*
 * Sends one HTML email over SMTP, using host and credentials that are read from appSettings into
 * static fields when the class is first used. sendmail builds a MailMessage from its arguments and
 * adds recipients only when they are supplied. It resolves an optional attachment path relative to
 * webhost through the current HTTP request, then sends synchronously. Any exception goes back to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Web;
using System.Configuration;
namespace Common
{
    public class mailapi
    {
        /// <summary>
        /// A missing appSettings key leaves the matching field null, and the values are not re-read
        /// if the config changes while the type stays loaded.
        /// </summary>
        public static string webhost = ConfigurationManager.AppSettings["webhost"];
        public static string EmailClient = ConfigurationManager.AppSettings["EmailClient"];
        public static string EmailPW = ConfigurationManager.AppSettings["EmailPW"];
        public static string SmtpHost = ConfigurationManager.AppSettings["SmtpHost"];


        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="Subject">邮件标题</param>
        /// <param name="Body">邮件内容</param>
        /// <param name="sender">发送人地址</param>
        /// <param name="tomail">指定发送邮件地址</param>
        /// <param name="ccmail">指定密送邮件地址</param>
        /// <param name="att">附件</param>
        public static void sendmail(string Subject, string Body,string sender = "mail@mailer.example",string tomail = null,List<string> ccmail=null,string att=null)
        {
            try
            {
                String sendName = sender;

                MailMessage message = new MailMessage();

                message.IsBodyHtml = true;
                //指定邮件来往的地址
                message.From = new MailAddress(sendName, sendName, Encoding.UTF8);
                //邮件发送地址
                if (tomail != null)
                {
                    message.To.Add(tomail);
                }
                //密送
                if (ccmail != null)
                {
                    // Entries of ccmail are added as blind copies, so the other recipients do not
                    // see them.
                    foreach (string item in ccmail)
                    {
                        message.Bcc.Add(item);
                    }
                }
               
                //附件
                if (att != null)
                {
                    string path = webhost + att;
                    // HttpContext.Current exists only during a request, so attachments work only
                    // when this is called from request code; webhost + att is mapped to a physical
                    // file path.
                    message.Attachments.Add(new Attachment(System.Web.HttpContext.Current.Server.MapPath(path)));
                }
                //邮件标题
                message.Subject = Subject;
                //邮件内容
                message.Body = Body;

                SmtpClient mailClient = new SmtpClient();


                mailClient.Host = SmtpHost;      //指定邮件发送的SMTP主机               
                // The SMTP login is taken from the EmailClient and EmailPW settings, not from the
                // sender argument.
                mailClient.Credentials = new NetworkCredential(EmailClient, EmailPW);

                // Blocks until the server accepts the message or an exception is thrown.
                mailClient.Send(message);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }
}
