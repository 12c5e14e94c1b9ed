/*
 * Holds total_fee and subject for an ali precreate request. The amount is kept as a string, and no
 * format check is made here.
 */
using System;

namespace SelriTo
{
    //支付宝预下单请求参数
    [Serializable]
    public class ali_precreate_req_param
    {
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
    }
}
