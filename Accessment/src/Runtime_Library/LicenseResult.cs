/*
 * Carries the result of a license check as a success flag and an error message, each a plain
 * property over a private field with no checks.
 */
namespace Runtime_Library
{
    /// <summary>
    /// 校验返回对象实体（type-JSON）
    /// </summary>
    sealed class LicenseResult
    {

        bool _flag;
        /// <summary>
        /// 真-成功，假-失败
        /// </summary>
       public bool flag
        {
            get { return this._flag; }
            set { this._flag = value; }
        }
        string _msg;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string msg
        {
            get { return this._msg; }
            set { this._msg = value; }
        }
    }
}
