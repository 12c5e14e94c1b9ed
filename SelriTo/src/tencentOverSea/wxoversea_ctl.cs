/*
 * Runs the payment calls of an overseas gateway: precreate for a scan-to-pay QR code,
 * createandpay, orderquery, refund, refundquery, reverse and statement. Most of them read merchant
 * credentials with get_payinfo, run a pre-check in common.Flow or orderquerysql, and build a
 * key/value list. RequestBuilder signs that list with MD5 and wraps it as XML, and webpost POSTs
 * it and returns the raw reply. The reply is stored in ResHeader.ResObj, parsed into an
 * XmlDocument and handed to a common.proxy helper as lambdas that test return_code and result_code
 * and build the result object. refundquery branches on the reply itself instead of using a proxy.
 */
using Corelib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Configuration;
using System.Web;
using System.Net;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web.Security;
using System.IO;
using System.Xml.Serialization;

namespace SelriTo.tencentOverSea
{
    /// <summary>
    /// Static fields hold configuration read once when the type is first used. The instance methods
    /// keep no state of their own between calls; everything travels through the parameters and
    /// ResHeader.
    /// </summary>
    class wxoversea_ctl : common.Ictl
    {
        static RemoteCertificateValidationCallback SSLcacert;
        /// <summary>
        /// A missing or empty app setting falls back to the built-in host. The value has relative
        /// paths appended directly, so a configured host must end with a slash.
        /// </summary>
        static string mch_host = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["wxoversea_mch_host"]) ? "https://api.mch.weixin.qq.com/" : ConfigurationSettings.AppSettings["wxoversea_mch_host"];
        /// <summary>
        /// Base host for the micropay, orderquery, refund and refundquery calls. Empty or missing
        /// settings fall back to the default the same way as mch_host.
        /// </summary>
        static string payapi_host = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["wxoversea_payapi_host"]) ? "https://payapi.wechat.com/" : ConfigurationSettings.AppSettings["wxoversea_payapi_host"];

        /// <summary>
        /// Asks the gateway for a NATIVE order and returns its code_url as the QR payload. seq
        /// becomes out_trade_no. The result stays null unless the proxy runs the success lambda.
        /// </summary>
        public precreate_result precreate(Corelib.DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            //普通参数验证
            //参数组装
            ExtValue dic = common.common.get_payinfo(ds, Request.Header,  "appid", "mch_id", "partnerkey");
            // dic carries body along with the credentials into precreate_proxy; only appid, mch_id
            // and partnerkey are read from it here.
            dic.Add("body", Request.RequestParam.Subject);

            #region 参数组装
            precreate_result PR = null;

            // The CRC check runs before anything is sent, and its outcome is reported through
            // ResHeader.
            common.Flow.checkcrc(ds, Request.Header, ref ResHeader);

            // Keys are added in ascending alphabetical order. RequestBuilder concatenates pairs in
            // list order to form the signature string, so a new key must go in its sorted place to
            // keep that order.
            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            kv.Add(new KeyValuePair<string, string>("appid", dic["appid"]));
            // Prefixes the store code, e.g. store "S01" and subject "Coffee" give "S01|Coffee".
            kv.Add(new KeyValuePair<string, string>("body", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject));
            kv.Add(new KeyValuePair<string, string>("device_info", Request.Header.BSStoreCode + "|" + Request.Header.TillID));
            kv.Add(new KeyValuePair<string, string>("mch_id", dic["mch_id"]));
            // The header CRC doubles as the random nonce, so the same CRC yields the same nonce.
            kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            kv.Add(new KeyValuePair<string, string>("notify_url", notify_url));
            kv.Add(new KeyValuePair<string, string>("out_trade_no", seq));
            // gethost returns a fixed loopback literal, so every request reports that address.
            kv.Add(new KeyValuePair<string, string>("spbill_create_ip", gethost()));
            kv.Add(new KeyValuePair<string, string>("total_fee", Request.RequestParam.TotalFee));
            kv.Add(new KeyValuePair<string, string>("trade_type", "NATIVE"));

            string postdata = RequestBuilder(kv, dic["partnerkey"]);
            #endregion
            #region 请求上游
            // Only this call goes to mch_host with the pay/unifiedorder path; the other operations
            // use payapi_host or literal URLs.
            string result = webpost(postdata, mch_host + "pay/unifiedorder");
            #endregion

            #region 解析返回参数
            // The raw reply is saved before parsing, so ResHeader keeps it even when LoadXml
            // throws on malformed text.
            ResHeader.ResObj = result;
            XmlDocument resxmldoc = new XmlDocument();
            // With no resolver, the XmlDocument does not fetch external DTDs or entities
            // referenced by the reply.
            resxmldoc.XmlResolver = null;
            resxmldoc.LoadXml(result);
            // This reply is read under an "xml" root, while the payapi replies below are read
            // under "root". If the element is absent, RESroot is null and any lambda that touches
            // it throws when invoked.
            var RESroot = resxmldoc.SelectSingleNode("xml");

            #endregion

            // Lambdas defer every lookup until precreate_proxy calls them. The first tests
            // return_code, the second tests result_code, and the third fills PR through the
            // closure so the return below sees it. The last two build error text from
            // err_code/err_code_des and from return_msg.
            common.proxy.precreate_proxy(() => RESroot.SelectSingleNode("return_code").InnerText == "SUCCESS",
                                        () => RESroot.SelectSingleNode("result_code").InnerText == "SUCCESS",
                                        () =>
                                        {
                                            // PicUrl and QRCode both receive the same code_url
                                            // text.
                                            PR = new precreate_result
                                            {
                                                OutID = seq,
                                                PicUrl = RESroot.SelectSingleNode("code_url").InnerText,
                                                QRCode = RESroot.SelectSingleNode("code_url").InnerText,
                                            };
                                        },
                                        ref ResHeader, ds, Request, dic, seq,
                                        () => RESroot.SelectSingleNode("err_code").InnerText + " " + RESroot.SelectSingleNode("err_code_des").InnerText,
                                        () => { return RESroot.SelectSingleNode("return_msg").InnerText; });
            // Null when the proxy did not invoke the success lambda.
            return PR;
        }

        /// <summary>
        /// Charges a customer code scanned at the till: DynamicID is sent as auth_code, and seq is
        /// the merchant order number.
        /// </summary>
        public OrderResult createandpay(Corelib.DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            //普通参数验证
            //参数组装
            ExtValue dic = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey");
            // ExtParam is optional JSON. When it yields null, currency and goods_tag become empty
            // strings, which RequestBuilder leaves out of both the signature and the XML.
            ExtParamJson extparam = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            // FEE_TYPE and body are carried in dic into CandPcheck, which runs before the request
            // is built.
            dic.Add("FEE_TYPE", extparam == null ? "" : extparam.Currency);
            dic.Add("body", Request.RequestParam.Subject);

            #region 参数组装
            OrderResult OR = null;

            common.Flow.CandPcheck(ds, dic, seq, Request, ref ResHeader);

            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            kv.Add(new KeyValuePair<string, string>("appid", dic["appid"]));
            kv.Add(new KeyValuePair<string, string>("auth_code", Request.RequestParam.DynamicID));
            kv.Add(new KeyValuePair<string, string>("currency", extparam == null ? "" : extparam.Currency));
            kv.Add(new KeyValuePair<string, string>("desc", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject));
            kv.Add(new KeyValuePair<string, string>("device_info", Request.Header.BSStoreCode + "|" + Request.Header.TillID));
            kv.Add(new KeyValuePair<string, string>("goods_tag", extparam == null ? "" : extparam.GoodsTag));
            kv.Add(new KeyValuePair<string, string>("mch_id", dic["mch_id"]));
            kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            kv.Add(new KeyValuePair<string, string>("order_amount", Request.RequestParam.TotalFee));
            kv.Add(new KeyValuePair<string, string>("out_trade_no", seq));
            kv.Add(new KeyValuePair<string, string>("spbill_create_ip", gethost()));

            string postdata = RequestBuilder(kv, dic["partnerkey"]);
            #endregion
            #region 请求上游
            // Scanned-code payments post to micropay.cgi on payapi_host.
            string result = webpost(postdata, payapi_host + "cgi-bin/micropay.cgi");
            #endregion

            #region 解析返回参数
            ResHeader.ResObj = result;
            XmlDocument resxmldoc = new XmlDocument();
            resxmldoc.XmlResolver = null;
            resxmldoc.LoadXml(result);
            // payapi replies are read under a "root" element.
            var RESroot = resxmldoc.SelectSingleNode("root");

            #endregion

            // The string array and the err_code lambda let the proxy single out USERPAYING and
            // SYSTEMERROR replies. orderquery is passed as a method group so the proxy can call
            // it, and OR goes by ref so either path can fill it.
            common.proxy.createandpay_proxy(() => RESroot.SelectSingleNode("return_code").InnerText == "SUCCESS",
                                        () => RESroot.SelectSingleNode("result_code").InnerText == "SUCCESS",
                                        new string[] { "USERPAYING", "SYSTEMERROR" },
                                        () => RESroot.SelectSingleNode("err_code").InnerText,
                                        orderquery,
                                        () =>
                                        {
                                            // An empty coupon_amount is reported as "0". Status is
                                            // a fixed "30", and OfficialDate comes from
                                            // get_ofldate with the "SA" transaction type and this
                                            // seq.
                                            OR = new OrderResult
                                            {
                                                OutID = RESroot.SelectSingleNode("out_trade_no").InnerText,
                                                Status = "30",
                                                TotalFee = RESroot.SelectSingleNode("order_amount").InnerText,
                                                ActualFee = RESroot.SelectSingleNode("customer_payment_amount").InnerText,
                                                CouponFee = RESroot.SelectSingleNode("coupon_amount").InnerText == "" ? "0" : RESroot.SelectSingleNode("coupon_amount").InnerText,
                                                TradeNO = RESroot.SelectSingleNode("transaction_id").InnerText,
                                                RefundOutID = "",
                                                RefundTradeNO = "",
                                                OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                                                BuyerID = RESroot.SelectSingleNode("openid").InnerText,
                                                TXdate = Request.Header.TXDate,
                                                TXType = "SA",
                                            };
                                        },
                                        ref OR, ref ResHeader, ds, Request, seq,
                                        () => RESroot.SelectSingleNode("err_code").InnerText + " " + RESroot.SelectSingleNode("err_code_des").InnerText,
                                        () => { return RESroot.SelectSingleNode("return_msg").InnerText; },
                                        null);

            // Null unless the proxy filled OR.
            return OR;
        }

        /// <summary>
        /// Queries one order by merchant number and/or gateway transaction id. It is also the
        /// callback createandpay gives its proxy.
        /// </summary>
        public OrderResult orderquery(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Only the three credential keys are needed here; no certificate fields.
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header,  "appid", "mch_id", "partnerkey");

            OrderResult OR = null;

            // Request is passed by ref, so orderquerysql may replace or amend it before OutID and
            // TradeNO are read below.
            common.common.orderquerysql(ds, ref Request, ref ResHeader);

            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            // Each identifier is sent only when it is not the empty string. If both are set, both
            // are sent. A null value passes this test, but RequestBuilder then drops it.
            if (Request.RequestParam.OutID != "")
            {
                kv.Add(new KeyValuePair<string, string>("out_trade_no", Request.RequestParam.OutID));
            }
            if (Request.RequestParam.TradeNO != "")
            {
                kv.Add(new KeyValuePair<string, string>("transaction_id", Request.RequestParam.TradeNO));
            }

            string postdata = RequestBuilder(kv, payinfo["partnerkey"]);

            string result = webpost(postdata, payapi_host + "cgi-bin/orderquery.cgi");

            ResHeader.ResObj = result;
            XmlDocument resxmldoc = new XmlDocument();
            resxmldoc.XmlResolver = null;
            resxmldoc.LoadXml(result);
            var RESroot = resxmldoc.SelectSingleNode("root");

            // Besides return_code and result_code, the third lambda requires trade_state SUCCESS.
            // trade_state is also passed back as message text for the proxy to use.
            common.proxy.orderquery_proxy(() => RESroot.SelectSingleNode("return_code").InnerText == "SUCCESS",
                                        () => RESroot.SelectSingleNode("result_code").InnerText == "SUCCESS",
                                        () => RESroot.SelectSingleNode("trade_state").InnerText == "SUCCESS",
                                        () =>
                                        {
                                            // Unlike createandpay, this result leaves TXdate,
                                            // OfficialDate and TXType unset.
                                            OR = new OrderResult
                                            {
                                                OutID = RESroot.SelectSingleNode("out_trade_no").InnerText,
                                                Status = "30",
                                                TotalFee = RESroot.SelectSingleNode("order_amount").InnerText,
                                                ActualFee = RESroot.SelectSingleNode("customer_payment_amount").InnerText,
                                                CouponFee = RESroot.SelectSingleNode("coupon_amount").InnerText == "" ? "0" : RESroot.SelectSingleNode("coupon_amount").InnerText,
                                                TradeNO = RESroot.SelectSingleNode("transaction_id").InnerText,
                                                BuyerID = RESroot.SelectSingleNode("openid").InnerText,
                                                RefundOutID = "",
                                                RefundTradeNO = "",
                                            };
                                        },
                                        ref OR, ref ResHeader, ds, Request,
                                        () => RESroot.SelectSingleNode("trade_state").InnerText,
                                        () => RESroot.SelectSingleNode("err_code").InnerText + " " + RESroot.SelectSingleNode("err_code_des").InnerText,
                                        () => RESroot.SelectSingleNode("return_msg").InnerText,
                                        null, "");
            // Null unless the proxy filled OR.
            return OR;
        }


        /// <summary>
        /// Refunds part or all of an earlier sale. seq becomes out_refund_no, and the original
        /// order's amounts and ids come from the row RFcheck returns.
        /// </summary>
        public OrderResult refund(Corelib.DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            // Refunds also read user_id, which becomes op_user_id, plus certificate path and
            // password entries.
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey", "user_id", "certpath", "certpwd");
            ExtParamJson extparam = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            // The certificate values are copied out first because the next lines delete them from
            // payinfo.
            string certpath = payinfo["certpath"];
            string certpwd = payinfo["certpwd"];

            OrderResult OR = null;

            // Removing them means RFcheck receives payinfo without the certificate path and
            // password.
            payinfo.Remove("certpath");
            payinfo.Remove("certpwd");

            // Row 0 of the returned table supplies total_fee, out_trade_no, trade_no, txdate and
            // openid. The code assumes at least one row.
            var dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);

            #region 参数组装

            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            kv.Add(new KeyValuePair<string, string>("currency", extparam.Currency));
            kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            kv.Add(new KeyValuePair<string, string>("op_user_id", payinfo["user_id"]));
            // order_amount is the original order total, while refund_amount is what this request
            // asks back, e.g. 1000 and 300 for a partial refund.
            kv.Add(new KeyValuePair<string, string>("order_amount", dt.Rows[0]["total_fee"].ToString()));
            kv.Add(new KeyValuePair<string, string>("out_refund_no", seq));
            kv.Add(new KeyValuePair<string, string>("out_trade_no", dt.Rows[0]["out_trade_no"].ToString()));
            kv.Add(new KeyValuePair<string, string>("refund_amount", Request.RequestParam.RefundAmount));
            kv.Add(new KeyValuePair<string, string>("transaction_id", dt.Rows[0]["trade_no"].ToString()));

            string postdata = RequestBuilder(kv, payinfo["partnerkey"]);
            #endregion
            #region 请求
            // The request goes through webpost with no certificate arguments.
            string result = webpost(postdata, payapi_host + "cgi-bin/refund.cgi");
            #endregion

            #region 解析返回参数
            ResHeader.ResObj = result;
            XmlDocument resxmldoc = new XmlDocument();
            resxmldoc.XmlResolver = null;
            resxmldoc.LoadXml(result);
            var RESroot = resxmldoc.SelectSingleNode("root");

            #endregion

            common.proxy.refund_proxy(() => RESroot.SelectSingleNode("return_code").InnerText == "SUCCESS",
                                        () => RESroot.SelectSingleNode("result_code").InnerText == "SUCCESS",
                                        () =>
                                        {
                                            // TotalFee here holds the refunded amount, not the
                                            // order total. TXdate and BuyerID come from the
                                            // original sale row, and OfficialDate comes from
                                            // get_ofldate with "SR".
                                            OR = new OrderResult
                                            {
                                                TotalFee = RESroot.SelectSingleNode("refund_amount").InnerText,
                                                OutID = RESroot.SelectSingleNode("out_trade_no").InnerText,
                                                TradeNO = RESroot.SelectSingleNode("transaction_id").InnerText,
                                                TXdate = dt.Rows[0]["txdate"].ToString(),
                                                OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                                                TXType = "SR",
                                                Status = "30",
                                                RefundOutID = RESroot.SelectSingleNode("out_refund_no").InnerText,
                                                RefundTradeNO = RESroot.SelectSingleNode("refund_id").InnerText,
                                                BuyerID = dt.Rows[0]["openid"].ToString()
                                            };
                                        },
                                        ref OR, ref ResHeader, ds, Request,
                                        () => RESroot.SelectSingleNode("err_code").InnerText + " " + RESroot.SelectSingleNode("err_code_des").InnerText,
                                        () => { return RESroot.SelectSingleNode("return_msg").InnerText; },
                                        null);
            // Null unless the proxy filled OR.
            return OR;
        }

        /// <summary>
        /// Looks up a refund's state with the gateway and, when it has succeeded or is still
        /// processing, records it through confirmrefund.
        /// </summary>
        public OrderResult refundquery(Corelib.DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header,  "appid", "mch_id", "partnerkey");
            OrderResult OR = null;
            // Row 0 of the RFQcheck table gives the refund and order numbers sent below, plus
            // txdate, create_date and openid for the result.
            DataTable dt = common.Flow.RFQcheck(ds, Request, ref ResHeader);

            #region 参数组装
            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            kv.Add(new KeyValuePair<string, string>("out_refund_no", dt.Rows[0]["out_refund_no"].ToString()));
            kv.Add(new KeyValuePair<string, string>("out_trade_no", dt.Rows[0]["out_trade_no"].ToString()));
            string postdata = RequestBuilder(kv, payinfo["partnerkey"]);
            #endregion
            #region 请求
            string result = webpost(postdata, payapi_host + "cgi-bin/refundquery.cgi");
            #endregion

            #region 解析返回参数
            ResHeader.ResObj = result;
            XmlDocument resxmldoc = new XmlDocument();
            resxmldoc.XmlResolver = null;
            // Every exception inside this block, including the ones thrown on purpose below, lands
            // in the catch at the end. ResHeader.ErrorCode therefore ends as 603 and the message
            // gains a second prefix.
            try
            {
                resxmldoc.LoadXml(result);
                var RESroot = resxmldoc.SelectSingleNode("root");
                if (RESroot.SelectSingleNode("return_code").InnerText == "SUCCESS")
                {
                    if (RESroot.SelectSingleNode("result_code").InnerText == "SUCCESS")
                    {
                        // Only the first refund entry (suffix _0) is inspected, even if the reply
                        // lists several.
                        string status = RESroot.SelectSingleNode("refund_status_0").InnerText;
                        // PROCESSING is handled exactly like SUCCESS, so a refund still in
                        // progress is confirmed here.
                        if (status == "SUCCESS" || status == "PROCESSING")//成功退款状态
                        {
                            // OfficialDate is taken from the stored create_date through
                            // objhelper.ConvertDate rather than get_ofldate.
                            OR = new OrderResult
                            {
                                TotalFee = RESroot.SelectSingleNode("refund_amount_0").InnerText,
                                OutID = RESroot.SelectSingleNode("out_trade_no").InnerText,
                                TradeNO = RESroot.SelectSingleNode("transaction_id").InnerText,
                                TXdate = dt.Rows[0]["txdate"].ToString(),
                                OfficialDate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString()),
                                TXType = "SR",
                                Status = "30",
                                RefundOutID = RESroot.SelectSingleNode("out_refund_no_0").InnerText,
                                RefundTradeNO = RESroot.SelectSingleNode("refund_id_0").InnerText,
                                BuyerID = dt.Rows[0]["openid"].ToString()
                            };

                            // ErrorCode is set to "0" before confirmrefund. If confirmrefund
                            // throws, the catch overwrites it with 603.
                            ResHeader.ErrorCode = "0";
                            common.Flow.confirmrefund(ds, Request.Header, OR, null);
                        }
                        else
                        {
                            // Any status other than SUCCESS or PROCESSING reaches this branch, and
                            // the status text is appended to the message.
                            ResHeader.ErrorCode = "601";
                            throw new Exception("退款未完成，具体原因请登录微信支付平台查询,状态：" + status);
                        }
                    }
                    else
                    {
                        ResHeader.ErrorCode = "601";
                        throw new Exception("查询微信退款异常:" + RESroot.SelectSingleNode("err_code").InnerText + " " + RESroot.SelectSingleNode("err_code_des").InnerText);
                    }
                }
                else
                {
                    ResHeader.ErrorCode = "602";
                    throw new Exception("微信接口通信异常:" + RESroot.SelectSingleNode("return_msg").InnerText);
                }
            }
            catch (Exception ex)
            {
                ResHeader.ErrorCode = "603";
                throw new Exception("接口执行时异常:" + ex.Message);
            }
            #endregion

            // Reached only on the SUCCESS/PROCESSING path, so OR is non-null here.
            return OR;
        }


        /// <summary>
        /// Cancels an order found by OutID and/or TradeNO. It returns nothing; the outcome is
        /// reported only through ResHeader and reverse_proxy.
        /// </summary>
        public void reverse(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header,  "appid", "mch_id", "partnerkey");

            common.common.orderquerysql(ds, ref Request, ref ResHeader);

            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            // Identifiers are filtered the same way as in orderquery: empty strings are omitted
            // and nulls are dropped later by RequestBuilder.
            if (Request.RequestParam.OutID != "")
            {
                kv.Add(new KeyValuePair<string, string>("out_trade_no", Request.RequestParam.OutID));
            }
            if (Request.RequestParam.TradeNO != "")
            {
                kv.Add(new KeyValuePair<string, string>("transaction_id", Request.RequestParam.TradeNO));
            }

            string postdata = RequestBuilder(kv, payinfo["partnerkey"]);

            // This URL is a literal, so the wxoversea_payapi_host setting does not change where
            // reversals go.
            string result = webpost(postdata, "https://payapi.wechat.com/cgi-bin/reverse.cgi");

            ResHeader.ResObj = result;
            XmlDocument resxmldoc = new XmlDocument();
            resxmldoc.XmlResolver = null;
            resxmldoc.LoadXml(result);
            var RESroot = resxmldoc.SelectSingleNode("root");

            // A result_code of HOLD passes the business check the same way SUCCESS does.
            common.proxy.reverse_proxy(() => RESroot.SelectSingleNode("return_code").InnerText == "SUCCESS",
                                        () => RESroot.SelectSingleNode("result_code").InnerText == "SUCCESS" || RESroot.SelectSingleNode("result_code").InnerText == "HOLD",
                                        ref ResHeader, ds, Request,
                                        () => RESroot.SelectSingleNode("err_code").InnerText + " " + RESroot.SelectSingleNode("err_code_des").InnerText,
                                        () => RESroot.SelectSingleNode("return_msg").InnerText
                                        );
        }

        /// <summary>
        /// Downloads the full bill for Request.RequestParam.Date and hands its rows to
        /// statement_proxy. The reply is either bill text or an XML error document.
        /// </summary>
        public string statement(Corelib.DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, "appid", "mch_id", "partnerkey");
            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            kv.Add(new KeyValuePair<string, string>("appid", payinfo["appid"]));
            kv.Add(new KeyValuePair<string, string>("bill_date", Request.RequestParam.Date));
            kv.Add(new KeyValuePair<string, string>("bill_type", "ALL"));
            kv.Add(new KeyValuePair<string, string>("mch_id", payinfo["mch_id"]));
            kv.Add(new KeyValuePair<string, string>("nonce_str", Request.Header.CRC));
            //以上签名字段生成签名
            string postdata = RequestBuilder(kv, payinfo["partnerkey"]);
            //xml数据
            string RemoteInfo = webpost(postdata, "https://payapi.wechat.com/cgi-bin/mchdown.cgi");

            // Encoding.ASCII turns every non-ASCII character into '?', so only ASCII content in
            // the bill survives unchanged.
            var array = Encoding.ASCII.GetBytes(RemoteInfo);

            // The proxy gets a fresh MemoryStream on each call, and a test that treats the reply
            // as data when its first character is not '<'. Substring(0, 1) throws on an empty
            // reply.
            common.proxy.statement_proxy(Request, () => { return new MemoryStream(array); }, () => { return RemoteInfo.Substring(0, 1) != "<"; }, 1,
                (R) =>
                {
                    // R is one split bill row read by column index. Column 0 fills the order
                    // datetime, date and time fields alike. Column 16 goes through billflag for
                    // both SUPPCODE and ACTION.
                    statement s = new statement
                    {
                        XF_ORDER_DATETIME = R[0],
                        XF_TXDATE = R[0],
                        XF_TXTIME = R[0],
                        XF_CARDNO = R[38],
                        XF_CARDTYPE = "WX_OS",
                        XF_AMOUNT = R[7],
                        XF_CARDRATEAMT = R[32],
                        XF_TERMINALID = R[37],
                        XF_TTORDERID = R[2],
                        XF_REFERENCENO = R[34],
                        XF_SUPPCODE = billflag(R[16]),
                        XF_ACTION = billflag(R[16]),
                        XF_APPID = payinfo["appid"],
                        XF_MCHID = "",
                    };
                    // The mapped row is returned to the proxy.
                    return s;
                }, ref ResHeader, () =>
                {
                    // Only used when the reply starts with '<'. The error is read under an "xml"
                    // root, unlike the "root" replies of the order calls.
                    XmlDocument ErrXML = new XmlDocument();
                    ErrXML.XmlResolver = null;
                    ErrXML.LoadXml(RemoteInfo);
                    var ErrBal = ErrXML.SelectSingleNode("xml");
                    return ErrBal.SelectSingleNode("return_msg").InnerText;
                }, ds, payinfo["appid"], "");
            // Always an empty string; the bill rows reach their destination through
            // statement_proxy.
            return "";
        }

        /// <summary>
        /// Maps a bill status column to a one-letter code after stripping backticks, e.g. "`REFUND"
        /// becomes "R". Any other text, such as "CLOSED", becomes "".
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
        /// Returns an access token cached per appid in HttpRuntime.Cache under appid + "_token". On
        /// a miss it fetches a new token and caches it with a 60-minute absolute expiry.
        /// </summary>
        public static string gettoken(wx_payinfo payinfo)
        {
            if (HttpRuntime.Cache[payinfo.appid + "_token"] == null)
            {
                // The credentials travel in the query string and the POST body is empty.
                string result = webpost("", "https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid=" + payinfo.appid + "&secret=" + payinfo.appsecret);
                try
                {
                    wx_json_token tokenobj = common.common.JsonToObj<wx_json_token>(result);
                    // Insert replaces any entry under the same key, so the 60-minute window
                    // restarts on each fetch.
                    HttpRuntime.Cache.Insert(payinfo.appid + "_token", tokenobj.access_token, null, DateTime.Now.AddMinutes(60), System.Web.Caching.Cache.NoSlidingExpiration);
                    return tokenobj.access_token;
                }
                catch (Exception)
                {
                    // Any parse failure, including a reply without a usable token object, is
                    // rethrown with the raw reply in the message.
                    throw new Exception("获取token时异常:" + result);
                }
            }
            else
            {
                return HttpRuntime.Cache[payinfo.appid + "_token"] as string;
            }
        }

        /// <summary>
        /// Only builds a chart URL for a 300x300 QR image with level L and zero margin; no request
        /// is made here.
        /// </summary>
        public static string QRfromGoogle(string chl)
        {
            int widHeight = 300;
            string ecLevel = "L";
            int margin = 0;
            chl = UrlEncode1(chl);
            string url = "http://chart.apis.google.com/chart?chs=" + widHeight + "x" + widHeight + "&cht=qr&chld=" + ecLevel + "|" + margin + "&chl=" + chl;
            return url;
        }

        /// <summary>
        /// HttpUtility.UrlEncode writes spaces as '+'; they are rewritten to %20, e.g. "a b"
        /// becomes "a%20b". A literal '+' in the input is already encoded as %2b, so it is not
        /// affected.
        /// </summary>
        public static string UrlEncode1(string con)
        {
            string encode = "";
            encode = HttpUtility.UrlEncode(con, System.Text.Encoding.UTF8);
            encode = encode.Replace("+", "%20");
            return encode;

        }
        /// <summary>
        /// Read once at type initialisation; a missing setting leaves the literal "test" as the
        /// notify URL sent by precreate.
        /// </summary>
        public static string notify_url = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["notify_url"]) ? "test" : ConfigurationSettings.AppSettings["notify_url"];

        /// <summary>
        /// Always the loopback literal, whatever machine runs the code.
        /// </summary>
        public static string gethost()
        {
            return "127.0.0.1";
        }

        /// <summary>
        /// Sends postdata as a synchronous UTF-8 POST and returns the reply body decoded as UTF-8.
        /// When certpath is given, a client certificate is attached.
        /// </summary>
        public static string webpost(string postdata, string url, string certpath = null, string certpwd = null)
        {
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);

            // The certificate path is resolved with Server.MapPath, so this branch needs a live
            // HttpContext.Current. The certificate is loaded into the machine key store with
            // certpwd.
            if (certpath != null)
            {
                //双向证书验证 
                string certPath = HttpContext.Current.Server.MapPath(certpath);
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                webrequest.ClientCertificates.Add(new X509Certificate2(HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));
            }
            // ServicePointManager's callback is process-wide, so setting it on each call affects
            // every HttpWebRequest in the application domain.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);

            CookieContainer cookieContainer = webrequest.CookieContainer;
            webrequest.KeepAlive = true;
            // The content type is form-encoded even though RequestBuilder produces an XML body.
            webrequest.ContentType = "application/x-www-form-urlencoded";
            webrequest.Method = "POST";

            #region 输入参数

            Encoding encoding = Encoding.UTF8;
            byte[] byteArray = encoding.GetBytes(postdata);

            // ContentLength is the UTF-8 byte count, not the character count; "é" counts as two
            // bytes.
            webrequest.ContentLength = byteArray.Length;

            Stream stream = webrequest.GetRequestStream();
            stream.Write(byteArray, 0, byteArray.Length);

            #endregion
            #region 返回参数

            // GetResponse throws WebException on non-success HTTP statuses, so callers never see
            // those replies as text.
            HttpWebResponse response = (HttpWebResponse)webrequest.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream(), encoding);

            string result = reader.ReadToEnd();
            // Closing the response releases the connection once the body has been read in full.
            response.Close();

            #endregion

            return result;
        }

        /// <summary>
        /// Accepts the server certificate only when there are no SSL policy errors, matching the
        /// default outcome.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
                return true;
            return false;
        }

        /// <summary>
        /// Builds the signed XML body. Pairs with null or empty values are skipped everywhere. The
        /// rest are joined as key=value with '&amp;' in list order, "&amp;key=" plus the partner
        /// key is appended, and the MD5 hex is uppercased. Example: appid=wx1, body="", mch_id=10
        /// with key K signs "appid=wx1&amp;mch_id=10&amp;key=K".
        /// </summary>
        public static string RequestBuilder(List<KeyValuePair<string, string>> l_kv, string key)//PARTNERKEY
        {
            #region 构建签名字段
            StringBuilder bufSignSrc = new StringBuilder();
            int i = 0;
            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                KeyValuePair<string, string> pair = kv;
                if (String.IsNullOrEmpty(pair.Value))
                {
                    i++;
                    continue;
                }
                else
                {
                    bufSignSrc.Append((i == 0 ? "" : "&") + pair.Key + "=" + pair.Value);
                    i++;
                }
            }

            // The partner key is part of the hashed string only; it never appears in the XML body.
            bufSignSrc.Append("&key=" + key);
            //MD5计算签名                                        
            string sign = FormsAuthentication.HashPasswordForStoringInConfigFile(bufSignSrc.ToString(), "MD5").ToUpper();

            #endregion
            #region 拼接请求参数

            StringBuilder bufRequestParam = new StringBuilder();
            bufRequestParam.Append("<xml>");
            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                KeyValuePair<string, string> pair = kv;
                // The value is signed raw but sent escaped, e.g. "A&B" is signed as "A&B" and
                // written as "A&amp;B".
                if (String.IsNullOrEmpty(pair.Value))
                { }
                else
                    bufRequestParam.Append("<" + pair.Key + ">" + System.Security.SecurityElement.Escape(pair.Value) + "</" + pair.Key + ">");
            }

            // The signature element goes last and is not itself part of the signed string.
            bufRequestParam.Append("<sign>" + sign + "</sign>");
            bufRequestParam.Append("</xml>");

            #endregion

            return bufRequestParam.ToString();
        }
    }
}
