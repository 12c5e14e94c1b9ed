/*
 * Wraps a request as a header plus a parameter object of any type T, exposed through plain
 * read-write properties.
 */
namespace SelriTo
{
    public class BaseRequest<T>
    {
        public BaseRequest()
        {
            // Header starts non-null so callers can fill it directly; RequestParam stays
            // default(T), null for reference types, until assigned.
            Header = new RequestHeader();
        }
        /// <summary>
        /// 头部对象
        /// </summary>
        RequestHeader Header_;
        /// <summary>
        /// 头部对象
        /// </summary>
        public RequestHeader Header
        {
            get { return Header_; }
            set { Header_ = value; }
        }

        /// <summary>
        /// 参数对象
        /// </summary>
        T RequestParam_;
        /// <summary>
        /// 参数对象
        /// </summary>
        public T RequestParam
        {
            get { return RequestParam_; }
            set { RequestParam_ = value; }
        }


    }
}
