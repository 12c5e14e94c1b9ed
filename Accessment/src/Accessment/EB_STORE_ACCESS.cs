/*
 * Serializable record pairing EB_ACCESS_ID with EB_STORE_ID and a nullable decimal total; the
 * derived class adds only a store description.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_STORE_ACCESS
    {
        public string EB_ACCESS_ID { get; set; }

        public string EB_STORE_ID { get; set; }

        public Nullable<decimal> EB_TOTAL { get; set; }
    }

    /// <summary>
    /// 扩展-店铺列表
    /// </summary>
    [Serializable]
    public class EB_STORE_ACCESS_EXT : EB_STORE_ACCESS
    {
        public string EB_STORE_DESC { get; set; }
    }
}
