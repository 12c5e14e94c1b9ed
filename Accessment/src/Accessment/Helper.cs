/*
 * Provides data-access helpers built around a TableCfg.xml file in the application base directory.
 * BuildConfig rebuilds that file from the Oracle catalog views user_tables, user_tab_columns and
 * user_constraints, writing one Model element per table with a Table child that holds the table
 * name and its comma-joined primary-key columns. GetTabelNameAndPK reads that mapping back for a
 * model type, matched by its simple class name, and caches it. Exists uses the mapping to count
 * rows whose key columns equal the entity's key properties. BuildCode produces tick-based codes,
 * one thread at a time.
 */
using System;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Collections.Generic;
using Runtime_Library;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.Web;

namespace Accessment
{
    public class Helper
    {
        /// <summary>
        /// Shared by every BuildCode call in the process, so only one thread reads the clock at a
        /// time.
        /// </summary>
        private static object lockobj = new object();

        public static string BuildCode()
        {
            lock (lockobj)
            {
                // The pause inside the lock keeps successive callers about 10 ms apart, roughly
                // 100,000 ticks of 100 ns, so two calls do not read the same clock value.
                System.Threading.Thread.Sleep(10);
                return DateTime.Now.Ticks.ToString();
            }
        }
        /// <summary>
        /// 获取实体对应TableX配置的表名及主键信息
        /// </summary>
        /// <returns>Key对应表名Value对应主键</returns>
        public static KeyValuePair<string,string[]> GetTabelNameAndPK<T>()
        {
            try
            {
                // Cached per simple type name; the entry inserted below expires one year after
                // insertion, so later edits to TableCfg.xml are not picked up for a type already
                // cached.
                if(HttpRuntime.Cache["NameAndPk"+typeof(T).Name]!=null)
                {
                    return (KeyValuePair<string,string[]>)HttpRuntime.Cache["NameAndPk" + typeof(T).Name];
                }
                var name = typeof(T).Name;
                KeyValuePair<string, string[]> value = new KeyValuePair<string, string[]>();
                XElement xele = XElement.Load(AppDomain.CurrentDomain.BaseDirectory + @"\TableCfg.xml");
                // Selects the Table child of every Model whose name attribute equals the type
                // name; only the first match is used below.
                var q = from s in xele.Elements("Model").Where(s => (string)s.Attribute("name") == name).Select(s => s.Element("Table"))
                        select s;
                if (q == null) { throw new Exception("TableCfg.xml配置文件有误，请及时更新配置文件。"); }
                // When no Model matches, FirstOrDefault gives null for both values and the Split
                // call below throws.
                var tableName = q.Select(o => o.Attribute("name").Value).FirstOrDefault();
                var pk = q.Select(o => o.Attribute("pk").Value).FirstOrDefault();
                // Splits the comma-joined key list, e.g. "ID,CODE" becomes ["ID","CODE"]; an empty
                // pk attribute gives an empty array.
                string[] strArr = pk.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
                value = new KeyValuePair<string, string[]>(tableName, strArr);
                HttpRuntime.Cache.Insert("NameAndPk" + typeof(T).Name, value, null, DateTime.Now.AddYears(1), System.Web.Caching.Cache.NoSlidingExpiration);
                return value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static bool Exists<T>(T t)
        {
            bool result = false;
            try
            {
                using (DataAccess da = new DataAccess())
                {
                    PropertyInfo[] Properties = typeof(T).GetProperties(); 

                    string tableName = GetTabelNameAndPK<T>().Key;
                    string[] pks = GetTabelNameAndPK<T>().Value;

                    // The constant true condition lets each key column be appended in the same way
                    // with " and".
                    string sql = string.Format("select count(0) from {0} where 1=1",tableName);
                    foreach (var item in Properties)
                    {
                        // Only properties whose names exactly match a configured key column
                        // contribute; for pks ["ID"] and ID = 5 the query becomes "select count(0)
                        // from <table> where 1=1 and ID= " followed by what Public.ValueToSql
                        // returns for 5.
                        if (pks.Contains(item.Name))
                        {
                            string key = item.Name;
                            object value = item.GetValue(t, null);
                            sql += string.Format(" and {0}= {1} ", key, Public.ValueToSql(value));
                        }
                    }
                    DataTable dt = da.GetTable(sql);
                    // Convert.ToDecimal accepts whatever numeric type the provider returns for the
                    // count; any count above zero means a matching row exists.
                    if (dt.Rows.Count > 0 && Convert.ToDecimal(dt.Rows[0][0]) > 0) result = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        

        /// <summary>
        /// 构建表配置文件
        /// </summary>
        public static void BuildConfig()
        {
            try
            {
                string cfgFilePath = AppDomain.CurrentDomain.BaseDirectory + @"\TableCfg.xml";
                // The file must already exist; it is loaded only so RemoveAll can clear the root's
                // children and attributes, after which the root is refilled from the catalog.
                XElement xele = XElement.Load(cfgFilePath);
                xele.RemoveAll();
                using (DataAccess da = new DataAccess())
                {
                    string sql = string.Format("select table_name from user_tables");
                    DataTable dt = da.GetTable(sql);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            string tableName = row["table_name"].ToString();
                            XElement xele1 = new XElement("Model", new XAttribute("name", tableName));
                            xele1.Add(new XElement("Table", new XAttribute("name", tableName)));
                            xele.Add(xele1);
                            string sql1 = string.Format("select COLUMN_NAME,DATA_TYPE from user_tab_columns where table_name ='{0}'",tableName.Replace("'", "''"));
                            DataTable dt1 = da.GetTable(sql1);
                            if (dt1 != null && dt1.Rows.Count > 0)
                            {
                                foreach (DataRow row1 in dt1.Rows)
                                {
                                    // A column named like its table renames the Model to the table
                                    // name plus "S" while the Table element keeps the real name,
                                    // e.g. table NOTE with a column NOTE maps to Model NOTES; a C#
                                    // class cannot have a member with its own name.
                                    if (row1["COLUMN_NAME"].ToString() == tableName)
                                    {
                                        xele1.SetAttributeValue("name",tableName + "S");
                                        break;
                                    }
                                }
                            }
                            //主键
                            string pkSql = string.Format(@"select col.column_name from user_constraints con, user_cons_columns col where con.constraint_name = col.constraint_name and con.constraint_type='P' and col.table_name = '{0}'"
                                                          ,tableName.Replace("'", "''"));
                            DataTable pkDt = da.GetTable(pkSql);
                            string pks = string.Empty;
                            if (pkDt != null && pkDt.Rows.Count > 0)
                            {
                                foreach (DataRow pkRow in pkDt.Rows)
                                {
                                    // Key columns are joined with commas and the trailing one is
                                    // trimmed, e.g. rows ID and CODE give "ID,CODE".
                                    pks+=pkRow["column_name"].ToString()+",";
                                }
                                pks = pks.TrimEnd(new char[]{','});
                            }
                            XElement tableEle= xele1.Element("Table");
                            // The pk attribute is added even when the table has no primary key,
                            // with an empty value.
                            tableEle.Add(new XAttribute("pk",pks));
                        }
                    }
                }
                // Resetting the file attributes first lets Save overwrite a file that was
                // read-only.
                SetFileCompetence(cfgFilePath);
                xele.Save(cfgFilePath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 设置文件权限
        /// </summary>
        private static void SetFileCompetence(string filePath)
        {
            // Resets the file's attributes to Normal, then builds a rule granting the NETWORK
            // SERVICE account Modify rights, inheritable by child containers and objects, and
            // applies it to the given path.
            File.SetAttributes(filePath, FileAttributes.Normal);
            System.Security.AccessControl.DirectorySecurity ds = new System.Security.AccessControl.DirectorySecurity();
            ds.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("NETWORK SERVICE", System.Security.AccessControl.FileSystemRights.Modify, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));

            Directory.SetAccessControl(filePath, ds); 
        }
    }
}
