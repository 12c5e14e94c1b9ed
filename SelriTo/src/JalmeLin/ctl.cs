/*
 * Implements the common controller interface for one payment channel. Each operation reads the
 * FY_User, FY_Password and FY_appKey settings through get_payinfo, runs the shared Flow checks,
 * calls an mpay method and stores the returned XML in ResHeader.ResObj. It then reads the Result
 * element and hands lambdas to a proxy helper; these test whether return_code is "0", build the
 * OrderResult and format "code desc" error text. Credentials are removed from the piev collection
 * before it is passed on, and order fields such as TYPE and SUBJECTNAME are added. refundquery and
 * reverse set error code 130 and throw, and statement returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml;
using Corelib;
using SelriTo.common;
using SelriTo.JalmeLin;

namespace SelriTo.JalmeLin
{
    class ctl : SelriTo.common.Ictl
    {
        public precreate_result precreate(DataAccess ds, string seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            XmlNode Result;
            precreate_result PR = null;
            var root = null as XmlNode;
            #region 检查
            // FY_CX is turned away before settings are read or checks run, and error code 130 is
            // set on ResHeader before the throw.
            if (Request.Header.Type == "FY_CX")
            {
                ResHeader.ErrorCode = "130";
                throw (new Exception("该支付方式暂不支持该功能"));
            }
            var piev = common.common.get_payinfo(ds, Request.Header, "FY_User", "FY_Password", "FY_appKey");
            Flow.checkcrc(ds, Request.Header, ref ResHeader);
            #endregion
            #region 调用第三方接口
            // Expect100Continue is a process-wide ServicePointManager setting. Turning it off
            // makes later POSTs send their body without waiting for a 100 Continue reply. Each
            // method sets it again because any of them may be the first call.
            System.Net.ServicePointManager.Expect100Continue = false;
            // FY_WX maps to WX_Native and any other type maps to ALI_Native. The host's IPv4
            // address, seq and the current local time formatted as yyyyMMddHHmmss are sent with
            // the order fields.
            Result = new mpay().mPay(piev["FY_User"], piev["FY_Password"], Request.Header.Type == "FY_WX" ? "WX_Native" : "ALI_Native", "1", Request.Header.TXDate,
                Request.Header.MallID, Request.Header.StoreCode, GetLocalIP(), seq,
                Request.Header.CashierNO, Request.RequestParam.Subject, Request.RequestParam.TotalFee,
                "", "", "", piev["FY_appKey"], DateTime.Now.ToString("yyyyMMddHHmmss"));
            // The raw reply is stored before any node is read, so it stays on the header even if a
            // later lookup throws.
            ResHeader.ResObj = Result.InnerXml;
            // Credentials are removed before piev reaches precreate_proxy, so it carries only
            // TYPE, SUBJECTNAME and, on success, TRADE_NO.
            piev.Remove("FY_User"); piev.Remove("FY_Password"); piev.Remove("FY_appKey");
            piev.Add("TYPE", Request.Header.Type);
            piev.Add("SUBJECTNAME", Request.RequestParam.Subject);
            // The lambdas below capture root, so it must be assigned before precreate_proxy runs
            // them.
            root = Result.SelectSingleNode("Result");
            #endregion
            proxy.
            precreate_proxy(() => root.SelectSingleNode("return_code").InnerText == "0", () => root.SelectSingleNode("return_code").InnerText == "0",
            () =>
                {
                    // PicUrl and QRCode both take the text of the QRCode node.
                    PR = new precreate_result { OutID = seq, PicUrl = root.SelectSingleNode("QRCode").InnerText, QRCode = root.SelectSingleNode("QRCode").InnerText };
                    piev.Add("TRADE_NO", root.SelectSingleNode("out_trade_no").InnerText);
                },
        ref ResHeader, ds, Request, piev, seq, () => root.SelectSingleNode("return_code").InnerText + " " + root.SelectSingleNode("return_desc").InnerText,
                                      () => root.SelectSingleNode("return_code").InnerText + " " + root.SelectSingleNode("return_desc").InnerText);
            // PR stays null unless the proxy invoked the delegate that builds it.
            return PR;
        }

        public OrderResult createandpay(DataAccess ds, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            var piev = common.common.get_payinfo(ds, Request.Header, "FY_User", "FY_Password", "FY_appKey");
            OrderResult OR = null;
            // The credentials are copied into locals first, because the mpay call comes after
            // Flow.CandPcheck has received the trimmed piev.
            var USERID = piev["FY_User"]; var PASSWORD = piev["FY_Password"]; var appKey = piev["FY_appKey"];
            piev.Remove("FY_User"); piev.Remove("FY_Password"); piev.Remove("FY_appKey");
            piev.Add("TYPE", Request.Header.Type);
            piev.Add("SUBJECTNAME", Request.RequestParam.Subject);
            // CARDNO is added only for FY_CX and is taken from DynamicID. refund later reads a
            // CARDNO column from the original order row.
            if (Request.Header.Type == "FY_CX") { piev.Add("CARDNO", Request.RequestParam.DynamicID); }
            Flow.CandPcheck(ds, piev, seq, Request, ref ResHeader);
            #region 调用第三方接口
            System.Net.ServicePointManager.Expect100Continue = false;
            // FY_WX maps to WX_MicroPay, FY_ALI to ALI_MicroPay, and any other type, FY_CX
            // included, to SVC_Use. DynamicID fills the parameter that precreate leaves empty.
            XmlNode Result = new mpay().mPay(USERID, PASSWORD,
                Request.Header.Type == "FY_WX" ? "WX_MicroPay" : Request.Header.Type == "FY_ALI" ? "ALI_MicroPay" : "SVC_Use", "1", Request.Header.TXDate,
                Request.Header.MallID, Request.Header.StoreCode, GetLocalIP(), seq,
                Request.Header.CashierNO, Request.RequestParam.Subject, Request.RequestParam.TotalFee,
                Request.RequestParam.DynamicID, "", "", appKey, DateTime.Now.ToString("yyyyMMddHHmmss"));
            ResHeader.ResObj = Result.InnerXml;
            var root = Result.SelectSingleNode("Result");
            #endregion
            #region 第三方执行错误返回数据
            // Besides the two success tests, the proxy receives the codes "-100" and "-998", a
            // delegate returning the raw return_code, and this class's orderquery method.
            proxy.createandpay_proxy(() => root.SelectSingleNode("return_code").InnerText == "0", () => root.SelectSingleNode("return_code").InnerText == "0", new string[] { "-100", "-998" },
                () => root.SelectSingleNode("return_code").InnerText,
                orderquery, () => {
                    // The success result has status "30", empty actual and coupon fees and a
                    // masked buyer ID. Its OfficialDate is looked up for transaction type SA under
                    // seq.
                    OR = new OrderResult
                    {
                        OutID = seq, Status = "30",
                        TotalFee = Request.RequestParam.TotalFee, ActualFee = "", CouponFee = "",
                        TradeNO = root.SelectSingleNode("out_trade_no").InnerText, RefundOutID = "", RefundTradeNO = "",
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SA", seq),
                        BuyerID = "******", TXdate = Request.Header.TXDate, TXType = "SA"
                    };
                },

            ref OR, ref ResHeader, ds, Request, seq,
                                      () => root.SelectSingleNode("return_code").InnerText + " " + root.SelectSingleNode("return_desc").InnerText,
                                      () => root.SelectSingleNode("return_code").InnerText + " " + root.SelectSingleNode("return_desc").InnerText, null);
            #endregion
            return OR;
        }

        public OrderResult orderquery(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            var piev = common.common.get_payinfo(ds, Request.Header, "FY_User", "FY_Password", "FY_appKey");
            OrderResult OR = null;
            DataTable DT = new DataTable();
            common.common.orderquerysql(ds, ref Request, ref ResHeader, ref DT);
            // Only the first stored row is compared, and an empty table throws on Rows[0]. A type
            // that differs from the request's is rejected before the channel is contacted.
            if (DT.Rows[0]["TYPE"].ToString() != Request.Header.Type)
                throw new Exception("付款方式于原单不匹配");
            #region 调用第三方接口
            System.Net.ServicePointManager.Expect100Continue = false;
            // The query uses the caller's TradeNO, not a value read from DT.
            XmlNode Result = new mpay().CheckPayResult(piev["FY_User"], piev["FY_Password"], Request.RequestParam.TradeNO, piev["FY_appKey"], DateTime.Now.ToString("yyyyMMddHHmmss"));
            ResHeader.ResObj = Result.InnerXml;
            var root = Result.SelectSingleNode("Result");
            #endregion
            #region 第三方执行错误返回数据
            // All three condition delegates test whether return_code is "0". The result echoes the
            // request's OutID, TotalFee and TradeNO with status "30".
            proxy.orderquery_proxy(() => root.SelectSingleNode("return_code").InnerText == "0", () => root.SelectSingleNode("return_code").InnerText == "0", () => root.SelectSingleNode("return_code").InnerText == "0",
                () =>
                { OR = new OrderResult { OutID = Request.RequestParam.OutID, Status = "30", TotalFee = Request.RequestParam.TotalFee, ActualFee = "", CouponFee = "", TradeNO = Request.RequestParam.TradeNO, BuyerID = "******", RefundOutID = "", RefundTradeNO = "" }; },
                ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("return_code").InnerText,
                                    () => root.SelectSingleNode("return_code").InnerText + " " + root.SelectSingleNode("return_desc").InnerText,
                                    () => root.SelectSingleNode("return_code").InnerText + " " + root.SelectSingleNode("return_desc").InnerText, null, "");
            #endregion
            return OR;
        }

        public OrderResult refund(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            var piev = common.common.get_payinfo(ds, Request.Header, "FY_User", "FY_Password", "FY_appKey");
            OrderResult OR = null;
            var USERID = piev["FY_User"]; var PASSWORD = piev["FY_Password"]; var appKey = piev["FY_appKey"];
            piev.Remove("FY_User"); piev.Remove("FY_Password"); piev.Remove("FY_appKey");
            // RFcheck returns the original order's rows. The subject, amount, card number and
            // trade number for the refund all come from the first row rather than from the
            // request.
            var dt = Flow.RFcheck(ds, seq, Request, ref ResHeader, piev);
            if (dt.Rows[0]["TYPE"].ToString() != Request.Header.Type)
                throw new Exception("付款方式于原单不匹配");
            #region 调用第三方接口
            System.Net.ServicePointManager.Expect100Continue = false;
            // FY_WX maps to WX_Refund, FY_ALI to ALI_Refund and any other type to SVC_Refund. The
            // original TRADE_NO fills the position that payment calls leave empty.
            XmlNode Result = new mpay().mPay(USERID, PASSWORD,
                Request.Header.Type == "FY_WX" ? "WX_Refund" : Request.Header.Type == "FY_ALI" ? "ALI_Refund" : "SVC_Refund", "1", Request.Header.TXDate,
                Request.Header.MallID, Request.Header.StoreCode, GetLocalIP(), seq,
                Request.Header.CashierNO, dt.Rows[0]["SUBJECTNAME"].ToString(), dt.Rows[0]["AMOUNT"].ToString(),
                dt.Rows[0]["CARDNO"].ToString(), "", dt.Rows[0]["TRADE_NO"].ToString(), appKey, DateTime.Now.ToString("yyyyMMddHHmmss"));
            ResHeader.ResObj = Result.InnerXml;
            var root = Result.SelectSingleNode("Result");
            #endregion
            #region 第三方执行错误返回数据
            proxy.refund_proxy(() => root.SelectSingleNode("return_code").InnerText == "0", () => root.SelectSingleNode("return_code").InnerText == "0",
                () =>
                {
                    // TradeNO and RefundTradeNO both take out_trade_no from the refund reply.
                    // BuyerID comes from the stored OPENID, and OfficialDate is looked up for type
                    // SR under seq.
                    OR = new OrderResult
                    {
                        TotalFee = dt.Rows[0]["AMOUNT"].ToString(),
                        OutID = dt.Rows[0]["OUT_ID"].ToString(),
                        TradeNO = root.SelectSingleNode("out_trade_no").InnerText,
                        TXdate = dt.Rows[0]["txdate"].ToString(),
                        OfficialDate = common.common.get_ofldate(ds, Request.Header, "SR", seq),
                        TXType = "SR",
                        Status = "30",
                        RefundOutID = seq,
                        RefundTradeNO = root.SelectSingleNode("out_trade_no").InnerText,
                        BuyerID = dt.Rows[0]["OPENID"].ToString()
                    };
                },
                ref OR, ref ResHeader, ds, Request, () => root.SelectSingleNode("return_code").InnerText,
                                      () => root.SelectSingleNode("return_desc").InnerText, null);
            #endregion
            return OR; ;
        }
        public OrderResult refundquery(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // refundquery and reverse both report code 130 and throw, so callers must handle the
            // exception.
            ResHeader.ErrorCode = "130";
            throw (new Exception("该支付方式暂不支持该功能"));
        }
        public void reverse(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw (new Exception("该支付方式暂不支持该功能"));
        }

        public static string GetLocalIP()
        {
            try
            {
                string HostName = Dns.GetHostName(); //得到主机名 
                IPHostEntry IpEntry = Dns.GetHostEntry(HostName);
                for (int i = 0; i < IpEntry.AddressList.Length; i++)
                {
                    //从IP地址列表中筛选出IPv4类型的IP地址
                    //AddressFamily.InterNetwork表示此IP为IPv4,
                    //AddressFamily.InterNetworkV6表示此地址为IPv6类型
                    if (IpEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        return IpEntry.AddressList[i].ToString();
                    }
                }
                return "127.0.0.1";
            }
            catch
            {
                return "127.0.0.1";
            }

        }

        /// <summary>
        /// Returns an empty string without reading ds or the request.
        /// </summary>
        public string statement(DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            return "";
        }
    }
}
