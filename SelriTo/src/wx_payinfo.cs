/*
 * Groups wx credentials as plain strings in two sets: partnerid, partnerkey, appid, appsecret and
 * appkey, then user_id, user_passwd, mch_id and certpath. Nothing is validated or loaded here.
 * certpath is only a path string, so no certificate file is opened or checked when it is set.
 * Unlike the request types, the class is not marked [Serializable].
 */
namespace SelriTo
{
    //微信支付密钥信息
    public class wx_payinfo
    {
        //微信支付
        private string _partnerid;
        public string partnerid
        {
            get { return _partnerid; }
            set { _partnerid = value; }
        }

        private string _partnerkey;
        public string partnerkey
        {
            get { return _partnerkey; }
            set { _partnerkey = value; }
        }

        private string _appid;
        public string appid
        {
            get { return _appid; }
            set { _appid = value; }
        }

        private string _appsecret;
        public string appsecret
        {
            get { return _appsecret; }
            set { _appsecret = value; }
        }

        private string _appkey;
        public string appkey
        {
            get { return _appkey; }
            set { _appkey = value; }
        }


        //公众号
        private string _user_id;
        public string user_id
        {
            get { return _user_id; }
            set { _user_id = value; }
        }

        private string _user_passwd;
        public string user_passwd
        {
            get { return _user_passwd; }
            set { _user_passwd = value; }
        }

        /// <summary>
        /// mch_id sits in the second group beside user_id and user_passwd, separate from partnerid
        /// in the first group.
        /// </summary>
        private string _mch_id;
        public string mch_id
        {
            get { return _mch_id; }
            set { _mch_id = value; }
        }

        private string _certpath;
        public string certpath
        {
            get { return _certpath; }
            set { _certpath = value; }
        }
    }
}
