/*
 * Holds partner and key strings for the oversea ali variant. It has the same shape as ali_payinfo
 * and no [Serializable] mark.
 */
namespace SelriTo
{
    //支付宝（境外）密钥信息
    public class oversea_payinfo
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
