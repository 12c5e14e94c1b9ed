/*
 * Carries the four string inputs for an ali pay-by-code request: dynamic_id, total_fee, subject
 * and extparam. Each property is a plain get/set over its private field, so nothing is validated,
 * trimmed or parsed, and unset values stay null.
 */
using System;

namespace SelriTo
{
    //支付宝刷卡请求参数
    [Serializable]
    public class ali_createandpay_req_param
    {
        private string _dynamic_id;
        public string dynamic_id
        {
            get { return _dynamic_id; }
            set { _dynamic_id = value; }
        }

        private string _total_fee;
        public string total_fee
        {
            get { return _total_fee; }
            set { _total_fee = value; }
        }

        private string _subject;
        public string subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        private string _extparam;
        public string extparam
        {
            get { return _extparam; }
            set { _extparam = value; }
        }
    }
}
