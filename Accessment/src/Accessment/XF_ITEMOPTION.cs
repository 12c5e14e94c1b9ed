/*
 * Inherits every EB_ITEM_OPTION member and adds four serializable strings; it has no behavior of
 * its own.
 */
using System;

namespace Accessment
{
    /// <summary>
    /// 巡检选项扩展：选项本身加上巡检日、门店、类型与文字答案
    /// </summary>
    [Serializable]
    public class XF_ITEMOPTION : EB_ITEM_OPTION
    {
        public string EB_ACCESS_ID { get; set; }

        public string EB_STORE_ID { get; set; }

        public string EB_TYPE_ID { get; set; }

        public string EB_TEXT { get; set; }
    }
}
