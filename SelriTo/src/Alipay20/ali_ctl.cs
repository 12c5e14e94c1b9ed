/*
 * Runs the Alipay open-platform trade calls for a payment gateway: QR precreate, barcode pay,
 * order query, refund, refund query, cancel and bill download. Every trade method follows one
 * sequence: load per-store parameters with get_payinfo, switch to the partner app id and decrypted
 * partner key when isundertt_ali is "1", build a DefaultAopClient with keys resolved by GetALIKey,
 * run a local pre-check, serialize the business fields to JSON, execute, copy the response body
 * and posted JSON into ResHeader, then pass delegates to a proxy helper that builds the result.
 * The static fields are read from app settings once and shared by every call. statement downloads
 * and unzips the bill archive under the site's sftp folder and maps each CSV row to a statement
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using Corelib;
using SelriTo.common;
using Aop.Api;
using Aop.Api.Request;
using Aop.Api.Response;
using System.Configuration;
using System.Web;
using System.Net;
using Aop.Api.Domain;


namespace SelriTo.Alipay20
{
    /// <summary>
    /// Implements Ictl for Alipay; it holds no instance state, so every method depends only on its
    /// arguments, the static configuration and the current HttpContext.
    /// </summary>
    public class ali_ctl : Ictl
    {

        #region 变量

        /// <summary>
        /// 支付宝的网关地址
        /// 沙箱测试https://openapi.alipaydev.com/gateway.do 
        /// 正式环境https://openapi.alipay.com/gateway.do 
        /// </summary>
        public static string serverUrl = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["alipay20_gateway"]) ? "https://openapi.alipay.com/gateway.do" : ConfigurationSettings.AppSettings["alipay20_gateway"];

        /// <summary>
        /// 支付宝的公钥，已在平台设置
        /// </summary>
        public static string alipay_public_key = System.Configuration.ConfigurationSettings.AppSettings["alipay_public_key"];

        /// <summary>
        /// 平台公钥和平台密钥存放的文件夹
        /// </summary>
        public static string hostpath = "";

        /// <summary>
        /// 支付宝科传合作伙伴ID，该值由支付宝与科传合作时提供，与开发环境pid一致
        /// </summary>
        public static string AGENT_ID = "YOUR_SERVICE_PROVIDER_PID";

        /// <summary>
        ///  科传合作伙伴Appid
        /// </summary>
        public static string tt_appid_ali = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["tt_appid_ali"]) ? "test" : ConfigurationSettings.AppSettings["tt_appid_ali"];

        /// <summary>
        /// 科传合作伙伴密钥（建议存加密的值）
        /// </summary>
        public static string tt_merchant_private_key = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["tt_merchant_private_key"]) ? "test" : ConfigurationSettings.AppSettings["tt_merchant_private_key"];

        /// <summary>
        /// 是否系统级别合作伙伴
        /// </summary>
        public static string isundertt_ali = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["isundertt_ali"]) ? "0" : ConfigurationSettings.AppSettings["isundertt_ali"];

        /// <summary>
        /// 是否口碑商户
        /// </summary>
        public static string ali_iskoubei = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["ali_iskoubei"]) ? "0" : ConfigurationSettings.AppSettings["ali_iskoubei"];

        #endregion

        #region 公共扫码预下单

        /// <summary>
        /// Creates a merchant-shown QR order for seq. The result is non-null only if
        /// precreate_proxy invokes the builder delegate; otherwise null is returned and the outcome
        /// is reported through ResHeader.
        /// </summary>
        public precreate_result precreate(Corelib.DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            //获取交易参数
            ExtValue piev = common.common.get_payinfo(ds, Request.Header, new string[] { "appid_ali", "merchant_private_key", "ali_shopid", "ali_token", "isundertt_ali", "ali_iskoubei" });

            // A value stored in the payment info overrides the config default, and it is held
            // in a local for this call only.
            string isundertt_ali = piev.Keys.Contains("isundertt_ali") ? piev["isundertt_ali"] : ali_ctl.isundertt_ali;
            // When this flag is "1", store_id is added to the business content further down.
            string ali_iskoubei = piev.Keys.Contains("ali_iskoubei") ? piev["ali_iskoubei"] : ali_ctl.ali_iskoubei;

            #region 科传子商户模式

            // In partner sub-merchant mode, the merchant's own app id and key are replaced by the
            // partner's decrypted values, and the merchant's auth token becomes mandatory. The
            // check runs before any network call. Outside this mode an empty token is passed to
            // Execute unchanged.
            if (isundertt_ali == "1")
            {
                piev["appid_ali"] = AESEncryption.AESDecrypt(tt_appid_ali);

                piev["merchant_private_key"] = AESEncryption.AESDecrypt(tt_merchant_private_key);

                if (string.IsNullOrEmpty(piev["ali_token"]))
                {
                    throw new Exception("科传子商户模式下，授权TOKEN不能为空");
                }

            }
            #endregion

            // The client must be built after the mode switch so that it signs with whichever app
            // id and key were chosen. GetALIKey accepts either a key file name under the site root
            // or the key text itself.
            IAopClient client = new DefaultAopClient(serverUrl, piev["appid_ali"], GetALIKey(piev["merchant_private_key"]), "json", "1.0", "RSA", GetALIKey(alipay_public_key));
            //piev["ali_token"]无token传空字符串""

            piev.Remove("merchant_private_key");
            // The key and both flags are dropped only after the client holds them, so the piev
            // later handed to precreate_proxy no longer carries the private key or the mode flags.
            piev.Remove("isundertt_ali");
            piev.Remove("ali_iskoubei");

            // Assigned only inside the success builder below, so it remains null on every failure
            // path the proxy takes.
            precreate_result PR = null;

            //不用签名验证 直接业务检查
            SelriTo.common.Flow.checkcrc(ds, Request.Header, ref ResHeader);
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 

            #region 收银PFB发起人扫被扫(商家出码)
            //接口文档 https://docs.open.alipay.com/api_1/alipay.trade.precreate
            AlipayTradePrecreateRequest precreaterequest = new AlipayTradePrecreateRequest();

            //取扩展参数

            ExtParamJson extp = null;
            // ExtParam is optional. When it is empty, extp stays null and no instalment fields are
            // sent.
            if (!string.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                extp = SelriTo.common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            }


            // Becomes the nested extend_params object. It always carries the service-provider id,
            // even when no instalment data is present.
            Dictionary<string, object> ext1 = new Dictionary<string, object>();

            //添加科传的标识
            ext1.Add("sys_service_provider_id", AGENT_ID);

            //添加自定义花呗分期标识
            if (extp != null)
            {
                // Both instalment fields are added whenever ExtParam was parsed, even if the
                // parsed values themselves are empty.
                ext1.Add("hb_fq_num", extp.hb_fq_num);
                ext1.Add("hb_fq_seller_percent", extp.hb_fq_seller_percent);
            }

            // The keys here are the trade API field names. ObjToJson turns the dictionary into the
            // BizContent JSON object.
            Dictionary<string, object> biz = new Dictionary<string, object>();
            // The local sequence number is sent as out_trade_no. The builder reads it back as
            // OutID, and later queries and cancels match on it.
            biz.Add("out_trade_no", seq);
            // Converted by ConvertFee for total_amount. Results elsewhere turn Alipay amounts back
            // into integers by multiplying by 100.
            biz.Add("total_amount", SelriTo.common.common.ConvertFee(Request.RequestParam.TotalFee));
            // Prefixing the store code keeps the shop visible in the payer's bill, e.g.
            // BSStoreCode "S01" and Subject "Coffee" give "S01|Coffee".
            biz.Add("subject", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject);
            biz.Add("operator_id", Request.Header.CashierNO);
            // store_id is sent only for merchants flagged with "1"; any other value omits the key.
            if (ali_iskoubei == "1")
            {
                biz.Add("store_id", Request.Header.StoreCode);
            }
            // Combines store code and till, e.g. "S01" and "T3" give "S01|T3".
            biz.Add("terminal_id", Request.Header.BSStoreCode + "|" + Request.Header.TillID);

            // Sent only when a shop id is configured; an empty value omits the key entirely.
            if (!string.IsNullOrEmpty(piev["ali_shopid"]))
            {
                biz.Add("alipay_store_id", piev["ali_shopid"]);
            }

            biz.Add("extend_params", ext1);

            // Must be assigned after every key is added, because serialization captures the
            // dictionary at this moment.
            precreaterequest.BizContent = SelriTo.common.common.ObjToJson(biz);

            // The second argument is left empty and the merchant's app auth token from piev goes
            // in the third slot.
            AlipayTradePrecreateResponse payResponse = client.Execute(precreaterequest, "", piev["ali_token"]);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            ResHeader.ResObj = payResponse.Body;
            // The raw response and the posted JSON are stored on the header before the proxy
            // decides success or failure.
            ResHeader.PostObj = precreaterequest.BizContent;

            #region 调用服务端执行函数

            //调用服务端执行函数
            SelriTo.common.proxy.precreate_proxy(delegate { return (payResponse != null); },
                delegate { return (payResponse.Code == "10000"); },
                () =>
                {

                    // The same QR string fills both PicUrl and QRCode, and OutID echoes the
                    // out_trade_no that was sent.
                    PR = new precreate_result()
                    {
                        OutID = payResponse.OutTradeNo,
                        PicUrl = payResponse.QrCode,
                        QRCode = payResponse.QrCode
                    };
                },
                ref ResHeader, ds, Request, piev, seq,
                () => payResponse.Msg,
                () => "支付宝无返回信息");

            #endregion

            #endregion
            // Null whenever the builder delegate was not run.
            return PR;
        }


        #endregion

        #region 公共条码支付

        /// <summary>
        /// 条码收款
        /// </summary>
        /// <param name="Request"></param>
        /// <param name="ResHeader"></param>
        /// <returns></returns>
        public OrderResult createandpay(Corelib.DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {

            // Unlike precreate, ExtParam is parsed before credentials are resolved. The parameter
            // set requested is the same.
            ExtValue piev = common.common.get_payinfo(ds, Request.Header, new string[] { "appid_ali", "merchant_private_key", "ali_shopid", "ali_token", "isundertt_ali", "ali_iskoubei" });

            //取扩展参数

            ExtParamJson extp = null;
            if (!string.IsNullOrEmpty(Request.RequestParam.ExtParam))
            {
                extp = SelriTo.common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            }

            // Same precedence as in precreate: the stored payment info wins over the config
            // default.
            string isundertt_ali = piev.Keys.Contains("isundertt_ali") ? piev["isundertt_ali"] : ali_ctl.isundertt_ali;
            string ali_iskoubei = piev.Keys.Contains("ali_iskoubei") ? piev["ali_iskoubei"] : ali_ctl.ali_iskoubei;

            #region 科传子商户模式

            // Partner mode again requires a non-empty token before any client is built.
            if (isundertt_ali == "1")
            {
                piev["appid_ali"] = AESEncryption.AESDecrypt(tt_appid_ali);
                piev["merchant_private_key"] = AESEncryption.AESDecrypt(tt_merchant_private_key);

                if (string.IsNullOrEmpty(piev["ali_token"]))
                {
                    throw new Exception("科传子商户模式下，授权TOKEN不能为空");
                }
            }

            #endregion

            // Built from the credentials that survive the mode switch above.
            IAopClient client = new DefaultAopClient(serverUrl, piev["appid_ali"], GetALIKey(piev["merchant_private_key"]), "json", "1.0", "RSA", GetALIKey(alipay_public_key));

            // Removed before piev is passed to CandPcheck, so that check never sees the key or the
            // flags.
            piev.Remove("merchant_private_key");
            piev.Remove("isundertt_ali");
            piev.Remove("ali_iskoubei");

            // Stays null unless createandpay_proxy invokes the builder.
            OrderResult OR = null;
            // The local pre-check runs before the network request. Anything it throws aborts the
            // payment without contacting Alipay.
            SelriTo.common.Flow.CandPcheck(ds, piev, seq, Request, ref ResHeader);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 

            #region 收银PFB发起人扫被扫(商家出码)
            //接口文档 https://docs.open.alipay.com/api_1/alipay.trade.pay
            AlipayTradePayRequest request = new AlipayTradePayRequest();


            // Same extend_params layout as in precreate: the service-provider id plus optional
            // instalment fields.
            Dictionary<string, object> ext = new Dictionary<string, object>();

            //添加科传的标识
            ext.Add("sys_service_provider_id", AGENT_ID);

            //添加自定义花呗分期标识
            if (extp != null)
            {
                ext.Add("hb_fq_num", extp.hb_fq_num);
                ext.Add("hb_fq_seller_percent", extp.hb_fq_seller_percent);
            }

            Dictionary<string, object> biz = new Dictionary<string, object>();
            biz.Add("out_trade_no", seq);
            // Barcode scene. auth_code carries the buyer's dynamic code read by the cashier's
            // scanner.
            biz.Add("scene", "bar_code");
            biz.Add("auth_code", Request.RequestParam.DynamicID);
            biz.Add("total_amount", SelriTo.common.common.ConvertFee(Request.RequestParam.TotalFee));
            biz.Add("subject", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject);
            biz.Add("operator_id", Request.Header.CashierNO);
            if (ali_iskoubei == "1")
            {
                biz.Add("store_id", Request.Header.StoreCode);
            }
            biz.Add("terminal_id", Request.Header.BSStoreCode + "|" + Request.Header.TillID);

            if (!string.IsNullOrEmpty(piev["ali_shopid"]))
            {
                biz.Add("alipay_store_id", piev["ali_shopid"]);
            }

            biz.Add("extend_params", ext);

            request.BizContent = SelriTo.common.common.ObjToJson(biz);

            // Executed with the app auth token in the third argument, as in every other operation
            // here.
            AlipayTradePayResponse payResponse = client.Execute(request, "", piev["ali_token"]);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            ResHeader.ResObj = payResponse.Body;
            // After this, createandpay_proxy receives the non-null and "10000" checks, the pending
            // values "10003" and "WAIT_BUYER_PAY", a getter for the response code, and orderquery
            // as a method group for follow-up queries.
            ResHeader.PostObj = request.BizContent;


            //调用服务端执行函数
            common.proxy.createandpay_proxy(delegate { return (payResponse != null); },
                delegate { return (payResponse.Code == "10000"); }, new string[] { "10003", "WAIT_BUYER_PAY" },
                ()=>payResponse.Code,        
                  orderquery,
                () =>
                {
                    // Success result with status "30". TotalAmount comes back as a decimal string,
                    // so "12.34" becomes 1234. OfficialDate is looked up for the SA record of seq,
                    // and ExtResult lists the fund channels.
                    OR = new OrderResult()
                    {
                        OutID = payResponse.OutTradeNo,
                        Status = "30",
                        TotalFee = Convert.ToInt32(Convert.ToDecimal(payResponse.TotalAmount) * 100).ToString(),
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = payResponse.TradeNo,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = string.IsNullOrEmpty(payResponse.BuyerUserId) ? "" : payResponse.BuyerUserId,
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = GetPayChannel(payResponse.FundBillList)
                    };

                },
                ref OR, ref ResHeader, ds, Request, seq,
                () => payResponse.Msg,
                () => "支付宝无返回信息", null);

            #endregion
            // Null unless the success builder ran.
            return OR;

        }

        #endregion

        #region 公共订单查询

        /// <summary>
        /// 支付宝订单查询（支付宝商户条码支付发起后轮询接口，间隔5s，时长30s。支付后请求 https://docs.open.alipay.com/api_1/alipay.trade.query 确认交易时间）
        /// </summary>
        /// <param name="Request"></param>
        /// <param name="ResHeader"></param>
        /// <returns></returns>
        public OrderResult orderquery(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {

            //获取交易参数
            ExtValue piev = common.common.get_payinfo(ds, Request.Header, new string[] { "appid_ali", "merchant_private_key", "ali_token", "isundertt_ali" });

            // Partner-mode flag only; the koubei flag is not needed for queries.
            string isundertt_ali = piev.Keys.Contains("isundertt_ali") ? piev["isundertt_ali"] : ali_ctl.isundertt_ali;

            #region 科传子商户模式

            // Same sub-merchant switch as in the payment methods, including the mandatory token.
            if (isundertt_ali == "1")
            {
                piev["appid_ali"] = AESEncryption.AESDecrypt(tt_appid_ali);

                piev["merchant_private_key"] = AESEncryption.AESDecrypt(tt_merchant_private_key);

                if (string.IsNullOrEmpty(piev["ali_token"]))
                {
                    throw new Exception("科传子商户模式下，授权TOKEN不能为空");
                }
            }

            #endregion

            // The client uses the credentials resolved above.
            IAopClient client = new DefaultAopClient(serverUrl, piev["appid_ali"], GetALIKey(piev["merchant_private_key"]), "json", "1.0", "RSA", GetALIKey(alipay_public_key));

            // The key and flag are dropped before piev goes any further.
            piev.Remove("merchant_private_key");
            piev.Remove("isundertt_ali");

            // Filled only by the builder when the trade status is TRADE_SUCCESS.
            OrderResult OR = null;
            // Request is passed by ref and this runs before p1 reads OutID and TradeNO, so any
            // identifiers it sets are the ones sent.
            SelriTo.common.common.orderquerysql(ds, ref Request, ref ResHeader);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 


            AlipayTradeQueryRequest request = new AlipayTradeQueryRequest();

            // Both identifiers are sent. Either one may identify the trade, and a null value is
            // serialized however ObjToJson handles nulls.
            dynamic p1 = new
            {
                out_trade_no = Request.RequestParam.OutID,
                trade_no = Request.RequestParam.TradeNO
            };

            // The anonymous object is serialized into the BizContent JSON.
            request.BizContent = SelriTo.common.common.ObjToJson(p1);

            // The third argument carries the merchant app auth token.
            AlipayTradeQueryResponse payResponse = client.Execute(request, "", piev["ali_token"]);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            ResHeader.ResObj = payResponse.Body;
            // orderquery_proxy then gets three predicates: non-null response, code "10000" and
            // status TRADE_SUCCESS. It also receives the status getter and "WAIT_BUYER_PAY" as the
            // pending status.
            ResHeader.PostObj = request.BizContent;

            //调用服务端执行函数

            common.proxy.orderquery_proxy(delegate { return (payResponse != null); },
                delegate { return (payResponse.Code == "10000"); },
                delegate { return (payResponse.TradeStatus == "TRADE_SUCCESS"); },
                () =>
                {
                    // The amount conversion matches createandpay, e.g. "5.00" becomes 500. No
                    // OfficialDate or TXType is set here.
                    OR = new OrderResult()
                    {
                        OutID = payResponse.OutTradeNo,
                        Status = "30",
                        TotalFee = Convert.ToInt32(Convert.ToDecimal(payResponse.TotalAmount) * 100).ToString(),
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = payResponse.TradeNo,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        BuyerID = string.IsNullOrEmpty(payResponse.BuyerUserId) ? "" : payResponse.BuyerUserId,
                        ExtResult = GetPayChannel(payResponse.FundBillList)
                    };
                    //获取那边的交易时间 yyyyMMddHHmmss
                    System.Web.HttpContext.Current.Items.Add("query_org_date", payResponse.SendPayDate);

                },
                ref OR, ref ResHeader, ds, Request, () => payResponse.TradeStatus, () => "", () => "支付宝无返回信息", null, "WAIT_BUYER_PAY");

            // Null unless the trade reached TRADE_SUCCESS and the builder ran.
            return OR;

        }

        #endregion

        #region 公共退款

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="Request"></param>
        /// <param name="ResHeader"></param>
        /// <returns></returns>
        public OrderResult refund(Corelib.DataAccess ds,string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {

            //获取交易参数
            ExtValue piev = common.common.get_payinfo(ds, Request.Header, new string[] { "appid_ali", "merchant_private_key", "ali_token", "isundertt_ali" });
            // Only the partner-mode flag matters for refunds.
            string isundertt_ali = piev.Keys.Contains("isundertt_ali") ? piev["isundertt_ali"] : ali_ctl.isundertt_ali;

            #region 科传子商户模式

            // The sub-merchant switch requires the auth token, as elsewhere.
            if (isundertt_ali == "1")
            {
                piev["appid_ali"] = AESEncryption.AESDecrypt(tt_appid_ali);

                piev["merchant_private_key"] = AESEncryption.AESDecrypt(tt_merchant_private_key);

                if (string.IsNullOrEmpty(piev["ali_token"]))
                {
                    throw new Exception("科传子商户模式下，授权TOKEN不能为空");
                }

            }

            #endregion

            // The client uses the credentials resolved above.
            IAopClient client = new DefaultAopClient(serverUrl, piev["appid_ali"], GetALIKey(piev["merchant_private_key"]), "json", "1.0", "RSA", GetALIKey(alipay_public_key));


            // The key and flag are removed before RFcheck receives piev.
            piev.Remove("merchant_private_key");
            piev.Remove("isundertt_ali");

            // Assigned only by the refund builder.
            OrderResult OR = null;
            // RFcheck returns the original sale. Row 0 supplies trade_no and txdate below, so it
            // must contain at least one row when no exception is thrown.
            DataTable dt = SelriTo.common.Flow.RFcheck(ds, seq, Request, ref ResHeader, piev);

            #region

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 

            AlipayTradeRefundRequest request = new AlipayTradeRefundRequest();

            // Refunds reference the Alipay trade_no of the stored sale. seq is sent as
            // out_request_no, so each refund request is distinct and a refund query can later
            // match on it.
            dynamic p1 = new
            {
                trade_no = dt.Rows[0]["trade_no"].ToString(),
                refund_amount = SelriTo.common.common.ConvertFee(Request.RequestParam.RefundAmount),
                out_request_no = seq,
                refund_reason = "O2O退款",
                operator_id = Request.Header.BSStoreCode + "|" + Request.Header.TillID
            };

            // The refund fields are serialized into BizContent.
            request.BizContent = SelriTo.common.common.ObjToJson(p1);

            // The call carries the app auth token.
            AlipayTradeRefundResponse payResponse = client.Execute(request, "", piev["ali_token"]);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            ResHeader.ResObj = payResponse.Body;
            // The proxy then gets the non-null and "10000" checks, the builder and message
            // providers.
            ResHeader.PostObj = request.BizContent;

            //调用服务端执行函数

            common.proxy.refund_proxy(delegate { return (payResponse != null); },
                delegate { return (payResponse.Code == "10000"); },
                () =>
                {
                    // TotalFee echoes the requested refund amount rather than a value from the
                    // response. TXdate comes from the original sale row, and both refund ids are
                    // set to seq.
                    OR = new OrderResult()
                    {
                        TotalFee = Request.RequestParam.RefundAmount,
                        OutID = payResponse.OutTradeNo,
                        TradeNO = payResponse.TradeNo,
                        TXdate = dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = seq,
                        BuyerID = string.IsNullOrEmpty(payResponse.BuyerUserId) ? "" : payResponse.BuyerUserId,
                    };
                },
                ref OR, ref ResHeader, ds, Request, () => payResponse.Msg, () => "支付宝无返回信息", null);

            #endregion
            // Null unless the refund builder ran.
            return OR;
        }

        #endregion

        #region 公共退款查询

        /// <summary>
        /// 支付宝退款查询
        /// </summary>
        /// <param name="Request"></param>
        /// <param name="ResHeader"></param>
        /// <returns></returns>
        public OrderResult refundquery(Corelib.DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {

            //获取交易参数
            ExtValue piev = common.common.get_payinfo(ds, Request.Header, new string[] { "appid_ali", "merchant_private_key", "ali_token", "isundertt_ali" });
            // Only the partner-mode flag matters for refund queries.
            string isundertt_ali = piev.Keys.Contains("isundertt_ali") ? piev["isundertt_ali"] : ali_ctl.isundertt_ali;

            #region 科传子商户模式

            // The sub-merchant switch requires the token.
            if (isundertt_ali == "1")
            {
                piev["appid_ali"] = AESEncryption.AESDecrypt(tt_appid_ali);

                piev["merchant_private_key"] = AESEncryption.AESDecrypt(tt_merchant_private_key);

                if (string.IsNullOrEmpty(piev["ali_token"]))
                {
                    throw new Exception("科传子商户模式下，授权TOKEN不能为空");
                }
            }

            #endregion

            // The client uses the credentials resolved above.
            IAopClient client = new DefaultAopClient(serverUrl, piev["appid_ali"], GetALIKey(piev["merchant_private_key"]), "json", "1.0", "RSA", GetALIKey(alipay_public_key));


            // The key and flag are removed after the client is built.
            piev.Remove("merchant_private_key");
            piev.Remove("isundertt_ali");

            // Assigned only by the builder below.
            OrderResult OR = null;
            // RFQcheck supplies the stored refund row. Row 0 provides the identifiers and the
            // txdate, create_date and BUYER_USER_ID columns used later.
            DataTable dt = SelriTo.common.Flow.RFQcheck(ds, Request, ref ResHeader);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 

            AlipayTradeFastpayRefundQueryRequest request = new AlipayTradeFastpayRefundQueryRequest();

            // The identifiers come from the stored refund row, not from the request.
            dynamic p1 = new
            {
                out_trade_no = dt.Rows[0]["out_trade_no"].ToString(),//这里传的是对外订单号
                out_request_no = dt.Rows[0]["out_request_no"].ToString()};//一般是订单号

            // Serialized into BizContent.
            request.BizContent = SelriTo.common.common.ObjToJson(p1);

            // The call carries the app auth token.
            AlipayTradeFastpayRefundQueryResponse Response = client.Execute(request, "", piev["ali_token"]);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            ResHeader.ResObj = Response.Body;
            // refundquery_proxy then gets a third predicate that always returns true, so once the
            // code is "10000" the builder is not gated on any refund status.
            ResHeader.PostObj = request.BizContent;

            //调用服务端执行函数

            common.proxy.refundquery_proxy(delegate { return (Response != null); },
                delegate { return (Response.Code == "10000"); },
                 delegate { return true; },
                () =>
                {
                    // RefundAmount is converted the same way, e.g. "3.20" becomes 320. The dates
                    // and buyer id come from the stored row, and both refund ids take OutRequestNo
                    // from the response.
                    OR = new OrderResult()
                    {
                        TotalFee = Convert.ToInt32(Convert.ToDecimal(Response.RefundAmount) * 100).ToString(),
                        OutID = Response.OutTradeNo,
                        TradeNO = Response.TradeNo,
                        TXdate = dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString()),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = Response.OutRequestNo,
                        RefundTradeNO = Response.OutRequestNo,
                        BuyerID = dt.Rows[0]["BUYER_USER_ID"].ToString(),
                    };
                }, ref OR, dt, ref ResHeader, ds, Request, () => Response.Msg, () =>
                {

                    // On failure the proxy receives Alipay's Msg text as its message.
                    return Response.Msg;
                }, () => "退款查询请求失败。");

            // Null unless the builder ran.
            return OR;

        }

        #endregion

        #region 公共撤销

        /// <summary>
        /// 撤销
        /// 10000 订单关闭成功
        /// 40004 失败
        /// 20000 服务不可用
        /// 40002 授权权限不足
        /// </summary>
        public void reverse(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            //获取交易参数
            ExtValue piev = common.common.get_payinfo(ds, Request.Header, new string[] { "appid_ali", "merchant_private_key", "ali_token", "isundertt_ali" });

            // Only the partner-mode flag matters for cancels.
            string isundertt_ali = piev.Keys.Contains("isundertt_ali") ? piev["isundertt_ali"] : ali_ctl.isundertt_ali;

            #region 科传子商户模式

            // The sub-merchant switch requires the token.
            if (isundertt_ali == "1")
            {
                piev["appid_ali"] = AESEncryption.AESDecrypt(tt_appid_ali);

                piev["merchant_private_key"] = AESEncryption.AESDecrypt(tt_merchant_private_key);

                if (string.IsNullOrEmpty(piev["ali_token"]))
                {
                    throw new Exception("科传子商户模式下，授权TOKEN不能为空");
                }
            }
            #endregion

            // The client uses the credentials resolved above.
            IAopClient client = new DefaultAopClient(serverUrl, piev["appid_ali"], GetALIKey(piev["merchant_private_key"]), "json", "1.0", "RSA", GetALIKey(alipay_public_key));

            // The key and flag are removed after the client is built.
            piev.Remove("merchant_private_key");
            piev.Remove("isundertt_ali");

            // Runs before p1 reads OutID, and may change Request through the ref parameter.
            SelriTo.common.common.orderquerysql(ds, ref Request, ref ResHeader);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 

            AlipayTradeCancelRequest request = new AlipayTradeCancelRequest();

            // Cancel identifies the trade by out_trade_no alone.
            dynamic p1 = new
            {
                out_trade_no = Request.RequestParam.OutID,
            };

            // Serialized into BizContent.
            request.BizContent = SelriTo.common.common.ObjToJson(p1);


            // This call passes the token, like the other operations here.
            AlipayTradeCancelResponse payResponse = client.Execute(request, "", piev["ali_token"]);
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            ResHeader.ResObj = payResponse.Body;
            // The response body and request JSON are recorded before the outcome is examined.
            ResHeader.PostObj = request.BizContent;
            // This method has no proxy; success and failure are handled inline and every failure
            // is rethrown.
            try
            {
                //10000  10003   20000  40004

                //接口调用成功
                if (payResponse != null)
                {
                    // Only code "10000" counts as closed. Any other code, including "10003", takes
                    // the 401 branch.
                    if (payResponse.Code == "10000")
                    {
                        // Marks the original SA record for OutID with status "70" in the local
                        // store.
                        SelriTo.common.Flow.updatestatus(ds, Request.Header, "70", Request.RequestParam.OutID, "SA", "");

                        // "0" signals success to the caller.
                        ResHeader.ErrorCode = "0";

                    }
                    else
                    {
                        // A non-success code sets 401 before throwing, so the catch below keeps
                        // it.
                        ResHeader.ErrorCode = "401";
                        throw new Exception("微信撤销订单异常:" + payResponse.Msg);
                    }
                }
                else
                {
                    // Set when no response object exists.
                    ResHeader.ErrorCode = "402";
                    throw new Exception("微信撤销通信异常!");
                }
            }
            catch (Exception er)
            {

                // Any exception ends here. An ErrorCode of "100" becomes "403"; 401, 402 or any
                // other value is kept. The message is rethrown with a prefix.
                ResHeader.ErrorCode = ResHeader.ErrorCode == "100" ? "403" : ResHeader.ErrorCode;

                throw new Exception("接口执行时异常:" + er.Message);
            }

        }

        #endregion

        #region 公共对账

        /// <summary>
        /// 对账
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="Request"></param>
        /// <param name="ResHeader"></param>
        /// <returns></returns>
        public string statement(Corelib.DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {


            //获取交易参数
            ExtValue piev = common.common.get_payinfo(ds, Request.Header, new string[] { "appid_ali", "merchant_private_key", "ali_shopid", "ali_token", "isundertt_ali", "ftpuser", "ftppwd" });

            // statement also requests ftpuser and ftppwd, and ali_shopid is later copied into each
            // record.
            string isundertt_ali = piev.Keys.Contains("isundertt_ali") ? piev["isundertt_ali"] : ali_ctl.isundertt_ali;

            #region 科传子商户模式

            // The sub-merchant switch requires the token.
            if (isundertt_ali == "1")
            {
                piev["appid_ali"] = AESEncryption.AESDecrypt(tt_appid_ali);

                piev["merchant_private_key"] = AESEncryption.AESDecrypt(tt_merchant_private_key);
                if (string.IsNullOrEmpty(piev["ali_token"]))
                {
                    throw new Exception("科传子商户模式下，授权TOKEN不能为空");
                }
            }
            #endregion

            // piev keeps all its entries here, since ali_shopid and appid_ali are read again
            // further down.
            IAopClient client = new DefaultAopClient(serverUrl, piev["appid_ali"], GetALIKey(piev["merchant_private_key"]), "json", "1.0", "RSA", GetALIKey(alipay_public_key));

            #region 取对账文件地址

            #region

            // Asks for a download URL for the trade bill, not for the bill contents.
            AlipayDataDataserviceBillDownloadurlQueryRequest request = new AlipayDataDataserviceBillDownloadurlQueryRequest();


            // Req_ConvertDate reshapes the request date into the bill_date format the API accepts.
            dynamic p1 = new
            {
                bill_type = "trade",
                //支持YYYY-MM-DD、YYYY-MM 两种格式。当该参数取值为YYYY-MM时，文件中的交易时间是指对账单月份内的交易发生时间。当该参数取值为YYYY-MM-DD时，文件中的交易时间是指对账单日期内的交易发生时间。
                bill_date = objhelper.Req_ConvertDate(Request.RequestParam.Date)
            };


            // Serialized into BizContent.
            request.BizContent = SelriTo.common.common.ObjToJson(p1);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 

            AlipayDataDataserviceBillDownloadurlQueryResponse response = client.Execute(request, "", piev["ali_token"]);

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            ResHeader.ResObj = response.Body;
            // The response body and request JSON are recorded before any check.
            ResHeader.PostObj = request.BizContent;

            #endregion

            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //调用中心接口前，先收集组织响应请求参数及响应结果 
            //获取返回结果
            if (response == null)
            {
                // Checked before the URL is used.
                throw new Exception("支付宝对账接口返回空白内容！");
            }


            if (response.Code != "10000")
            {
                // Any code other than "10000" is reported as having no bill.
                throw new Exception("没有对账单！");
            }


            //下载文件
            string date = Request.RequestParam.Date;

            // The file name is taken from the URL query. The part containing "downloadFileName="
            // loses that prefix, e.g. "...&downloadFileName=A.csv.zip" gives "A.csv.zip".
            string[] s1 = response.BillDownloadUrl.Split('&');
            // If no part contains the marker, FirstOrDefault yields null and Replace throws a
            // NullReferenceException.
            string file_name = s1.Where(o => o.Contains("downloadFileName=")).FirstOrDefault().Replace("downloadFileName=", "");




            #endregion

            // Resolves the site root; the bill files live in its sftp subfolder.
            string filepath = HttpContext.Current.Server.MapPath("");

            // GetPathInFolder rejects a file name that resolves outside the sftp folder.
            string filepath1 = GetPathInFolder(filepath + "\\sftp\\", file_name);

            // Strips the fixed suffix built from the raw request date, and what remains becomes
            // XF_APPID. This only matches if Date has the same form as the date embedded in the
            // file name.
            string fileflag = file_name.Replace("0156_" + date + ".csv.zip", "");

            // The archive is unpacked into a folder named by the request date.
            string unzippath = GetPathInFolder(filepath + "\\sftp\\", date);

            // Points at the detail CSV expected inside the unpacked folder, built from the same
            // fileflag and date.
            string readpath = GetPathInFolder(filepath + "\\sftp\\", date + "\\" + fileflag + "0156_" + Request.RequestParam.Date + "_业务明细.csv");

            // Downloads the archive to filepath1, overwriting any earlier download with the same
            // name.
            WebClient webClient1 = new WebClient();
            // The download is synchronous, so unpacking starts only after the file is complete.
            webClient1.DownloadFile(response.BillDownloadUrl, filepath1);

            //解压账单
            SelriTo.common.Zip.UnZipFile(filepath1, unzippath);

            //读取文件
            SelriTo.common.proxy.statement_proxy(Request, () =>
            {
                // Opened inside the delegate, so statement_proxy decides when the file is read.
                FileStream fileStream = new System.IO.FileStream(readpath, FileMode.Open);

                return fileStream;
            },
             () => { return true; },
             5,
             (R) =>
             {

                 // R is one CSV row split into fields. Field 2 holds the transaction type text,
                 // which billflag maps to "S", "R" or "".
                 string status = billflag(R[2]);

                 // Field 4 fills all three date fields. For refund rows whose field 22, with
                 // backticks removed, is longer than one character, field 22 is the order id and
                 // the reference is empty. Other rows use fields 1 and 0.
                 statement s = new statement()
                 {
                     XF_ORDER_DATETIME = R[4],
                     XF_TXDATE = R[4],
                     XF_TXTIME = R[4],
                     XF_CARDNO = R[10],
                     XF_CARDTYPE = "ALI",
                     XF_AMOUNT = R[11],
                     XF_CARDRATEAMT = R[23],
                     XF_TERMINALID = R[9],
                     XF_TTORDERID = (status == "R" && R[22].Replace("`", "").Length > 1) ? R[22] : R[1],
                     XF_REFERENCENO = (status == "R" && R[22].Replace("`", "").Length > 1) ? "" : R[0],
                     XF_SUPPCODE = piev["ali_shopid"],
                     XF_ACTION = status,
                     XF_APPID = fileflag,
                     XF_MCHID = ""
                 };

                 // Each row yields one record, and the proxy receives it.
                 return s;
             }, ref ResHeader,
             () =>
             {
                 // Message the proxy uses when reading fails.
                 return "FTP访问异常";
             }, ds, piev["appid_ali"], "");
            // Always returns an empty string; results reach the caller through the proxy and
            // ResHeader.
            return "";
        }

        /// <summary>
        /// 支付宝打包
        /// </summary>
        /// <param name="date"></param>
        public void GetStatement(string date)
        {

            // No payment parameters are loaded here; the client and token come from the literal
            // strings written in this method.
            IAopClient client = new DefaultAopClient(serverUrl, "APPID", "私钥", "json", "1.0", "RSA", "公钥");

            // Same bill-URL request as in statement.
            AlipayDataDataserviceBillDownloadurlQueryRequest request = new AlipayDataDataserviceBillDownloadurlQueryRequest();


            // The date is passed through unchanged as bill_date.
            dynamic p1 = new
            {
                bill_type = "trade",
                //支持YYYY-MM-DD、YYYY-MM 两种格式。当该参数取值为YYYY-MM时，文件中的交易时间是指对账单月份内的交易发生时间。当该参数取值为YYYY-MM-DD时，文件中的交易时间是指对账单日期内的交易发生时间。
                bill_date = date
            };


            // Serialized into BizContent.
            request.BizContent = SelriTo.common.common.ObjToJson(p1);



            // The token is the literal given here, not one from stored payment info.
            AlipayDataDataserviceBillDownloadurlQueryResponse response = client.Execute(request, "", "授权TOKEN");



            //获取返回结果
            if (response == null)
            {
                // Same null guard as in statement.
                throw new Exception("支付宝对账接口返回空白内容！");
            }

            // Any code other than "10000" means no bill.
            if (response.Code != "10000")
            {
                throw new Exception("没有对账单！");
            }

            // Drops hyphens, so YYYY-MM-DD becomes YYYYMMDD for the file and folder names.
            string d1 = date.Replace("-", "");

            // Same URL parsing as in statement; a missing downloadFileName part throws.
            string[] s1 = response.BillDownloadUrl.Split('&');
            string file_name = s1.Where(o => o.Contains("downloadFileName=")).FirstOrDefault().Replace("downloadFileName=", "");

            // Site root; the files go under its sftp subfolder.
            string filepath = HttpContext.Current.Server.MapPath("");

            // Creates the sftp folder first, so the download target exists.
            if (!Directory.Exists(filepath + "\\sftp\\"))
            {
                Directory.CreateDirectory(filepath + "\\sftp\\");
            }

            // The path is confined to the sftp folder.
            string filepath1 = GetPathInFolder(filepath + "\\sftp\\", file_name);

            // Strips the fixed suffix built from the hyphen-free date.
            string fileflag = file_name.Replace("0156_" + d1 + ".csv.zip", "");

            // The archive is unpacked into a folder named by the hyphen-free date.
            string unzippath = GetPathInFolder(filepath + "\\sftp\\", d1);

            // readpath is computed but nothing in this method reads the file.
            string readpath = GetPathInFolder(filepath + "\\sftp\\", d1 + "\\" + fileflag + "0156_" + d1 + "_业务明细.csv");

            WebClient webClient1 = new WebClient();
            // Synchronous download to the confined path.
            webClient1.DownloadFile(response.BillDownloadUrl, filepath1);

            //解压账单
            SelriTo.common.Zip.UnZipFile(filepath1, unzippath);


        }


        /// <summary>
        /// 标志转换
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string billflag(string type)
        {
            // Exact text match only. Any other type returns "", and statement then uses fields 1
            // and 0 for the ids.
            if (type == "交易")
            {
                return "S";
            }
            else if (type == "退款")
            {
                return "R";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 取对账目录下的完整路径
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetPathInFolder(string folder, string name)
        {
            // Normalizes the folder to a full path.
            string root = Path.GetFullPath(folder);
            // The trailing separator stops a sibling such as "sftpX" from passing the prefix test
            // below.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves ".." segments, e.g. "..\\x" resolves to the site root and fails
            // the check. A rooted name replaces root entirely in Path.Combine and is rejected in
            // the same way.
            string full = Path.GetFullPath(Path.Combine(root, name));
            // The comparison ignores case, matching file systems that do not distinguish case.
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("对账文件路径无效！");
            }
            // Full path guaranteed to lie inside the folder.
            return full;
        }


        #endregion

        #region 外部公共方法

        /// <summary>
        /// 获取密钥信息 
        /// </summary>
        /// <param name="keystr"></param>
        /// <returns></returns>
        public static string GetALIKey(string keystr)
        {
            // Key strings are first tried as file names relative to the site root.
            string inputpath = HttpContext.Current.Server.MapPath("");
            // Defaults to the argument itself, so an inline key passes through unchanged.
            string returnstring = keystr;
            string strbuilder = "";
            try
            {
                // Any read error, such as a missing file or a name that is really key text, is
                // swallowed and leaves strbuilder empty.
                strbuilder = File.ReadAllText(inputpath + "\\" + keystr);
            }
            catch
            {

            }
            finally
            {
                // Only file contents are parsed; inline keys skip this block.
                if (!string.IsNullOrEmpty(strbuilder))
                {
                    //如果与微信的方式不一样，请去除这行
                    strbuilder = strbuilder.Replace("-----", "$");
                    // Removes "\n" only. For "-----BEGIN K-----\nAAA\n-----END K-----" the split
                    // gives "", "BEGIN K", "AAA", "END K", "", so element 2 is "AAA".
                    strbuilder = strbuilder.Replace("\n", "");
                    string[] strarr = strbuilder.Split('$');
                    // A file without both PEM markers gives fewer than three parts, and indexing
                    // throws.
                    returnstring = strarr[2];
                }
            }

            return returnstring;

        }




        /// <summary>
        /// 用于翻译支付宝交易状态
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getpaystatus(string key)
        {
            // The table is rebuilt on every call; it maps trade status codes to display text.
            Dictionary<string, string> dir = new Dictionary<string, string>();
            dir.Add("TRADE_NOT_ENABLE", " 创建淘宝订单失败(不能退款/能关闭，优惠券已处理，如果订单为该状态，建议商家撤销订单，重试下单)");
            dir.Add("WAIT_BUYER_PAY", " 未付款(不能退款/能关闭) 等待买家付款；在该状态的订单，商家可以重试查询，买家可重试下单与支付");
            dir.Add("TRADE_SUCCESS", " 交易成功(能退款/能关闭)");
            dir.Add("TRADE_CLOSED", " 已经关闭(不能退款/不能关闭)");
            dir.Add("TRADE_FINISH", " 交易完结(已经付过款，不能退款/不能关闭)");


            // Unknown keys are returned unchanged, e.g. "UNKNOWN" gives "UNKNOWN".
            if (dir.Keys.Contains(key))
            {
                return dir[key];
            }
            else
            {
                return key;
            }
        }

        /// <summary>
        /// 获取优惠信息
        /// </summary>
        /// <param name="li"></param>
        /// <returns></returns>
        public static string GetPayChannel(List<TradeFundBill> li)
        {
            // Turns Alipay fund bills into the gateway's channel codes and returns them as JSON.
            List<PayChannel> PDL = new List<PayChannel>();

            // li must not be null; an empty list yields an empty PaymentDetail.
            foreach (TradeFundBill dt in li)
            {
                //FundChannel AlipayFundAccountDetail

                string channel = "";
                string name = "";
                // Each known FundChannel maps to a fixed code from T41 to T48 with a display name.
                if (dt.FundChannel == "COUPON")
                {
                    channel = "T41";
                    name = "支付宝红包";
                }
                else if (dt.FundChannel == "ALIPAYACCOUNT")
                {
                    channel = "T42";
                    name = "支付宝余额";
                }
                else if (dt.FundChannel == "POINT")
                {
                    channel = "T43";
                    name = "积分";
                }
                else if (dt.FundChannel == "DISCOUNT")
                {
                    channel = "T44";
                    name = "折扣券";
                }
                else if (dt.FundChannel == "PCARD")
                {
                    channel = "T45";
                    name = "预付卡";
                }
                else if (dt.FundChannel == "MCARD")
                {
                    channel = "T46";
                    name = "商户店铺卡";
                }
                else if (dt.FundChannel == "MDISCOUNT")
                {
                    channel = "T47";
                    name = "商户优惠券";
                }
                else if (dt.FundChannel == "MCOUPON")
                {
                    channel = "T48";
                    name = "商户红包";
                }
                else
                {
                    // Any other channel becomes TB100, and its original code is kept in
                    // PaymentCode.
                    channel = "TB100";
                    name = "未知优惠类型";
                }


                // Amount is a decimal string, e.g. "0.50" gives Fee "50".
                PayChannel PC = new PayChannel()
                {
                    Channel = channel,
                    Fee = Convert.ToInt32(Convert.ToDecimal(dt.Amount) * 100).ToString(),
                    PaymentCode = dt.FundChannel,
                    Name = name
                };
                PDL.Add(PC);

            }

            // The list is wrapped so the JSON has a PaymentDetail array.
            ResultExtOBJ re = new ResultExtOBJ()
            {
                PaymentDetail = PDL
            };
            // This JSON becomes ExtResult in the pay and query results.
            return SelriTo.common.common.ObjToJson(re);
        }

        #endregion
    }
}
