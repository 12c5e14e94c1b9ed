/*
 * Connects the store's payment flow to an onsite-trade service reached through the TOP client.
 * createandpay charges a buyer's auth code, orderquery re-reads a trade, refund returns money, and
 * statement copies a day's payments and refunds into xf_statement. Each of these looks up the
 * three MJ20 credentials with get_payinfo and removes them from the ExtValue before it travels
 * further. The trade methods then hand the response to shared proxy helpers through delegates that
 * test success, read the status and build the OrderResult. Afterwards they confirm the trade
 * through confirm_once, retried up to five times two seconds apart; precreate, refundquery and
 * reverse are refused.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Corelib;

namespace SelriTo.MiaoJie20
{
    /// <summary>
    /// Implements common.Ictl for the MJ20 channel; the class keeps no instance state, so every
    /// call builds its own client from credentials looked up for that request.
    /// </summary>
    class mj20_ctl : common.Ictl
    {
        /// <summary>
        /// Read once from appSettings key MJ20_Url when the class is first used; every TOP client
        /// here, including the one in confirm, points at this URL.
        /// </summary>
        public static readonly string ServerUrl = System.Configuration.ConfigurationSettings.AppSettings["MJ20_Url"];

        /// <summary>
        /// Refused for this channel: ResHeader.ErrorCode is set to "130" before the exception so
        /// the caller's header carries the code even though no result is returned.
        /// </summary>
        public precreate_result precreate(Corelib.DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// Charges the buyer's dynamic code for Request.RequestParam.TotalFee, keyed by the header
        /// CRC as merchant trade number, then builds the sale OrderResult from the local
        /// EB_ORDER_MJ20 row and confirms the trade with the service.
        /// </summary>
        public OrderResult createandpay(Corelib.DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // The credentials come from the store's pay settings; they are removed right after
            // reading so the ExtValue passed to CandPcheck and the proxy carries only the
            // remaining settings.
            ExtValue eValue = SelriTo.common.common.get_payinfo(ds, Request.Header, new string[] { "MJ20_appkey", "MJ20_Sessionkey", "MJ20_appSecret" });

            string appkey = eValue["MJ20_appkey"];
            string sessionKey = eValue["MJ20_Sessionkey"]; 
            string appSecret = eValue["MJ20_appSecret"];
            eValue.Remove("MJ20_appkey");
            eValue.Remove("MJ20_Sessionkey");
            eValue.Remove("MJ20_appSecret");

            OrderResult OR = null;
            // Runs the shared pre-checks before any remote call, with seq and ResHeader passed in.
            SelriTo.common.Flow.CandPcheck(ds, eValue, seq, Request, ref ResHeader);

            // A fresh client per call; appkey and appSecret go to the client, while the session
            // key is given separately with each Execute.
            ITopClient client = new DefaultTopClient(ServerUrl, appkey, appSecret);
            AlibabaXlifeOnsiteTradeCreateRequest req = new AlibabaXlifeOnsiteTradeCreateRequest();
            AlibabaXlifeOnsiteTradeCreateRequest.OnsiteTradeCreateRequestDomain obj2 = new AlibabaXlifeOnsiteTradeCreateRequest.OnsiteTradeCreateRequestDomain();
            // The header CRC is the out trade number; orderquery and refund later read it back
            // from the stored row's CRC column to address the same trade.
            obj2.OutTradeNo = Request.Header.CRC;
            obj2.AuthCode = Request.RequestParam.DynamicID;
            obj2.TotalAmount = Request.RequestParam.TotalFee;
            obj2.Subject = System.Configuration.ConfigurationSettings.AppSettings["MJ20_Subject"];
            // The service receives exactly one goods line, identified by the store code with
            // quantity "1", rather than the items of the sale.
            List<AlibabaXlifeOnsiteTradeCreateRequest.GoodsDetailDomain> list1 = new List<AlibabaXlifeOnsiteTradeCreateRequest.GoodsDetailDomain>();
            AlibabaXlifeOnsiteTradeCreateRequest.GoodsDetailDomain obj3 = new AlibabaXlifeOnsiteTradeCreateRequest.GoodsDetailDomain();
            list1.Add(obj3);
            obj3.GoodsId = Request.Header.StoreCode;
            // Goods name is the store code, a full-width colon, then the configured MJ20_GoodsName
            // text.
            obj3.GoodsName = Request.Header.StoreCode + "：" + System.Configuration.ConfigurationSettings.AppSettings["MJ20_GoodsName"];
            obj3.Quantity = "1";
            obj2.StoreIdType = System.Configuration.ConfigurationSettings.AppSettings["MJ20_StoreIdType"];
            obj2.StoreId = Request.Header.StoreCode;
            obj2.GoodsDetailList = list1;
            req.OnsiteTradeCreateRequest_ = obj2;
            AlibabaXlifeOnsiteTradeCreateResponse resp = client.Execute(req, sessionKey);

            // The raw response is serialized into ResHeader.ResObj before any check, so it is kept
            // even when the trade failed.
            ResHeader.ResObj = SelriTo.common.common.ObjToJson(resp);

            // Delegates in order: the call succeeded (no ErrCode and a body present), the trade is
            // paid (TRADE_SUCCESS), the statuses WAIT_FOR_CONFIRM and WAIT_BUYER_PAY, the current
            // status, the orderquery method, the builder of OR, and two error-text makers joining
            // ErrCode, ErrMsg, SubErrCode and SubErrMsg with spaces.
            SelriTo.common.proxy.createandpay_proxy(
                delegate()
                {
                    return resp != null && string.IsNullOrEmpty(resp.ErrCode) && resp.OnsiteTradeCreateResponse != null;
                }, delegate()
                {
                    return resp.OnsiteTradeCreateResponse.TradeStatus == "TRADE_SUCCESS";
                }, new string[] { "WAIT_FOR_CONFIRM", "WAIT_BUYER_PAY" }, delegate() { return resp.OnsiteTradeCreateResponse.TradeStatus; },
                orderquery, delegate()
                {
                    // Fees come from the stored sale row (OUT_REQUEST_NO null, txtype 'SA', same
                    // CRC), not from the response; the same COUPONFEE query runs twice here, once
                    // for CouponFee and once for ExtResult.
                    OR = new OrderResult
                    {
                        OutID = seq,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = ds.GetStringValue("select ACTUALFEE from EB_ORDER_MJ20 where OUT_REQUEST_NO is null and txtype = 'SA' and CRC=?", new List<dsParams> { new dsParams("", Request.Header.CRC) }, CommandType.Text),
                        CouponFee = ds.GetStringValue("select COUPONFEE from EB_ORDER_MJ20 where OUT_REQUEST_NO is null and txtype = 'SA' and CRC=?", new List<dsParams> { new dsParams("", Request.Header.CRC) }, CommandType.Text),
                        TradeNO = resp.OnsiteTradeCreateResponse.TradeNo,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        OfficialDate = SelriTo.common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = resp.OnsiteTradeCreateResponse.BuyerId.ToString(),
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = GetPayChannel(ds.GetStringValue("select COUPONFEE from EB_ORDER_MJ20 where OUT_REQUEST_NO is null and txtype = 'SA' and CRC=?", new List<dsParams> { new dsParams("", Request.Header.CRC) }, CommandType.Text), Request.RequestParam.TotalFee)
                    };
                }, ref OR, ref ResHeader, ds, Request, seq, delegate() { return resp.ErrCode + " " + resp.ErrMsg + " " + resp.SubErrCode + " " + resp.SubErrMsg; }, delegate() { return resp.ErrCode + " " + resp.ErrMsg + " " + resp.SubErrCode + " " + resp.SubErrMsg; }, eValue
                );

            #region 固定次数询问调用支付宝订单confirm方法

            // Counts failed confirm attempts; five failures, each followed by a 2-second sleep,
            // end the loop, so the caller can wait about ten seconds before getting OR whether or
            // not a confirm succeeded.
            int count = 0;
            // Confirms the payment with the provider, retrying every 2 seconds while the
            // confirmation fails or returns no trade number.
            while (string.IsNullOrEmpty(confirm_once(ServerUrl, appkey, appSecret, sessionKey, resp.OnsiteTradeCreateResponse.TradeNo, "pay")))
            {
                System.Threading.Thread.Sleep(2000);
                count++;
                // The check comes after the sleep, so the fifth failure still waits 2 seconds
                // before leaving; a sixth attempt is never made.
                if (count == 5)
                    break;
            }
            #endregion

            // COUPONFEE is read again after the confirm loop so ExtResult reflects the sale row as
            // it stands now, including any change written to it while the proxy ran; this step
            // needs the proxy to have set OR.
            OR.ExtResult = GetPayChannel(ds.GetStringValue("select COUPONFEE from EB_ORDER_MJ20 where OUT_REQUEST_NO is null and txtype = 'SA' and CRC=?", new List<dsParams> { new dsParams("", Request.Header.CRC) }, CommandType.Text), Request.RequestParam.TotalFee);

            return OR;
        }

        /// <summary>
        /// Looks up a stored trade, asks the service for its state, builds the OrderResult from the
        /// response's amounts, writes the settled fees back to the sale row and ends with the same
        /// confirm step as createandpay.
        /// </summary>
        public OrderResult orderquery(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue eValue = SelriTo.common.common.get_payinfo(ds, Request.Header, new string[] { "MJ20_appkey", "MJ20_Sessionkey", "MJ20_appSecret" });

            string appkey = eValue["MJ20_appkey"];
            string sessionKey = eValue["MJ20_Sessionkey"];
            string appSecret = eValue["MJ20_appSecret"];
            eValue.Remove("MJ20_appkey");
            eValue.Remove("MJ20_Sessionkey");
            eValue.Remove("MJ20_appSecret");

            OrderResult OR = null;

            // dt starts empty and is handed by ref to orderquerysql, which fills it with the
            // stored order.
            DataTable dt = new DataTable();
            // Only the first row is used, for TRADE_NO and CRC; Rows[0] throws if the table comes
            // back with no rows.
            SelriTo.common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);

            ITopClient client = new DefaultTopClient(ServerUrl, appkey, appSecret);
            AlibabaXlifeOnsiteTradeQueryRequest req = new AlibabaXlifeOnsiteTradeQueryRequest();
            // Both the service's trade number and the CRC used as out trade number are sent.
            req.TradeNo = dt.Rows[0]["TRADE_NO"].ToString();
            req.OutTradeNo = dt.Rows[0]["CRC"].ToString();
            AlibabaXlifeOnsiteTradeQueryResponse resp = client.Execute(req, sessionKey);

            ResHeader.ResObj = SelriTo.common.common.ObjToJson(resp);

            // Delegates in order: the call succeeded, the trade is not TRADE_CLOSED, the trade is
            // paid (TRADE_SUCCESS), the builder of OR, then the status getter, a fixed
            // closed-trade message and the joined error text.
            SelriTo.common.proxy.orderquery_proxy(delegate()
            {
                return resp != null && string.IsNullOrEmpty(resp.ErrCode);
            },
                     delegate()
                     {
                         return resp.OnsiteTradeQueryResponse.TradeStatus != "TRADE_CLOSED";
                     }, delegate()
                     {
                         return resp.OnsiteTradeQueryResponse.TradeStatus == "TRADE_SUCCESS";
                     }, delegate()
                     {
                         // Amounts here come from the query response: TotalAmount, InvoiceAmount
                         // as ActualFee and StoreTotalMarketingFee as CouponFee, which also drives
                         // the payment split; OutID comes from the request, TXdate from
                         // PaymentDays, and no TXType or OfficialDate is set.
                         OR = new OrderResult
                         {
                             OutID = Request.RequestParam.OutID,
                             Status = "30",
                             TotalFee = resp.OnsiteTradeQueryResponse.TotalAmount.ToString(),
                             ActualFee = resp.OnsiteTradeQueryResponse.InvoiceAmount.ToString(),
                             CouponFee = resp.OnsiteTradeQueryResponse.StoreTotalMarketingFee.ToString(),
                             TradeNO = resp.OnsiteTradeQueryResponse.TradeNo,
                             RefundOutID = "",
                             RefundTradeNO = "",
                             BuyerID = resp.OnsiteTradeQueryResponse.BuyerId,
                             TXdate = resp.OnsiteTradeQueryResponse.PaymentDays,
                             ExtResult = GetPayChannel(resp.OnsiteTradeQueryResponse.StoreTotalMarketingFee.ToString(), resp.OnsiteTradeQueryResponse.TotalAmount.ToString())
                         };
                     }, ref OR, ref ResHeader, ds, Request,
                     delegate() { return resp.OnsiteTradeQueryResponse.TradeStatus; },
                     delegate() { return "交易关闭，此时不能申请退款，不能撤销"; },
                     delegate() { return resp.ErrCode + " " + resp.ErrMsg + " " + resp.SubErrCode + " " + resp.SubErrMsg; },
                     null, ""
                     );

            // Runs after the proxy and stores InvoiceAmount and StoreTotalMarketingFee on the sale
            // row, the same row createandpay reads ACTUALFEE and COUPONFEE from.
            ds.RunQuery("Update EB_ORDER_MJ20 set ACTUALFEE=?,COUPONFEE=? where OUT_REQUEST_NO is null and txtype = 'SA' and CRC=?", new List<dsParams> { new dsParams("", resp.OnsiteTradeQueryResponse.InvoiceAmount.ToString()), new dsParams("", resp.OnsiteTradeQueryResponse.StoreTotalMarketingFee.ToString()), new dsParams("", dt.Rows[0]["CRC"].ToString()) }, CommandType.Text);


            #region 固定次数询问调用支付宝订单confirm方法

            // Same bounded confirm as in createandpay, type "pay": at most five attempts 2 seconds
            // apart, and OR is returned whether or not one succeeded.
            int count = 0;
            while (string.IsNullOrEmpty(confirm_once(ServerUrl, appkey, appSecret, sessionKey, resp.OnsiteTradeQueryResponse.TradeNo, "pay")))
            {
                System.Threading.Thread.Sleep(2000);
                count++;
                if (count == 5)
                    break;
            }
            #endregion

            return OR;
        }

        /// <summary>
        /// Refunds the trade returned by RFcheck, addressing it by its stored TRADE_NO and CRC,
        /// records the refunded fees on the refund row and confirms the refund only when the
        /// original order has status '30'.
        /// </summary>
        public OrderResult refund(Corelib.DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue eValue = SelriTo.common.common.get_payinfo(ds, Request.Header, new string[] { "MJ20_appkey", "MJ20_Sessionkey", "MJ20_appSecret" });

            string appkey = eValue["MJ20_appkey"];
            string sessionKey = eValue["MJ20_Sessionkey"];
            string appSecret = eValue["MJ20_appSecret"];
            eValue.Remove("MJ20_appkey");
            eValue.Remove("MJ20_Sessionkey");
            eValue.Remove("MJ20_appSecret");

            OrderResult OR = null;

            // The table's first row supplies TRADE_NO, CRC, AMOUNT, OUT_ID and txdate for
            // everything below.
            System.Data.DataTable dt = SelriTo.common.Flow.RFcheck(ds, seq, Request, ref ResHeader, eValue);

            ITopClient client = new DefaultTopClient(ServerUrl, appkey, appSecret);
            AlibabaXlifeOnsiteTradeRefundRequest req = new AlibabaXlifeOnsiteTradeRefundRequest();
            AlibabaXlifeOnsiteTradeRefundRequest.OnsiteTradeRefundRequestDomain obj2 = new AlibabaXlifeOnsiteTradeRefundRequest.OnsiteTradeRefundRequestDomain();
            obj2.TradeNo = dt.Rows[0]["TRADE_NO"].ToString();
            obj2.OutTradeNo = dt.Rows[0]["CRC"].ToString();
            // AMOUNT is sent as stored and must be a whole-number string, since Convert.ToInt32
            // throws a FormatException on text such as "12.50".
            obj2.RefundAmount = Convert.ToInt32(dt.Rows[0]["AMOUNT"].ToString());
            // The refund request's own CRC identifies this refund; the SR row updated after the
            // proxy is found by the same CRC.
            obj2.OutRequestNo = Request.Header.CRC;
            obj2.RefundReason = "正常退款";
            obj2.StoreIdType = System.Configuration.ConfigurationSettings.AppSettings["MJ20_StoreIdType"];
            obj2.StoreId = Request.Header.StoreCode;
            req.OnsiteTradeRefundRequest_ = obj2;
            AlibabaXlifeOnsiteTradeRefundResponse resp = client.Execute(req, sessionKey);

            ResHeader.ResObj = SelriTo.common.common.ObjToJson(resp);

            // Success needs no ErrCode; the refund counts as done only when FundChange is "Y".
            SelriTo.common.proxy.refund_proxy(delegate()
            {
                return resp != null && string.IsNullOrEmpty(resp.ErrCode);
            }, delegate()
            {
                return resp.OnsiteTradeRefundResponse.FundChange == "Y";
            },
                delegate()
                {
                    // Refund amounts come from the response: RefundFee, RefundFundFee as ActualFee
                    // and RefundStoreMarketingFee as CouponFee; OutID and txdate come from the
                    // original order, and seq becomes RefundOutID.
                    OR = new OrderResult
                    {
                        TotalFee = resp.OnsiteTradeRefundResponse.RefundFee.ToString(),
                        ActualFee = resp.OnsiteTradeRefundResponse.RefundFundFee.ToString(),
                        CouponFee = resp.OnsiteTradeRefundResponse.RefundStoreMarketingFee.ToString(),
                        OutID = dt.Rows[0]["OUT_ID"].ToString(),
                        TradeNO = resp.OnsiteTradeRefundResponse.TradeNo,
                        TXdate = dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = SelriTo.common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = resp.OnsiteTradeRefundResponse.OutTradeNo,
                        BuyerID = resp.OnsiteTradeRefundResponse.BuyerId.ToString(),
                        ExtResult = GetPayChannel(resp.OnsiteTradeRefundResponse.RefundStoreMarketingFee.ToString(), resp.OnsiteTradeRefundResponse.RefundFee.ToString())
                    };
                }, ref OR, ref ResHeader, ds, Request, delegate()
                {
                    // FundChange "N" yields the refund-failed message; any other value, null
                    // included, yields the no-information message.
                    return resp.OnsiteTradeRefundResponse.FundChange == "N" ? "退款不成功" : "支付接口无返回信息";
                }, delegate()
                    {
                        return resp.ErrCode + " " + resp.ErrMsg + " " + resp.SubErrCode + " " + resp.SubErrMsg;
                    }, null
                );

            // Keyed by the refund request's CRC and txtype 'SR', unlike the sale updates, which
            // match OUT_REQUEST_NO null and txtype 'SA'.
            ds.RunQuery("Update EB_ORDER_MJ20 set ACTUALFEE=?,COUPONFEE=? where txtype = 'SR' and CRC=?", new List<dsParams> { new dsParams("", resp.OnsiteTradeRefundResponse.RefundFundFee.ToString()), new dsParams("", resp.OnsiteTradeRefundResponse.RefundStoreMarketingFee.ToString()), new dsParams("", Request.Header.CRC) }, CommandType.Text);


            // The refund is confirmed only when the original order row with the same OUT_ID and
            // CRC has STATUS '30'; an empty result skips the confirm step.
            if (!string.IsNullOrEmpty(ds.GetStringValue("select 1 from EB_ORDER_MJ20 where OUT_ID=? and CRC=? and STATUS='30'", new List<dsParams> { new dsParams("", dt.Rows[0]["OUT_ID"].ToString()), new dsParams("", dt.Rows[0]["CRC"].ToString()) }, CommandType.Text)))
            {
                #region 固定次数询问调用支付宝订单confirm方法

                int count = 0;
                // Same bounded loop as the pay confirm, but with type "refund" and the trade
                // number taken from the refund response.
                while (string.IsNullOrEmpty(confirm_once(ServerUrl, appkey, appSecret, sessionKey, resp.OnsiteTradeRefundResponse.TradeNo, "refund")))
                {
                    System.Threading.Thread.Sleep(2000);
                    count++;
                    if (count == 5)
                        break;
                }
                #endregion

            }

            return OR;
        }

        /// <summary>
        /// Not supported: sets ErrorCode "130" and throws, as precreate does.
        /// </summary>
        public OrderResult refundquery(Corelib.DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// Not supported either; same "130" code and exception.
        /// </summary>
        public void reverse(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }
        /// <summary>
        /// Joins pairs in list order as key=value separated by "&amp;", with functionName (or
        /// nothing when null) placed before the first pair; functionName "f?" with pairs a=1 and
        /// b=2 gives "f?a=1&amp;b=2", and an empty list gives "".
        /// </summary>
        private static string SB_R(List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < l_kv.Count; i++)
            {
                sb.Append((sb.Length > 0 ? "&" : functionName ?? "") + l_kv[i].Key + "=" + l_kv[i].Value);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Signing comes before serializing because BuildSign_Order appends the "mac" pair to the
        /// same list, so mac ends up as the last pair in the output; the caller's list is changed
        /// in place.
        /// </summary>
        private static string RequestBuilder_Order(ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            BuildSign_Order(l_kv);

            //请求参数处理
            return SB_R(l_kv, functionName);

        }
        /// <summary>
        /// Same sign-then-serialize order as RequestBuilder_Order, using the query field set.
        /// </summary>
        private static string RequestBuilder_Query(ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            BuildSign_Query(l_kv);

            return SB_R(l_kv, functionName);
        }
        /// <summary>
        /// Same order with the refund field set, which also signs merchantPwd and ledgerDetail.
        /// </summary>
        private static string RequestBuilder_Refund(ref List<KeyValuePair<string, string>> l_kv, string functionName)
        {
            BuildSign_Refund(l_kv);

            return SB_R(l_kv, functionName);

        }
        /// <summary>
        /// Signs the order fields found in the list, in list order, keys upper-cased: merchantId=M
        /// and orderNo=O give "MERCHANTID=M&amp;ORDERNO=O&amp;KEY=" plus the YZF_sign_key setting,
        /// whose upper-case MD5 is appended as "mac". Absent fields are skipped and a repeated key
        /// is signed each time it appears.
        /// </summary>
        private static void BuildSign_Order(List<KeyValuePair<string, string>> l_kv)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                if (kv.Key == "merchantId"
                    || kv.Key == "orderNo"
                    || kv.Key == "orderReqNo"
                    || kv.Key == "orderDate"
                    || kv.Key == "barcode"
                    || kv.Key == "orderAmt"
                    )
                {
                    sb.Append(string.Format("{0}={1}&", kv.Key.ToUpper(), kv.Value));
                }
            }
            sb.Append(string.Format("{0}={1}", "KEY", System.Configuration.ConfigurationSettings.AppSettings["YZF_sign_key"]));

            l_kv.Add(new KeyValuePair<string, string>("mac", SelriTo.common.common.MD5(sb.ToString()).ToUpper()));
        }
        /// <summary>
        /// Like BuildSign_Order but signs only merchantId, orderNo, orderReqNo and orderDate;
        /// barcode and orderAmt stay out of the mac.
        /// </summary>
        private static void BuildSign_Query(List<KeyValuePair<string, string>> l_kv)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                if (kv.Key == "merchantId"
                    || kv.Key == "orderNo"
                    || kv.Key == "orderReqNo"
                    || kv.Key == "orderDate"
                    )
                {
                    sb.Append(string.Format("{0}={1}&", kv.Key.ToUpper(), kv.Value));
                }
            }
            sb.Append(string.Format("{0}={1}", "KEY", System.Configuration.ConfigurationSettings.AppSettings["YZF_sign_key"]));

            l_kv.Add(new KeyValuePair<string, string>("mac", SelriTo.common.common.MD5(sb.ToString()).ToUpper()));
        }
        /// <summary>
        /// Refund signature over the eight listed fields, in list order and upper-cased, then KEY
        /// with the YZF_sign_key setting, hashed with MD5 and stored upper-case under "mac".
        /// </summary>
        private static void BuildSign_Refund(List<KeyValuePair<string, string>> l_kv)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                if (kv.Key == "merchantId"
                    || kv.Key == "merchantPwd"
                    || kv.Key == "oldOrderNo"
                    || kv.Key == "oldOrderReqNo"
                    || kv.Key == "refundReqNo"
                    || kv.Key == "refundReqDate"
                    || kv.Key == "transAmt"
                    || kv.Key == "ledgerDetail"
                    )
                {
                    sb.Append(string.Format("{0}={1}&", kv.Key.ToUpper(), kv.Value));
                }
            }
            sb.Append(string.Format("{0}={1}", "KEY", System.Configuration.ConfigurationSettings.AppSettings["YZF_sign_key"]));

            l_kv.Add(new KeyValuePair<string, string>("mac", SelriTo.common.common.MD5(sb.ToString()).ToUpper()));
        }

        /// <summary>
        /// Returns the store's pay settings for the single key MJ20_app_key; the empty ExtValue
        /// created first is replaced by get_payinfo's result.
        /// </summary>
        private static ExtValue GetUser(DataAccess ds, RequestHeader Header)
        {
            ExtValue eValue = new ExtValue();

            eValue = SelriTo.common.common.get_payinfo(ds, Header, new string[] { "MJ20_app_key" });

            return eValue;
        }
        /// <summary>
        /// Turns any exception from confirm into "", which the confirm loops read as a failed
        /// attempt; a successful call returns the confirmed trade number.
        /// </summary>
        internal static string confirm_once(string url, string appkey, string secret, string sessionKey, string trade_no, string type)
        {
            try
            {
                return confirm(url, appkey, secret, sessionKey, trade_no, type);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Sends one confirm request of the given type ("pay" or "refund" in this class) and
        /// returns the confirmed trade number; a response without a trade number or with an ErrCode
        /// becomes an exception carrying the joined error fields, and the bare throw keeps its
        /// stack.
        /// </summary>
        public static string confirm(string url, string appkey, string secret, string sessionKey, string trade_no, string type)
        {
            string value = "";
            try
            {
                ITopClient client = new DefaultTopClient(url, appkey, secret);
                AlibabaXlifeOnsiteTradeConfirmRequest req = new AlibabaXlifeOnsiteTradeConfirmRequest();
                AlibabaXlifeOnsiteTradeConfirmRequest.OnsiteTradeConfirmRequestDomain obj2 = new AlibabaXlifeOnsiteTradeConfirmRequest.OnsiteTradeConfirmRequestDomain();
                obj2.TradeNo = trade_no;
                obj2.Type = type;
                req.OnsiteTradeConfirmRequest_ = obj2;
                AlibabaXlifeOnsiteTradeConfirmResponse resp = client.Execute(req, sessionKey);
                if (!string.IsNullOrEmpty(resp.TradeNo) && string.IsNullOrEmpty(resp.ErrCode))
                {
                    value = resp.TradeNo;
                }
                else
                {
                    throw new Exception(resp.ErrCode + " " + resp.ErrMsg + " " + resp.SubErrCode + " " + resp.SubErrMsg);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return value;
        }

        /// <summary>
        /// Copies one store's trades for a day, payments first and then refunds, in pages of 30,
        /// writing each page to xf_statement through CreateStatement before the next is fetched; it
        /// returns "" and sets ResHeader.ErrorCode to "0" when a pass reaches its last page.
        /// </summary>
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            try
            {
                #region
                // Same credential lookup and removal as the trade methods; appkey is also stored
                // as EB_APPID on every statement row.
                ExtValue eValue = SelriTo.common.common.get_payinfo(ds, Request.Header, new string[] { "MJ20_appkey", "MJ20_Sessionkey", "MJ20_appSecret" });

                string appkey = eValue["MJ20_appkey"];
                string sessionKey = eValue["MJ20_Sessionkey"];
                string appSecret = eValue["MJ20_appSecret"];
                eValue.Remove("MJ20_appkey");
                eValue.Remove("MJ20_Sessionkey");
                eValue.Remove("MJ20_appSecret");

                ITopClient client = new DefaultTopClient(ServerUrl, appkey, appSecret);
                AlibabaXlifeOnsiteTradeListRequest req = new AlibabaXlifeOnsiteTradeListRequest();

                req.StoreIdType = System.Configuration.ConfigurationSettings.AppSettings["MJ20_StoreIdType"];
                req.StoreId = Request.Header.StoreCode;
                string reqdate = Request.RequestParam.Date;
                // The request date is read as yyyyMMdd, with characters 0–3 as year, 4–5 as month
                // and 6–7 as day, giving a window from 00:00:00 to 23:59:59 of that day; a date
                // shorter than eight characters makes Substring throw.
                req.StartTime = reqdate.Substring(0, 4) + "-" + reqdate.Substring(4, 2) + "-" + reqdate.Substring(6, 2) + " 00:00:00";
                req.EndTime = reqdate.Substring(0, 4) + "-" + reqdate.Substring(4, 2) + "-" + reqdate.Substring(6, 2) + " 23:59:59";
                // Page size; a page with fewer rows than this is the last one, and otherwise the
                // 30th row's TradeNo becomes the StartKey of the next request.
                int pagecount = 30;
                req.Limit = pagecount;
                #region  支付信息
                req.Type = "pay";
                // The first page is fetched before the loop; later pages are fetched at its end.
                AlibabaXlifeOnsiteTradeListResponse res = client.Execute(req, sessionKey);
                List<statementRsp> lst_srsp = new List<statementRsp>();
                bool is_end = false;

                do
                {
                    if (res != null && string.IsNullOrEmpty(res.ErrCode))
                    {
                        //达到最后一页
                        if (res.OnsiteTradeQueryResponseList.Count < pagecount)
                        {
                            // Trace: 45 trades give a first page of 30 (StartKey set, next page
                            // fetched) and a second of 15, which sets is_end; after those 15 are
                            // stored the loop exits, since the count is not 30 and is_end is true.
                            is_end = true;
                            ResHeader.ErrorCode = "0";
                        }
                        else
                        {
                            req.StartKey = res.OnsiteTradeQueryResponseList[pagecount - 1].TradeNo;
                            // The next page is fetched after the rows below are read.
                        }

                        #region 数据处理
                        // Each page's rows are passed to CreateStatement once and the list is
                        // then cleared.
                        if (res.OnsiteTradeQueryResponseList.Count() > 0)
                        {
                            //读取数据
                            foreach (AlibabaXlifeOnsiteTradeListResponse.OnsiteTradeQueryResponseDomain response in res.OnsiteTradeQueryResponseList)
                            {
                                // Each payment row uses GmtPayment for date, HHmmss time and order
                                // time, the buyer as card number, "S" as action, TradeNo as
                                // reference and OutTradeNo as merchant order id.
                                statementRsp sRsp = new statementRsp
                                {
                                    XF_TXDATE = Convert.ToDateTime(response.GmtPayment).Date,
                                    XF_TXTIME = Convert.ToDateTime(response.GmtPayment).ToString("HHmmss"),
                                    XF_CARDNO = response.BuyerId,
                                    XF_CARDTYPE = "MJ20",
                                    XF_ACTION = "S",
                                    XF_REFERENCENO = response.TradeNo,
                                    XF_AMOUNT = response.TotalAmount.ToString(),
                                    XF_CARDRATEAMT = "0",
                                    XF_TERMINALID = "00",
                                    XF_SUPPCODE = Request.Header.StoreCode,
                                    EB_ORDER_DATETIME = Convert.ToDateTime(response.GmtPayment),
                                    XF_TTORDERID = response.OutTradeNo,
                                    EB_APPID = appkey,
                                    EB_MCHID = "",
                                    XF_PREFERENTIALAMT = response.BuyerTotalPromotionFee.ToString(),
                                };
                                lst_srsp.Add(sRsp);
                            }

                            //创建对账文件
                            CreateStatement(ds, lst_srsp);
                            lst_srsp.Clear();
                        }
                        #endregion
                        // No request follows the last page, so res still holds that page when the
                        // loop condition is tested.
                        if (!is_end)
                            res = client.Execute(req, sessionKey);
                    }
                    else
                    {
                        // The message carries ErrCode, ErrMsg, SubErrCode, SubErrMsg and the
                        // requested date; the outer catch passes on only this text.
                        throw new Exception("自动对账错误：【" + res.ErrCode + "】" + res.ErrMsg + "([" + res.SubErrCode + "]" + res.SubErrMsg + "查询的日期：" + reqdate);
                    }

                } while (res.OnsiteTradeQueryResponseList.Count == pagecount || !is_end);
                #endregion  支付信息

                #region 退款信息
                //查询退款信息             
                req.Type = "refund";
                // The refund pass reuses req, so StartKey must be cleared here or the refund list
                // would be requested starting after a payment's trade number.
                req.StartKey = "";
                res = client.Execute(req, sessionKey);
                List<statementRsp> lst_refund_srsp = new List<statementRsp>();
                bool is_refund_end = false;
                do
                {
                    if (res != null && string.IsNullOrEmpty(res.ErrCode))
                    {
                        //达到最后一页
                        if (res.OnsiteTradeQueryResponseList.Count < pagecount)
                        {
                            is_refund_end = true;
                            ResHeader.ErrorCode = "0";
                        }
                        else
                        {
                            req.StartKey = res.OnsiteTradeQueryResponseList[pagecount - 1].TradeNo;
                        }

                        #region 数据处理
                        // As with payments, lst_refund_srsp holds one page and is cleared after
                        // it is inserted.
                        if (res.OnsiteTradeQueryResponseList.Count() > 0)
                        {
                            //读取数据
                            foreach (AlibabaXlifeOnsiteTradeListResponse.OnsiteTradeQueryResponseDomain response in res.OnsiteTradeQueryResponseList)
                            {
                                // Refund rows take time, order time and merchant refund number
                                // from the first entry of RefundList and mark the action "R",
                                // while XF_AMOUNT is still the trade's TotalAmount.
                                statementRsp sRsp = new statementRsp
                                {
                                    XF_TXDATE = Convert.ToDateTime(response.RefundList.FirstOrDefault().GmtRefundPay).Date,
                                    XF_TXTIME = Convert.ToDateTime(response.RefundList.FirstOrDefault().GmtRefundPay).ToString("HHmmss"),
                                    XF_CARDNO = response.BuyerId,
                                    XF_CARDTYPE = "MJ20",
                                    XF_ACTION = "R",
                                    XF_REFERENCENO = response.TradeNo,
                                    XF_AMOUNT = response.TotalAmount.ToString(),
                                    XF_CARDRATEAMT = "0",
                                    XF_TERMINALID = "00",
                                    XF_SUPPCODE = Request.Header.StoreCode,
                                    EB_ORDER_DATETIME = Convert.ToDateTime(response.RefundList.FirstOrDefault().GmtRefundPay),
                                    XF_TTORDERID = response.RefundList.FirstOrDefault().OutRefundNo,
                                    EB_APPID = appkey,
                                    EB_MCHID = "",
                                    XF_PREFERENTIALAMT = response.BuyerTotalPromotionFee.ToString(),
                                };
                                lst_refund_srsp.Add(sRsp);
                            }

                            //创建对账文件
                            CreateStatement(ds, lst_refund_srsp);
                            lst_refund_srsp.Clear();

                        }
                        #endregion
                        // As in the payment pass, no further request is made once the last refund
                        // page is stored.
                        if (!is_refund_end)
                            res = client.Execute(req, sessionKey);
                    }
                    else
                    {
                        throw new Exception("自动对账错误：【" + res.ErrCode + "】" + res.ErrMsg + "([" + res.SubErrCode + "]" + res.SubErrMsg + "查询的日期：" + reqdate);
                    }

                } while (res.OnsiteTradeQueryResponseList.Count == pagecount || !is_refund_end);
                #endregion
                #endregion
            }
            catch (Exception e)
            {
                // Rewrapping keeps only the message, so callers see the text but not the inner
                // exception's type or stack trace.
                throw new Exception(e.Message);
            }
            return "";
        }

        /// <summary>
        /// Returns "" for any type; the argument is not read.
        /// </summary>
        private static string billflag(string type)
        {
            return "";
        }

        /// <summary>
        /// 对账文件写入数据库
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="lst_s"></param>
        private static void CreateStatement(DataAccess ds, List<statementRsp> lst_s)
        {
            try
            {
                foreach (statementRsp s in lst_s)
                {
                    // One insert per row with fixed status '30', 'admin' as confirmer and last
                    // modifier, null confirm and import dates, the current time as last-modified
                    // time and an empty EB_MCHID, so s.EB_MCHID is not stored. The fourteen "?"
                    // markers are positional and must match the dsParams order: ten leading
                    // fields, then EB_ORDER_DATETIME, XF_TTORDERID, EB_APPID and
                    // XF_PREFERENTIALAMT.
                    ds.RunQuery(@"insert into xf_statement(XF_TXDATE,XF_TXTIME,XF_CARDNO,XF_CARDTYPE,XF_ACTION,XF_REFERENCENO,XF_AMOUNT,XF_CARDRATEAMT,XF_TERMINALID,XF_SUPPCODE,XF_STATUS,XF_CONFIRMBY,XF_CONFIRMDATE,XF_IMPORTDATE,XF_LASTMODBY,XF_LASTMODTIME,EB_ORDER_DATETIME,XF_TTORDERID,EB_APPID,EB_MCHID,XF_PREFERENTIALAMT)" +
                          "values(?,?,?,?,?,?,?,?,?,?," + ds.parsetext("30") + "," + ds.parsetext("admin") + "," + ds.parsetext(null) + "," + ds.parsetext(null) + "," + ds.parsetext("admin") + "," + ds.parsedate(DateTime.Now.ToString()) + ",?,?,?," + ds.parsetext("") + ",?)",
                          new List<dsParams>
                          {
                              new dsParams("", s.XF_TXDATE),
                              new dsParams("", s.XF_TXTIME),
                              new dsParams("", s.XF_CARDNO),
                              new dsParams("", s.XF_CARDTYPE),
                              new dsParams("", s.XF_ACTION),
                              new dsParams("", s.XF_REFERENCENO),
                              new dsParams("", s.XF_AMOUNT.ToString()),
                              new dsParams("", s.XF_CARDRATEAMT.ToString()),
                              new dsParams("", s.XF_TERMINALID),
                              new dsParams("", s.XF_SUPPCODE),
                              new dsParams("", s.EB_ORDER_DATETIME),
                              new dsParams("", s.XF_TTORDERID),
                              new dsParams("", s.EB_APPID),
                              new dsParams("", s.XF_PREFERENTIALAMT)
                          }, CommandType.Text);
                }
            }
            catch (Exception e)
            {
                // Any database error is rethrown with a fixed prefix followed by the inner message
                // only.
                throw new Exception("对账写入数据时有错误：" + e.Message);
            }
        }

        /// <summary>
        /// 币种类型专用（支付交易）
        /// </summary>
        /// <param name="promotion_fee">优惠金额</param>
        /// <returns></returns>
        public static string GetPayChannel(string promotion_fee, string amount)
        {
            // Builds the PaymentDetail list; fees are kept as strings in whatever units the caller
            // passes.
            List<PayChannel> lst_p = new List<PayChannel>();
            // A null or empty promotion fee gives a single "CH" line for the whole amount.
            if (string.IsNullOrEmpty(promotion_fee))
            {
                PayChannel cp = new PayChannel()
                {
                    Channel = "CH",
                    Fee = amount,
                    PaymentCode = "CH",
                    Name = "支付"
                };
                lst_p.Add(cp);
            }
            else
            {
                PayChannel cp = new PayChannel()
                {
                    Channel = "PF",
                    Fee = promotion_fee,
                    PaymentCode = "PF",
                    Name = "优惠"
                };
                lst_p.Add(cp);

                // Both values must parse as whole numbers for Convert.ToInt64: amount "1000" with
                // promotion "200" gives PF 200 and CH 800, and promotion "0" still yields a PF
                // line of 0 beside CH 1000.
                cp = new PayChannel()
                {
                    Channel = "CH",
                    Fee = (Convert.ToInt64(amount) - Convert.ToInt64(promotion_fee)).ToString(),
                    PaymentCode = "CH",
                    Name = "支付"
                };
                lst_p.Add(cp);
            }

            ResultExtOBJ ex = new ResultExtOBJ
            {
                PaymentDetail = lst_p
            };

            // This JSON is what every OrderResult built in this class carries as ExtResult.
            return SelriTo.common.common.ObjToJson(ex);
        }
    }
}
