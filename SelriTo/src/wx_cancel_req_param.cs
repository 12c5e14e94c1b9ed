using System;

namespace SelriTo
{
    //微信撤销接口请求参数
    [Serializable]
    public class wx_cancel_req_param : wx_orderquery_req_param
    {
        
    }
}
