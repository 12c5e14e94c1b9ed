/*
 * Runs the payment-channel operations for one remote HTTP service: QR precreate, scan-to-pay,
 * order query, refund and refund query. The base URL is a per-store format string. Each operation
 * loads the store's extension values, runs a Flow pre-check, builds an ordered parameter list,
 * sends it through post as a GET query string, and deserializes the JSON body into Resp. The
 * requested URL is then put in front of the body in ResHeader.ResObj. Most result handling goes to
 * proxy helpers through anonymous delegates that read the captured response, but refundquery
 * handles its result inline. reverse and statement only throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelriTo.common;
using Corelib;
using System.Configuration;
using System.Data;
using System.Net;
using System.Web;

namespace SelriTo.TorriNo
{
    /// <summary>
    /// Holds no per-request fields: each call loads its own settings, and only ServerUrl and the
    /// certificate callback set in post are shared across calls.
    /// </summary>
    class ctl : Ictl
    {
        /// <summary>
        /// Format string; {0} is filled with the store's TorriNo_flag setting on every call, so
        /// each store can reach its own endpoint.
        /// </summary>
        public static readonly string ServerUrl = ConfigurationSettings.AppSettings["TorriNo_url"];

        /// <summary>
        /// Requests a QR code for order seq. The response's qr_url fills both PicUrl and QRCode,
        /// and PR stays null unless the proxy invokes the third delegate that builds it.
        /// </summary>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // TorriNo_flag chooses the endpoint through ServerUrl and is removed from ExtValueVO
            // after the call, before the values go to the proxy.
            ExtValue ExtValueVO = common.common.get_payinfo(ds, Request.Header, "TorriNo_flag");
            precreate_result PR = null;

            // Runs before the parameter list is built, so if it throws, no remote request is made.
            Flow.checkcrc(ds, Request.Header, ref ResHeader);

            //--------------------------组织报文----------------------------
            List<KeyValuePair<String, String>> obj = new List<KeyValuePair<String, String>>();
            obj.Add(new KeyValuePair<String, String>("order", seq));  //我方订单号
            obj.Add(new KeyValuePair<String, String>("subject", Request.RequestParam.Subject));  //标题
            obj.Add(new KeyValuePair<String, String>("total_fee", Request.RequestParam.TotalFee));  //总金额
            // Only DJ_ALI maps to alipay; every other header type, not just DJ_WX, is sent as
            // wxpay. In this request the channel goes under the name code.
            obj.Add(new KeyValuePair<String, String>("code", Request.Header.Type == "DJ_ALI" ? "alipay" : "wxpay")); //支付渠道
            obj.Add(new KeyValuePair<String, String>("store", Request.Header.StoreCode)); //店铺号

            //--------------------------调用交易接口----------------------------
            string get_url = "";  //记录URL
            // The store flag fills the {0} slot of ServerUrl. post appends the list as a query
            // string and sets get_url to the full URL it requested.
            ResHeader.ResObj = post(string.Format(ServerUrl, ExtValueVO["TorriNo_flag"]), ref obj, ref get_url);
            //--------------------------反序列化------------------------------
            Resp response = common.common.JsonToObj<Resp>(ResHeader.ResObj);
            // This happens after JsonToObj, so deserialization sees only the body. Afterwards
            // ResObj holds the URL, a CRLF, then the body.
            ResHeader.ResObj = get_url + "\r\n" + ResHeader.ResObj;

            //--------------------------处理返回结果----------------------------
            if (response != null && response.data != null && !string.IsNullOrEmpty(response.data.id))
                ExtValueVO.Add("TRADE_NO", response.data.id);
            // TRADE_NO above is added only when data.id is non-empty. The flag is dropped here,
            // once the URL no longer needs it.
            ExtValueVO.Remove("TorriNo_flag");

            // type depends on status being true, while TRADE_NO and PROMOTION_FEE above need only
            // data to be present, so a failed response can still record them.
            if (response != null && response.status && response.data != null)  //成功注册ID
            {
                ExtValueVO.Add("type", response.data.type);
            }
            if (response != null && response.data != null && !string.IsNullOrEmpty(response.data.promotion_fee))  //平台优惠
            {
                ExtValueVO.Add("PROMOTION_FEE", response.data.promotion_fee);
            }

            // The first delegate tests that a response exists at all. The later ones dereference
            // response and response.data without checks, so they depend on running only after that
            // test passes.
            proxy.precreate_proxy(
                delegate()
                {
                    return response != null;
                },
                delegate()
                {
                    return response.status;
                },
                delegate()
                {
                    PR = new precreate_result()
                    {
                        OutID = seq,
                        PicUrl = response.data.qr_url,
                        QRCode = response.data.qr_url,
                        ExtResult = GetPayChannel(response.data.promotion_fee, Request.RequestParam.TotalFee)  //付款渠道
                    };
                },
                ref ResHeader, ds, Request, ExtValueVO, seq,
                delegate()
                {   //系统异常
                    return response.msg;
                },
                delegate()
                {   //返回信息
                    return response.msg;
                }
                );
            return PR;
        }



        /// <summary>
        /// Charges the buyer's dynamic code for order seq. On success the result is recorded as
        /// TXType SA with status 30. orderquery is handed to the proxy as a QueryFun, together with
        /// a follow-up delegate that calls Flow.confirmtransaction.
        /// </summary>
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue ExtValueVO = common.common.get_payinfo(ds, Request.Header, "TorriNo_flag");
            // The flag is copied before it is removed, because it is still needed to build the URL
            // further down.
            string TorriNo_flag = ExtValueVO["TorriNo_flag"];
            
            ExtValueVO.Remove("TorriNo_flag");
            // TYPE is WEIXIN only for DJ_WX and ALIPAY for every other type. orderquery, refund
            // and refundquery compare this same mapping against the stored order's TYPE column.
            ExtValueVO.Add("TYPE", Request.Header.Type == "DJ_WX" ? "WEIXIN" : "ALIPAY");
            OrderResult OR = null;

            Flow.CandPcheck(ds, ExtValueVO, seq, Request, ref ResHeader);

            //--------------------------组织报文----------------------------
            List<KeyValuePair<String, String>> obj = new List<KeyValuePair<String, String>>();
            obj.Add(new KeyValuePair<String, String>("order", seq));  //我方订单号
            obj.Add(new KeyValuePair<String, String>("subject", Request.RequestParam.Subject));  //标题
            obj.Add(new KeyValuePair<String, String>("total_fee", Request.RequestParam.TotalFee));  //总金额
            // Here code carries the buyer's dynamic ID and the channel goes under type, unlike
            // precreate, where code holds the channel.
            obj.Add(new KeyValuePair<String, String>("code", Request.RequestParam.DynamicID));  //动态反扫ID
            obj.Add(new KeyValuePair<String, String>("type", Request.Header.Type == "DJ_ALI" ? "alipay" : "wxpay")); //支付渠道
            obj.Add(new KeyValuePair<String, String>("store", Request.Header.StoreCode)); //店铺号

            //-------------------------调用交易接口------------------------------
            string get_url = "";  //记录URL
            ResHeader.ResObj = post(string.Format(ServerUrl, TorriNo_flag), ref obj, ref get_url);

            //--------------------------反序列化--------------------------------
            Resp resp = common.common.JsonToObj<Resp>(ResHeader.ResObj);
            ResHeader.ResObj = get_url + "\r\n" + ResHeader.ResObj;  //记录URL
            ExtValueVO.Remove("TorriNo_flag");
            // Each fee field is copied into ExtValueVO only when data exists and the field is
            // non-empty, so a missing fee leaves no key rather than an empty one.
            if (resp != null && resp.data != null && !string.IsNullOrEmpty(resp.data.promotion_fee))  //平台优惠
            {
                ExtValueVO.Add("PROMOTION_FEE", resp.data.promotion_fee);
            }
            if (resp != null && resp.data != null && !string.IsNullOrEmpty(resp.data.share_fee))  //平台抽佣
            {
                ExtValueVO.Add("share_fee", resp.data.share_fee);
            }
            if (resp != null && resp.data != null && !string.IsNullOrEmpty(resp.data.seller_share_fee))  //商户抽佣
            {
                ExtValueVO.Add("seller_share_fee", resp.data.seller_share_fee);
            }

            proxy.createandpay_proxy(
                delegate()
                {
                    return resp.status;
                },
                delegate()
                {
                    // Payment counts as complete only when data.status is "1". The next delegate
                    // supplies the raw status string.
                    return resp.data.status == "1";
                },
                delegate()
                {
                    return resp.data.status;
                },
                delegate()
                {
                    // TradeNO repeats seq, our own order number, not a remote ID. BuyerID falls
                    // back to a masked placeholder when the response has no account.
                    OR = new OrderResult()
                    {
                        OutID = seq,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = seq,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = String.IsNullOrEmpty(resp.data.account) ? "******" : resp.data.account,
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = GetPayChannel(resp.data.promotion_fee, Request.RequestParam.TotalFee)
                    };
                },
                new common.common.QueryFun(orderquery),
                delegate()
                {   //<<查询订单>> 执行后
                    // Receives OR by reference, so it works on whatever result exists after the
                    // order query.
                    Flow.confirmtransaction(ds, Request.Header, ref OR, ExtValueVO);
                },
                ref OR, ref ResHeader, ds, Request, seq,
                delegate()
                {   //系统异常
                    return resp.msg;
                },
                delegate()
                {   //返回信息
                    return resp.msg;
                }, ExtValueVO
                );
            return OR;
        }


        /// <summary>
        /// Queries the remote state of an existing order by its OutID. It refuses an order whose
        /// stored channel differs from the request's, and any order created before today.
        /// </summary>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue ExtValueVO = common.common.get_payinfo(ds, Request.Header, "TorriNo_flag");
            OrderResult OR = null;

            //--------------------------补登异常检查----------------------
            DataTable dt = new DataTable();
            // Fills dt with the stored order row. The row-0 reads below throw if the table comes
            // back empty.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);
            //跨天检查
            if (dt.Rows[0]["TYPE"].ToString() != (Request.Header.Type == "DJ_WX" ? "WEIXIN" : "ALIPAY")) throw new Exception("付款方式于原单不匹配");
            // Only the date part is compared. An order created yesterday at 23:59 is refused even
            // a minute later, while one from any earlier time today passes.
            if (Convert.ToDateTime(dt.Rows[0]["CREATE_DATE"].ToString()).Date < DateTime.Today)
            {
                throw new Exception("接口执行时异常:隔天不允许补登");
            }

            //--------------------------组织报文----------------------------
            List<KeyValuePair<String, String>> obj = new List<KeyValuePair<String, String>>();
            // Only our order number and store are sent; no amount or signature is included in a
            // query.
            obj.Add(new KeyValuePair<String, String>("order", Request.RequestParam.OutID));  //我方订单号
            obj.Add(new KeyValuePair<String, String>("store", Request.Header.StoreCode)); //店铺号

            //--------------------------调用交易接口----------------------------
            string get_url = "";  //记录URL
            ResHeader.ResObj = post(string.Format(ServerUrl, ExtValueVO["TorriNo_flag"]), ref obj, ref get_url);
            //--------------------------反序列化------------------------------
            Resp Response = common.common.JsonToObj<Resp>(ResHeader.ResObj);
            ResHeader.ResObj = get_url + "\r\n" + ResHeader.ResObj; //记录URL

            ExtValueVO.Remove("TorriNo_flag");
            // TYPE is added only when the query reports status true and data.status "1", the same
            // test the third delegate uses for success.
            if (Response != null && Response.status && Response.data.status == "1")
            {
                ExtValueVO.Add("TYPE", Request.Header.Type == "DJ_WX" ? "WEIXIN" : "ALIPAY");
            }
            if (Response != null && Response.data != null && !string.IsNullOrEmpty(Response.data.promotion_fee))  //平台优惠
            {
                ExtValueVO.Add("PROMOTION_FEE", Response.data.promotion_fee);
            }
            if (Response != null && Response.data != null && !string.IsNullOrEmpty(Response.data.share_fee))  //平台抽佣
            {
                ExtValueVO.Add("share_fee", Response.data.share_fee);
            }
            if (Response != null && Response.data != null && !string.IsNullOrEmpty(Response.data.seller_share_fee))  //商户抽佣
            {
                ExtValueVO.Add("seller_share_fee", Response.data.seller_share_fee);
            }

            proxy.orderquery_proxy(
                delegate()
                {
                    return Response != null;
                },
                delegate()
                {
                    return Response.status;
                },
                delegate()
                {
                    return Response.data.status == "1";
                },
                delegate()
                {
                    // The result carries no TXdate, OfficialDate or TXType, unlike createandpay,
                    // and TradeNO repeats OutID.
                    OR = new OrderResult()
                    {
                        OutID = Request.RequestParam.OutID,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = Request.RequestParam.OutID,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        BuyerID = String.IsNullOrEmpty(Response.data.account) ? "******" : Response.data.account,
                        ExtResult = GetPayChannel(Response.data.promotion_fee, Request.RequestParam.TotalFee)
                    };
                },
                ref OR, ref ResHeader, ds, Request,
                delegate()
                {
                    return Response.data.status;
                },
                delegate()
                {   //系统异常
                    return Response.msg;
                }, 
                delegate()
                {   //返回信息
                    return Response.msg;
                },
                ExtValueVO, ""
                );
            return OR;
        }


        /// <summary>
        /// Refunds against the original order returned by Flow.RFcheck. This is the only request
        /// here signed with the store's AppSecret. Success means data.status "2", and the refund is
        /// recorded as TXType SR with seq as both refund IDs.
        /// </summary>
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue ExtValueVO = common.common.get_payinfo(ds, Request.Header, "TorriNo_flag", "AppSecret");
            string TorriNo_flag = ExtValueVO["TorriNo_flag"];
            // AppSecret is read first and then removed, so the secret is not carried along with
            // the extension values passed to RFcheck and the proxy.
            string AppSecret = ExtValueVO["AppSecret"];
            ExtValueVO.Remove("TorriNo_flag");
            ExtValueVO.Remove("AppSecret");
            ExtValueVO.Add("TYPE", Request.Header.Type == "DJ_WX" ? "WEIXIN" : "ALIPAY");
            OrderResult OR = null;

            // Returns the original order row. Its OUT_ID, PROMOTION_FEE and txdate drive both the
            // request and the result.
            DataTable dt = Flow.RFcheck(ds, seq, Request, ref ResHeader, ExtValueVO);
            if (dt.Rows[0]["TYPE"].ToString() != (Request.Header.Type == "DJ_WX" ? "WEIXIN" : "ALIPAY")) throw new Exception("付款方式于原单不匹配");

            //--------------------------组织报文----------------------------
            List<KeyValuePair<String, String>> obj = new List<KeyValuePair<String, String>>();
            obj.Add(new KeyValuePair<String, String>("order", dt.Rows[0]["OUT_ID"].ToString()));  //原我方订单号
            obj.Add(new KeyValuePair<String, String>("store", Request.Header.StoreCode)); //店铺号
            //有优惠时需要减去优惠再退款
            obj.Add(new KeyValuePair<String, String>("total_fee", String.IsNullOrEmpty(dt.Rows[0]["PROMOTION_FEE"].ToString()) ? Request.RequestParam.RefundAmount : (Convert.ToInt64(Request.RequestParam.RefundAmount) - Convert.ToInt64(dt.Rows[0]["PROMOTION_FEE"].ToString())).ToString())); //总金额
            // This must come after every parameter is added, because the signature covers only
            // what is in the list at this point.
            Sign(ref obj,  AppSecret);

            //--------------------------调用交易接口----------------------------
            string get_url = "";  //记录URL
            ResHeader.ResObj = post(string.Format(ServerUrl, TorriNo_flag), ref obj, ref get_url);
            //--------------------------反序列化------------------------------
            Resp Response = common.common.JsonToObj<Resp>(ResHeader.ResObj);
            ResHeader.ResObj = get_url + "\r\n" + ResHeader.ResObj;  //记录URL

            if (Response != null && Response.data != null && !string.IsNullOrEmpty(Response.data.promotion_fee))  //平台优惠
            {
                ExtValueVO.Add("PROMOTION_FEE", Response.data.promotion_fee);
            }
            if (Response != null && Response.data != null && !string.IsNullOrEmpty(Response.data.share_fee))  //平台抽佣
            {
                ExtValueVO.Add("share_fee", Response.data.share_fee);
            }
            if (Response != null && Response.data != null && !string.IsNullOrEmpty(Response.data.seller_share_fee))  //商户抽佣
            {
                ExtValueVO.Add("seller_share_fee", Response.data.seller_share_fee);
            }
            
            proxy.refund_proxy(
                delegate()
                {
                    // Success needs only data to exist and data.status to be "2"; Response.status
                    // is never consulted in this method.
                    return !(Response.data == null);
                },
                delegate()
                {
                    return Response.data.status == "2";
                },
                delegate()
                {
                    OR = new OrderResult()
                    {
                        TotalFee = Request.RequestParam.RefundAmount,
                        OutID = dt.Rows[0]["OUT_ID"].ToString(),
                        TradeNO = dt.Rows[0]["OUT_ID"].ToString(),
                        TXdate = dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = seq,
                        BuyerID =""
                    };
                },
                ref OR, ref ResHeader, ds, Request,
                delegate()
                {   //系统异常
                    return Response.msg;
                },
                delegate()
                {   //返回信息
                    return Response.msg;
                }, ExtValueVO
            );
            return OR;
        }


        /// <summary>
        /// Checks whether an earlier refund finished by querying the original order, and handles
        /// the outcome inline. ErrorCode becomes 0 on success, 701 for an unfinished refund or a
        /// failed query, 702 when there is no response, and 703 for any other exception.
        /// </summary>
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue ExtValueVO = common.common.get_payinfo(ds, Request.Header, "TorriNo_flag", "AppSecret");
            OrderResult OR = null;

            // This overwrites fields on the caller's request object, so RFQcheck receives the
            // refund number as OutID.
            Request.RequestParam.OutID = Request.RequestParam.RefundTradeNO;  //填入退款号
            Request.RequestParam.RefundTradeNO = "";  //退款号由第三方返回，此处填空
            DataTable dt = Flow.RFQcheck(ds, Request, ref ResHeader);
            if (dt.Rows[0]["TYPE"].ToString() != (Request.Header.Type == "DJ_WX" ? "WEIXIN" : "ALIPAY")) throw new Exception("付款方式于原单不匹配");

            //--------------------------组织报文----------------------------
            List<KeyValuePair<String, String>> obj = new List<KeyValuePair<String, String>>();
            obj.Add(new KeyValuePair<String, String>("order", dt.Rows[0]["OUT_ID"].ToString()));  //查原单
            obj.Add(new KeyValuePair<String, String>("store", Request.Header.StoreCode)); //店铺号

            //--------------------------调用交易接口----------------------------
            string get_url = "";  //记录URL
            // The lookup uses the original order's OUT_ID, and no signature is added, unlike
            // refund.
            ResHeader.ResObj = post(string.Format(ServerUrl, ExtValueVO["TorriNo_flag"]), ref obj, ref get_url);
            //--------------------------反序列化------------------------------
            Resp response = common.common.JsonToObj<Resp>(ResHeader.ResObj);
            ResHeader.ResObj = get_url + "\r\n" + ResHeader.ResObj; //记录URL
            ExtValueVO.Remove("TorriNo_flag");
            ExtValueVO.Remove("AppSecret");

            if (response != null && response.data != null && !string.IsNullOrEmpty(response.data.promotion_fee))  //平台优惠
            {
                ExtValueVO.Add("PROMOTION_FEE", response.data.promotion_fee);
            }
            if (response != null && response.data != null && !string.IsNullOrEmpty(response.data.share_fee))  //平台抽佣
            {
                ExtValueVO.Add("share_fee", response.data.share_fee);
            }
            if (response != null && response.data != null && !string.IsNullOrEmpty(response.data.seller_share_fee))  //商户抽佣
            {
                ExtValueVO.Add("seller_share_fee", response.data.seller_share_fee);
            }

            //--------------------------处理返回结果----------------------------
            try
            {
                if (response != null) //响应成功
                {
                    if (response.status)  //查询成功
                    {
                        // "2" is treated as a completed refund, the same value refund tests for.
                        if (response.data.status == "2")  //成功
                        {
                            OR = new OrderResult()
                            {
                                TotalFee = Request.RequestParam.RefundAmount,
                                OutID = dt.Rows[0]["OUT_ID"].ToString(),
                                TradeNO = dt.Rows[0]["TRADE_NO"].ToString(),
                                TXdate = dt.Rows[0]["txdate"].ToString(),
                                OfficialDate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString()),
                                TXType = "SR",
                                Status = "30",
                                RefundOutID = dt.Rows[0]["REFUND_OUT_ID"].ToString(),
                                RefundTradeNO = dt.Rows[0]["REFUND_OUT_ID"].ToString(),
                                BuyerID = dt.Rows[0]["BUYER_EMAIL"].ToString()
                            };
                            // ErrorCode is set to 0 before confirmrefund runs. If that call
                            // throws, the catch below sees 0 and replaces it with 703.
                            ResHeader.ErrorCode = "0";
                            Flow.confirmrefund(ds, Request.Header, OR, ExtValueVO);
                        }
                        else
                        {
                            ResHeader.ErrorCode = "701";
                            throw new Exception("退款未完成，具体原因请查询第三方接口状态：" + response.data.status);
                        }
                    }
                    else
                    {
                        ResHeader.ErrorCode = "701";
                        throw new Exception("查询退款异常:" + response.status + " " + response.msg);
                    }
                }
                else
                {
                    ResHeader.ErrorCode = "702";
                    throw new Exception("微信接口通信异常:" + response.msg);
                }
            }
            catch (Exception ex)
            {
                // Codes 701 and 702 set in the branches above are kept. Any other exception,
                // including one from confirmrefund, gets 703. Every failure is rethrown as a new
                // exception carrying only the prefixed message.
                if (ResHeader.ErrorCode != "701" && ResHeader.ErrorCode != "702")
                    ResHeader.ErrorCode = "703";
                throw new Exception("接口执行时异常:" + ex.Message);

            }
            return OR;
        }


        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Code 130 marks an operation this channel does not offer; the method never returns
            // normally.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }


        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            // Like reverse, this always sets 130 and throws.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        //HTTPS GET
        static string post(string url, ref List<KeyValuePair<String, String>> l_kv, ref string get_url)
        {
            // Sends an HTTP GET: the parameters travel in the query string, and DownloadData
            // returns the body, which is decoded as UTF-8 whatever charset the server declares.
            // Network failures and non-success HTTP statuses surface as WebException from
            // DownloadData.
            using (WebClient client = new WebClient())    
            {  
                string reqString = RequestBuilder(ref l_kv);
                // ServicePointManager is process-wide, so assigning this callback on every call
                // affects every other HTTPS request made in the process.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);  
                // get_url receives the exact URL requested, with its values already encoded, so
                // the stored log line matches what was sent.
                get_url = url + reqString;
                string result = Encoding.UTF8.GetString(client.DownloadData(url + reqString));
                return result;
            }
        }

        //Verify Remote Server SSL
        public static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // A certificate is accepted only when validation reported no policy errors.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        //Build Request
        private static string RequestBuilder(ref List<KeyValuePair<String, String>> l_kv)
        {
            StringBuilder sb = new StringBuilder();
            // For the pairs order=A1 and store=S 1 the result is ?order=A1&store=S+1. Only values
            // are URL-encoded; keys go in as they are.
            for (int i = 0; i < l_kv.Count; i++)
            {
                //&或?
                sb.Append((sb.Length == 0 ? "?" : "&") + l_kv[i].Key + "=" + HttpUtility.UrlEncode(l_kv[i].Value));
            }
            return sb.ToString();
        }

        //对参数签名
        private static void Sign(ref List<KeyValuePair<String, String>> l_kv, string AppSecret)
        {
            StringBuilder sb = new StringBuilder();
            // Sorting by key gives, for refund, order=…&store=…&total_fee=…&key=AppSecret. Values
            // go in raw, not URL-encoded. The MD5 is then appended to l_kv as sign, so sign itself
            // lies outside the signed string.
            List<KeyValuePair<string, string>> list = l_kv.OrderBy(a => a.Key).ToList();
            foreach (KeyValuePair<string, string> kv in list)
            {
                sb.AppendFormat("{0}={1}&", kv.Key, kv.Value);
            }
            sb.AppendFormat("key={0}", AppSecret);
            l_kv.Add(new KeyValuePair<String, String>("sign", common.common.MD5(sb.ToString())));
        }

        /// <summary>
        /// Builds the PaymentDetail JSON. With no promotion fee it holds one CH entry for the full
        /// amount; otherwise it holds a PF entry for the fee and a CH entry for the rest, so amount
        /// 1000 with promotion 200 gives PF 200 and CH 800.
        /// </summary>
        public static string GetPayChannel(string promotion_fee, string amount)
        {
            List<PayChannel> payChannels = new List<PayChannel>();
            if (string.IsNullOrEmpty(promotion_fee))
            {
                PayChannel payChannel = new PayChannel()
                {
                    Channel = "CH",
                    Fee = amount,
                    PaymentCode = "CH",
                    Name = "支付"
                };
                payChannels.Add(payChannel);
            }
            else
            {
                PayChannel payChannelPF = new PayChannel()
                {
                    Channel = "PF",
                    Fee = promotion_fee,
                    PaymentCode = "PF",
                    Name = "优惠"
                };
                payChannels.Add(payChannelPF);
                PayChannel payChannelCH = new PayChannel()
                {
                    Channel = "CH",
                    Fee = (Convert.ToInt64(amount) - Convert.ToInt64(promotion_fee)).ToString(),
                    PaymentCode = "CH",
                    Name = "支付"
                };
                payChannels.Add(payChannelCH);
            }
            ResultExtOBJ result = new ResultExtOBJ()
            {
                PaymentDetail = payChannels
            };
            return common.common.ObjToJson(result);
        }
    }
}
