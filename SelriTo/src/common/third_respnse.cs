/*
 * Holds one third-party payment reply as plain get/set properties over private fields. status
 * flags success, while error_code and error_msg describe a failure. The remaining values carry a
 * payment link, the returned trade number, the buyer account, and a field list with its value.
 */
using System.CodeDom;
using Newtonsoft.Json;


namespace SelriTo.common
{
    /// <summary>
    /// No JSON attributes are applied, so any Json.NET mapping uses the property names exactly as
    /// written.
    /// </summary>
    public class third_respnse
    {
        private string _error_code;
        private string _error_msg;
        private bool _status;
        private string _qr_url;
        private string _fields_value;
        private string[] _fields;
        private string _tradeno;
        private string _buyerid;

        /// <summary>
        /// 错误码
        /// </summary>
        public string error_code
        {
            get { return _error_code; }
            set { _error_code = value; }
        }

        /// <summary>
        /// 错误消息提示
        /// </summary>
        public string error_msg
        {
            get { return _error_msg; }
            set { _error_msg = value; }
        }

        /// <summary>
        /// 标记第三方是否返回成功
        /// </summary>
        public bool status
        {
            // A new instance reports false until status is set, so a reply that is never marked
            // reads as a failure.
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// 第三方返回支付链接
        /// </summary>
        public string qr_url
        {
            get { return _qr_url; }
            set { _qr_url = value; }
        }

        /// <summary>
        /// 中银，合利宝交易流水号
        /// </summary>
        public string fields_value
        {
            get { return _fields_value; }
            set { _fields_value = value; }
        }

        /// <summary>
        /// 中银，合利宝交易流水号字段
        /// </summary>
        public string[] fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

        /// <summary>
        /// 第三方返回的订单号TRADE_NO
        /// </summary>
        public string tradeno
        {
            get { return _tradeno; }
            set { _tradeno = value; }
        }

        /// <summary>
        /// 第三方返回的买家账号BUYER_ID
        /// </summary>
        public string buyerid
        {
            get { return _buyerid; }
            set { _buyerid = value; }
        }
    } 
}
