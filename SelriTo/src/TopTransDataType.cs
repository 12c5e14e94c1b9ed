/*
 * Holds transaction records and a request's parameters as plain serializable objects with no
 * behavior of their own. Each of the three classes pairs a private field with a public property
 * that reads and writes it unchanged. Every value therefore stays a string exactly as assigned,
 * and is null until set. Nothing here parses, validates or relates one member to another, so any
 * checks or conversions fall to the code that fills or reads these objects. The classes share no
 * base type or interface, even where member names coincide.
 */
using System;

namespace SelriTo
{
    /// <summary>
    /// The attribute lets field-based runtime serialization write the private backing fields under
    /// their own names. Renaming one changes the serialized form and can stop older stored data
    /// from loading back into this class.
    /// </summary>
    [Serializable]
    public class tb_orderresult
    {
        private string _out_id;

        public string out_id
        {
            get { return this._out_id; }
            set { this._out_id = value; }
        }
        /// <summary>
        /// Money is kept as text, so no number format, sign or precision is enforced. A caller
        /// doing arithmetic must parse it first, and a null or empty value would fail a plain
        /// decimal parse.
        /// </summary>
        private string _amount;

        public string amount
        {
            get { return this._amount; }
            set { this._amount = value; }
        }
        private string _couponfee;

        public string couponfee
        {
            get { return this._couponfee; }
            set { this._couponfee = value; }
        }
        /// <summary>
        /// Nothing computes this from amount and couponfee or checks that the three agree. Each is
        /// stored as given, so "10.00", "2.00" and "9.00" are accepted together.
        /// </summary>
        private string _actualfee;

        public string actualfee
        {
            get { return this._actualfee; }
            set { this._actualfee = value; }
        }
        private string _trade_no;

        public string trade_no
        {
            get { return this._trade_no; }
            set { this._trade_no = value; }
        }
        private string _alipay_trade_no;

        public string alipay_trade_no
        {
            get { return this._alipay_trade_no; }
            set { this._alipay_trade_no = value; }
        }
        private string _buyer_id;

        public string buyer_id
        {
            get { return this._buyer_id; }
            set { this._buyer_id = value; }
        }
        private string _buyer_nick;

        public string buyer_nick
        {
            get { return this._buyer_nick; }
            set { this._buyer_nick = value; }
        }
        private string _buyer_alipay_id;

        public string buyer_alipay_id
        {
            get { return this._buyer_alipay_id; }
            set { this._buyer_alipay_id = value; }
        }
        private string _seller_id;

        public string seller_id
        {
            get { return this._seller_id; }
            set { this._seller_id = value; }
        }
        private string _seller_nick;

        public string seller_nick
        {
            get { return this._seller_nick; }
            set { this._seller_nick = value; }
        }
        private string _seller_alipay_id;

        public string seller_alipay_id
        {
            get { return this._seller_alipay_id; }
            set { this._seller_alipay_id = value; }
        }
        /// <summary>
        /// Like status, this is free text rather than an enum, so any value, including an
        /// unexpected spelling, is stored without complaint.
        /// </summary>
        private string _txtype;

        public string txtype
        {
            get { return this._txtype; }
            set { this._txtype = value; }
        }
        private string _alipay_refund_no;

        public string alipay_refund_no
        {
            get { return this._alipay_refund_no; }
            set { this._alipay_refund_no = value; }
        }
        private string _out_refund_req_no;

        public string out_refund_req_no
        {
            get { return this._out_refund_req_no; }
            set { this._out_refund_req_no = value; }
        }
        private string _status;

        public string status
        {
            get { return this._status; }
            set { this._status = value; }
        }
        /// <summary>
        /// Dates are kept as strings in whatever format the caller supplied. Comparing them as text
        /// matches chronological order only if every value uses one fixed-width format.
        /// </summary>
        private string _txdate;

        public string txdate
        {
            get { return this._txdate; }
            set { this._txdate = value; }
        }
        private string _officialdate;

        public string officialdate
        {
            get { return this._officialdate; }
            set { this._officialdate = value; }
        }
        private string _paychannels;

        public string paychannels
        {
            get { return this._paychannels; }
            set { this._paychannels = value; }
        }

    }

    /// <summary>
    /// Shares trade_no, alipay_refund_no, txtype, status, txdate and officialdate with
    /// tb_orderresult by name only. With no common type, moving data between the two classes means
    /// copying each member by hand.
    /// </summary>
    [Serializable]
    public class ali_orderresult
    {
        private string _total_fee;

        public string total_fee
        {
            get { return this._total_fee; }
            set { this._total_fee = value; }
        }
        private string _fee_type;

        public string fee_type
        {
            get { return this._fee_type; }
            set { this._fee_type = value; }
        }
        private string _trade_no;

        public string trade_no
        {
            get { return this._trade_no; }
            set { this._trade_no = value; }
        }
        private string _out_trade_no;

        public string out_trade_no
        {
            get { return this._out_trade_no; }
            set { this._out_trade_no = value; }
        }
        private string _buyer_login_id;

        public string buyer_login_id
        {
            get { return this._buyer_login_id; }
            set { this._buyer_login_id = value; }
        }
        private string _buyer_user_id;

        public string buyer_user_id
        {
            get { return this._buyer_user_id; }
            set { this._buyer_user_id = value; }
        }
        private string _alipay_refund_no;

        public string alipay_refund_no
        {
            get { return this._alipay_refund_no; }
            set { this._alipay_refund_no = value; }
        }
        /// <summary>
        /// This is named differently from out_refund_req_no in tb_orderresult, so a mapping by
        /// member name between the two classes would not pair these fields.
        /// </summary>
        private string _out_request_no;

        public string out_request_no
        {
            get { return this._out_request_no; }
            set { this._out_request_no = value; }
        }
        private string _txtype;

        public string txtype
        {
            get { return this._txtype; }
            set { this._txtype = value; }
        }
        private string _status;

        public string status
        {
            get { return this._status; }
            set { this._status = value; }
        }
        private string _txdate;

        public string txdate
        {
            get { return this._txdate; }
            set { this._txdate = value; }
        }
        private string _officialdate;

        public string officialdate
        {
            get { return this._officialdate; }
            set { this._officialdate = value; }
        }

    }

    /// <summary>
    /// Expression-bodied accessors behave the same as the block accessors above. The same
    /// serialization attribute applies, so the field names here are also part of the serialized
    /// form.
    /// </summary>
    [Serializable]
    public class wx_createandpay_req_param
    {
        private string _auth_code;
        public string auth_code { get => this._auth_code; set => this._auth_code = value; }
        private string _total_fee;
        /// <summary>
        /// Like the amounts above, this is text with no numeric check.
        /// </summary>
        public string total_fee { get => this._total_fee; set => this._total_fee = value; }
        private string _body;
        public string body { get => this._body; set => this._body = value; }
    }
}
