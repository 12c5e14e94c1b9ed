/*
 * Holds the data part of an order query result as eleven string properties. Each property is a
 * plain get and set over its own private field, with no checks, conversion or default value, so
 * every value is null until set and is kept exactly as assigned.
 */
namespace SelriTo.DuoLaBao_WX
{
	/// <summary>
	/// No constructor is declared, so callers build the object with the default one and fill it
	/// through the setters in any order, since no property depends on another.
	/// </summary>
	public class orderQueryRsp_data
	{
		/// <summary>
		/// 商户姓名
		/// </summary>
        private string customerNameValue;
        public string customerName
		{
			get
			{
				return this.customerNameValue;
			}
            set
            {
                this.customerNameValue = value;
            }
		}

        /// <summary>
        /// 商户订单号
        /// </summary>
        private string requestIdValue;
        public string requestId
        {
            get
            {
                return this.requestIdValue;
            }
            set
            {
                this.requestIdValue = value;
            }
        }

        /// <summary>
        /// 订单状态，交易成功返回SUCCESS,等待支付返回WAITING
        /// </summary>
        private string statusValue;
        /// <summary>
        /// The setter accepts any string, not only the two states named above, so code that tests
        /// for a paid order should compare this text itself and allow for null.
        /// </summary>
        public string status
        {
            get
            {
                return this.statusValue;
            }
            set
            {
                this.statusValue = value;
            }
        }

        /// <summary>
        /// 订单结算金额
        /// </summary>
        private string orderAmountValue;
        /// <summary>
        /// All three amounts are kept as text, so nothing here parses, rounds or checks them, and
        /// nothing enforces that saveAmount equals orderAmount minus amount.
        /// </summary>
        public string orderAmount
        {
            get
            {
                return this.orderAmountValue;
            }
            set
            {
                this.orderAmountValue = value;
            }
        }

        /// <summary>
        /// 实际支付金额
        /// </summary>
        private string amountValue;
        public string amount
        {
            get
            {
                return this.amountValue;
            }
            set
            {
                this.amountValue = value;
            }
        }

        /// <summary>
        /// 优惠金额
        /// </summary>
        private string saveAmountValue;
        public string saveAmount
        {
            get
            {
                return this.saveAmountValue;
            }
            set
            {
                this.saveAmountValue = value;
            }
        }

        /// <summary>
        /// 订单支付时间
        /// </summary>
        private string orderTimeValue;
        /// <summary>
        /// The time is stored as a string with no date parsing or format check.
        /// </summary>
        public string orderTime
        {
            get
            {
                return this.orderTimeValue;
            }
            set
            {
                this.orderTimeValue = value;
            }
        }

        /// <summary>
        /// 退款日期，如果没有退款，返回空
        /// </summary>
        private string refundTimeValue;
        /// <summary>
        /// An order with no refund may leave this null rather than empty if the setter is never
        /// called, so callers should treat both the same.
        /// </summary>
        public string refundTime
        {
            get
            {
                return this.refundTimeValue;
            }
            set
            {
                this.refundTimeValue = value;
            }
        }

        /// <summary>
        /// 第三方订单号
        /// </summary>
        private string bankOrderNoValue;
        /// <summary>
        /// This value and requestId are stored independently; nothing here links or compares them.
        /// </summary>
        public string bankOrderNo
        {
            get
            {
                return this.bankOrderNoValue;
            }
            set
            {
                this.bankOrderNoValue = value;
            }
        }

        /// <summary>
        /// 交易标题
        /// </summary>
        private string descriptionValue;
        public string description
        {
            get
            {
                return this.descriptionValue;
            }
            set
            {
                this.descriptionValue = value;
            }
        }

        /// <summary>
        /// 订单备注
        /// </summary>
        private string extraInfoValue;
        /// <summary>
        /// The remark is kept as given, including null or an empty string.
        /// </summary>
        public string extraInfo
        {
            get
            {
                return this.extraInfoValue;
            }
            set
            {
                this.extraInfoValue = value;
            }
        }
	}
}
