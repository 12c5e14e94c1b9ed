/*
 * Same header-plus-body shape as StatementRequest, but the body is an OrderResult; both properties
 * are null until assigned.
 */
namespace SelriTo
{
    public class SyncRequest
    {

        /// <summary>
        /// 请求头
        /// </summary>
        private RequestHeader requestHeader;
        public RequestHeader Header
        {
            get { return requestHeader; }
            set { requestHeader = value; }
        }

        /// <summary>
        ///请求内容
        /// </summary>
        private OrderResult requestparam;
        /// <summary>
        /// Only the body type differs from StatementRequest, so Header is filled the same way for
        /// both.
        /// </summary>
        public OrderResult RequestParam
        {
            get { return requestparam; }
            set { requestparam = value; }
        }
        
    }
}
