namespace SelriTo
{
    /// <summary>
    /// 接口请求的实体对象
    /// (application/json)
    /// </summary>
    public class OnlineRequestBody<T>
    {
        /// <summary>
        /// The constructor creates Header; OnlineRequestParam stays at default(T) until it is
        /// assigned.
        /// </summary>
        public OnlineRequestBody()
        {
            Header = new OnlineRequestHeader();
        }
        /// <summary>
        /// 头部对象
        /// </summary>
        OnlineRequestHeader Header_;
        /// <summary>
        /// 头部对象
        /// </summary>
        public OnlineRequestHeader Header
        {
            get { return Header_; }
            set { Header_ = value; }
        }

        /// <summary>
        /// 参数对象
        /// </summary>
        T OnlineRequestParam_;
        /// <summary>
        /// 参数对象
        /// </summary>
        public T OnlineRequestParam
        {
            get { return OnlineRequestParam_; }
            set { OnlineRequestParam_ = value; }
        }  

    }

    /// <summary>
    /// 接口应答实体
    /// (application/json)
    /// </summary>
    public class OnlineResponseBody<T>
    {
        /// <summary>
        /// The constructor creates Header with the success code, so a response nobody touches
        /// reports success.
        /// </summary>
        public OnlineResponseBody()
        {
            Header = new OnlineResponseHeader();
        }
        /// <summary>
        /// 应答头部
        /// </summary>
        OnlineResponseHeader Header_;
        /// <summary>
        /// 应答头部
        /// </summary>
        public OnlineResponseHeader Header
        {
            get { return Header_; }
            set { Header_ = value; }
        }

        /// <summary>
        /// 应答结果对象
        /// </summary>
        T OnlineResult_;
        /// <summary>
        /// 应答结果对象
        /// </summary>
        public T OnlineResult
        {
            // OnlineResult stays at default(T) when nothing sets it, even while ErrorCode still
            // says success.
            get { return OnlineResult_; }
            set { OnlineResult_ = value; }
        }

    }

    /// <summary>
    /// 接口应答返回数据体 头部
    /// </summary>
    public class OnlineResponseHeader
    {
        /// <summary>
        /// 错误代码
        /// 100    成功(默认)
        /// 101    已经存在的 该订单号已经存在
        /// 999    接口异常
        /// </summary>
        public string ErrorCode = "100";
        /// <summary>
        /// 错误信息 默认为空
        /// </summary>
        public string ErrorMSG = "";
        /// <summary>
        /// 扩展数据    目前为空
        /// </summary>
        public string ExtParam = "";
    }
}
