/*
 * Holds the data part of an order query response as eleven strings, each kept in a private field
 * behind a property whose getter and setter only read and write that field.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelriTo.DuoLaBao_ZFB
{
    // orderQueryRsp data展示格式
    public class orderQueryRsp_data
    {
        /// <summary>
        /// Each field starts as null and stays so until its property is set; nothing here checks or
        /// trims values.
        /// </summary>
        private string _customerName;
        private string _requestId;
        private string _status;
        /// <summary>
        /// Amounts are kept as text, so number format and any parsing are left to the caller.
        /// </summary>
        private string _orderAmount;
        private string _amount;
        private string _saveAmount;
        /// <summary>
        /// Times are plain strings too, so no date format is enforced.
        /// </summary>
        private string _orderTime;
        private string _refundTime;
        private string _bankOrderNo;
        private string _description;
        private string _extraInfo;

        public string customerName
        {
            get { return _customerName; }
            set { _customerName = value; }
        }

        public string requestId
        {
            get { return _requestId; }
            set { _requestId = value; }
        }

        public string status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string orderAmount
        {
            get { return _orderAmount; }
            set { _orderAmount = value; }
        }

        public string amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public string saveAmount
        {
            get { return _saveAmount; }
            set { _saveAmount = value; }
        }

        public string orderTime
        {
            get { return _orderTime; }
            set { _orderTime = value; }
        }

        public string refundTime
        {
            get { return _refundTime; }
            set { _refundTime = value; }
        }

        public string bankOrderNo
        {
            get { return _bankOrderNo; }
            set { _bankOrderNo = value; }
        }

        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Like the others, this setter stores any string unchanged, null or empty included.
        /// </summary>
        public string extraInfo
        {
            get { return _extraInfo; }
            set { _extraInfo = value; }
        }
    }
}
