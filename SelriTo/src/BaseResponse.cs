/*
 * Wraps a response as a header plus a result object of any type T, in the same shape as the
 * request envelope.
 */
namespace SelriTo
{
    public class BaseResponse<T>
    {
        public BaseResponse()
        {
            // Header starts non-null; Result stays default(T) until set, so readers must handle
            // null for reference types.
            Header = new ResponseHeader();
        }
        /// <summary>
        /// 应答头部
        /// </summary>
        ResponseHeader Header_;
        /// <summary>
        /// 应答头部
        /// </summary>
        public ResponseHeader Header
        {
            get { return Header_; }
            set { Header_ = value; }
        }
        
        /// <summary>
        /// 应答结果对象
        /// </summary>
        T Result_;
        /// <summary>
        /// 应答结果对象
        /// </summary>
        public T Result
        {
            get { return Result_; }
            set { Result_ = value; }
        }
    }
}
