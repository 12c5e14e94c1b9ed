/*
 * Plain reply objects for one payment channel: Rsp_base carries result and errorCode, and four
 * reply types extend it, two of them wrapping a separate data object. Every class is private
 * fields behind public get/set pairs with no logic, checks or defaults. A new instance therefore
 * has every field null and keeps any value assigned, including empty text. The same class names
 * recur in another namespace, so code importing both must qualify which micropayRsp or
 * orderQueryRsp it means.
 */
namespace SelriTo.DuoLaBao_WX
{
    /// <summary>
    /// 返回参数
    /// </summary>
    public class Rsp_base
    {
        /// <summary>
        /// result is kept as text and nothing here turns it into a flag, so callers decide the
        /// outcome by comparing the raw string; an unset value is null.
        /// </summary>
        private string _result;
        private string _errorCode;
        /// <summary>
        /// result
        /// </summary>
        public string result
        {
            get { return _result; }
            set { _result = value; }
        }
        /// <summary>
        /// errorCode
        /// </summary>
        public string errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
    }

    /// <summary>
    /// 返回参数
    /// </summary>
    public class unifiedorderRsp : Rsp_base
    {
        /// <summary>
        /// Null until assigned, so on a reply without a data object, data.url throws
        /// NullReferenceException unless data is checked first.
        /// </summary>
        private unifiedorderRsp_data _data;
        /// <summary>
        /// hmac is stored exactly as received; nothing in these classes computes or checks it.
        /// </summary>
        private string _hmac;
        /// <summary>
        /// Named errorMessage here but errorMsg on micropayRsp, orderQueryRsp and orderRefundRsp,
        /// so error text has to be read through the concrete type.
        /// </summary>
        private string _errorMessage;
        /// <summary>
        /// 返回参数值
        /// </summary>
        public unifiedorderRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
        /// <summary>
        /// hmac
        /// </summary>
        public string hmac
        {
            get { return _hmac; }
            set { _hmac = value; }
        }
        /// <summary>
        /// errorMessage
        /// </summary>
        public string errorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
    }

    /// <summary>
    /// 返回参数值
    /// </summary>
    public class unifiedorderRsp_data
    {
        /// <summary>
        /// url is plain text and is not checked to be a valid address.
        /// </summary>
        private string _url;
        /// <summary>
        /// url
        /// </summary>
        public string url
        {
            get { return _url; }
            set { _url = value; }
        }
    }



    /// <summary>
    /// 返回参数
    /// </summary>
    public class micropayRsp : Rsp_base
    {
        /// <summary>
        /// Unlike unifiedorderRsp, this reply has no nested data; its details are the flat cmd and
        /// msgid strings.
        /// </summary>
        private string _cmd;
        private string _msgid;
        private string _errorMsg;
        /// <summary>
        /// CMD
        /// </summary>
        public string cmd
        {
            get { return _cmd; }
            set { _cmd = value; }
        }
        /// <summary>
        /// msgid
        /// </summary>
        public string msgid
        {
            get { return _msgid; }
            set { _msgid = value; }
        }
        /// <summary>
        /// errorMsg
        /// </summary>
        public string errorMsg
        {
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }
    }


    /// <summary>
    /// 返回参数
    /// </summary>
    public class orderQueryRsp : Rsp_base
    {
        private orderQueryRsp_data _data;
        private string _errorMsg;
        private string _hmac;
        /// <summary>
        /// data
        /// </summary>
        public orderQueryRsp_data data
        {
            get { return _data; }
            set { _data = value; }
        }
        /// <summary>
        /// errorMsg
        /// </summary>
        public string errorMsg
        {
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }
        /// <summary>
        /// hmac
        /// </summary>
        public string hmac
        {
            get { return _hmac; }
            set { _hmac = value; }
        }
    }



    /// <summary>
    /// 返回参数
    /// </summary>
    public class orderRefundRsp : Rsp_base
    {
        /// <summary>
        /// Adds only errorMsg to the base fields and carries no hmac, unlike unifiedorderRsp and
        /// orderQueryRsp.
        /// </summary>
        private string _errorMsg;
        /// <summary>
        /// errorMsg
        /// </summary>
        public string errorMsg
        {
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }
    }

}
