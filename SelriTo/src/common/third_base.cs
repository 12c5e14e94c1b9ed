/*
 * Provides a base for payment-channel operations. Each of precreate, createandpay, orderquery and
 * refund follows the same steps. It runs a Flow or common pre-check, then gets a string from
 * GetRecult and stores it in ResHeader.ResObj. It turns that string into a third_respnse with
 * Parse. Finally it hands deferred lambdas to the matching proxy method, which tests the response
 * and may call the builder that sets the result. GetRecult and Parse return null in this class, so
 * a derived class overrides them. _payinfo is shared by all operations on the instance and is
 * loaded by SetPayinfo from the fields array.
 */
using System;

namespace SelriTo.common
{
    public class third_base : Ictl
    {
        /// <summary>
        /// Stays null until SetPayinfo or the piev setter assigns it, and every operation forwards
        /// whatever value it holds at call time.
        /// </summary>
        ExtValue _payinfo;
        System.Data.DataTable _refund_dt;
        /// <summary>
        /// Empty by default. SetPayinfo hands this array to common.get_payinfo, so assign it before
        /// calling SetPayinfo.
        /// </summary>
        public String[] fields = new String[] { };
        public ExtValue piev
        {
            get { return _payinfo; }
            set { _payinfo = value; }
        }
        public System.Data.DataTable refund_dt
        {
            get { return _refund_dt; }
            set { _refund_dt = value; }
        }

        public virtual precreate_result precreate(Corelib.DataAccess ds, String seq, PrecreateRequest Request, ref ResponseHeader ResHeader)
        {
            String tseq = seq;
            precreate_result PR = null;
            Flow.checkcrc(ds, Request.Header, ref ResHeader);
            // The raw string is stored on the header before parsing, so it stays in ResObj
            // whatever Parse returns.
            ResHeader.ResObj = GetRecult(ds, Request.Header, Operation.precreate, tseq, Request);
            third_respnse response = Parse(ResHeader.ResObj, Operation.precreate);
            // The lambdas run only if proxy calls them and read response through the closure. PR
            // is returned as null unless proxy invokes the builder that assigns it.
            proxy.precreate_proxy(() => { return (response != null); }, () => { return response.status; }, () =>
            {
                PR = new precreate_result() { OutID = tseq, PicUrl = response.qr_url, QRCode = response.qr_url };
            }, ref ResHeader, ds, Request, _payinfo, tseq, () => { return response.error_code + " " + response.error_msg; }, () => { return response.error_code + " " + response.error_msg; });
            return PR;
        }
        public virtual OrderResult createandpay(Corelib.DataAccess ds, String seq, CreateAndPayRequest Request, ref ResponseHeader ResHeader)
        {
            String tseq = seq;
            OrderResult OR = null;
            // Runs before GetRecult with the same tseq, so the check and the request share one
            // sequence value.
            Flow.CandPcheck(ds, _payinfo, tseq, Request, ref ResHeader);
            ResHeader.ResObj = GetRecult(ds, Request.Header, Operation.createandpay, tseq, null, Request);
            third_respnse response = Parse(ResHeader.ResObj, Operation.createandpay);
            // orderquery is passed as a delegate so proxy can call it. OR goes both by ref and
            // through the builder's closure, so either path can set the returned result.
            proxy.createandpay_proxy(() => { return (response != null); }, () => { return response.status; }, response.fields, () => { return response.fields_value; }, orderquery, () =>
            {
                OR = new OrderResult()
                {
                    OutID = tseq,
                    Status = "30",
                    TotalFee = Request.RequestParam.TotalFee,
                    ActualFee = "",
                    CouponFee = "",
                    TradeNO = response.tradeno,
                    RefundOutID = "",
                    RefundTradeNO = "",
                    OfficialDate = common.get_ofldate(ds, Request.Header, "SA", tseq),
                    BuyerID = "",
                    TXdate = Request.Header.TXDate,
                    TXType = "SA",
                    ExtResult = ""
                };
            }, ref OR, ref ResHeader, ds, Request, seq, () => { return response.error_code + " " + response.error_msg; }, () => { return response.error_code + response.error_msg; }, _payinfo);
            return OR;
        }

        public virtual OrderResult orderquery(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            OrderResult OR = null;
            System.Data.DataTable dt = new System.Data.DataTable();
            common.orderquerysql(ds, ref Request, ref ResHeader, ref dt);
            // The request fills the OrdRequest slot by position, and seq is passed as an empty
            // string.
            ResHeader.ResObj = GetRecult(ds, Request.Header, Operation.orderquery, "", null, null, Request);
            third_respnse response = Parse(ResHeader.ResObj, Operation.orderquery);
            proxy.orderquery_proxy(() => { return (response != null); }, () => { return response.status; }, () => { return response.status; }, () =>
            {
                OR = new OrderResult() { OutID = Request.RequestParam.OutID, Status = "30", TotalFee = Request.RequestParam.TotalFee, ActualFee = "", CouponFee = "", TradeNO = Request.RequestParam.TradeNO, RefundOutID = "", RefundTradeNO = "", BuyerID = response.buyerid };
            }, ref OR, ref ResHeader, ds, Request, () => { return response.fields_value; }, () => { return response.error_msg; }, () => { return response.error_msg; }, _payinfo, "");
            return OR;
        }
        public OrderResult refund(Corelib.DataAccess ds, String seq, RefundRequest Request, ref ResponseHeader ResHeader)
        {
            String tseq = seq;
            OrderResult OR = null;
            // The table is kept on the instance, and the builder below reads its Rows[0] for OutID
            // and txdate, so it relies on RFcheck returning at least one row.
            refund_dt = Flow.RFcheck(ds, tseq, Request, ref ResHeader, _payinfo);
            ResHeader.ResObj = GetRecult(ds, Request.Header, Operation.refund, tseq, null, null, null, Request);
            third_respnse response = Parse(ResHeader.ResObj, Operation.refund);

            proxy.refund_proxy(() => { return (response != null); }, () => { return response.status; }, () =>
            {
                // The column read for OutID is chosen by Mapping from Request.Header.Type. tseq
                // becomes RefundOutID, and the channel tradeno fills both TradeNO and
                // RefundTradeNO.
                OR = new OrderResult() { TotalFee = Request.RequestParam.RefundAmount, OutID = refund_dt.Rows[0][new Mapping(Request.Header.Type).OutID()].ToString(), TradeNO = response.tradeno, TXdate = refund_dt.Rows[0]["txdate"].ToString(), OfficialDate = common.get_ofldate(ds, Request.Header, "SR", tseq), TXType = "SR", Status = "30", RefundOutID = tseq, RefundTradeNO = response.tradeno, BuyerID = "" };
            }, ref OR, ref ResHeader, ds, Request, () => { return response.error_msg; }, () => { return response.error_msg; }, null);
            return OR;

        }
        public OrderResult refundquery(Corelib.DataAccess ds, RefundQueryRequest Request, ref ResponseHeader ResHeader)
        {
            // Sets error code 130 before throwing, so a caller that catches the exception still
            // finds the code on ResHeader. reverse and statement behave the same way.
            ResHeader.ErrorCode = "130";
            throw new System.Exception("该支付方式暂不支持该功能");
        }
        public void reverse(Corelib.DataAccess ds, OrderQueryRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new System.Exception("该支付方式暂不支持该功能");
        }
        public String statement(Corelib.DataAccess ds, StatementRequest Request, ref ResponseHeader ResHeader)
        {
            ResHeader.ErrorCode = "130";
            throw new System.Exception("该支付方式暂不支持该功能");

        }
        /// <summary>
        /// Returns null here, so the non-null test each operation gives proxy is false unless a
        /// derived class overrides this method.
        /// </summary>
        public virtual third_respnse Parse(String response, Operation action)
        {
            return null;
        }

        /// <summary>
        /// The optional parameters let each operation fill only its own request slot by position.
        /// The base version returns null.
        /// </summary>
        public virtual String GetRecult(Corelib.DataAccess ds, RequestHeader Header, Operation action, String seq, PrecreateRequest PreRequest = null, CreateAndPayRequest CreRequest = null, OrderQueryRequest OrdRequest = null, RefundRequest RefRequest = null, RefundQueryRequest RefQRequest = null)
        {
            return null;
        }
        /// <summary>
        /// Replaces _payinfo, including any value set through piev, with what common.get_payinfo
        /// returns for the current fields.
        /// </summary>
        public void SetPayinfo(Corelib.DataAccess ds, RequestHeader Header)
        {
            _payinfo = common.get_payinfo(ds, Header, fields);

        }
    }
}
