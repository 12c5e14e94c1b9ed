/*
 * Response shapes for order creation, payment, order query and refund calls. Each one inherits the
 * result flag and error code from Rsp_base and adds its own fields. None of them holds any logic.
 */
using System.Web;

namespace SelriTo.DuoLaBao_ZFB
{
    /// <summary>
    /// 通用应答基类
    /// </summary>
    public class Rsp_base  
    {
        /// <summary>
        /// 应答结果
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// 失败码
        /// </summary>
        public string errorCode { get; set; }
    
    }
    #region 产生订单
    /// <summary>
    /// The order-creation reply carries its error text as errorMessage, while the payment, query
    /// and refund replies name the same kind of text errorMsg.
    /// </summary>
    public class unifiedorderRsp : Rsp_base  
    {
        public unifiedorderRsp_data data { get; set; }
        public string hmac { get; set; }

        /// <summary>
        /// 错误描述
        /// </summary>
        public string errorMessage { get; set; }
    }
    public class unifiedorderRsp_data  
    {
        /// <summary>
        /// The url is the only payload returned for order creation.
        /// </summary>
        public string url { get; set; }
    }
    #endregion

    #region 付款
    public class micropayRsp : Rsp_base  
    {
        public string cmd { get; set; }
        public string msgid { get; set; }
        /// <summary>
        /// 错误描述
        /// </summary>
        public string errorMsg { get; set; }


    }
    #endregion

    #region 查询订单
    public class orderQueryRsp : Rsp_base  
    {
        public orderQueryRsp_data data { get; set; }
        public string errorMsg { get; set; }
        public string hmac { get; set; }
    }
    #endregion

    #region 退款
    public class orderRefundRsp : Rsp_base  
    {
        public string errorMsg { get; set; }
    }
    #endregion
}
