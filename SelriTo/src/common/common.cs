/*
 * Shared helpers for the payment controllers. get_payinfo loads a store's merchant settings either
 * from appSettings or from the seller table of its payment type. The order-lookup methods read
 * local sale and refund rows and build the SQL used to find them; orderquerysql also fills a
 * query's missing ids from the stored sale, so a query can start from either OutID or TradeNO.
 * loop_request repeatedly calls a controller's order query through the QueryFun delegate while a
 * payment is still pending. The remaining helpers build statement insert SQL, post JSON, hash,
 * convert fees and map JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Corelib;
using Newtonsoft.Json;

namespace SelriTo.common
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class common
    {
        /// <summary>
        /// 轮询订单查询的委托（控制层的 orderquery）
        /// </summary>
        public delegate OrderResult QueryFun(DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader);

        /// <summary>
        /// 轮询次数
        /// </summary>
        public const int loop_times = 6;

        /// <summary>
        /// 轮询间隔（毫秒）
        /// </summary>
        public const int loop_interval = 5000;

        /// <summary>
        /// 日志锁：各控制层的 SendLog 写同一个日志文件
        /// </summary>
        public static readonly object LogLock = new object();

        /// <summary>
        /// 获取商户支付信息：帐号模式 0 取 appSettings，1 取该支付方式的商户表
        /// </summary>
        public static ExtValue get_payinfo(DataAccess ds, RequestHeader Header, params string[] fields)
        {
            // Starts empty, so a field that is not found is absent rather than null, and the
            // ExtValue indexer reads it as "". Naming the same field twice makes Add throw.
            ExtValue ev = new ExtValue();
            if (Header.AccountMode == "0")
            {
                foreach (string field in fields)
                {
                    // A key missing from appSettings is skipped instead of being stored as null.
                    if (ConfigurationManager.AppSettings[field] != null)
                    {
                        ev.Add(field, ConfigurationManager.AppSettings[field]);
                    }
                }
            }
            else if (Header.AccountMode == "1")
            {
                Mapping map = new Mapping(Header.Type);
                // The seller id is bound as a parameter, with null sent as "". The table name
                // comes from Mapping for the payment type, and only row 0 is read.
                DataTable dt = ds.GetTable("select * from " + map.SellerTable() + " where EB_SELLER_ID = ?", new List<dsParams> { new dsParams("", Header.SellerID ?? "") }, null, CommandType.Text);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("租户所选对应支付方式帐号不存在！");
                }
                foreach (string field in fields)
                {
                    // Fields that are not columns of the seller table are skipped. A DBNull cell
                    // becomes "" through ToString.
                    if (dt.Columns.Contains(field))
                    {
                        ev.Add(field, dt.Rows[0][field].ToString());
                    }
                }
            }
            else
            {
                // Any other mode, null included, is rejected here.
                throw new Exception("错误的帐号模式，模式不能为 0 和 1 以外的值");
            }
            return ev;
        }

        /// <summary>
        /// 取交易记录的创建时间，无记录时返回 ""
        /// </summary>
        public static string get_ofldate(DataAccess ds, RequestHeader Header, string txtype, string id)
        {
            Mapping map = new Mapping(Header.Type);
            // "SR" searches the refund-out-id column; every other txtype searches the sale OutID
            // column of the same table.
            return ofldate(ds, map.TABLE(), txtype == "SR" ? map.RefundOutID() : map.OutID(), txtype, id);
        }

        /// <summary>
        /// 取充值记录的创建时间，无记录时返回 ""
        /// </summary>
        public static string get_ofldate_topup(DataAccess ds, RequestHeader Header, string txtype, string id)
        {
            Mapping_Topup map = new Mapping_Topup(Header.Type);
            return ofldate(ds, map.TABLE(), txtype == "SR" ? map.RefundOutID() : map.OutID(), txtype, id);
        }

        private static string ofldate(DataAccess ds, string table, string idcolumn, string txtype, string id)
        {
            // Only row 0 is used. Its create_date is normalised by ConvertDate to "yyyy-MM-dd
            // HH:mm:ss".
            DataTable dt = ds.GetTable("select create_date from " + table + " where txtype = ? and " + idcolumn + " = ?", new List<dsParams> { new dsParams("", txtype), new dsParams("", id ?? "") }, null, CommandType.Text);
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            return objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString());
        }

        /// <summary>
        /// 订单查询：取本地原销售单，补全请求的 OutID、TradeNO 与 TotalFee
        /// </summary>
        public static void orderquerysql(DataAccess ds, ref OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // The table is only a placeholder for the ref overload and is discarded afterwards.
            DataTable dt = new DataTable();
            orderquerysql(ds, ref Request, ref ResHeader, ref dt);
        }

        /// <summary>
        /// 订单查询：取本地原销售单（dt 可为空表），补全请求的 OutID、TradeNO 与 TotalFee
        /// </summary>
        public static void orderquerysql(DataAccess ds, ref OrderQueryRequest Request, ref ResponseHeader ResHeader, ref DataTable dt)
        {
            Mapping map = new Mapping(Request.Header.Type);
            orderquery_param param = Request.RequestParam;
            // OutID takes priority when both ids are given. For example, OutID "A1" with TradeNO
            // "T9" searches the OutID column for "A1" only. When both are empty, the TradeNO
            // column is searched for "".
            bool byOutID = !string.IsNullOrEmpty(param.OutID);
            dt = ds.GetTable("select * from " + map.TABLE() + " where txtype = 'SA' and " + (byOutID ? map.OutID() : map.TradeNO()) + " = ?", new List<dsParams> { new dsParams("", (byOutID ? param.OutID : param.TradeNO) ?? "") }, null, CommandType.Text);
            // When no sale is found, nothing is filled in and no error is raised; dt is returned
            // empty.
            if (dt.Rows.Count > 0)
            {
                // Only empty fields are filled from row 0, so values the caller supplied are kept.
                if (string.IsNullOrEmpty(param.OutID))
                {
                    param.OutID = dt.Rows[0][map.OutID()].ToString();
                }
                if (string.IsNullOrEmpty(param.TradeNO))
                {
                    param.TradeNO = dt.Rows[0][map.TradeNO()].ToString();
                }
                if (string.IsNullOrEmpty(param.TotalFee))
                {
                    param.TotalFee = dt.Rows[0][map.TotalFee()].ToString();
                }
            }
        }

        /// <summary>
        /// 退款原销售单查询语句：店铺、原交易日，OutID 或 TradeNO
        /// </summary>
        public static string refund_source_sql(DataAccess ds, RefundRequest Request)
        {
            Mapping map = new Mapping(Request.Header.Type);
            refund_param param = Request.RequestParam;
            // Values are quoted with parsetext rather than bound. txdate is matched by prefix, so
            // an OriginalTXDate of "X" matches any txdate that begins with "X". OutID is
            // preferred, and TradeNO is used only when OutID is empty.
            return "select * from " + map.TABLE() + " where txtype = 'SA' and storecode = " + ds.parsetext(Request.Header.StoreCode) +
                " and txdate like " + ds.parsetext(param.OriginalTXDate + "%") +
                (string.IsNullOrEmpty(param.OutID) ? " and " + map.TradeNO() + " = " + ds.parsetext(param.TradeNO) : " and " + map.OutID() + " = " + ds.parsetext(param.OutID));
        }

        /// <summary>
        /// 退款查询语句：该收银机上的退款单，按 RefundOutID 或 RefundTradeNO
        /// </summary>
        public static string refundquerysql(DataAccess ds, RefundQueryRequest Request)
        {
            Mapping map = new Mapping(Request.Header.Type);
            refundquery_param param = Request.RequestParam;
            // Unlike the refund source query, this one is also limited to the requesting till.
            return "select * from " + map.TABLE() + " where txtype = 'SR' and storecode = " + ds.parsetext(Request.Header.StoreCode) +
                " and tillid = " + ds.parsetext(Request.Header.TillID) +
                (string.IsNullOrEmpty(param.RefundOutID) ? " and " + map.RefundTradeNO() + " = " + ds.parsetext(param.RefundTradeNO) : " and " + map.RefundOutID() + " = " + ds.parsetext(param.RefundOutID));
        }

        /// <summary>
        /// 订单查询检查：原单的店铺与收银机须与请求一致
        /// </summary>
        public static bool check_orderquery(RequestHeader Header, DataTable dt)
        {
            // Row 0 is read without checking, so the caller must pass a non-empty table.
            return dt.Rows[0]["storecode"].ToString() == Header.StoreCode && dt.Rows[0]["tillid"].ToString() == Header.TillID;
        }

        /// <summary>
        /// 退款单是否已存在
        /// </summary>
        public static bool check_refundquery(DataAccess ds, RequestHeader Header, string RefundOutID)
        {
            Mapping map = new Mapping(Header.Type);
            // Existence is checked by RefundOutID alone, across every store and till.
            DataTable dt = ds.GetTable("select 1 from " + map.TABLE() + " where txtype = 'SR' and " + map.RefundOutID() + " = ?", new List<dsParams> { new dsParams("", RefundOutID ?? "") }, null, CommandType.Text);
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 支付中时轮询订单查询，直到支付完成、出现其他错误或次数用完
        /// </summary>
        public static OrderResult loop_request(DataAccess ds, dynamic Request, string seq, ref ResponseHeader ResHeader, QueryFun dg, string[] looperr)
        {
            // The query searches by seq as OutID and leaves TradeNO unset. Request is dynamic, so
            // it must expose Header and RequestParam.TotalFee at run time.
            OrderQueryRequest query = new OrderQueryRequest();
            query.Header = Request.Header;
            query.RequestParam = new orderquery_param();
            query.RequestParam.OutID = seq;
            query.RequestParam.TotalFee = Request.RequestParam.TotalFee;
            for (int i = 1; ; i++)
            {
                // The wait comes before every attempt, the first included. Six failing attempts
                // therefore take at least 6 × 5000 ms = 30 s before the last exception is
                // rethrown.
                Thread.Sleep(loop_interval);
                // Reset so that a code left by the original call or the previous attempt cannot
                // decide whether to retry.
                ResHeader.ErrorCode = "100";
                ResHeader.Alert = "";
                try
                {
                    return dg(ds, query, ref ResHeader);
                }
                catch (Exception)
                {
                    // A retry happens only while attempts remain and the failure set ErrorCode
                    // "666" or an Alert listed in looperr. For example, the 3rd attempt failing
                    // with a listed Alert retries, while the 6th rethrows. Any other failure
                    // rethrows at once.
                    if (i >= loop_times || !(ResHeader.ErrorCode == "666" || looperr.Contains(ResHeader.Alert)))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// 对账单行写入 XF_STATEMENT 的插入语句
        /// </summary>
        public static void StatementDB(ref ArrayList sql, statement st)
        {
            // The statement is only appended to the caller's list and is not run here. Status '30'
            // and the 'admin' user are fixed. XF_TXDATE keeps only its date part and XF_TXTIME
            // becomes "HHmmss". Unparsable dates make Convert.ToDateTime throw.
            sql.Add("insert into XF_STATEMENT(XF_TXDATE,XF_TXTIME,XF_CARDNO,XF_CARDTYPE,XF_ACTION,XF_REFERENCENO,XF_AMOUNT,XF_CARDRATEAMT,XF_TERMINALID,XF_SUPPCODE,XF_STATUS,XF_CONFIRMBY,XF_CONFIRMDATE,XF_IMPORTDATE,XF_LASTMODBY,XF_LASTMODTIME,EB_ORDER_DATETIME,XF_TTORDERID,EB_APPID,EB_MCHID,XF_PREFERENTIALAMT,XF_CARDRATE)values(" +
                sqldate(Convert.ToDateTime(st.XF_TXDATE).Date) + "," + sqltext(Convert.ToDateTime(st.XF_TXTIME).ToString("HHmmss")) + "," +
                sqltext(st.XF_CARDNO) + "," + sqltext(st.XF_CARDTYPE) + "," + sqltext(st.XF_ACTION) + "," + sqltext(st.XF_REFERENCENO) + "," +
                sqltext(st.XF_AMOUNT) + "," + sqltext(st.XF_CARDRATEAMT) + "," + sqltext(st.XF_TERMINALID) + "," + sqltext(st.XF_SUPPCODE) + "," +
                "'30','admin',null,null,'admin'," + SqlParse.GetToday() + "," +
                sqldate(Convert.ToDateTime(st.XF_ORDER_DATETIME)) + "," + sqltext(st.XF_TTORDERID) + "," + sqltext(st.XF_APPID) + "," + sqltext(st.XF_MCHID) + "," +
                sqltext(st.XF_PREFERENTIALAMT) + "," + sqltext(st.XF_CARDRATE) + ")");
        }

        private static string sqltext(string data)
        {
            // null becomes SQL null. Single quotes are replaced by ’ so a value cannot end the
            // literal early: "O'K" becomes 'O’K'.
            return data == null ? "null" : "'" + data.Replace("'", "’") + "'";
        }

        private static string sqldate(DateTime data)
        {
            string date = data.ToString("yyyy-MM-dd HH:mm:ss");
            // DbType must be configured, or ToUpper fails on null. ORACLE gets a to_date call, and
            // every other type gets a plain quoted literal.
            return ConfigurationManager.AppSettings["DbType"].ToUpper() == "ORACLE" ? "to_date('" + date + "','yyyy-MM-dd hh24:mi:ss')" : "'" + date + "'";
        }

        /// <summary>
        /// 当前请求中保存解析后的表
        /// </summary>
        public static void AddTHitem(DataTable dt, string name)
        {
            // Outside an HTTP request the table is simply not stored.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Items[name] = dt;
            }
        }

        /// <summary>
        /// POST JSON 报文，返回应答文本
        /// </summary>
        public static string webpost(string postdata, string url)
        {
            byte[] data = Encoding.UTF8.GetBytes(postdata);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json;charset=utf-8";
            // This is the UTF-8 byte count, which is larger than the character count for non-ASCII
            // text.
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// MD5（UTF-8，小写十六进制）
        /// </summary>
        public static string MD5(string str)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" writes two lowercase hex digits per byte, so the 16-byte MD5 digest
                    // becomes 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 分转元，保留两位小数
        /// </summary>
        public static string ConvertFee(string fen)
        {
            // Divides fen by 100 and formats with invariant culture so '.' is the separator on any
            // server. For example, "1234" gives "12.34" and "5" gives "0.05". Text that is not
            // numeric throws.
            return (Convert.ToDecimal(fen, System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// JSON 转对象，空文本返回默认值
        /// </summary>
        public static T JsonToObj<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            // DateParseHandling.None keeps date-like strings as strings instead of turning them
            // into DateTime values.
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        /// <summary>
        /// 对象转 JSON
        /// </summary>
        public static string ObjToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
