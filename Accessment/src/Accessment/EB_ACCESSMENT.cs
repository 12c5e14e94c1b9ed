/*
 * Serializable data holder with an EB_ACCESS_ID key, a description and three non-nullable DateTime
 * values; it has no logic.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_ACCESSMENT
    {
        public string EB_ACCESS_ID { get; set; }

        public string EB_DESC { get; set; }

        public DateTime EB_CREATE_DATE { get; set; }

        public DateTime EB_ACCESS_DATE { get; set; }

        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
    }
}
