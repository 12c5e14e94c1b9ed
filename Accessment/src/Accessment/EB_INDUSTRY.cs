/*
 * Serializable pair made of an EB_INDUSTRY_ID key and a description.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_INDUSTRY
    {
        public string EB_INDUSTRY_ID { get; set; }

        public string EB_DESC { get; set; }
    }
}
