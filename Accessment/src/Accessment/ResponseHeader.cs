using System;

namespace Accessment
{
    /// <summary>
    /// 返回头：ErrorCode 为 "0" 成功，其它为失败，ErrorMsg 为失败信息
    /// </summary>
    [Serializable]
    public class ResponseHeader
    {
        public string ErrorCode { get; set; }

        public string ErrorMsg { get; set; }
    }
}
