/*
 * Runs each gateway operation (precreate, pay, order query, refund, refund query, reverse, top-up,
 * statement download) through one shared check-and-record pattern. Callers pass delegates: pd1
 * judges whether the call got through, pd2 (and pd3 where present) whether the answer is a
 * success, getvalue copies the answer into the result, and the err delegates supply failure text.
 * On success most methods set ErrorCode "0" and record the outcome through Flow. A failing pd1
 * sets the Mapping flag plus "02", and a failing pd2 or pd3 sets the flag plus "01". Every
 * exception raised inside a try is rethrown with a prefixed message, and an ErrorCode still equal
 * to "100" becomes the flag plus "03".
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace SelriTo.common
{
    /// <summary>
    /// 系统代理
    /// </summary>
    public class proxy
    {
        /// <summary>
        /// 预创建订单（获取支付参数）
        /// </summary>
        public static void precreate_proxy(Func<bool> pd1, Func<bool> pd2, Action getvalue, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, ExtValue piev, string seq, Func<string> pd2err, Func<string> pd1err)
        {
            // Built before the try so the catch can use its flag; an exception thrown here leaves
            // the method without the wrapping below.
            Mapping mp = new Mapping(Request.Header.Type);
            try
            {
                // pd2 is called only after pd1 returned true, and getvalue only after both did.
                if (pd1())
                {
                    if (pd2())
                    {
                        getvalue();
                        ResHeader.ErrorCode = "0";
                        // The order record is created only when get_ofldate returns an empty
                        // string for this seq and "SA", so a seq that already has a value there
                        // gets no second record.
                        if (common.get_ofldate(ds, Request.Header, "SA", seq) == "")
                        {
                            Flow.createorder(piev, ds, seq, Request.Header, Request.RequestParam.TotalFee, "SA");
                        }
                    }
                    else
                    {
                        ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                        // This throw is caught by the catch below, so the caller sees
                        // "接口执行时异常:支付订单异常:..." and the "01" code set here is kept.
                        throw new Exception("支付订单异常:" + pd2err());
                    }
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    throw new Exception("支付通信异常:" + pd1err());
                }
            }
            catch (Exception x)
            {
                // Only the value "100" is replaced. With flag F and a caller header still at
                // "100", a getvalue failure yields F03, while a pd1 failure keeps F02.
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + x.Message);
            }
        }

        public static void createandpay_proxy(Func<bool> pd1, Func<bool> pd2, string[] looperr, Func<string> loopobj, common.QueryFun dg, Action getvalue, ref OrderResult OR, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, string seq, Func<string> pd2err, Func<string> pd1err, ExtValue piev = null)
        {
            Mapping mp = new Mapping(Request.Header.Type);
            try
            {
                if (pd1())
                {
                    if (pd2())
                    {
                        getvalue();
                        ResHeader.ErrorCode = "0";
                        // getvalue runs first so OR already holds the gateway values when
                        // confirmorder records status "30".
                        Flow.confirmorder(ds, Request.Header, "30", OR, piev);
                    }
                    else if (looperr.Contains(loopobj()))
                    {
                        // When pd2 fails but the state from loopobj() is listed in looperr, OR is
                        // replaced by loop_request's result and no error is raised here. ErrorCode
                        // is left to loop_request through the ref. loopobj() is called once, in
                        // the condition above.
                        OR = common.loop_request(ds, Request, seq, ref ResHeader, dg, looperr);
                    }
                    else
                    {
                        ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                        throw new Exception("支付订单异常:" + pd2err());
                    }
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    throw new Exception("支付通信异常:" + pd1err());
                }
            }
            catch (Exception x)
            {
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + x.Message);
            }
        }

        /// <summary>
        /// The form with a step run after the order query: any unpaid state is queried through dg
        /// (again while the query answers that state), and afterquery runs once a query found it paid.
        /// </summary>
        public static void createandpay_proxy(Func<bool> pd1, Func<bool> pd2, Func<string> loopobj, Action getvalue, common.QueryFun dg, Action afterquery, ref OrderResult OR, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, string seq, Func<string> pd2err, Func<string> pd1err, ExtValue piev = null)
        {
            // One-slot array that both records the state and serves as looperr; it stays null
            // unless pd2 failed and loopobj ran.
            string[] looperr = { null };
            // The lambda stores the state in looperr[0] before Contains checks it, so Contains is
            // always true and a failing pd2 always goes to loop_request. Casting Request to object
            // binds this call at compile time, which C# requires to pass a lambda.
            createandpay_proxy(pd1, pd2, looperr, () => looperr[0] = loopobj(), dg, getvalue, ref OR, ref ResHeader, ds, (object)Request, seq, pd2err, pd1err, piev);
            // Reached only if nothing was thrown, so afterquery runs when pd2 failed, loopobj gave
            // a non-null state and loop_request returned normally.
            if (looperr[0] != null) afterquery();
        }

        public static void orderquery_proxy(Func<bool> pd1, Func<bool> pd2, Func<bool> pd3, Action getvalue, ref OrderResult OR, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, Func<string> loopobj, Func<string> pd2err, Func<string> pd1err, ExtValue piev = null, string looperr = "")
        {
            Mapping mp = new Mapping(Request.Header.Type);
            try
            {
                if (pd1())
                {
                    if (pd2())
                    {
                        if (pd3())
                        {
                            getvalue();
                            // No ErrorCode "0" is set on this path; OQcheck receives ResHeader by
                            // ref and decides it.
                            Flow.OQcheck(ds, Request, ref OR, ref ResHeader, piev);
                        }
                        else
                        {
                            // loopobj is called three times on this path, so it must return the
                            // same value on each call.
                            ResHeader.Alert = loopobj();
                            // With the default looperr "", a state of "" gives "666"; any other
                            // state gives flag plus "01". Either way the throw below follows.
                            if (looperr == loopobj()) { ResHeader.ErrorCode = "666"; }
                            else { ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01"; }
                            throw new Exception("交易状态:" + loopobj());
                        }
                    }
                    else
                    {
                        ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                        throw new Exception("支付订单异常:" + pd2err());
                    }
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    // Uses the same message as a pd2 failure, but the code "02" tells the two
                    // apart.
                    throw new Exception("支付订单异常:" + pd1err());
                }
            }
            catch (Exception x)
            {
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + x.Message);
            }
        }

        public static void refund_proxy(Func<bool> pd1, Func<bool> pd2, Action getvalue, ref OrderResult OR, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, Func<string> pd2err, Func<string> pd1err, ExtValue piev = null)
        {
            Mapping mp = new Mapping(Request.Header.Type);
            try
            {
                if (pd1())
                {
                    if (pd2())
                    {
                        getvalue();
                        ResHeader.ErrorCode = "0";
                        // getvalue has filled OR before confirmrefund records it.
                        Flow.confirmrefund(ds, Request.Header, OR, piev);
                    }
                    else
                    {
                        ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                        throw new Exception("退款异常:" + pd2err());
                    }
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    throw new Exception("退款通信异常:" + pd1err());
                }
            }
            catch (Exception x)
            {
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + x.Message);
            }
        }

        public static void refundquery_proxy(Func<bool> pd1, Func<bool> pd2, Func<bool> pd3, Action getvalue, ref OrderResult OR, DataTable dt, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, Func<string> pd3err, Func<string> pd2err, Func<string> pd1err)
        {
            Mapping mp = new Mapping(Request.Header.Type);
            try
            {
                if (pd1())
                {
                    if (pd2())
                    {
                        if (pd3())
                        {
                            getvalue();
                            ResHeader.ErrorCode = "0";
                            // Unlike refund_proxy, no piev is passed here.
                            Flow.confirmrefund(ds, Request.Header, OR);
                            // dt must have at least one row with a CRC column; otherwise the
                            // indexer throws and the catch rewraps it while ErrorCode is already
                            // "0".
                            dynamic dg = new { CRC = dt.Rows[0]["CRC"].ToString() };
                            OR.ExtResult = common.ObjToJson(dg);
                        }
                        else
                        {
                            ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                            throw new Exception("退款异常:" + pd3err());
                        }
                    }
                    else
                    {
                        ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                        throw new Exception("退款异常:" + pd2err());
                    }
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    throw new Exception("退款通信异常:" + pd1err());
                }
            }
            catch (Exception dg)
            {
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + dg.Message);
            }
        }

        public static void reverse_proxy(Func<bool> pd1, Func<bool> pd2, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, Func<string> pd2err, Func<string> pd1err)
        {
            Mapping mp = new Mapping(Request.Header.Type);
            try
            {
                if (pd1())
                {
                    if (pd2())
                    {
                        // ErrorCode becomes "0" only after updatestatus sets status "70" for
                        // OutID, so a failing update keeps the earlier code, and "100" turns into
                        // flag plus "03".
                        Flow.updatestatus(ds, Request.Header, "70", Request.RequestParam.OutID, "SA");
                        ResHeader.ErrorCode = "0";
                    }
                    else
                    {
                        ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                        throw new Exception("撤销订单异常:" + pd2err());
                    }
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    throw new Exception("撤销通信异常:" + pd1err());
                }
            }
            catch (Exception x)
            {
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + x.Message);
            }
        }

        public static void statement_proxy(StatementRequest Request, Func<Stream> GetRes, Func<bool> pd1, int rownum, Func<string[], statement> fields, ref ResponseHeader ResHeader, Func<string> GetErr, Corelib.DataAccess ds, string EB_APPID, string EB_MCHID = "")
        {
            Mapping mp = new Mapping(Request.Header.Type);
            StatementParams p = Request.RequestParam;
            DataTable dt = new DataTable("statement");
            try
            {
                // Files go into a "statement" folder under the application path. The name is
                // EB_APPID, card type and date joined by underscores.
                string bb = HttpContext.Current.Server.MapPath("") + "\\statement\\";
                string cc = EB_APPID + "_" + Request.Header.Type + "_" + Request.RequestParam.Date + ".txt";
                string ff = Path.GetFullPath(Path.Combine(bb, cc));

                // Rejects a name whose combined full path falls outside that folder, for example a
                // Date containing "..\".
                if (!ff.StartsWith(Path.GetFullPath(bb), StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("对账单文件路径无效:" + cc);
                }

                // The folder is created before any download, so the file write below has a target.
                if (!System.IO.Directory.Exists(bb)) { System.IO.Directory.CreateDirectory(bb); }

                if (pd1())
                {
                    System.Collections.ArrayList sql = new System.Collections.ArrayList();
                    // The delete is the first statement in the list, so rerunning the same date,
                    // card type and app (and merchant, if given) replaces earlier rows rather than
                    // adding to them.
                    sql.Add("delete XF_STATEMENT where XF_TXDATE = " + ds.parsedate(objhelper.Req_ConvertDate(Request.RequestParam.Date)) + " and XF_CARDTYPE = " + ds.parsetext(Request.Header.Type) + " and EB_APPID = " + ds.parsetext(EB_APPID) + (EB_MCHID == "" ? "" : " and EB_MCHID = " + ds.parsetext(EB_MCHID)));

                    using (Stream aa = GetRes())
                    {
                        // Encoding.Default is the system's default code page, so the download must
                        // be in that encoding to decode correctly.
                        using (StreamReader sr = new StreamReader(aa, Encoding.Default))
                        {
                            string line = "";
                            int i = 1;
                            StringBuilder ss = new StringBuilder();

                            while ((line = sr.ReadLine()) != null)
                            {
                                // Every line, header and summary lines included, goes into the
                                // saved file text.
                                ss.AppendLine(line);

                                if (i <= rownum)
                                {
                                    if (i == rownum)
                                    {
                                        string[] x1 = split_string(line);

                                        for (int i1 = 0; (i1 < x1.Length); i1++)
                                        {
                                            // A repeated header name makes Columns.Add throw a
                                            // DuplicateNameException, which the catch rewraps.
                                            dt.Columns.Add(x1[i1]);
                                        }
                                    }
                                    i++;
                                    continue;
                                }

                                string[] x = split_string(line);

                                // Lines whose field count differs from the header, such as totals,
                                // are kept in the file but get no row and no SQL.
                                if (dt.Columns.Count == x.Length)
                                {
                                    DataRow dr = dt.NewRow();

                                    for (int i1 = 0; (i1 < x.Length); i1++)
                                    {
                                        dr[i1] = x[i1];
                                    }
                                    dt.Rows.Add(dr);
                                    // fields maps the split values to a statement object that
                                    // StatementDB turns into SQL added to the same list.
                                    common.StatementDB(ref sql, fields(x));
                                }
                            }
                            // Deleting first makes the append write a fresh file; File.Delete does
                            // not throw when the file is absent. The file is written before the
                            // SQL runs, so it exists even if the database step fails.
                            System.IO.File.Delete(ff);
                            System.IO.File.AppendAllText(ff, ss.ToString());
                            dt.AcceptChanges();
                            common.AddTHitem(dt, "statement");
                        }
                    }
                    // Runs the delete and the collected inserts together, after the stream is
                    // closed.
                    ds.TransRunQuery(sql, System.Data.CommandType.Text);
                    ResHeader.ErrorCode = "0";
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    throw new Exception("对账单日期：" + Request.RequestParam.Date + " 请求通信异常" + GetErr());
                }
            }
            catch (Exception x)
            {
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("对账单日期：" + Request.RequestParam.Date + "接口执行时异常:" + x.Message);
            }
        }

        public static void topupcreate_proxy(Func<bool> pd1, Func<bool> pd2, Action getvalue, ref OrderResult OR, ref ResponseHeader ResHeader, Corelib.DataAccess ds, dynamic Request, string seq, Func<string> pd2err, Func<string> pd1err, ExtValue piev = null)
        {
            Mapping mp = new Mapping(Request.Header.Type);
            try
            {
                if (pd1())
                {
                    if (pd2())
                    {
                        getvalue();
                        ResHeader.ErrorCode = "0";
                        Flow.confirmorder_topup(ds, Request.Header, "30", OR, piev);
                    }
                    else
                    {
                        ResHeader.ErrorCode = mp.ErrorCodeFlag() + "01";
                        throw new Exception("支付订单异常:" + pd2err());
                    }
                }
                else
                {
                    ResHeader.ErrorCode = mp.ErrorCodeFlag() + "02";
                    throw new Exception("支付通信异常:" + pd1err());
                }
            }
            catch (Exception x)
            {
                ResHeader.ErrorCode = (ResHeader.ErrorCode == "100") ? mp.ErrorCodeFlag() + "03" : ResHeader.ErrorCode;
                throw new Exception("接口执行时异常:" + x.Message);
            }
        }

        /// <summary>
        /// 拆分账单
        /// </summary>
        private static string[] split_string(string line)
        {
            // Every comma splits, so a comma inside a field also splits that field.
            string[] parts = line.Split(',');

            for (int i = 0; (i < parts.Length); i++)
            {
                // Removes tabs and backticks anywhere in the field, then trims the ends: "\t`abc`
                // " becomes "abc".
                parts[i] = parts[i].Replace("\t", "").Replace("`", "").Trim();
            }
            return parts;
        }
    }
}
