/*
 * Maps DataTable rows onto new objects by matching column names to writable public properties and
 * converting each cell to the property's type, with an optional per-object callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

/// <summary>
/// DataTable 转实体集合：列按名称对应属性，值转换为属性的类型
/// </summary>
public static class ConvertTable
{
    /// <summary>
    /// 每行生成一个 T，列名与属性名相同（不分大小写）的列赋给该属性；
    /// 驱动返回的类型（Int32、Int64、Double 等）转换为属性的类型，DBNull 保留默认值。
    /// f 不为 null 时对每个对象调用，用其返回值作为结果项。
    /// </summary>
    public static List<T> ToList<T>(DataTable dt, Func<T, T> f = null)
    {
        List<T> list = new List<T>();
        if (dt == null)
        {
            return list;
        }
        // The property-to-column map is built once per table and reused for every row; read-only
        // properties and those without a matching column are left out.
        List<KeyValuePair<PropertyInfo, DataColumn>> map = new List<KeyValuePair<PropertyInfo, DataColumn>>();
        foreach (PropertyInfo p in typeof(T).GetProperties())
        {
            if (p.CanWrite && dt.Columns.Contains(p.Name))
            {
                map.Add(new KeyValuePair<PropertyInfo, DataColumn>(p, dt.Columns[p.Name]));
            }
        }
        foreach (DataRow row in dt.Rows)
        {
            // T needs a public parameterless constructor, otherwise Activator throws.
            T t = Activator.CreateInstance<T>();
            foreach (var m in map)
            {
                object value = row[m.Value];
                if (value == null || value == DBNull.Value)
                {
                    continue;
                }
                m.Key.SetValue(t, ChangeType(value, m.Key.PropertyType), null);
            }
            list.Add(f == null ? t : f(t));
        }
        return list;
    }

    private static object ChangeType(object value, Type type)
    {
        // Nullable targets convert to their underlying type: a decimal 5 from the reader bound to
        // an int? property becomes int 5 through Convert.ChangeType.
        Type target = Nullable.GetUnderlyingType(type) ?? type;
        if (target.IsInstanceOfType(value))
        {
            return value;
        }
        if (target == typeof(string))
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        if (target.IsEnum)
        {
            // Enums accept a name string, parsed case-sensitively, or a number; 2 becomes the
            // value 2 even when no member defines it.
            return value is string ? Enum.Parse(target, (string)value) : Enum.ToObject(target, value);
        }
        return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }
}
