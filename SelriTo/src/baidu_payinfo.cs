/*
 * Data shapes for the baidu_ exchange: a key pair, a base response holding ret, msg and token, and
 * two subclasses that each add a content member. The pay response keeps content as a raw string,
 * while the query response types it as a query_content record. Only baidu_payinfo lacks
 * [Serializable].
 */
using System;
namespace SelriTo
{
    public class baidu_payinfo
    {
        public string baidu_id { get; set; }
        public string baidu_key { get; set; }
    }

        [Serializable]
    public class baidy_response
    {
            public string ret { get; set; }
    public string msg { get; set; }
    public string token { get; set; }
    }
    
    [Serializable]
    public class baidu_pay_response : baidy_response
    {
    public string content { get; set; }
    }
    [Serializable]
    public class baidu_query_response : baidy_response
    {
        /// <summary>
        /// The two subclasses give content different types, so it cannot be read through a
        /// baidy_response reference.
        /// </summary>
        public query_content content { get; set; }
    }
    [Serializable]
    public class query_content
    {
        public string sp_no { get; set; }
        public string order_no { get; set; }
        public string mno { get; set; }
        public string mname { get; set; }
        public string tno { get; set; }
        public string goods_name { get; set; }
        public string create_time { get; set; }
        public string pay_time { get; set; }
        public string modify_time { get; set; }
        /// <summary>
        /// Amounts and times here are strings with no unit or format fixed in this class.
        /// </summary>
        public string total_amount { get; set; }
        public string cash_amount { get; set; }
        public string pay_result { get; set; }
        public string version { get; set; }
    }
}
