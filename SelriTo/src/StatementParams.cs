/*
 * Parameter classes for statement and settlement requests. StatementParams holds a Date and an
 * ExtParam, and SettleParams holds a start and end date. All of these dates are strings, so their
 * format is whatever the caller writes. ExtParamJson and ExtHearderJson are separate shapes with
 * string fields, and StatementParams does not reference them: its ExtParam is a plain string.
 */
namespace SelriTo
{
    public class ExtParamJson
    {
        private string currency;
        public string Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        private string originalFee;
        public string OriginalFee
        {
            get { return originalFee; }
            set { originalFee = value; }
        }

        private string goodsTag;
        public string GoodsTag
        {
            get { return goodsTag; }
            set { goodsTag = value; }
        }

        /// <summary>
        /// Unlike Currency, OriginalFee and GoodsTag, these two properties use snake_case names, so
        /// a serializer keyed on property names writes hb_fq_num and hb_fq_seller_percent exactly
        /// as spelled.
        /// </summary>
        private string hbFqNum;
        public string hb_fq_num
        {
            get { return hbFqNum; }
            set { hbFqNum = value; }
        }

        private string hbFqSellerPercent;
        public string hb_fq_seller_percent
        {
            get { return hbFqSellerPercent; }
            set { hbFqSellerPercent = value; }
        }


    }
    public class ExtHearderJson
    {
        private string custid;
        public string CustomerID
        {
            get { return custid; }
            set { custid = value; }
        }
    }

    public class StatementParams
    {
        private string date;
        public string Date
        {
            get { return date; }
            set { date = value; }
        }

        private string extParam;
        public string ExtParam
        {
            get { return extParam; }
            set { extParam = value; }
        }

    }

    /// <summary>
    /// date_start and date_end are independent strings; nothing here checks that the start comes
    /// before the end.
    /// </summary>
    public class SettleParams
    {
        private string dateend;
        public string date_end
        {
            get { return dateend; }
            set { dateend = value; }
        }

        private string datestart;
        public string date_start
        {
            get { return datestart; }
            set { datestart = value; }
        }
    }
}
