/*
 * Runs voucher redemption and refund for one payment channel through the Alibaba Top API client
 * and records the results in EB_ORDER_MJ20Q. createandpay and refund each follow the same path:
 * read the channel keys from the pay info, run the shared Flow check, call the platform, store the
 * serialized reply in ResHeader.ResObj, and let a common.proxy helper judge the reply and build
 * the OrderResult. Each then updates the order row and confirms the trade with
 * mj20_ctl.confirm_once, retrying a bounded number of times. The other interface operations set
 * error code 130 and throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Corelib;
using System.Data;
using System.Configuration;
using System.Threading;

namespace SelriTo.MiaoJie20
{
    /// <summary>
    /// Implements common.Ictl for this channel; only createandpay and refund reach the platform,
    /// and every other interface method throws.
    /// </summary>
    class mj20Q_ctl:common.Ictl
    {
        /// <summary>
        /// Read once, when the type is first used, from the MJ20_Url app setting; every client
        /// built here points at this URL.
        /// </summary>
        public static readonly string ServerUrl = ConfigurationSettings.AppSettings["MJ20_Url"];

        /// <summary>
        /// Sets error code 130 before throwing, so the caller gets both the code and the "not
        /// supported" exception.
        /// </summary>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {

            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");

        }

        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // The request goes into CandPcheck and the proxy with a zero total fee. The real
            // amount comes from the platform's trade query and is written to the AMOUNT column
            // afterwards.
            Request.RequestParam.TotalFee = "0";
            // The three key entries are read and then removed, so dic holds only the remaining pay
            // parameters when it is passed to CandPcheck and the proxy.
            ExtValue dic = common.common.get_payinfo(ds, Request.Header, new string[] { "MJ20_appkey", "MJ20_Sessionkey", "MJ20_appSecret" });
            string appkey = dic["MJ20_appkey"];
            string sessionkey = dic["MJ20_Sessionkey"];
            string appSecret = dic["MJ20_appSecret"];
            dic.Remove("MJ20_appkey");
            dic.Remove("MJ20_Sessionkey");
            dic.Remove("MJ20_appSecret");//查询支付参数供后续收单使用

            // Stays null unless the proxy runs the builder lambda or assigns it through the ref
            // parameter; whatever it holds at the end is returned.
            OrderResult OR = null;
            SelriTo.common.Flow.CandPcheck(ds,dic,seq,Request,ref ResHeader);
            ITopClient client = new DefaultTopClient(ServerUrl, appkey, appSecret);
            AlibabaXlifeOnsiteTradeQueryRequest req1 = new AlibabaXlifeOnsiteTradeQueryRequest();
            // The request's DynamicID is sent as the short trade number to look up.
            req1.ShortTradeNo = Request.RequestParam.DynamicID;
            AlibabaXlifeOnsiteTradeQueryResponse resp = client.Execute(req1, sessionkey);
            // The raw reply is serialized into the header before the proxy judges it, so it is
            // kept whatever the outcome.
            ResHeader.ResObj = common.common.ObjToJson(resp);
            // The proxy gets, in order: a reply-valid test, a paid test (TradeStatus
            // TRADE_SUCCESS), the status getter, orderquery, the builder, a failure message and an
            // error-text getter. The reply-valid test passes when resp is non-null with an empty
            // ErrCode, or when OnsiteTradeQueryResponse is present. The failure message is
            // "already verified" for TRADE_FINISHED and "status has a problem" for any other
            // status.
            common.proxy.createandpay_proxy(() => resp != null && string.IsNullOrEmpty(resp.ErrCode) || resp.OnsiteTradeQueryResponse != null,
                () => resp.OnsiteTradeQueryResponse.TradeStatus == "TRADE_SUCCESS", new string[0],
                () => resp.OnsiteTradeQueryResponse.TradeStatus, orderquery, () =>
                   {
                       // The sale result has type SA and status 30. Its ExtResult splits
                       // TotalAmount into a promotion part and a paid part through GetPayChannel.
                       OR = new OrderResult() { OutID = seq, Status = "30", TotalFee = resp.OnsiteTradeQueryResponse.TotalAmount.ToString(), ActualFee = resp.OnsiteTradeQueryResponse.InvoiceAmount.ToString(),
                       CouponFee = resp.OnsiteTradeQueryResponse.StoreTotalMarketingFee.ToString(), TradeNO = resp.OnsiteTradeQueryResponse.TradeNo, RefundOutID = "",
                       RefundTradeNO = "", OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq), BuyerID = resp.OnsiteTradeQueryResponse.BuyerId.ToString(),
                       TXdate = Request.Header.TXDate, TXType = "SA", ExtResult = GetPayChannel(resp.OnsiteTradeQueryResponse.StoreTotalMarketingFee.ToString(),resp.OnsiteTradeQueryResponse.TotalAmount.ToString())};
                   }, ref OR, ref ResHeader,
                 ds, Request, seq, () =>
                   resp.OnsiteTradeQueryResponse.TradeStatus == "TRADE_FINISHED"?
                   "本兑换券已经核对过了": "本兑换券状态有问题，请核对再重新输入", () => resp.ErrCode + " " + resp.ErrMsg + " " + resp.SubErrCode + " " + resp.SubErrMsg, dic);
            int i = 0;
            // Stores the platform's TotalAmount on the sale row (OUT_REQUEST_NO null, type SA) for
            // this seq. refund later converts an AMOUNT value with Convert.ToInt32 to get its
            // refund amount.
            ds.RunQuery("Update EB_ORDER_MJ20Q set AMOUNT=? where OUT_REQUEST_NO is null and txtype = 'SA' and OUT_ID=?", new List<dsParams>
            {
                new dsParams("",resp.OnsiteTradeQueryResponse.TotalAmount.ToString()),
                new dsParams("",seq)
            },CommandType.Text);
            // Confirms the redemption with the platform. A failed confirmation or an empty trade
            // number is retried every 2 seconds, for at most 5 attempts (about 10 s).
            while (string.IsNullOrEmpty(mj20_ctl.confirm_once(ServerUrl, appkey, appSecret, sessionkey, resp.OnsiteTradeQueryResponse.TradeNo, "pay")))
            {
                Thread.Sleep(2000);
                i++;
                if (i == 5)
                    break;
            }
            return OR;

        }

        /// <summary>
        /// createandpay hands this method to the proxy, so any call the proxy makes to it ends in
        /// this exception with code 130.
        /// </summary>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue dic = common.common.get_payinfo(ds, Request.Header, new string[] { "MJ20_appkey", "MJ20_Sessionkey", "MJ20_appSecret" });
            string appkey = dic["MJ20_appkey"];
            string sessionkey = dic["MJ20_Sessionkey"];
            string appSecret = dic["MJ20_appSecret"];
            dic.Remove("MJ20_appkey");
            dic.Remove("MJ20_Sessionkey");
            dic.Remove("MJ20_appSecret");//查询支付参数供后续收单使用
            OrderResult OR = null;
            // The first row of the returned table is used as the original sale: TRADE_NO, CRC,
            // AMOUNT, OUT_ID and txdate.
            DataTable dt = SelriTo.common.Flow.RFcheck(ds, seq, Request, ref ResHeader,dic);
          
            //下面是提交实际订单
            ITopClient client = new DefaultTopClient(ServerUrl, appkey, appSecret);
            AlibabaXlifeOnsiteTradeRefundRequest req1 = new AlibabaXlifeOnsiteTradeRefundRequest();
                  AlibabaXlifeOnsiteTradeRefundRequest.OnsiteTradeRefundRequestDomain domain=new AlibabaXlifeOnsiteTradeRefundRequest.OnsiteTradeRefundRequestDomain();
                  domain.TradeNo = dt.Rows[0]["TRADE_NO"].ToString();
                  domain.OutTradeNo = dt.Rows[0]["CRC"].ToString();
                  // The stored AMOUNT must be a whole number that fits in an int, otherwise
                  // Convert.ToInt32 throws. The full original amount is requested.
                  domain.RefundAmount = Convert.ToInt32(dt.Rows[0]["AMOUNT"].ToString());
                  domain.OutRequestNo = Request.Header.CRC;
                  domain.RefundReason ="正常退款";             
                 // The store id type comes from the MJ20_StoreIdType app setting, and the store id
                 // comes from the request header.
                 domain.StoreIdType=ConfigurationSettings.AppSettings["MJ20_StoreIdType"];
                 domain.StoreId = Request.Header.StoreCode;
                req1.OnsiteTradeRefundRequest_ = domain;
               AlibabaXlifeOnsiteTradeRefundResponse resp = client.Execute(req1, sessionkey);
               ResHeader.ResObj = common.common.ObjToJson(resp);
               // The reply is valid only when it is non-null with an empty ErrCode. The refund
               // counts as done only when FundChange is "Y". If FundChange is "N" the message is
               // "refund unsuccessful", and otherwise it is "payment interface returned nothing".
               // Unlike createandpay, null is passed in place of the pay-parameter dictionary.
               common.proxy.refund_proxy(() => resp != null && (string.IsNullOrEmpty(resp.ErrCode)),
                  () => resp.OnsiteTradeRefundResponse.FundChange == "Y",
                  () =>
                      {
                          // OutID and TXdate come from the original sale row, RefundOutID is the
                          // current seq, and the fee fields map from the refund fees in the reply.
                          OR = new OrderResult()
                          {
                              TotalFee = resp.OnsiteTradeRefundResponse.RefundFee.ToString(),
                              ActualFee = resp.OnsiteTradeRefundResponse.RefundBuyPromotionFee.ToString(),
                              CouponFee =  resp.OnsiteTradeRefundResponse.RefundStoreMarketingFee.ToString(),
                              OutID = dt.Rows[0]["OUT_ID"].ToString(),
                              TradeNO = resp.OnsiteTradeRefundResponse.TradeNo,
                              TXdate = dt.Rows[0]["txdate"].ToString(),
                              OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                              TXType = "SR",
                              Status = "30",
                              RefundOutID = seq,
                              RefundTradeNO = resp.OnsiteTradeRefundResponse.OutTradeNo,
                              BuyerID = resp.OnsiteTradeRefundResponse.BuyerId.ToString(),
                              ExtResult = GetPayChannel(resp.OnsiteTradeRefundResponse.RefundStoreMarketingFee.ToString(),resp.OnsiteTradeRefundResponse.RefundFee.ToString())



                           };
                      }, ref OR, ref ResHeader, ds, Request, () =>
                      resp.OnsiteTradeRefundResponse.FundChange == "N" ?
                      "退款不成功" : "支付接口无返回信息", () => resp.ErrCode + " " + resp.ErrMsg + " " + resp.SubErrCode + " " + resp.SubErrMsg, null);
             // Writes the refund's promotion and marketing fees onto the SR row keyed by this
             // request's CRC.
             ds.RunQuery("Update EB_ORDER_MJ20Q set ACTUALFEE=?,COUPONFEE=? where txtype = 'SR' and CRC=?", new List<dsParams>
              {
                  new dsParams("",resp.OnsiteTradeRefundResponse.RefundBuyPromotionFee.ToString()),
                  new dsParams("",resp.OnsiteTradeRefundResponse.RefundStoreMarketingFee.ToString()),
                  new dsParams("",Request.Header.CRC)
              },CommandType.Text);
            // Confirms the refund only when the original sale (its OUT_ID plus its CRC) is
            // recorded with STATUS 30. A non-empty result means such a row exists.
            if (!string.IsNullOrEmpty(ds.GetStringValue("select 1 from EB_ORDER_MJ20Q where OUT_ID=? and CRC=? and STATUS='30'",new List<dsParams>
            {
                 new dsParams("",dt.Rows[0]["OUT_ID"].ToString()),
                 new dsParams("",dt.Rows[0]["CRC"].ToString())
            }, CommandType.Text)))
            {
                // Same bound as the sale confirmation: at most 5 calls with a 2-second pause after
                // each failure.
                int i=0;
                while (string.IsNullOrEmpty(mj20_ctl.confirm_once(ServerUrl, appkey, appSecret, sessionkey, resp.OnsiteTradeRefundResponse.TradeNo, "refund")))
                {
                    Thread.Sleep(2000);
                    i++;
                    if (i == 5)
                        break;
                }
            }
               return OR; 
        }

        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)

        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// Sends a confirm request carrying the trade number and type ("pay" or "refund" in the
        /// calls above). It returns the reply's TradeNo only when that is non-empty and ErrCode is
        /// empty. Otherwise it throws with ErrCode, ErrMsg, SubErrCode and SubErrMsg joined by
        /// spaces, and the catch passes every exception on unchanged.
        /// </summary>
        public static string confirm(string url,string appkey,string secret,string sessionKey,string trade_no,string type)
        {
             string WXtrade_no="";
            try
            {
                ITopClient client = new DefaultTopClient(url, appkey, secret);
                AlibabaXlifeOnsiteTradeConfirmRequest req = new AlibabaXlifeOnsiteTradeConfirmRequest();
                AlibabaXlifeOnsiteTradeConfirmRequest.OnsiteTradeConfirmRequestDomain OnsiteTradeConfirmRequest_ = new AlibabaXlifeOnsiteTradeConfirmRequest.OnsiteTradeConfirmRequestDomain();
 
                OnsiteTradeConfirmRequest_.TradeNo = trade_no;

                OnsiteTradeConfirmRequest_.Type = type;
                req.OnsiteTradeConfirmRequest_ = OnsiteTradeConfirmRequest_;
                AlibabaXlifeOnsiteTradeConfirmResponse tmall_alibaba_xlife_tradefrom_request_wusce_test_response = client.Execute(req, sessionKey);
                if (!string.IsNullOrEmpty(tmall_alibaba_xlife_tradefrom_request_wusce_test_response.TradeNo) 
                    && string.IsNullOrEmpty(tmall_alibaba_xlife_tradefrom_request_wusce_test_response.ErrCode))
                {
                    WXtrade_no = tmall_alibaba_xlife_tradefrom_request_wusce_test_response.TradeNo;
                }
                else
                {
                    throw new Exception(tmall_alibaba_xlife_tradefrom_request_wusce_test_response.ErrCode + " " + tmall_alibaba_xlife_tradefrom_request_wusce_test_response.ErrMsg + " " + tmall_alibaba_xlife_tradefrom_request_wusce_test_response.SubErrCode + " " + tmall_alibaba_xlife_tradefrom_request_wusce_test_response.SubErrMsg);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return WXtrade_no;
       }

        /// <summary>
        /// Turns a fee pair into the PaymentDetail JSON. With an empty promotion_fee there is one
        /// CH entry for the whole amount. Otherwise there is a PF entry for the promotion and a CH
        /// entry for the remainder; for example, promotion "300" and amount "1000" give PF 300 and
        /// CH 700. Both strings must parse as Int64, or Convert.ToInt64 throws.
        /// </summary>
        public static string GetPayChannel(string promotion_fee, string amount)
        {
            List<PayChannel> listPaychn = new List<PayChannel>();
            if (string.IsNullOrEmpty(promotion_fee))
            {
                PayChannel pc = new PayChannel()
                {
                    Channel = "CH",
                    Fee = amount,
                    PaymentCode = "CH",
                    Name = "支付"
                };
                listPaychn.Add(pc);
            }
            else
            {
                PayChannel pc1 = new PayChannel()
                {
                    Channel = "PF",
                    Fee = promotion_fee,
                    PaymentCode = "PF",
                    Name = "优惠"
                };
                listPaychn.Add(pc1);
                PayChannel pc = new PayChannel()
                {
                    Channel = "CH",
                    Fee = (Convert.ToInt64(amount) - Convert.ToInt64(promotion_fee)).ToString(),
                    PaymentCode = "CH",
                    Name = "支付"
                };
                listPaychn.Add(pc);
            }
           ResultExtOBJ r = new ResultExtOBJ
            {
                PaymentDetail = listPaychn
            };
            return common.common.ObjToJson(r);
        }

    }
  }
