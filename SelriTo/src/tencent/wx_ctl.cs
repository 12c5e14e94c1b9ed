/*
 * Turns the program's payment requests into signed XML calls against the host in wxpay_host and
 * turns the XML replies into result objects. Each operation reads the store's credentials through
 * get_payinfo and, when isundertt is "1", swaps in the shared credentials from config. It then
 * runs a common.Flow or common.common check and builds an ordered key/value list, which
 * RequestBuilder signs and wraps as XML before webpost sends it. Replies are parsed with
 * XmlDocument and handed, as delegates that read fields on demand, to the matching common.proxy
 * method; settlement and GetSignKey read their replies themselves. The static settings are read
 * once from AppSettings and shared by every call.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using SelriTo.common;

using System.Net;

using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Web.Security;
using Corelib;

namespace SelriTo.tencent
{
    /// <summary>
    /// Implements Ictl with no instance fields, so every operation depends only on its arguments,
    /// the static settings and the database reached through ds.
    /// </summary>
    class wx_ctl : Ictl
    {
        /// <summary>
        /// Empty when unset; RequestBuilder drops empty values, so precreate then sends no
        /// notify_url field at all.
        /// </summary>
        public static string notify_url = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["notify_url"]) ? "" : System.Configuration.ConfigurationSettings.AppSettings["notify_url"];
        /// <summary>
        /// TTMCH, TTID and TTKEY are passed through AESEncryption.AESDecrypt at each use, so config
        /// must hold them in the form that method accepts; the fallback "test" is passed to it as
        /// well when a key is missing.
        /// </summary>
        public static string TTMCH = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["TTMCH"]) ? "test" : System.Configuration.ConfigurationSettings.AppSettings["TTMCH"];
        public static string TTID = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["TTID"]) ? "test" : System.Configuration.ConfigurationSettings.AppSettings["TTID"];
        public static string TTKEY = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["TTKEY"]) ? "test" : System.Configuration.ConfigurationSettings.AppSettings["TTKEY"];
        /// <summary>
        /// Default for the isundertt switch, overridden per store by get_payinfo; only the exact
        /// string "1" turns on the shared-credential path in each operation, and any other value
        /// keeps the store's own credentials.
        /// </summary>
        public static string isunderTT = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["isunderTT"]) ? "0" : System.Configuration.ConfigurationSettings.AppSettings["isunderTT"];

        /// <summary>
        /// Base address; refund and reverse append their secapi paths to it directly, while the
        /// other calls go through urlheader. Keep the trailing slash, since both are built by plain
        /// concatenation.
        /// </summary>
        public static string wxpay_host = string.IsNullOrEmpty(System.Configuration.ConfigurationSettings.AppSettings["wxpay_host"]) ? "https://api.mch.weixin.qq.com/" : System.Configuration.ConfigurationSettings.AppSettings["wxpay_host"];
        /// <summary>
        /// Static initializers run in textual order, so wxpay_host is already set here; the value
        /// is computed once and does not follow later changes to wxpay_host.
        /// </summary>
        public static string urlheader = wxpay_host + "pay/";

        /// <summary>
        /// Creates a NATIVE-type order and returns its code_url; PR stays null unless
        /// precreate_proxy invokes the insImg delegate, so callers must allow a null result.
        /// </summary>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            precreate_result PR = null;
            // The code below indexes appid, mch_id and partnerkey directly, so those keys must
            // come back from this lookup.
            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "isundertt");

            // A per-store "isundertt" value overrides the config default. It is held in a local,
            // so a store row that lacks the key falls back to the config default for this call
            // only.
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;

            // Removed so the flag does not travel inside payinfo to precreate_proxy.
            payinfo.Remove("isundertt");

            ExtParamJson epjson = null;
            if (!string.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                // Parsed only for a non-empty ExtParam; otherwise epjson stays null and no
                // fee_type is sent.
                epjson = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            }
            // payinfo keeps the bare subject as body, while the request field below prefixes it
            // with the store code.
            payinfo.Add("body", Request.RequestParam.Subject);




            // Runs before any credential swap or remote call; the same header CRC is later sent as
            // nonce_str.
            common.Flow.checkcrc(ds, Request.Header, ref ResHeader);

            // Under the shared path the names run opposite to the fields: sub_mch_id takes the
            // decrypted shared id and is sent as mch_id, while mch_id keeps the store's id and is
            // sent as sub_mch_id. Otherwise both hold the store's id and only the mch_id field is
            // sent.
            string mch_id = payinfo["mch_id"];
            string sub_mch_id = payinfo["mch_id"]; ;
            if (isunderTT == "1")
            {
                // Decrypted on every call; appid and partnerkey are overwritten inside payinfo so
                // the signing key below and the later proxy both see the shared values.
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                sub_mch_id = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
            }

            // RequestBuilder signs entries in list order without sorting, so they are added in
            // ascending key order; a new field must go at its alphabetical place or the signed
            // string changes.
            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("body", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject));
            l_kv.Add(new KeyValuePair<string, string>("device_info", Request.Header.BSStoreCode + "|" + Request.Header.TillID));
            if (epjson != null)
            {
                // "RMB" is sent as "CNY" and any other code as given. A null Currency also passes
                // this test, and its null value is then dropped by RequestBuilder as empty.
                if (epjson.Currency != "")
                {
                    l_kv.Add(new KeyValuePair<string, string>("fee_type", epjson.Currency == "RMB" ? "CNY" : epjson.Currency));
                }
            }
            l_kv.Add(new KeyValuePair<string, string>("mch_id", sub_mch_id));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("notify_url", notify_url));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", seq));
            l_kv.Add(new KeyValuePair<string, string>("spbill_create_ip", gethost()));
            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", mch_id));
            }
            l_kv.Add(new KeyValuePair<string, string>("total_fee", Request.RequestParam.TotalFee));
            l_kv.Add(new KeyValuePair<string, string>("trade_type", "NATIVE"));

            // Sent without a client certificate. The raw reply is stored in ResHeader.ResObj
            // before LoadXml, so it is recorded even when the reply is not valid XML and parsing
            // throws.
            string res = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), urlheader + "unifiedorder", ref ResHeader);
            ResHeader.ResObj = res;

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            // root is captured by the delegates below; a delegate that reads an element absent
            // from the reply throws NullReferenceException when invoked.
            XmlNode root = xd.SelectSingleNode("xml");

            // Builds the result only when invoked; the same code_url fills both PicUrl and QRCode,
            // and OutID echoes seq.
            Action<string> insImg = code =>
            {
                PR = new precreate_result
                {
                    OutID = seq,
                    PicUrl = code,
                    QRCode = code



                };
            };

            

            // The first two delegates test return_code and result_code, the third builds PR, and
            // the last two format the business error and the return_msg text; payinfo and seq give
            // the proxy this order's credentials and sequence.
            common.proxy.precreate_proxy(
                () => root.SelectSingleNode("return_code").InnerText == "SUCCESS",
                () => root.SelectSingleNode("result_code").InnerText == "SUCCESS",
                () => insImg(root.SelectSingleNode("code_url").InnerText),
                ref ResHeader, ds, Request, payinfo,seq,
                () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_code_des").InnerText,
                () => root.SelectSingleNode("return_msg").InnerText);
            
            return PR;


        }


        

        //定价收银 下单并支付

        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // Charges the customer's payment code (DynamicID, sent as auth_code) through micropay;
            // OR is null unless createandpay_proxy runs the builder delegate or assigns OR through
            // its ref parameter.
            OrderResult OR = null;
           

            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "isundertt");

            // Same per-store override and removal as in precreate.
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;
            payinfo.Remove("isundertt");
            ExtParamJson epjson = null;
            if (!string.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                epjson = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            }
            payinfo.Add("body", Request.RequestParam.Subject);
            


            // Same naming as precreate: with the flag at "1", sub_mch_id goes out as mch_id and
            // mch_id as sub_mch_id.
            string mch_id = payinfo["mch_id"];
            string sub_mch_id = payinfo["mch_id"];;
            if (isunderTT == "1")
            {
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                 sub_mch_id = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
            }

            // Unlike precreate, the check runs after the swap and receives payinfo, so it sees the
            // shared appid and partnerkey when the flag is "1".
            common.Flow.CandPcheck(ds, payinfo, seq, Request, ref ResHeader);

            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("auth_code", Request.RequestParam.DynamicID));
            l_kv.Add(new KeyValuePair<string, string>("body", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject));
            l_kv.Add(new KeyValuePair<string, string>("device_info", Request.Header.BSStoreCode + "|" + Request.Header.TillID));
            if (epjson != null)
            {
                if (epjson.Currency != "")
                {
                    l_kv.Add(new KeyValuePair<string, string>("fee_type", epjson.Currency == "RMB" ? "CNY" : epjson.Currency));
                }
            }
            // goods_tag is added only for a non-empty GoodsTag and sits between fee_type and
            // mch_id to keep the key order that RequestBuilder signs.
            if (epjson != null)
            {
                if (!string.IsNullOrEmpty(epjson.GoodsTag))
                {
                    l_kv.Add(new KeyValuePair<string, string>("goods_tag", epjson.GoodsTag));
                }
            }
            l_kv.Add(new KeyValuePair<string, string>("mch_id", sub_mch_id));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", seq));
            l_kv.Add(new KeyValuePair<string, string>("spbill_create_ip", gethost()));
            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", mch_id));
            }
            l_kv.Add(new KeyValuePair<string, string>("total_fee", Request.RequestParam.TotalFee));

            // micropay goes through urlheader with no client certificate.
            string res = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), urlheader + "micropay", ref ResHeader);
            ResHeader.ResObj = res;

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            XmlNode root = xd.SelectSingleNode("xml");
            // The USERPAYING and SYSTEMERROR codes are handed over together with the err_code
            // reader and orderquery as a method group, so the proxy can match those codes and
            // query the order itself before or instead of running the builder.
            common.proxy.createandpay_proxy(
              () => root.SelectSingleNode("return_code").InnerText == "SUCCESS",
              () => root.SelectSingleNode("result_code").InnerText == "SUCCESS",
              new String[2] { "USERPAYING", "SYSTEMERROR" },
              () => root.SelectSingleNode("err_code").InnerText,
              orderquery,
              () =>
              {
                  // CouponFee is total_fee minus cash_fee from the reply, e.g. 1000 and 800 give
                  // "200"; Convert.ToInt32 throws if either is not an integer.
                  OR = new OrderResult
                  {
                      OutID = root.SelectSingleNode("out_trade_no").InnerText,
                      Status = "30",
                      TotalFee = root.SelectSingleNode("total_fee").InnerText,
                      ActualFee = root.SelectSingleNode("cash_fee").InnerText,
                      CouponFee = (Convert.ToInt32(root.SelectSingleNode("total_fee").InnerText) - Convert.ToInt32(root.SelectSingleNode("cash_fee").InnerText)).ToString(),

                      TradeNO = root.SelectSingleNode("transaction_id").InnerText,
                      RefundOutID = "",
                      RefundTradeNO = "",
                      OfficialDate=common.common.get_ofldate(ds,Request.Header,"SA",seq),
                      BuyerID=root.SelectSingleNode("openid").InnerText,
                      TXdate=Request.Header.TXDate,
                      TXType="SA"
                  };
              },
              ref OR, ref ResHeader, ds, Request, seq,
              () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_code_des").InnerText,
              () => root.SelectSingleNode("return_msg").InnerText
              );



            return OR;

        }

        /// <summary>
        /// Queries an order by OutID and/or TradeNO. It is also passed to createandpay_proxy as a
        /// method group, so its signature must stay as it is.
        /// </summary>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "isundertt");
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;
            payinfo.Remove("isundertt");
            OrderResult OR = null;
            // The store's id is saved in sub_mch_id before payinfo["mch_id"] itself is
            // overwritten, a different layout from precreate; both still send the shared id as
            // mch_id and the store's id as sub_mch_id.
            string sub_mch_id = payinfo["mch_id"];;
            if (isunderTT == "1")
            {
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                payinfo["mch_id"] = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
            }

            // Request is passed by ref, so the OutID and TradeNO read below are whatever this call
            // leaves in it.
            common.common.orderquerysql(ds, ref Request, ref ResHeader);
            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            // Each identifier is optional. A null OutID or TradeNO passes the != "" test and is
            // then dropped by RequestBuilder, just like an empty one.
            if (Request.RequestParam.OutID != "")
            {
                l_kv.Add(new KeyValuePair<string, string>("out_trade_no", Request.RequestParam.OutID));
            }
            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", sub_mch_id));
            }
            if (Request.RequestParam.TradeNO != "")
            {
                l_kv.Add(new KeyValuePair<string, string>("transaction_id", Request.RequestParam.TradeNO));
            }

            string res = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), urlheader + "orderquery", ref ResHeader);
            ResHeader.ResObj = res;


            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            XmlNode root = xd.SelectSingleNode("xml");

            // Success needs return_code, result_code and trade_state all equal to SUCCESS.
            // trade_state is also passed as the status reader, followed by a null argument and
            // "USERPAYING", whose handling is left to the proxy.
            common.proxy.orderquery_proxy(
                () => root.SelectSingleNode("return_code").InnerText == "SUCCESS",
                () => root.SelectSingleNode("result_code").InnerText == "SUCCESS",
                () => root.SelectSingleNode("trade_state").InnerText == "SUCCESS",
                () =>
                {
                    // Unlike the createandpay result, this one sets no OfficialDate, TXdate or
                    // TXType; the payment time is stored in HttpContext.Items instead.
                    OR = new OrderResult
                    {
                        OutID = root.SelectSingleNode("out_trade_no").InnerText,
                        Status = "30",
                        TotalFee = root.SelectSingleNode("total_fee").InnerText,
                        ActualFee = root.SelectSingleNode("cash_fee").InnerText,
                        CouponFee = (Convert.ToInt32(root.SelectSingleNode("total_fee").InnerText) - Convert.ToInt32(root.SelectSingleNode("cash_fee").InnerText)).ToString(),

                        TradeNO = root.SelectSingleNode("transaction_id").InnerText,
                        BuyerID = root.SelectSingleNode("openid").InnerText,
                       
                        RefundOutID = "",
                        RefundTradeNO = ""
                    };
                    // time_end is split as an 8-character date part and the rest as the time part.
                    string fpay_date = root.SelectSingleNode("time_end").InnerText.Substring(0, 8);
                    string fpay_time = root.SelectSingleNode("time_end").InnerText.Substring(8);
                    // Insert(4) and then Insert(7) turn "YYYYMMDD" into "YYYY-MMDD" and then
                    // "YYYY-MM-DD"; the second index is 7 because the first dash shifted the text
                    // by one. The time gets colons at 2 and 5 in the same way, giving "HH:mm:ss".
                    string query_date = fpay_date.Insert(4, "-").Insert(7, "-") + " " + fpay_time.Insert(2, ":").Insert(5, ":");
                    // HttpContext.Items.Add throws on a duplicate key, so this builder can run at
                    // most once per HTTP request, and it needs a live HttpContext.
                    System.Web.HttpContext.Current.Items.Add("query_org_date", query_date);
                },
                ref OR, ref ResHeader, ds, Request,
                () => root.SelectSingleNode("trade_state").InnerText,
                () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_code_des").InnerText,
                () => root.SelectSingleNode("return_msg").InnerText,
                null, "USERPAYING");

          

            return OR;
        }



        /// <summary>
        /// Refunds an earlier sale found by RFcheck through the certificate-protected path, so
        /// certpath and certpwd must name a file that X509Certificate2 can open under the web
        /// application.
        /// </summary>
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            OrderResult OR = null;

            // certpath, certpwd and user_id are needed here in addition to the keys the other
            // operations read.
            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "user_id", "certpath", "certpwd", "isundertt");
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;
            payinfo.Remove("isundertt");
            ExtParamJson epjson = null;
            if (!string.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                epjson = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            }

            string certpath = payinfo["certpath"];
            string certpwd = payinfo["certpwd"];
            string user_id = payinfo["user_id"];

            // The certificate path and password are taken out so they do not reach RFcheck inside
            // payinfo; user_id stays in it.
            payinfo.Remove("certpath");
            payinfo.Remove("certpwd");

            // A third layout: under the shared path mch_id is overwritten with the shared id and
            // sub_mch_id keeps the store's id, so each local matches the field it is sent as.
            string mch_id = payinfo["mch_id"];
            string sub_mch_id = payinfo["mch_id"]; ;
            if (isunderTT == "1")
            {
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                mch_id = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
                // Under the shared path a fixed certificate file name and operator id replace the
                // store's values; webpost resolves the name relative to the web application.
                certpath = "apiclient_cert_tt.p12";
                certpwd = "CERT_PASSWORD";
                user_id = "OP_USER_ID";
            }

            // dt.Rows[0] is read unguarded below, so RFcheck must either return at least one row
            // or throw; with an empty table, Rows[0] throws IndexOutOfRangeException.
            var dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);


            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", mch_id));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("op_user_id", user_id));
            l_kv.Add(new KeyValuePair<string, string>("out_refund_no", seq));
            // out_trade_no, total_fee and transaction_id come from the stored sale row, not from
            // the request; only refund_fee comes from the caller's RefundAmount, and seq becomes
            // out_refund_no.
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", dt.Rows[0]["out_trade_no"].ToString()));
            l_kv.Add(new KeyValuePair<string, string>("refund_fee", Request.RequestParam.RefundAmount));
            if (epjson != null)
            {
                if (epjson.Currency != "")
                {
                    l_kv.Add(new KeyValuePair<string, string>("refund_fee_type", epjson.Currency == "RMB" ? "CNY" : epjson.Currency));
                }
            }
            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", sub_mch_id));
            }
            l_kv.Add(new KeyValuePair<string, string>("total_fee", dt.Rows[0]["total_fee"].ToString()));
            l_kv.Add(new KeyValuePair<string, string>("transaction_id", dt.Rows[0]["trade_no"].ToString()));


            // Posted to secapi under wxpay_host rather than urlheader, with the certificate that
            // webpost attaches as a client certificate.
            string res = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), wxpay_host + "secapi/pay/refund", ref ResHeader, certpath, certpwd);
            ResHeader.ResObj = res;


            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            XmlNode root = xd.SelectSingleNode("xml");

            common.proxy.refund_proxy(

                () => root.SelectSingleNode("return_code").InnerText == "SUCCESS",
                () => root.SelectSingleNode("result_code").InnerText == "SUCCESS",

                () =>
                {
                    // TotalFee here carries refund_fee, and TXdate and BuyerID come from the
                    // stored sale row rather than from the reply.
                    OR = new OrderResult
                    {
                        TotalFee = root.SelectSingleNode("refund_fee").InnerText,
                        OutID = root.SelectSingleNode("out_trade_no").InnerText,
                        TradeNO = root.SelectSingleNode("transaction_id").InnerText,
                        TXdate=dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = root.SelectSingleNode("out_refund_no").InnerText,
                        RefundTradeNO = root.SelectSingleNode("refund_id").InnerText,
                        BuyerID = dt.Rows[0]["openid"].ToString()
                    };
                },
                ref OR, ref ResHeader, ds, Request,
                 () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_code_des").InnerText,
                () => root.SelectSingleNode("return_msg").InnerText);

            return OR;
        }






        /// <summary>
        /// Looks up a refund using the identifiers from RFQcheck; only the first refund entry in
        /// the reply, the fields ending in _0, is read.
        /// </summary>
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            OrderResult OR = null;
            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "isundertt");
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;
            payinfo.Remove("isundertt");

            // Same layout as orderquery: the store's id is saved before payinfo["mch_id"] is
            // overwritten and is then sent as sub_mch_id.
            string mch_id = payinfo["mch_id"]; 
            if (isunderTT == "1")
            {
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                payinfo["mch_id"] = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
            }
            // Rows[0] must exist. Its out_refund_no, out_trade_no and refund_id are all sent, and
            // any empty ones are dropped by RequestBuilder.
            var dt = common.Flow.RFQcheck(ds, Request, ref ResHeader);

            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("out_refund_no", dt.Rows[0]["out_refund_no"].ToString()));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", dt.Rows[0]["out_trade_no"].ToString()));
            l_kv.Add(new KeyValuePair<string, string>("refund_id", dt.Rows[0]["refund_id"].ToString()));
            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", mch_id));
            }


            string res = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), urlheader + "refundquery", ref ResHeader);
            ResHeader.ResObj = res;


            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            XmlNode root = xd.SelectSingleNode("xml");

            // refund_status_0 of SUCCESS or PROCESSING counts as a match. For any other status,
            // the first message delegate appends that status to fixed text; dt is passed so the
            // proxy has the stored refund row.
            common.proxy.refundquery_proxy(

                () => root.SelectSingleNode("return_code").InnerText == "SUCCESS",
                () => root.SelectSingleNode("result_code").InnerText == "SUCCESS",
                () => root.SelectSingleNode("refund_status_0").InnerText == "SUCCESS" || root.SelectSingleNode("refund_status_0").InnerText == "PROCESSING",
                () =>
                {
                    // OfficialDate comes from the row's create_date through objhelper.ConvertDate,
                    // not from get_ofldate as in refund.
                    OR = new OrderResult
                    {
                        TotalFee = root.SelectSingleNode("refund_fee_0").InnerText,
                        OutID = root.SelectSingleNode("out_trade_no").InnerText,
                        TradeNO = root.SelectSingleNode("transaction_id").InnerText,
                        TXdate = dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString()),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = root.SelectSingleNode("out_refund_no_0").InnerText,
                        RefundTradeNO = root.SelectSingleNode("refund_id_0").InnerText,
                        BuyerID = dt.Rows[0]["openid"].ToString()
                    };
                },
                ref OR, dt, ref ResHeader, ds, Request,
                () => "退款未完成，具体原因请登录微信支付平台查询,状态：" + root.SelectSingleNode("refund_status_0").InnerText,
                () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_code_des").InnerText,
                () => root.SelectSingleNode("return_msg").InnerText);

            return OR;

        }




        /// <summary>
        /// Cancels an order by OutID through the certificate path. It returns nothing, so the
        /// outcome is reported only through ResHeader and whatever reverse_proxy does.
        /// </summary>
        public void reverse(DataAccess ds, OrderQueryRequest Request,
            ref ResponseHeader ResHeader)
        {


            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "certpath", "certpwd", "isundertt");
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;
            payinfo.Remove("isundertt");
            // orderquerysql runs before OutID is read and takes Request by ref, so the
            // out_trade_no sent is the value left after this call.
            common.common.orderquerysql(ds, ref Request, ref ResHeader);
            var certpath = payinfo["certpath"];
            var certpwd = payinfo["certpwd"];
            string mch_id = payinfo["mch_id"];
            // Same swap as orderquery, plus the fixed certificate file and password also used in
            // refund.
            if (isunderTT == "1")
            {
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                payinfo["mch_id"] = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
                certpath = "apiclient_cert_tt.p12";
                certpwd = "CERT_PASSWORD";
            }

            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("out_trade_no", Request.RequestParam.OutID));
            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", mch_id));
            }


            // A certificate call like refund; ResObj holds the raw reply before parsing.
            string res = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), wxpay_host + "secapi/pay/reverse", ref ResHeader, certpath, certpwd);
            ResHeader.ResObj = res;

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            XmlNode root = xd.SelectSingleNode("xml");

            common.proxy.reverse_proxy(

                () => root.SelectSingleNode("return_code").InnerText == "SUCCESS",
                () => root.SelectSingleNode("result_code").InnerText == "SUCCESS",
                ref ResHeader, ds, Request,
                () => root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_code_des").InnerText,
                () => root.SelectSingleNode("return_msg").InnerText);


        }




        /// <summary>
        /// Downloads the full bill (bill_type ALL) for Request's Date and hands it to
        /// statement_proxy; the method itself always returns an empty string.
        /// </summary>
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "isundertt");
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;
            payinfo.Remove("isundertt");
            // sub_mch_id keeps the store's id. It is sent as sub_mch_id under the shared path, and
            // each statement row also records it as XF_MCHID.
            string sub_mch_id = payinfo["mch_id"]; ;
            if (isunderTT == "1")
            {
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                payinfo["mch_id"] = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
            }
            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("bill_date", Request.RequestParam.Date));
            l_kv.Add(new KeyValuePair<string, string>("bill_type", "ALL"));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", sub_mch_id));
            }

            // The reply is kept as text and parsed as XML only if the proxy calls the error
            // delegate.
            var RemoteInfo = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), urlheader + "downloadbill", ref ResHeader);

            #region 查询订单处理


            // Encoding.Default is the machine's code page, so the bytes the proxy reads depend on
            // the host, although webpost decoded the reply as UTF-8.
            var array = Encoding.Default.GetBytes(RemoteInfo);

            // A reply whose first character is not '<' is treated as bill data, while an XML reply
            // is the error form whose return_msg the last delegate reads. Substring(0, 1) throws
            // on an empty reply.
            common.proxy.statement_proxy(Request, () => new System.IO.MemoryStream(array), () => RemoteInfo.Substring(0, 1) != "<", 1, R =>
                                    {
                                        // R is one parsed bill row; billflag maps SUCCESS, REFUND
                                        // and REVOKED in column 9 to S, R and V, and anything else
                                        // to an empty string.
                                        var type = billflag(R[9]);
                                        // For an R row the amount comes from column 16, and the
                                        // two ids come from columns 15 and 14 when those are
                                        // longer than one character after backticks are stripped;
                                        // otherwise columns 12, 6 and 5 are used. For example, a
                                        // lone backtick in column 15 strips to length 0 and falls
                                        // back to column 6.
                                        var info = new statement
                                        {
                                            XF_ORDER_DATETIME = R[0],
                                            XF_TXDATE = R[0],
                                            XF_TXTIME = R[0],
                                            XF_CARDNO = R[7],
                                            XF_CARDTYPE = "WX",
                                            XF_AMOUNT = type == "R" ? R[16] : R[12],

                                            XF_CARDRATEAMT = R[22],

                                            XF_TERMINALID = R[4],
                                            XF_TTORDERID = type == "R" && R[15].Replace("`", "").Length > 1 ? R[15] : R[6],
                                            XF_REFERENCENO = type == "R" && R[14].Replace("`", "").Length > 1 ? R[14] : R[5],
                                            XF_SUPPCODE = R[2],
                                            XF_ACTION = type,
                                            XF_APPID = payinfo["appid"],
                                            XF_MCHID = sub_mch_id,
                                            XF_CARDRATE = R[23]
                                        };
                                        return info;
                                    }, ref ResHeader, () =>
                                        {
                                            XmlDocument xd = new XmlDocument();
                                            xd.LoadXml(RemoteInfo);
                                            XmlNode root = xd.SelectSingleNode("xml");
                                            return root.SelectSingleNode("return_msg").InnerText;
                                        }, ds, payinfo["appid"], sub_mch_id);
            #endregion


            return "";
        }




        /// <summary>
        /// Queries settlement batches between date_start and date_end and returns them as a
        /// DataTable named settle; only the first page (offset 0, limit 10) is requested, and no
        /// further pages are fetched.
        /// </summary>
        public DataTable settlement(DataAccess ds, BaseRequest<SettleParams> Request, ref ResponseHeader ResHeader)
        {
            var payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "isundertt");
            string isunderTT = payinfo.Keys.Contains("isundertt") ? payinfo["isundertt"] : wx_ctl.isunderTT;
            payinfo.Remove("isundertt");
            // The store's id is kept before the swap and sent as sub_mch_id under the shared path.
            string mch_id = payinfo["mch_id"];;
            if (isunderTT == "1")
            {
                payinfo["appid"] = AESEncryption.AESDecrypt(TTID);
                payinfo["mch_id"] = AESEncryption.AESDecrypt(TTMCH);
                payinfo["partnerkey"] = AESEncryption.AESDecrypt(TTKEY);
            }
            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            l_kv.Add(new KeyValuePair<string, string>("date_end", Request.RequestParam.date_end));
            l_kv.Add(new KeyValuePair<string, string>("date_start", Request.RequestParam.date_start));
            l_kv.Add(new KeyValuePair<string, string>("limit", "10"));
            l_kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            l_kv.Add(new KeyValuePair<string, string>("offset", "0"));
            l_kv.Add(new KeyValuePair<string, string>("usetag", "1"));

            if (isunderTT == "1")
            {
                l_kv.Add(new KeyValuePair<string, string>("sub_mch_id", mch_id));
            }

            string res = webpost(RequestBuilder(l_kv, payinfo["partnerkey"]), urlheader + "settlementquery", ref ResHeader);

            #region 查询结果处理
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            XmlNode root = xd.SelectSingleNode("xml");
            // Failures are thrown here as plain Exception, carrying err_code and err_code_des for
            // a result failure or return_msg otherwise, instead of going through common.proxy.
            if (root.SelectSingleNode("return_code").InnerText == "SUCCESS")
            {
                if (root.SelectSingleNode("result_code").InnerText == "SUCCESS")
                {
                    DataTable list = new DataTable("settle");
                    list.Columns.Add("date_start");
                    list.Columns.Add("date_end");
                    list.Columns.Add("settlement_fee");
                    list.Columns.Add("settlementfee_type");
                    list.Columns.Add("pay_fee");
                    list.Columns.Add("refund_fee");
                    list.Columns.Add("pay_net_fee");
                    list.Columns.Add("poundage_fee");
                    list.Columns.Add("unsettlement_fee");
                    list.Columns.Add("fbatchno");
                    // Entries arrive as setteinfo_0 through setteinfo_{record_num-1}; when
                    // record_num is 0, the result is an empty table that still has its columns.
                    var record_num = Convert.ToInt32(root.SelectSingleNode("record_num").InnerText);

                    for (int i = 0; i < record_num; i++)
                    {
                        XmlNode setteinfo_n = root.SelectSingleNode("setteinfo_" + i);
                        DataRow dr = list.NewRow();
                        // Each column name doubles as the child element name, so every entry must
                        // contain an element for each column; otherwise SelectSingleNode returns
                        // null and InnerText throws.
                        foreach (DataColumn dc in list.Columns)
                        {
                            dr[dc] = setteinfo_n.SelectSingleNode(dc.ColumnName).InnerText;
                        }
                        list.Rows.Add(dr);
                    }
                    // AcceptChanges leaves the rows Unchanged, so the returned table carries no
                    // pending Added rows.
                    list.AcceptChanges();
                    return list;
                }
                else
                {
                    throw new Exception(root.SelectSingleNode("err_code").InnerText + " " + root.SelectSingleNode("err_code_des").InnerText);
                }
            }
            else
            {
                throw new Exception(root.SelectSingleNode("return_msg").InnerText);
            }
            #endregion
        }

        /// 调用获取验签密钥接口，用于生成sandbox的签名
        public static string GetSignKey()
        {
            // Always uses the shared credentials, whatever the store settings are. The nonce is
            // the local time to the second, and a fresh ResponseHeader receives PostObj, so no
            // caller's header is touched.
            string appid = AESEncryption.AESDecrypt(TTID);
            ResponseHeader h = new ResponseHeader();
            var l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("mch_id", AESEncryption.AESDecrypt(TTMCH)));
            l_kv.Add(new KeyValuePair<string, string>("nonce_str", DateTime.Now.ToString("yyyyMMddHHmmss")));
            var post = RequestBuilder(l_kv, AESEncryption.AESDecrypt(TTKEY));

            // Sent to a fixed sandbox address rather than wxpay_host, so a host override in config
            // does not apply here.
            var res = webpost(post, "https://api.mch.weixin.qq.com/sandboxnew/pay/getsignkey", ref h);
            #region 查询结果处理

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(res);
            XmlNode root = xd.SelectSingleNode("xml");
            // Returns an empty string when the reply has no sandbox_signkey element.
            if (root.SelectSingleNode("sandbox_signkey") != null)
            {
                return root.SelectSingleNode("sandbox_signkey").InnerText;
            }
            else
            {
                return "";
            }
            #endregion
        }



        #region 附属方法

        /// <summary>
        /// Backticks are stripped before comparing, e.g. "`REFUND" becomes "REFUND" and maps to
        /// "R".
        /// </summary>
        static string billflag(string type)
        {

            type = type.Replace("`", "");


            if (type == "SUCCESS")
            {
                return "S";
            }
            else if (type == "REFUND")
            {
                return "R";
            }
            else if (type == "REVOKED")
            {
                return "V";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Only builds a chart-service URL for a 300x300 QR image of chl, with error-correction
        /// level L and no margin; nothing is fetched.
        /// </summary>
        public static string QRfromGoogle(string chl)
        {
            int widhtHeight = 300;
            string EC_level = "L";
            int margin = 0;
            chl = UrlEncode1(chl);

            string url = @"http://chart.apis.google.com/chart?chs=" + widhtHeight + @"x" + widhtHeight + @"&cht=qr&chld=" + EC_level + @"|" + margin + @"&chl=" + chl;
            return url;
        }
        /// <summary>
        /// HttpUtility.UrlEncode writes spaces as "+", and those are replaced afterwards; a literal
        /// plus was already encoded as %2b, so it is not touched. For example, "a b+c" gives
        /// "a%20b%2bc".
        /// </summary>
        public static string UrlEncode1(string con)
        {
            string cnstr = "";
            cnstr = System.Web.HttpUtility.UrlEncode(con, System.Text.Encoding.UTF8);
            cnstr = cnstr.Replace("+", "%20");
            return cnstr;
        }

        /// <summary>
        /// Always returns the loopback address; precreate and createandpay send it as
        /// spbill_create_ip.
        /// </summary>
        public static string gethost()
        {

            return "127.0.0.1";
        }


        /// <summary>
        /// Posts postdata as UTF-8 with a form content type and returns the whole reply decoded as
        /// UTF-8. postdata is stored in ResHeader.PostObj before sending, so it is kept even if the
        /// request fails.
        /// </summary>
        public static string webpost(string postdata, string url, ref ResponseHeader ResHeader, string certpath = null, string certpwd = null)
        {


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            ResHeader.PostObj = postdata;
            if (certpath != null)
            {
                // Server.MapPath needs a live HttpContext, so certificate calls only work inside
                // an ASP.NET request, with the path resolved relative to the web application.
                var path = System.Web.HttpContext.Current.Server.MapPath(certpath);
                // ServicePointManager.ServerCertificateValidationCallback is process-wide, so
                // after the first certificate call it applies to every HTTPS request in the
                // process.
                ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;

                //加载证书
                request.ClientCertificates.Add(new X509Certificate2(System.Web.HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));


            }
            CookieContainer cc = request.CookieContainer;

            request.KeepAlive = true;
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            Encoding encoding = Encoding.UTF8;
            byte[] data = encoding.GetBytes(postdata);
            request.ContentLength = data.Length;
            var stream1 = request.GetRequestStream();
            stream1.Write(data, 0, data.Length);
            // GetResponse throws WebException for network failures and error status codes, so only
            // a successful reply reaches the reader.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream(), encoding);
            string resData = sr.ReadToEnd();
            response.Close();
            return resData;
        }


        /// <summary>
        /// 检查SSL证书回调
        /// </summary>
        public static bool CheckValidationResult(System.Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts the server certificate only when there are no SSL policy errors.
            if (errors == System.Net.Security.SslPolicyErrors.None)
            { return true; }
            return false;
        }



        /// <summary>
        /// Produces the signed XML body. Non-empty values are joined as key=value with &amp; in
        /// list order, "&amp;key=" plus the secret is appended, and the uppercased MD5 hex of that
        /// string becomes sign. For example, [(a,1),(b,""),(c,3)] with key K signs
        /// "a=1&amp;c=3&amp;key=K".
        /// </summary>
        public static string RequestBuilder(List<KeyValuePair<string, string>> l_kv, string key)
        {


            StringBuilder signSB = new StringBuilder();

            int i = 0;
            foreach (KeyValuePair<string, string> kvp in l_kv)
            {
                if (string.IsNullOrEmpty(kvp.Value))
                {
                    i++;
                    continue;
                }
                signSB.Append((i == 0 ? "" : "&") + kvp.Key + "=" + kvp.Value);
                i++;
            }
            signSB.Append("&key=" + key);


            var Sign = FormsAuthentication.HashPasswordForStoringInConfigFile(signSB.ToString(), "MD5").ToUpper();



            StringBuilder xmlSB = new StringBuilder();
            xmlSB.Append("<xml>");

            // The XML carries the same non-empty pairs in the same order as the sign string, with
            // sign last.
            foreach (KeyValuePair<string, string> kvp in l_kv)
            {
                if (string.IsNullOrEmpty(kvp.Value))
                {
                    continue;
                }
                xmlSB.Append("<" + kvp.Key + ">" + "<![CDATA[" + kvp.Value + "]]>" + "</" + kvp.Key + ">");
            }
            xmlSB.Append("<sign>" + "<![CDATA[" + Sign + "]]>" + "</sign>");
            xmlSB.Append("</xml>");

            return xmlSB.ToString();



        }
        #endregion
    }

}
