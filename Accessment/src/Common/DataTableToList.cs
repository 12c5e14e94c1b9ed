/*
 * Builds one new T for each DataTable row and copies in each column whose name matches a writable
 * public property of T. A DBNull cell leaves that property at its default, and the list keeps the
 * row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;

namespace Common
{
    public static class DataTableToList<T> where T : new()
    {
        public static List<T> ConvertToList(DataTable dt)
        {
            List<T> list = new List<T>();
            string colName = "";
            foreach (DataRow dr in dt.Rows)
            {
                // For a reference type default(T) is null, so a new T is constructed. For a value
                // type default(T) is used, which equals what new T() would give.
                T t = (default(T) == null) ? new T() : default(T);
                // 获得此模型的共公属性  
                var propertys = t.GetType().GetProperties();
                foreach (var pi in propertys)
                {
                    colName = pi.Name;  //检查DataTable是否包含此列    
                    if (dt.Columns.Contains(colName))
                    {
                        // 判断此属性是否有Set  
                        if (!pi.CanWrite) continue;

                        // Values are assigned as stored, so a column type that differs from the
                        // property type makes SetValue throw.
                        object value = dr[colName];
                        if (value != DBNull.Value)
                            pi.SetValue(t, value, null);
                    }
                }
                list.Add(t);
            }
            return list;
        }
    }
}
