/*
 * A string key/value pair marked Serializable, so its private fields are serialized.
 */
using System;


namespace SYSBase.Model
{
    [Serializable]
    public class EbParams
    {
        private string str_key;
        private string str_value;
        /// <summary>
        /// Both values start as empty strings, so a new instance reads "" rather than null until a
        /// setter assigns null.
        /// </summary>
        public EbParams()
        {
            str_key = string.Empty;
            str_value = string.Empty;
        }
        public virtual string StrKey
        {
            get { return this.str_key; }
            set { this.str_key = value; }
        }
        public virtual string StrValue
        {
            get { return this.str_value; }
            set { this.str_value = value; }
        }
    }
}
