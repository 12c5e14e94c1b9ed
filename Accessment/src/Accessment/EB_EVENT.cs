/*
 * Serializable event record of three strings, EB_EVENT_ID, EB_DESC and EB_PIC, with no logic.
 */
using System;

namespace Accessment
{
    [Serializable]
    public class EB_EVENT
    {
        public string EB_EVENT_ID { get; set; }

        public string EB_DESC { get; set; }

        public string EB_PIC { get; set; }
    }
}
