/*
 * Serializable record placing an EB_STORE_ID under an EB_FLOOR_ID and an EB_INDUSTRY_ID, plus a
 * description.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_STORE
    {
        public string EB_FLOOR_ID { get; set; }

        public string EB_STORE_ID { get; set; }

        public string EB_INDUSTRY_ID { get; set; }

        public string EB_DESC { get; set; }
    }
}
