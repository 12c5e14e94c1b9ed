namespace SelriTo
{
    /// <summary>
    /// The constructor creates a non-null Header, so callers can set header fields without a null
    /// check.
    /// </summary>
    public class OutIDResponse
    {
        public OutIDResponse()
        {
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
        /// 二维码请求返回的方案编号。 
        /// 供系统对账使用，交易唯一编号 
        /// 调用位置:
        /// 反扫:OrderRequest
        /// 消费撤销:VoidRequest
        /// 退款:RefundRequest
        /// </summary>
        string OutID_;
        /// <summary>
        /// 二维码请求返回的方案编号。 
        /// 供系统对账使用，交易唯一编号 
        /// 调用位置:
        /// 反扫:OrderRequest
        /// 消费撤销:VoidRequest
        /// 退款:RefundRequest
        /// </summary>
        public string OutID
        {
            // OutID is the unique transaction number used for reconciliation and is returned to
            // the order, void and refund requests.
            get { return OutID_; }
            set { OutID_ = value; }
        }

    }
}
