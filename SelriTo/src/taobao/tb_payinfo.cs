/*
 * Holds three credential strings, appkey, appsecret and sessionkey, as plain settable properties
 * with no checks; each is null until set.
 */
namespace SelriTo
{
    //淘宝密钥信息
    public class tb_payinfo
    {
        private string _appkey;
        public string appkey
        {
            get { return _appkey; }
            set { _appkey = value; }
        }

        private string _appsecret;
        public string appsecret
        {
            get { return _appsecret; }
            set { _appsecret = value; }
        }

        private string _sessionkey;
        public string sessionkey
        {
            get { return _sessionkey; }
            set { _sessionkey = value; }
        }
    }
}
