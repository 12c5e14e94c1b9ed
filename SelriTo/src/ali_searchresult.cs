/*
 * Pairs a recordcount with the l_orderresult list of ali_orderresult rows.
 */
using System;
using System.Collections.Generic;

namespace SelriTo
{
    //查询返回结果(支付宝)
    [Serializable]
    public class ali_searchresult
    {
        //总记录数
        private int _recordcount;
        public int recordcount
        {
            get { return _recordcount; }
            set { _recordcount = value; }
        }

        //查询返回单条记录集合
        private List<ali_orderresult> _l_orderresult;
        /// <summary>
        /// Starts as null rather than an empty list until it is assigned. Its Count is not linked
        /// to recordcount, so the two can differ.
        /// </summary>
        public List<ali_orderresult> l_orderresult
        {
            get { return _l_orderresult; }
            set { _l_orderresult = value; }
        }
    }    
}
