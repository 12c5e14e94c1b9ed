using System;
using System.Globalization;

namespace SelriTo
{
    /// <summary>
    /// 日期格式转换
    /// </summary>
    public static class objhelper
    {
        /// <summary>
        /// 日期文本转为 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string ConvertDate(string date)
        {
            return Convert.ToDateTime(date).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 请求日期 yyyyMMdd 转为 yyyy-MM-dd
        /// </summary>
        public static string Req_ConvertDate(string date)
        {
            return DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        }
    }
}
