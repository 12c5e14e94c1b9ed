/*
 * Implements the Alipay payment channel behind Ictl. Each operation looks up the merchant's
 * credentials with get_payinfo, runs a check from Flow or common, and fills a SortedDictionary of
 * request parameters. It passes those parameters and the credentials to Submit.BuildRequest,
 * stores the XML reply in ResHeader.ResObj, and parses it from its alipay root node. The reply is
 * read through lambdas handed to a common.proxy helper, together with a builder lambda that fills
 * the result object captured by closure. Refund query and reverse are refused, statement fetches a
 * zipped bill over SFTP and feeds its CSV rows to statement_proxy, and GetPayChannel turns the
 * fund bill list into a JSON payment detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Web;
using SelriTo.common;
using System.Xml;

// alipay控制器：调用接口方法，解析返回结果



namespace SelriTo.Alipay
{
    public class ali_ctl : Ictl
    {
        #region 变量定义

        /// <summary>
        /// 合作者ID
        /// </summary>
        public static string partner = System.Configuration.ConfigurationSettings.AppSettings["partner"];
        /// <summary>
        /// 支付宝MD5安全校验码
        /// </summary>
        public static string key = System.Configuration.ConfigurationSettings.AppSettings["key"];

        /// <summary>
        /// 平台ID
        /// </summary>
        public static string AGENT_ID = System.Configuration.ConfigurationSettings.AppSettings["AGENT_ID"];


        #endregion

        /// <summary>
        /// 预下单（QR）
        /// </summary>
        /// <returns></returns>
        public precreate_result precreate(Corelib.DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            //获取商户信息
            ExtValue pi = SelriTo.common.common.get_payinfo(ds, Request.Header, "partner", "key", "selleremail");
            // selleremail is read out of the credential set and then removed, so the ExtValue
            // later passed to Submit.BuildRequest and to the proxy holds only the partner and key
            // entries.
            string selleremail = pi["selleremail"];
            pi.Remove("selleremail");

            // PR stays null unless the builder lambda below is run by the proxy; the method
            // returns whatever PR holds at the end.
            precreate_result PR = null;
            // The check runs before any parameter is built or any request is sent, and it can
            // write to ResHeader through the ref.
            Flow.checkcrc(ds, Request.Header, ref ResHeader);


            //请求的初始参数
            SortedDictionary<string, string> dr = new SortedDictionary<string, string>();
            // SortedDictionary keeps the parameters ordered by key no matter what order they are
            // added in.
            dr.Add("partner", pi["partner"]);
            dr.Add("_input_charset", Config.Input_charset.ToLower());
            dr.Add("service", "alipay.acquire.precreate");
            dr.Add("it_b_pay", "3m");
            dr.Add("seller_email", selleremail);
            dr.Add("out_trade_no", seq);
            // The subject is prefixed with the BS store code and a pipe, e.g. BSStoreCode "S01"
            // and Subject "Coffee" give "S01|Coffee".
            dr.Add("subject", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject);
            // extend_params is a JSON object built by string concatenation; TERMINAL_ID joins
            // store code and till with an underscore, e.g. store "A1" and till "03" give "A1_03",
            // while SHOP_ID repeats the BS store code.
            dr.Add("extend_params", "{\"AGENT_ID\":\"" + AGENT_ID + "\",\"STORE_ID\":\"" + Request.Header.StoreCode + "\",\"TERMINAL_ID\":\"" + Request.Header.StoreCode + "_" + Request.Header.TillID + "\",\"SHOP_ID\":\"" + Request.Header.BSStoreCode + "\"}");//门店ID和终端ID
            // The request's TotalFee goes through ConvertFee and the converted string is sent as
            // total_fee.
            string fee = SelriTo.common.common.ConvertFee(Request.RequestParam.TotalFee);
            dr.Add("total_fee", fee);
            dr.Add("product_code", "QR_CODE_OFFLINE");

            //组织返回

            ResHeader.ResObj = Submit.BuildRequest(dr, pi);
            // LoadXml throws an XmlException if the reply is not well-formed XML, before the proxy
            // is reached.
            XmlDocument DXml = new XmlDocument();
            DXml.LoadXml(ResHeader.ResObj);
            // root is null if the reply has no top-level alipay element, and every lambda below
            // dereferences it.
            XmlNode root = DXml.SelectSingleNode("alipay");

            //基本tag检查和ORM关系对象，设置返回对象的值
            common.proxy.precreate_proxy(() => root.SelectSingleNode("is_success").InnerText == "T", () => root.SelectSingleNode("response/alipay/result_code").InnerText == "SUCCESS",
            () =>
            {
                // SelectSingleNode returns null for a missing node, so an absent out_trade_no,
                // pic_url or qr_code ends in a NullReferenceException when InnerText is read.
                PR = new precreate_result()
                {
                    OutID = root.SelectSingleNode("response/alipay/out_trade_no").InnerText,
                    PicUrl = root.SelectSingleNode("response/alipay/pic_url").InnerText,
                    QRCode = root.SelectSingleNode("response/alipay/qr_code").InnerText
                };

            },
            ref ResHeader, ds, Request, pi, seq, () => root.SelectSingleNode("response/alipay/result_code").InnerText + " " + root.SelectSingleNode("response/alipay/detail_error_des").InnerText, () => root.SelectSingleNode("error").InnerText);

            // Returns the QR result built by the lambda, or null if the builder was not invoked.
            return PR;
        }

        /// <summary>
        /// 创建及支付（WAP,JSAPI）
        /// </summary>
        /// <returns></returns>
        public OrderResult createandpay(Corelib.DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            //商户信息
            ExtValue pi = SelriTo.common.common.get_payinfo(ds, Request.Header, "partner", "key", "selleremail");
            ExtParamJson extparam = SelriTo.common.common.JsonToObj<ExtParamJson>(Request.RequestParam.ExtParam);
            string selleremail = pi["selleremail"];
            pi.Remove("selleremail");

            OrderResult OR = null;
            // The pre-check receives the credentials after selleremail has been removed, plus seq
            // as the trade number.
            Flow.CandPcheck(ds, pi, seq, Request, ref ResHeader);

            //请求的初始参数
            SortedDictionary<string, string> dr = new SortedDictionary<string, string>();
            dr.Add("partner", pi["partner"]);
            dr.Add("_input_charset", Config.Input_charset.ToLower());
            dr.Add("service", "alipay.acquire.createandpay");
            dr.Add("it_b_pay", "3m");
            dr.Add("seller_email", selleremail);
            dr.Add("out_trade_no", seq);
            dr.Add("subject", Request.Header.BSStoreCode + "|" + Request.RequestParam.Subject);
            dr.Add("extend_params", "{\"AGENT_ID\":\"" + AGENT_ID + "\",\"STORE_ID\":\"" + Request.Header.StoreCode + "\",\"TERMINAL_ID\":\"" + Request.Header.StoreCode + "_" + Request.Header.TillID + "\",\"SHOP_ID\":\"" + Request.Header.BSStoreCode + "\"}");
            string fee = SelriTo.common.common.ConvertFee(Request.RequestParam.TotalFee);
            dr.Add("total_fee", fee);
            // Barcode payment sends the buyer's DynamicID with dynamic_id_type "barcode", unlike
            // precreate, which sends QR_CODE_OFFLINE and no dynamic id.
            dr.Add("product_code", "BARCODE_PAY_OFFLINE");
            dr.Add("dynamic_id_type", "barcode");
            dr.Add("dynamic_id", Request.RequestParam.DynamicID);

            ResHeader.ResObj = Submit.BuildRequest(dr, pi);
            XmlDocument DXml = new XmlDocument();
            DXml.LoadXml(ResHeader.ResObj);
            XmlNode root = DXml.SelectSingleNode("alipay");

            // The proxy gets the is_success test, the paid result code, the two pending codes, a
            // lambda returning the raw result_code, and orderquery as a delegate, so this class's
            // own query is available to it for pending orders; OR is passed by ref so the proxy
            // can also set it.
            common.proxy.createandpay_proxy(() => root.SelectSingleNode("is_success").InnerText == "T", () => root.SelectSingleNode("response/alipay/result_code").InnerText == "ORDER_SUCCESS_PAY_SUCCESS"
                , new string[] { "ORDER_SUCCESS_PAY_INPROCESS", "WAIT_BUYER_PAY" }, () => root.SelectSingleNode("response/alipay/result_code").InnerText, orderquery, () =>
                {
                    // TotalFee echoes the request rather than the reply. OfficialDate is looked up
                    // for type "SA" and seq. ExtResult reads fund_bill_list, so a reply without
                    // that node throws inside GetPayChannel.
                    OR = new OrderResult()
                    {
                        OutID = root.SelectSingleNode("response/alipay/out_trade_no").InnerText,
                        Status = "30",
                        TotalFee = Request.RequestParam.TotalFee,
                        ActualFee = "",
                        CouponFee = "",
                        TradeNO = root.SelectSingleNode("response/alipay/trade_no").InnerText,
                        RefundOutID = "",
                        RefundTradeNO = "",
                        OfficialDate = SelriTo.common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = root.SelectSingleNode("response/alipay/buyer_logon_id").InnerText,
                        TXdate = Request.Header.TXDate,
                        TXType = "SA",
                        ExtResult = GetPayChannel(root.SelectSingleNode("response/alipay/fund_bill_list"))
                    };
                }, ref OR, ref ResHeader, ds, Request, seq, () => root.SelectSingleNode("response/alipay/result_code").InnerText + " " + root.SelectSingleNode("response/alipay/detail_error_des").InnerText, () => root.SelectSingleNode("error").InnerText);

            // Returns the sale result, which is null if neither the builder nor the proxy assigned
            // OR.
            return OR;
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        /// <returns></returns>
        public OrderResult orderquery(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            //支付商户信息
            ExtValue pi = SelriTo.common.common.get_payinfo(ds, Request.Header, "partner", "key");

            OrderResult OR = null;
            // Request is passed by ref, so the OutID and TradeNO read below are whatever this call
            // leaves in it.
            SelriTo.common.common.orderquerysql(ds, ref Request, ref ResHeader);

            //请求的初始参数
            SortedDictionary<string, string> dr = new SortedDictionary<string, string>();
            dr.Add("partner", pi["partner"]);
            dr.Add("_input_charset", Config.Input_charset.ToLower());
            dr.Add("service", "alipay.acquire.query");
            // Both the merchant order number and the Alipay trade number are sent, and both come
            // from the possibly updated Request.
            dr.Add("out_trade_no", Request.RequestParam.OutID);//商户订单号
            dr.Add("trade_no", Request.RequestParam.TradeNO);//支付订详情查询，支付宝方必传
            ResHeader.ResObj = Submit.BuildRequest(dr, pi);
            XmlDocument DXml = new XmlDocument();
            DXml.LoadXml(ResHeader.ResObj);
            XmlNode root = DXml.SelectSingleNode("alipay");

            //基本tag检查和ORM关系对象，设置返回对象的值
            common.proxy.orderquery_proxy(() => root.SelectSingleNode("is_success").InnerText == "T",
                () => root.SelectSingleNode("response/alipay/trade_status") != null, () => root.SelectSingleNode("response/alipay/trade_status").InnerText == "TRADE_SUCCESS",
            () =>
            {
                // total_fee arrives as a decimal string and is scaled to an integer string, e.g.
                // "12.34" times 100 gives 1234.00, then "1234"; Convert.ToInt32 rounds any
                // remaining fraction to the nearest even integer.
                OR = new OrderResult()
                {
                    OutID = root.SelectSingleNode("response/alipay/out_trade_no").InnerText,
                    Status = "30",
                    TotalFee = Convert.ToInt32(Convert.ToDecimal(root.SelectSingleNode("response/alipay/total_fee").InnerText) * (decimal)100.00).ToString(),
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = root.SelectSingleNode("response/alipay/trade_no").InnerText,
                    BuyerID = root.SelectSingleNode("response/alipay/buyer_logon_id").InnerText,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    ExtResult = GetPayChannel(root.SelectSingleNode("response/alipay/fund_bill_list"))
                };
            }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("response/alipay/trade_status").InnerText, () => root.SelectSingleNode("response/alipay/detail_error_des").InnerText, () => root.SelectSingleNode("error").InnerText);

            // Returns the query result, or null when the builder lambda was not run.
            return OR;
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <returns></returns>
        public OrderResult refund(Corelib.DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            //支付商户信息
            ExtValue pi = SelriTo.common.common.get_payinfo(ds, Request.Header, "partner", "key");

            OrderResult OR = null;
            // RFcheck returns a table whose first row supplies the original sale's out_trade_no,
            // trade_no and txdate; the request below reads row 0 directly.
            System.Data.DataTable dt = Flow.RFcheck(ds, seq, Request, ref ResHeader, pi);

            //请求的初始参数
            SortedDictionary<string, string> dr = new SortedDictionary<string, string>();
            dr.Add("partner", pi["partner"]);
            dr.Add("_input_charset", Config.Input_charset.ToLower());
            dr.Add("service", "alipay.acquire.refund");
            dr.Add("out_trade_no", dt.Rows[0]["out_trade_no"].ToString());//商户订单号
            // The refund amount goes through the same ConvertFee as sale amounts before it is
            // sent.
            string newamount = SelriTo.common.common.ConvertFee(Request.RequestParam.RefundAmount);
            dr.Add("refund_amount", newamount);//退款总金额	
            dr.Add("trade_no", dt.Rows[0]["trade_no"].ToString());//支付订详情查询，支付宝方必传
            // seq is sent as out_request_no and is later echoed as both RefundOutID and
            // RefundTradeNO.
            dr.Add("out_request_no", seq);//退款ID，用支付流水保持唯一性
            ResHeader.ResObj = Submit.BuildRequest(dr, pi);
            XmlDocument DXml = new XmlDocument();
            DXml.LoadXml(ResHeader.ResObj);
            XmlNode root = DXml.SelectSingleNode("alipay");

            //基本tag检查和ORM关系对象，设置返回对象的值
            common.proxy.refund_proxy(() => root.SelectSingleNode("is_success").InnerText == "T", () => root.SelectSingleNode("response/alipay/result_code").InnerText == "SUCCESS",
            () =>
            {
                // TotalFee is the refund amount exactly as the request gave it, before ConvertFee.
                // TXdate is the original sale's date from the check table, and OfficialDate is
                // looked up for type "SR".
                OR = new OrderResult()
                {
                    TotalFee = Request.RequestParam.RefundAmount,
                    OutID = root.SelectSingleNode("response/alipay/out_trade_no").InnerText,
                    TradeNO = root.SelectSingleNode("response/alipay/trade_no").InnerText,
                    TXdate = dt.Rows[0]["txdate"].ToString(),
                    OfficialDate = SelriTo.common.common.get_ofldate(ds, Request.Header, "SR", seq),
                    TXType = "SR",
                    Status = "30",
                    RefundOutID = seq,
                    RefundTradeNO = seq,
                    BuyerID = root.SelectSingleNode("response/alipay/buyer_logon_id").InnerText
                };

            }, ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("response/alipay/detail_error_des").InnerText, () => root.SelectSingleNode("error").InnerText);

            // Returns the refund result, or null if the builder lambda did not run.
            return OR;
        }

        /// <summary>
        /// 退款查询
        /// </summary>
        /// <returns></returns>
        public OrderResult refundquery(Corelib.DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            //此渠道不支持该功能
            ResHeader.ErrorCode = "130";
            // ErrorCode is set on the caller's ResHeader through the ref before the throw, so the
            // caller still sees "130" when it catches the exception.
            throw new Exception("该支付方式暂不支持该功能");
            
        }


        /// <summary>
        /// 支付宝不支持撤单，需要自己实现撤单业务逻辑(查询不成功，退款不成功)
        /// </summary>
        public void reverse(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            //此渠道不支持该功能
            ResHeader.ErrorCode = "130";
            // Same refusal as refundquery: code "130" on the caller's header, then an exception.
            throw new Exception("该支付方式暂不支持该功能");
        }

        /// <summary>
        /// 获取支付宝下载对账文件
        /// </summary>
        public string statement(Corelib.DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {

            //后续逻辑：支付宝的文件对账只是自动对账，和其他渠道不一样，此时建议具体实现下（或以后实现），支付宝的文件对账是针对你的支付流水号进行对账，而我们目前的对账流程是针对平台流水
            ExtValue piev = SelriTo.common.common.get_payinfo(ds, Request.Header, "partner", "ftpuser", "ftppwd");

            #region FTP方式
            //记得把SharpSSH解释文件加入bin文件夹中
            string date = Request.RequestParam.Date;
            // The date becomes part of local and remote paths below, so it must be a single
            // file-name segment; the check throws ArgumentException before any network or disk
            // work.
            if (!IsPlainName(date))
            {
                throw new ArgumentException("对账日期格式不正确");
            }

            // The zip lands under the application's sftp folder, named partner_date.zip, e.g.
            // partner "P1" and date "D" give "...\sftp\P1_D.zip".
            string zippath = System.Web.HttpContext.Current.Server.MapPath("") + "\\sftp\\" + piev["partner"] + "_" + date + ".zip";
            // The using block disposes the SFTP connection right after the single Get, whether or
            // not the download succeeds.
            using (SFTPOperation sftp = new SelriTo.common.SFTPOperation("sftp.alipay.com", piev["ftpuser"], piev["ftppwd"]))
            {
                // The remote file sits in a per-date folder under download and carries the same
                // partner_date.zip name as the local copy.
                sftp.Get("download/" + date + "/" + piev["partner"] + "_" + date + ".zip", zippath);
            }
            string directorypath = System.Web.HttpContext.Current.Server.MapPath("") + "\\sftp\\";
            // The archive is extracted into a sibling folder named after the date, which the read
            // path below expects.
            Zip.UnZipFile(zippath, directorypath + date);


            // The CSV path uses Request.RequestParam.Date, the same value checked by IsPlainName,
            // and the partner id followed by a fixed suffix and the date.
            string readpath = HttpContext.Current.Server.MapPath("") + "\\sftp\\" + date + "\\" + piev["partner"] + "0156_" + Request.RequestParam.Date + "_业务账单.csv";

            #endregion

            #region 只用FTP方式
            //records数据
            common.proxy.statement_proxy(Request, () =>
            {
                // The stream is opened only when the proxy calls this lambda; FileMode.Open throws
                // FileNotFoundException if the extracted CSV is absent.
                return new System.IO.FileStream(readpath, System.IO.FileMode.Open);
            }, () => true, 5, (RX) =>
            {
                // Column 2 holds the bill type text, which billflag reduces to "S", "R" or "".
                string billflag = ali_ctl.billflag(RX[2]);
                // Column 4 fills the order datetime, date and time fields alike. For a refund row
                // whose column 22 still has more than one character once backticks are stripped,
                // that column becomes the order id and the reference is left empty. Otherwise
                // columns 1 and 0 are used, e.g. column 22 equal to "`" strips to length 0 and
                // falls back.
                statement SA = new statement()
                {
                    XF_ORDER_DATETIME = RX[4],
                    XF_TXDATE = RX[4],
                    XF_TXTIME = RX[4],
                    XF_CARDNO = RX[10],
                    XF_CARDTYPE = "ALI",
                    XF_AMOUNT = RX[11],
                    XF_CARDRATEAMT = RX[23],
                    XF_TERMINALID = RX[9],
                    XF_TTORDERID = (billflag == "R" && RX[22].Replace("`", "").Length > 1) ? RX[22] : RX[1],//退款用原支付单号
                    XF_REFERENCENO = (billflag == "R" && RX[22].Replace("`", "").Length > 1) ? "" : RX[0],//商户原单（payinfo的platid）
                    XF_SUPPCODE = piev["partner"],//服务提供商直接采用支付宝的仓储ID
                    XF_ACTION = billflag,
                    XF_APPID = piev["partner"],
                    XF_MCHID = "",
                };
                // Each CSV row yields one statement record, with the partner id used as supplier,
                // app id and statement key.
                return SA;
            }, ref ResHeader, () => "FTP访问异常", ds, piev["partner"], "");
            #endregion

            // The method's string result is always empty; the bill rows reach the caller only
            // through statement_proxy.
            string result = "";
            return result;
        }

        #region 附加方法

        /// <summary>
        /// 获取优惠类型json
        /// </summary>
        /// <returns></returns>
        public static string GetPayChannel(XmlNode node)
        {
            // GetPayChannel makes one PayChannel per child of the fund bill node; with no children
            // it returns JSON for an empty PaymentDetail list, and a null node throws on
            // ChildNodes.
            List<PayChannel> channellist = new List<PayChannel>();
            foreach (XmlNode xn in node.ChildNodes)
            {
                string channel = "";
                string name = "";

                // Each branch reads fund_channel again, so a child without that element throws;
                // codes are matched as exact strings, and any code not listed falls through to
                // TB100.
                if (xn.SelectSingleNode("fund_channel").InnerText == "00")
                {
                    channel = "TB11";
                    name = "支付宝红包";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "10")
                {
                    channel = "TB12";
                    name = "支付宝余额";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "60")
                {
                    channel = "TB13";
                    name = "支付宝预存卡";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "30")
                {
                    channel = "TB14";
                    name = "积分";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "70")
                {
                    channel = "TB15";
                    name = "信用支付";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "40")
                {
                    channel = "TB16";
                    name = "折扣券";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "80")
                {
                    channel = "TB17";
                    name = "预付卡";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "90")
                {
                    channel = "TB18";
                    name = "消息信贷";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "100")
                {
                    channel = "TB19";
                    name = "支付宝理财专户";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "101")
                {
                    channel = "TB20";
                    name = "商户店铺卡";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "102")
                {
                    channel = "TB21";
                    name = "商户优惠券";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "103")
                {
                    channel = "TB22";
                    name = "白条";
                }
                else if (xn.SelectSingleNode("fund_channel").InnerText == "104")
                {
                    channel = "TB23";
                    name = "商户红包";
                }
                else
                {
                    channel = "TB100";
                    name = "未知优惠类型";
                }


                // Fee scales the amount to an integer string, e.g. "5.00" times 100 gives "500",
                // while PaymentCode keeps the raw fund_channel text alongside the mapped channel.
                PayChannel pcd = new PayChannel()
                {
                    Channel = channel,
                    Fee = Convert.ToInt32(Convert.ToDecimal(xn.SelectSingleNode("amount").InnerText) * (decimal)100).ToString(),
                    PaymentCode = xn.SelectSingleNode("fund_channel").InnerText,
                    Name = name
                };
                channellist.Add(pcd);
            }

            // The list is wrapped in ResultExtOBJ.PaymentDetail before serialization, so callers
            // get an object with that one property rather than a bare array.
            ResultExtOBJ folist = new ResultExtOBJ()
            {
                PaymentDetail = channellist
            };

            // The JSON string becomes ExtResult in createandpay and orderquery.
            return SelriTo.common.common.ObjToJson(folist);
        }



        /// <summary>
        /// 判断字符串是否为单一的文件名片段（不含路径分隔符等）
        /// </summary>
        private static bool IsPlainName(string name)
        {
            // Rejects null or empty names, the two dot names, which pass the character test, and
            // any name containing a character from GetInvalidFileNameChars, which on Windows
            // includes both slash characters.
            return !string.IsNullOrEmpty(name) && name != "." && name != ".."
                && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// 账单中转换函数（S:交易、R:退款、其他为空）
        /// </summary>
        /// <param name="type">字符串类型</param>
        /// <returns></returns>
        private static string billflag(string type)
        {
            // Matching is exact on the bill type text; any other value, including null, yields "".
            if (type == "交易")
            {
                return "S";//交易
            }
            else if (type == "退款")
            {
                return "R";//退款
            }
            else
            {
                return "";//其他
            }
        }

        /// <summary>
        /// 标准状态转换
        /// </summary>
        /// <param name="key">业务状态码</param>
        /// <returns></returns>
        static public string getpaystatus(string key)
        {
            // The table is rebuilt on every call. A known status returns its description, which
            // starts with a space, and an unknown status is returned unchanged, e.g.
            // "TRADE_CLOSED" maps to its text while "ABC" comes back as "ABC".
            Dictionary<string, string> Status = new Dictionary<string, string>();
            Status.Add("TRADE_NOT_ENABLE", " 创建淘宝订单失败(不能退款/能关闭，优惠券已处理，如果订单为该状态，建议商家撤销订单，重试下单)");
            Status.Add("WAIT_BUYER_PAY", " 未付款(不能退款/能关闭) 等待买家付款；在该状态的订单，商家可以重试查询，买家可重试下单与支付");
            Status.Add("TRADE_SUCCESS", " 交易成功(能退款/能关闭)");
            Status.Add("TRADE_CLOSED", " 已经关闭(不能退款/不能关闭)");
            Status.Add("TRADE_FINISH", " 交易完结(已经付过款，不能退款/不能关闭)");
            if (Status.Keys.Contains(key))
            {
                return Status[key];
            }
            else
            {
                return key;
            }
        }

        #endregion
    }
}
