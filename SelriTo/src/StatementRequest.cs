/*
 * Wraps a RequestHeader and a StatementParams body into one statement request; both are null until
 * set.
 */
namespace SelriTo
{
    public class StatementRequest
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
        private StatementParams requestparam;
        /// <summary>
        /// Typed as StatementParams, so the body carries only Date and ExtParam.
        /// </summary>
        public StatementParams RequestParam
        {
            get { return requestparam; }
            set { requestparam = value; }
        }
        
    }
}
