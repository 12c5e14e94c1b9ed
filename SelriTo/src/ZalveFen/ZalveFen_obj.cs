/*
 * Declares property-only reply shapes for payment operations: a shared base holding success and
 * failure text, and derived replies that each add their own payload type. Every member is a
 * settable auto-property with no logic, so these types hold only whatever values are assigned to
 * them.
 */
namespace SelriTo.ZalveFen
{
    /// <summary>
    /// Container only: the reply types are nested here, so callers refer to them as
    /// ZalveFen_obj.unifiedorderRsp and so on.
    /// </summary>
    public class ZalveFen_obj
    {
        public ZalveFen_obj() { }
        /// <summary>
        /// HeMa基类信息
        /// </summary>
        public class Rsp_base
        {
            /// <summary>
            /// The status fields are strings rather than booleans, so callers must compare text;
            /// every derived reply inherits them alongside its own fields.
            /// </summary>
            public string is_success { get; set; }
            public string fail_code { get; set; }
            public string fail_reason { get; set; }

        }
        /// <summary>
        /// 汇码统一下单返回实体类
        /// </summary>
        public class unifiedorderRsp : Rsp_base
        {
            
            /// <summary>
            /// The property shares its type's name, which C# permits; unifiedorderRsp and
            /// micropayRsp both reuse this same return_value payload.
            /// </summary>
            public return_value return_value { get; set; }
            /// <summary>
            /// success sits beside the inherited is_success, and nothing here keeps the two
            /// consistent.
            /// </summary>
            public string success { get; set; }
        }
        public class return_value
        {
            /// <summary>
            /// Several values appear twice, in camelCase and snake_case (qrCode and qr_code,
            /// outTradeNo and out_trade_no, tradeNo and trade_no, buyerLogonId and buyer_logon_id);
            /// each pair has separate storage, so only the spelling that gets assigned carries a
            /// value.
            /// </summary>
            public string qrCode { get; set; }
            public string outTradeNo { get; set; }
            public string out_trade_no { get; set; }
            public string qr_code { get; set; }
            public string tradeNo { get; set; }
            public string buyerLogonId { get; set; }
            public string trade_no { get; set; }
            public string trade_state_desc { get; set; }
            public string transaction_id { get; set; }
            public string total_amount { get; set; }
            public string buyer_logon_id { get; set; }
            public string out_refund_no { get; set; }
            public string refund_no { get; set; }


        }

        /// <summary>
        /// 汇码扫码返回实体类
        /// </summary>
        public class micropayRsp : Rsp_base
        {
            
            public return_value return_value { get; set; }
            public string success { get; set; }
            /// <summary>
            /// A second error pair, separate from the inherited fail_code and fail_reason.
            /// </summary>
            public string error_code { get; set; }
            public string error_message { get; set; }


        }
        /// <summary>
        /// 查询返回json实体类
        /// </summary>
        public class orderQueryRsp : Rsp_base
        {
            public orderQueryRsp_data data { get; set; }
        }
        public class orderQueryRsp_data
        {
            public string order_no { get; set; }
            public string trade_no { get; set; }
            public string merchant_no { get; set; }
            public string user { get; set; }
            /// <summary>
            /// Times stay as strings; no parsing or format rule is applied here.
            /// </summary>
            public string pay_time { get; set; }
            public double promotionAmount { get; set; }
            public string desc { get; set; }
            public string status { get; set; }
        }
        /// <summary>
        /// 汇码退款返回json实体类
        /// </summary>
        public class orderRefundRsp : Rsp_base
        {            
            public orderRefundRsp_data data { get; set; }
        }
        public class orderRefundRsp_data
        {
            public string order_no { get; set; }
            public string refund_no { get; set; }
            public string trade_no { get; set; }
            public string merchant_no { get; set; }
            public string status { get; set; }
            /// <summary>
            /// amount is a double, while refund_amount and total_amount elsewhere are strings, so
            /// comparing them needs explicit parsing.
            /// </summary>
            public double amount { get; set; }
            public string refund_time { get; set; }
            public string note { get; set; }


        }



        /// <summary>
        /// 退款查询返回json实体类
        /// </summary>
        public class refundqueryRsp : Rsp_base
        {
            public refundqueryRsp_data data { get; set; }
        }
        public class refundqueryRsp_data
        {
            public string order_no { get; set; }
            public string refund_no { get; set; }
            public string original_trade_no { get; set; }
            public string merchant_no { get; set; }
            public string status { get; set; }
            public string refund_amount { get; set; }
            public string refund_time { get; set; }      

        }
    }
 
}
