/*
 * Holds six common request parameters for the MiaoJie20 calls as plain strings, stored exactly as
 * assigned. Nothing here computes sign from the other fields. timestamp is free text rather than a
 * DateTime, so its format is whatever the caller writes.
 */
namespace SelriTo.MiaoJie20
{
    public class Common_Parameters
    {
        private string _method;
        public string method
        {
            get { return _method; }
            set { _method = value; }
        }


        private string _app_key;
        public string app_key
        {
            get { return _app_key; }
            set { _app_key = value; }
        }

        private string _timestamp;
        public string timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }


        private string _v;
        public string v
        {
            get { return _v; }
            set { _v = value; }

        }

        private string _sign_method;
        public string sign_method
        {
            get { return _sign_method; }
            set { _sign_method = value; }
        }

        private string _sign;
        public string sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
    }
}
