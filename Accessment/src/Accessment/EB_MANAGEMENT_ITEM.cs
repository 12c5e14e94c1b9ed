/*
 * Serializable record keyed by EB_TYPE_ID and EB_ITEM_ID, holding a description, a string-typed
 * EB_ISTEXT value and a list of XF_ITEMOPTION options.
 */
using System;
using System.Collections.Generic;

namespace Accessment
{
    [Serializable]
    public class EB_MANAGEMENT_ITEM
    {
        public string EB_TYPE_ID { get; set; }

        public string EB_ITEM_ID { get; set; }

        public string EB_DESC { get; set; }

        public string EB_ISTEXT { get; set; }

        public List<XF_ITEMOPTION> l_option { get; set; }
    }
}
