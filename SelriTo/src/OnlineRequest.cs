namespace SelriTo
{
    /// <summary>
    /// 接口请求-定义
    /// </summary>
    public class OnlineRequest
    {
        
        /// <summary>
        /// 请求令牌
        /// </summary>
        string TokenID_;
        /// <summary>
        /// 请求令牌
        /// </summary>
        public string TokenID
        {
            // TokenID identifies the request; RequestBody carries the payload as a raw string that
            // this class never parses.
            get { return TokenID_; }
            set { TokenID_ = value; }
        }

        /// <summary>
        /// 请求内容
        /// </summary>
        string RequestBody_;
        /// <summary>
        /// 请求内容
        /// </summary>
        public string RequestBody
        {
            get { return RequestBody_; }
            set { RequestBody_ = value; }
        }

    }
}
