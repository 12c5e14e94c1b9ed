/*
 * Plain data holders for the parts of a payment-style response, all nested in one outer class so
 * that code elsewhere names each as SYRINIX_obj.X. Every member is a public get/set property over
 * a private backing field, with no checks, conversion or defaults beyond the language's, so
 * strings start null and the two double fields start at 0. Two shapes exist side by side:
 * ReturnParameter wraps a biz_response whose data object holds order details, while the Rsp_base
 * subclasses add a typed data property next to shared success and failure strings. Nothing here
 * fills, reads or validates these objects.
 */
namespace SelriTo.IxsaRix
{
    /// <summary>
    /// The outer class has no members of its own; it only groups the nested types, so outside code
    /// must qualify them with its name.
    /// </summary>
    public class SYRINIX_obj
    {
        /// <summary>
        /// One response shape: a result code next to a biz_response that carries the detailed
        /// outcome. Both start null, so walking ReturnParameter.biz_response.data.sn throws
        /// NullReferenceException if either link is unset; callers must check each level first.
        /// </summary>
        public class ReturnParameter
        {
            private string _result_code;
            private biz_response _biz_response;

            /// <summary>
            /// This result code is its own copy; nothing ties it to biz_response.result_code, so
            /// the two can disagree and each has to be set separately.
            /// </summary>
            public string result_code
            {
                get
                {
                    return _result_code;
                }
                set
                {
                    _result_code = value;
                }
            }

            /// <summary>
            /// The property has the same name as the biz_response type. C# reads that name as the
            /// type where a type is expected and as this property on member access, so a rename has
            /// to cover both kinds of use.
            /// </summary>
            public biz_response biz_response
            {
                get
                {
                    return _biz_response;
                }
                set
                {
                    _biz_response = value;
                }
            }

        }

        /// <summary>
        /// Inner response block that names a terminal, reports its own result and error strings,
        /// and holds order details in data. All six members are independent: setting error_code
        /// does not clear data or change result_code.
        /// </summary>
        public class biz_response
        {
            private string _terminal_sn;
            private string _terminal_key;
            private string _result_code;
            private string _error_code;
            private string _error_message;
            /// <summary>
            /// The field's type is the nested class called data, which is why the property below
            /// reads "public data data"; inside this class, data on member access means the
            /// property.
            /// </summary>
            private data _data;


            /// <summary>
            /// terminal_sn also appears in the data class and in micropayRsp_data; each copy is set
            /// on its own, and no code here keeps them equal.
            /// </summary>
            public string terminal_sn
            {
                get
                {
                    return _terminal_sn;
                }
                set
                {
                    _terminal_sn = value;
                }
            }

            public string terminal_key
            {
                get
                {
                    return _terminal_key;
                }
                set
                {
                    _terminal_key = value;
                }
            }

            /// <summary>
            /// This is the third result code in this file, after ReturnParameter and before
            /// micropayRsp_data; values are never copied between them here.
            /// </summary>
            public string result_code
            {
                get
                {
                    return _result_code;
                }
                set
                {
                    _result_code = value;
                }
            }
            /// <summary>
            /// error_code and error_message are free text. Nothing requires that both are set
            /// together, or that they are set only when result_code reports a failure.
            /// </summary>
            public string error_code
            {
                get
                {
                    return _error_code;
                }
                set
                {
                    _error_code = value;
                }
            }
            public string error_message
            {
                get
                {
                    return _error_message;
                }
                set
                {
                    _error_message = value;
                }
            }
            /// <summary>
            /// Null until assigned and independent of result_code: a failure can still carry a data
            /// object, and a success can leave it null. Readers have to test it directly rather
            /// than infer it from the codes.
            /// </summary>
            public data data
            {
                get
                {
                    return _data;
                }
                set
                {
                    _data = value;
                }
            }
        }


        /// <summary>
        /// Shared base of the four *Rsp classes, so any of them can be handled as Rsp_base to read
        /// the success and failure fields without knowing its payload type. There is no
        /// constructor, so a new instance reports null for all three fields until they are set.
        /// </summary>
        public class Rsp_base
        {
            private string _is_success;
            private string _fail_code;
            private string _fail_reason;

            /// <summary>
            /// is_success is a string, not a bool. Callers must compare text, and an unset value
            /// (null) matches neither a success string nor a failure string.
            /// </summary>
            public string is_success
            {
                get
                {
                    return _is_success;
                }
                set
                {
                    _is_success = value;
                }
            }
            /// <summary>
            /// fail_code and fail_reason are stored unchecked and are not cleared when is_success
            /// changes, so values from earlier use survive if an instance is reused.
            /// </summary>
            public string fail_code
            {
                get
                {
                    return _fail_code;
                }
                set
                {
                    _fail_code = value;
                }
            }
            public string fail_reason
            {
                get
                {
                    return _fail_reason;
                }
                set
                {
                    _fail_reason = value;
                }
            }
        }


        /// <summary>
        /// Adds a data property of type unifiedorderRsp_data to the inherited fields; a success
        /// value in is_success does not by itself mean that data was set.
        /// </summary>
        public class unifiedorderRsp : Rsp_base
        {
            private unifiedorderRsp_data _data;
            public unifiedorderRsp_data data
            {
                get
                {
                    return _data;
                }
                set
                {
                    _data = value;
                }
            }
        }


        /// <summary>
        /// Carries the single string qrcode. It is not linked to qr_code in the data class despite
        /// the similar name; each is filled on its own.
        /// </summary>
        public class unifiedorderRsp_data
        {
            private string _qrcode;
            public string qrcode
            {
                get
                {
                    return _qrcode;
                }
                set
                {
                    _qrcode = value;
                }
            }
        }


        /// <summary>
        /// Same pattern as unifiedorderRsp, with micropayRsp_data as the payload.
        /// </summary>
        public class micropayRsp : Rsp_base
        {
            private micropayRsp_data _data;

            public micropayRsp_data data
            {
                get
                {
                    return _data;
                }
                set
                {
                    _data = value;
                }
            }
        }

        /// <summary>
        /// Payload for micropayRsp that mixes both shapes in this file. It holds result and error
        /// strings and order fields directly, and also a nested biz_response that has its own
        /// result strings and a data object. So trade_no, for example, can be read both as
        /// this.trade_no and as this.biz_response.data.trade_no, and nothing here keeps the two in
        /// step.
        /// </summary>
        public class micropayRsp_data
        {
            private string _result_code;
            private string _error_code;
            private string _error_message;
            private biz_response _biz_response;
            private string _terminal_sn;
            private string _sn;
            private string _client_sn;
            private string _status;
            private string _order_status;
            private string _trade_no;
            /// <summary>
            /// Both amounts are strings here, so this class does no numeric parsing or rounding.
            /// Callers parse them and must handle null or non-numeric text themselves.
            /// </summary>
            private string _total_amount;
            private string _net_amount;
            /// <summary>
            /// Times are kept as raw strings in no enforced format. Comparing them as strings gives
            /// chronological order only when every value uses the same fixed-width layout.
            /// </summary>
            private string _finish_time;
            private string _channel_finish_time;
            private string _subject;

            /// <summary>
            /// A result code at this level, separate from biz_response.result_code one level
            /// further down; code that checks only one of them sees only that one.
            /// </summary>
            public string result_code
            {
                get
                {
                    return _result_code;
                }
                set
                {
                    _result_code = value;
                }
            }
            public string error_code
            {
                get
                {
                    return _error_code;
                }
                set
                {
                    _error_code = value;
                }
            }
            public string error_message
            {
                get
                {
                    return _error_message;
                }
                set
                {
                    _error_message = value;
                }
            }
            /// <summary>
            /// Nesting a biz_response here means the full path micropayRsp.data.biz_response.data
            /// has three links, and any of them can be null.
            /// </summary>
            public biz_response biz_response
            {
                get
                {
                    return _biz_response;
                }
                set
                {
                    _biz_response = value;
                }
            }
            public string terminal_sn
            {
                get
                {
                    return _terminal_sn;
                }
                set
                {
                    _terminal_sn = value;
                }
            }
            public string sn
            {
                get
                {
                    return _sn;
                }
                set
                {
                    _sn = value;
                }
            }
            public string client_sn
            {
                get
                {
                    return _client_sn;
                }
                set
                {
                    _client_sn = value;
                }
            }
            /// <summary>
            /// status and order_status are two separate strings; neither is derived from the other
            /// in this class.
            /// </summary>
            public string status
            {
                get
                {
                    return _status;
                }
                set
                {
                    _status = value;
                }
            }
            public string order_status
            {
                get
                {
                    return _order_status;
                }
                set
                {
                    _order_status = value;
                }
            }
            public string trade_no
            {
                get
                {
                    return _trade_no;
                }
                set
                {
                    _trade_no = value;
                }
            }
            public string total_amount
            {
                get
                {
                    return _total_amount;
                }
                set
                {
                    _total_amount = value;
                }
            }
            public string net_amount
            {
                get
                {
                    return _net_amount;
                }
                set
                {
                    _net_amount = value;
                }
            }
            public string finish_time
            {
                get
                {
                    return _finish_time;
                }
                set
                {
                    _finish_time = value;
                }
            }
            public string channel_finish_time
            {
                get
                {
                    return _channel_finish_time;
                }
                set
                {
                    _channel_finish_time = value;
                }
            }
            public string subject
            {
                get
                {
                    return _subject;
                }
                set
                {
                    _subject = value;
                }
            }
        }

        /// <summary>
        /// Order details held by biz_response.data. All 21 fields are strings, so codes such as
        /// status, payway and sub_payway and both amounts pass through unconverted and unchecked.
        /// </summary>
        public class data
        {
            private string _sn;
            private string _client_sn;
            private string _status;
            /// <summary>
            /// order_status sits beside status with no rule linking them; a reader must decide
            /// which one to consult, because both can be set to different values.
            /// </summary>
            private string _order_status;
            private string _payer_uid;
            private string _pay_login;
            private string _trade_no;
            /// <summary>
            /// total_amount and net_amount are independent strings. Nothing here computes one from
            /// the other or checks how they relate, so for example a total of "100" and a net of
            /// "95" are stored exactly as given.
            /// </summary>
            private string _total_amount;
            private string _net_amount;
            private string _payway;
            private string _sub_payway;
            private string _finish_time;
            private string _channel_finish_time;
            /// <summary>
            /// Repeats terminal_sn from biz_response; when the data object sits inside a
            /// biz_response, the two copies can still differ.
            /// </summary>
            private string _terminal_sn;
            private string _store_id;
            private string _description;
            private string _reflect;
            /// <summary>
            /// client_tsn is a separate field from client_sn; setting one leaves the other
            /// untouched.
            /// </summary>
            private string _client_tsn;
            private string _subject;
            /// <summary>
            /// qr_code and qr_code_image_url are separate strings; setting one leaves the other
            /// null.
            /// </summary>
            private string _qr_code;
            private string _qr_code_image_url;


            public string sn
            {
                get
                {
                    return _sn;
                }
                set
                {
                    _sn = value;
                }
            }
            public string client_sn
            {
                get
                {
                    return _client_sn;
                }
                set
                {
                    _client_sn = value;
                }
            }
            public string status
            {
                get
                {
                    return _status;
                }
                set
                {
                    _status = value;
                }
            }
            public string order_status
            {
                get
                {
                    return _order_status;
                }
                set
                {
                    _order_status = value;
                }
            }
            public string payer_uid
            {
                get
                {
                    return _payer_uid;
                }
                set
                {
                    _payer_uid = value;
                }
            }
            public string pay_login
            {
                get
                {
                    return _pay_login;
                }
                set
                {
                    _pay_login = value;
                }
            }
            public string trade_no
            {
                get
                {
                    return _trade_no;
                }
                set
                {
                    _trade_no = value;
                }
            }
            public string total_amount
            {
                get
                {
                    return _total_amount;
                }
                set
                {
                    _total_amount = value;
                }
            }
            public string net_amount
            {
                get
                {
                    return _net_amount;
                }
                set
                {
                    _net_amount = value;
                }
            }
            public string payway
            {
                get
                {
                    return _payway;
                }
                set
                {
                    _payway = value;
                }
            }
            public string sub_payway
            {
                get
                {
                    return _sub_payway;
                }
                set
                {
                    _sub_payway = value;
                }
            }
            public string finish_time
            {
                get
                {
                    return _finish_time;
                }
                set
                {
                    _finish_time = value;
                }
            }
            public string channel_finish_time
            {
                get
                {
                    return _channel_finish_time;
                }
                set
                {
                    _channel_finish_time = value;
                }
            }
            public string terminal_sn
            {
                get
                {
                    return _terminal_sn;
                }
                set
                {
                    _terminal_sn = value;
                }
            }
            public string store_id
            {
                get
                {
                    return _store_id;
                }
                set
                {
                    _store_id = value;
                }
            }
            public string description
            {
                get
                {
                    return _description;
                }
                set
                {
                    _description = value;
                }
            }
            public string reflect
            {
                get
                {
                    return _reflect;
                }
                set
                {
                    _reflect = value;
                }
            }
            public string client_tsn
            {
                get
                {
                    return _client_tsn;
                }
                set
                {
                    _client_tsn = value;
                }
            }
            public string subject
            {
                get
                {
                    return _subject;
                }
                set
                {
                    _subject = value;
                }
            }
            public string qr_code
            {
                get
                {
                    return _qr_code;
                }
                set
                {
                    _qr_code = value;
                }
            }
            public string qr_code_image_url
            {
                get
                {
                    return _qr_code_image_url;
                }
                set
                {
                    _qr_code_image_url = value;
                }
            }
        }


        /// <summary>
        /// Query response: the Rsp_base flags plus an orderQueryRsp_data payload, which identifies
        /// orders by order_no and merchant_no instead of the sn and client_sn fields used in the
        /// data class.
        /// </summary>
        public class orderQueryRsp : Rsp_base
        {
            private orderQueryRsp_data _data;
            public orderQueryRsp_data data
            {
                get
                {
                    return _data;
                }
                set
                {
                    _data = value;
                }
            }
        }

        public class orderQueryRsp_data
        {
            /// <summary>
            /// finish_time and pay_time are both plain strings, and no ordering between them is
            /// enforced.
            /// </summary>
            private string _finish_time;
            private string _order_no;
            private string _trade_no;
            private string _merchant_no;
            private string _user;
            private string _pay_time;
            /// <summary>
            /// promotionAmount is one of only two numeric fields in this file. As a double it reads
            /// 0 until set, the same value as an explicit zero, so "not provided" and "zero" look
            /// alike to readers.
            /// </summary>
            private double _promotionAmount;
            private string _desc;
            private string _status;

            public string finish_time
            {
                get
                {
                    return _finish_time;
                }
                set
                {
                    _finish_time = value;
                }
            }
            public string order_no
            {
                get
                {
                    return _order_no;
                }
                set
                {
                    _order_no = value;
                }
            }
            public string trade_no
            {
                get
                {
                    return _trade_no;
                }
                set
                {
                    _trade_no = value;
                }
            }
            public string merchant_no
            {
                get
                {
                    return _merchant_no;
                }
                set
                {
                    _merchant_no = value;
                }
            }
            public string user
            {
                get
                {
                    return _user;
                }
                set
                {
                    _user = value;
                }
            }
            public string pay_time
            {
                get
                {
                    return _pay_time;
                }
                set
                {
                    _pay_time = value;
                }
            }
            public double promotionAmount
            {
                get
                {
                    return _promotionAmount;
                }
                set
                {
                    _promotionAmount = value;
                }
            }
            public string desc
            {
                get
                {
                    return _desc;
                }
                set
                {
                    _desc = value;
                }
            }
            public string status
            {
                get
                {
                    return _status;
                }
                set
                {
                    _status = value;
                }
            }
        }


        /// <summary>
        /// Refund response: the Rsp_base flags plus an orderRefundRsp_data payload.
        /// </summary>
        public class orderRefundRsp : Rsp_base
        {
            private orderRefundRsp_data _data;
            public orderRefundRsp_data data
            {
                get
                {
                    return _data;
                }
                set
                {
                    _data = value;
                }
            }
        }

        /// <summary>
        /// Refund result that ties a refund_no to the order_no and trade_no it belongs to, along
        /// with status, amount, time and a note, all set independently.
        /// </summary>
        public class orderRefundRsp_data
        {
            private string _order_no;
            private string _refund_no;
            private string _trade_no;
            private string _merchant_no;
            private string _status;
            /// <summary>
            /// amount is a double, while refundqueryRsp_data keeps refund_amount as a string. Code
            /// moving a value between the two must convert, for example parsing "12.50" to 12.5 or
            /// formatting 12.5 back to text; a double holds most decimal fractions only
            /// approximately.
            /// </summary>
            private double _amount;
            private string _refund_time;
            private string _note;

            public string order_no
            {
                get
                {
                    return _order_no;
                }
                set
                {
                    _order_no = value;
                }
            }
            public string refund_no
            {
                get
                {
                    return _refund_no;
                }
                set
                {
                    _refund_no = value;
                }
            }
            public string trade_no
            {
                get
                {
                    return _trade_no;
                }
                set
                {
                    _trade_no = value;
                }
            }
            public string merchant_no
            {
                get
                {
                    return _merchant_no;
                }
                set
                {
                    _merchant_no = value;
                }
            }
            public string status
            {
                get
                {
                    return _status;
                }
                set
                {
                    _status = value;
                }
            }
            public double amount
            {
                get
                {
                    return _amount;
                }
                set
                {
                    _amount = value;
                }
            }
            public string refund_time
            {
                get
                {
                    return _refund_time;
                }
                set
                {
                    _refund_time = value;
                }
            }
            public string note
            {
                get
                {
                    return _note;
                }
                set
                {
                    _note = value;
                }
            }
        }


        /// <summary>
        /// Refund query response with refundqueryRsp_data as the payload.
        /// </summary>
        public class refundqueryRsp : Rsp_base
        {
            private refundqueryRsp_data _data;

            public refundqueryRsp_data data
            {
                get
                {
                    return _data;
                }
                set
                {
                    _data = value;
                }
            }
        }

        /// <summary>
        /// Refund status record. It calls the source trade original_trade_no where
        /// orderRefundRsp_data uses trade_no, so code copying between the two has to pair those
        /// names explicitly.
        /// </summary>
        public class refundqueryRsp_data
        {
            private string _order_no;
            private string _refund_no;
            private string _original_trade_no;
            private string _merchant_no;
            private string _status;
            /// <summary>
            /// The amount is text here, unlike orderRefundRsp_data.amount, so it keeps exactly what
            /// was assigned, including an empty string or null.
            /// </summary>
            private string _refund_amount;
            private string _refund_time;

            public string order_no
            {
                get
                {
                    return _order_no;
                }
                set
                {
                    _order_no = value;
                }
            }
            public string refund_no
            {
                get
                {
                    return _refund_no;
                }
                set
                {
                    _refund_no = value;
                }
            }
            public string original_trade_no
            {
                get
                {
                    return _original_trade_no;
                }
                set
                {
                    _original_trade_no = value;
                }
            }
            public string merchant_no
            {
                get
                {
                    return _merchant_no;
                }
                set
                {
                    _merchant_no = value;
                }
            }
            public string status
            {
                get
                {
                    return _status;
                }
                set
                {
                    _status = value;
                }
            }
            public string refund_amount
            {
                get
                {
                    return _refund_amount;
                }
                set
                {
                    _refund_amount = value;
                }
            }
            public string refund_time
            {
                get
                {
                    return _refund_time;
                }
                set
                {
                    _refund_time = value;
                }
            }
        }
    }

}
