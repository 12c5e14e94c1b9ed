/*
 * Implements the Ictl payment operations against a remote HTTP JSON API whose base address comes
 * from the DLB_Url setting. Barcode sale, order query and refund are implemented; precreate,
 * refundquery, reverse and statement set error code 130 and throw. Each implemented method loads
 * the merchant's DLB_agentNum, DLB_accessKey and DLB_secretKey, builds a small parameter
 * dictionary, sends it through Post or Get, stores the raw reply in ResHeader.ResObj and passes
 * lambdas over the parsed reply to a shared proxy routine that decides the outcome. Post and Get
 * sign every call with timestamp and token headers computed from the secret key, the request path
 * and, for POST, the JSON body.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using System.Web.Script.Serialization;
using Corelib;
using SelriTo.common;
using System.Web.SessionState;

namespace SelriTo.DuoLaBao
{
    internal class dlb_ctl : Ictl
    {
        /// <summary>
        /// Read once when the type is initialized. Every request URL is this value plus an endpoint
        /// path such as /passive/create, and the signed path is taken from the combined URL, so any
        /// path segment in the setting becomes part of the signature.
        /// </summary>
        public static readonly string ServerUrl = ConfigurationSettings.AppSettings["DLB_Url"];

        public precreate_result precreate(Corelib.DataAccess ds, string seq,
            SelriTo.PrecreateRequest Request,
            ref ResponseHeader ResHeader)
        {
            // The code is written to the caller's header before throwing. Because ResHeader is
            // passed by ref, the caller still sees 130 after catching the exception; refundquery,
            // reverse and statement follow the same pattern.
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }



        public OrderResult createandpay(Corelib.DataAccess ds, string seq,
            SelriTo.CreateAndPayRequest Request,
            ref SelriTo.ResponseHeader ResHeader)
        {
            // The credentials are read into locals and then removed, so the payinfo passed on to
            // CandPcheck and createandpay_proxy carries only the remaining settings.
            var payinfo = SelriTo.common.common.get_payinfo(ds, Request.Header, new string[] { "DLB_agentNum", "DLB_accessKey", "DLB_secretKey" });
            string agentNum = payinfo["DLB_agentNum"];
            string secretKey = payinfo["DLB_secretKey"];
            string accessKey = payinfo["DLB_accessKey"];
            payinfo.Remove("DLB_agentNum");
            payinfo.Remove("DLB_accessKey");
            payinfo.Remove("DLB_secretKey");
            OrderResult OR = null;
            // CandPcheck runs before any network call, with the same seq and request that are
            // later handed to the proxy.
            common.Flow.CandPcheck(ds, payinfo, seq, Request, ref ResHeader);

            Dictionary<string, string> postdata = new Dictionary<string, string>();
            postdata.Add("agentNum", agentNum);
            postdata.Add("authCode", Request.RequestParam.DynamicID);
            string agentshopno = "";
            // With DLB_model set to 1, the store code is mapped to a shop number through
            // xf_store_dlb, and a missing or empty mapping falls back to the store code itself.
            // For example, store 0101 with no row sends shopNum 0101. Any other DLB_model value
            // always sends the store code.
            if (ConfigurationSettings.AppSettings["DLB_model"] == "1")
            {
                agentshopno = ds.GetStringValue(@"select xf_duolabaoid from xf_store_dlb 
                            where xf_storecode=?", new List<dsParams>{ new dsParams("xf_storecode", Request.Header.StoreCode)},
                    CommandType.Text);
                postdata.Add("shopNum", string.IsNullOrEmpty(agentshopno) ? Request.Header.StoreCode : agentshopno);
            }
            else
            {
                postdata.Add("shopNum", Request.Header.StoreCode);
            }
            // The header CRC serves as the request number. orderquery and refund send the CRC
            // column of their looked-up row in the same requestNum field.
            postdata.Add("requestNum", Request.Header.CRC);
            postdata.Add("amount", common.common.ConvertFee(Request.RequestParam.TotalFee));
            postdata.Add("source", "API");
            string response = this.Post(ServerUrl + "/passive/create", postdata, Request.Header.CRC, secretKey, accessKey);
            ResHeader.ResObj = response;

            // The reply is parsed from the stored raw text. successs accepts any non-null reply
            // whose result is anything other than fail, including an empty result. waitpayment
            // always reports false.
            micropayRsp resp = common.common.JsonToObj<micropayRsp>(ResHeader.ResObj);
            Func<bool> successs = () =>
                resp != null && resp.result != "fail";
            Func<bool> waitpayment = () => false;
            Func<string> waitpaytip = () => resp.result;
            string[] fields = new string[] { "success", "INIT" };
            // TryGetoffline assigns the captured local OR, and the proxy receives that same
            // variable by ref, so an OrderResult built here is what createandpay returns. It
            // records status 30, the requested total, seq as OutID and an official date from
            // get_ofldate for type SA.
            Action TryGetoffline = () =>
                OR = new OrderResult()
                {
                    OutID = seq,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    RefundOutID = "",
                    RefundTradeNO = "",
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                    BuyerID = "",
                    TXdate = Request.Header.TXDate,
                    TXType = "SA"
                };
            // Both failure texts join the service's errorCode and errorMsg with a space, so code X
            // and message Y give "X Y".
            Func<string> errordata = () => resp.errorCode.ToString() + " " + resp.errorMsg;
            Func<string> createfail = () => resp.errorCode.ToString() + " " + resp.errorMsg;
            // orderquery is passed as a method group, so the proxy can call back into this class's
            // query.
            proxy.createandpay_proxy(successs,waitpayment, fields, waitpaytip, orderquery ,TryGetoffline, ref OR, ref ResHeader, ds, Request, seq, errordata, createfail, payinfo);
            return OR;
        }


        public OrderResult orderquery(Corelib.DataAccess ds,
            SelriTo.OrderQueryRequest Request,
            ref ResponseHeader ResHeader)
        {
            var payinfo = SelriTo.common.common.get_payinfo(ds, Request.Header, new string[] { "DLB_agentNum", "DLB_accessKey", "DLB_secretKey" });
            string agentNum = payinfo["DLB_agentNum"];
            string secretKey = payinfo["DLB_secretKey"];
            string accessKey = payinfo["DLB_accessKey"];
            payinfo.Remove("DLB_agentNum");
            payinfo.Remove("DLB_accessKey");
            payinfo.Remove("DLB_secretKey");
            OrderResult OR = null;
            DataTable dt = new DataTable();
            // orderquerysql fills dt from the request. Row 0 must exist and supply STORECODE and
            // CRC, which become shopNum and requestNum.
            SelriTo.common.common.orderquerysql(ds, ref Request, ref ResHeader,ref dt);
                Dictionary<string, string> postdata = new Dictionary<string, string>();
                postdata.Add("agentNum", agentNum);
                string agentshopno="";
            // This is the same shop number mapping as in createandpay, but keyed by the row's
            // STORECODE instead of the request header.
            if(ConfigurationSettings.AppSettings["DLB_model"] == "1")
            {
                 agentshopno = ds.GetStringValue(@"select xf_duolabaoid from xf_store_dlb 
                    where xf_storecode=?", new List<dsParams>{ new dsParams("xf_storecode", dt.Rows[0]["STORECODE"].ToString())},
                    CommandType.Text);
                  postdata.Add("shopNum", string.IsNullOrEmpty(agentshopno)? dt.Rows[0]["STORECODE"].ToString():agentshopno);
            }
            else
            {
                postdata.Add("shopNum",  dt.Rows[0]["STORECODE"].ToString());
            }
                 postdata.Add("requestNum", dt.Rows[0]["CRC"].ToString());

            // Get signs the path /order/payresult/agentNum/shopNum/requestNum built from postdata,
            // so the key names here must match the ones GetGetDigest reads.
            string response = this.Get(ServerUrl + "/order/payresult", postdata,
                dt.Rows[0]["CRC"].ToString(), secretKey, accessKey);
            // Of the three implemented operations, only this one records the sent parameters in
            // PostObj, as JSON.
            ResHeader.PostObj = common.common.ObjToJson(postdata);
            ResHeader.ResObj = response;
            orderQueryRsp Response = common.common.JsonToObj<orderQueryRsp>(ResHeader.ResObj);
            // orderquery_proxy evaluates these checks: data present, result equal to success, and
            // data.status equal to SUCCESS. querysuccess dereferences data, so it can only be
            // evaluated once data is non-null.
            Func<bool> responserealdata = () => !(Response.data == null);
            Func<bool> sreponsesuccess = () => Response.result == "success";
            Func<bool> querysuccess = () => Response.data.status == "SUCCESS";
            // ActualFee is the service amount times 100 as an integer. orderAmount "12.34" becomes
            // 1234, and Convert.ToInt32 rounds any remaining fraction to the nearest integer, with
            // ties going to even. TotalFee echoes the request, and TXdate is the service's
            // completeTime.
            Action remirdata = () =>
                OR = new OrderResult() 
                {
                    OutID = Request.RequestParam.OutID,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = Convert.ToInt32(Convert.ToDecimal(Response.data.orderAmount)*100).ToString(),
                    CouponFee = "",
                    TradeNO = Response.data.orderNum,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    BuyerID = "",
                    TXdate = Response.data.completeTime
                };
            // A REFUND status becomes a message that carries refundTime; any other status is
            // returned unchanged.
            Func<string> querystatus = () => Response.data.status == "REFUND" ? "状态为REFUND:已退款,退款时间为：" + Response.data.refundTime : Response.data.status;
            Func<string> re = () => Response.errorCode + " " + Response.errorMsg;
            proxy.orderquery_proxy(responserealdata, sreponsesuccess, querysuccess, remirdata, ref OR, ref ResHeader, ds, Request, querystatus, re, () => "支付接口无返回信息", null, "");
            return OR;
        }



        public OrderResult refund(Corelib.DataAccess ds, string seq,
            SelriTo.RefundRequest Request,
            ref SelriTo.ResponseHeader ResHeader)
        {
            var payinfo = SelriTo.common.common.get_payinfo(ds, Request.Header, new string[] { "DLB_agentNum", "DLB_accessKey", "DLB_secretKey" });
            string agentNum = payinfo["DLB_agentNum"];
            string secretKey = payinfo["DLB_secretKey"];
            string accessKey = payinfo["DLB_accessKey"];
            payinfo.Remove("DLB_agentNum");
            payinfo.Remove("DLB_accessKey");
            payinfo.Remove("DLB_secretKey");
            OrderResult OR = null;
            // RFcheck returns the table whose row 0 supplies STORECODE, CRC, OUT_ID and txdate for
            // the sale being refunded.
            DataTable dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);
                Dictionary<string, string> postdata = new Dictionary<string, string>();
                postdata.Add("agentNum", agentNum);
                string agentshopno="";
            if(ConfigurationSettings.AppSettings["DLB_model"] == "1")
            {
                 agentshopno = ds.GetStringValue(@"select xf_duolabaoid from xf_store_dlb 
                    where xf_storecode=?", new List<dsParams>{ new dsParams("xf_storecode", dt.Rows[0]["STORECODE"].ToString())},
                    CommandType.Text);
                  postdata.Add("shopNum", string.IsNullOrEmpty(agentshopno)? dt.Rows[0]["STORECODE"].ToString():agentshopno);
            }
            else
            {
                postdata.Add("shopNum",  dt.Rows[0]["STORECODE"].ToString());
            }
                 // No amount is sent: the order is named only by agentNum, shopNum and requestNum,
                 // and the refunded amount is read from the reply's refundAmount.
                 postdata.Add("requestNum", dt.Rows[0]["CRC"].ToString());

                string response = this.Post(ServerUrl + "/order/refund", postdata, dt.Rows[0]["CRC"].ToString(),secretKey , accessKey);
                ResHeader.ResObj = response;
                orderRefundRsp Respose = common.common.JsonToObj<orderRefundRsp>(ResHeader.ResObj);
                Func<bool> respons = () => !(Respose.data == null);
                Func<bool> responsdata = () => Respose.result == "success";
                // The result combines the reply with the sale row. refundAmount "5.00" gives
                // TotalFee 500, OutID and TXdate come from the sale, and seq fills both
                // RefundOutID and RefundTradeNO.
                Action success = () =>
                 OR = new OrderResult()
                 {
                     TotalFee=Convert.ToInt32(Convert.ToDecimal(Respose.data.refundAmount)*100).ToString(),
                     OutID = dt.Rows[0]["OUT_ID"].ToString(),
                     TradeNO = Respose.data.orderNum,
                     TXdate = dt.Rows[0]["txdate"].ToString(),
                     OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                     TXType = "SR",
                     Status = "30",
                     RefundOutID = seq,
                     RefundTradeNO = seq,
                     BuyerID = ""
                 };
                Func<string> errordata = () => Respose.errorMsg;
                // An empty errorMsg is replaced by a fixed no-reply text, so the failure message
                // is never blank; errordata returns errorMsg unchanged.
                Func<string> refundfail = () => string.IsNullOrEmpty(Respose.errorMsg) ? "支付接口无返回信息" : Respose.errorMsg;
            proxy.refund_proxy(respons, responsdata, success, ref OR, ref ResHeader, ds, Request, errordata, refundfail, null);
            return OR;
        }




        public OrderResult refundquery(Corelib.DataAccess ds,
            SelriTo.RefundQueryRequest Request,
            ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public void reverse(Corelib.DataAccess ds,
            SelriTo.OrderQueryRequest Request,
            ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }

        private string Post(String url, Dictionary<string, String> postdata, String orderID, string secretKey, string accessKey)
        {
            String ecod = "UTF-8";
            try
            {
                HttpUtils _Http = new HttpUtils();
                String timestamp = GetTimeStamp();


                // The body string is built once and used both in the digest and as the sent
                // content, so the signature covers exactly the JSON serialized here.
                String body = DicToJson(postdata);

                String digest = GetPostDigest(url, secretKey, timestamp, body);

                // HashPasswordForStoringInConfigFile with SHA1 returns the digest's SHA1 as
                // upper-case hex, which is sent as the token header.
                String token = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(digest, "SHA1");

                Dictionary<string, string> HeaderPostData = new Dictionary<string, string>();
                HeaderPostData.Add("accessKey", accessKey);
                HeaderPostData.Add("timestamp", timestamp);
                HeaderPostData.Add("token", token);
                String result = _Http.DoPost(url, body, HeaderPostData, ecod);
                return result;

            }
            catch (Exception e)
            {
                // Any failure, including network errors, is rethrown as
                // ArgumentOutOfRangeException carrying only the original message, so the original
                // exception type and stack trace are lost to callers.
                throw new ArgumentOutOfRangeException(e.Message.ToString());
            }

        }

        /// <summary>
        /// 发送Get请求
        /// </summary>
        /// <param name="url">请求url</param>
        /// <param name="data">请求数据</param>
        /// <param name="orderID">订单ID</param>
        /// <returns></returns>
        private string Get(string url, Dictionary<string, string> data, String orderID, string secretKey, string accessKey)
        {

            String ecod = "UTF-8";
            try
            {
                HttpUtils _Http = new HttpUtils();
                String timestamp = GetTimeStamp();


                // A GET has no body, so the digest signs the path extended with the values in
                // data.
                String digest = GetGetDigest(url, secretKey, timestamp, data);

                String token = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(digest, "SHA1");

                Dictionary<string, string> HeaderPostData = new Dictionary<string, string>();
                HeaderPostData.Add("accessKey", accessKey);
                HeaderPostData.Add("timestamp", timestamp);
                HeaderPostData.Add("token", token);
                string result = _Http.DoGet(url, data, HeaderPostData, ecod);
                return result;
            }
            catch (Exception e)
            {
                throw new ArgumentOutOfRangeException(e.Message.ToString());
            }
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static String GetTimeStamp()
        {
            // Returns milliseconds since the Unix epoch in UTC as a decimal string; 1.5 seconds
            // after the epoch yields "1500". The same string goes into the timestamp header and
            // into the digest.
            String stt = Convert.ToInt64(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
            return stt;
        }

        /// <summary>
        /// 获取POST请求摘要原文
        /// </summary>
        /// <param name="url"></param>
        /// <param name="secretKey"></param>
        /// <param name="timestamp"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static string GetPostDigest(string url, string secretKey, string timestamp, string body)
        {

            String digest = "";
            // Only the absolute path of the URL is signed, without scheme, host or query, so a URL
            // ending in /base/passive/create signs /base/passive/create.
            String path = new Uri(url).AbsolutePath;
            digest = String.Format("secretKey={0}&timestamp={1}&path={2}&body={3}", secretKey, timestamp, path, body);
            return digest;

        }

        /// <summary>
        /// 获取GET请求摘要原文
        /// </summary>
        /// <param name="url"></param>
        /// <param name="secretKey"></param>
        /// <param name="timestamp"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetGetDigest(string url, string secretKey, string timestamp, Dictionary<string, string> data)
        {

            String digest = "";
            String path = new Uri(url).AbsolutePath;
            try
            {
                // requestNum takes precedence: agentNum A, shopNum S and requestNum R extend
                // /base/order/payresult to /base/order/payresult/A/S/R. An empty requestNum falls
                // through to the form .../A/S/with/O, and if both are empty the bare path is
                // signed. Dictionary indexing throws on an absent key, such as orderNum when
                // requestNum is empty, and that is rethrown here as ArgumentOutOfRangeException.
                if (!string.IsNullOrEmpty(data["requestNum"]))
                {
                    path = path + "/" + data["agentNum"] + "/" + data["shopNum"] + "/" + data["requestNum"];
                    
                }
                else if (!string.IsNullOrEmpty(data["orderNum"]))
                {
                    path = path+"/"+data["agentNum"]+ "/" + data["shopNum"]+"/with/"+ data["orderNum"];
                }
                
            }
            catch (Exception e)
            {
                throw new ArgumentOutOfRangeException(e.Message.ToString());
            }
            digest = String.Format("secretKey={0}&timestamp={1}&path={2}", secretKey, timestamp, path);
            return digest;
        }

        /// <summary>
        /// 将Dictionary转换为JSON
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static String DicToJson(Dictionary<string, string> dic)
        {
            // JavaScriptSerializer writes the dictionary as a JSON object of string values, for
            // example {"agentNum":"A","source":"API"}.
            return new JavaScriptSerializer().Serialize(dic);
        }
    }
}
