namespace SelriTo
{
    /// <summary>
    /// 接口应答定义
    /// </summary>
    public class OnlineResponse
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
            // TokenID identifies the response; ResponseBody is the raw reply text and this class
            // never parses it.
            get { return TokenID_; }
            set { TokenID_ = value; }
        }

        /// <summary>
        /// 应答内容
        /// </summary>
        string ResponseBody_;
        /// <summary>
        /// 应答内容
        /// </summary>
        public string ResponseBody
        {
            get { return ResponseBody_; }
            set { ResponseBody_ = value; }
        }

    }
}
