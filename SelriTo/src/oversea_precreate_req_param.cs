/*
 * Holds total_fee and subject for an oversea precreate, matching ali_precreate_req_param field for
 * field. The two types share no base, so one cannot stand in for the other.
 */
using System;

namespace SelriTo
{
    //支付宝（境外）预下单请求参数
    [Serializable]
    public class oversea_precreate_req_param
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
