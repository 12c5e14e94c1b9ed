/*
 * Pairs a recordcount with a list of tb_orderresult rows, using the same layout as
 * ali_searchresult.
 */
using System;
using System.Collections.Generic;

namespace SelriTo
{
    //查询返回结果(淘宝聚石塔)
    [Serializable]
    public class tb_searchresult
    {
        //总记录数
        private int _recordcount;
        public int recordcount
        {
            get { return _recordcount; }
            set { _recordcount = value; }
        }

        //查询返回单条记录集合
        private List<tb_orderresult> _l_orderresult;
        /// <summary>
        /// Null until assigned. recordcount is set independently and is not taken from this list's
        /// Count.
        /// </summary>
        public List<tb_orderresult> l_orderresult
        {
            get { return _l_orderresult; }
            set { _l_orderresult = value; }
        }
    }
}
