/*
 * Reply objects for another payment channel: one flat Result record of ten strings, and three
 * responses deriving from Rsp_base. micropayRsp and orderQueryRsp share the same Result type, so a
 * field added to Result appears in both, while orderRefundRsp holds result as a plain string.
 * Every member is a field-backed property with no logic, so values start null and amounts, dates
 * and flags stay unparsed text.
 */
namespace SelriTo.YiZhiFu
{
    public class Result
    {
        private string _merchantId;
        private string _orderNo;
        private string _orderReqNo;
        private string _orderDate;
        private string _ourTransNo;
        /// <summary>
        /// transAmt and orderDate are strings; any conversion to a number or date, and its format,
        /// is left to the caller.
        /// </summary>
        private string _transAmt;
        private string _transStatus;
        private string _encodeType;
        /// <summary>
        /// sign and encodeType are stored as received; nothing in this class verifies or produces
        /// the signature.
        /// </summary>
        private string _sign;
        private string _refundFlag;
        public string merchantId
        {
            get { return _merchantId; }
            set { _merchantId = value; }
        }
        public string orderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }
        public string orderReqNo
        {
            get { return _orderReqNo; }
            set { _orderReqNo = value; }
        }
        public string orderDate
        {
            get { return _orderDate; }
            set { _orderDate = value; }
        }
        public string ourTransNo
        {
            get { return _ourTransNo; }
            set { _ourTransNo = value; }
        }
        public string transAmt
        {
            get { return _transAmt; }
            set { _transAmt = value; }
        }
        public string transStatus
        {
            get { return _transStatus; }
            set { _transStatus = value; }
        }
        public string encodeType
        {
            get { return _encodeType; }
            set { _encodeType = value; }
        }
        public string sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
        public string refundFlag
        {
            get { return _refundFlag; }
            set { _refundFlag = value; }
        }
    }

    /// <summary>
    /// 返回参数
    /// </summary>
    public class micropayRsp : Rsp_base
    {
        /// <summary>
        /// Null until assigned, so check result before reading result.transStatus. micropayRsp also
        /// exists in SelriTo.DuoLaBao_WX, so a file using both namespaces must qualify the name.
        /// </summary>
        private Result _Result;
        /// <summary>
        /// Result
        /// </summary>
        public Result result
        {
            get { return _Result; }
            set { _Result = value; }
        }
    }


    /// <summary>
    /// 返回参数
    /// </summary>
    public class orderQueryRsp : Rsp_base
    {
        private Result _Result;
        /// <summary>
        /// Result
        /// </summary>
        public Result result
        {
            get { return _Result; }
            set { _Result = value; }
        }
    }

    /// <summary>
    /// 返回参数
    /// </summary>
    public class orderRefundRsp : Rsp_base
    {
        /// <summary>
        /// Unlike the two replies above, result here is a string, not a Result, so refund handling
        /// cannot share the Result-based code path.
        /// </summary>
        private string _Result;
        /// <summary>
        /// Result
        /// </summary>
        public string result
        {
            get { return _Result; }
            set { _Result = value; }
        }
    }

}
