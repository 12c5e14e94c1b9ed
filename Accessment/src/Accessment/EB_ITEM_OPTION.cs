/*
 * Serializable record linking EB_ITEM_ID and EB_OPTION_ID to a description and a decimal EB_SCORE.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_ITEM_OPTION
    {
        public string EB_ITEM_ID { get; set; }

        public string EB_OPTION_ID { get; set; }

        public string EB_DESC { get; set; }

        public decimal EB_SCORE { get; set; }
    }
}
