/*
 * Response shapes for the MiaoJie20 calls, plus a statementRsp row type for statement data. The
 * fields of micropayRsp_data, orderQueryRsp and orderRefundRsp are plain strings, total_amount
 * included, so these classes do no parsing or validation. statementRsp is the only class that uses
 * DateTime, which is why System is imported.
 */
using System;

namespace SelriTo.MiaoJie20
{
    public class unifiedorderRsp 
    {
    }

    /// <summary>
    /// A separate type from SelriTo.DuoLaBao.micropayRsp_data despite the shared name. total_amount
    /// and trade_status are kept as strings, so checks on them are string comparisons unless the
    /// caller parses them first.
    /// </summary>
    public class micropayRsp_data
    {
        private string _trade_no;
        public string trade_no
        {
            get { return _trade_no; }
            set { _trade_no = value; }
        }

        private string _out_trade_no;
        public string out_trade_no
        {
            get { return _out_trade_no; }
            set { _out_trade_no = value; }
        }

        private string _buyer_id;
        public string buyer_id
        {
            get { return _buyer_id; }
            set { _buyer_id = value; }
        }

        private string _buyer_nick;
        public string buyer_nick
        {
            get { return _buyer_nick; }
            set { _buyer_nick = value; }
        }

        private string _total_amount;
        public string total_amount
        {
            get { return _total_amount; }
            set { _total_amount = value; }
        }

        private string _trade_status;
        public string trade_status
        {
            get { return _trade_status; }
            set { _trade_status = value; }
        }


    }

    public class micropayRsp
    {
    }
    /// <summary>
    /// Derives from no base class, unlike the DuoLaBao orderQueryRsp, so it has only errorMsg and
    /// hmac and no result or errorCode.
    /// </summary>
    public class orderQueryRsp 
    {

        private string _errorMsg;
        public string errorMsg
        {
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }

        private string _hmac;
        public string hmac
        {
            get { return _hmac; }
            set { _hmac = value; }
        }

    }

    public class orderRefundRsp 
    {

        private string _errorMsg;
        public string errorMsg
        {
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }
    }

    /// <summary>
    /// The upper-case XF_ and EB_ property names do not match their backing field names. Anything
    /// that binds by property name therefore sees XF_TXDATE, not _txdate.
    /// </summary>
    public class statementRsp
    {
        /// <summary>
        /// XF_TXDATE and EB_ORDER_DATETIME are the only DateTime members. When never assigned they
        /// hold default(DateTime), 0001-01-01 00:00:00, rather than null.
        /// </summary>
        private DateTime _txdate;
        public DateTime XF_TXDATE
        {
            get { return _txdate; }
            set { _txdate = value; }
        }

        /// <summary>
        /// The time of day is kept separately as text, so a full transaction timestamp needs
        /// XF_TXDATE combined with this string.
        /// </summary>
        private string _txtime;
        public string XF_TXTIME
        {
            get { return _txtime; }
            set { _txtime = value; }
        }

        private string _cardno;
        public string XF_CARDNO
        {
            get { return _cardno; }
            set { _cardno = value; }
        }


        private string _cardtype;
        public string XF_CARDTYPE
        {
            get { return _cardtype; }
            set { _cardtype = value; }

        }

        private string _action;
        public string XF_ACTION
        {
            get { return _action; }
            set { _action = value; }
        }

        private string _referenceno;
        public string XF_REFERENCENO
        {
            get { return _referenceno; }
            set { _referenceno = value; }
        }

        /// <summary>
        /// XF_AMOUNT, XF_CARDRATEAMT and XF_PREFERENTIALAMT are all strings, so summing them across
        /// rows means parsing each value first.
        /// </summary>
        private string _amount;
        public string XF_AMOUNT
        {
            get { return _amount; }
            set { _amount = value; }
        }

        private string _cardrateamt;
        public string XF_CARDRATEAMT
        {
            get { return _cardrateamt; }
            set { _cardrateamt = value; }
        }



        private string _terminalid;
        public string XF_TERMINALID
        {
            get { return _terminalid; }
            set { _terminalid = value; }
        }

        private string _suppcode;
        public string XF_SUPPCODE
        {
            get { return _suppcode; }
            set { _suppcode = value; }
        }

        private DateTime _orderdatetime;
        public DateTime EB_ORDER_DATETIME
        {
            get { return _orderdatetime; }
            set { _orderdatetime = value; }
        }

        private string _ttorderid;
        public string XF_TTORDERID
        {
            get { return _ttorderid; }
            set { _ttorderid = value; }
        }

        private string _eb_appid;
        public string EB_APPID
        {
            get { return _eb_appid; }
            set { _eb_appid = value; }
        }

        private string _eb_mchid;
        public string EB_MCHID
        {
            get { return _eb_mchid; }
            set { _eb_mchid = value; }
        }

        private string _xf_preferentialamt;
        public string XF_PREFERENTIALAMT
        {
            get { return _xf_preferentialamt; }
            set { _xf_preferentialamt = value; }
        }
    }
}
