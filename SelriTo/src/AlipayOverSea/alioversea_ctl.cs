/*
 * Connects a point-of-sale order flow to the overseas Alipay acquiring gateway for barcode
 * payment, order query, refund, refund query and reversal, and sends a wallet top-up call as JSON.
 * Each gateway method reads merchant credentials through common.common.get_payinfo and checks the
 * request against stored order data with a common.Flow or common.common helper. It then fills a
 * SortedDictionary of request fields and passes them with the credentials to Submit.BuildRequest,
 * keeping the raw XML reply in ResHeader.ResObj before parsing it from the "alipay" root. Success
 * or failure is decided inline or by handing lambdas to a common.proxy helper that also receives
 * the result-building closure and a ref OrderResult. Failures are raised as exceptions after
 * ResHeader.ErrorCode is set; precreate and statement only reject with code 130.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Corelib;
using System.Data;
using System.Xml;
using System.Security.Cryptography;
using System.Web;
using System.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelriTo.AlipayOverSea
{
    /// <summary>
    /// 支付宝海外版控制类
    /// </summary>
    public class alioversea_ctl : common.Ictl, common.Itopup
    {
        #region 参数定义

        /// <summary>
        /// Static credentials read from application settings once, when the type initializes;
        /// get_payinfo below returns key and partner when the header's AccountMode is "0".
        /// </summary>
        public static string partner = ConfigurationSettings.AppSettings["partner_oversea"];

        public static string key = ConfigurationSettings.AppSettings["key_oversea"];

        /// <summary>
        /// A local variable of the same name in createandpay hides this field, so that method uses
        /// the per-merchant mcc from payinfo rather than this setting.
        /// </summary>
        public static string mcc =  ConfigurationSettings.AppSettings["mcc_oversea"];

        public static string AGENT_ID = ConfigurationSettings.AppSettings["AGENT_ID"];
        #endregion

        #region 预下单
        /// <summary>
        /// 预下单
        /// </summary>
        public precreate_result precreate(Corelib.DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            //ErrCode 处理
            ResHeader.ErrorCode = "130"; throw new Exception("该支付方式暂不支持该功能");
        }
        #endregion

        #region 交易下单并交易支付

        /// <summary>
        /// 订单交易段调用入口
        /// </summary>
        /// <param name="ds">DAL控制时传入外部数据访问对象</param>
        /// <param name="seq">本地产生的订单号</param>
        /// <param name="Request">业务请求对象</param>
        /// <param name="ResHeader">业务请求响应对象定义</param>
        /// <returns>订单响应模型</returns>
        public OrderResult createandpay(Corelib.DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // The mcc value is read into a local and removed from payinfo, so it is not among the
            // values later handed to CandPcheck and BuildRequest.
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "partner_oversea", "key_oversea", "mcc_oversea" });
            string mcc = payinfo["mcc_oversea"];
            payinfo.Remove("mcc_oversea");
            // Currency comes only from ExtParam, so a null or empty ExtParam is rejected before
            // any validation or gateway call.
            if (String.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                throw new Exception("境外支付必须提供币种");
            }
            // JsonToObj may yield null; the currency is then written as an empty string both here
            // and in the request field further down.
            ExtParamJson objKZargs = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            // FEE_TYPE is added only for CandPcheck to see and is removed again right after the
            // check.
            payinfo.Add("FEE_TYPE", objKZargs == null ? "" : objKZargs.Currency);

            OrderResult OR = null;

            //参数验证
            common.Flow.CandPcheck(ds, payinfo, seq, Request, ref ResHeader);

            // Dropping FEE_TYPE here keeps it out of the payinfo that BuildRequest receives
            // together with the credentials.
            payinfo.Remove("FEE_TYPE");

            //生成请求数组
            SortedDictionary<string, string> dicREQ = new SortedDictionary<string, string>();
            dicREQ.Add("partner", payinfo["partner_oversea"]);
            dicREQ.Add("_input_charset", Config.Input_charset.ToLower());
            dicREQ.Add("service", "alipay.acquire.overseas.spot.pay");
            // The seller id is the same partner id as the "partner" field.
            dicREQ.Add("alipay_seller_id", payinfo["partner_oversea"]);
            dicREQ.Add("trans_name", Request.RequestParam.Subject);
            // The locally generated order number is sent as partner_trans_id; orderquery and
            // reverse later identify the payment by this value through RequestParam.OutID.
            dicREQ.Add("partner_trans_id", seq);
            // The converted amount is sent as trans_amount; the parsers in this class multiply
            // returned amounts by 100 to get the stored form, for example "12.34" becomes "1234".
            string totalfee = common.common.ConvertFee(Request.RequestParam.TotalFee); //金额转换
            dicREQ.Add("currency", objKZargs != null ? objKZargs.Currency : "");
            dicREQ.Add("trans_amount", totalfee);
            dicREQ.Add("trans_create_time", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            dicREQ.Add("biz_product", "OVERSEAS_MBARCODE_PAY");
            dicREQ.Add("identity_code_type", "barcode");
            dicREQ.Add("buyer_identity_code", Request.RequestParam.DynamicID);

            // extend_info is only sent when the merchant has an mcc configured; the store code
            // fills both out_shop_id and store_id, and the till id becomes terminal_id.
            if (!String.IsNullOrEmpty(mcc))
            {
                var extInfo = new
                {
                    out_shop_id = Request.Header.StoreCode,
                    store_id = Request.Header.StoreCode,
                    mcc = mcc,
                    terminal_id = Request.Header.TillID,
                };
                dicREQ.Add("extend_info", common.common.ObjToJson(extInfo));
            }
            //生成请求地址及XMl解析
            ResHeader.ResObj = Submit.BuildRequest(dicREQ, payinfo, ref ResHeader);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ResHeader.ResObj);
            var root = doc.SelectSingleNode("alipay");

            // The lambdas are passed unevaluated and capture root, so a missing node only throws
            // if the proxy calls that lambda. The arguments are: the transport check on
            // is_success, the business check on result_code, the pending codes UNKNOW and
            // WAIT_BUYER_PAY together with orderquery for the proxy to use, the closure that
            // builds OR, and two message builders for business and transport errors.
            common.proxy.createandpay_proxy(() => root.SelectSingleNode("is_success").InnerText == "T", () => root.SelectSingleNode("response/alipay/result_code").InnerText == "SUCCESS", new string[] { "UNKNOW", "WAIT_BUYER_PAY" }, () => root.SelectSingleNode("response/alipay/result_code").InnerText, orderquery, () =>
            {
                // Status "30" is the value every success result in this class carries; ExtResult
                // falls back to an empty string when payment_inst is absent from the reply.
                OR = new OrderResult()
                {
                    OutID = root.SelectSingleNode("response/alipay/partner_trans_id").InnerText,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = root.SelectSingleNode("response/alipay/alipay_trans_id").InnerText,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                    BuyerID = root.SelectSingleNode("response/alipay/alipay_buyer_login_id").InnerText,
                    TXdate = Request.Header.TXDate,
                    TXType = "SA",
                    ExtResult = root.SelectSingleNode("response/alipay/payment_inst") == null ? "" : root.SelectSingleNode("response/alipay/payment_inst").InnerText
                };
            }, ref OR, ref ResHeader, ds, Request, seq, () => root.SelectSingleNode("response/alipay/result_code").InnerText + " " + root.SelectSingleNode("response/alipay/error").InnerText, () => root.SelectSingleNode("error").InnerText, null);

            // OR is still null unless the proxy ran the success closure.
            return OR;
        }
        #endregion

        #region 订单查询

        /// <summary>
        /// 交易查询段调用入口
        /// </summary>
        /// <param name="ds">DAL控制时传入外部数据访问对象</param>
        /// <param name="Request">业务请求对象</param>
        /// <param name="ResHeader">业务请求响应对象定义</param>
        /// <returns>订单响应模型</returns>
        public OrderResult orderquery(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Only partner and key are needed here; no currency or mcc is read for a query.
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "partner_oversea", "key_oversea" });
            OrderResult OR = null;
            //数据校验并获取数据库原始数据
            common.common.orderquerysql(ds, ref Request, ref ResHeader);

            SortedDictionary<string, string> dicREQ = new SortedDictionary<string, string>();
            dicREQ.Add("partner", payinfo["partner_oversea"]);
            dicREQ.Add("_input_charset", Config.Input_charset.ToLower());
            dicREQ.Add("service", "alipay.acquire.overseas.query");
            // Both identifiers are sent: the local order number and the gateway's transaction
            // number.
            dicREQ.Add("partner_trans_id", Request.RequestParam.OutID);
            dicREQ.Add("alipay_trans_id", Request.RequestParam.TradeNO);

            //生成请求地址及XMl解析
            ResHeader.ResObj = Submit.BuildRequest(dicREQ, payinfo, ref ResHeader);
            XmlDocument doc = new XmlDocument();
            // The try covers parsing and every deliberate throw below, so all of them are
            // rewrapped with the prefix in the catch.
            try
            {
                doc.LoadXml(ResHeader.ResObj);
                var root = doc.SelectSingleNode("alipay");


                if (root.SelectSingleNode("is_success").InnerText == "T")//成功获取结果
                {
                    var node = root.SelectSingleNode("response/alipay");
                    // A reply without alipay_trans_status is treated as a business error; its
                    // message uses detail_error_des when present, otherwise result_code.
                    if (node.SelectSingleNode("alipay_trans_status") != null)
                    {
                        string tradestatus = node.SelectSingleNode("alipay_trans_status").InnerText;
                        if (tradestatus == "TRADE_SUCCESS")
                        {
                            // trans_amount is a decimal string scaled to integer cents: "12.34"
                            // gives 1234, and Convert.ToInt32 rounds halves to even, so "12.345"
                            // gives 1234. TotalFee and ActualFee get the same value and CouponFee
                            // is "0".
                            OR = new OrderResult()
                            {
                                OutID = node.SelectSingleNode("partner_trans_id").InnerText,
                                Status = "30",
                                TotalFee = System.Convert.ToInt32(System.Convert.ToDecimal(node.SelectSingleNode("trans_amount").InnerText) * 100).ToString(),
                                ActualFee = System.Convert.ToInt32(System.Convert.ToDecimal(node.SelectSingleNode("trans_amount").InnerText) * 100).ToString(),
                                CouponFee = "0",
                                TradeNO = node.SelectSingleNode("alipay_trans_id").InnerText,
                                BuyerID = node.SelectSingleNode("alipay_buyer_login_id").InnerText,
                                RefundOutID = "",
                                RefundTradeNO = "",
                                ExtResult = root.SelectSingleNode("payment_inst") == null ? "" : root.SelectSingleNode("payment_inst").InnerText
                            };
                            // The returned currency is passed to OQcheck under the same FEE_TYPE
                            // key that createandpay used for CandPcheck.
                            ExtValue ev = new ExtValue();
                            ev.Add("FEE_TYPE", node.SelectSingleNode("currency").InnerText);
                            common.Flow.OQcheck(ds, Request, ref OR, ref ResHeader, ev);
                        }
                        else
                        {
                            // Alert carries the raw gateway status; WAIT_BUYER_PAY gets code 666
                            // and every other non-success status gets 401.
                            ResHeader.Alert = tradestatus;
                            if (tradestatus == "WAIT_BUYER_PAY")
                            {
                                ResHeader.ErrorCode = "666";
                            }
                            else
                            {
                                ResHeader.ErrorCode = "401";
                            }

                            throw new Exception("交易状态未成功:" + tradestatus);

                        }
                    }
                    else
                    {
                        ResHeader.ErrorCode = "402";
                        throw new Exception("支付宝调用时异常:" + (node.SelectSingleNode("detail_error_des") == null ? node.SelectSingleNode("result_code").InnerText : node.SelectSingleNode("detail_error_des").InnerText));
                    }

                }
                else
                {
                    ResHeader.ErrorCode = "402";
                    throw new Exception("支付宝调用时异常:" + root.SelectSingleNode("error").InnerText);

                }
            }
            catch (Exception ex)
            {
                // A code still at "100" becomes "403", while codes set inside the try survive. For
                // example, WAIT_BUYER_PAY keeps 666, and a LoadXml failure with the code at 100
                // ends as 403.
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? "403" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + ex.Message);
            }



            // Reached only on the TRADE_SUCCESS path; every other path throws.
            return OR;

        }

        /// <summary>
        /// 订单退款段调用入口
        /// </summary>
        /// <param name="ds">DAL控制时传入外部数据访问对象</param>
        /// <param name="seq">本地产生的订单号</param>
        /// <param name="Request">业务请求对象</param>
        /// <param name="ResHeader">业务请求响应对象定义</param>
        /// <returns>订单响应模型</returns>
        public OrderResult refund(Corelib.DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            // The refund path requires the currency in ExtParam just as payment does.
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "partner_oversea", "key_oversea" });

            if (String.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                throw new Exception("境外退款必须提供币种");
            }
            ExtParamJson objKZargs = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);

            OrderResult OR = null;

            //参数验证,DataTable中为原始数据
            DataTable dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);


            SortedDictionary<string, string> dicREQ = new SortedDictionary<string, string>();
            dicREQ.Add("partner", payinfo["partner_oversea"]);
            dicREQ.Add("_input_charset", Config.Input_charset.ToLower());
            dicREQ.Add("service", "alipay.acquire.overseas.spot.refund");
            // The refund names the original payment's order number, while this refund's own seq
            // goes into partner_refund_id.
            dicREQ.Add("partner_trans_id", dt.Rows[0]["out_trade_no"].ToString());
            string totalfee = common.common.ConvertFee(Request.RequestParam.RefundAmount); //金额转换
            dicREQ.Add("currency", objKZargs != null ? objKZargs.Currency : "");
            dicREQ.Add("refund_amount", totalfee);
            dicREQ.Add("partner_refund_id", seq);
            // is_sync is sent as "Y" on this request.
            dicREQ.Add("is_sync", "Y");
            //生成请求地址及XMl解析
            ResHeader.ResObj = Submit.BuildRequest(dicREQ, payinfo, ref ResHeader);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ResHeader.ResObj);
            XmlNode root = doc.SelectSingleNode("alipay");
            // Argument order: the is_success check, the result_code check, the closure that builds
            // OR, then the code and error-text builders the proxy uses for messages.
            common.proxy.refund_proxy(() => root.SelectSingleNode("is_success").InnerText == "T", () => root.SelectSingleNode("response/alipay/result_code").InnerText == "SUCCESS", () =>
            {
                // TotalFee is taken from the returned refund_amount scaled by 100, and both refund
                // identifiers are set to this refund's seq. TradeNO, TXdate and BuyerID come from
                // the stored payment row, not from the reply.
                OR = new OrderResult()
                {
                    TotalFee = System.Convert.ToInt32(System.Convert.ToDecimal(root.SelectSingleNode("response/alipay/refund_amount").InnerText) * 100).ToString(),
                    OutID = root.SelectSingleNode("response/alipay/partner_trans_id").InnerText,
                    TradeNO = dt.Rows[0]["trade_no"].ToString(),
                    TXdate = dt.Rows[0]["txdate"].ToString(),
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                    TXType = "SR",
                    Status = "30",
                    RefundOutID = seq,
                    RefundTradeNO = seq,
                    BuyerID = dt.Rows[0]["BUYER_LOGIN_ID"].ToString()
                };
            }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("response/alipay/result_code").InnerText, () => root.SelectSingleNode("error").InnerText, null);

            return OR;
        }

        /// <summary>
        /// Builds the same field set as refund, but takes the original row from RFQcheck and
        /// partner_refund_id from RequestParam.RefundOutID, so the refund is named by the caller's
        /// id rather than a new seq. The result uses that id for RefundOutID, RefundTradeNO and the
        /// official-date lookup, and the stored row for TradeNO, TXdate and BuyerID.
        /// </summary>
        public OrderResult refundquery(Corelib.DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "partner_oversea", "key_oversea" });

            if (String.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                throw new Exception("境外退款必须提供币种");
            }
            ExtParamJson objKZargs = common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);

            OrderResult OR = null;

            //参数验证,DataTable中为原始数据
            DataTable dt = common.Flow.RFQcheck(ds, Request, ref ResHeader);


            SortedDictionary<string, string> dicREQ = new SortedDictionary<string, string>();
            dicREQ.Add("partner", payinfo["partner_oversea"]);
            dicREQ.Add("_input_charset", Config.Input_charset.ToLower());
            dicREQ.Add("service", "alipay.acquire.overseas.spot.refund");
            dicREQ.Add("partner_trans_id", dt.Rows[0]["out_trade_no"].ToString());
            string totalfee = common.common.ConvertFee(Request.RequestParam.RefundAmount); //金额转换
            dicREQ.Add("currency", objKZargs != null ? objKZargs.Currency : "");
            dicREQ.Add("refund_amount", totalfee);
            dicREQ.Add("partner_refund_id", Request.RequestParam.RefundOutID);
            dicREQ.Add("is_sync", "Y");
            //生成请求地址及XMl解析
            ResHeader.ResObj = Submit.BuildRequest(dicREQ, payinfo, ref ResHeader);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ResHeader.ResObj);
            XmlNode root = doc.SelectSingleNode("alipay");
            // The third predicate is the constant true; dt is passed to the proxy along with the
            // closure, and a fixed failure text comes before the code and error builders.
            common.proxy.refundquery_proxy(() => root.SelectSingleNode("is_success").InnerText == "T", () => root.SelectSingleNode("response/alipay/result_code").InnerText == "SUCCESS", () => true, () =>
            {
                OR = new OrderResult()
                {
                    TotalFee = System.Convert.ToInt32(System.Convert.ToDecimal(root.SelectSingleNode("response/alipay/refund_amount").InnerText) * 100).ToString(),
                    OutID = root.SelectSingleNode("response/alipay/partner_trans_id").InnerText,
                    TradeNO = dt.Rows[0]["trade_no"].ToString(),
                    TXdate = dt.Rows[0]["txdate"].ToString(),
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", Request.RequestParam.RefundOutID),
                    TXType = "SR",
                    Status = "30",
                    RefundOutID = Request.RequestParam.RefundOutID,
                    RefundTradeNO = Request.RequestParam.RefundOutID,
                    BuyerID = dt.Rows[0]["BUYER_LOGIN_ID"].ToString()
                };
            }, ref OR, dt, ref ResHeader, ds, Request, () => "退款查询请求失败。", () => root.SelectSingleNode("response/alipay/result_code").InnerText, () => root.SelectSingleNode("error").InnerText);


            return OR;
        }

        #endregion

        #region 订单撤销
        /// <summary>
        /// 交易关闭段调用入口
        /// </summary>
        /// <param name="ds">DAL控制时传入外部数据访问对象</param>
        /// <param name="Request">业务请求对象</param>
        /// <param name="ResHeader">业务请求响应对象定义</param>
        public void reverse(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Reversal needs only partner and key; the order is named solely by partner_trans_id.
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "partner_oversea", "key_oversea" });
            OrderResult OR = null;
            //数据校验并获取数据库原始数据
            common.common.orderquerysql(ds, ref Request, ref ResHeader);

            SortedDictionary<string, string> dicREQ = new SortedDictionary<string, string>();
            dicREQ.Add("partner", payinfo["partner_oversea"]);
            dicREQ.Add("_input_charset", Config.Input_charset.ToLower());
            dicREQ.Add("service", "alipay.acquire.overseas.spot.reverse");
            dicREQ.Add("partner_trans_id", Request.RequestParam.OutID);


            //生成请求地址及XMl解析
            ResHeader.ResObj = Submit.BuildRequest(dicREQ, payinfo, ref ResHeader);
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(ResHeader.ResObj);
                var root = doc.SelectSingleNode("alipay");


                if (root.SelectSingleNode("is_success").InnerText == "T")//成功获取结果
                {
                    var node = root.SelectSingleNode("response/alipay");
                    // On SUCCESS the stored SA record for OutID is set to status "70" and
                    // ErrorCode to "0"; nothing is returned.
                    if (node.SelectSingleNode("result_code").InnerText == "SUCCESS")
                    {
                        common.Flow.updatestatus(ds, Request.Header, "70", Request.RequestParam.OutID, "SA", "");
                        ResHeader.ErrorCode = "0";
                    }
                    else
                    {
                        ResHeader.ErrorCode = "401";
                        throw new Exception("支付宝订单处理异常:" + node.SelectSingleNode("detail_error_des").InnerText);
                    }

                }
                else
                {
                    ResHeader.ErrorCode = "402";
                    throw new Exception("支付宝返回异常:" + root.SelectSingleNode("error").InnerText);

                }
            }
            catch (Exception ex)
            {
                // Unlike orderquery, the catch overwrites any code with 403, so the 401 and 402
                // set above reach the caller as 403.
                ResHeader.ErrorCode = "403";
                throw new Exception("接口执行时异常:" + ex.Message);
            }

        }
        #endregion

        #region 对账
        /// <summary>
        /// 对账单获取调用入口
        /// </summary>
        /// <param name="ds">DAL控制时传入外部数据访问对象</param>
        /// <param name="Request">业务请求对象</param>
        /// <param name="ResHeader">业务请求响应对象定义</param>
        /// <returns>订单响应模型</returns>
        public string statement(Corelib.DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130"; throw new Exception("该支付方式暂不支持该功能");
        }
        #endregion

        #region 数据转换
        /// <summary>
        /// 获取支付状态
        /// </summary>
        public static string getpaystatus(string key)
        {
            // The table is rebuilt on each call. A known status returns its description, including
            // the leading space; an unknown one comes back unchanged, for example "FOO" returns
            // "FOO".
            Dictionary<string, string> _paystatus = new Dictionary<string, string>();
            _paystatus.Add("TRADE_NOT_ENABLE", " 创建淘宝订单失败(不能退款/能关闭，优惠券已处理，如果订单为该状态，建议商家撤销订单，重试下单)");
            _paystatus.Add("WAIT_BUYER_PAY", " 未付款(不能退款/能关闭) 等待买家付款；在该状态的订单，商家可以重试查询，买家可重试下单与支付");
            _paystatus.Add("TRADE_SUCCESS", " 交易成功(能退款/能关闭)");
            _paystatus.Add("TRADE_CLOSED", " 已经关闭(不能退款/不能关闭)");
            _paystatus.Add("TRADE_FINISH", " 交易完结(已经付过款，不能退款/不能关闭)");
            if (_paystatus.Keys.Contains(key))
            {
                return _paystatus[key];
            }
            else
            {
                return key;
            }
        }

        /// <summary>
        /// 获取接口的支付信息
        /// </summary>
        public static ali_payinfo get_payinfo(DataAccess ds, RequestHeader header, ali_payinfo order_payinfo = null)
        {
            // Account mode "0" uses the static app-settings credentials, and mode "1" reads the
            // first row matching the header's SellerID. An unknown mode, or mode "1" with no row,
            // throws instead of returning empty credentials.
            ali_payinfo ret = new ali_payinfo();
            if (header.AccountMode == "0")
            {
                ret.key = key;
                ret.partner = partner;
            }
            else if (header.AccountMode == "1")
            {
                // The SellerID is matched against the storecode column after being passed through
                // ds.parsetext.
                DataTable dt = ds.GetTable("select * from eb_seller_ali_oversea where storecode = " + ds.parsetext(header.SellerID));
                if (dt.Rows.Count > 0)
                {
                    ret.key = dt.Rows[0]["key"].ToString();
                    ret.partner = dt.Rows[0]["partner"].ToString();
                }
                else
                {
                    throw new Exception("租户所选对应支付方式帐号不存在！");
                }
            }
            else { throw new Exception("错误的帐号模式，模式不能为 0 和 1 以外的值"); }
            return ret;
        }


        #endregion

        #region 海外版新框架支付
        public string OnlinePay()
        {
            string rsaPrivateKey = "<RSA_PRIVATE_KEY>";
            rsaPrivateKey = Corelib.AESEncryption.AESDecrypt("");

            Dictionary<string, string> sPara = new Dictionary<string, string>();
            sPara.Add("_input_charset", "GBK");//GBK UTF-8
            sPara.Add("out_trade_no", "11223344558899877");//WIDout_trade_no 商户订单号  商户网站订单系统中唯一的订单号，必填
            sPara.Add("partner", "<PARTNER_ID>");//pid 合作伙伴身份	是	卖家分配的支付宝账户ID。
            sPara.Add("return_url", "http://172.31.2.7:2080");//ALIPAY_RETURN_URL
            sPara.Add("service", "create_forex_trade_wap");//service 接口名称	是
            sPara.Add("subject", "test");//WIDsubject 商品名称	是	非空，且不能包含<,>,&,'等影响xml的字符
            sPara.Add("total_fee", "1");//WIDtotal_fee 交易金额	是	该笔订单的资金总额，币种为人民币。取值范围为[0.01，100000000.00]，精确到小数点后两位。人民币账户必填
            string sign = Aop.Api.Util.AopUtils.SignAopRequest(sPara, rsaPrivateKey, "GBK", false, "RSA");
            sPara.Add("sign_type", "RSA");
            sPara.Add("sign", sign);
            var url = "https://openapi.alipaydev.com/gateway.do" + GetRequestUrlByDic(sPara);
            return url;
        }

        /// <summary>
        /// Joins the pairs as "?k1=v1&amp;k2=v2" in enumeration order, with the values concatenated
        /// as they are; an empty dictionary yields just "?". For example, {a:1, b:2} gives
        /// "?a=1&amp;b=2".
        /// </summary>
        public string GetRequestUrlByDic(Dictionary<string, string> param)
        {
            string s = "?";
            int i = 0;
            foreach (KeyValuePair<string, string> entry in param)
            {
                s += (i == 0 ? "" : "&") + entry.Key + "=" + entry.Value;
                i++;
            }
            return s;
        }

        /// <summary>
        /// Each child node's fund_channel code is mapped to a TB channel code and a display name,
        /// and any unlisted code becomes TB100. For example, fund_channel "10" with amount "5.00"
        /// becomes Channel TB12 with Fee "500", and PaymentCode keeps "10". The list is serialized
        /// to JSON as PaymentDetail.
        /// </summary>
        public static string GetPayChannel(XmlNode node)
        {
            List<PayChannel> _paychannels = new List<PayChannel>();
            foreach (XmlNode nodex in node.ChildNodes)
            {
                string _channel;
                string _channelname;
                if (nodex.SelectSingleNode("fund_channel").InnerText == "00")//支付宝红包
                {
                    _channel = "TB11";
                    _channelname = "支付宝红包";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "10")//支付宝余额
                {
                    _channel = "TB12";
                    _channelname = "支付宝余额";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "60")//支付宝预存卡
                {
                    _channel = "TB13";
                    _channelname = "支付宝预存卡";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "30")//积分
                {
                    _channel = "TB14";
                    _channelname = "积分";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "70")//信用支付
                {
                    _channel = "TB15";
                    _channelname = "信用支付";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "40")//折扣券
                {
                    _channel = "TB16";
                    _channelname = "折扣券";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "80")//预付卡
                {
                    _channel = "TB17";
                    _channelname = "预付卡";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "90")//消息信贷
                {
                    _channel = "TB18";
                    _channelname = "消息信贷";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "100")//支付宝理财专户
                {
                    _channel = "TB19";
                    _channelname = "支付宝理财专户";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "101")//商户店铺卡
                {
                    _channel = "TB20";
                    _channelname = "商户店铺卡";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "102")//商户优惠券
                {
                    _channel = "TB21";
                    _channelname = "商户优惠券";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "103")//白条
                {
                    _channel = "TB22";
                    _channelname = "白条";
                }
                else if (nodex.SelectSingleNode("fund_channel").InnerText == "104")//商户红包
                {
                    _channel = "TB23";
                    _channelname = "商户红包";
                }
                else
                {
                    _channel = "TB100";
                    _channelname = "未知优惠类型";
                }
                PayChannel channel = new PayChannel()
                {
                    Channel = _channel,
                    Fee = System.Convert.ToInt32(System.Convert.ToDecimal(nodex.SelectSingleNode("amount").InnerText) * 100).ToString(),
                    PaymentCode = nodex.SelectSingleNode("fund_channel").InnerText,
                    Name = _channelname
                };
                _paychannels.Add(channel);
            }
            ResultExtOBJ obj = new ResultExtOBJ() { PaymentDetail = _paychannels };
            return common.common.ObjToJson(obj);
        }

        /// <summary>
        /// 充值转账API
        /// </summary>
        public OrderResult topupcreate(Corelib.DataAccess ds, string seq, BaseRequest<TopupCreateParam> Request, ref ResponseHeader ResHeader)
        {
            // The top-up uses its own three credentials; the secret and the token are taken out of
            // payinfo, so the payinfo given to CandPcheck_Topup and to the proxy holds neither.
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "clientid_oversea", "clientsecret_oversea", "accesstoken_oversea" });
            string clientsecret = payinfo["clientsecret_oversea"];
            payinfo.Remove("clientsecret_oversea");
            string accesstoken = payinfo["accesstoken_oversea"];
            payinfo.Remove("accesstoken_oversea");

            OrderResult OR = null;
            //参数验证
            common.Flow.CandPcheck_Topup(ds, payinfo, seq, Request, ref ResHeader);

            // orgPid is filled from the access token and source from the client secret. The amount
            // is sent as given in TotalFee under the fixed currency "HKD", and the request time is
            // local time.
            dynamic PostObj = new
            {
                request = new
                {
                    requestContext = new
                    {
                        orgPid = accesstoken,
                        clientId = payinfo["clientid_oversea"],
                        source = clientsecret,
                        method = "alipay.intl.fund.topup.create",
                        terminalType = Request.Header.CRC,
                        requestTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        agentType = "",
                        version = "1.0.0",
                    },
                    request = new
                    {
                        seq_id = seq,
                        txnAmount = new
                        {
                            currency = "HKD",
                            value = Request.RequestParam.TotalFee
                        },
                        userReference = Request.RequestParam.UserID,
                        topupType = "CASH"
                    },
                },
                signature = "atOnZJzd567gnslLDaA7vJhLNuJPZ+dZRKRkxvxeWtWjbzbNCvSLR+ZDunufnoYqg7us2XxwI8RkqNUPAMlgNTs4NKKzec/mkT+SZFAlkOHFeYr7s2CI/RfLUapfUlUpkXBY+COo2gDWIWABg4CWfDhT2jOOL/QpIiFbcRdw3Q6cEJXc4jsF2OT49dv2kUuQzdRkXSnEpxixtf3R1Zy65ejvQAa4djGlG1FYRQGzFfXnlhvgcE9u6DgP8dj4oSDy/AFgwozc0ypdQ3d5DT+Y8t81xY7HAwVIBjW3PrvsYVFRFU7H5UJ/csixut8wemoZjjfj0XxJwPthHv6qnicXlQ==",
            };
            // The serialized request and the raw reply are both kept on ResHeader.
            ResHeader.PostObj = common.common.ObjToJson(PostObj);
            ResHeader.ResObj = common.common.webpost(ResHeader.PostObj, "http://isupergw.alipaydev.com/isupergw/alipay/intl/fund/topup/create.htm");
            // The reply is parsed as dynamic, so a missing member only fails when a lambda or the
            // closure touches it; a null parse fails the first predicate.
            dynamic res = common.common.JsonToObj<object>(ResHeader.ResObj);
            common.proxy.topupcreate_proxy(() => res != null, () => res.response.body.resultInfo.resultCode == "SUCCESS", () =>
            {
                // Unlike the XML paths, TotalFee is copied from payAmount.value as returned, with
                // no scaling by 100, and OutID is the local seq.
                OR = new OrderResult();
                //产生正常的应答报文时
                OR.TotalFee = res.response.body.payAmount.value;
                OR.OutID = seq;
                OR.TradeNO = res.response.body.fundOrderId;
                OR.TXdate = Request.Header.TXDate;
                OR.OfficialDate = common.common.get_ofldate_topup(ds, Request.Header, "SA", seq);
                OR.TXType = "SA";
                OR.Status = "30";
                OR.RefundOutID = "";
                OR.RefundTradeNO = "";
                OR.BuyerID = res.response.body.userReference;
            }, ref OR, ref ResHeader, ds, Request, seq, () => res.response.body.resultInfo.resultMsg, () => "接口调用异常", payinfo);

            // OR is still null unless the proxy ran the success closure.
            return OR;
        }
        #endregion
    }
}
