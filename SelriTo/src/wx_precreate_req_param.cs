/*
 * Holds body and total_fee for a wx precreate. Each is a plain string property with no validation,
 * so total_fee may hold any text or null.
 */
using System;

namespace SelriTo
{
    //微信预下单请求参数
    [Serializable]
    public class wx_precreate_req_param
    {
        private string _body;
        public string body
        {
            get { return _body; }
            set { _body = value; }
        }

        private string _total_fee;
        public string total_fee
        {
            get { return _total_fee; }
            set { _total_fee = value; }
        }        
    }
}
