/*
 * Holds filters for an ali transaction search: a from_date/to_date range, the trade_no and
 * out_trade_no pair, storecode, tillid and txdate. All are strings, so the dates get no type or
 * range check, and from_date may even come after to_date here.
 */
using System;

namespace SelriTo
{
    //支付宝查询接口请求参数
    [Serializable]
    public class ali_search_req_param
    {
        private string _from_date;
        public string from_date
        {
            get { return _from_date; }
            set { _from_date = value; }
        }

        private string _to_date;
        public string to_date
        {
            get { return _to_date; }
            set { _to_date = value; }
        }

        private string _trade_no;
        public string trade_no
        {
            get { return _trade_no; }
            set { _trade_no = value; }
        }

        private string _out_trade_no;
        public string out_trade_no
        {
            get { return _out_trade_no; }
            set { _out_trade_no = value; }
        }

        private string _storecode;
        public string storecode
        {
            get { return _storecode; }
            set { _storecode = value; }
        }

        private string _tillid;
        public string tillid
        {
            get { return _tillid; }
            set { _tillid = value; }
        }

        /// <summary>
        /// txdate is a separate string from the from_date/to_date range, and nothing here ties them
        /// together.
        /// </summary>
        private string _txdate;
        public string txdate
        {
            get { return _txdate; }
            set { _txdate = value; }
        }
    }
}
