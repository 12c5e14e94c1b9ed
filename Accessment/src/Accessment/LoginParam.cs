/*
 * Holds a user code and password pair, the shape Service's Login deserializes its JSON request
 * into.
 */
using System.Web;

namespace Accessment
{
    public class LoginParam
    {
        private string tmp_usercode;
        public string usercode
        {
            get { return tmp_usercode; }
            set { tmp_usercode = value; }
        }

        private string tmp_pwd;
        public string pwd
        {
            get { return tmp_pwd; }
            set { tmp_pwd = value; }
        }
    }
}
