/*
 * Holds the decoded data of an order query reply as plain string properties, with the order's
 * payment records nested as a list of payRecordList objects. No logic runs here: each property
 * only reads or writes its private backing field. With Json.NET's default settings, the property
 * names as written are the JSON keys, so renaming a property changes which key it maps to.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;


namespace SelriTo.DuoLaBao
{
    /// <summary>
    /// One order's query result; every scalar, amounts and times included, is kept as text, so
    /// callers must parse before doing arithmetic or comparing dates.
    /// </summary>
    public class orderQueryRsp_data
    {
   
        //customerName	商户名称	String(50)	必填
        //requestNum	请求流水号	String(50)	选填
        //orderNum	订单号	String(50)	必填
        //source	来源	String(20)	必填
        //bussinessType	业务类型	Int	选填
        //status	订单状态	String(20)	必填
        //type	订单类型	String(20)	选填
        //completeTime	完成时间	String(20)	选填
        //orderAmount	订单金额	String(20)	必填
        //refundTime	退款完成时间	String(20)	必填
        //payRecordList	支付记录列表
        
        private string _customerName;
        private string _requestNum;
        private string _orderNum;
        private string _source;
        private string _bussinessType;
        private string _status;
        private string _type;
        private string _completeTime;
        private string _orderAmount;
        private string _refundTime;
        /// <summary>
        /// Never initialised here, so it stays null until something assigns it; code that loops
        /// over payRecordList must check for null first.
        /// </summary>
        private List<payRecordList> _payRecordList;
        public string customerName 
        {
            get { return this._customerName; }
            set { this._customerName = value; }
        }
        public string requestNum
        {
            get { return this._requestNum; }
            set { this._requestNum = value; }
        }
        public string orderNum
        {
            get { return this._orderNum; }
            set { this._orderNum = value; }
        }
        public string source
        {
            get { return this._source; }
            set { this._source = value; }
        }
        public string bussinessType
        {
            get { return this._bussinessType; }
            set { this._bussinessType = value; }
        }
        public string status
        {
            get { return this._status; }
            set { this._status = value; }
        }
        public string type
        {
            get { return this._type; }
            set { this._type = value; }
        }
        public string completeTime
        {
            get { return this._completeTime; }
            set { this._completeTime = value; }
        }
        public string orderAmount
        {
            get { return this._orderAmount; }
            set { this._orderAmount = value; }
        }
        public string refundTime
        {
            get { return this._refundTime; }
            set { this._refundTime = value; }
        }
        /// <summary>
        /// The property has the same name as its element type, which C# allows; inside this class
        /// the bare name payRecordList can refer to either, depending on context.
        /// </summary>
        public List<payRecordList> payRecordList
        {
            get { return this._payRecordList; }
            set { this._payRecordList = value; }
        }

    }
    /// <summary>
    /// One payment entry within an order, carrying its paid, refundable and refunded amounts as
    /// unparsed strings.
    /// </summary>
    public class payRecordList
    {
        //amount	支付金额	String(20)	必填
        //payWay	支付方式	String(20)	必填
        //saveAmount	可退款金额	String(20)	必填
        //refundTime	退款完成时间	String(20)	必填
        //refundAmount	退款金额	String(20)	必填
        //bankRequestNum	退款批次号	String(20)	选填
        private string _amount;
        private string _payWay;
        private string _saveAmount;
        private string _refundTime;
        private string _refundAmount;
        private string _bankRequestNum;
        public string amount
        {
            get { return this._amount; }
            set { this._amount = value; }
        }
        public string payWay
        {
            get { return this._payWay; }
            set { this._payWay = value; }
        }
        public string saveAmount
        {
            get { return this._saveAmount; }
            set { this._saveAmount = value; }
        }
        public string refundTime
        {
            get { return this._refundTime; }
            set { this._refundTime = value; }
        }
        public string refundAmount
        {
            get { return this._refundAmount; }
            set { this._refundAmount = value; }
        }
        /// <summary>
        /// Like the other fields, this stays null unless a value is assigned, since nothing here
        /// supplies a default.
        /// </summary>
        public string bankRequestNum
        {
            get { return this._bankRequestNum; }
            set { this._bankRequestNum = value; }
        }
    }
    
}
