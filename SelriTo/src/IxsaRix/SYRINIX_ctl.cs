/*
 * Connects the order flow to one HTTP payment gateway and branches every operation on
 * Request.Header.Type among SYRINIX_WX, SYRINIX_ZFB and SYRINIX_BDQB. Each type maps to its own
 * endpoint name appended to Url. precreate, createandpay and orderquery send credentials and
 * parameters as /key/value path segments, built by BuildSignGet and sent through webget. refund
 * sends them as a form body, built by BuildSignPost and sent through webpost. Each operation
 * parses the gateway reply as XML with an article root and item children, and hands the nodes as
 * lambdas to the matching proxy method together with an action that fills the result. Gateway
 * order numbers are written back to the EB_ORDER_SYRINIX_* tables so that orderquery and refund
 * can later send them as order_no.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Data;
using Corelib;
using SelriTo.common;
using SelriTo.IxsaRix;
namespace SelriTo.IxsaRix
{
    /// <summary>
    /// Implements Ictl for the SYRINIX_* pay types. It has no instance fields, so every method
    /// works only from its arguments, the static Url and the database.
    /// </summary>
    public class SYRINIX_ctl : Ictl
    {
        /// <summary>
        /// Base address, read once from the SYRINIX_Url app setting, with the built-in default used
        /// when that setting is missing or empty. Endpoint names such as weixin, checkzfb or inter
        /// are appended by plain concatenation, so a configured value must end with a slash: a base
        /// ending in /Pospay/ gives /Pospay/weixin.
        /// </summary>
        static readonly string Url = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["SYRINIX_Url"]) ? "http://pospay.example/index.php/Admin/Pospay/" : System.Configuration.ConfigurationSettings.AppSettings["SYRINIX_Url"];
        /// <summary>
        /// Requests a payable code for a merchant-presented payment. Returns null when the pay type
        /// matches no branch or when the proxy never runs the builder action.
        /// </summary>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // Both credential keys are read and then removed, so the extatt later passed to
            // precreate_proxy holds only the remaining payment settings.
            var extatt = common.common.get_payinfo(ds, Request.Header, new string[] { "SYRINIX_Login", "SYRINIX_Pwd" });
            string SYRINIX_Login = extatt["SYRINIX_Login"];
            extatt.Remove("SYRINIX_Login");
            string SYRINIX_Pwd = extatt["SYRINIX_Pwd"];
            extatt.Remove("SYRINIX_Pwd");
            // The CRC check runs before the parameter list is built and before any gateway request
            // is sent.
            Flow.checkcrc(ds, Request.Header, ref ResHeader);
            var PR = new precreate_result();
            List<KeyValuePair<string, string>> signPara = new List<KeyValuePair<string, string>>();
            var pay_return = "";
            // PR is reset to null here, so only the builder action passed to precreate_proxy can
            // give the method a non-null result.
            PR = null;
            signPara.Add(new KeyValuePair<string, string>("username", SYRINIX_Login));
            signPara.Add(new KeyValuePair<string, string>("password", SYRINIX_Pwd));
            // Amounts always go through ConvertFee before being sent; the same conversion is
            // applied to every amount in refund.
            signPara.Add(new KeyValuePair<string, string>("numscreen",common.common.ConvertFee(Request.RequestParam.TotalFee)));
            signPara.Add(new KeyValuePair<string, string>("terminal_no", Request.Header.TillID));
            // The three branches differ only in endpoint name, target table and, for this branch,
            // where the error texts come from.
            if (Request.Header.Type == "SYRINIX_WX")//微信主扫
            {
                // The path segments are appended to the endpoint, e.g. Url +
                // "weixin/username/u/password/p/numscreen/100/terminal_no/T1".
                pay_return = webget(BuildSignGet(signPara), Url + "weixin");
                ResHeader.ResObj = pay_return;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(ResHeader.ResObj);
                XmlNode root = xmldoc.SelectSingleNode("article");
                // Both predicates accept item/msg equal to OK in any case, because the text is
                // upper-cased first. The action copies item/code_url into both PicUrl and QRCode.
                // Only this branch takes its messages from item/title and item/error rather than
                // item/msg.
                proxy.precreate_proxy(() => root.SelectSingleNode("item/msg").InnerText.ToUpper() == "OK", () => root.SelectSingleNode("item/msg").InnerText.ToUpper() == "OK", () => { PR = new precreate_result() { OutID = seq, PicUrl = root.SelectSingleNode("item/code_url").InnerText, QRCode = root.SelectSingleNode("item/code_url").InnerText }; }, ref ResHeader, ds, Request, extatt, seq, () => root.SelectSingleNode("item/title").InnerText, () => root.SelectSingleNode("item/error").InnerText);
                // Stores the gateway's item/order_no against OUT_ID = seq after the proxy returns;
                // orderquery and refund later send this TRADE_NO as order_no. If the reply has no
                // order_no node, InnerText is read from null and throws here.
                ds.RunQuery("update EB_ORDER_SYRINIX_WX set TRADE_NO='" + SqlValue(root.SelectSingleNode("item/order_no").InnerText) + "' where OUT_ID='" + SqlValue(seq) + "'");
            }
            else if (Request.Header.Type == "SYRINIX_ZFB")//支付宝主扫
            {
                // Same flow as the branch above, but against the zfb endpoint and with both
                // messages taken from item/msg.
                pay_return = webget(BuildSignGet(signPara), Url + "zfb");
                ResHeader.ResObj = pay_return;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(ResHeader.ResObj);
                XmlNode root = xmldoc.SelectSingleNode("article");
                proxy.precreate_proxy(() => root.SelectSingleNode("item/msg").InnerText.ToUpper() == "OK", () => root.SelectSingleNode("item/msg").InnerText.ToUpper() == "OK", () => { PR = new precreate_result() { OutID = seq, PicUrl = root.SelectSingleNode("item/code_url").InnerText, QRCode = root.SelectSingleNode("item/code_url").InnerText }; }, ref ResHeader, ds, Request, extatt, seq, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
                ds.RunQuery("update EB_ORDER_SYRINIX_ZFB set TRADE_NO='" + SqlValue(root.SelectSingleNode("item/order_no").InnerText) + "' where OUT_ID='" + SqlValue(seq) + "'");
            }
            else if (Request.Header.Type == "SYRINIX_BDQB")//百度钱包主扫
            {
                // Same flow against the baibao endpoint; the code is stored in
                // EB_ORDER_SYRINIX_BDQB.
                pay_return = webget(BuildSignGet(signPara), Url + "baibao");
                ResHeader.ResObj = pay_return;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(ResHeader.ResObj);
                XmlNode root = xmldoc.SelectSingleNode("article");
                proxy.precreate_proxy(() => root.SelectSingleNode("item/msg").InnerText.ToUpper() == "OK", () => root.SelectSingleNode("item/msg").InnerText.ToUpper() == "OK", () => { PR = new precreate_result() { OutID = seq, PicUrl = root.SelectSingleNode("item/code_url").InnerText, QRCode = root.SelectSingleNode("item/code_url").InnerText }; }, ref ResHeader, ds, Request, extatt, seq, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
                ds.RunQuery("update EB_ORDER_SYRINIX_BDQB set TRADE_NO='" + SqlValue(root.SelectSingleNode("item/order_no").InnerText) + "' where OUT_ID='" + SqlValue(seq) + "'");
            }
            return PR;
        }
        /// <summary>
        /// Charges a code scanned from the buyer. Unlike precreate, OR starts as an empty
        /// OrderResult, so an unmatched pay type returns that empty object rather than null.
        /// </summary>
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            var extatt = common.common.get_payinfo(ds, Request.Header, new string[] { "SYRINIX_Login", "SYRINIX_Pwd" });
            string SYRINIX_Login = extatt["SYRINIX_Login"];
            extatt.Remove("SYRINIX_Login");
            string SYRINIX_Pwd = extatt["SYRINIX_Pwd"];
            extatt.Remove("SYRINIX_Pwd");
            Flow.checkcrc(ds, Request.Header, ref ResHeader);
            var OR = new OrderResult();
            List<KeyValuePair<string, string>> signPara = new List<KeyValuePair<string, string>>();
            var pay_return = "";
            var doc = new XmlDocument();
            // CandPcheck runs after the CRC check and before any gateway request, and it receives
            // extatt with the credentials already removed.
            Flow.CandPcheck(ds, extatt, seq, Request,ref ResHeader);
            signPara = new List<KeyValuePair<string, string>>();
            signPara.Add(new KeyValuePair<string, string>("username", SYRINIX_Login));
            signPara.Add(new KeyValuePair<string, string>("password", SYRINIX_Pwd));
            signPara.Add(new KeyValuePair<string, string>("numscreen", common.common.ConvertFee(Request.RequestParam.TotalFee)));
            // The scanned DynamicID is sent as code. This is the only parameter that precreate
            // does not send.
            signPara.Add(new KeyValuePair<string, string>("code", Request.RequestParam.DynamicID));
            signPara.Add(new KeyValuePair<string, string>("terminal_no", Request.Header.TillID));
            if (Request.Header.Type == "SYRINIX_WX")//微信刷卡
            {
                pay_return = webget(BuildSignGet(signPara), Url + "weixin");
                ResHeader.ResObj = pay_return;
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");
                // The first predicate only requires an article root; success needs
                // item/result_code SUCCESS. The PAY_IN_PROGRESS code list, the result_code
                // selector and the orderquery delegate are handed to the proxy side by side.
                proxy.createandpay_proxy(() => !(root == null), () => root.SelectSingleNode("item/result_code").InnerText.ToUpper() == "SUCCESS", new string[] { "PAY_IN_PROGRESS" }, () => root.SelectSingleNode("item/result_code").InnerText, orderquery, () =>
                {
                    // On success, TradeNO and RefundTradeNO both hold item/order_no, and OutID and
                    // RefundOutID both hold seq. Of the three branches, only this call also passes
                    // extatt to the proxy.
                    OR = new OrderResult()
                    {
                        OutID = seq,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = root.SelectSingleNode("item/order_no").InnerText,
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("item/order_no").InnerText,
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = "",
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = ""
                    };
                }, ref OR, ref ResHeader, ds, Request, seq, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText, extatt);
            }
            else if (Request.Header.Type == "SYRINIX_ZFB")//支付宝刷卡
            {
                // Only this pay type also sends the local order id, as mach_order_id = seq.
                signPara.Add(new KeyValuePair<string, string>("mach_order_id", seq));
                pay_return = webget(BuildSignGet(signPara), Url + "zfb");
                ResHeader.ResObj = pay_return;
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");

                // Saves the scanned DynamicID before the proxy runs, through a separate DataAccess
                // that is disposed when the block ends. orderquery sends this stored DYNAMICID as
                // auth_code when neither the request nor the order row has a trade number.
                using (var ds1 = new DataAccess())
                {
                    ds1.RunQuery("update EB_ORDER_SYRINIX_ZFB set  DynamicID='" + SqlValue(Request.RequestParam.DynamicID) + "' where OUT_ID='" + SqlValue(seq) + "'");
                }
                // Success here is item/code equal to 10000. The codes 10003 and 支付失败 are listed
                // for the proxy, and the selector reads item/code rather than item/msg.
                proxy.createandpay_proxy(() => !(root == null), () => root.SelectSingleNode("item/code").InnerText == "10000", new string[] { "10003", "支付失败" }, () => root.SelectSingleNode("item/code").InnerText, orderquery, () =>
                {
                    OR = new OrderResult()
                    {
                        OutID = seq,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = root.SelectSingleNode("item/order_no").InnerText,
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("item/order_no").InnerText,
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = "",
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = ""
                    };
                }, ref OR, ref ResHeader, ds, Request, seq, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
            }
            else if (Request.Header.Type == "SYRINIX_BDQB")//百度钱包刷卡
            {
                // No mach_order_id is sent for this type. Success is item/msg equal to OK, and the
                // listed code 请求处理中 is matched against item/msg.
                pay_return = webget(BuildSignGet(signPara), Url + "baibao");
                ResHeader.ResObj = pay_return;
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");

                proxy.createandpay_proxy(() => !(root == null), () => root.SelectSingleNode("item/msg").InnerText.ToUpper() == "OK", new string[] { "请求处理中" }, () => root.SelectSingleNode("item/msg").InnerText, orderquery, () =>
                {
                    OR = new OrderResult()
                    {
                        OutID = seq,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = root.SelectSingleNode("item/order_no").InnerText,
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("item/order_no").InnerText,
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = "",
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = ""
                    };
                }, ref OR, ref ResHeader, ds, Request, seq, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
            }
            // Holds whatever the builder action assigned through the ref OR, or the initial empty
            // object.
            return OR;

        }
        /// <summary>
        /// Looks up an order's payment state. It is called directly and is also passed as a
        /// delegate by createandpay.
        /// </summary>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Unlike precreate and createandpay, there is no checkcrc call here; the credentials
            // are still stripped from extatt.
            var extatt = common.common.get_payinfo(ds, Request.Header, new string[] { "SYRINIX_Login", "SYRINIX_Pwd" });
            string SYRINIX_Login = extatt["SYRINIX_Login"];
            extatt.Remove("SYRINIX_Login");
            string SYRINIX_Pwd = extatt["SYRINIX_Pwd"];
            extatt.Remove("SYRINIX_Pwd");
            OrderResult OR = null;
            List<KeyValuePair<string, string>> signPara = new List<KeyValuePair<string, string>>();
            var pay_return = "";
            var doc = new XmlDocument();
            var dt = new DataTable();
            // orderquerysql fills dt and may replace Request, since both are passed by ref. The
            // branches below read dt.Rows[0] whenever the request carries no TradeNO, so at least
            // one row is needed in that case.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);
            if (Request.Header.Type == "SYRINIX_WX")//微信订单查询
            {
                signPara = new List<KeyValuePair<string, string>>();
                signPara.Add(new KeyValuePair<string, string>("username", SYRINIX_Login));
                signPara.Add(new KeyValuePair<string, string>("password", SYRINIX_Pwd));
                // A trade number from the caller takes precedence over the one stored by
                // precreate.
                if (!string.IsNullOrEmpty(Request.RequestParam.TradeNO))
                {
                    signPara.Add(new KeyValuePair<string, string>("order_no", Request.RequestParam.TradeNO));
                }
                else 
                {
                    signPara.Add(new KeyValuePair<string, string>("order_no", dt.Rows[0]["TRADE_NO"].ToString()));
                }
                pay_return = webget(BuildSignGet(signPara), Url + "checkwx");
                ResHeader.ResObj = pay_return;
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");
                // All three predicates test item/status equal to 1. The result's TradeNO echoes
                // the request, so it stays empty when the stored TRADE_NO was used for the lookup.
                proxy.orderquery_proxy(() => root.SelectSingleNode("item/status").InnerText == "1", () => root.SelectSingleNode("item/status").InnerText == "1", () => root.SelectSingleNode("item/status").InnerText == "1", () =>
                {
                    OR = new OrderResult()
                    {
                        ExtResult = root.SelectSingleNode("item/msg").InnerText,
                        OutID = Request.RequestParam.OutID,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = Request.RequestParam.TradeNO,
                        RefundOutID = "",
                        RefundTradeNO = Request.RequestParam.TradeNO,
                        BuyerID = "",
                        TXdate = ""
                    };
                }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
            }
            else if (Request.Header.Type == "SYRINIX_ZFB")//支付宝订单查询
            {
                signPara = new List<KeyValuePair<string, string>>();
                signPara.Add(new KeyValuePair<string, string>("username", SYRINIX_Login));
                signPara.Add(new KeyValuePair<string, string>("password", SYRINIX_Pwd));
                // Chooses the lookup key in order: request TradeNO, then stored TRADE_NO, then
                // stored DYNAMICID sent as auth_code. For example, an empty request TradeNO and an
                // empty TRADE_NO send auth_code with the saved scan code. Because ||
                // short-circuits, dt.Rows[0] is read only when the request has no TradeNO.
                if (!string.IsNullOrEmpty(Request.RequestParam.TradeNO)|| !string.IsNullOrEmpty(dt.Rows[0]["TRADE_NO"].ToString()))
                {
                    if (!string.IsNullOrEmpty(Request.RequestParam.TradeNO))
                    {
                        signPara.Add(new KeyValuePair<string, string>("order_no", Request.RequestParam.TradeNO));
                    }
                    else
                        signPara.Add(new KeyValuePair<string, string>("order_no", dt.Rows[0]["TRADE_NO"].ToString()));
                }
                else
                {
                    signPara.Add(new KeyValuePair<string, string>("auth_code", dt.Rows[0]["DYNAMICID"].ToString()));
                }
                pay_return = webget(BuildSignGet(signPara), Url + "checkzfb");
                ResHeader.ResObj = pay_return;
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");
                // Both checks are needed: SelectSingleNode returns null for an absent node, and an
                // empty number must not overwrite the stored one. When present, the gateway's
                // out_trade_no becomes the order's Trade_NO for later refunds.
                if (root.SelectSingleNode("item/out_trade_no") != null)
                {
                    if(!string.IsNullOrEmpty(root.SelectSingleNode("item/out_trade_no").InnerText))
                    {
                        using (var ds1 = new DataAccess())
                        {
                            ds1.RunQuery("update EB_ORDER_SYRINIX_ZFB set  Trade_NO='" + SqlValue(root.SelectSingleNode("item/out_trade_no").InnerText) + "' where OUT_ID='" + SqlValue(dt.Rows[0]["OUT_id"]) + "'");
                        }
                    }
                }
                // The first two predicates only require an article root; item/status equal to 1
                // decides the paid case. TradeNO comes from the reply's out_trade_no rather than
                // from the request.
                proxy.orderquery_proxy(() => !(root == null), () => !(root == null), () => root.SelectSingleNode("item/status").InnerText == "1", () =>
                {
                    OR = new OrderResult()
                    {
                        ExtResult = root.SelectSingleNode("item/msg").InnerText,
                        RefundTradeNO = Request.RequestParam.TradeNO,
                        OutID = Request.RequestParam.OutID,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = root.SelectSingleNode("item/out_trade_no").InnerText,
                        RefundOutID = "",
                        BuyerID = "",
                        TXdate = ""
                    };
                }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
            }
            else if (Request.Header.Type == "SYRINIX_BDQB")//百度钱包订单查询
            {
                signPara = new List<KeyValuePair<string, string>>();
                signPara.Add(new KeyValuePair<string, string>("username", SYRINIX_Login));
                signPara.Add(new KeyValuePair<string, string>("password", SYRINIX_Pwd));
                if (!string.IsNullOrEmpty(Request.RequestParam.TradeNO))
                {
                    signPara.Add(new KeyValuePair<string, string>("order_no", Request.RequestParam.TradeNO));
                }
                else
                {
                    signPara.Add(new KeyValuePair<string, string>("order_no", dt.Rows[0]["TRADE_NO"].ToString()));
                }
                pay_return = webget(BuildSignGet(signPara), Url + "checkbfb");
                ResHeader.ResObj = pay_return;
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");
                // Same checks and result shape as the SYRINIX_WX query, sent to checkbfb.
                proxy.orderquery_proxy(() => root.SelectSingleNode("item/status").InnerText == "1", () => root.SelectSingleNode("item/status").InnerText == "1", () => root.SelectSingleNode("item/status").InnerText == "1", () =>
                {
                    OR = new OrderResult()
                    {
                        ExtResult = root.SelectSingleNode("item/msg").InnerText,
                        OutID = Request.RequestParam.OutID,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = Request.RequestParam.TradeNO,
                        RefundOutID = "",
                        RefundTradeNO = Request.RequestParam.TradeNO,
                        BuyerID = "",
                        TXdate = ""
                    };
                }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
            }
            // Stays null unless the proxy runs the builder action.
            return OR;
        }
        /// <summary>
        /// Refunds an earlier payment by posting form data. The original order row returned by
        /// RFcheck supplies Trade_NO, AMOUNT and out_id.
        /// </summary>
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            var extatt = common.common.get_payinfo(ds, Request.Header, new string[] { "SYRINIX_Login", "SYRINIX_Pwd" });
            string SYRINIX_Login = extatt["SYRINIX_Login"];
            extatt.Remove("SYRINIX_Login");
            string SYRINIX_Pwd = extatt["SYRINIX_Pwd"];
            extatt.Remove("SYRINIX_Pwd");
            OrderResult OR = null;
            List<KeyValuePair<string, string>> signPara = new List<KeyValuePair<string, string>>();
            var pay_return = "";
            DataTable dt;
            var doc = new XmlDocument();
            // RFcheck runs before any request, and dt.Rows[0] from it is read unconditionally on
            // the next lines.
            dt = Flow.RFcheck(ds, seq, Request, ref  ResHeader, extatt);
            signPara = new List<KeyValuePair<string, string>>();
            signPara.Add(new KeyValuePair<string, string>("username", SYRINIX_Login));
            signPara.Add(new KeyValuePair<string, string>("password", SYRINIX_Pwd));
            signPara.Add(new KeyValuePair<string, string>("order_no", dt.Rows[0]["Trade_NO"].ToString()));
            if (Request.Header.Type == "SYRINIX_WX")//微信退款
            {
                // Sends the original order AMOUNT as numscreen and the requested amount as
                // refund_fee. For example, a 10.00 order refunded by 3.00 sends both values after
                // ConvertFee.
                signPara.Add(new KeyValuePair<string, string>("numscreen", common.common.ConvertFee(dt.Rows[0]["AMOUNT"].ToString())));
                signPara.Add(new KeyValuePair<string, string>("refund_fee", common.common.ConvertFee(Request.RequestParam.RefundAmount)));
                // The key and sn arguments are passed along with the form body built from
                // signPara.
                pay_return = webpost(BuildSignPost(signPara), Url + "refundwx", SYRINIX_Pwd, SYRINIX_Login);
                ResHeader.ResObj = pay_return;
                // Records the sent parameters as JSON beside the raw reply.
                ResHeader.PostObj = common.common.ObjToJson(signPara);
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");
                // Both predicates require item/code equal to 10000. The error texts join code and
                // msg with a space.
                proxy.refund_proxy(() => root.SelectSingleNode("item/code").InnerText == "10000", () => root.SelectSingleNode("item/code").InnerText == "10000", () =>
                {
                    OR = new OrderResult()
                    {
                        TotalFee = Request.RequestParam.RefundAmount,
                        OutID = seq,
                        TradeNO = root.SelectSingleNode("item/out_trade_no").InnerText,
                        TXdate = DateTime.Now.ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("item/refund_no").InnerText,
                        BuyerID = "",
                        ExtResult = root.SelectSingleNode("item/msg").InnerText
                    };
                }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("item/code").InnerText + " " + root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/code").InnerText + " " + root.SelectSingleNode("item/msg").InnerText);
            }
            else if (Request.Header.Type == "SYRINIX_ZFB")//支付宝退款
            {
                // For this type, numscreen carries the refund amount itself, not the original
                // total.
                signPara.Add(new KeyValuePair<string, string>("numscreen", common.common.ConvertFee(Request.RequestParam.RefundAmount)));
                // request_no is added only for a partial refund. For example, an AMOUNT of 10.00
                // refunded by 3.00 converts to different values and adds it, while a refund of
                // 10.00 omits it. The value is the local time to the second.
                if (common.common.ConvertFee(dt.Rows[0]["AMOUNT"].ToString()) != common.common.ConvertFee(Request.RequestParam.RefundAmount))
                {
                    var sr = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                    signPara.Add(new KeyValuePair<string, string>("request_no", sr));
                  
                }
                pay_return = webpost(BuildSignPost(signPara), Url + "refundzfb", SYRINIX_Pwd, SYRINIX_Login);
                ResHeader.ResObj = pay_return;
                ResHeader.PostObj = common.common.ObjToJson(signPara);
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");
                proxy.refund_proxy(() => root.SelectSingleNode("item/code").InnerText  == "10000", () => root.SelectSingleNode("item/code").InnerText == "10000", () =>
                {
                    // OutID is the original order's out_id rather than seq; seq goes into
                    // RefundOutID.
                    OR = new OrderResult()
                    {
                        TotalFee = Request.RequestParam.RefundAmount,
                        OutID = dt.Rows[0]["out_id"].ToString(),
                        TradeNO = root.SelectSingleNode("item/out_trade_no").InnerText,
                        TXdate = DateTime.Now.ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("item/refund_no").InnerText,
                        BuyerID = "",
                        ExtResult = root.SelectSingleNode("item/msg").InnerText
                    };
                }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
            }
            else if (Request.Header.Type == "SYRINIX_BDQB")//百度钱包退款
            {
                // The refund amount is sent as cashback_amount, and the original total is not
                // sent.
                signPara.Add(new KeyValuePair<string, string>("cashback_amount", common.common.ConvertFee(Request.RequestParam.RefundAmount)));
                // Posts the credentials to the inter endpoint before the cancelbfb request.
                pay_return = Login(SYRINIX_Pwd, SYRINIX_Login);
                pay_return = webpost(BuildSignPost(signPara), Url + "cancelbfb", SYRINIX_Pwd, SYRINIX_Login);
                ResHeader.ResObj = pay_return;
                ResHeader.PostObj = common.common.ObjToJson(signPara);
                doc.LoadXml(ResHeader.ResObj);
                XmlNode root = doc.SelectSingleNode("article");
                // Both predicates look at text in item/msg. The first is true when the text lacks
                // 错误. The second is true when it contains 不允许退款 or 请求处理中.
                proxy.refund_proxy(() => root.SelectSingleNode("item/msg").InnerText.ToString().IndexOf("错误") < 0, () => (root.SelectSingleNode("item/msg").InnerText.ToString().IndexOf("不允许退款") > -1 || root.SelectSingleNode("item/msg").InnerText.ToString().IndexOf("请求处理中") > -1), () =>
                {
                    // TradeNO comes from the stored order row, RefundTradeNO from
                    // item/sp_refund_no, and ExtResult is a fixed success text.
                    OR = new OrderResult()
                    {
                        TotalFee = Request.RequestParam.RefundAmount,
                        OutID = seq,
                        TradeNO = dt.Rows[0]["Trade_NO"].ToString(),
                        TXdate = DateTime.Now.ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("item/sp_refund_no").InnerText.ToString(),
                        BuyerID = "",
                        ExtResult = "退款成功"
                    };
                }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("item/msg").InnerText, () => root.SelectSingleNode("item/msg").InnerText);
            }
            // Null unless the proxy runs one of the builder actions.
            return OR;

        }
        /// <summary>
        /// Not offered by this gateway. ErrorCode 130 is set before the throw so the caller's
        /// header carries it along with the exception.
        /// </summary>
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }
        /// <summary>
        /// Not offered; sets ErrorCode 130 and throws, like refundquery.
        /// </summary>
        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }
        /// <summary>
        /// Not offered; sets ErrorCode 130 and throws, like refundquery.
        /// </summary>
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }
        /// <summary>
        /// Sends a GET whose parameters are path segments appended directly to url. The log is
        /// written before the append, with the base url and the password segment masked by
        /// HideSecret. The reply bytes are decoded as UTF-8.
        /// </summary>
        public static string webget(string postdata, string url)
        {
            using (WebClient vWebClient = new WebClient())
            {
                SendLog("请求地址：" + url + "\r\n 请求参数：" + HideSecret(postdata));
                url += postdata;
                byte[] dataResponse = vWebClient.DownloadData(url);
                string response = Encoding.UTF8.GetString(dataResponse);
                return response;
            }
        }
        /// <summary>
        /// Posts postdata as a UTF-8 form body and returns the whole reply decoded as UTF-8.
        /// </summary>
        public static string webpost(string postdata, string url, string key, string sn)
        {
            SendLog("请求地址：" + url + "\r\n 请求参数：" + HideSecret(postdata));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);//创建请求对象 
            CookieContainer cc = request.CookieContainer;//创建一个CookieContainer 

            string strPosted = postdata;
            request.KeepAlive = true;
            request.ContentType = "application/x-www-form-urlencoded";//标准的表单提交 
            request.Method = "POST";
            Encoding encoding = Encoding.UTF8;
            byte[] buffer = encoding.GetBytes(strPosted);
            // ContentLength is the UTF-8 byte count and must be set before GetRequestStream is
            // opened.
            request.ContentLength = buffer.Length;
            Stream outData = request.GetRequestStream();
            outData.Write(buffer, 0, buffer.Length);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();//获取响应 
            StreamReader reader = new StreamReader(response.GetResponseStream(), encoding);
            string backStr = reader.ReadToEnd();
            response.Close();
            return backStr;
        }
        /// <summary>
        /// Appends one entry to a per-day text file under the Logs folder of the site root,
        /// creating the folder on first use.
        /// </summary>
        public static void SendLog(string log)
        {
            string filePath = System.Web.Hosting.HostingEnvironment.MapPath("/") + "Logs";

            // Each entry starts on a new line marked with an asterisk, so multi-line messages stay
            // grouped in the file.
            log = "\r\n*" + log;

            string txtpath;
            StreamWriter sr;

            if (!Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);
            // The date in the file name comes from local time, e.g. Log_2020_01_31.txt, so entries
            // roll over to a new file at local midnight.
            txtpath = filePath + @"\Log_" + DateTime.Now.Date.ToString("yyyy_MM_dd") + ".txt";

            // The lock is the shared common.common.LogLock, so writers in other classes holding
            // the same lock do not interleave within one file.
            lock (common.common.LogLock)
            {
                sr = new StreamWriter(txtpath, true);
                sr.Write(log);
                sr.Close();
            }


        }
        private static string HideSecret(string data)
        {
            if (string.IsNullOrEmpty(data))
                return data;
            data = Regex.Replace(data, "(/password/)[^/]*", "$1***");
            return Regex.Replace(data, "(password=)[^&]*", "$1***");
        }
        /// <summary>
        /// Doubles single quotes for the string-built SQL, e.g. O'Neil becomes O''Neil. Null stays
        /// null, which concatenates as an empty string between the quotes.
        /// </summary>
        private static string SqlValue(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Builds key=value pairs joined by ampersands, with values escaped. For example,
        /// username=a, password=b c gives username=a&amp;password=b%20c. Keys are not escaped. An
        /// empty list would make Remove(0, 1) throw, so at least one pair is required.
        /// </summary>
        private static string BuildSignPost(List<KeyValuePair<string, string>> l_kv)
        {
            StringBuilder sbPostdata = new StringBuilder();
            foreach (KeyValuePair<string, string> item in l_kv)
            {
                sbPostdata.Append(string.Format("&{0}={1}", item.Key, EncodeValue(item.Value)));
            }
            // Drops the leading ampersand added before the first pair.
            sbPostdata.Remove(0, 1);

            return sbPostdata.ToString();
        }
        /// <summary>
        /// Builds /key/value segments in list order, e.g. /username/a/numscreen/100. An empty list
        /// gives an empty string, and webget then calls the bare endpoint.
        /// </summary>
        private static string BuildSignGet(List<KeyValuePair<string, string>> l_kv)
        {
            StringBuilder url = new StringBuilder();
            foreach (KeyValuePair<string, string> item in l_kv)
            {
                url.Append(string.Format("/{0}/{1}", item.Key, EncodeValue(item.Value)));
            }

            return url.ToString();
        }
        /// <summary>
        /// Null and empty values become an empty string. Any other value is escaped by
        /// Uri.EscapeDataString, so slashes and ampersands inside values cannot split a path
        /// segment or a form field.
        /// </summary>
        private static string EncodeValue(string value)
        {
            return string.IsNullOrEmpty(value) ? "" : Uri.EscapeDataString(value);
        }
        /// <summary>
        /// Posts username and password to the inter endpoint and returns the raw reply without
        /// parsing it.
        /// </summary>
        private static string Login(string vendor_key, string vendor_sn)
        {
            string str = webpost(BuildSignPost(new List<KeyValuePair<string, string>> 
                {
                    
                    new KeyValuePair<string, string>("username", vendor_sn),
                    new KeyValuePair<string, string>("password", vendor_key)
                }), Url + "inter", vendor_key, vendor_sn);
            return str;
        }
    }
}
