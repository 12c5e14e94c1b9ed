using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelriTo.common;
using Corelib;
using System.Configuration;
using System.Data;
using System.Net;
using System.Security.Cryptography;
using System.IO;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace SelriTo.MelleTec
{
    class sprs_ctl : Ictl
    {
        /// <summary>
        /// 扫码预支付
        /// </summary>
        /// <returns></returns>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            //获取支付参数
            var payinfo = common.common.get_payinfo(ds, Request.Header, "SPRS_CUSID", "SPRS_APPID", "SPRS_KEY");
            string cusid = payinfo["SPRS_CUSID"];
            payinfo.Remove("SPRS_CUSID");
            string appid = payinfo["SPRS_APPID"];
            payinfo.Remove("SPRS_APPID");
            string sign_key = payinfo["SPRS_KEY"];
            payinfo.Remove("SPRS_KEY");
            //响应参数
            precreate_result PR = null;
            Flow.checkcrc(ds, Request.Header, ref ResHeader);
            //构建请求参数
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("cusid", cusid));                                                //商户ID
            l_kv.Add(new KeyValuePair<string, string>("appid", appid));                                                //应用ID
            l_kv.Add(new KeyValuePair<string, string>("version", "11"));                                               //版本号
            l_kv.Add(new KeyValuePair<string, string>("trxamt", Request.RequestParam.TotalFee));                       //支付金额
            l_kv.Add(new KeyValuePair<string, string>("reqsn", seq));                                                   //请求流水
            l_kv.Add(new KeyValuePair<string, string>("paytype", Request.Header.Type == "SPRS_WX" ? "W01" : "A01"));   //支付方式，微信固定为W01，支付宝固定为A01
            l_kv.Add(new KeyValuePair<string, string>("randomstr", seq));                                              //随机数
            l_kv.Add(new KeyValuePair<string, string>("remark", Request.Header.StoreCode));                            //备注，设置为门店号

            //计算请求参数的签名
            string body = RequestBuilder(ref l_kv, null, sign_key);   //调用函数构建请求参数，并将签名结果加入到请求参数中
            string r = webpost(body, ServerUrl + "pay");//发送POST请求

            ResHeader.ResObj = r;
            ResHeader.PostObj = body;


            var payResponse = common.common.JsonToObj<unifiedorderRsp>(ResHeader.ResObj);

            #region 验签
            if (payResponse != null)
            {
                if (payResponse.retcode == "SUCCESS")
                {
                    //待签名的参数
                    List<KeyValuePair<String, String>> keyValues = new List<KeyValuePair<string, string>>();
                    if (!string.IsNullOrEmpty(payResponse.retcode)) keyValues.Add(new KeyValuePair<string, string>("retcode", payResponse.retcode));
                    if (!string.IsNullOrEmpty(payResponse.retmsg)) keyValues.Add(new KeyValuePair<string, string>("retmsg", payResponse.retmsg));
                    if (!string.IsNullOrEmpty(payResponse.cusid)) keyValues.Add(new KeyValuePair<string, string>("cusid", payResponse.cusid));
                    if (!string.IsNullOrEmpty(payResponse.appid)) keyValues.Add(new KeyValuePair<string, string>("appid", payResponse.appid));
                    if (!string.IsNullOrEmpty(payResponse.trxid)) keyValues.Add(new KeyValuePair<string, string>("trxid", payResponse.trxid));
                    if (!string.IsNullOrEmpty(payResponse.chnltrxid)) keyValues.Add(new KeyValuePair<string, string>("chnltrxid", payResponse.chnltrxid));
                    if (!string.IsNullOrEmpty(payResponse.reqsn)) keyValues.Add(new KeyValuePair<string, string>("reqsn", payResponse.reqsn));
                    if (!string.IsNullOrEmpty(payResponse.randomstr)) keyValues.Add(new KeyValuePair<string, string>("randomstr", payResponse.randomstr));
                    if (!string.IsNullOrEmpty(payResponse.trxstatus)) keyValues.Add(new KeyValuePair<string, string>("trxstatus", payResponse.trxstatus));
                    if (!string.IsNullOrEmpty(payResponse.fintime)) keyValues.Add(new KeyValuePair<string, string>("fintime", payResponse.fintime));
                    if (!string.IsNullOrEmpty(payResponse.errmsg)) keyValues.Add(new KeyValuePair<string, string>("errmsg", payResponse.errmsg));
                    if (!string.IsNullOrEmpty(payResponse.payinfo)) keyValues.Add(new KeyValuePair<string, string>("payinfo", payResponse.payinfo));
                    keyValues.Add(new KeyValuePair<string, string>("key", sign_key));
                    var sb = new StringBuilder();
                    foreach (var item in keyValues.OrderBy(a => a.Key))
                    {
                        sb.Append($"{item.Key}={item.Value}&");
                    }
                    if (payResponse.sign != md5LowerCase(sb.ToString().Remove(sb.Length - 1, 1), ""))
                    {
                        throw new Exception("返回的签名错误");
                    }
                }

            }

            #endregion

            common.proxy.precreate_proxy(
                () => payResponse != null,
               () => payResponse.retcode == "SUCCESS" && payResponse.trxstatus == "0000",
                () => PR = new precreate_result
                {
                    OutID = seq,
                    PicUrl = payResponse.payinfo,
                    QRCode = payResponse.payinfo,
                    ExtResult = payResponse.trxid
                },
                ref ResHeader, ds, Request, payinfo, seq,
                () => payResponse.retcode + " " + payResponse.retmsg + " " + payResponse.errmsg,
                () => "支付接口无返回信息"
                );
            return PR;

        }


        /// <summary>
        /// 生成订单并调起支付需要的预支付信息
        /// </summary>
        /// <returns></returns>
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }


        /// <summary>
        /// 订单查询
        /// </summary>
        /// <returns></returns>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {


            var payinfo = common.common.get_payinfo(ds, Request.Header, "SPRS_CUSID", "SPRS_APPID", "SPRS_KEY");
            string cusid = payinfo["SPRS_CUSID"];
            payinfo.Remove("SPRS_CUSID");
            string appid = payinfo["SPRS_APPID"];
            payinfo.Remove("SPRS_APPID");
            string sign_key = payinfo["SPRS_KEY"];
            payinfo.Remove("SPRS_KEY");
            //响应参数
            OrderResult OR = null;
            //查流程表
            DataTable dt = new DataTable();
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);
            //构建请求参数
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("cusid", cusid));                                                //商户ID
            l_kv.Add(new KeyValuePair<string, string>("appid", appid));                                                //应用ID
            l_kv.Add(new KeyValuePair<string, string>("version", "11"));                                               //版本号
            l_kv.Add(new KeyValuePair<string, string>("reqsn", dt.Rows[0]["OUT_ID"].ToString()));                                                   //请求流水
            l_kv.Add(new KeyValuePair<string, string>("randomstr", dt.Rows[0]["OUT_ID"].ToString()));                                              //随机数

            //计算请求参数的签名
            string body = RequestBuilder(ref l_kv, null, sign_key);   //调用函数构建请求参数，并将签名结果加入到请求参数中

            string r = webpost(body, ServerUrl + "query");//发送POST请求

            ResHeader.ResObj = r;
            ResHeader.PostObj = body;


            var Response = common.common.JsonToObj<orderQueryRsp>(ResHeader.ResObj);
            #region 订单类型判断
            if ((Request.Header.Type == "SPRS_WX" && Response != null && Response.trxcode != "VSP501"))
            {
                ResHeader.ErrorCode = "130";
                throw new Exception("交易类型不正确，此单查询的是微信支付的");
            }
            else if ((Request.Header.Type == "SPRS_ZFB" && Response != null && Response.trxcode != "VSP511"))
            {
                ResHeader.ErrorCode = "130";
                throw new Exception("交易类型不正确，此单查询的是支付宝支付的");
            }

            #endregion
            #region 验签
            if (Response != null)
            {
                if (Response.retcode == "SUCCESS")
                {
                    //待签名的参数
                    List<KeyValuePair<String, String>> keyValues = new List<KeyValuePair<string, string>>();
                    if (!string.IsNullOrEmpty(Response.retcode)) keyValues.Add(new KeyValuePair<string, string>("retcode", Response.retcode));
                    if (!string.IsNullOrEmpty(Response.retmsg)) keyValues.Add(new KeyValuePair<string, string>("retmsg", Response.retmsg));
                    if (!string.IsNullOrEmpty(Response.cusid)) keyValues.Add(new KeyValuePair<string, string>("cusid", Response.cusid));
                    if (!string.IsNullOrEmpty(Response.appid)) keyValues.Add(new KeyValuePair<string, string>("appid", Response.appid));
                    if (!string.IsNullOrEmpty(Response.trxid)) keyValues.Add(new KeyValuePair<string, string>("trxid", Response.trxid));
                    if (!string.IsNullOrEmpty(Response.chnltrxid)) keyValues.Add(new KeyValuePair<string, string>("chnltrxid", Response.chnltrxid));
                    if (!string.IsNullOrEmpty(Response.reqsn)) keyValues.Add(new KeyValuePair<string, string>("reqsn", Response.reqsn));
                    if (!string.IsNullOrEmpty(Response.trxcode)) keyValues.Add(new KeyValuePair<string, string>("trxcode", Response.trxcode));
                    if (!string.IsNullOrEmpty(Response.trxamt)) keyValues.Add(new KeyValuePair<string, string>("trxamt", Response.trxamt));
                    if (!string.IsNullOrEmpty(Response.trxstatus)) keyValues.Add(new KeyValuePair<string, string>("trxstatus", Response.trxstatus));
                    if (!string.IsNullOrEmpty(Response.acct)) keyValues.Add(new KeyValuePair<string, string>("acct", Response.acct));
                    if (!string.IsNullOrEmpty(Response.fintime)) keyValues.Add(new KeyValuePair<string, string>("fintime", Response.fintime));
                    if (!string.IsNullOrEmpty(Response.randomstr)) keyValues.Add(new KeyValuePair<string, string>("randomstr", Response.randomstr));
                    if (!string.IsNullOrEmpty(Response.errmsg)) keyValues.Add(new KeyValuePair<string, string>("errmsg", Response.errmsg));
                    keyValues.Add(new KeyValuePair<string, string>("key", sign_key));
                    var sb = new StringBuilder();
                    foreach (var item in keyValues.OrderBy(a => a.Key))
                    {
                        sb.Append($"{item.Key}={item.Value}&");
                    }
                    if (Response.sign != md5LowerCase(sb.ToString().Remove(sb.Length - 1, 1), ""))
                    {
                        throw new Exception("返回的签名错误");
                    }
                }

            }

            #endregion
            string msg = "";
            if (Response != null && Response.trxstatus != "0000")
            {
                switch (Response.trxstatus)
                {
                    case "3045":
                        msg = "交易超时";
                        break;
                    case "3008":
                        msg = "余额不足";
                        break;
                    case "3999":
                        msg = "交易失败";
                        break;
                    case "2008":
                        msg = "交易处理中";
                        break;
                    case "3050":
                        msg = "交易已撤销";
                        break;
                    default:
                        msg = "未知错误";
                        break;
                }


            }
            /*########################
              ##  落单及返回相关信息
              ########################*/
            common.proxy.orderquery_proxy(
                () => Response != null,
                () => Response.retcode == "SUCCESS",
                () => Response.trxstatus == "0000",
                () => OR = new OrderResult
                {
                    OutID = Request.RequestParam.OutID,
                    Status = "30",
                    TotalFee = Response.trxamt,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = Response.trxid,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    TXdate = CheckTimeFormat(Response.fintime).ToString(),
                    BuyerID = "",
                    ExtResult = Response.trxid
                },
                ref OR, ref ResHeader, ds, Request,
                () => "订单状态为：" + Response.trxstatus + "     " + msg,
                () => Response.retcode + " " + Response.retmsg,
                () => "支付接口无返回信息",
                null, ""
                );
            return OR;
        }





        /// <summary>
        /// 退款
        /// </summary>
        /// <returns></returns>
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {

            var payinfo = common.common.get_payinfo(ds, Request.Header, "SPRS_CUSID", "SPRS_APPID", "SPRS_KEY");
            string cusid = payinfo["SPRS_CUSID"];
            payinfo.Remove("SPRS_CUSID");
            string appid = payinfo["SPRS_APPID"];
            payinfo.Remove("SPRS_APPID");
            string sign_key = payinfo["SPRS_KEY"];
            payinfo.Remove("SPRS_KEY");
            //响应参数
            OrderResult OR = null;
            //查流程表
            var dt = Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);


            //构建请求参数
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("cusid", cusid));                                                //商户ID
            l_kv.Add(new KeyValuePair<string, string>("appid", appid));                                                //应用ID
            l_kv.Add(new KeyValuePair<string, string>("version", "11"));                                               //版本号
            l_kv.Add(new KeyValuePair<string, string>("trxamt", Request.RequestParam.RefundAmount));                   //支付金额
            l_kv.Add(new KeyValuePair<string, string>("reqsn", seq));                                                   //请求流水
            l_kv.Add(new KeyValuePair<string, string>("oldreqsn", dt.Rows[0]["OUT_ID"].ToString()));                  //原请求流水
            l_kv.Add(new KeyValuePair<string, string>("randomstr", dt.Rows[0]["OUT_ID"].ToString()));                  //随机数

            //计算请求参数的签名
            string body = RequestBuilder(ref l_kv, null, sign_key);   //调用函数构建请求参数，并将签名结果加入到请求参数中

            string r = webpost(body, ServerUrl + "refund");//发送POST请求

            ResHeader.ResObj = r;
            ResHeader.PostObj = body;

            var Respose = common.common.JsonToObj<orderRefundRsp>(ResHeader.ResObj);
            #region 验签
            if (Respose != null)
            {
                if (Respose.retcode == "SUCCESS")
                {
                    //待签名的参数
                    List<KeyValuePair<String, String>> keyValues = new List<KeyValuePair<string, string>>();
                    if (!string.IsNullOrEmpty(Respose.retcode)) keyValues.Add(new KeyValuePair<string, string>("retcode", Respose.retcode));
                    if (!string.IsNullOrEmpty(Respose.retmsg)) keyValues.Add(new KeyValuePair<string, string>("retmsg", Respose.retmsg));
                    if (!string.IsNullOrEmpty(Respose.cusid)) keyValues.Add(new KeyValuePair<string, string>("cusid", Respose.cusid));
                    if (!string.IsNullOrEmpty(Respose.appid)) keyValues.Add(new KeyValuePair<string, string>("appid", Respose.appid));
                    if (!string.IsNullOrEmpty(Respose.trxid)) keyValues.Add(new KeyValuePair<string, string>("trxid", Respose.trxid));
                    if (!string.IsNullOrEmpty(Respose.reqsn)) keyValues.Add(new KeyValuePair<string, string>("reqsn", Respose.reqsn));
                    if (!string.IsNullOrEmpty(Respose.trxstatus)) keyValues.Add(new KeyValuePair<string, string>("trxstatus", Respose.trxstatus));
                    if (!string.IsNullOrEmpty(Respose.fintime)) keyValues.Add(new KeyValuePair<string, string>("fintime", Respose.fintime));
                    if (!string.IsNullOrEmpty(Respose.errmsg)) keyValues.Add(new KeyValuePair<string, string>("errmsg", Respose.errmsg));
                    if (!string.IsNullOrEmpty(Respose.randomstr)) keyValues.Add(new KeyValuePair<string, string>("randomstr", Respose.randomstr));
                    keyValues.Add(new KeyValuePair<string, string>("key", sign_key));
                    var sb = new StringBuilder();
                    foreach (var item in keyValues.OrderBy(a => a.Key))
                    {
                        sb.Append($"{item.Key}={item.Value}&");
                    }
                    if (Respose.sign != md5LowerCase(sb.ToString().Remove(sb.Length - 1, 1), ""))
                    {
                        throw new Exception("返回的签名错误");
                    }
                }

            }
            #endregion
            /*########################
             ##  落单及返回相关信息
             ########################*/
            common.proxy.refund_proxy(
                () => Respose.retcode == "SUCCESS",
                () => Respose.trxstatus == "0000",
                () => OR = new OrderResult
                {
                    TotalFee = Request.RequestParam.RefundAmount,
                    OutID = dt.Rows[0]["OUT_ID"].ToString(),
                    TradeNO = dt.Rows[0]["TRADE_NO"].ToString(),
                    TXdate = CheckTimeFormat(Respose.fintime).ToString(),
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                    TXType = "SR",
                    Status = "30",
                    RefundOutID = seq,
                    RefundTradeNO = Respose.trxid,
                    BuyerID = "",
                    ExtResult = Respose.trxid
                },
                ref OR, ref ResHeader, ds, Request,
                () => "订单状态为：" + Respose.trxstatus + " （3044：交易超时  3008：余额不足  3999：交易失败）",
                () => Respose.retcode + " " + Respose.retmsg,
               null
                );
            return OR;
        }


        /// <summary>
        /// 退款查询
        /// </summary>
        /// <returns></returns>
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }


        /// <summary>
		/// 取消订单
		/// </summary>
		/// <returns></returns>
		public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }


        /// <summary>
		/// 下载对账单
		/// </summary>
		/// <returns></returns>
		public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new Exception("该支付方式暂不支持该功能");
        }


        #region POST请求
        static string post(string url, ref List<KeyValuePair<String, String>> l_kv, string functionName)
        {

            using (WebClient client = new WebClient())
            {
                string post = RequestBuilder_get(ref l_kv, functionName);
                byte[] re = client.DownloadData(url + post);
                string page = System.Text.Encoding.UTF8.GetString(re); //获取get返回值
                return page;
            }
        }


        static string SB_R(List<KeyValuePair<String, String>> l_kv, string functionName)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < l_kv.Count; i++)
            {
                body.Append((body.Length == 0 ? functionName : "&") + l_kv[i].Key + "=" + l_kv[i].Value);
            }
            return body.ToString();
        }
        #endregion


        #region 请求
        /// <summary>
        /// 构造请求字符串，并用MD5签名后拼接在请求字符串之后
        /// </summary>
        /// <param name="l_kv">所有要放到请求字符串的参数</param>
        /// <param name="functionName">放在请求字符串最前面的前缀</param>
        /// <returns></returns>
        private static string RequestBuilder(ref List<KeyValuePair<String, String>> l_kv, string functionName, string sign_key)
        {
            BuildSign(l_kv, sign_key);
            return SB_R(l_kv, functionName);
        }
        private static string RequestBuilder_get(ref List<KeyValuePair<String, String>> l_kv, string functionName)
        {
            BuildSign(l_kv, "");

            //构造请求字符串
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < l_kv.Count; i++)
            {
                body.Append((body.Length == 0 ? functionName + "?" : "&") + l_kv[i].Key + "=" + l_kv[i].Value);
            }
            return body.ToString();


        }

        private static void BuildSign(List<KeyValuePair<string, string>> l_kv, string sign_key)
        {
            l_kv.Add(new KeyValuePair<string, string>("key", sign_key));
            var sb = new StringBuilder();
            foreach (var item in l_kv.OrderBy(a => a.Key))
            {
                sb.Append($"{item.Key}={item.Value}&");
            }
            l_kv.Add(new KeyValuePair<string, string>("sign", md5LowerCase(sb.ToString().Remove(sb.Length - 1, 1), "")));
            l_kv.Remove(new KeyValuePair<string, string>("key", sign_key));
        }
        #region WEB POST


        public static string webpost(string postdata, string url, string certpath = null, string certpwd = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (certpath != null)
            {
                string fileName = HttpContext.Current.Server.MapPath(certpath);
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request.ClientCertificates.Add(new X509Certificate2(HttpContext.Current.Server.MapPath(certpath), certpwd, X509KeyStorageFlags.MachineKeySet));
            }

            CookieContainer cookieContainer = request.CookieContainer;

            request.KeepAlive = true;

            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            Encoding encoding = Encoding.UTF8;
            byte[] requestBytes = encoding.GetBytes(postdata);
            request.ContentLength = requestBytes.Length;

            Stream requestStream = request.GetRequestStream();
            requestStream.Write(requestBytes, 0, requestBytes.Length);

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader stream = new StreamReader(response.GetResponseStream(), encoding);
            string result = stream.ReadToEnd();
            response.Close();
            return result;
        }

        /// <summary>
        /// 自定义验证  仅在证书无错误时通过
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
                return true;
            return false;
        }
        #endregion
        public static string md5LowerCase(string text, string salt)
        {
            byte[] result = Encoding.UTF8.GetBytes(text + salt);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] output = md5.ComputeHash(result);
            string s = BitConverter.ToString(output).Replace("-", "");
            return s.ToUpper();
        }

        /// <summary>
        /// 时间是否符合yyyymmddhhmmss格式
        /// </summary>
        /// <returns></returns>
        public static DateTime CheckTimeFormat(string yyyymmddhhmmss)
        {
            if (!string.IsNullOrEmpty(yyyymmddhhmmss) && yyyymmddhhmmss.Length == 14)
            {
                DateTime r = DateTime.MinValue;
                string rinput = $"{yyyymmddhhmmss.Substring(0, 4)}/{yyyymmddhhmmss.Substring(4, 2)}/{yyyymmddhhmmss.Substring(6, 2)}";
                rinput += $" {yyyymmddhhmmss.Substring(8, 2)}:{yyyymmddhhmmss.Substring(10, 2)}:{yyyymmddhhmmss.Substring(12, 2)}";

                if (DateTime.TryParse(rinput, out r))
                {

                    return r;
                }
                throw new Exception("日期格式错误");

            }
            throw new Exception("日期格式错误");
        }
        #endregion

        public static bool CheckSign(List<KeyValuePair<String, String>> l_kv)
        {
            bool c = false;
            try
            {
            }
            catch (Exception)
            {

            }
            return c;
        }

        //支付接口URL
        public static readonly string ServerUrl = ConfigurationSettings.AppSettings["SPRS_url"];
    }
}
