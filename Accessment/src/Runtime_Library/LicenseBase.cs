using System;

namespace Runtime_Library
{
    /// <summary>
    /// 注册码解密的密钥来源。本工程不带密钥：getkey 总是抛出异常，
    /// 由 DataAccess.checklicense 捕获为“校验未通过”。
    /// </summary>
    sealed class LicenseBase
    {
        public string getkey()
        {
            throw new InvalidOperationException("未配置注册密钥");
        }
    }
}
