/*
 * Serializable record keyed by access, store and item IDs, holding free text, an EB_OPTION_ID and
 * a last-modified time.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_STORE_ACCESS_DETAIL
    {
        public string EB_ACCESS_ID { get; set; }

        public string EB_STORE_ID { get; set; }

        public string EB_ITEM_ID { get; set; }

        public string EB_TEXT { get; set; }

        public string EB_OPTION_ID { get; set; }

        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
    }
}
