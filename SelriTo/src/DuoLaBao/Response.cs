/*
 * Plain data classes for the response bodies in the DuoLaBao namespace. Rsp_base carries the
 * result, errorCode and errorMsg strings. micropayRsp, orderQueryRsp and orderRefundRsp inherit
 * those strings and each adds one data property, typed to its own payload class. Every property is
 * a plain get/set over a private field with no checks, so a value that is never set stays null.
 */
namespace SelriTo.DuoLaBao
{
    public class Rsp_base
    {

        private string _result;
        public string result
        {
            get { return _result; }
            set { _result = value; }
        }

        private string _errorCode;
        public string errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }

        private string _errorMsg;
        public string errorMsg
        {
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }
    }
    /// <summary>
    /// Shares its name with SelriTo.MiaoJie20.micropayRsp, so code that imports both namespaces
    /// must qualify which one it means.
    /// </summary>
    public class micropayRsp :Rsp_base
    {
        private micropayRsp_data _data;
        public micropayRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    /// <summary>
    /// A separate type from the MiaoJie20 micropayRsp_data, which has different fields; this one
    /// holds only message.
    /// </summary>
    public class micropayRsp_data
    {
        private string _message;
        public string message
        {
            get { return _message; }
            set { _message = value; }
        }
    }

    public class orderQueryRsp  : Rsp_base
    {

        private orderQueryRsp_data _data;
        public orderQueryRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }

    }

    public class orderRefundRsp  : Rsp_base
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
        private string _orderNum;
        public string orderNum
        {
            get { return _orderNum; }
            set { _orderNum = value; }
        }

        /// <summary>
        /// The refund amount is kept as text, so the reader of this object has to do any numeric
        /// parsing or unit handling.
        /// </summary>
        private string _refundAmount;
        public string refundAmount
        {
            get { return _refundAmount; }
            set { _refundAmount = value; }
        }
    }
}
