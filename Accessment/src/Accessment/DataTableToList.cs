/*
 * Turns each row of a DataTable into a new T by reflection, copying each column value whose column
 * name matches a public writable property of T; the one static method keeps no state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Accessment
{
    public static class DataTableToList<T> where T : new()
    {
        public static List<T> ConvertToList(DataTable dt)
        {
            List<T> Entities = new List<T>();
            T _entity = default(T);
            string colName = "";    //字段名称
            foreach (DataRow row in dt.Rows)
            {
                // A fresh instance per row, made possible by the new() constraint, so rows never
                // share an object.
                _entity = new T();      //实例化
                //创建实体Properties反射对象（PublicInstance）
                PropertyInfo[] proprts = _entity.GetType().GetProperties();
                foreach (PropertyInfo p in proprts)//对_entity进行赋值
                {
                    colName = p.Name;                 //对象属性名称
                    //对应DataTable列   并且对应的属性要有set方法   如果没有set方法将不能set值
                    if (row.Table.Columns.Contains(colName))
                    {
                        if (!p.CanWrite)
                            continue;
                        var colValue = row[colName];  //对应值
                        // DBNull cells are skipped, leaving the property at the value new T() gave
                        // it; a non-null value of a type the property cannot take makes SetValue
                        // throw.
                        if (colValue != DBNull.Value)
                            p.SetValue(_entity, colValue, null);
                    }
                }
                Entities.Add(_entity);
            }
            return Entities;
        }
    }
}
