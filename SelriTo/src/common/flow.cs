/*
 * Holds the shared database checks and writes that payment channel controllers run around each
 * remote call. The check methods call checkcrc to reject repeated requests, then createorder
 * records the order with status '10'. confirmorder, confirmrefund or updatestatus later move that
 * row to a new status such as '30'. When a confirmed transaction has no local row, fillorder
 * inserts it directly as '30'. Table and column names come from Mapping (or Mapping_Topup for
 * top-ups), chosen by the request's Type string, and ExtValue entries become extra upper-cased,
 * quoted columns. CtlFactory and TopupFactory pick the controller class for a Type.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Configuration;
using System.Security.Cryptography;
using System.Data;
using System.Xml.Serialization;
using Corelib;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using SelriTo.baidu;
using System.Dynamic;

namespace SelriTo.common
{
    class Flow
    {
        /// <summary>
        /// Read once when the class is first used; a missing iscloud setting counts as "0", which
        /// makes OQcheck reject queries for orders with no local row instead of back-filling them.
        /// </summary>
        public static string iscloud = ConfigurationSettings.AppSettings["iscloud"] == null ? "0" : ConfigurationSettings.AppSettings["iscloud"];

        /// <summary>
        /// 下单与支付检查
        /// </summary>
        public static void CandPcheck(DataAccess ds, ExtValue extval, string seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            // A CRC already stored for the same store and till throws error 301 before anything is
            // written.
            checkcrc(ds, Request.Header, ref ResHeader);
            // An empty result from get_ofldate is taken here to mean no SA row exists yet for this
            // seq, so the sale is recorded; an existing one only sets an alert and the request
            // carries on without an error code.
            if (common.get_ofldate(ds, Request.Header, "SA", seq) == "")
            {
                // seq becomes the OutID of the new row, and the request's TotalFee its amount.
                createorder(extval,ds, seq, Request.Header, Request.RequestParam.TotalFee, "SA");
            }
            else
            {
                ResHeader.Alert = "该订单号已存在";
            }
        }
        /// <summary>
        /// Same steps as CandPcheck, but the row is written through createorder_topup into the
        /// table that Mapping_Topup names.
        /// </summary>
        public static void CandPcheck_Topup(DataAccess ds, ExtValue extval, string seq, BaseRequest<TopupCreateParam> Request, ref ResponseHeader ResHeader)
        {
            checkcrc(ds, Request.Header, ref ResHeader);
            if (common.get_ofldate(ds, Request.Header, "SA", seq) == "")
            {
                createorder_topup(extval, ds, seq, Request.Header, Request.RequestParam.TotalFee, "SA");
            }
            else
            {
                ResHeader.Alert = "该订单号已存在";
            }
        }
        /// <summary>
        /// 订单查询检查
        /// </summary>
        public static void OQcheck(DataAccess ds, OrderQueryRequest Request, ref OrderResult OR, ref ResponseHeader ResHeader,ExtValue ev = null)
        {
            Mapping map = new Mapping(Request.Header.Type);     
            // The amount reported in OR must equal the amount the till sent; otherwise error
            // suffix 06 is set and an exception is thrown before any lookup.
            if (OR.TotalFee == Request.RequestParam.TotalFee)
            {
                DataTable dt;
                // Looks up the local sale row by OutID; only rows with txtype SA count, so refund
                // rows sharing the OutID are ignored.
                dt = ds.GetTable("select * from " + map.TABLE() + " where " + map.OutID() + " = " + ds.parsetext(OR.OutID) + 
                    " and txtype = 'SA'", null, null, CommandType.Text);
                if (dt.Rows.Count > 0)
                {
                    //交易记录已存在
                    if (common.check_orderquery(Request.Header, dt))
                    {
                        // The local row's date, type and create date are copied into the result.
                        // ExtResult is filled with the row's CRC only when the channel left it
                        // empty. confirmorder then marks the row '30'.
                        OR.TXdate = dt.Rows[0]["txdate"].ToString();
                        OR.OfficialDate = objhelper.ConvertDate(dt.Rows[0]["create_date"].ToString());
                        OR.TXType = dt.Rows[0]["txtype"].ToString();
                        OR.ExtResult = string.IsNullOrEmpty(OR.ExtResult) ? common.ObjToJson(new { CRC = (dt.Rows[0]["CRC"].ToString()) }) : OR.ExtResult;
                        ResHeader.ErrorCode = "0";
                        confirmorder(ds, Request.Header, "30", OR, ev);
                    }
                    else
                    {
                        // Raised when common.check_orderquery rejects the found row; the error
                        // code is the channel prefix plus 07.
                        ResHeader.ErrorCode = map.ErrorCodeFlag() + "07";
                        throw new Exception("接口执行时异常:请求的订单号超过补录时间或销售店铺，收银机终端不一致");
                    }
                }
                else
                {
                    // No local row: outside cloud mode this is the same suffix-07 error, while in
                    // cloud mode the order is back-filled below.
                    if (iscloud == "0")
                    {
                        ResHeader.ErrorCode = map.ErrorCodeFlag() + "07";
                        throw new Exception("接口执行时异常:请求的订单号超过补录时间或销售店铺，收银机终端不一致");
                    }
                    //补录请求
                    OR.TXdate = HttpContext.Current.Items.Contains("query_org_date") ? Convert.ToDateTime(HttpContext.Current.Items["query_org_date"] as string).ToString("yyyyMMddHHmmss") : Request.Header.TXDate;
                    OR.TXType = "SA";
                    OR.OfficialDate = HttpContext.Current.Items.Contains("query_org_date") ? objhelper.ConvertDate(HttpContext.Current.Items["query_org_date"] as string) : objhelper.ConvertDate(DateTime.Now.ToString());
                    // fillorder inserts the row directly as status '30' and throws if a matching
                    // row already exists, so ErrorCode is only set to "0" after a successful
                    // insert.
                    fillorder(ds, Request.Header, OR, ev);
                    ResHeader.ErrorCode = "0";
                }
            }
            else
            {
                ResHeader.ErrorCode = map.ErrorCodeFlag() + "06";
                throw new Exception("接口执行时异常:请求的订单号与订单金额不一致");
            }

        }

        /// <summary>
        /// 退款检查
        /// </summary>
        public static DataTable RFcheck(DataAccess ds, string seq, RefundRequest Request, ref ResponseHeader ResHeader, ExtValue extval)
        {
            Mapping map = new Mapping(Request.Header.Type);
            checkcrc(ds, Request.Header, ref ResHeader);
            // The refund's own seq is stored in the RefundOutID column through the extension
            // values, so createorder writes it alongside the original sale's OutID.
            extval.Add(map.RefundOutID(), seq);
            DataTable source;
            // common.refund_source_sql builds the lookup for the original sale; the returned rows
            // are also the method's result.
            string refund_source_sql = common.refund_source_sql(ds, Request);
            source = ds.GetTable(refund_source_sql, null, null, CommandType.Text);
            if (source.Rows.Count > 0)
            {
                // The duplicate check is by seq with txtype SR; an existing refund only sets the
                // alert RefundOutIDExist, and the source rows are still returned.
                if (common.get_ofldate(ds, Request.Header, "SR", seq) == "")
                {
                    // The SR row reuses the original sale's OutID, read from the first source row,
                    // and records RefundAmount as its amount.
                    createorder(extval, ds, source.Rows[0][map.OutID()].ToString(), Request.Header, Request.RequestParam.RefundAmount, "SR");
                }
                else
                {
                    ResHeader.Alert = "RefundOutIDExist";
                }
                return source;
            }
            else
            {
                // Error 112 carries no channel prefix; the message names the TradeNO when OutID is
                // empty, otherwise the OutID.
                ResHeader.ErrorCode = "112";
                throw new Exception("在指定的原交易日:" + Request.RequestParam.OriginalTXDate + " storecode:" + Request.Header.StoreCode + " 找不到：" + (string.IsNullOrEmpty(Request.RequestParam.OutID) ? "(收单行流水号)" + Request.RequestParam.TradeNO : "(科传流水号)" + Request.RequestParam.OutID) + "的原销售单");
            }
        }

        /// <summary>
        /// 退款查询检查
        /// </summary>
        public static DataTable RFQcheck(DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            Mapping map = new Mapping(Request.Header.Type);        
            string sql = common.refundquerysql(ds, Request);
            DataTable source = ds.GetTable(sql, null, null, CommandType.Text);
            if (source.Rows.Count > 0)
            {
                return source;
            }
            else
            {
                // No matching refund gives the channel prefix plus 12.
                ResHeader.ErrorCode = map.ErrorCodeFlag() + "12";
                throw new Exception("该收银机上，找不到匹配的退款交易");
            }
        }

        /// <summary>
        /// 业务停止检查
        /// </summary>
        public static void checkstop(RequestHeader Header, ref ResponseHeader ResHeader)
        {
            Mapping map = new Mapping(Header.Type);
            // The setting's name comes from the mapping; a missing or empty setting counts as "0",
            // and only the exact value "1" blocks the channel with suffix 20.
            string stop = string.IsNullOrEmpty(ConfigurationSettings.AppSettings[map.StopFlag()]) ? "0" : ConfigurationSettings.AppSettings[map.StopFlag()];
            if (stop == "1")
            {
                ResHeader.ErrorCode = map.ErrorCodeFlag() + "20";
                throw new Exception("该支付方式已禁止支付操作");
            }
        }

        /// <summary>
        ///  重复性检查
        /// </summary>
        public static void checkcrc(DataAccess ds, RequestHeader Header, ref ResponseHeader ResHeader)
        {
            Mapping map = new Mapping(Header.Type);
            // Any row in the channel table with the same store, till and CRC counts as a
            // duplicate, whatever its status or txtype; an empty string from GetStringValue means
            // none was found.
            if (ds.GetStringValue("select CRC from " + map.TABLE() + " where STORECODE = " + ds.parsetext(Header.StoreCode) + " and TILLID = " + ds.parsetext(Header.TillID) + " and CRC = " + ds.parsetext(Header.CRC)) != "")
            {
                ResHeader.ErrorCode = "301";
                throw new Exception("CRC值重复，该请求可能是重复发送");
            }
        }
        /// <summary>
        ///  插入新纪录
        /// </summary>
        public static void createorder(ExtValue extval, DataAccess ds, string OutID, RequestHeader req, string TotalFee, string txtype)
        {

            Mapping map = new Mapping(req.Type);
            int jothak;
            // TotalFee must parse as an int, so "1050" passes while "10.50" or "" is rejected; the
            // original string, not the parsed number, is what gets stored.
            if (!int.TryParse(TotalFee, out jothak))
            {
                throw new Exception("金额参数格式不正确");
            }
            // Extension keys and values are built in the same loop, so the extra columns and their
            // values stay in matching order after the fixed ones.
            InsertSqlParam vals = MakeInsSql(extval);

            // New rows start at status '10'. OutID goes through ds.parse, while the other values
            // go through ds.parsetext.
            string sql = "insert into " + map.TABLE() + "(" + map.OutID() + ",status,txtype,tillid,storecode,mallid," + map.TotalFee() + ",crc,cashierno,terminal_type,txdate,shopcode" + vals.keys + ")values(" + ds.parse(OutID) + ",'10'," + ds.parsetext(txtype) + "," + ds.parsetext(req.TillID) + "," + ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," + ds.parsetext(TotalFee) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + "," + ds.parsetext(req.TerminalType) + "," + ds.parsetext(req.TXDate) + "," + ds.parsetext(req.BSStoreCode) + vals.values + ")";

            // A failed insert throws, so callers do not continue with an unrecorded order.
            if (!ds.RunQuery(sql))
            {
                throw new Exception("交易创建失败！");
            }
        }
        public static void createorder_topup(ExtValue extval, DataAccess ds, string OutID, RequestHeader req, string TotalFee, string txtype)
        {

            // Identical to createorder except that the table and column names come from
            // Mapping_Topup.
            Mapping_Topup map = new Mapping_Topup(req.Type);
            int jothak;
            if (!int.TryParse(TotalFee, out jothak))
            {
                throw new Exception("金额参数格式不正确");
            }
            InsertSqlParam vals = MakeInsSql(extval);

            string sql = "insert into " + map.TABLE() + "(" + map.OutID() + ",status,txtype,tillid,storecode,mallid," + map.TotalFee() + ",crc,cashierno,terminal_type,txdate,shopcode" + vals.keys + ")values(" + ds.parse(OutID) + ",'10'," + ds.parsetext(txtype) + "," + ds.parsetext(req.TillID) + "," + ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) + "," + ds.parsetext(TotalFee) + "," + ds.parsetext(req.CRC) + "," + ds.parsetext(req.CashierNO) + "," + ds.parsetext(req.TerminalType) + "," + ds.parsetext(req.TXDate) + "," + ds.parsetext(req.BSStoreCode) + vals.values + ")";

            if (!ds.RunQuery(sql))
            {
                throw new Exception("交易创建失败！");
            }
        }
        #region 更新方法

        /// <summary>
        /// 更新退款以外的交易状态
        /// </summary>
        public static void updatestatus(DataAccess ds, RequestHeader req, string code, string OutID, string txtype, string RefundOutID = "")
        {
            Mapping map = new Mapping(req.Type);
            //退款记录不更新
            ds.RunQuery("update " + map.TABLE() + " set last_modify_date = " + SqlParse.GetToday() + ", status = " + ds.parsetext(code) + " where status <> " + ds.parsetext(code) + " and txtype = " + ds.parsetext(txtype) + " and " + map.RefundOutID() + " " + (RefundOutID == "" ? " is null " : (" = " + ds.parsetext(RefundOutID))) + " and " + map.OutID() + " = " + ds.parsetext(OutID));
        }

        public static void confirmorder(DataAccess ds, RequestHeader req, string status, OrderResult result, ExtValue extval = null)
        {
            Mapping map = new Mapping(req.Type);
            string sql;
            // ActualFee and CouponFee are written only when the result carries them, so an empty
            // value leaves the stored amount as it was; extension columns are appended through
            // MakeUpdSql.
            sql = "update " + map.TABLE() + " set last_modify_date = " + SqlParse.GetToday() +
                ", " + map.TradeNO() + " = " + ds.parsetext(result.TradeNO) + ",status = " + ds.parsetext(status) +
                (string.IsNullOrEmpty(result.ActualFee) ? "" : ",actualfee = " + ds.parsetext(result.ActualFee)) +
                (string.IsNullOrEmpty(result.CouponFee) ? "" : ",couponfee = " + ds.parsetext(result.CouponFee)) +
                "," + map.BuyerID() + " = " + ds.parsetext(result.BuyerID) +",RESULTEXTOBJ = "+ ds.parsetext(result.ExtResult) + MakeUpdSql(extval);
            
            // The sn column is set only for channels whose mapping names one.
            if (!string.IsNullOrEmpty(map.SN())) {
                sql = sql + " ,sn=" + ds.parsetext(result.SN);
            }              
                // Rows already at '30' are skipped, so repeating a confirmation changes nothing;
                // only SA rows with no refund id and the result's OutID match.
                sql = sql + 
                //退款记录不更新
                "  where status <> '30' and " + map.RefundOutID() + " is null and txtype = 'SA' and " + map.OutID() + " = " + ds.parsetext(result.OutID);

            ds.RunQuery(sql);
        }

        /// <summary>
        /// 查询订单后确认交易
        /// </summary>
        public static void confirmtransaction(DataAccess ds, RequestHeader req, ref OrderResult result, ExtValue extval)
        {
            // A null result means there is nothing to confirm, so the call does nothing.
            if (result != null)
            {
                confirmorder(ds, req, "30", result, extval);
            }
        }
        /// <summary>
        /// Same update as confirmorder against the Mapping_Topup table, without the sn column.
        /// </summary>
        public static void confirmorder_topup(DataAccess ds, RequestHeader req, string status, OrderResult result, ExtValue extval = null)
        {
            Mapping_Topup map = new Mapping_Topup(req.Type);
            string sql;
            sql = "update " + map.TABLE() + " set last_modify_date = " + SqlParse.GetToday() +
                ", " + map.TradeNO() + " = " + ds.parsetext(result.TradeNO) + ",status = " + ds.parsetext(status) +
                (string.IsNullOrEmpty(result.ActualFee) ? "" : ",actualfee = " + ds.parsetext(result.ActualFee)) +
                (string.IsNullOrEmpty(result.CouponFee) ? "" : ",couponfee = " + ds.parsetext(result.CouponFee)) +
                "," + map.BuyerID() + " = " + ds.parsetext(result.BuyerID) + ",RESULTEXTOBJ = " + ds.parsetext(result.ExtResult) + MakeUpdSql(extval) +
                //退款记录不更新
                "  where status <> '30' and " + map.RefundOutID() + " is null and txtype = 'SA' and " + map.OutID() + " = " + ds.parsetext(result.OutID);
            ds.RunQuery(sql);
        }

        public static void confirmrefund(DataAccess ds, RequestHeader req, OrderResult result, ExtValue extval = null)
        {
            Mapping map = new Mapping(req.Type);
            // When check_refundquery accepts the RefundOutID, the SR row is updated to '30';
            // otherwise the refund is back-filled through fillorder.
            if (common.check_refundquery(ds, req, result.RefundOutID))
            {
                // Matched by RefundOutID and txtype SR only, not by OutID; TradeNO, RefundTradeNO
                // and BuyerID are overwritten with the result's values.
                string sql = "update " + map.TABLE() + " set last_modify_date = " + SqlParse.GetToday() +
                    ", " + map.TradeNO() + " = " + ds.parsetext(result.TradeNO) + ",status = '30'," + map.RefundTradeNO() + " = " + ds.parsetext(result.RefundTradeNO) +
                                 "," + map.BuyerID() + " = " + ds.parsetext(result.BuyerID) + MakeUpdSql(extval) +
                "  where status <> '30' and txtype = 'SR' and " + map.RefundOutID() + " = " + ds.parsetext(result.RefundOutID) + " and 1 = 1 ";
                ds.RunQuery(sql);
            }
            else
            {
                //---------------------------
                //退款超时单，要补录
                //---------------------------

                fillorder(ds, req, result, extval);
            }
        }

        #endregion

        /// <summary>
        /// 补录写入
        /// </summary>
        public static void fillorder(DataAccess ds, RequestHeader req, OrderResult result, ExtValue extval = null)
        {
            Mapping map = new Mapping(req.Type);

            InsertSqlParam vals = MakeInsSql(extval);

            // Types containing SYRINIX_ need only a TradeNO, and SYRINIX_ZFB may omit even that;
            // every other Type needs both OutID and TradeNO.
            if (!req.Type.Contains("SYRINIX_"))
            {
                if (string.IsNullOrEmpty(result.OutID) || string.IsNullOrEmpty(result.TradeNO))
                {
                    throw new Exception("外部订单号和收单行流水号不能为空！");
                }
            }
            else { 
                if(string.IsNullOrEmpty(result.TradeNO))
                {
                    if (req.Type != "SYRINIX_ZFB")
                    {
                        throw new Exception("收单行流水号不能为空！");
                    }

                }
            }
            // Existence check on txtype, OutID and TradeNO, plus RefundOutID and RefundTradeNO
            // when present; a null TradeNO is compared as an empty string.
            string aa=ds.GetStringValue("select 1 from "+map.TABLE()+" where TXTYPE = "+ds.parsetext(result.TXType)+" and "+map.OutID()+" = "+ds.parsetext(result.OutID.Trim())+" and "+map.TradeNO()+" = "+ds.parsetext((result.TradeNO ?? "").Trim())+(string.IsNullOrEmpty(result.RefundOutID)?"":(" and "+map.RefundOutID()+" = "+ds.parsetext(result.RefundOutID.Trim())))+(string.IsNullOrEmpty(result.RefundTradeNO)?"":(" and "+map.RefundTradeNO()+" = "+ds.parsetext(result.RefundTradeNO.Trim()))));

            if (aa == "")
            {
                // create_date takes query_org_date when present, otherwise the current time. The
                // actualfee and couponfee columns and their values are added under the same
                // conditions, which keeps the column and value lists aligned.
                ds.RunQuery("insert into " + map.TABLE() + "(" + map.OutID() + ",status,txtype,create_date," + map.BuyerID() +
                    ",tillid,storecode,mallid," + map.TotalFee() + ",crc,cashierno,terminal_type," + map.RefundOutID() +
                    "," + map.RefundTradeNO() + "," + map.TradeNO() + ",txdate " + (string.IsNullOrEmpty(result.ActualFee) ? "" : ",actualfee") + (string.IsNullOrEmpty(result.CouponFee) ? "" : ",couponfee") + ",shopcode" + vals.keys +
                    ")values(" + ds.parse(result.OutID) + ",'30'," + ds.parsetext(result.TXType) + "," +
                    ds.parsedate(HttpContext.Current.Items.Contains("query_org_date") ? HttpContext.Current.Items["query_org_date"] as string : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) + "," + ds.parsetext(result.BuyerID) +
                    "," + ds.parsetext(req.TillID) + "," + ds.parsetext(req.StoreCode) + "," + ds.parsetext(req.MallID) +
                    "," + ds.parsetext(result.TotalFee) + "," + ds.parsetext(req.CRC) + "," +
                    ds.parsetext(req.CashierNO) + "," + ds.parsetext(req.TerminalType) + "," +
                    ds.parsetext(result.RefundOutID) + "," + ds.parsetext(result.RefundTradeNO) + "," + ds.parsetext(result.TradeNO) + "," +
                    ds.parsetext(req.TXDate) + "," + (string.IsNullOrEmpty(result.ActualFee) ? "" : (ds.parsetext(result.ActualFee) + ",")) + (string.IsNullOrEmpty(result.CouponFee) ? "" : (ds.parsetext(result.CouponFee) + ",")) +
                    ds.parsetext(req.BSStoreCode) + vals.values +
                    ")"
                );
            }
            else
            {
                // Throwing on an existing row keeps a repeated back-fill from duplicating the
                // transaction.
                throw new Exception("该交易记录已经存在！");
            }
        }

        /// <summary>
        /// 扩展字段转化成插入语句
        /// </summary>
        public static InsertSqlParam MakeInsSql(ExtValue extval)
        {
            InsertSqlParam val = new InsertSqlParam();
            // A null ExtValue yields an InsertSqlParam with no extra keys or values.
            if (extval != null)
            {
                foreach (var item in extval)
                {
                    // Each entry begins with a comma so it attaches after the fixed lists. For
                    // example, an entry sn = a'b gives the key ,"SN" and the value ,'a‘b', with
                    // the single quote swapped for the full-width one.
                    val.keys = val.keys + ",\"" + item.Key.ToUpper() + "\"";

                    val.values = val.values + ",'" + item.Value.Replace("'", "‘") + "'";
                }
            }
            return val;
        }

        /// <summary>
        /// 扩展字段转化成修改语句
        /// </summary>
        public static string MakeUpdSql(ExtValue extval)
        {
            // A null ExtValue returns an empty string, so the SET clause is left unchanged.
            if (extval != null)
            {
                string sql = "";
                foreach (var item in extval)
                {
                    // Produces ,"KEY" = 'value' pairs, upper-cased and quoted the same way as
                    // MakeInsSql.
                    sql = sql + ",\"" + item.Key.ToUpper() + "\" = '" + item.Value.Replace("'", "‘") + "'";
                }
                return sql;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 控制层类工厂
        /// </summary>
        public static Ictl CtlFactory(RequestHeader req)
        {
            
            // Several Type values share one controller, for example FY_ALI, FY_WX and FY_CX all
            // map to JalmeLin.ctl. A new instance is created on every call, and an unknown Type
            // throws.
            switch (req.Type)
            {
                case "ALI":
                    return new SelriTo.Alipay.ali_ctl();
                case "ALI_20":
                    return new SelriTo.Alipay20.ali_ctl();
                case "ALI_OS":
                    return new SelriTo.AlipayOverSea.alioversea_ctl();
                case "WX":
                    return new SelriTo.tencent.wx_ctl();
                case "WX_OS":
                    return new SelriTo.tencentOverSea.wxoversea_ctl();
                case "BAIDU":
                    return new SelriTo.baidu.baidu_ctl();
                case "CALVIFEN":
                    return new SelriTo.CALVIFEN.calvifen_ctl();
                case "ZX":
                    return new SelriTo.ZhongXin.wx_ctl();
                case "DJ_ALI":
                case "DJ_WX":
                    return new SelriTo.TorriNo.ctl();
                case "FY_ALI":
                case "FY_WX":
                case "FY_CX":
                    return new SelriTo.JalmeLin.ctl();
                case "MT":
                    return new SelriTo.MeiTuan.mt_ctl();
                case "YZF":
                    return new SelriTo.YiZhiFu.yzf_ctl();
                case "DLB_WX":
                case "DLB_ZFB":
                    return new SelriTo.DuoLaBao.dlb_ctl();
                case "WS_WX":
                case "WS_ZFB":
                    return new SelriTo.WoSai.WS_ctl();
                case "SYRINIX_WX":
                case "SYRINIX_ZFB":
                case "SYRINIX_BDQB":
                    return new SelriTo.IxsaRix.SYRINIX_ctl();
                case "MJ20":
                    return new SelriTo.MiaoJie20.mj20_ctl();
                case "MJ20Q":
                    return new SelriTo.MiaoJie20.mj20Q_ctl();
                case "SPRS_WX":
                case "SPRS_ZFB":
                    return new SelriTo.MelleTec.sprs_ctl();
                case "HM_ZFB":
                case "HM_WX":
                    return new SelriTo.ZalveFen.ZalveFen_ctl();
                default:
                    throw new Exception("指定的支付方式不存在");
            }

        }
        /// <summary>
        /// 控制层类工厂
        /// </summary>
        public static Itopup TopupFactory(RequestHeader req)
        {
            // Only ALI_OS supports top-up, and it uses the same controller class that CtlFactory
            // returns for ALI_OS.
            switch (req.Type)
            {
                case "ALI_OS":
                    return new SelriTo.AlipayOverSea.alioversea_ctl();
                default:
                    throw new Exception("指定的支付方式不存在");
            }

        }

    }
}
