using System.Collections.Generic;

namespace SelriTo
{
    /// <summary>
    /// 扩展字段：键为订单表列名，值为写入的内容
    /// </summary>
    public class ExtValue : Dictionary<string, string>
    {
        /// <summary>
        /// A key that get_payinfo found no setting for reads as "".
        /// </summary>
        public new string this[string key]
        {
            get
            {
                string value;
                return TryGetValue(key, out value) ? value : "";
            }
            set { base[key] = value; }
        }
    }
}
