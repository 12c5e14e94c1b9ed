/*
 * Static entry points take each payment request, hand it to the controller that Flow.CtlFactory
 * picks from the request header, and return a response whose header carries any error message, the
 * echoed CRC and the reply time. The five trading calls share frame: it opens one DataAccess, runs
 * Flow.checkstop, loads pay info for third_base controllers and then runs the call's Job, which
 * stores its result in the captured response. search and GetOutID use no controller and query the
 * database directly, and outid makes an order number when a request gives none. The two WeChat
 * callbacks read XML from the current HTTP request, find the sale row for the order number, check
 * the sign with that row's partnerkey and answer in WeChat's XML reply form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using Corelib;
using SelriTo.common;
using SelriTo.tencent;

namespace SelriTo
{
    /// <summary>
    /// 支付服务入口：Web 服务与页面的每个请求都经由这里交给对应支付方式的控制层
    /// </summary>
    public static class PaymentSvc_V2
    {
        /// <summary>
        /// Receives the open DataAccess and the chosen controller; h is passed by ref so the
        /// controller can fill or replace the header that frame then stamps and returns.
        /// </summary>
        delegate void Job(DataAccess ds, Ictl ctl, ref ResponseHeader h);

        /// <summary>
        /// 预下单（扫码支付）
        /// </summary>
        public static PrecreateResponse precreate(PrecreateRequest Request)
        {
            PrecreateResponse res = new PrecreateResponse();
            // The lambda captures res and sets res.Result as a side effect, while frame's return
            // value becomes the header; an empty OutID gets a newly generated number before the
            // controller sees it.
            res.Header = frame(Request.Header, res.Header, (DataAccess ds, Ictl ctl, ref ResponseHeader h) =>
            {
                res.Result = ctl.precreate(ds, outid(ds, Request.RequestParam.OutID), Request, ref h);
            });
            return res;
        }

        /// <summary>
        /// 下单并支付（条码支付）
        /// </summary>
        public static CreateAndPayResponse createandpay(CreateAndPayRequest Request)
        {
            CreateAndPayResponse res = new CreateAndPayResponse();
            res.Header = frame(Request.Header, res.Header, (DataAccess ds, Ictl ctl, ref ResponseHeader h) =>
            {
                res.Result = ctl.createandpay(ds, outid(ds, Request.RequestParam.OutID), Request, ref h);
            });
            return res;
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        public static OrderQueryResponse orderquery(OrderQueryRequest Request)
        {
            OrderQueryResponse res = new OrderQueryResponse();
            res.Header = frame(Request.Header, res.Header, (DataAccess ds, Ictl ctl, ref ResponseHeader h) =>
            {
                // Queries have no outid step, so the request's own identifiers reach the
                // controller unchanged.
                res.Result = ctl.orderquery(ds, Request, ref h);
            });
            return res;
        }

        /// <summary>
        /// 退款：RefundOutID 为本次退款的单号
        /// </summary>
        public static RefundResponse refund(RefundRequest Request)
        {
            RefundResponse res = new RefundResponse();
            res.Header = frame(Request.Header, res.Header, (DataAccess ds, Ictl ctl, ref ResponseHeader h) =>
            {
                // An empty RefundOutID gets a new number from the same SEQ_OUTID series that sale
                // order numbers use.
                res.Result = ctl.refund(ds, outid(ds, Request.RequestParam.RefundOutID), Request, ref h);
            });
            return res;
        }

        /// <summary>
        /// 退款查询
        /// </summary>
        public static RefundResponse refundquery(RefundQueryRequest Request)
        {
            RefundResponse res = new RefundResponse();
            res.Header = frame(Request.Header, res.Header, (DataAccess ds, Ictl ctl, ref ResponseHeader h) =>
            {
                res.Result = ctl.refundquery(ds, Request, ref h);
            });
            return res;
        }

        /// <summary>
        /// 本地订单搜索：该支付方式订单表中符合条件的记录
        /// </summary>
        public static SearchResponse search(SearchRequest Request)
        {
            SearchResponse res = new SearchResponse();
            // Fields are set on h and never copied back, which relies on ResponseHeader being a
            // reference type so that h and res.Header are one object.
            ResponseHeader h = res.Header;
            try
            {
                // Table and column names come from Mapping for the request's Type, so one query
                // serves every payment type.
                Mapping map = new Mapping(Request.Header.Type);
                // A missing RequestParam becomes an empty one, so every filter is skipped and
                // every row of the table is returned.
                search_param param = Request.RequestParam ?? new search_param();
                // where 1 = 1 lets each filter simply append " and ..."; with only FromDate set
                // the text becomes "... where 1 = 1 and substr(txdate, 1, 8) >= ?" with one
                // parameter.
                string sql = "select * from " + map.TABLE() + " where 1 = 1";
                List<dsParams> l_dp = new List<dsParams>();
                // Dates compare as text against the first eight characters of txdate, both bounds
                // inclusive, so FromDate and ToDate need that same eight-character form.
                filter(ref sql, l_dp, "substr(txdate, 1, 8) >= ?", param.FromDate);
                filter(ref sql, l_dp, "substr(txdate, 1, 8) <= ?", param.ToDate);
                filter(ref sql, l_dp, map.OutID() + " = ?", param.OutID);
                filter(ref sql, l_dp, map.TradeNO() + " = ?", param.TradeNo);
                filter(ref sql, l_dp, "storecode = ?", param.StoreCode);
                filter(ref sql, l_dp, "tillid = ?", param.TillID);
                // TXDate selects the record type: "02" gives SA, "03" gives SR, and anything else
                // gives "", which filter skips, so both types are returned.
                filter(ref sql, l_dp, "txtype = ?", param.TXDate == "02" ? "SA" : param.TXDate == "03" ? "SR" : "");
                using (DataAccess ds = new DataAccess())
                {
                    // Rows come back in txdate order; because the parameters are unnamed, their
                    // list order must match the order of the ? marks, which the filter calls keep.
                    DataTable dt = ds.GetTable(sql + " order by txdate", l_dp, null, CommandType.Text);
                    searchresult result = new searchresult();
                    result.OrderResults = new List<OrderResult>();
                    foreach (DataRow row in dt.Rows)
                    {
                        // A null create_date gives an empty OfficialDate, and a type whose Mapping
                        // has no SN column (SN() returns "") gets SN null instead of reading a
                        // column that is not there.
                        result.OrderResults.Add(new OrderResult
                        {
                            TotalFee = row[map.TotalFee()].ToString(),
                            ActualFee = row["actualfee"].ToString(),
                            CouponFee = row["couponfee"].ToString(),
                            TradeNO = row[map.TradeNO()].ToString(),
                            OutID = row[map.OutID()].ToString(),
                            BuyerID = row[map.BuyerID()].ToString(),
                            RefundOutID = row[map.RefundOutID()].ToString(),
                            RefundTradeNO = row[map.RefundTradeNO()].ToString(),
                            TXType = row["txtype"].ToString(),
                            Status = row["status"].ToString(),
                            TXdate = row["txdate"].ToString(),
                            OfficialDate = row["create_date"] == DBNull.Value ? "" : objhelper.ConvertDate(row["create_date"].ToString()),
                            ExtResult = row["resultextobj"].ToString(),
                            SN = map.SN() == "" ? null : row[map.SN()].ToString()
                        });
                    }
                    // The count is simply the number of rows returned; there is no paging.
                    result.RecordCount = result.OrderResults.Count;
                    res.Result = result;
                }
                // ErrorCode becomes "0" only on success; on an exception only ErrorMSG is set and
                // Result stays unset.
                h.ErrorCode = "0";
            }
            catch (Exception ex)
            {
                h.ErrorMSG = ex.Message;
            }
            // Stamping runs on both paths, so a failed search still echoes the CRC and the time.
            stamp(h, Request.Header);
            return res;
        }

        /// <summary>
        /// 新的顶单号
        /// </summary>
        public static OutIDResponse GetOutID(RequestHeader header)
        {
            OutIDResponse res = new OutIDResponse();
            try
            {
                using (DataAccess ds = new DataAccess())
                {
                    // Passing "" always makes outid draw a new number from the sequence.
                    res.OutID = outid(ds, "");
                }
                res.Header.ErrorCode = "0";
            }
            catch (Exception ex)
            {
                res.Header.ErrorMSG = ex.Message;
            }
            stamp(res.Header, header);
            return res;
        }

        /// <summary>
        /// 微信支付结果通知（notify_url）：验签（订单上的商户密钥）后确认订单，应答 SUCCESS 或 FAIL
        /// </summary>
        public static string precreate_notify()
        {
            try
            {
                Dictionary<string, string> notice = readxml();
                // A notice whose return_code is not SUCCESS, or which lacks it (value gives ""),
                // is answered FAIL with WeChat's own return_msg.
                if (value(notice, "return_code") != "SUCCESS")
                {
                    throw new Exception(value(notice, "return_msg"));
                }
                RequestHeader header = new RequestHeader { Type = "WX" };
                using (DataAccess ds = new DataAccess())
                {
                    // The order must exist as a WX sale row, and its partnerkey is the key the
                    // notice's sign is checked against, so an unknown out_trade_no and a wrong
                    // sign both end in a FAIL reply.
                    DataRow row = wxorder(ds, value(notice, "out_trade_no"));
                    if (value(notice, "sign") != wxsign(notice, row["partnerkey"].ToString()))
                    {
                        throw new Exception("签名错误");
                    }
                    // When result_code is not SUCCESS the order is left unconfirmed, but the
                    // notice is still acknowledged with SUCCESS.
                    if (value(notice, "result_code") == "SUCCESS")
                    {
                        // Without cash_fee the whole total_fee counts as paid: total_fee 1000 with
                        // cash_fee 800 gives ActualFee 800 and CouponFee 200, and no cash_fee
                        // gives 1000 and 0. A missing or non-numeric total_fee makes
                        // Convert.ToInt32 throw, which is answered FAIL.
                        string cash_fee = value(notice, "cash_fee") == "" ? value(notice, "total_fee") : value(notice, "cash_fee");
                        // Confirms with the code "30" as given and keeps the order's crc in
                        // ExtResult as JSON.
                        Flow.confirmorder(ds, header, "30", new OrderResult
                        {
                            OutID = value(notice, "out_trade_no"),
                            TradeNO = value(notice, "transaction_id"),
                            BuyerID = value(notice, "openid"),
                            ActualFee = cash_fee,
                            CouponFee = (Convert.ToInt32(value(notice, "total_fee")) - Convert.ToInt32(cash_fee)).ToString(),
                            ExtResult = common.common.ObjToJson(new { CRC = row["crc"].ToString() })
                        });
                    }
                }
                return wxreply("SUCCESS", "OK");
            }
            catch (Exception ex)
            {
                return wxreply("FAIL", ex.Message);
            }
        }

        /// <summary>
        /// 微信扫码支付回调（模式一）：product_id 为经 WX 预下单的 OutID；验签后统一下单，应答带 prepay_id 的签名报文或 FAIL
        /// </summary>
        public static string precreate_xml()
        {
            try
            {
                Dictionary<string, string> call = readxml();
                using (DataAccess ds = new DataAccess())
                {
                    // product_id carries the OutID, so the WX sale row found by it supplies appid,
                    // mch_id, total_fee and the key used both for the sign check and for signing
                    // the outgoing messages.
                    DataRow row = wxorder(ds, value(call, "product_id"));
                    string key = row["partnerkey"].ToString();
                    if (value(call, "sign") != wxsign(call, key))
                    {
                        throw new Exception("签名错误");
                    }
                    // Fields are listed in ordinal name order, the order wxsign sorts into before
                    // calling RequestBuilder; the caller's nonce_str is reused and out_trade_no
                    // equals product_id.
                    var l_kv = new List<KeyValuePair<string, string>>();
                    l_kv.Add(new KeyValuePair<string, string>("appid", row["appid"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("body", row["shopcode"] + "|" + row["body"]));
                    l_kv.Add(new KeyValuePair<string, string>("device_info", row["shopcode"] + "|" + row["tillid"]));
                    l_kv.Add(new KeyValuePair<string, string>("mch_id", row["mch_id"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("nonce_str", value(call, "nonce_str")));
                    l_kv.Add(new KeyValuePair<string, string>("notify_url", wx_ctl.notify_url));
                    l_kv.Add(new KeyValuePair<string, string>("openid", value(call, "openid")));
                    l_kv.Add(new KeyValuePair<string, string>("out_trade_no", value(call, "product_id")));
                    l_kv.Add(new KeyValuePair<string, string>("product_id", value(call, "product_id")));
                    l_kv.Add(new KeyValuePair<string, string>("spbill_create_ip", wx_ctl.gethost()));
                    l_kv.Add(new KeyValuePair<string, string>("total_fee", row["total_fee"].ToString()));
                    l_kv.Add(new KeyValuePair<string, string>("trade_type", "NATIVE"));
                    ResponseHeader h = new ResponseHeader();
                    // RequestBuilder turns the fields and key into signed XML (wxsign reads its
                    // sign field), which is posted to the unifiedorder address; the reply is
                    // parsed into a field dictionary.
                    Dictionary<string, string> order = parsexml(wx_ctl.webpost(wx_ctl.RequestBuilder(l_kv, key), wx_ctl.urlheader + "unifiedorder", ref h));
                    // Both checks must pass: return_code covers the call itself and result_code
                    // the order, and each failure throws into the FAIL reply with WeChat's
                    // message.
                    if (value(order, "return_code") != "SUCCESS")
                    {
                        throw new Exception(value(order, "return_msg"));
                    }
                    if (value(order, "result_code") != "SUCCESS")
                    {
                        throw new Exception(value(order, "err_code") + " " + value(order, "err_code_des"));
                    }
                    // The reply to WeChat is again in name order, carries a fresh nonce of 16 hex
                    // characters (the first half of a dashless GUID) and is signed with the same
                    // key.
                    var answer = new List<KeyValuePair<string, string>>();
                    answer.Add(new KeyValuePair<string, string>("appid", row["appid"].ToString()));
                    answer.Add(new KeyValuePair<string, string>("mch_id", row["mch_id"].ToString()));
                    answer.Add(new KeyValuePair<string, string>("nonce_str", Guid.NewGuid().ToString("N").Substring(0, 16)));
                    answer.Add(new KeyValuePair<string, string>("prepay_id", value(order, "prepay_id")));
                    answer.Add(new KeyValuePair<string, string>("result_code", "SUCCESS"));
                    answer.Add(new KeyValuePair<string, string>("return_code", "SUCCESS"));
                    answer.Add(new KeyValuePair<string, string>("return_msg", "OK"));
                    return wx_ctl.RequestBuilder(answer, key);
                }
            }
            catch (Exception ex)
            {
                return wxreply("FAIL", ex.Message);
            }
        }

        /// <summary>
        /// 各交易共用的处理：数据库、停用检查、控制层、异常信息、CRC 与应答时间
        /// </summary>
        static ResponseHeader frame(RequestHeader Header, ResponseHeader h, Job job)
        {
            // Any exception, including one from opening the database, ends up only in ErrorMSG;
            // frame itself never sets ErrorCode.
            try
            {
                using (DataAccess ds = new DataAccess())
                {
                    // checkstop runs first, before any controller is created or pay info is
                    // loaded.
                    Flow.checkstop(Header, ref h);
                    Ictl ctl = Flow.CtlFactory(Header);
                    // Only third_base controllers load pay info, and they load it through the same
                    // DataAccess that the job then uses.
                    if (ctl is third_base)
                    {
                        ((third_base)ctl).SetPayinfo(ds, Header);
                    }
                    job(ds, ctl, ref h);
                }
            }
            catch (Exception ex)
            {
                h.ErrorMSG = ex.Message;
            }
            // Runs after the DataAccess is disposed, on success and failure alike.
            stamp(h, Header);
            return h;
        }

        /// <summary>
        /// 应答头带回请求的 CRC 与应答时间
        /// </summary>
        static void stamp(ResponseHeader h, RequestHeader Header)
        {
            // A null request header gives an empty CRC instead of throwing; the time is the
            // server's local time.
            h.CRC = Header == null ? "" : Header.CRC;
            h.ResDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// 请求给出的单号，为空时取新单号：yyMMddHHmmss + 序列 SEQ_OUTID 的后 6 位（18 位）
        /// </summary>
        static string outid(DataAccess ds, string given)
        {
            // A given number is returned unchanged and unchecked.
            if (!string.IsNullOrEmpty(given))
            {
                return given;
            }
            long seq = Convert.ToInt64(ds.GetStringValue("select SEQ_OUTID.nextval from dual"));
            // Twelve time digits plus the sequence value modulo 1000000, zero-padded to six: seq
            // 1234567 gives the suffix 234567 and seq 42 gives 000042, 18 characters in all.
            return DateTime.Now.ToString("yyMMddHHmmss") + (seq % 1000000).ToString("D6");
        }

        /// <summary>
        /// Adds " and " plus the condition and one unnamed parameter only when data is non-empty;
        /// null and "" both mean no filter.
        /// </summary>
        static void filter(ref string sql, List<dsParams> l_dp, string condition, string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                sql = sql + " and " + condition;
                l_dp.Add(new dsParams("", data));
            }
        }

        /// <summary>
        /// 经 WX 预下单的销售单
        /// </summary>
        static DataRow wxorder(DataAccess ds, string OutID)
        {
            Mapping map = new Mapping("WX");
            // Only rows with txtype SA match; when several match, the first row is used.
            DataTable dt = ds.GetTable("select * from " + map.TABLE() + " where txtype = 'SA' and " + map.OutID() + " = ?", new List<dsParams> { new dsParams("", OutID) }, null, CommandType.Text);
            if (dt.Rows.Count == 0)
            {
                throw new Exception("订单不存在:" + OutID);
            }
            return dt.Rows[0];
        }

        /// <summary>
        /// 微信签名：除 sign 外的字段按名称排序，以 WX 控制层的签名方法计算
        /// </summary>
        static string wxsign(Dictionary<string, string> fields, string key)
        {
            // Every field except sign is kept and sorted ordinally by name, RequestBuilder
            // computes the signature, and the sign is read back from its XML output.
            var l_kv = fields.Where(p => p.Key != "sign").OrderBy(p => p.Key, StringComparer.Ordinal).ToList();
            return parsexml(wx_ctl.RequestBuilder(l_kv, key))["sign"];
        }

        static Dictionary<string, string> readxml()
        {
            // Reads the whole body of the current ASP.NET request as UTF-8, so it works only
            // inside an HTTP request.
            return parsexml(new StreamReader(HttpContext.Current.Request.InputStream, Encoding.UTF8).ReadToEnd());
        }

        static Dictionary<string, string> parsexml(string xml)
        {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xml);
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Only direct element children of the root are taken, each by its InnerText (CDATA
            // content included); a repeated name keeps the last value.
            foreach (XmlNode node in xd.DocumentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    fields[node.Name] = node.InnerText;
                }
            }
            return fields;
        }

        static string value(Dictionary<string, string> fields, string name)
        {
            string v;
            // A missing field reads as "", so checks against "SUCCESS" treat absence as failure.
            return fields.TryGetValue(name, out v) ? v : "";
        }

        static string wxreply(string code, string msg)
        {
            // msg is placed inside CDATA as it is.
            return "<xml><return_code><![CDATA[" + code + "]]></return_code><return_msg><![CDATA[" + msg + "]]></return_msg></xml>";
        }
    }
}
