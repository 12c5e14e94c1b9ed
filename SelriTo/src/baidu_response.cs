/*
 * Holds a response's ret, msg, content and token values as plain get/set properties over private
 * fields, with no validation or defaults, so unset values stay null.
 */
namespace SelriTo 
{
    using System;

    /// <summary>
    /// Runtime serialization writes the private backing fields, so renaming them changes the
    /// serialized form even if the property names stay the same.
    /// </summary>
    [Serializable]
    public class baidu_response
    {
        private string retValue;

        private string msgValue;

        private query_content contentValue;

        private string tokenValue;

        public string ret
        {
            get { return retValue; }

            set { retValue = value; }
        }
        public string msg
        {
            get { return msgValue; }

            set { msgValue = value; }
        }

        public query_content content
        {
            get { return contentValue; }

            set { contentValue = value; }
        }
        public string token
        {
            get { return tokenValue; }

            set { tokenValue = value; }
        }
    }
}
