/*
 * Holds wx transaction search filters: from_date and to_date, trade_no and out_trade_no,
 * storecode, tillid and txdate. These are the same seven names as in ali_search_req_param, but the
 * two types share no base. All are strings, so no date parsing or ordering check happens here.
 */
using System;

namespace SelriTo
{
    //微信查询接口请求参数
    [Serializable]
    public class wx_search_req_param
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
        /// txdate is independent of the from_date/to_date pair, and setting one does not affect the
        /// others.
        /// </summary>
        private string _txdate;
        public string txdate
        {
            get { return _txdate; }
            set { _txdate = value; }
        }
    }
}
