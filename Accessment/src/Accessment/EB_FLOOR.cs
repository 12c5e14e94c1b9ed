/*
 * Serializable holder of an EB_FLOOR_ID key, a description and a list of EB_STORE entries.
 */
using System;
using System.Collections.Generic;

namespace Accessment
{
    [Serializable]
    public class EB_FLOOR
    {
        public string EB_FLOOR_ID { get; set; }

        public string EB_DESC { get; set; }

        /// <summary>
        /// Stays null until assigned, because nothing here creates the list.
        /// </summary>
        public List<EB_STORE> l_store { get; set; }
    }
}
