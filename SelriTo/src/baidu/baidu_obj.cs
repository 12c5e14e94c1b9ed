/*
 * Groups one payment service's reply shapes as nested classes inside baidu_obj, all plain
 * string-backed properties with no logic. ReturnParameter wraps a biz_response, so result codes
 * appear at two levels. The Rsp_base family reports success as T or F and hangs its payloads off a
 * data property. A micropay reply has two shapes: one keeps content as raw text, and the other
 * binds it to the content class beside a signed response block.
 */
using System;

namespace SelriTo.baidu
{
    /// <summary>
    /// The outer class serves as a container: its constructor does nothing, and every type is
    /// reached as baidu_obj.Name.
    /// </summary>
    public class baidu_obj
    {
        public baidu_obj()
        {
        }

        /// <summary>
        /// Result codes and error text sit at two levels, here and inside biz_response, so a reader
        /// has to choose which level to inspect.
        /// </summary>
        public class ReturnParameter
        {
            /// <summary>
            /// Because it is stored as text, the success value is the one-character string 0, not a
            /// number.
            /// </summary>
            private String _result_code;//成功为0
            private biz_response _biz_response;
            private String _error_message;

            public string result_code
            {
                get { return _result_code; }
                set { _result_code = value; }
            }

            public biz_response biz_response
            {
                get { return _biz_response; }
                set { _biz_response = value; }
            }

            public string error_message
            {
                get { return _error_message; }
                set { _error_message = value; }
            }
        }

        /// <summary>
        /// Its terminal_sn and terminal_key sit beside its own result and error fields, so one
        /// reply can hand back a terminal serial and key together with the business outcome.
        /// </summary>
        public class biz_response
        {
            private String _terminal_sn;
            private String _terminal_key;
            private String _result_code;
            private String _error_code;
            private String _error_message;

            public string terminal_sn
            {
                get { return _terminal_sn; }
                set { _terminal_sn = value; }
            }

            public string terminal_key
            {
                get { return _terminal_key; }
                set { _terminal_key = value; }
            }


            public string result_code
            {
                get { return _result_code; }
                set { _result_code = value; }
            }

            public string error_code
            {
                get { return _error_code; }
                set { _error_code = value; }
            }

            public string error_message
            {
                get { return _error_message; }
                set { _error_message = value; }
            }
        }

        /// <summary>
        /// As a nested type this is baidu_obj.Rsp_base, and the only classes here that extend it
        /// are micropayRsp, orderQueryRsp, orderRefundRsp and refundqueryRsp.
        /// </summary>
        public class Rsp_base
        {
            /// <summary>
            /// This is a string, not a bool: success is the letter T and failure the letter F, so
            /// any check has to match those letters as text.
            /// </summary>
            private String _is_success;//T则为成功，F则为失败
            private String _fail_code;
            private String _fail_reason;

            public string is_success
            {
                get { return _is_success;}
                set { _is_success = value;}
            }
            public string fail_code
            {
                get { return _fail_code; }
                set { _fail_code = value; }
            }
            public string fail_reason
            {
                get { return _fail_reason; }
                set { _fail_reason = value; }
            }
        }

        /// <summary>
        /// This stands on its own rather than extending Rsp_base, and it carries just the qrcode
        /// text.
        /// </summary>
        public class unifiedorderRsp_data
        {
            private String _qrcode;

            public string qrcode
            {
                get { return _qrcode; }
                set { _qrcode = value; }
            }
        }


        /// <summary>
        /// The success flag and failure details come from the base class, while the reply body sits
        /// in data.
        /// </summary>
        public class micropayRsp : Rsp_base
        {
            private micropayRsp_data _data;

            public micropayRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        public class micropayRsp_data
        {
            /// <summary>
            /// Because ret is text, success means the string "0", and this flag is separate from
            /// is_success on the enclosing micropayRsp.
            /// </summary>
            private String _ret;//“0”代表成功，其他代表不成功
            private String _msg;//请求失败时，返回的错误信息。有可能为空
            /// <summary>
            /// This field is kept as raw text here, whereas micropayRsp_data2 binds the same field
            /// name to the content class.
            /// </summary>
            private String _content;
            private String _token;

            public string ret
            {
                get { return _ret; }
                set { _ret = value; }
            }

            public string msg
            {
                get { return _msg; }
                set { _msg = value; }
            }

            public string content
            {
                get { return _content; }
                set { _content = value; }
            }

            public string token
            {
                get { return _token; }
                set { _token = value; }
            }

        }

        /// <summary>
        /// It has the same ret, msg and token as micropayRsp_data, but content is a typed object
        /// and a response block is added, so the order details arrive as fields instead of text.
        /// </summary>
        public class micropayRsp_data2
        {
            private String _ret;
            private String _msg;
            private content _content;
            private String _token;
            private response _response;

            public string ret
            {
                get { return _ret; }
                set { _ret = value; }
            }

            public string msg
            {
                get { return _msg; }
                set { _msg = value; }
            }

            public content content
            {
                get { return _content; }
                set { _content = value; }
            }

            public string token
            {
                get { return _token; }
                set { _token = value; }
            }

            public response response
            {
                get { return _response; }
                set { _response = value; }
            }
        }

        /// <summary>
        /// It carries its own err_no beside ret in micropayRsp_data2, so that reply holds two
        /// separate result codes.
        /// </summary>
        public class response
        {
            private String _err_no;//0：成功 非0：失败
            private String _err_msg;//返回响应信息
            private String _sign_method;//固定值md5
            /// <summary>
            /// Only the value is held here; nothing recomputes it or compares it against the body.
            /// </summary>
            private String _sign;//对响应体进行验签后返回

            public string err_no
            {
                get { return _err_no; }
                set { _err_no = value; }
            }

            public string err_msg
            {
                get { return _err_msg; }
                set { _err_msg = value; }
            }

            public string sign_method
            {
                get { return _sign_method; }
                set { _sign_method = value; }
            }

            public string sign
            {
                get { return _sign; }
                set { _sign = value; }
            }
        }



        /// <summary>
        /// Every field, amounts and times included, is text, and nothing here converts total_amount
        /// or pay_time to numbers or dates.
        /// </summary>
        public class content //content结.
        {
            private String _sp_no;//商户号.|
            private String _order_no;//商户该笔下单的订单号.|
            private String _mno;//商户在银行的编码.
            private String _bfb_order_no;//百付宝订单号.
            private String _mname;//商户名.
            private String _tno;//商户终端号.
            private String _goods_name;//商品名.
            private String _create_time;//订单生成时间.
            private String _modify_time;//订单修改时间.
            private String _total_amount;//总金额.
            private String _pay_time;//支付成功时间.
            private String _cash_amount;//现金支付总额.
            private String _mkt_amount;//营销支付总额.
            /// <summary>
            /// Success is "1", and "0" covers every other outcome, including a close or a timeout,
            /// so a 0 alone does not say which of these happened.
            /// </summary>
            private String _pay_result;//本次支付结果，1表示成功，0表示失败，用户关闭或超时未支付.
            private String _version;//支付协议的版本号，目前此值为3.

            public string sp_no
            {
                get { return _sp_no; }
                set { _sp_no = value; }
            }

            public string order_no
            {
                get { return _order_no; }
                set { _order_no = value; }
            }

            public string mno
            {
                get { return _mno; }
                set { _mno = value; }
            }

            public string bfb_order_no
            {
                get { return _bfb_order_no; }
                set { _bfb_order_no = value; }
            }

            public string mname
            {
                get { return _mname; }
                set { _mname = value; }
            }

            public string tno
            {
                get { return _tno; }
                set { _tno = value; }
            }

            public string goods_name
            {
                get { return _goods_name; }
                set { _goods_name = value; }
            }

            public string create_time
            {
                get { return _create_time; }
                set { _create_time = value; }
            }

            public string modify_time
            {
                get { return _modify_time; }
                set { _modify_time = value; }
            }

            public string total_amount
            {
                get { return _total_amount; }
                set { _total_amount = value; }
            }

            public string pay_time
            {
                get { return _pay_time; }
                set { _pay_time = value; }
            }

            public string cash_amount
            {
                get { return _cash_amount; }
                set { _cash_amount = value; }
            }

            public string mkt_amount
            {
                get { return _mkt_amount; }
                set { _mkt_amount = value; }
            }

            public string pay_result
            {
                get { return _pay_result; }
                set { _pay_result = value; }
            }

            public string version
            {
                get { return _version; }
                set { _version = value; }
            }
        }

        /// <summary>
        /// This follows the same pattern as micropayRsp: inherited success fields plus a data
        /// property for the body.
        /// </summary>
        public class orderQueryRsp : Rsp_base
        {
            private orderQueryRsp_data _data;

            public orderQueryRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }

        public class orderQueryRsp_data
        {

        }

        /// <summary>
        /// The refund reply is built the same way, with inherited success fields plus a data body.
        /// </summary>
        public class orderRefundRsp : Rsp_base
        {
            private orderRefundRsp_data _data;

            public orderRefundRsp_data data
            {
                get { return _data; }
                set { _data = value; }
            }
        }
        public class orderRefundRsp_data
        {

        }

        /// <summary>
        /// It adds nothing to the base class, so a refund query reply exposes only is_success,
        /// fail_code and fail_reason.
        /// </summary>
        public class refundqueryRsp : Rsp_base
        {

        }
        public class refundqueryRsp_data
        {

        }
    }
    
}
