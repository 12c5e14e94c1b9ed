using System;

namespace SelriTo
{
    //支付宝撤销请求参数
    [Serializable]
    public class ali_cancel_req_param : ali_orderquery_req_param
    {
        
    }    
}
