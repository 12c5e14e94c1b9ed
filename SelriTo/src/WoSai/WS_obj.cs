using System.Web;

namespace SelriTo.WoSai
{
    /// <summary>
    /// Container only. Property and class names are written exactly as the gateway's response
    /// fields (lowercase, with underscores), not in C# style, so renaming one breaks its match with
    /// the response field.
    /// </summary>
    public class WS_obj  
    { 
        #region 支付

        #region 终端登入

        /// <summary>
        /// 返回参数
        /// </summary>
        public class ReturnParameter
        { 
            /// <summary>
            /// 返回结果码 NULL:失败,SUCCESS:成功
            /// 如果result_code为NULL，则检查 error_message的错误信息，微收银端：通过error_message
            /// 进行界面结果反馈。
            /// 微收银端：通过biz_response的result_code和failt_reason来判断是否成功登入，有些错误码会导
            /// 致登入失败，应该获得提示用户
            /// </summary>
            public string result_code { get; set; }
            /// <summary>
            /// 业务应答, 结果值为NULL表示服务器端异常，交互失败;返回值类型：biz_response
            /// </summary>
            public biz_response biz_response { get; set; }
            /// <summary>
            /// 错误信息，result_code为NULL，如果结果码为NULL，返回的错误信息
            /// </summary>
            public string error_message { get; set; }
        }
        /// <summary>
        /// 业务响应
        /// </summary>
        public class biz_response
        { 
            /// <summary>
            /// 终端编号
            /// </summary>
            public string terminal_sn { get; set; }
            /// <summary>
            /// 终端密钥
            /// </summary>
            public string terminal_key { get; set; }
            /// <summary>
            /// 响应码
            /// </summary>
            public string result_code { get; set; }
            /// <summary>
            /// 错误码 
            /// result_code为FAIL的情况下，则有错误码，以下为handle_status的取值含义
            /// 错误状态  ： 含义
            /// BIZ_ERROR：业务异常
            /// PARAM_ERROR：参数错误
            /// SERVICE_ERROR：系统内部异常
            /// USER_PAY_ERROR：付款人支付账户异常
            /// PAY_CHANNEL_ERROR：支付渠道异常
            /// SIGN_ERROR：验签失败
            /// FORWARD_ERROR：内部转发错误
            /// </summary>
            public string error_code { get; set; }
            /// <summary>
            /// 业务响应描述
            /// result_code为FAIL的情况下,则有业务响应描述，与错误码配合使用
            /// </summary>
            public string error_message { get; set; }
            /// <summary>
            /// 业务响应结果
            /// 业务应答的数据实体,对象为data,字段由各业务码来填充,做成对象的结构体，参照相应的业务码
            /// </summary>
            public data data { get; set; }
        }
        #endregion

        /// <summary>
        /// 通用应答基类
        /// </summary>
        public class Rsp_base
        {
            /// <summary>
            /// 成功失败标记
            /// </summary>
            public string is_success { get; set; }
            /// <summary>
            /// 失败码
            /// </summary>
            public string fail_code { get; set; }
            /// <summary>
            /// 失败原因
            /// </summary>
            public string fail_reason { get; set; }
        }

        #region 下单

        /// <summary>
        /// Order creation response. Success or failure is read from the inherited is_success,
        /// fail_code and fail_reason, and data carries the order payload.
        /// </summary>
        public class unifiedorderRsp : Rsp_base
        {
            /// <summary>
            /// This data type has only qrcode; the separate data class below spells it qr_code. The
            /// two are not interchangeable.
            /// </summary>
            public unifiedorderRsp_data data { get; set; }

        }
        public class unifiedorderRsp_data
        {
            /// <summary>
            /// 二维码
            /// </summary>
            public string qrcode { get; set; }
        }

        #endregion

        #region 刷卡支付
        /// <summary>
        /// Card-scan payment response. The outcome appears at two levels: the inherited Rsp_base
        /// flags, and result_code and biz_response nested inside data.
        /// </summary>
        public class micropayRsp : Rsp_base
        {
            public micropayRsp_data data { get; set; }

        }
        /// <summary>
        /// Status codes here are kept as strings. order_status includes letters such as 'A' and
        /// 'P', so it cannot be parsed as a number and must be compared as text.
        /// </summary>
        public class micropayRsp_data
        {
            /// <summary>
            /// These three fields repeat the shape of ReturnParameter; result_code here is separate
            /// from the result_code inside biz_response.
            /// </summary>
            public string result_code { get; set; }
            public string error_code { get; set; }
            public string error_message { get; set; }
            /// <summary>
            /// Same biz_response type as terminal login, so any change to it affects both
            /// responses.
            /// </summary>
            public biz_response biz_response { get; set; }
            /// <summary>
            /// 终端编号
            /// </summary>
            public string terminal_sn { get; set; }
            /// <summary>
            /// 系统内部单号
            /// </summary>
            public string sn { get; set; }
            /// <summary>
            /// 终端外部订单号
            /// </summary>
            public string client_sn { get; set; }
            /// <summary>
            /// 处理状态
            /// status为'2'时表示支付中，merchant_activity_info字段中会返回用户使用的优惠券的信息
            /// status为'1'时表示支付失败,status为'0'时表示支付成功，支付成功时会进入C端、B端的结果通知接口
            /// 把交易的详细数据带回。C端、B端需要商户自行完成处理，处理完后返回。
            /// 收到此通知后无需调用【统一下单】或【查询订单】。
            /// </summary>
            public string status { get; set; }
            /// <summary>
            /// 最终支付状态
            /// 注意：此参数不表示订单最终状态
            /// status为'2'时才返回此字段，如果此字段为'6'则调用【查询订单】确认订单状态
            /// '7' – 转入退款
            /// '8' – 已关闭（支付未成功）
            /// '9' – 已撤销（刷卡支付）
            /// 'A' – 部分已退款
            /// '4' – 用户支付中
            /// '5' – 支付失败
            /// 'P' – 未支付（此时用户刚生成二维码，还未付款）
            /// '3' - 支付成功
            /// </summary>
            public string order_status { get; set; }
            /// <summary>
            /// 第三方渠道交易流水
            /// </summary>
            public string trade_no { get; set; }
            /// <summary>
            /// 交易总金额
            /// </summary>
            public string total_amount { get; set; }
            /// <summary>
            /// 实际金额
            /// </summary>
            public string net_amount { get; set; }
            /// <summary>
            /// 交易完成时间，yyyyMMddHHmmss格式
            /// </summary>
            public string finish_time { get; set; }
            /// <summary>
            /// 第三方渠道交易完成时间
            /// </summary>
            public string channel_finish_time { get; set; }
            /// <summary>
            /// 交易标题
            /// </summary>
            public string subject { get; set; }
        }


        /// <summary>
        /// The lowercase class name matches the biz_response.data property that uses it. The sn
        /// layout is p + mcht_code + yyyyMMdd + 9-digit serial, so its length grows with mcht_code.
        /// </summary>
        public class data
        {
            /// <summary>
            /// p+mcht_code+yyyyMMdd+9位流水
            /// </summary>
            public string sn { get; set; }
            /// <summary>
            /// 客户端系统订单唯一标识
            /// </summary>
            public string client_sn { get; set; }
            /// <summary>
            /// 处理状态
            /// </summary>
            public string status { get; set; }
            /// <summary>
            /// 订单处理状态 
            /// order_status为空时，需要调用下【查询交易】接口。
            /// </summary>
            public string order_status { get; set; }
            /// <summary>
            /// user_id
            /// </summary>
            public string payer_uid { get; set; }
            /// <summary>
            /// 用户登录账户。对于WECHAT是WECHAT的open_id, 对于ALIPAY是ALIPAY的buyer_email, QQ是qq的openid
            /// </summary>
            public string pay_login { get; set; }
            /// <summary>
            /// trade_no
            /// </summary>
            public string trade_no { get; set; }
            /// <summary>
            /// total_amount(total_fee)
            /// </summary>
            public string total_amount { get; set; }
            /// <summary>
            /// 实际金额
            /// </summary>
            public string net_amount { get; set; }
            /// <summary>
            /// 交易类型
            /// </summary>
            public string payway { get; set; }
            /// <summary>
            /// 子付款形式
            /// </summary>
            public string sub_payway { get; set; }
            /// <summary>
            /// 交易完成时间
            /// </summary>
            public string finish_time { get; set; }
            /// <summary>
            /// 渠道交易完成时间
            /// </summary>
            public string channel_finish_time { get; set; }
            /// <summary>
            /// 终端编码
            /// </summary>
            public string terminal_sn { get; set; }
            /// <summary>
            /// 门店编码
            /// </summary>
            public string store_id { get; set; }
            public string description { get; set; }
            /// <summary>
            /// 可以冲正理由
            /// </summary>
             public string reflect { get; set; }
            /// <summary>
            /// 终端外部订单号
            /// </summary>
            public string client_tsn { get; set; }
            /// <summary>
            /// subject
            /// </summary>
            public string subject { get; set; }
            /// <summary>
            /// qr_code
            /// </summary>
            public string qr_code { get; set; }
            /// <summary>
            /// 二维码图片地址
            /// </summary>
            public string qr_code_image_url { get; set; }
        }
        #endregion

        #region 查询订单
        /// <summary>
        /// Order query response. Success flags are inherited; the payload is in data.
        /// </summary>
        public class orderQueryRsp : Rsp_base
        {
            public orderQueryRsp_data data { get; set; }
        }

        public class orderQueryRsp_data
        {
            /// <summary>
            /// 交易完成时间，yyyyMMddHHmmss格式
            /// </summary>
            public string finish_time { get; set; }
            public string order_no { get; set; }
            /// <summary>
            /// 外部订单号
            /// </summary>
            public string trade_no { get; set; }
            public string merchant_no { get; set; }
            public string user { get; set; }
            public string pay_time { get; set; }
            /// <summary>
            /// Numeric, unlike the string amounts in other responses, and camelCase, unlike its
            /// sibling fields. A double cannot hold every decimal amount exactly, so round it
            /// before comparing money.
            /// </summary>
            public double promotionAmount { get; set; }
            /// <summary>
            /// 支付结果描述，如果退款记录状态是FAIL，此字段返回原因描述
            /// </summary>
            public string desc { get; set; }
            /// <summary>
            ///支付产生的状态码  
            /// </summary>
            public string status { get; set; }
        }
        #endregion

        #region 撤销定单
        
        /// <summary>
        /// Cancel/refund response. The outcome is in the inherited flags and in data.status.
        /// </summary>
        public class orderRefundRsp : Rsp_base
        {
            public orderRefundRsp_data data { get; set; }
        }
        /// <summary>
        /// The refund amount is a double here, while refundqueryRsp_data carries refund_amount as a
        /// string. Convert one before comparing them.
        /// </summary>
        public class orderRefundRsp_data
        {
            /// <summary>
            /// 订单号
            /// </summary>
            public string order_no { get; set; }
            /// <summary>
            /// 退单号
            /// </summary>
            public string refund_no { get; set; }
            /// <summary>
            /// 外部单号
            /// </summary>
            public string trade_no { get; set; }
            /// <summary>
            /// 商户编号
            /// </summary>
            public string merchant_no { get; set; }
            /// <summary>
            /// 状态
            /// </summary>
            public string status { get; set; }
            /// <summary>
            /// 退单金额
            /// </summary>
            public double amount { get; set; }
            /// <summary>
            ///退单成功时间，时间格式为 ：     yyyyMMddHHmmss
            /// </summary>
            public string refund_time { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string note { get; set; }
        }
        #endregion

        #region 退款查询

        /// <summary>
        /// Refund query response. Success flags are inherited; the payload is in data.
        /// </summary>
        public class refundqueryRsp : Rsp_base
        {
            public refundqueryRsp_data data { get; set; }
        }
        /// <summary>
        /// status is a word code such as SUCCESS or PAYING, not the single-character codes used by
        /// order_status in the payment responses.
        /// </summary>
        public class refundqueryRsp_data
        {
            /// <summary>
            /// (与采购系统对接订单号) 
            /// </summary>
            public string order_no { get; set; }
            /// <summary>
            /// 退单编号
            /// </summary>
            public string refund_no { get; set; }
            /// <summary>
            /// 原 支付交易 外部交易号
            /// </summary>
            public string original_trade_no { get; set; }
            /// <summary>
            /// 商户编号
            /// </summary>
            public string merchant_no { get; set; }
            /// <summary>
            /// 退款支付状态
            /// SUCCESS –支付成功
            /// REFUND – 转入退款
            /// CLOSED – 已关闭
            /// PAYERROR – 支付失败
            /// PAYING – 支付中
            /// NOTSURE–待确认
            /// </summary>
            public string status { get; set; }
            /// <summary>
            /// 退款金额
            /// </summary>
            public string refund_amount { get; set; }
            /// <summary>
            /// 退款时间
            /// </summary>
            public string refund_time { get; set; }
        }
        #endregion
        
        #endregion
    }
}
