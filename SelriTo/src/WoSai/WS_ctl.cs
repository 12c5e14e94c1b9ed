/*
 * Adapts the common.Ictl payment interface to a remote payment service at ServerUrl. precreate,
 * createandpay, orderquery and refund follow the same path. Each one resolves a terminal serial
 * and key, builds a sorted JSON body, posts it through webpost with an MD5-based Authorization
 * header, then parses the reply into WS_obj types. It then hands lambdas to a common.proxy method,
 * which decides success and fills the result and ResHeader. A seller with no stored terminal first
 * gets one activated with the vendor credentials from get_payinfo, and the new terminal is saved
 * to EB_SELLER_WS. refundquery, reverse and statement set error code 130 and throw.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Corelib;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using System.Web;
using System.Web.Hosting;

namespace SelriTo.WoSai
{
    /// <summary>
    /// Keeps no instance state; every setting it reads is static and loaded from appSettings at
    /// type initialization.
    /// </summary>
    class WS_ctl : common.Ictl
    {
        #region 受钱吧
        //远端地址(生成环境)
        public static readonly string ServerUrl = string.IsNullOrEmpty(ConfigurationSettings.AppSettings["WS_Url"]) ? "https://api.shouqianba.com" : ConfigurationSettings.AppSettings["WS_Url"];

        /// <summary>
        /// Defaults from configuration; each request takes its own copy, which the per-seller path
        /// overwrites.
        /// </summary>
        public static string code = ConfigurationSettings.AppSettings["WS_code"];
        public static string terminal_sn = ConfigurationSettings.AppSettings["WS_terminal_sn"];
        public static string terminal_key = ConfigurationSettings.AppSettings["WS_terminal_key"];
        /// <summary>
        /// Returns a QR order for the request. PR stays null unless the proxy runs the result
        /// builder, so a caller can get null back.
        /// </summary>
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            //初始化各参数
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "WS_Vendor_sn", "WS_Vendor_key" });
            string Vendor_sn = payinfo["WS_Vendor_sn"]; payinfo.Remove("WS_Vendor_sn");//收钱吧的服务商序列号，已经加入公共配置库
            string Vendor_key = payinfo["WS_Vendor_key"]; payinfo.Remove("WS_Vendor_key");//收钱吧的服务商密钥
            string terminal_sn = WS_ctl.terminal_sn, terminal_key = WS_ctl.terminal_key;
            WS_obj.micropayRsp_data resp = null;
            precreate_result PR = null;
            // Runs before any database lookup or network request in this method.
            common.Flow.checkcrc(ds, Request.Header, ref ResHeader);

            DataTable dt = new DataTable();
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            String Rdata = "";
            string finpay = "";
            // Maps the request type to the payway code: WS_ZFB gives "1" and WS_WX gives "3". Any
            // other type leaves payway as an empty string in the body.
            if (Request.Header.Type == "WS_ZFB")
            {
                finpay = "1";
            }
            else if (Request.Header.Type == "WS_WX")
            {
                finpay = "3";
            }
            // When SellerID is set, the per-merchant terminal from EB_SELLER_WS replaces this
            // request's terminal_sn and terminal_key; when it is empty, the configured
            // terminal is used as loaded.
            if (!string.IsNullOrEmpty(Request.Header.SellerID))
            {
                dt = new DataTable();
                //这时的SELLERID已经不是SELLERID，而是收钱吧终端上送的商户ID
                dt = ds.GetTable("select * from EB_SELLER_WS where EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                // An empty or DBNull WS_TERMINAL_SN (DBNull.ToString() is "") means this seller
                // has no terminal yet, so one is activated.
                if (string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_SN"].ToString()))
                {

                    l_kv = new List<KeyValuePair<string, string>>();
                    l_kv.Add(new KeyValuePair<string, string>("code", dt.Rows[0]["WS_CODE"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("type", "50"));
                    // A new GUID is sent as device_id on every activation, so each activation
                    // registers a distinct device.
                    l_kv.Add(new KeyValuePair<string, string>("device_id", Guid.NewGuid().ToString()));
                    // BuildSign only serializes the pairs; the vendor key is applied later, inside
                    // webpost's Authorization header.
                    string SignStr1 = BuildSign(l_kv, Vendor_key, Vendor_sn);
                    Rdata = webpost(SignStr1, ServerUrl + "/terminal/activate", Vendor_key, Vendor_sn);//接口执行方法
                    WS_obj.ReturnParameter model_user = common.common.JsonToObj<WS_obj.ReturnParameter>(Rdata);
                    // Any result_code other than "200" aborts with the service's error_message,
                    // and nothing is written to the table.
                    if (model_user.result_code.ToString() != "200") throw new Exception(model_user.error_message);
                    terminal_sn = model_user.biz_response.terminal_sn;
                    terminal_key = model_user.biz_response.terminal_key;

                    // Stores the new terminal, so the next request for this seller takes the else
                    // branch instead of activating again.
                    ds.RunQuery("UPDATE EB_SELLER_ws SET WS_TERMINAL_SN = '" + SqlText(terminal_sn) + "', WS_TERMINAL_KEY = '" + SqlText(terminal_key) + "' WHERE EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                    l_kv.Clear();
                }
                else
                {
                    terminal_sn = dt.Rows[0]["WS_TERMINAL_SN"].ToString();
                    terminal_key = dt.Rows[0]["WS_TERMINAL_KEY"].ToString();
                }
            }

            l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("terminal_sn", terminal_sn));
            // seq is sent as client_sn, the order number the aggregator uses to identify this
            // order; orderquery sends the stored OUT_ID (seq) again.
            l_kv.Add(new KeyValuePair<string, string>("client_sn", seq));//原寄者
            // TotalFee is sent as the request's string unchanged; no unit conversion happens here.
            l_kv.Add(new KeyValuePair<string, string>("total_amount", Request.RequestParam.TotalFee));
            l_kv.Add(new KeyValuePair<string, string>("payway", finpay));//
            l_kv.Add(new KeyValuePair<string, string>("subject", "交易简介"));
            l_kv.Add(new KeyValuePair<string, string>("operator", Request.Header.TillID));
            // Payment calls are authorized with the terminal pair, while activation uses the
            // vendor pair.
            string SignStr2 = BuildSign(l_kv, terminal_key, terminal_sn);
            Rdata = webpost(SignStr2, ServerUrl + "/upay/v2/precreate", terminal_key, terminal_sn);//接口执行方法
            // The raw reply text is kept on ResHeader before it is parsed.
            ResHeader.ResObj = Rdata;
            resp = common.common.JsonToObj<WS_obj.micropayRsp_data>(ResHeader.ResObj);
            payinfo.Add("RESULTEXTOBJ", "P");
            // The lambdas run in this order: whether a reply exists, whether the business result
            // is PRECREATE_SUCCESS, a builder for PR, and then two texts for the failure cases,
            // one built from the reply's error fields and one fixed text for an empty reply.
            common.proxy.precreate_proxy(() =>
            {
                return resp != null;
            }, () =>
            {
                return resp.biz_response.result_code == "PRECREATE_SUCCESS";
            }, () =>
            {
                // PicUrl and QRCode both take the same image URL, and OutID echoes the local
                // sequence.
                PR = new precreate_result
                {
                    OutID = seq,
                    PicUrl = resp.biz_response.data.qr_code_image_url,
                    QRCode = resp.biz_response.data.qr_code_image_url,
                };
            }, ref ResHeader, ds, Request, payinfo, seq, () =>
            {
                return resp.error_code + " " + resp.error_message;
            }, () =>
            {
                return "支付接口无返回信息";
            });

            return PR;

        }
        /// <summary>
        /// Barcode payment. Unlike precreate, the terminal is resolved, and possibly activated,
        /// before the common CandPcheck runs.
        /// </summary>
        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            //初始化各个参数
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "WS_Vendor_sn", "WS_Vendor_key" });
            string Vendor_sn = payinfo["WS_Vendor_sn"]; payinfo.Remove("WS_Vendor_sn");//收钱吧的服务商序列号，已经加入公共配置库
            string Vendor_key = payinfo["WS_Vendor_key"]; payinfo.Remove("WS_Vendor_key");//收钱吧的服务商密钥
            string terminal_sn = WS_ctl.terminal_sn, terminal_key = WS_ctl.terminal_key;

            string Rdata = "";
            DataTable dt = new DataTable();
            WS_obj.micropayRsp_data resp = null;
            OrderResult OR = null;
            List<KeyValuePair<string, string>> l_kv = null;
            if (!string.IsNullOrEmpty(Request.Header.SellerID))
            {
                dt = new DataTable();
                dt = ds.GetTable("select * from EB_SELLER_WS where EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                if (string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_SN"].ToString()))
                {

                    l_kv = new List<KeyValuePair<string, string>>();
                    l_kv.Add(new KeyValuePair<string, string>("code", dt.Rows[0]["WS_CODE"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("type", "50"));
                    l_kv.Add(new KeyValuePair<string, string>("device_id", Guid.NewGuid().ToString()));
                    string SignStr1 = BuildSign(l_kv, Vendor_key, Vendor_sn);
                    Rdata = webpost(SignStr1, ServerUrl + "/terminal/activate", Vendor_key, Vendor_sn);//接口执行方法

                    WS_obj.ReturnParameter model_user = common.common.JsonToObj<WS_obj.ReturnParameter>(Rdata);
                    if (model_user.result_code.ToString() != "200") throw new Exception(model_user.error_message);
                    terminal_sn = model_user.biz_response.terminal_sn;
                    terminal_key = model_user.biz_response.terminal_key;

                    ds.RunQuery("UPDATE EB_SELLER_ws SET WS_TERMINAL_SN = '" + SqlText(terminal_sn) + "', WS_TERMINAL_KEY = '" + SqlText(terminal_key) + "' WHERE EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                    l_kv.Clear();
                }
                else
                {
                    terminal_sn = dt.Rows[0]["WS_TERMINAL_SN"].ToString();
                    terminal_key = dt.Rows[0]["WS_TERMINAL_KEY"].ToString();
                }
            }
            // Receives payinfo after the vendor entries have been removed.
            common.Flow.CandPcheck(ds, payinfo, seq, Request, ref ResHeader);

            string finpay = "";

            if (Request.Header.Type == "WS_ZFB")
            {
                finpay = "1";
            }
            else if (Request.Header.Type == "WS_WX")
            {
                finpay = "3";
            }
            l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("terminal_sn", terminal_sn));
            l_kv.Add(new KeyValuePair<string, string>("client_sn", seq));//原寄对象
            l_kv.Add(new KeyValuePair<string, string>("payway", finpay));//
            l_kv.Add(new KeyValuePair<string, string>("total_amount", Request.RequestParam.TotalFee));
            // dynamic_id carries the buyer's barcode taken from DynamicID.
            l_kv.Add(new KeyValuePair<string, string>("dynamic_id", Request.RequestParam.DynamicID));//条码号
            l_kv.Add(new KeyValuePair<string, string>("operator", Request.Header.TillID));
            // subject depends on WS_Adress. "WuX" sends the store code. Any other non-empty value
            // sends no subject. Unset or empty sends the store name looked up through
            // XF_STORE@DBLINK.
            if (!string.IsNullOrEmpty(ConfigurationSettings.AppSettings["WS_Adress"]))
            {
                if (ConfigurationSettings.AppSettings["WS_Adress"] == "WuX")
                {
                    l_kv.Add(new KeyValuePair<string, string>("subject", Request.Header.StoreCode));
                }
            }
            else
            {
                l_kv.Add(new KeyValuePair<string, string>("subject", ds.GetStringValue("SELECT XF_NAME FROM XF_STORE@DBLINK WHERE XF_STORECODE='" + SqlText(Request.Header.StoreCode) + "'", null)));
            }
            string SignStr2 = BuildSign(l_kv, terminal_key, terminal_sn);
            // Unlike precreate, the pay call sends the buyer's code and expects a final result
            // such as PAY_SUCCESS.
            Rdata = webpost(SignStr2, ServerUrl + "/upay/v2/pay", terminal_key, terminal_sn);//接口执行方法
            ResHeader.ResObj = Rdata;
            resp = common.common.JsonToObj<WS_obj.micropayRsp_data>(ResHeader.ResObj);
            // Passes the top-level "200" check, the PAY_SUCCESS check, "PAY_IN_PROGRESS" beside a
            // lambda that reports the current business code, and orderquery itself, so the proxy
            // has a way to query the order.
            common.proxy.createandpay_proxy(() =>
            {
                return resp.result_code == "200";
            }, () =>
            {
                return resp.biz_response.result_code == "PAY_SUCCESS";
            },
            new string[] { "PAY_IN_PROGRESS" }, () =>
            {
                return resp.biz_response.result_code;
            }, orderquery, () =>
            {
                // A successful sale is recorded with Status "30" and TXType "SA". SN and TradeNO
                // come from the reply, and OfficialDate comes from get_ofldate for "SA".
                OR = new OrderResult
                {
                    SN = resp.biz_response.data.sn,
                    OutID = seq,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = resp.biz_response.data.trade_no,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),

                    BuyerID = "",
                    TXdate = Request.Header.TXDate,
                    TXType = "SA",
                    ExtResult = "",
                };
            }, ref OR, ref ResHeader, ds, Request, seq, () =>
            {
                // This text comes from business-level error fields, while the next lambda uses the
                // top-level ones.
                return resp.biz_response.error_code.ToString() + " " + resp.biz_response.error_message.ToString();
            }, () =>
            {
                return resp.error_code.ToString() + " " + resp.error_message.ToString();
            }, payinfo);


            return OR;
        }
        /// <summary>
        /// Queries one order. The terminal is resolved twice: the first block may activate and
        /// store one, and the second block re-reads the row and demands both columns.
        /// </summary>
        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            //初始化各个参数
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "WS_Vendor_sn", "WS_Vendor_key" });
            string Vendor_sn = payinfo["WS_Vendor_sn"]; payinfo.Remove("WS_Vendor_sn");//收钱吧的服务商序列号，已经加入公共配置库
            string Vendor_key = payinfo["WS_Vendor_key"]; payinfo.Remove("WS_Vendor_key");//收钱吧的服务商密钥
            string terminal_sn = WS_ctl.terminal_sn, terminal_key = WS_ctl.terminal_key;
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            DataTable dt = new DataTable();
            String Rdata = "";
            if (!string.IsNullOrEmpty(Request.Header.SellerID))
            {
                dt = new DataTable();
                dt = ds.GetTable("select * from EB_SELLER_WS where EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                if (string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_SN"].ToString()))
                {
                    l_kv = new List<KeyValuePair<string, string>>();
                    l_kv.Add(new KeyValuePair<string, string>("code", dt.Rows[0]["WS_CODE"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("type", "50"));
                    l_kv.Add(new KeyValuePair<string, string>("device_id", Guid.NewGuid().ToString()));
                    string SignStr1 = BuildSign(l_kv, Vendor_key, Vendor_sn);
                    Rdata = webpost(SignStr1, ServerUrl + "/terminal/activate", Vendor_key, Vendor_sn);//接口执行方法

                    WS_obj.ReturnParameter model_user = common.common.JsonToObj<WS_obj.ReturnParameter>(Rdata);
                    if (model_user.result_code.ToString() != "200") throw new Exception(model_user.error_message);
                    terminal_sn = model_user.biz_response.terminal_sn;
                    terminal_key = model_user.biz_response.terminal_key;

                    ds.RunQuery("UPDATE EB_SELLER_ws SET WS_TERMINAL_SN = '" + SqlText(terminal_sn) + "', WS_TERMINAL_KEY = '" + SqlText(terminal_key) + "' WHERE EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                    l_kv.Clear();
                }
                else
                {
                    terminal_sn = dt.Rows[0]["WS_TERMINAL_SN"].ToString();
                    terminal_key = dt.Rows[0]["WS_TERMINAL_KEY"].ToString();
                }
            }

            DataTable dt2 = new DataTable();
            // Fills dt2 with the locally stored order row through ref. Its row count then decides
            // which identifier is sent.
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref dt2);





            l_kv = new List<KeyValuePair<string, string>>();
            l_kv.Add(new KeyValuePair<string, string>("terminal_sn", terminal_sn));
            // client_sn uses the stored OUT_ID if a row was found, else the request's OutID, else
            // its TradeNO. For example, no row, an empty OutID and TradeNO "T1" sends client_sn
            // "T1".
            if (dt2.Rows.Count > 0)
            {
                l_kv.Add(new KeyValuePair<string, string>("client_sn", dt2.Rows[0]["OUT_ID"].ToString()));//原寄对象
            }
            else if (!string.IsNullOrEmpty(Request.RequestParam.OutID))
            {
                l_kv.Add(new KeyValuePair<string, string>("client_sn", Request.RequestParam.OutID));
            }
            else
            {
                l_kv.Add(new KeyValuePair<string, string>("client_sn", Request.RequestParam.TradeNO));
            }


            dt = new DataTable();
            if (!string.IsNullOrEmpty(Request.Header.SellerID))
            {
                dt = ds.GetTable("select * from EB_SELLER_WS where EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                // If either column is empty, this throws. This can only happen if the earlier
                // activation did not store both values.
                if (string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_SN"].ToString()) || string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_KEY"].ToString())) throw new Exception("EB_SELLER_WS没有相关数据！");
                terminal_sn = dt.Rows[0]["WS_TERMINAL_SN"].ToString();
                terminal_key = dt.Rows[0]["WS_TERMINAL_KEY"].ToString();
            }

            OrderResult OR = null;
            string SignStr2 = BuildSign(l_kv, terminal_key, terminal_sn);
            Rdata = webpost(SignStr2, ServerUrl + "/upay/v2/query", terminal_key, terminal_sn);//接口执行方法
            ResHeader.ResObj = Rdata;
            WS_obj.micropayRsp_data resp = common.common.JsonToObj<WS_obj.micropayRsp_data>(ResHeader.ResObj);
            // Success needs three checks to pass: top-level "200", business SUCCESS and order
            // status SUCCESS. The builder reads dt2.Rows[0], so it depends on the stored row even
            // when client_sn came from the request.
            common.proxy.orderquery_proxy(() =>
            {
                return resp.result_code == "200";
            }, () =>
            {
                return resp.biz_response.result_code == "SUCCESS";
            }, () =>
            {
                return resp.biz_response.data.status == "SUCCESS";
            }, () =>
            {
                // RefundOutID and RefundTradeNO repeat the order's own OutID and trade number.
                OR = new OrderResult
                {
                    OutID = dt2.Rows[0]["OUT_ID"].ToString(),
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = resp.biz_response.data.trade_no,
                    RefundOutID = dt2.Rows[0]["OUT_ID"].ToString(),
                    RefundTradeNO = resp.biz_response.data.trade_no,
                    BuyerID = ""
                };
            }, ref OR, ref ResHeader, ds, Request, () =>
            {
                // A SUCCESS status gets a fixed text; any other status is passed through as the
                // message.
                return resp.biz_response.data.status == "SUCCESS" ? "状态为SUCCESS:已退款" : resp.biz_response.data.status;
            }, () =>
            {
                return resp.biz_response.error_code.ToString() + " " + resp.biz_response.error_message.ToString();
            }, () =>
            {
                return resp.error_code.ToString() + " " + resp.error_message.ToString();
            }, null, "");
            return OR;

        }
        /// <summary>
        /// Refunds a stored order. RFcheck supplies the original row, whose OUT_ID becomes
        /// client_sn, while seq becomes the refund's own request number.
        /// </summary>
        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            //初始化各个参数
            ExtValue payinfo = common.common.get_payinfo(ds, Request.Header, new string[] { "WS_Vendor_sn", "WS_Vendor_key" });
            string Vendor_sn = payinfo["WS_Vendor_sn"]; payinfo.Remove("WS_Vendor_sn");//收钱吧的服务商序列号，已经加入公共配置库
            string Vendor_key = payinfo["WS_Vendor_key"]; payinfo.Remove("WS_Vendor_key");//收钱吧的服务商密钥
            string terminal_sn = WS_ctl.terminal_sn, terminal_key = WS_ctl.terminal_key;
            OrderResult OR = null;
            DataTable dt = new DataTable();
            List<KeyValuePair<string, string>> l_kv = new List<KeyValuePair<string, string>>();
            String Rdata = "";
            if (!string.IsNullOrEmpty(Request.Header.SellerID))
            {
                dt = new DataTable();
                dt = ds.GetTable("select * from EB_SELLER_WS where EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                if (string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_SN"].ToString()))
                {

                    l_kv = new List<KeyValuePair<string, string>>();
                    l_kv.Add(new KeyValuePair<string, string>("code", dt.Rows[0]["WS_CODE"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("type", "50"));
                    l_kv.Add(new KeyValuePair<string, string>("device_id", Guid.NewGuid().ToString()));
                    string SignStr1 = BuildSign(l_kv, Vendor_key, Vendor_sn);
                    Rdata = webpost(SignStr1, ServerUrl + "/terminal/activate", Vendor_key, Vendor_sn);//接口执行方法

                    WS_obj.ReturnParameter model_user = common.common.JsonToObj<WS_obj.ReturnParameter>(Rdata);
                    if (model_user.result_code.ToString() != "200") throw new Exception(model_user.error_message);
                    terminal_sn = model_user.biz_response.terminal_sn;
                    terminal_key = model_user.biz_response.terminal_key;

                    ds.RunQuery("UPDATE EB_SELLER_ws SET WS_TERMINAL_SN = '" + SqlText(terminal_sn) + "', WS_TERMINAL_KEY = '" + SqlText(terminal_key) + "' WHERE EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                    l_kv.Clear();
                }
                else
                {
                    terminal_sn = dt.Rows[0]["WS_TERMINAL_SN"].ToString();
                    terminal_key = dt.Rows[0]["WS_TERMINAL_KEY"].ToString();
                }
            }

            // An empty result from RFcheck stops the refund with a "no record" error.
            DataTable dt3 = common.Flow.RFcheck(ds, seq, Request, ref ResHeader, payinfo);
            if (dt3.Rows.Count == 0) throw new Exception("无此单号的记录！");





            l_kv = new List<KeyValuePair<string, string>>();
            // Both types build the same body. Any other type leaves the list empty, which
            // serializes to "{}" and is still posted.
            if (Request.Header.Type == "WS_ZFB")
            {
                l_kv.Add(new KeyValuePair<string, string>("terminal_sn", terminal_sn));
                if (dt3.Rows.Count > 0)
                {
                    l_kv.Add(new KeyValuePair<string, string>("client_sn", dt3.Rows[0]["OUT_ID"].ToString()));
                    // refund_request_no is this refund's own sequence, which is separate from the
                    // original order's client_sn.
                    l_kv.Add(new KeyValuePair<string, string>("refund_request_no", seq));
                }
                l_kv.Add(new KeyValuePair<string, string>("operator", Request.Header.TillID));
                // RefundAmount is sent as given, with no check against the original total.
                l_kv.Add(new KeyValuePair<string, string>("refund_amount", Request.RequestParam.RefundAmount));
            }
            else if (Request.Header.Type == "WS_WX")
            {
                l_kv.Add(new KeyValuePair<string, string>("terminal_sn", terminal_sn));
                if (dt3.Rows.Count > 0)
                {
                    l_kv.Add(new KeyValuePair<string, string>("client_sn", dt3.Rows[0]["OUT_ID"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("refund_request_no", seq));
                }
                l_kv.Add(new KeyValuePair<string, string>("operator", Request.Header.TillID));
                l_kv.Add(new KeyValuePair<string, string>("refund_amount", Request.RequestParam.RefundAmount));
            }
            dt = new DataTable();
            if (!string.IsNullOrEmpty(Request.Header.SellerID))
            {
                dt = ds.GetTable("select * from EB_SELLER_WS where EB_SELLER_ID='" + SqlText(Request.Header.SellerID) + "'");
                // The terminal is re-read from the table after the body already holds the
                // terminal_sn chosen earlier; the key used for the header comes from this read.
                if (string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_SN"].ToString()) || string.IsNullOrEmpty(dt.Rows[0]["WS_TERMINAL_KEY"].ToString())) throw new Exception("EB_SELLER_WS没有相关数据！");
                terminal_sn = dt.Rows[0]["WS_TERMINAL_SN"].ToString();
                terminal_key = dt.Rows[0]["WS_TERMINAL_KEY"].ToString();
            }
            string SignStr2 = BuildSign(l_kv, terminal_key, terminal_sn);
            Rdata = webpost(SignStr2, ServerUrl + "/upay/v2/refund", terminal_key, terminal_sn);//接口执行方法
            ResHeader.ResObj = Rdata;
            WS_obj.micropayRsp_data resp = common.common.JsonToObj<WS_obj.micropayRsp_data>(ResHeader.ResObj);
            // Success needs the top-level "200" and REFUND_SUCCESS. The builder takes OutID and
            // TradeNO from the original row and the refund trade number and finish time from the
            // reply, and records TXType "SR".
            common.proxy.refund_proxy(() =>
            {
                return resp.result_code == "200";
            }, () =>
            {
                return resp.biz_response.result_code == "REFUND_SUCCESS";
            }, () =>
            {
                OR = new OrderResult
                {
                    TotalFee = Request.RequestParam.RefundAmount,
                    OutID = dt3.Rows[0]["OUT_ID"].ToString(),
                    TradeNO = dt3.Rows[0]["TRADE_NO"].ToString(),
                    TXdate = resp.biz_response.data.channel_finish_time,
                    OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                    TXType = "SR",
                    Status = "30",
                    RefundOutID = seq,
                    RefundTradeNO = resp.biz_response.data.trade_no,
                    BuyerID = ""
                };
            }, ref OR, ref ResHeader, ds, Request, () =>
            {
                // A FAIL result reports the business error; otherwise the message shows the
                // top-level status.
                return resp.biz_response.result_code == "FAIL" ? resp.biz_response.error_code + " " + resp.biz_response.error_message : "退款状态为：" + resp.status + " （SUCCESS：退单成功  FAIL：退单失败）";
            }, () =>
            {
                return resp.error_code.ToString() + " " + resp.error_message.ToString();
            }, null);
            return OR;


        }
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // The error code is set before the throw, so the caller's ResHeader carries 130 when
            // the exception reaches it.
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
        /// Posts postdata as JSON to url and returns the reply body as text. A non-success HTTP
        /// status makes GetResponse throw WebException, which is not caught here.
        /// </summary>
        public static string webpost(string postdata, string url, string key, string sn)
        {
            // Logs the sn argument: the vendor serial for activation, the terminal serial otherwise.
            SendLog("发送数据为：" + postdata + "\r\n terminal_sn为：" + sn);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            CookieContainer objCookie = request.CookieContainer;
            request.KeepAlive = true;

            //提交参数
            //获取提交的数据
            request.ContentType = "application/json";
            // The header value is sn, a space, then MD5 of the exact body text followed by key.
            // For body B and key K that is "sn MD5(BK)", so the body must not change after this
            // point.
            request.Headers.Add("Authorization", sn + " " + SelriTo.common.common.MD5(postdata + key));

            //API接口
            request.Method = "POST";//提交方式
            Encoding myEncoding = Encoding.UTF8;
            byte[] myByte = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(postdata);
            // ContentLength is the UTF-8 byte count, not the character count. A Chinese subject
            // takes three bytes per character.
            request.ContentLength = myByte.Length;//设置长度
            Stream newStream = request.GetRequestStream();
            newStream.Write(myByte, 0, myByte.Length);//把数据提交

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream(), myEncoding);
            string s = sr.ReadToEnd();
            response.Close();
            return s;
        }
        /// <summary>
        /// Appends an entry to a per-day file under the site's Logs folder, creating the folder if
        /// needed. Each entry starts on a new line with "*".
        /// </summary>
        public static void SendLog(string log)
        {

            string path = HostingEnvironment.MapPath("/") + "Logs";
            //存放时间
            log = "\r\n*" + log;
            // Uses the local date, so entries written after midnight go to the next day's file.
            string path2 = path + "\\Log_" + DateTime.Now.Date.ToString("yyyy_MM_dd") + ".txt";
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);

            // Writes are serialized on the shared common.common.LogLock, so callers locking the
            // same object never interleave writes to the file.
            lock (common.common.LogLock)
            {
                StreamWriter sw = new StreamWriter(path2, true);
                sw.Write(log);
                sw.Close();
            }
        }

        /// <summary>
        /// Returns the pairs as JSON text with keys in sorted order. The signature itself is made
        /// in webpost. JObject's ToString is indented, so the text spans several lines, and webpost
        /// both hashes and sends that same text.
        /// </summary>
        private static string BuildSign(List<KeyValuePair<string, string>> l_kv, string sign_key, string sn)
        {
            StringBuilder sb = new StringBuilder();
            JObject jsonObects = JObject.Parse("{}");
            // OrderBy is stable and later assignments overwrite earlier ones, so with a duplicate
            // key the last pair added wins. For example, payway then client_sn is emitted as
            // client_sn first.
            foreach (KeyValuePair<string, string> parameter in l_kv.OrderBy(a => a.Key))
            {
                jsonObects[parameter.Key] = parameter.Value;
            }
            String TXData = jsonObects + "";
            return TXData;
        }

        //SQL 字符串字面量转义
        private static string SqlText(string value)
        {
            // Doubles each single quote for SQL literals, so a'b becomes a''b. Null passes through
            // as null.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion


    }

}
