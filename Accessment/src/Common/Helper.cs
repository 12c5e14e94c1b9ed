/*
 * Maps entity class names to table names and primary key columns through TableCfg.xml in the
 * application's Common folder. BuildConfig rebuilds that file from the Oracle dictionary views
 * user_tables, user_tab_columns, user_constraints and user_cons_columns. GetTabelNameAndPK<T>
 * reads it back by the class name of T. Exists<T> turns those keys into a count query run through
 * DataAccess. BuildCode hands out time-based code strings under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.IO;
using System.Xml.Linq;
namespace Common
{
    /// <summary>
    /// 高并发情况下不能产生重复编码
    /// </summary>
    public class Helper
    {

        /// <summary>
        /// The single lock shared by every BuildCode call, so callers in this process take turns.
        /// </summary>
        static object lockobj = new object();
        /// <summary>
        /// 并发时不会产生重复编码
        /// </summary>
        /// <returns></returns>
        public static string BuildCode() {
            lock (lockobj) {
                // The 10 ms pause inside the lock spaces out consecutive reads of DateTime.Now,
                // whose ticks are 100 ns units, so each caller in turn reads a later clock value.
                System.Threading.Thread.Sleep(10);
                return DateTime.Now.Ticks.ToString();
            }
        }

        /// <summary>
        /// 获取对应实体的表名和主键(主键可含联合主键)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static KeyValuePair<string, string[]> GetTabelNameAndPK<T>()
        {
            try
            {
                KeyValuePair<string, string[]> TabelNameAndPK = new KeyValuePair<string, string[]>();
                string modelName = typeof(T).Name;
                // Reads the same path that BuildConfig writes. A missing or malformed file makes
                // Load throw.
                var x = XElement.Load(@AppDomain.CurrentDomain.BaseDirectory + "\\Common\\TableCfg.xml");
                // Matches on the bare type name without its namespace, so the Model name attribute
                // must equal the C# class name exactly, case included.
                var Table = x.Elements("Model").Where(s => (string)s.Attribute("name") == modelName).Select(s => s.Element("Table"));
                if (Table == null)
                {
                    throw new Exception("TableCfg.xml配置文件有误，请及时更新配置文件。");
                }
                // Only the first matching Table element is used. With no matching Model, both the
                // name and pk come out null.
                string TableName = Table.Select(o => o.Attribute("name").Value).FirstOrDefault();
                string pk = Table.Select(o => o.Attribute("pk").Value).FirstOrDefault();
                // Example: pk="ID,LINE" gives ["ID","LINE"]. Empty pieces from doubled or trailing
                // commas are dropped, and pk="" gives an empty array.
                string[] pkNames = pk.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                TabelNameAndPK = new KeyValuePair<string, string[]>(TableName, pkNames);
                return TabelNameAndPK;
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }

        /// <summary>
        /// 检测数据列是否存在
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool Exists<T>(T t)
        {
            bool IsExist = false;
            try
            {
                using (var dbHelper = new DataAccess())
                {
                    PropertyInfo[] properties = typeof(T).GetProperties();
                    // The config file is loaded twice here, once for the table name and once for
                    // the key list.
                    string tableName = GetTabelNameAndPK<T>().Key;
                    string[] pks = GetTabelNameAndPK<T>().Value;
                    // Starting with where 1=1 lets every key condition be appended with a leading
                    // and. With no matching key property, the query counts all rows in the table.
                    string sql = string.Format(@"select count(0) from {0} where 1=1", tableName);
                    foreach (var p in properties)
                    {
                        if (pks.Contains(p.Name))
                        {
                            string PropertyName = p.Name;
                            object PropertyValue = p.GetValue(t, null);
                            // Values are rendered by Public.ValueToSql. Example: key ID holding 5
                            // gives select count(0) from T where 1=1 and ID= 5.
                            sql += string.Format(@" and {0}= {1} ", PropertyName, Public.ValueToSql(PropertyValue));
                        }
                    }

                    var dt = dbHelper.GetTable(sql, null, null, System.Data.CommandType.Text);
                    if (dt.Rows.Count > 0)
                    {
                        // The count comes back in the provider's numeric type, so it is converted
                        // before the comparison; any count above zero means the row exists.
                        if (Convert.ToDecimal(dt.Rows[0][0]) > 0)
                            IsExist = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return IsExist;
        }

        /// <summary>
        /// 构建XMl配置文件
        /// </summary>
        public static void BuildConfig()
        {
            try
            {

                string filePath = @AppDomain.CurrentDomain.BaseDirectory + "\\Common\\TableCfg.xml";
                var file = XElement.Load(filePath);
                // Removes every child and attribute of the loaded root, so each run rebuilds the
                // mapping from scratch while keeping the root element.
                file.RemoveAll();
                using (DataAccess dbHelper = new DataAccess())
                {
                    // 获取所有表名sql
                    string sql = string.Format(@"select table_name from user_tables");
                    var dtTableNames = dbHelper.GetTable(sql, null, null, System.Data.CommandType.Text);
                    if (dtTableNames != null && dtTableNames.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtTableNames.Rows)
                        {
                            string tableName = dr["table_name"].ToString();
                            // Each table gets a Model named after it, with a Table child carrying
                            // the same name.
                            var Model = new XElement("Model", new XAttribute("name", tableName));
                            Model.Add(new XElement("Table", new XAttribute("name", tableName)));
                            file.Add(Model);
                            string sql_ColumnNames = string.Format(@"select COLUMN_NAME,DATA_TYPE from user_tab_columns where table_name ='{0}'", tableName.Replace("'", "''"));
                            var dt_ColumnNames = dbHelper.GetTable(sql_ColumnNames, null, null, System.Data.CommandType.Text);
                            if (dt_ColumnNames != null && dt_ColumnNames.Rows.Count > 0)
                            {
                                foreach (DataRow item in dt_ColumnNames.Rows)
                                {
                                    // A table with a column of its own name is mapped under its
                                    // name plus S. Since GetTabelNameAndPK matches by class name,
                                    // such a table is found only through a class named, for
                                    // example, USERS for table USER.
                                    if (item["COLUMN_NAME"].ToString() == tableName)
                                    {
                                        Model.SetAttributeValue("name", tableName + "S");
                                        break;
                                    }
                                }
                            }
                            //获取主键
                            string sql_getPK = string.Format(@"select col.column_name from user_constraints con, user_cons_columns col where con.constraint_name = col.constraint_name and con.constraint_type='P' and col.table_name = '{0}'", tableName.Replace("'", "''"));
                            var dt_PK = dbHelper.GetTable(sql_getPK, null, null, System.Data.CommandType.Text);
                            string pks = string.Empty;
                            if (dt_PK != null && dt_PK.Rows.Count > 0)
                            {
                                foreach (DataRow item in dt_PK.Rows)
                                {
                                    // Example: key columns ID and LINE give pk="ID,LINE". A table
                                    // without a primary key gets pk="", which reads back as an
                                    // empty key array.
                                    pks += item["column_name"].ToString() + ",";
                                }
                                pks = pks.TrimEnd(',');
                            }
                            //存储表对应的主键
                            XElement TabelCfg = Model.Element("Table");
                            TabelCfg.Add(new XAttribute("pk", pks));
                        }
                    }
                }
                // File attributes and access rules are applied to the existing file before Save
                // overwrites it with the rebuilt XML.
                SetFileCompetence(filePath);
                file.Save(filePath);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 设置文件的访问权限
        /// </summary>
        /// <param name="filePath"></param>
        private static void SetFileCompetence(string filePath)
        {
            // 首先将文件属性设置为普通
            File.SetAttributes(filePath, FileAttributes.Normal);
            // Resets the file attributes to Normal, then applies one rule granting the NETWORK
            // SERVICE account Modify rights, with container and object inheritance, to the given
            // path.
            System.Security.AccessControl.DirectorySecurity ds = new System.Security.AccessControl.DirectorySecurity();
            //授予 NETWORK SERVICE 修改权限
            ds.AddAccessRule(
                   new System.Security.AccessControl.FileSystemAccessRule(
                    "NETWORK SERVICE",
                    System.Security.AccessControl.FileSystemRights.Modify,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow
                   )
                  );
            Directory.SetAccessControl(filePath, ds);//为指定文件设置具体的安全访问控制

        }

    }
}
