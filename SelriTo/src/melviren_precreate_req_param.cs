/*
 * Serializable request body for a precreate call, holding the total amount, description, receipt
 * title and order number as strings.
 */
using System;

namespace SelriTo
{
    /// <summary>
    /// [Serializable] lets .NET runtime formatters copy the private fields, so renaming a backing
    /// field changes what those formatters write.
    /// </summary>
    [Serializable]
    public class melviren_precreate_req_param  {
        private string _total_fee;
        /// <summary>
        /// 订单总金额(优惠前)，整数，单位：分
        /// </summary>
        public string total_fee {
            // For example, an order of 12.50 yuan is set as "1250". The setter does not check that
            // the text is an integer.
            get { return _total_fee; }
            set { _total_fee = value; }
        }

        private string _desc;
        /// <summary>
        /// 订单商品描述
        /// </summary>
        public string desc {
            get { return _desc; }
            set { _desc = value; }
        }

        private string _subject;
        /// <summary>
        /// 小票标题，会显示在小票中
        /// </summary>
        public string subject {
            get { return _subject; }
            set { _subject = value; }
        }

        private string _out_id;
        /// <summary>
        /// 订单号
        /// </summary>
        public string out_id {
            get { return _out_id; }
            set { _out_id = value; }
        }

    }
}
