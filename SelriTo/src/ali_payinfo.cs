/*
 * Holds the ali partner and key as plain strings. Unlike the request classes, it is not marked
 * [Serializable].
 */
namespace SelriTo
{
    //支付宝密钥信息
    public class ali_payinfo
    {
        private string _partner;
        public string partner
        {
            get { return _partner; }
            set { _partner = value; }
        }

        private string _key;
        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
    }
}
