/*
 * Wraps one open ADO.NET connection, chosen at construction from arguments or app settings, and
 * runs commands over it: filled DataSets and DataTables, scalar strings, non-queries, readers and
 * multi-statement transactions. DbFactory turns the connection-type string into matching
 * SqlClient, OleDb or ODBC connection, command, adapter and parameter objects, so every method
 * builds its command from the same factory and shares the single dbcon. A separate Dbtype string
 * (ORACLE, SQL, MYSQL, H2) steers helpers that build dialect-specific SQL text for dates, numbers,
 * paging and concatenation. License state lives in a static field shared by all instances. The
 * constructor opens the connection and Dispose closes it, and failures are rethrown as plain
 * Exception, usually with the SQL text in front.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;
using Runtime_Library;

public sealed class DataAccess : IDisposable
{
    /// <summary>
    /// Progress callback arguments: statements executed so far and the total number of statements
    /// in the batch.
    /// </summary>
    public delegate void TransProgress(int current, int max);

    /// <summary>
    /// Raised by the TransParams overload of TransRunQuery every 5000 statements and once more
    /// after the last one; it is null-checked before each call, so subscribing is optional.
    /// </summary>
    public event TransProgress ProgressEvent;

    /// <summary>
    /// 过期时间
    /// </summary>
    static DatetimeObj lcobj = null;

    /// <summary>
    /// The single connection opened in the constructor; every command in this class runs on it, and
    /// it is only closed by Dispose, DataAccessClose or the finalizer.
    /// </summary>
    private IDbConnection dbcon;

    /// <summary>
    /// Holds the last reader handed out by FillReader so that Dispose can close it before closing
    /// the connection.
    /// </summary>
    private IDataReader reader;
    /// <summary>
    /// 是否企业版
    /// </summary>
    private string Contype;

    /// <summary>
    /// Dialect name compared against "ORACLE", "SQL", "MYSQL" and "H2" by the SQL helpers; the
    /// config value is upper-cased but a constructor argument is used as given, so it must already
    /// be upper case to match.
    /// </summary>
    private string Dbtype;

    private DbFactory fc;

    private string ConnectString = "";

    /// <summary>
    /// Each null argument falls back to an app setting; DbType and DbConnectionType are
    /// upper-cased, the connection string is not. A missing setting, an unknown driver type or a
    /// failed Open all end up as a new Exception carrying only the original message.
    /// </summary>
    public DataAccess(string _Dbtype = null, string _Contype = null, string _ConnectString = null)
    {
        try
        {
            Dbtype = _Dbtype == null ? System.Configuration.ConfigurationManager.AppSettings["DbType"].ToUpper() : _Dbtype;
            Contype = _Contype == null ? System.Configuration.ConfigurationManager.AppSettings["DbConnectionType"].ToUpper() : _Contype;
            ConnectString = _ConnectString == null ? System.Configuration.ConfigurationManager.AppSettings["DbConnectionString"] : _ConnectString;
            fc = new DbFactory(ParseContype(Contype));
            dbcon = fc.GetConnection(ConnectString);
            dbcon.Open();
        }
        catch (Exception e)
        {
            throw new Exception("初始化异常：" + e.Message);
        }
    }

    /// <summary>
    /// Closes the reader from FillReader if it is still open, then closes and disposes the
    /// connection.
    /// </summary>
    public void Dispose()
    {
        if (reader != null)
        {
            if (!reader.IsClosed)
            {
                reader.Close();
            }
        }
        DataAccessClose();
    }

    public string DBType
    {
        get { return Dbtype; }
    }

    /// <summary>
    /// 关闭数据连接
    /// </summary>
    public void DataAccessClose()
    {
        // If Close throws, Dispose is tried at once; Dispose then runs again either way. dbcon is
        // never set to null, so a second call disposes the same object again.
        if (dbcon != null)
        {
            if (dbcon.State != ConnectionState.Closed)
            {
                try
                {
                    dbcon.Close();
                }
                catch
                {
                    dbcon.Dispose();
                }
            }
            dbcon.Dispose();
        }
    }

    /// <summary>
    /// Runs DataAccessClose when the object is collected without Dispose having been called.
    /// </summary>
    ~DataAccess()
    {
        DataAccessClose();
    }

    /// <summary>
    /// 执行带返回的数据查询
    /// </summary>
    /// <param name="sqlstring">SQL语句</param>
    /// <param name="l_dp">参数列表</param>
    /// <param name="dt">连接指定表</param>
    /// <param name="cmdtype">命令类型</param>
    /// <returns></returns>
    public DataTable GetTable(string sqlstring, List<dsParams> l_dp = null, DataTable dt = null, CommandType cmdtype = CommandType.Text)
    {
        // Gets its rows through GetDataset and uses only the first result set. When dt is passed,
        // the rows are merged into it with DataTable.Merge, which matches rows by primary key if
        // dt has one and appends them otherwise, and dt itself is returned.
        try
        {
            DataSet ds = GetDataset(sqlstring, l_dp, cmdtype);
            if (dt == null)
            {
                return ds.Tables[0];
            }
            else
            {
                dt.Merge(ds.Tables[0]);
                return dt;
            }
        }
        catch (Exception e)
        {
            throw new Exception("SQL : " + sqlstring + " | " + ExPrompt(e,sqlstring));
        }
    }

    /// <summary>
    /// 执行事务查询
    /// </summary>
    /// <param name="l_tp">执行语句队列</param>
    /// <param name="cmdtype">命令类型</param>
    /// <returns></returns>
    public bool TransRunQuery(List<TransParams> l_tp, CommandType cmdtype = CommandType.Text)
    {
        // All statements share one command and one transaction on the shared connection, and
        // cmdtype applies to every statement. The method returns true only after Commit and never
        // returns false; any failure rolls back and throws. With an empty list nothing executes,
        // progress fires once with (0, 0) and the empty transaction commits.
        using (IDbTransaction tx = dbcon.BeginTransaction())
        {
            try
            {
                using (IDbCommand cmd = fc.GetCommand())
                {
                    cmd.Connection = dbcon;
                    cmd.Transaction = tx;
                    cmd.CommandType = cmdtype;
                    int progressCount = 0;
                    IDataParameter pr = null;
                    int returnvalue;
                    foreach (TransParams tp in l_tp)
                    {
                        // Parameters are cleared before each statement, so every TransParams binds
                        // only its own list; null values go to the provider as DBNull.
                        cmd.Parameters.Clear();
                        if (tp.l_dp != null)
                        {
                            foreach (dsParams dp in tp.l_dp)
                            {
                                pr = fc.GetParameter();
                                pr.ParameterName = dp.paramsname;
                                pr.Value = dp.paramsvalue == null ? DBNull.Value : dp.paramsvalue;
                                cmd.Parameters.Add(pr);
                            }
                        }
                        cmd.CommandText = tp.sql;
                        returnvalue = cmd.ExecuteNonQuery();
                        // With CheckEffectRow set, a statement that changes no rows throws its
                        // Errmsg, which aborts the batch and rolls everything back.
                        if (tp.CheckEffectRow)
                        {
                            if (returnvalue == 0)
                            {
                                throw new Exception(tp.Errmsg);
                            }
                        }
                        progressCount++;
                        // Example: 12000 statements raise progress at (5000, 12000) and (10000,
                        // 12000), then at (12000, 12000) after the loop.
                        if (progressCount % 5000 == 0)
                        {
                            if (ProgressEvent != null)
                            {
                                ProgressEvent(progressCount, l_tp.Count);
                            }
                        }
                    }
                    if (ProgressEvent != null)
                    {
                        ProgressEvent(progressCount, l_tp.Count);
                    }
                    tx.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Rollback is attempted only while the connection is still open; if the connection
                // has dropped, it is skipped and the exception is rethrown.
                if (tx.Connection.State == ConnectionState.Open)
                {
                    tx.Rollback();
                }
                throw new Exception(e.Message);
            }
        }
    }

    /// <summary>
    /// 执行带返回的数据查询
    /// </summary>
    /// <param name="sqlstring">SQL语句</param>
    /// <param name="l_dp">参数列表</param>
    /// <param name="cmdtype">命令类型</param>
    /// <returns></returns>
    public DataSet GetDataset(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        // Binds the parameters, then fills a new DataSet through the factory's adapter, one table
        // per result set returned. The command is disposed once Fill has finished. GetTable reads
        // Tables[0], so it needs the statement to return at least one result set.
        try
        {
            DataSet ds = new DataSet();
            using (IDbCommand cmd = fc.GetCommand())
            {
                cmd.CommandText = sqlstring;
                cmd.Connection = dbcon;
                cmd.CommandType = cmdtype;
                if (l_dp != null)
                {
                    IDataParameter pr = null;
                    foreach (dsParams dp in l_dp)
                    {
                        pr = fc.GetParameter();
                        pr.ParameterName = dp.paramsname;
                        pr.Value = dp.paramsvalue == null ? DBNull.Value : dp.paramsvalue;
                        cmd.Parameters.Add(pr);
                    }
                }
                IDbDataAdapter idda = fc.GetAdapter();
                idda.SelectCommand = cmd;
                idda.Fill(ds);
            }
            return ds;
        }
        catch (Exception e)
        {
            throw new Exception("SQL : " + sqlstring + " | " + ExPrompt(e, sqlstring));
        }
    }

    /// <summary>
    /// 执行事务查询
    /// </summary>
    /// <param name="l_sql">执行语句队列</param>
    /// <param name="cmdtype">命令类型</param>
    /// <returns></returns>
    public bool TransRunQuery(ArrayList l_sql, CommandType cmdtype = CommandType.Text)
    {
        // Wraps each string as a parameterless TransParams with the row check turned off, so the
        // stored conflict message never fires from here. Every item must be a string, or the
        // foreach cast throws InvalidCastException. Errors go through ExPrompt, which can swap a
        // constraint message for a friendlier one.
        try
        {
            List<TransParams> l_tp = new List<TransParams>();
            foreach (string sql in l_sql)
            {
                l_tp.Add(new TransParams(sql, null, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
            }
            return TransRunQuery(l_tp, cmdtype);
        }
        catch (Exception e)
        {
            throw new Exception(ExPrompt(e));
        }
    }

    /// <summary>
    /// 执行事务查询
    /// </summary>
    /// <param name="l_sql">执行语句队列</param>
    /// <param name="cmdtype">命令类型</param>
    /// <returns></returns>
    public bool TransRunQuery(List<string> l_sql, CommandType cmdtype = CommandType.Text)
    {
        // Same wrapping as the ArrayList overload, for a typed list of statements.
        try
        {
            List<TransParams> l_tp = new List<TransParams>();
            foreach (string sql in l_sql)
            {
                l_tp.Add(new TransParams(sql, null, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
            }
            return TransRunQuery(l_tp, cmdtype);
        }
        catch (Exception e)
        {
            throw new Exception(ExPrompt(e));
        }
    }

    /// <summary>
    /// 取得数据读取器
    /// </summary>
    /// <param name="sqlstring">SQL语句</param>
    /// <returns></returns>
    public IDataReader FillReader(string sqlstring)
    {
        try
        {
            // The command is disposed when the using block ends, but the reader stays open on
            // dbcon and is also kept in the reader field, replacing any earlier one. Callers
            // should close it before running other commands on the connection, because SqlClient
            // allows only one open reader per connection unless MARS is enabled.
            using (IDbCommand cmd = fc.GetCommand())
            {
                cmd.CommandText = sqlstring;
                cmd.Connection = dbcon;
                reader = cmd.ExecuteReader();
            }
            return reader;
        }
        catch (Exception e)
        {
            throw new Exception("SQL : " + sqlstring + " | " + ExPrompt(e, sqlstring));
        }
    }

    /// <summary>
    /// 执行查询，无返回值
    /// </summary>
    /// <param name="sqlstring">SQL语句</param>
    /// <param name="l_dp">参数列表</param>
    /// <param name="cmdtype">命令类型</param>
    /// <returns></returns>
    public bool RunQuery(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        // Returns true whenever the statement executes; the affected-row count is ignored, and
        // failures throw instead of returning false.
        try
        {
            using (IDbCommand cmd = fc.GetCommand())
            {
                cmd.CommandText = sqlstring;
                cmd.Connection = dbcon;
                cmd.CommandType = cmdtype;
                if (l_dp != null)
                {
                    IDataParameter pr = null;
                    foreach (dsParams dp in l_dp)
                    {
                        pr = fc.GetParameter();
                        pr.ParameterName = dp.paramsname;
                        pr.Value = dp.paramsvalue == null ? DBNull.Value : dp.paramsvalue;
                        cmd.Parameters.Add(pr);
                    }
                }
                cmd.ExecuteNonQuery();
                return true;
            }
        }
        catch (Exception e)
        {
            throw new Exception("SQL : " + sqlstring + " | " + ExPrompt(e, sqlstring));
        }
    }

    /// <summary>
    /// 执行查询，返回首行首列值
    /// </summary>
    /// <param name="sqlstring">SQL语句</param>
    /// <param name="l_dp">参数列表</param>
    /// <param name="cmdtype">命令类型</param>
    /// <returns></returns>
    public string GetStringValue(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        try
        {
            using (IDbCommand cmd = fc.GetCommand())
            {
                cmd.CommandText = sqlstring;
                cmd.Connection = dbcon;
                cmd.CommandType = cmdtype;
                if (l_dp != null)
                {
                    IDataParameter pr = null;
                    foreach (dsParams dp in l_dp)
                    {
                        pr = fc.GetParameter();
                        pr.ParameterName = dp.paramsname;
                        pr.Value = dp.paramsvalue == null ? DBNull.Value : dp.paramsvalue;
                        cmd.Parameters.Add(pr);
                    }
                }
                object obj = cmd.ExecuteScalar();
                // ExecuteScalar returns null when there are no rows, which maps to "". A database
                // NULL comes back as DBNull, whose ToString is also "", so both cases look alike
                // to the caller.
                return Object.Equals(obj, null) ? "" : obj.ToString();
            }
        }
        catch (Exception e)
        {
            throw new Exception("SQL : " + sqlstring + " | " + ExPrompt(e, sqlstring));
        }
    }

    /// <summary>
    /// 解析语句来源
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public eDbtype ParseContype(String type)
    {
        // Exact, case-sensitive match against "SQL", "OLEDB" and "ODBC"; any other value throws,
        // which makes the constructor fail.
        if (type == "SQL")
        {
            return eDbtype.SQL;
        }
        else if (type == "OLEDB")
        {
            return eDbtype.OLEDB;
        }
        else if (type == "ODBC")
        {
            return eDbtype.ODBC;
        }
        else
        {
            throw new Exception("数据连接驱动类型不正确：" + type);
        }
    }

    /// <summary>
    /// Wraps the query to fetch at most one row on ORACLE or SQL, then clears the rows so only the
    /// column schema is returned. SQL Server requires derived tables to have an alias, hence
    /// TMPTABLE. Other dialects run the full query before it is cleared.
    /// </summary>
    public DataTable GetTableClone(string sqlstring)
    {
        if (Dbtype == "ORACLE")
            sqlstring = "select * from (" + sqlstring + ") where rownum = 1";
        else if (Dbtype == "SQL")
            sqlstring = "select top 1 * from (" + sqlstring + ") TMPTABLE";
        DataTable dt = GetTable(sqlstring);
        dt.Clear();
        return dt;
    }

    /// <summary>
    /// Builds a SQL literal from text. Null or empty input gives unquoted null. Whitespace-only
    /// input trims to "" and becomes ''. Text that DateTime.TryParse accepts becomes a dialect
    /// conversion of "yyyy-MM-dd HH:mm:ss", except on dialects without a branch, such as MYSQL,
    /// which fall through to a plain quoted string.
    /// </summary>
    public string parse(string data)
    {
        if (!String.IsNullOrEmpty(data))
        {
            data = data.Trim();
            // Values containing '.' or ',' skip date parsing, so numeric text such as "3.5" or
            // "1,000" is never turned into a date, even under cultures where TryParse would accept
            // it.
            if (data.IndexOf(".") < 0 && data.IndexOf(",") < 0)
            {
                DateTime d = DateTime.MinValue;
                if (DateTime.TryParse(data, out d))
                {
                    if (Dbtype == "ORACLE")
                    {
                        return "to_date('" + d.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
                    }
                    else if (Dbtype == "SQL")
                    {
                        // On SQL Server this yields a varchar of the formatted text, not a
                        // datetime value.
                        return "CONVERT(varchar(20),'" + d.ToString("yyyy-MM-dd HH:mm:ss") + "',20)";
                    }
                    else if (Dbtype == "H2")
                    {
                        return "PARSEDATETIME('" + d.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd HH:mm:ss')";
                    }
                }
            }
            // Single quotes are replaced with the typographic ’ instead of being doubled, so the
            // stored text differs from the input wherever it contained an apostrophe.
            return "'" + data.Replace("'", "’") + "'";
        }
        else
            return "null";
    }
    /// <summary>
    /// 转换字符串格式
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string parsetext(string data)
    {
        // On MYSQL, backslashes are doubled first, because MySQL treats backslash as an escape
        // character in string literals. Quotes become ’, so "it's" turns into 'it’s'. Null input
        // throws NullReferenceException.
        return "'" + (Dbtype == "MYSQL" ? data.Replace("\\", "\\\\") : data).Replace("'", "’") + "'";
    }

    /// <summary>
    /// Accepts only exactly ten characters with '-' at positions 4 and 7, and only if the value
    /// formatted back as yyyy-MM-dd reproduces the input exactly. Out-of-range parts make Convert
    /// throw, which gives false. Null input throws on Trim.
    /// </summary>
    public bool CheckDateString(string as_date)
    {
        as_date = as_date.Trim();
        if (as_date.Length != 10) return false;
        if (as_date.Substring(4, 1) != "-" || as_date.Substring(7, 1) != "-") return false;
        string sdt;
        try
        {
            DateTime dDate = Convert.ToDateTime(as_date);
            sdt = dDate.ToString("yyyy-MM-dd");
            if (sdt != as_date) return false;

        }
        catch
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Allows one leading minus sign, one dot anywhere and at least one digit. For example, "-.5"
    /// and "5." are true, while "-", "." and "1.2.3" are false. Char.IsNumber also accepts
    /// non-ASCII numeric characters such as fullwidth digits. Null input throws.
    /// </summary>
    public bool IsNum(string str)
    {
        str = str.Trim();
        int count = 0;
        int digits = 0;
        for (int i = 0; i < str.Length; i++)
        {
            if (i == 0 && str.Substring(i, 1) == "-")
            {
                continue;
            }
            else if (str.Substring(i, 1) == "." && count == 0)
            {
                count++;
                continue;
            }
            else if (!Char.IsNumber(str, i))
                return false;
            digits++;
        }
        return digits > 0;
    }

    /// <summary>
    /// 解析数值
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string parseNumber(string data)
    {
        // IsNum trims its own copy, so any surrounding spaces in data are kept in the returned
        // SQL. On SQL, integer text is cast, so "42" becomes cast(42 as int) while "3.5" is left
        // unchanged; on MYSQL, "+0" forces numeric context; other dialects return the text as is.
        bool a = IsNum(data);
        if (a)
        {
            if (Dbtype == "ORACLE")
            {
                return "to_number(" + data + ")";
            }
            else if (Dbtype == "SQL")
            {
                return data.IndexOf(".") < 0 ? "cast(" + data + " as int)" : data;
            }
            else if (Dbtype == "MYSQL")
            {
                return data + "+0";
            }
            else
                return data;
        }
        else
        {
            throw new Exception("输入有误，无法转化为一个有效的数值类型值");
        }
    }

    public string parseTime(string data)
    {
        // data is inserted unquoted, as an expression such as a column name, and any single quote
        // in it becomes ’. Unknown dialects get the trimmed text back unchanged. Null input throws
        // on Trim.
        data = data.Trim();
        if (!string.IsNullOrEmpty(data))
            data = data.Replace("'", "’");
        if (Dbtype == "ORACLE")
        {
            return "to_char(" + data + ",'hh24:mi:ss')";
        }
        else if (Dbtype == "SQL")
        {
            return "convert(varchar(8)," + data + ",24)";
        }
        else if (Dbtype == "H2")
        {
            return "FORMATDATETIME(" + data + ",'HH:mm:ss')";
        }
        else if (Dbtype == "MYSQL")
        {
            return "DATE_FORMAT(" + data + ",'%T')";
        }
        else
            return data;
    }

    /// <summary>
    /// 分页
    /// </summary>
    /// <param name="pageindex"></param>
    /// <param name="pagesize"></param>
    /// <param name="sqlstr"></param>
    /// <param name="idname"></param>
    /// <returns></returns>
    public string datapagerSql(int pageindex, int pagesize, string sqlstr, string idname)
    {   //需要关联两层，第2个rownum联接条件最大明细数
        //pageindex=1 第1页
        string returnvalue = sqlstr;
        // Pages are 1-based. With pageindex 3 and pagesize 20, ORACLE keeps rownum <= 60 and r >
        // 40, SQL keeps ROWNUM_tmp between 41 and 60 ordered by idname, and MYSQL uses LIMIT
        // 40,20, so all three return rows 41 to 60. Empty SQL, a non-positive index or size, SQL
        // without idname, or another dialect returns sqlstr unchanged. The ORACLE and SQL forms
        // add an extra row-number column to the result.
        if (!string.IsNullOrEmpty(sqlstr))
        {
            if (Dbtype == "ORACLE" && pageindex > 0 && pagesize > 0)
            {
                returnvalue = "select * from (select rownum r, ZZZZ.* from ("
                + sqlstr
                + ") ZZZZ where rownum <= " + (pageindex * pagesize)
                + ") zzz where zzz.r > " + ((pageindex - 1) * pagesize);
            }
            else if (Dbtype == "SQL" && pageindex > 0 && pagesize > 0 && !string.IsNullOrEmpty(idname))
            {
                returnvalue = "select TMPTABLE2.* from (select TMPTABLE1.*,ROW_NUMBER() OVER(ORDER BY TMPTABLE1." + idname + ") ROWNUM_tmp from ("
                    + sqlstr + ") TMPTABLE1) TMPTABLE2 where TMPTABLE2.ROWNUM_tmp between " + ((pageindex - 1) * pagesize + 1) + " and " + (pageindex * pagesize);
            }
            else if (Dbtype == "MYSQL" && pageindex > 0 && pagesize > 0)
            {
                returnvalue = "select * from (" + sqlstr + ") TMPTABLE LIMIT " + ((pageindex - 1) * pagesize) + "," + pagesize;
            }
        }
        return returnvalue;
    }

    /// <summary>
    /// Joins SQL expressions as given, without quoting: ORACLE with ||, SQL with +, and MYSQL as
    /// CONCAT(a,b,c). Any other dialect gives "".
    /// </summary>
    public string AppendStringInSql(string[] data)
    {
        StringBuilder sql = new StringBuilder();
        if (Dbtype != "MYSQL")
        {
            foreach (string s in data)
            {
                if (Dbtype == "ORACLE")
                {
                    sql.Append((sql.Length == 0 ? "" : " || ") + s);
                }
                else if (Dbtype == "SQL")
                {
                    sql.Append((sql.Length == 0 ? "" : " + ") + s);
                }
            }
        }
        else
        {
            sql.Append("CONCAT(");
            foreach (string s in data)
            {
                sql.Append(s + ",");
            }
            // "CONCAT(" is seven characters long, so the trailing comma is trimmed only when at
            // least one item was appended; an empty array yields "CONCAT()".
            if (sql.Length > 6)
                sql.Length -= 1;
            sql.Append(")");
        }
        return sql.ToString();
    }

    /// <summary>
    /// Returns the current-date expression for ORACLE or SQL and null for any other dialect, so
    /// callers must handle null.
    /// </summary>
    public string ParseGetdate()
    {
        if (Dbtype == "ORACLE")
        {
            return "sysdate";
        }
        else if (Dbtype == "SQL")
        {
            return "getdate()";
        }
        else
            return null;
    }

    public string MonthLastDay(DateTime month)
    {
        if (Dbtype == "ORACLE")
        {
            // month.ToString() uses the current culture and parse re-reads it with TryParse, so
            // the culture must parse its own format back; if it cannot, the value is passed to
            // last_day as a quoted string.
            return "(select to_char(last_day(" + parse(month.ToString()) + "), 'yyyy-mm-dd') from dual)";
        }
        else if (Dbtype == "SQL")
        {
            // DATEDIFF from base date 0 counts whole months, and adding that count plus one gives
            // the first day of the next month. Subtracting 3 ms lands on the last moment of the
            // month, which is then converted to a date. The month value is inserted through the
            // culture-dependent DateTime.ToString(), so SQL Server must be able to read that text.
            return "(select CONVERT(date,(Select dateadd(ms,-3,DATEADD(mm, DATEDIFF(m,0,'" + month + "')+1, 0))),111))";
        }
        else
            return null;
    }

    /// <summary>
    /// 解析数据库返回的错误消息
    /// </summary>
    /// <param name="ex"></param>
    /// <returns></returns>
    public string ExPrompt(Exception ex, string sql = null)
    {
        // The where check looks at the statement, not the error: with spaces removed, a lower-case
        // ",where" after the first character returns the syntax hint whatever the exception was.
        // Matches are case-sensitive, and a match at index 0 is ignored in every check.
        if (sql != null)
        {
            if (sql.Replace(" ", "").IndexOf(",where") > 0)
            {
                return "SQL语句中where前面出现逗号，请检查语法";
            }
        }
        if (ex.Message.IndexOf("XF_VIPGRADE_UK1") > 0)
        {
            return "该顺序号已存在或曾经使用并删除";
        }
        else if (ex.Message.IndexOf("违反唯一约束") > 0)
        {
            return "该编号已存在或曾经使用并删除";
        }
        else
            return ex.Message;
    }

    /// <summary>
    /// 检查licensekey
    /// </summary>
    /// <returns></returns>
    private bool DsLicense()
    {
        // Caches a successful check in the static lcobj for 12 hours. On the first call, or after
        // timeout, it reruns License_Key, and on success it replaces lcobj with ispass set, a
        // fresh timeout, and the day and count values that checklicense had stored. On failure it
        // returns false and lcobj keeps whatever it held.
        if (lcobj == null)
        {
            bool t = false;
            int d = 0;
            string m = string.Empty;
            int mall = 0;
            if (License_Key(t, ref d, ref m, ref mall))
            {
                lcobj = new DatetimeObj();
                lcobj.ispass = true;
                lcobj.timeout = DateTime.Now.AddHours(12);
                lcobj.lastday = d;
                lcobj.malls = mall;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (lcobj.timeout > DateTime.Now)
            {
                return true;
            }
            else
            {
                bool t = false;
                int d = 0;
                string m = string.Empty;
                int mall = 0;
                if (License_Key(t, ref d, ref m, ref mall))
                {
                    lcobj = new DatetimeObj();
                    lcobj.ispass = true;
                    lcobj.timeout = DateTime.Now.AddHours(12);
                    lcobj.lastday = d;
                    lcobj.malls = mall;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// After checklicense succeeds, days and malls read the lcobj it has just stored. trueOrFalse
    /// is passed by value, so only the local copy receives result.flag before it is returned. A
    /// missing LicenseKey setting throws and is rethrown with only its message.
    /// </summary>
    private bool License_Key(bool trueOrFalse, ref int day, ref string msg, ref int mall)
    {
        try
        {
            LicenseBase licbase = new LicenseBase();
            LicenseResult result = null;
            string licensestr = "";
            licensestr = System.Configuration.ConfigurationManager.AppSettings["LicenseKey"].ToString();
            result = checklicense(licensestr);
            trueOrFalse = result.flag; //审核是否通过
            day = days;   //离License的限期还有几天
            msg = result.msg;  //错误提示信息
            mall = malls;  //多点版限制数量
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
        return trueOrFalse;
    }

    /// <summary>
    /// The first 32 characters must equal the lower-case hex MD5 of the CPU id, '|' and the network
    /// MAC address, which ties the key to this machine. HashPasswordForStoringInConfigFile returns
    /// upper-case hex, hence ToLower. The remainder is AES-decrypted with LicenseBase's key and
    /// split on '|': field 0 is the expiry date and field 1 the count.
    /// </summary>
    private static LicenseResult checklicense(string licensestr)
    {
        LicenseResult result = new LicenseResult() { flag = true, msg = "" };
        try
        {
            //校验软硬件锁
            string enstr = licensestr.Substring(0, 32);
            HardInfoClass myclass = new HardInfoClass();
            string strcpuid = myclass.GetCpuID();
            string strnetmac = myclass.GetNetCardMAC();
            string strcryptostr = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strcpuid + "|" + strnetmac, "MD5").ToLower();
            if (enstr != strcryptostr)
            {
                result.flag = false;
                result.msg = "服务器注册信息不匹配";
                return result;
            }

            //解密获得到期时间和多点数量
            LicenseBase licbase = new LicenseBase();
            string[] ss = AESEncryption.AESDecrypt(licensestr.Substring(32), licbase.getkey()).Split('|');
            TimeSpan lasttime = Convert.ToDateTime(ss[0]) - DateTime.Now;
            // TimeSpan.Days truncates, so an expiry 1.9 days away gives 1, and anything under 24
            // hours gives 0 and fails as expired.
            int daterange = lasttime.Days;
            if (daterange > 0)
            {
                lcobj = new DatetimeObj();
                lcobj.lastday = daterange;
                lcobj.malls = Convert.ToInt32(ss[1]);
                return result;
            }
            else
            {
                result.flag = false;
                result.msg = "注册信息已过期，请联系供应商";
            }
        }
        catch (Exception exs)
        {
            result.flag = false;
            result.msg = exs.Message;
        }
        return result;

    }

    /// <summary>
    /// 是否付费
    /// </summary>
    public bool passFlag
    {
        // True only after DsLicense has succeeded; an lcobj created by checklicense alone keeps
        // ispass false.
        get
        {
            if (lcobj != null)
            {
                return lcobj.ispass;
            }
            return false;
        }
    }

    /// <summary>
    /// 剩余天数
    /// </summary>
    public int days
    {
        get
        {
            if (lcobj != null)
            {
                return lcobj.lastday;
            }
            return 0;
        }
    }

    /// <summary>
    /// Static counterpart of malls, readable without an instance; both read the same shared lcobj.
    /// </summary>
    public static int MallNum
    {
        get
        {
            if (lcobj != null)
            {
                return lcobj.malls;
            }
            return 0;
        }
    }
    /// <summary>
    /// 返回多点数
    /// </summary>
    public int malls
    {
        get
        {
            if (lcobj != null)
            {
                return lcobj.malls;
            }
            return 0;
        }
    }
}

/// <summary>
/// Maps eDbtype to the concrete SqlClient, OleDb or ODBC classes; DataAccess builds all its
/// connection, command, adapter and parameter objects through one instance, so they always match.
/// Every method throws for an enum value without a branch.
/// </summary>
public class DbFactory
{
    private eDbtype e_Dbtype;

    public DbFactory(eDbtype _Dbtype)
    {
        e_Dbtype = _Dbtype;
    }

    public IDbConnection GetConnection(String ConnectString)
    {
        if (e_Dbtype == eDbtype.SQL)
        {
            return new System.Data.SqlClient.SqlConnection(ConnectString);
        }
        else if (e_Dbtype == eDbtype.OLEDB)
        {
            return new System.Data.OleDb.OleDbConnection(ConnectString);
        }
        else if (e_Dbtype == eDbtype.ODBC)
        {
            return new System.Data.Odbc.OdbcConnection(ConnectString);
        }
        else
        {
            throw new Exception("创建数据库连接失败，类型：" + e_Dbtype);
        }
    }

    public IDbCommand GetCommand()
    {
        if (e_Dbtype == eDbtype.SQL)
        {
            return new System.Data.SqlClient.SqlCommand();
        }
        else if (e_Dbtype == eDbtype.OLEDB)
        {
            return new System.Data.OleDb.OleDbCommand();
        }
        else if (e_Dbtype == eDbtype.ODBC)
        {
            return new System.Data.Odbc.OdbcCommand();
        }
        else
        {
            throw new Exception("创建命令对象失败，类型：" + e_Dbtype);
        }
    }

    public IDbDataAdapter GetAdapter()
    {
        if (e_Dbtype == eDbtype.SQL)
        {
            return new System.Data.SqlClient.SqlDataAdapter();
        }
        else if (e_Dbtype == eDbtype.OLEDB)
        {
            return new System.Data.OleDb.OleDbDataAdapter();
        }
        else if (e_Dbtype == eDbtype.ODBC)
        {
            return new System.Data.Odbc.OdbcDataAdapter();
        }
        else
        {
            throw new Exception("创建查询缓冲器，类型：" + e_Dbtype);
        }
    }

    public IDbDataParameter GetParameter()
    {
        if (e_Dbtype == eDbtype.SQL)
        {
            return new System.Data.SqlClient.SqlParameter();
        }
        else if (e_Dbtype == eDbtype.OLEDB)
        {
            return new System.Data.OleDb.OleDbParameter();
        }
        else if (e_Dbtype == eDbtype.ODBC)
        {
            return new System.Data.Odbc.OdbcParameter();
        }
        else
        {
            throw new Exception("创建数据参数对象，类型：" + e_Dbtype);
        }
    }
}

/// <summary>
/// Name and value for one command parameter. The name is passed as is, so its form must suit the
/// provider, for example "@" names for SqlClient, while OleDb and ODBC bind by position. A null
/// value is sent as DBNull.
/// </summary>
public class dsParams
{
    public string paramsname = String.Empty;
    public object paramsvalue = null;

    public dsParams(string _paramsname, object _paramsvalue)
    {
        paramsname = _paramsname;
        paramsvalue = _paramsvalue;
    }
}

/// <summary>
/// 事务参数
/// </summary>
public class TransParams
{
    /// <summary>
    /// Thrown as the exception message when CheckEffectRow is set and the statement changes no
    /// rows.
    /// </summary>
    public string Errmsg;
    public string sql = String.Empty;
    public bool CheckEffectRow = false;
    /// <summary>
    /// The constructor overwrites this initializer with its argument, so l_dp may be null;
    /// TransRunQuery skips binding when it is.
    /// </summary>
    public List<dsParams> l_dp = new List<dsParams>();

    public TransParams(string _sql, List<dsParams> _l_dp, bool _CheckEffectRow = false, string errmsg = "数据已在其它操作员处编辑，请刷新数据后重试")
    {
        sql = _sql;
        l_dp = _l_dp;
        CheckEffectRow = _CheckEffectRow;
        Errmsg = errmsg;
    }
}

/// <summary>
/// 授权缓存信息
/// </summary>
public class DatetimeObj
{
    /// <summary>
    /// Set only by DsLicense after a successful check; passFlag reports it.
    /// </summary>
    public bool ispass;
    /// <summary>
    /// Moment the cached check expires; DsLicense sets it to now plus 12 hours, and MinValue counts
    /// as already expired.
    /// </summary>
    public DateTime timeout;
    /// <summary>
    /// Whole days left until the license expiry, as computed by checklicense.
    /// </summary>
    public int lastday;
    public int malls;

    public DatetimeObj()
    {
        ispass = false;
        timeout = DateTime.MinValue;
        lastday = 0;
        malls = 0;
    }
}
