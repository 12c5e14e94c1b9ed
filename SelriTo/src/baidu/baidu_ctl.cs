/*
 * Carries out payment operations against an external payment gateway through signed HTTP GET
 * requests. Each supported operation (precreate, createandpay, orderquery, refund) looks up the
 * merchant id and key with get_payinfo and builds a list of parameters. It signs them by hashing
 * the sorted pairs joined with the key through the three-argument BuildSign, then turns the same
 * list into a query string with the one-argument BuildSign and sends it through Get. The reply is
 * stored in ResHeader.ResObj, parsed as JSON or XML, and passed to the matching proxy helper as
 * delegates that test for success and build the result. refundquery, reverse and statement only
 * set error code 130 and throw, and Get logs every outgoing URL through SendLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Corelib;
using System.Data;
using System.Net;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using System.Xml;
using System.IO;
using System.Configuration;
using SelriTo.common;
using SelriTo.baidu;

namespace SelriTo.baidu
{
    /// <summary>
    /// Holds no instance state: configuration comes from the static fields and from a per-call
    /// get_payinfo lookup.
    /// </summary>
    class baidu_ctl : Ictl
    {
        public static string baidu_id = ConfigurationSettings.AppSettings["baidu_id"];
        public static string baidu_key = ConfigurationSettings.AppSettings["baidu_key"];
        /// <summary>
        /// Uses the built-in gateway address when the setting is missing or empty, because every
        /// request URL is formed by appending an endpoint path to this value.
        /// </summary>
        public static string baidu_url = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["baidu_url"]) ? "https://www.baifubao.com" : ConfigurationSettings.AppSettings["baidu_url"];

        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            // Keeps only the last 20 characters, so a 24-character sequence drops its first four
            // characters, and the shortened value is what becomes order_no.
            if (seq.Length > 20) { seq = seq.Substring(seq.Length - 20); }
            // The locals read here shadow the static baidu_id and baidu_key fields, so the
            // per-request values from get_payinfo are the ones used for signing.
            ExtValue extVal = common.common.get_payinfo(ds, Request.Header, new string[] { "baidu_id", "baidu_key" });
            // The credentials are removed right after reading, so extVal no longer carries them
            // when it is handed to the proxy later.
            string baidu_id = extVal["baidu_id"]; extVal.Remove("baidu_id");
            string baidu_key = extVal["baidu_key"]; extVal.Remove("baidu_key");
            precreate_result PR = null;
            common.Flow.checkcrc(ds, Request.Header, ref ResHeader);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("service_code", "1"));
            l_kv.Add(new KeyValuePair<string, string>("sp_no", baidu_id));
            // Local time formatted to seconds, for example 20 characters reduced to a value like
            // 20240105093000 with no separators.
            l_kv.Add(new KeyValuePair<string, string>("order_create_time", DateTime.Now.ToString("yyyyMMddHHmmss")));
            l_kv.Add(new KeyValuePair<string, string>("order_no", seq));
            l_kv.Add(new KeyValuePair<string, string>("goods_name", "GoodsName"));
            l_kv.Add(new KeyValuePair<string, string>("total_amount", Request.RequestParam.TotalFee));
            l_kv.Add(new KeyValuePair<string, string>("currency", "1"));
            l_kv.Add(new KeyValuePair<string, string>("input_charset", "1"));
            l_kv.Add(new KeyValuePair<string, string>("return_url", "https://www.baifubao.com/static/mns_check.html"));
            l_kv.Add(new KeyValuePair<string, string>("pay_type", "1"));
            l_kv.Add(new KeyValuePair<string, string>("version", "2"));
            l_kv.Add(new KeyValuePair<string, string>("sign_method", "1"));
            // The signature is computed over the pairs added so far, so the key is hashed in but
            // never sent; nothing added after this point is covered by it.
            l_kv.Add(new KeyValuePair<string, string>("sign", common.common.MD5(BuildSign(l_kv, baidu_key, ""))));

            // Added after signing, so output_type travels in the query string but is not part of
            // the signed text.
            l_kv.Add(new KeyValuePair<string, string>("output_type", "1"));
            // The query string includes the sign pair, placed in its key-sorted position among the
            // other parameters.
            string result = Get(BuildSign(l_kv), baidu_url + "/o2o/0/code/0/create/0");
            ResHeader.ResObj = result;
            baidu_obj.micropayRsp_data resp = null;
            // A reply that cannot be mapped leaves resp null, and the first delegate below reports
            // exactly that case to the proxy.
            resp = common.common.JsonToObj<baidu_obj.micropayRsp_data>(ResHeader.ResObj);
            extVal.Add("RESULTEXTOBJ", "P");//ExtResult暂时加这个字段,扫码预下单直接成功(暂时与收银台一致)，调用支付宝接口的为A
            // The delegates test for a parsed reply and for ret equal to "0", build the result
            // using the reply content as both the picture URL and the QR code text, and supply the
            // two failure messages.
            proxy.precreate_proxy(() => { if (resp == null) return false; else return true; },
                                        () => { if (resp.ret == "0") return true; else return false; },
                                        () => { PR = new precreate_result { OutID = seq, PicUrl = resp.content, QRCode = resp.content }; },
                                        ref ResHeader, ds, Request, extVal, seq,
                                        () => { return resp.ret + " " + resp.msg; },
                                        () => { return "支付接口无返回信息"; });
            return PR;
        }

        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // Same 20-character trimming as precreate, so the same long sequence maps to the same
            // order_no in every operation.
            if (seq.Length > 20) { seq = seq.Substring(seq.Length - 20); }
            ExtValue extVal = common.common.get_payinfo(ds, Request.Header, new string[] { "baidu_id", "baidu_key" });
            string baidu_id = extVal["baidu_id"]; extVal.Remove("baidu_id");
            string baidu_key = extVal["baidu_key"]; extVal.Remove("baidu_key");

            OrderResult OR = null;
            // Runs the shared pre-payment check before anything is sent, with extVal already
            // stripped of the credentials.
            common.Flow.CandPcheck(ds, extVal, seq, Request, ref ResHeader);

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            // DynamicID supplies the customer's pay code for this direct-charge request.
            l_kv.Add(new KeyValuePair<string, string>("pay_code", Request.RequestParam.DynamicID));
            l_kv.Add(new KeyValuePair<string, string>("service_code", "1"));
            l_kv.Add(new KeyValuePair<string, string>("sp_no", baidu_id));
            l_kv.Add(new KeyValuePair<string, string>("order_create_time", DateTime.Now.ToString("yyyyMMddHHmmss")));
            l_kv.Add(new KeyValuePair<string, string>("order_no", seq));
            // The subject is URL-encoded in GBK so it can go into the query string as is; when
            // signing, BuildSign decodes it back so the hash covers the plain text.
            l_kv.Add(new KeyValuePair<string, string>("goods_name", HttpUtility.UrlEncode(Request.RequestParam.Subject,Encoding.GetEncoding("GBK"))));
            l_kv.Add(new KeyValuePair<string, string>("total_amount", Request.RequestParam.TotalFee));
            l_kv.Add(new KeyValuePair<string, string>("currency", "1"));
            l_kv.Add(new KeyValuePair<string, string>("input_charset", "1"));
            l_kv.Add(new KeyValuePair<string, string>("version", "2"));
            l_kv.Add(new KeyValuePair<string, string>("sign_method", "1"));
            // Hashes with GetMD5, which encodes the text with Encoding.Default before hashing,
            // unlike the other operations that call common.MD5.
            l_kv.Add(new KeyValuePair<string, string>("sign", GetMD5(BuildSign(l_kv, baidu_key, ""))));

            string result = Get(BuildSign(l_kv), baidu_url + "/o2o/0/b2c/0/api/0/pay/0");
            ResHeader.ResObj =result;//返回值得赋值
            // The branch is chosen by a plain substring test on the raw reply, and each side maps
            // the text to a different reply type.
            if (result.Contains("OK"))
            {
                baidu_obj.micropayRsp_data2 resp = null;
                resp = common.common.JsonToObj<baidu_obj.micropayRsp_data2>(ResHeader.ResObj);
                // orderquery is passed as a method group so the proxy can call it, and the builder
                // fills Status "30" and the same gateway order_no into both OutID and TradeNO.
                proxy.createandpay_proxy(() => { if (resp == null) return false; else return true; },
                                            () => { if (resp.ret == "0") return true; else return false; },
                                            new string[] { }, () => { return resp.ret; }, orderquery,
                                            () => { OR = new OrderResult { OutID = resp.content.order_no,
                                                                           Status = "30",
                                                                           TotalFee = Request.RequestParam.TotalFee,
                                                                           ActualFee = "",
                                                                           CouponFee = "",
                                                                           TradeNO = resp.content.order_no,
                                                                           RefundOutID = "",
                                                                           RefundTradeNO = "",
                                                                           OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                                                                           BuyerID = "",
                                                                           TXdate = Request.Header.TXDate
                                                                           ,TXType = "SA",
                                                                           ExtResult = ""
                                                }; },
                                            ref OR, ref ResHeader, ds, Request, seq,
                                            () => { return resp.ret.ToString() + " " + resp.msg.ToString(); },
                                            () => { return resp.ret.ToString() + " " + resp.msg.ToString(); },
                                            extVal);
            }
            else
            {
                baidu_obj.micropayRsp_data resp = null;
                resp = common.common.JsonToObj<baidu_obj.micropayRsp_data>(ResHeader.ResObj);              
                // Joins ret and msg with no separator, so ret "1" and msg "fail" give the message
                // "1fail".
                throw new Exception(resp.ret + resp.msg);
            }

            return OR;
        }

        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ExtValue extVal = common.common.get_payinfo(ds, Request.Header, new string[] { "baidu_id", "baidu_key" });
            string baidu_id = extVal["baidu_id"]; extVal.Remove("baidu_id");
            string baidu_key = extVal["baidu_key"]; extVal.Remove("baidu_key");

            OrderResult OR = null;
            DataTable dt = new DataTable();
             // Fills dt and may adjust Request and ResHeader through the ref parameters before the
             // gateway is queried.
             common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);

             

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("sp_no", baidu_id));
            // OutID wins over TradeNO; when both are empty, no order_no pair is added and the
            // request is still signed and sent.
            if (!string.IsNullOrEmpty(Request.RequestParam.OutID))
            { l_kv.Add(new KeyValuePair<string, string>("order_no", Request.RequestParam.OutID)); }
            else if (!string.IsNullOrEmpty(Request.RequestParam.TradeNO))
            { l_kv.Add(new KeyValuePair<string, string>("order_no", Request.RequestParam.TradeNO)); }
            
            l_kv.Add(new KeyValuePair<string, string>("input_charset", "1"));
            l_kv.Add(new KeyValuePair<string, string>("version", "2"));
            l_kv.Add(new KeyValuePair<string, string>("sign_method", "1"));            
            l_kv.Add(new KeyValuePair<string, string>("sign", common.common.MD5(BuildSign(l_kv, baidu_key, ""))));

            string result = Get(BuildSign(l_kv), baidu_url + "/o2o/0/b2c/0/api/0/query_trans/0");
            ResHeader.ResObj = result;
            // JObject.Parse throws on a reply that is not JSON, so a malformed reply ends here as
            // an exception rather than reaching the proxy.
            JObject json = JObject.Parse(result);
            if (json["ret"].ToString() == "0")
            {
                baidu_obj.micropayRsp_data2 resp = null;
                resp = common.common.JsonToObj<baidu_obj.micropayRsp_data2>(ResHeader.ResObj);
                // Three separate tests are passed in order: parsed, ret equal to "0", and
                // pay_result equal to "2", which is the only value treated as paid here.
                proxy.orderquery_proxy(() => { if (resp == null) return false; else return true; },
                                            () => { if (resp.ret == "0") return true; else return false; },
                                            () => { if (resp.content.pay_result == "2") return true; else return false; },
                                            () => { OR = new OrderResult { OutID = resp.content.order_no,
                                                                           Status = "30",
                                                                           TotalFee = resp.content.total_amount, 
                                                                           ActualFee = "",
                                                                           CouponFee = "",
                                                                           TradeNO = resp.content.order_no,
                                                                           RefundOutID = resp.content.bfb_order_no,
                                                                           RefundTradeNO = "",
                                                                           BuyerID = "",
                                                                           ExtResult = ""
                                                }; },
                                             ref OR, ref ResHeader, ds, Request,
                                            () => { return "订单状态为：" + resp.content.pay_result + " （1未支付 4退款成功）"; },
                                            () => { return resp.msg; },
                                                   () => { return "支付接口无返回信息"; }, null, "");
            }
            else
            {
                // A non-zero ret becomes an exception carrying the gateway's msg text, and the
                // proxy is never called.
                throw new Exception(json["msg"].ToString());
            }

            return OR;
        }

        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            if (seq.Length > 20) { seq = seq.Substring(seq.Length - 20); }
            OrderResult OR = null;

            ExtValue extVal = common.common.get_payinfo(ds, Request.Header, new string[] { "baidu_id", "baidu_key" });
            string baidu_id = extVal["baidu_id"]; extVal.Remove("baidu_id");
            string baidu_key = extVal["baidu_key"]; extVal.Remove("baidu_key");

            // RFcheck returns the stored order rows; an empty table means no matching order, so
            // the refund stops before anything is sent.
            DataTable dt = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, extVal);
            if (dt.Rows.Count == 0) { throw new Exception("该订单不存在！"); }

            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("service_code", "2"));
            l_kv.Add(new KeyValuePair<string, string>("input_charset", "1"));
            l_kv.Add(new KeyValuePair<string, string>("sign_method", "1"));//1md5 2rsa
            l_kv.Add(new KeyValuePair<string, string>("output_type", "1"));
            l_kv.Add(new KeyValuePair<string, string>("output_charset", "1"));
            // Stored already percent-encoded so it survives in the query string; BuildSign with
            // type "Return" swaps in the unencoded address only for the signing text.
            l_kv.Add(new KeyValuePair<string, string>("return_url", @"https%3a%2f%2fwww.baifubao.com%2fstatic%2fmns_check.html"));
            l_kv.Add(new KeyValuePair<string, string>("version", "2"));
            l_kv.Add(new KeyValuePair<string, string>("sp_no", baidu_id));
            if (!string.IsNullOrEmpty(Request.RequestParam.OutID))
            { l_kv.Add(new KeyValuePair<string, string>("order_no", Request.RequestParam.OutID)); }
            else if (!string.IsNullOrEmpty(Request.RequestParam.TradeNO))
            { l_kv.Add(new KeyValuePair<string, string>("order_no", Request.RequestParam.TradeNO)); }            
            l_kv.Add(new KeyValuePair<string, string>("cashback_amount", Request.RequestParam.RefundAmount));
            l_kv.Add(new KeyValuePair<string, string>("cashback_time", DateTime.Now.ToString("yyyyMMddHHmmss")));
            l_kv.Add(new KeyValuePair<string, string>("currency", "1"));//币种
            // The refund number reuses the same OutID-then-TradeNO choice as order_no, so both
            // fields carry the same value.
            if (!string.IsNullOrEmpty(Request.RequestParam.OutID))
            { l_kv.Add(new KeyValuePair<string, string>("sp_refund_no", Request.RequestParam.OutID)); }
            else if (!string.IsNullOrEmpty(Request.RequestParam.TradeNO))
            { l_kv.Add(new KeyValuePair<string, string>("sp_refund_no", Request.RequestParam.TradeNO)); }

            // The "Return" type makes the signing text use the plain return_url while the request
            // keeps the encoded one.
            l_kv.Add(new KeyValuePair<string, string>("sign", common.common.MD5(BuildSign(l_kv, baidu_key,"Return"))));

            string result = Get(BuildSign(l_kv), baidu_url + "/api/0/refund");
            ResHeader.ResObj = result;
            // The refund endpoint answers in XML, so the reply is loaded as a document and read
            // from its response element.
            XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.LoadXml(ResHeader.ResObj);
            XmlNode root = xmldoc.SelectSingleNode("response");
           // Both success tests check ret_code equal to "1"; a missing element makes
           // SelectSingleNode return null and the delegate throw.
           proxy.refund_proxy(() => { return (root.SelectSingleNode("ret_code").InnerText == "1"); },
                              () => { return (root.SelectSingleNode("ret_code").InnerText == "1"); },
                              () => { OR = new OrderResult { TotalFee = root.SelectSingleNode("cashback_amount").InnerText,
                                                             OutID = root.SelectSingleNode("bfb_order_no").InnerText, 
                                                             TradeNO = root.SelectSingleNode("order_no").InnerText, 
                                                             TXdate=DateTime.Now.ToString(), 
                                                             OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq), 
                                                             TXType = "SR", Status = "30",
                                                             RefundOutID = seq,//退款单号
                                                             RefundTradeNO = seq,//退款单号
                                                             BuyerID = "",
                                                             ExtResult=""}; },
                              ref OR, ref ResHeader, ds, Request, 
                                                   () => { return root.SelectSingleNode("ret_code").InnerText + "退款失败"; },
                                                   () => { return root.SelectSingleNode("ret_code").InnerText + "退款失败"; },
                                                   null
                        );
            return OR;
        }

        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // The error code is set on the header before throwing, so it stays in ResHeader
            // alongside the exception message.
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



        #region

        /// <summary>
        /// Builds the text to be hashed: the pairs sorted by key, joined as key=value with '&amp;',
        /// with the merchant key appended last and not sorted in.
        /// </summary>
        private static string BuildSign(List<KeyValuePair<string, string>> l_kv, string vendor_key,string type)
        {
            StringBuilder sb = new StringBuilder();
            // Sorting uses the default string comparer on keys; equal keys keep their insertion
            // order because OrderBy is stable.
            l_kv = l_kv.OrderBy(a => a.Key).ToList();
            foreach (KeyValuePair<string, string> kv in l_kv)
            {
               if (type == "Return")//退货组装sign专用，因为路径地址有个分号，传参数时会识别为分号，导致识别不了，所以组装sign时需不变，然后在传参时将参数进行encode，这样才不影响sign组装，也可以将分号传上去
                {                    
                    // KeyValuePair.ToString gives "[key, value]", so this test matches when either
                    // the key or the value contains return_url.
                    if (kv.ToString().Contains("return_url"))
                    {
                        sb.Append(string.Format("&return_url=https://www.baifubao.com/static/mns_check.html", kv.Key, kv.Value));//只替换这里，不影响本体requestparam参数
                    }
                    else
                    {
                        sb.Append(string.Format("&{0}={1}", kv.Key, kv.Value));
                    }
                }
                else
                {
                    // Decoding in GBK undoes the encoding done in createandpay; a plain value such
                    // as "GoodsName" passes through unchanged.
                    if (kv.ToString().Contains("goods_name")) //商品名称如果为中文，那么解析时需要转为GBK（百度要求），然后做加密
                    {
                        sb.Append(string.Format("&{0}={1}", kv.Key, HttpUtility.UrlDecode(kv.Value, Encoding.GetEncoding("GBK"))));
                    }
                    else
                    {
                        sb.Append(string.Format("&{0}={1}", kv.Key, kv.Value));
                    }
                }
            }
            // For pairs b=2 and a=1 with key K, the result is a=1&b=2&key=K.
            sb.Append("&key=" + vendor_key);
            // Drops the leading '&' left by the first pair; callers always pass a non-empty list,
            // so there is at least one character to remove.
            sb.Remove(0, 1);         
            string result = sb.ToString();
            return result;
        }

        /// <summary>
        /// Builds the request query string from the same pairs, sorted by key and joined with
        /// '&amp;', with a leading '?' and no merchant key.
        /// </summary>
        private static string BuildSign(List<KeyValuePair<string, string>> l_kv)
        {
            StringBuilder sb = new StringBuilder();
            l_kv = l_kv.OrderBy(a => a.Key).ToList();
            foreach (KeyValuePair<string, string> kv in l_kv)
            {
                sb.Append(string.Format("&{0}={1}", kv.Key, kv.Value));
            }
            // For pairs sign=X and a=1 this gives ?a=1&sign=X; values are used exactly as stored,
            // with no further encoding.
            string result = "?" + sb.Remove(0, 1).ToString();
            return result;
        }

        /// <summary>
        /// Sends the request as a GET by appending the query string to the endpoint URL, and
        /// returns the body decoded as GBK.
        /// </summary>
        public static string Get(string postdata, string url)
        {
            using (WebClient webClient = new WebClient()) 
            {                   
                 // Logs the full URL before the request, so a call that throws inside DownloadData
                 // is still recorded.
                 SendLog("时间：" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + " 发送数据为：" + url + postdata);
                url += postdata;
                byte[] TransData = webClient.DownloadData(url);
                // Decoding as GBK is needed because the gateway replies in that encoding, and
                // other encodings would garble the text before JSON or XML parsing.
                string result = Encoding.GetEncoding("GBK").GetString(TransData);//返回结果为GBK,不加这个之后会不能解析
                return result;
            }
        }


        /// <summary>
        /// Appends one entry to a per-day file in a Logs folder under the application root and
        /// creates the folder if it does not exist.
        /// </summary>
        public static void SendLog(string log)
        {
                string LogPath = System.Web.Hosting.HostingEnvironment.MapPath("/") + "Logs";
                log = "\r\n*" + log;
                // The date in the file name starts a new file each day, for example
                // Log_2024_01_05.txt.
                string file = LogPath + "\\Log_" + System.DateTime.Now.Date.ToString("yyyy_MM_dd") + ".txt";
                if (!System.IO.Directory.Exists(LogPath)) System.IO.Directory.CreateDirectory(LogPath);
                // The shared LogLock serializes writes, so concurrent requests do not open the
                // same file for appending at the same time.
                lock (common.common.LogLock)
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(file, true);
                    sw.Write(log);
                    sw.Close();
                }
        }

        
        /// <summary>
        /// Hashes the text after encoding it with Encoding.Default, so the bytes depend on the
        /// system code page.
        /// </summary>
        public static string GetMD5(string encryptString)
        {
            byte[] result = Encoding.Default.GetBytes(encryptString);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] output = md5.ComputeHash(result);
            // BitConverter gives dash-separated pairs such as "AB-01"; removing the dashes leaves
            // 32 hex characters for the 16-byte hash.
            string encryptResult = BitConverter.ToString(output).Replace("-", "");
            encryptResult.ToLower();
            return encryptResult;
        }
        #endregion
    }

}
