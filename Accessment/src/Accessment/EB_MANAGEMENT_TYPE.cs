/*
 * Serializable record tying EB_TYPE_ID to EB_INDUSTRY_ID and EB_SHIFT_ID, with a description and a
 * last-modified time that may be null.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_MANAGEMENT_TYPE
    {
        public string EB_INDUSTRY_ID { get; set; }

        public string EB_TYPE_ID { get; set; }

        public string EB_DESC { get; set; }

        public string EB_SHIFT_ID { get; set; }

        public Nullable<DateTime> EB_LASTMODIFY_DATETIME { get; set; }
    }
}
