/*
 * Reply shapes for a further payment channel, nested inside ZXYH_obj as a container. Two families
 * sit side by side. ReturnParameter wraps result_code, error_message and a biz_response, which in
 * turn holds a data record. The responses deriving from the nested Rsp_base carry is_success,
 * fail_code and fail_reason plus a typed data object. micropayRsp_data bridges the families by
 * embedding a biz_response. Every member is a plain field-backed property, so values start null,
 * or 0 for the two double amounts, and nothing is parsed or validated.
 */
namespace SelriTo.ZXYH
{
    public class ZXYH_obj
    {
        /// <summary>
        /// Does nothing, and ZXYH_obj holds no fields, so none of the nested classes depends on an
        /// instance; they are written as ZXYH_obj.biz_response and so on.
        /// </summary>
        public ZXYH_obj()
        {
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public class ReturnParameter
        {
            /// <summary>
            /// These are the outer codes of the reply. biz_response has its own result_code,
            /// error_code and error_message, and the two levels are separate fields that may
            /// disagree, so callers must choose which level they test.
            /// </summary>
            private string _result_code;
            /// <summary>
            /// Null when the inner layer is not set, so a ReturnParameter r needs r.biz_response
            /// checked before r.biz_response.data, and that checked again before reading a field
            /// such as sn.
            /// </summary>
            private biz_response _biz_response;
            private string _error_message;
            /// <summary>
            /// result_code
            /// </summary>
            public string result_code
            {
                get { return _result_code; }
                set { _result_code = value; }
            }
            /// <summary>
            /// biz_response
            /// </summary>
            public biz_response biz_response
            {
                get { return _biz_response; }
                set { _biz_response = value; }
            }
            /// <summary>
            /// error_message
            /// </summary>
            public string error_message
            {
                get { return _error_message; }
                set { _error_message = value; }
            }
        }

        /// <summary>
        /// 应答参数
        /// </summary>
        public class biz_response
        {
            /// <summary>
            /// One biz_response mixes terminal_sn and terminal_key with outcome codes and a data
            /// payload, so the same type carries terminal details and a result; any of them is null
            /// when not assigned.
            /// </summary>
            private string _terminal_sn;
            private string _terminal_key;
            private string _result_code;
            private string _error_code;
            private string _error_message;
            /// <summary>
            /// The field's type is the nested class data, and the property below is also named
            /// data. C# resolves the name by context, so on an instance b, b.data.sn reads the
            /// property, while inside this class the type name still works in declarations.
            /// </summary>
            private data _data;
            /// <summary>
            /// terminal_sn
            /// </summary>
            public string terminal_sn
            {
                get { return _terminal_sn; }
                set { _terminal_sn = value; }
            }
            /// <summary>
            /// terminal_key
            /// </summary>
            public string terminal_key
            {
                get { return _terminal_key; }
                set { _terminal_key = value; }
            }
            /// <summary>
            /// result_code
            /// </summary>
            public string result_code
            {
                get { return _result_code; }
                set { _result_code = value; }
            }
            /// <summary>
            /// error_code
            /// </summary>
            public string error_code
            {
                get { return _error_code; }
                set { _error_code = value; }
            }
            /// <summary>
            /// error_message
            /// </summary>
            public string error_message
            {
                get { return _error_message; }
                set { _error_message = value; }
            }
            /// <summary>
            /// data
            /// </summary>
            public data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public class Rsp_base
        {
            /// <summary>
            /// Inside ZXYH_obj, the name Rsp_base binds to this nested class before any
            /// namespace-level Rsp_base, so the subclasses below get is_success, fail_code and
            /// fail_reason. is_success is a string, not a bool, so a test must compare exact text,
            /// and an unset null is simply unequal to any literal.
            /// </summary>
            private string _is_success;
            /// <summary>
            /// fail_code and fail_reason are set independently of is_success; nothing here clears
            /// them when is_success changes.
            /// </summary>
            private string _fail_code;
            private string _fail_reason;
            /// <summary>
            /// is_success
            /// </summary>
            public string is_success
            {
                get { return _is_success; }
                set { _is_success = value; }
            }
            /// <summary>
            /// fail_code
            /// </summary>
            public string fail_code
            {
                get { return _fail_code; }
                set { _fail_code = value; }
            }
            /// <summary>
            /// fail_reason
            /// </summary>
            public string fail_reason
            {
                get { return _fail_reason; }
                set { _fail_reason = value; }
            }
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public class unifiedorderRsp : Rsp_base
        {
            /// <summary>
            /// Null until assigned, so check data before reading data.qrcode.
            /// </summary>
            private unifiedorderRsp_data _data;
            /// <summary>
            /// 返回参数值
            /// </summary>
            public unifiedorderRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        /// <summary>
        /// 返回参数值
        /// </summary>
        public class unifiedorderRsp_data
        {
            /// <summary>
            /// Spelled qrcode with no underscore, while the data class uses qr_code, so values
            /// cannot be copied between the two by matching names.
            /// </summary>
            private string _qrcode;
            /// <summary>
            /// qrcode
            /// </summary>
            public string qrcode
            {
                get { return _qrcode; }
                set { _qrcode = value; }
            }
        }


        /// <summary>
        /// 返回参数
        /// </summary>
        public class micropayRsp : Rsp_base
        {
            /// <summary>
            /// Holds a micropayRsp_data, which nests a full inner reply, so one micropayRsp can
            /// carry outcome fields at several depths.
            /// </summary>
            private micropayRsp_data _data;
            /// <summary>
            /// data
            /// </summary>
            public micropayRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public class micropayRsp_data
        {
            /// <summary>
            /// These three belong to this data level only. They are separate from the base
            /// is_success and fail_code, and from biz_response's own result_code, error_code and
            /// error_message, giving up to three independent error levels on one micropayRsp.
            /// </summary>
            private string _result_code;
            private string _error_code;
            private string _error_message;
            /// <summary>
            /// A micropayRsp m reaches the innermost record as m.data.biz_response.data, so three
            /// null checks come before reading, for example, its trade_no.
            /// </summary>
            private biz_response _biz_response;
            private string _terminal_sn;
            private string _sn;
            private string _client_sn;
            /// <summary>
            /// status and order_status are two unrelated strings; nothing ties their values
            /// together, so code must read the one it means.
            /// </summary>
            private string _status;
            private string _order_status;
            private string _trade_no;
            /// <summary>
            /// Amounts here are strings, whereas orderQueryRsp_data.promotionAmount and
            /// orderRefundRsp_data.amount are doubles. Turning "12.50" into 12.5 takes a parse, and
            /// double.Parse throws on null or non-numeric text.
            /// </summary>
            private string _total_amount;
            private string _net_amount;
            /// <summary>
            /// finish_time and channel_finish_time are kept as unparsed text; date format and time
            /// zone are whatever the assigned value uses.
            /// </summary>
            private string _finish_time;
            private string _channel_finish_time;
            /// <summary>
            /// subject is also present on data, so the same text may sit at two depths or be set at
            /// only one.
            /// </summary>
            private string _subject;
            /// <summary>
            /// result_code
            /// </summary>
            public string result_code
            {
                get { return _result_code; }
                set { _result_code = value; }
            }
            /// <summary>
            /// error_code
            /// </summary>
            public string error_code
            {
                get { return _error_code; }
                set { _error_code = value; }
            }
            /// <summary>
            /// error_message
            /// </summary>
            public string error_message
            {
                get { return _error_message; }
                set { _error_message = value; }
            }
            /// <summary>
            /// biz_response
            /// </summary>
            public biz_response biz_response
            {
                get { return _biz_response; }
                set { _biz_response = value; }
            }
            /// <summary>
            /// terminal_sn
            /// </summary>
            public string terminal_sn
            {
                get { return _terminal_sn; }
                set { _terminal_sn = value; }
            }
            /// <summary>
            /// sn
            /// </summary>
            public string sn
            {
                get { return _sn; }
                set { _sn = value; }
            }
            /// <summary>
            /// client_sn
            /// </summary>
            public string client_sn
            {
                get { return _client_sn; }
                set { _client_sn = value; }
            }
            /// <summary>
            /// status
            /// </summary>
            public string status
            {
                get { return _status; }
                set { _status = value; }
            }
            /// <summary>
            /// order_status
            /// </summary>
            public string order_status
            {
                get { return _order_status; }
                set { _order_status = value; }
            }
            /// <summary>
            /// trade_no
            /// </summary>
            public string trade_no
            {
                get { return _trade_no; }
                set { _trade_no = value; }
            }
            /// <summary>
            /// total_amount
            /// </summary>
            public string total_amount
            {
                get { return _total_amount; }
                set { _total_amount = value; }
            }
            /// <summary>
            /// net_amount
            /// </summary>
            public string net_amount
            {
                get { return _net_amount; }
                set { _net_amount = value; }
            }
            /// <summary>
            /// finish_time
            /// </summary>
            public string finish_time
            {
                get { return _finish_time; }
                set { _finish_time = value; }
            }
            /// <summary>
            /// channel_finish_time
            /// </summary>
            public string channel_finish_time
            {
                get { return _channel_finish_time; }
                set { _channel_finish_time = value; }
            }
            /// <summary>
            /// subject
            /// </summary>
            public string subject
            {
                get { return _subject; }
                set { _subject = value; }
            }
        }

        /// <summary>
        /// 返回参数值
        /// </summary>
        public class data
        {
            /// <summary>
            /// The innermost record, reached through biz_response.data. It repeats many flat fields
            /// of micropayRsp_data (sn, client_sn, status, order_status, trade_no, amounts, times,
            /// terminal_sn, subject) as distinct storage, so a value may appear in both places,
            /// differ, or be null in one.
            /// </summary>
            private string _sn;
            private string _client_sn;
            private string _status;
            private string _order_status;
            /// <summary>
            /// payer_uid and pay_login are stored as text with no format enforced.
            /// </summary>
            private string _payer_uid;
            private string _pay_login;
            private string _trade_no;
            private string _total_amount;
            private string _net_amount;
            /// <summary>
            /// payway and sub_payway are strings, so any code values they hold must be compared as
            /// text, not as numbers.
            /// </summary>
            private string _payway;
            private string _sub_payway;
            private string _finish_time;
            private string _channel_finish_time;
            private string _terminal_sn;
            private string _store_id;
            private string _description;
            /// <summary>
            /// reflect is stored and returned unchanged; nothing here reads or interprets it.
            /// </summary>
            private string _reflect;
            private string _client_tsn;
            private string _subject;
            /// <summary>
            /// qr_code and qr_code_image_url are independent strings; neither is derived from the
            /// other in this class.
            /// </summary>
            private string _qr_code;
            private string _qr_code_image_url;
            /// <summary>
            /// sn
            /// </summary>
            public string sn
            {
                get { return _sn; }
                set { _sn = value; }
            }
            /// <summary>
            /// client_sn
            /// </summary>
            public string client_sn
            {
                get { return _client_sn; }
                set { _client_sn = value; }
            }
            /// <summary>
            /// status
            /// </summary>
            public string status
            {
                get { return _status; }
                set { _status = value; }
            }
            /// <summary>
            /// order_status
            /// </summary>
            public string order_status
            {
                get { return _order_status; }
                set { _order_status = value; }
            }
            /// <summary>
            /// payer_uid
            /// </summary>
            public string payer_uid
            {
                get { return _payer_uid; }
                set { _payer_uid = value; }
            }
            /// <summary>
            /// pay_login
            /// </summary>
            public string pay_login
            {
                get { return _pay_login; }
                set { _pay_login = value; }
            }
            /// <summary>
            /// trade_no
            /// </summary>
            public string trade_no
            {
                get { return _trade_no; }
                set { _trade_no = value; }
            }
            /// <summary>
            /// total_amount
            /// </summary>
            public string total_amount
            {
                get { return _total_amount; }
                set { _total_amount = value; }
            }
            /// <summary>
            /// net_amount
            /// </summary>
            public string net_amount
            {
                get { return _net_amount; }
                set { _net_amount = value; }
            }
            /// <summary>
            /// payway
            /// </summary>
            public string payway
            {
                get { return _payway; }
                set { _payway = value; }
            }
            /// <summary>
            /// sub_payway
            /// </summary>
            public string sub_payway
            {
                get { return _sub_payway; }
                set { _sub_payway = value; }
            }
            /// <summary>
            /// finish_time
            /// </summary>
            public string finish_time
            {
                get { return _finish_time; }
                set { _finish_time = value; }
            }
            /// <summary>
            /// channel_finish_time
            /// </summary>
            public string channel_finish_time
            {
                get { return _channel_finish_time; }
                set { _channel_finish_time = value; }
            }
            /// <summary>
            /// terminal_sn
            /// </summary>
            public string terminal_sn
            {
                get { return _terminal_sn; }
                set { _terminal_sn = value; }
            }
            /// <summary>
            /// store_id
            /// </summary>
            public string store_id
            {
                get { return _store_id; }
                set { _store_id = value; }
            }
            /// <summary>
            /// description
            /// </summary>
            public string description
            {
                get { return _description; }
                set { _description = value; }
            }
            /// <summary>
            /// reflect
            /// </summary>
            public string reflect
            {
                get { return _reflect; }
                set { _reflect = value; }
            }
            /// <summary>
            /// client_tsn
            /// </summary>
            public string client_tsn
            {
                get { return _client_tsn; }
                set { _client_tsn = value; }
            }
            /// <summary>
            /// subject
            /// </summary>
            public string subject
            {
                get { return _subject; }
                set { _subject = value; }
            }
            /// <summary>
            /// qr_code
            /// </summary>
            public string qr_code
            {
                get { return _qr_code; }
                set { _qr_code = value; }
            }
            /// <summary>
            /// qr_code_image_url
            /// </summary>
            public string qr_code_image_url
            {
                get { return _qr_code_image_url; }
                set { _qr_code_image_url = value; }
            }
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public class orderQueryRsp : Rsp_base
        {
            /// <summary>
            /// Null until assigned. The base is_success and this payload are set separately, so a
            /// reply can have one without the other.
            /// </summary>
            private orderQueryRsp_data _data;
            /// <summary>
            /// data
            /// </summary>
            public orderQueryRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        /// <summary>
        /// 返回参数值
        /// </summary>
        public class orderQueryRsp_data
        {
            /// <summary>
            /// This record uses order_no, merchant_no, user and pay_time, names absent from data,
            /// so query results and payment records do not map field by field by name alone.
            /// </summary>
            private string _finish_time;
            private string _order_no;
            private string _trade_no;
            private string _merchant_no;
            private string _user;
            private string _pay_time;
            /// <summary>
            /// The only double and the only camelCase name among the query fields. When never set
            /// it reads 0, so an absent and a zero promotion amount look the same. Adding such
            /// values carries binary rounding: 0.1 + 0.2 gives 0.30000000000000004.
            /// </summary>
            private double _promotionAmount;
            private string _desc;
            private string _status;
            /// <summary>
            /// finish_time
            /// </summary>
            public string finish_time
            {
                get { return _finish_time; }
                set { _finish_time = value; }
            }
            /// <summary>
            /// order_no
            /// </summary>
            public string order_no
            {
                get { return _order_no; }
                set { _order_no = value; }
            }
            /// <summary>
            /// trade_no
            /// </summary>
            public string trade_no
            {
                get { return _trade_no; }
                set { _trade_no = value; }
            }
            /// <summary>
            /// merchant_no
            /// </summary>
            public string merchant_no
            {
                get { return _merchant_no; }
                set { _merchant_no = value; }
            }
            /// <summary>
            /// user
            /// </summary>
            public string user
            {
                get { return _user; }
                set { _user = value; }
            }
            /// <summary>
            /// pay_time
            /// </summary>
            public string pay_time
            {
                get { return _pay_time; }
                set { _pay_time = value; }
            }
            /// <summary>
            /// promotionAmount
            /// </summary>
            public double promotionAmount
            {
                get { return _promotionAmount; }
                set { _promotionAmount = value; }
            }
            /// <summary>
            /// desc
            /// </summary>
            public string desc
            {
                get { return _desc; }
                set { _desc = value; }
            }
            /// <summary>
            /// status
            /// </summary>
            public string status
            {
                get { return _status; }
                set { _status = value; }
            }
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public class orderRefundRsp : Rsp_base
        {
            /// <summary>
            /// Null until assigned; check it before reading refund fields.
            /// </summary>
            private orderRefundRsp_data _data;
            /// <summary>
            /// data
            /// </summary>
            public orderRefundRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        /// <summary>
        /// 返回参数值
        /// </summary>
        public class orderRefundRsp_data
        {
            /// <summary>
            /// order_no, trade_no and merchant_no match orderQueryRsp_data's names, with refund_no
            /// added beside them.
            /// </summary>
            private string _order_no;
            private string _refund_no;
            private string _trade_no;
            private string _merchant_no;
            private string _status;
            /// <summary>
            /// amount is a double, so an unset value reads 0 and cannot be told apart from a refund
            /// of zero.
            /// </summary>
            private double _amount;
            private string _refund_time;
            /// <summary>
            /// refund_time and note are unparsed text.
            /// </summary>
            private string _note;
            /// <summary>
            /// order_no
            /// </summary>
            public string order_no
            {
                get { return _order_no; }
                set { _order_no = value; }
            }
            /// <summary>
            /// refund_no
            /// </summary>
            public string refund_no
            {
                get { return _refund_no; }
                set { _refund_no = value; }
            }
            /// <summary>
            /// trade_no
            /// </summary>
            public string trade_no
            {
                get { return _trade_no; }
                set { _trade_no = value; }
            }
            /// <summary>
            /// merchant_no
            /// </summary>
            public string merchant_no
            {
                get { return _merchant_no; }
                set { _merchant_no = value; }
            }
            /// <summary>
            /// status
            /// </summary>
            public string status
            {
                get { return _status; }
                set { _status = value; }
            }
            /// <summary>
            /// amount
            /// </summary>
            public double amount
            {
                get { return _amount; }
                set { _amount = value; }
            }
            /// <summary>
            /// refund_time
            /// </summary>
            public string refund_time
            {
                get { return _refund_time; }
                set { _refund_time = value; }
            }
            /// <summary>
            /// note
            /// </summary>
            public string note
            {
                get { return _note; }
                set { _note = value; }
            }
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public class refundqueryRsp : Rsp_base
        {
            /// <summary>
            /// Null until assigned; this payload and the base status fields are independent.
            /// </summary>
            private refundqueryRsp_data _data;
            /// <summary>
            /// data
            /// </summary>
            public refundqueryRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        /// <summary>
        /// 返回参数值
        /// </summary>
        public class refundqueryRsp_data
        {
            private string _order_no;
            private string _refund_no;
            /// <summary>
            /// Named original_trade_no here instead of orderRefundRsp_data's trade_no, so code
            /// handling both refund records must map the two names.
            /// </summary>
            private string _original_trade_no;
            private string _merchant_no;
            private string _status;
            /// <summary>
            /// refund_amount is a string here though orderRefundRsp_data.amount is a double. For
            /// example, double.Parse("8.00") gives 8, while null throws ArgumentNullException.
            /// </summary>
            private string _refund_amount;
            private string _refund_time;
            /// <summary>
            /// order_no
            /// </summary>
            public string order_no
            {
                get { return _order_no; }
                set { _order_no = value; }
            }
            /// <summary>
            /// refund_no
            /// </summary>
            public string refund_no
            {
                get { return _refund_no; }
                set { _refund_no = value; }
            }
            /// <summary>
            /// original_trade_no
            /// </summary>
            public string original_trade_no
            {
                get { return _original_trade_no; }
                set { _original_trade_no = value; }
            }
            /// <summary>
            /// merchant_no
            /// </summary>
            public string merchant_no
            {
                get { return _merchant_no; }
                set { _merchant_no = value; }
            }
            /// <summary>
            /// status
            /// </summary>
            public string status
            {
                get { return _status; }
                set { _status = value; }
            }
            /// <summary>
            /// refund_amount
            /// </summary>
            public string refund_amount
            {
                get { return _refund_amount; }
                set { _refund_amount = value; }
            }
            /// <summary>
            /// refund_time
            /// </summary>
            public string refund_time
            {
                get { return _refund_time; }
                set { _refund_time = value; }
            }
        }
    }
}
