/*
 * Holds one open database connection and sends queries, scalar reads, row-count commands and
 * transactional batches through it. The connection may be SQL Server, OLE DB or ODBC, and the
 * provider is chosen once in the constructor. Contype picks the provider branch in every method.
 * Dbtype is a separate setting that picks the SQL dialect in the text helpers (parse, parseTime,
 * datapagerSql, AppendStringInSql, ParseGetdate, MonthLastDay), so the two can differ. Callers
 * construct the object, which opens the connection at once, run any number of calls on that shared
 * connection, then call Dispose or DataAccessClose. Provider errors come back as a plain Exception
 * whose message carries the SQL text or the error source.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Collections;
using System.Configuration;
using System.Linq;

//==================================================================
// 说明：程序数据库通用访问类
// 数据库连接方式和数据库类型可以通过Config进行配置，更改
// 需要重新启动后生效（因为程序启动时将使用的类方式确认！）
//==================================================================

public class DataAccess : IDisposable
{
    //数据连接对象
    SqlConnection Sqlcon;
    /// <summary>
    /// Only the connection field that matches Contype is ever assigned; the other two stay null for
    /// the life of the object.
    /// </summary>
    OleDbConnection OleDbcon;
    OdbcConnection Odbccon;
    /// <summary>
    /// Values read from config are upper-cased, but a value passed as an argument is used exactly
    /// as given, so "sql" passed in would not match "SQL" and the constructor would throw.
    /// </summary>
    string Contype;
    /// <summary>
    /// The text helpers compare this with "ORACLE", "SQL" and "MYSQL"; any other value falls
    /// through to their generic or null-returning branches.
    /// </summary>
    string Dbtype;//数据库类型：ORACLE,SQL

    //定义委托调用属性
    public event TransProgress ProgressEvent;

    /// <summary>
    /// Kept for the lifetime of the object, though only the constructor reads it.
    /// </summary>
    private string ConnectString = "";
    //------------------------------------------------------------------------------------
    // 说明：类分配内存时初始化，类的构造函数
    //------------------------------------------------------------------------------------
    public DataAccess(string _Dbtype = null, string _Contype = null, string _ConnectString = null)
    {
        // Every failure here is rethrown as a plain Exception carrying only the original message.
        // That covers a missing app setting (ToUpper on a null setting) as well as a failed Open.
        try
        {
            // Only a null argument falls back to the app setting; any other argument, including an
            // empty string, is kept.
            Dbtype = _Dbtype == null ? ConfigurationSettings.AppSettings["DbType"].ToUpper() : _Dbtype;
            Contype = _Contype == null ? ConfigurationSettings.AppSettings["DbConnectionType"].ToUpper() : _Contype;
            ConnectString = _ConnectString == null ? ConfigurationSettings.AppSettings["DbConnectionString"] : _ConnectString;
            // Open runs inside the constructor, so an unreachable server makes construction fail.
            // Any Contype other than the three listed throws, which is why the later methods can
            // rely on one of their three branches matching.
            if (Contype == "SQL")
            {
                Sqlcon = new SqlConnection(ConnectString);
                Sqlcon.Open();
            }
            else if (Contype == "OLEDB")
            {
                OleDbcon = new OleDbConnection(ConnectString);
                OleDbcon.Open();
            }
            else if (Contype == "ODBC")
            {
                Odbccon = new OdbcConnection(ConnectString);
                Odbccon.Open();
            }
            else throw new Exception("没有此连接类型！");
        }
        catch (Exception ex)
        {
            // The caller sees only the message text; the original exception object is not
            // attached.
            throw new Exception(ex.Message);
        }
    }

    //------------------------------------------------------------------------------------
    // 说明：创建类时实现IDisposable接口
    //------------------------------------------------------------------------------------
    public void Dispose()
    {
        // Dispose and the finalizer both go through DataAccessClose, so closing logic lives in one
        // place.
        DataAccessClose();//释放资源
    }

    //------------------------------------------------------------------------------------
    // 说明：关闭类时释放资源
    //------------------------------------------------------------------------------------
    public void DataAccessClose()
    {
        // Branching on Contype means only the connection the constructor created is touched. If
        // the constructor threw before assigning it, the null check skips it, and a null Contype
        // matches no branch.
        if (Contype == "SQL")
        {
            if (Sqlcon != null)
            {
                // Close is skipped when the connection is already closed; Dispose still runs in
                // either case.
                if (Sqlcon.State != System.Data.ConnectionState.Closed)
                {
                    Sqlcon.Close();
                }
                Sqlcon.Dispose();
            }
        }
        else if (Contype == "OLEDB")
        {
            if (OleDbcon != null)
            {
                if (OleDbcon.State != System.Data.ConnectionState.Closed)
                {
                    OleDbcon.Close();
                }
                OleDbcon.Dispose();
            }
        }
        else if (Contype == "ODBC")
        {
            if (Odbccon != null)
            {
                if (Odbccon.State != System.Data.ConnectionState.Closed)
                {
                    Odbccon.Close();
                }
                Odbccon.Dispose();
            }
        }
    }

    //------------------------------------------------------------------------------------
    // 说明：释放所有的引用
    //------------------------------------------------------------------------------------
    ~DataAccess()
    {
        //释放类数据库资源
        DataAccessClose();
    }

    /// <summary>
    /// 说明：获得一个SQL查询结果的表对象
    /// 输入：sqlstring:SQL语句,IEnumerable:SQL的参数
    /// 返回：DataTable表对象
    /// </summary>
    /// <param name="sqlstring"></param>
    /// <returns></returns>
    public DataTable GetTable(string sqlstring,List<dsParams> l_dp=null, DataTable dt=null, CommandType cmdtype = CommandType.Text)
    {
        // A caller-supplied table lets results be added to an existing DataTable; Fill adds the
        // new rows to whatever it already holds.
        if (dt == null) 
            dt = new DataTable();
        // The final else returning null is only reached if Contype holds none of the three values,
        // which the constructor prevents.
        if(Contype=="SQL")
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon)) //创建命令对象
                {
                    cmd.CommandType = cmdtype;
                    // Parameters are bound by name with AddWithValue, so the provider infers each
                    // parameter type from its value.
                    if(l_dp!= null)
                        foreach(dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                    {
                        // The connection is already open, so Fill leaves it open afterwards
                        // instead of closing it.
                        sda.Fill(dt);   //将执行查询结果发送到表 DataTable中
                        return dt;      //返回表
                    }
                }
            }
            catch (Exception ex)
            {
                // The rethrown message carries the SQL text and the provider message, but not the
                // parameter values.
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "OLEDB")
        {
            try
            {
                using (OleDbCommand cmd = new OleDbCommand(sqlstring, OleDbcon)) //创建命令对象
                {
                    cmd.CommandType = cmdtype;
                    // OLE DB and ODBC bind parameters by position rather than name, so the order
                    // of l_dp must match the order of the placeholders in sqlstring.
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    using (OleDbDataAdapter sda = new OleDbDataAdapter(cmd))
                    {
                        sda.Fill(dt);   //将执行查询结果发送到表 DataTable中
                        return dt;      //返回表
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "ODBC")
        {
            try
            {
                using (OdbcCommand cmd = new OdbcCommand(sqlstring, Odbccon)) //创建命令对象
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    using (OdbcDataAdapter sda = new OdbcDataAdapter(cmd))
                    {
                        sda.Fill(dt);   //将执行查询结果发送到表 DataTable中
                        return dt;      //返回表
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else return null;
    }

    /// <summary>
    /// 说明：返回一个数据集对象
    /// </summary>
    /// <param name="sqlstring"></param>
    /// <returns></returns>
    public DataSet GetDataset(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        // Each result set returned by the command becomes its own table in the DataSet, in the
        // order the statements produce them.
        DataSet ds = new DataSet();
        if (Contype == "SQL")
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))//创建命令对象
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                    {
                        // A batch or procedure that returns no result set leaves ds with no tables
                        // rather than returning null.
                        sda.Fill(ds);   //将执行查询结果发送到表 DataTable中
                        return ds;      //返回DataSet
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "OLEDB")
        {
            try
            {
                using (OleDbCommand cmd = new OleDbCommand(sqlstring, OleDbcon))//创建命令对象
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    using (OleDbDataAdapter sda = new OleDbDataAdapter(cmd))
                    {
                        sda.Fill(ds);   //将执行查询结果发送到表 DataTable中
                        return ds;      //返回DataSet
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "ODBC")
        {
            try
            {
                using (OdbcCommand cmd = new OdbcCommand(sqlstring, Odbccon))//创建命令对象
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    using (OdbcDataAdapter sda = new OdbcDataAdapter(cmd))
                    {
                        sda.Fill(ds);   //将执行查询结果发送到表 DataTable中
                        return ds;      //返回DataSet
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else return null;
    }

    //------------------------------------------------------------------------------------
    // 说明：执行一组可做为事务执行的SQL的语句 
    //------------------------------------------------------------------------------------
    public bool TransRunQuery(ArrayList arr, CommandType cmdtype = CommandType.Text)
    {
        // Each element becomes a statement with no parameters, so this overload suits literal SQL
        // only. Every element must be a string, or the foreach cast fails.
        List<TransParams> l_tp = new List<TransParams>();
        foreach (string sqlstring in arr)
        {
            l_tp.Add(new TransParams(sqlstring, null));
        }
        // Both overloads share one transaction path, so progress reporting and rollback behave the
        // same for each.
        return TransRunQuery(l_tp, cmdtype);
    }
    public bool TransRunQuery(List<TransParams> l_tp, CommandType cmdtype = CommandType.Text)
    {
        if (Contype == "SQL")
        {
            // All statements run inside one transaction on the shared connection, so they either
            // all commit or none do.
            using (SqlTransaction trans = Sqlcon.BeginTransaction()) //事务
            {
                try
                {
                    // One command object is reused for every statement, with only its text and
                    // parameters swapped between them.
                    using (SqlCommand cmd = new SqlCommand()) //创建命令对象
                    {
                        cmd.Connection = Sqlcon;  //命令对象连接对象
                        cmd.Transaction = trans;  //指定事务
                        cmd.CommandType = cmdtype;

                        int cur = 0;   //初始化当前处理的记录数
                        foreach (TransParams tp in l_tp)
                        {
                            // Clearing first stops parameters from the previous statement leaking
                            // into the next one.
                            cmd.Parameters.Clear();
                            if (tp.l_dp != null)
                                foreach (dsParams param in tp.l_dp)
                                    cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                            cmd.CommandText = tp.sql;  //查询语句
                            cmd.ExecuteNonQuery();     //执行
                            cur++;  //记录
                            // Progress fires every 5000 statements and once more after the loop.
                            // With 12000 statements the callbacks are (5000,12000), (10000,12000)
                            // and (12000,12000). With exactly 10000, the value 10000 is reported
                            // twice. An empty list gives a single (0,0) callback, then an empty
                            // commit and true.
                            if (cur % 5000 == 0)   //是否有进度条
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(cur, l_tp.Count);  //计算并显示进度
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(cur, l_tp.Count);  //计算并显示进度
                        }
                        // The commit is reached only after every statement, and every progress
                        // callback, has succeeded. This method therefore returns true or throws;
                        // it never returns false for a recognised Contype.
                        trans.Commit();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    //这种状态 的写法处理问题，解决数据库提前断开的情况
                    if (trans.Connection.State == System.Data.ConnectionState.Open)
                    {
                        // Rollback is attempted only while the connection is still open. An
                        // exception thrown by a ProgressEvent handler also lands here and undoes
                        // the whole batch.
                        trans.Rollback();
                    }
                    // This message uses ex.Source rather than the SQL text, so the failing
                    // statement is not named.
                    throw new Exception("SQL : " + ex.Source + " | " + ex.Message);
                }
            }
        }
        else if (Contype == "OLEDB")
        {
            using (OleDbTransaction trans = OleDbcon.BeginTransaction())  //事务
            {
                try
                {
                    using (OleDbCommand cmd = new OleDbCommand()) //创建命令对象
                    {
                        cmd.Connection = OleDbcon;  //命令对象连接对象
                        cmd.Transaction = trans;  //指定事务
                        cmd.CommandType = cmdtype;

                        int cur = 0;   //初始化当前处理的记录数
                        foreach (TransParams tp in l_tp)
                        {
                            cmd.Parameters.Clear();
                            if (tp.l_dp != null)
                                foreach (dsParams param in tp.l_dp)
                                    cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                            cmd.CommandText = tp.sql;  //查询语句
                            cmd.ExecuteNonQuery();     //执行
                            cur++;  //记录
                            if (cur % 5000 == 0)   //是否有进度条
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(cur, l_tp.Count);  //计算并显示进度
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(cur, l_tp.Count);  //计算并显示进度
                        }
                        trans.Commit();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    //这种状态 的写法处理问题，解决数据库提前断开的情况
                    if (trans.Connection.State == System.Data.ConnectionState.Open)
                    {
                        trans.Rollback();
                    }
                    throw new Exception("SQL : " + ex.Source + " | " + ex.Message);
                }
            }
        }
        else if (Contype == "ODBC")
        {
            using (OdbcTransaction trans = Odbccon.BeginTransaction())  //事务
            {
                try
                {
                    using (OdbcCommand cmd = new OdbcCommand()) //创建命令对象
                    {
                        cmd.Connection = Odbccon;  //命令对象连接对象
                        cmd.Transaction = trans;  //指定事务
                        cmd.CommandType = cmdtype;

                        int cur = 0;   //初始化当前处理的记录数
                        foreach (TransParams tp in l_tp)
                        {
                            cmd.Parameters.Clear();
                            if (tp.l_dp != null)
                                foreach (dsParams param in tp.l_dp)
                                    cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                            cmd.CommandText = tp.sql;  //查询语句
                            cmd.ExecuteNonQuery();     //执行
                            cur++;  //记录
                            if (cur % 5000 == 0)   //是否有进度条
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(cur, l_tp.Count);  //计算并显示进度
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(cur, l_tp.Count);  //计算并显示进度
                        }
                        trans.Commit();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    //这种状态 的写法处理问题，解决数据库提前断开的情况
                    if (trans.Connection.State == System.Data.ConnectionState.Open)
                    {
                        trans.Rollback();
                    }
                    throw new Exception("SQL : " + ex.Source + " | " + ex.Message);
                }
            }
        }
        else return false;
    }

    //------------------------------------------------------------------------------------
    // 说明：执行一个SQL语句，返回成功或失败
    //------------------------------------------------------------------------------------
    public bool RunQuery(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        // The command joins no transaction; on SQL Server it autocommits at once.
        if (Contype == "SQL")
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    int irow = cmd.ExecuteNonQuery();
                    // The result is true only when ExecuteNonQuery reports at least one affected
                    // row. An UPDATE that matches nothing returns false. Statements for which the
                    // provider reports -1, such as DDL, also return false even though they
                    // succeeded.
                    if (irow > 0)
                    {
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "OLEDB")
        {
            try
            {
                using (OleDbCommand cmd = new OleDbCommand(sqlstring, OleDbcon))
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    int irow = cmd.ExecuteNonQuery();
                    if (irow > 0)
                    {
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "ODBC")
        {
            try
            {
                using (OdbcCommand cmd = new OdbcCommand(sqlstring, Odbccon))
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    cmd.CommandText = sqlstring;
                    int irow = cmd.ExecuteNonQuery();
                    if (irow > 0)
                    {
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else return false;
    }

    //------------------------------------------------------------------------------------
    // 说明：执行一个SQL语句，返回该查询的结果（即结果集中第一行第一列的值）        
    //------------------------------------------------------------------------------------
    public string GetStringValue(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        // Only the first column of the first row is read; any other rows or columns are ignored.
        if (Contype == "SQL")
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    object obj = cmd.ExecuteScalar();
                    // ExecuteScalar gives null when there are no rows and DBNull.Value when that
                    // cell is NULL. Both end up as an empty string: null through this branch,
                    // DBNull through ToString.
                    if (object.Equals(obj, null))
                    {
                        return "";
                    }
                    return obj.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "OLEDB")
        {
            try
            {
                using (OleDbCommand cmd = new OleDbCommand(sqlstring, OleDbcon))
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    object obj = cmd.ExecuteScalar();
                    if (object.Equals(obj, null))
                    {
                        return "";
                    }
                    return obj.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else if (Contype == "ODBC")
        {
            try
            {
                using (OdbcCommand cmd = new OdbcCommand(sqlstring, Odbccon))
                {
                    cmd.CommandType = cmdtype;
                    if (l_dp != null)
                        foreach (dsParams param in l_dp)
                            cmd.Parameters.AddWithValue(param.paramsname, param.paramsvalue);
                    object obj = cmd.ExecuteScalar();
                    if (object.Equals(obj, null))
                    {
                        return "";
                    }
                    return obj.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        else return "";
    }

    /// <summary>
    /// This wraps text as a quoted SQL literal. For MYSQL, backslashes are doubled before quoting.
    /// Every ASCII apostrophe is replaced with the typographic right single quotation mark (’), so
    /// O'Neil is stored as O’Neil rather than escaped. A null data throws.
    /// </summary>
    public string parsetext(string data)
    {
        //数据库字符串类型的数据处理
        return "'" + (Dbtype == "MYSQL" ? data.Replace("\\", "\\\\") : data).Replace("'", "’") + "'";
    }
    /// <summary>
    /// 说明：根据数据库的类型处理Sql语句中的字段
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string parse(string data)//只能处理日期
    {
        // A null or empty value becomes the empty literal ''. Everything else is trimmed first.
        if (!string.IsNullOrEmpty(data))
        {
            data = data.Trim();
            if (Dbtype == "ORACLE")
            {
                try
                {
                    // Convert.ToDateTime parses with the current culture, so whether a string
                    // counts as a date depends on the machine's locale. Text that does not parse
                    // drops to the quoted-string path in the catch.
                    DateTime dt = Convert.ToDateTime(data);
                    // The date is re-emitted in a fixed yyyy-MM-dd HH:mm:ss layout, with a
                    // matching Oracle mask, so Oracle does not depend on its session date format.
                    return "to_date('" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
                }
                catch
                {
                    return "'" + data.Replace("'", "’") + "'";
                }
            }
            else if (Dbtype == "SQL")
            {
                try
                {
                    DateTime dt = Convert.ToDateTime(data);
                    // Style 20 is the ODBC canonical yyyy-mm-dd hh:mi:ss form. Because the target
                    // is varchar, the SQL expression yields a string, not a datetime.
                    return "CONVERT(varchar(20),'" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "',20)";
                }
                catch
                {
                    return "'" + data.Replace("'", "’") + "'";
                }
            }
            else
                return "'" + data.Replace("'", "’") + "'";
        }
        else return "''";
    }
    /// <summary>
    /// 验证时间字符串是否正确
    /// </summary>
    /// <param name="as_date"></param>
    /// <returns></returns>
    public bool CheckDateString(string as_date)
    {
        // A null as_date throws here rather than returning false.
        as_date = as_date.Trim();
        if (as_date.Length != 10)
            return false;
        // The checks require exactly ten characters with dashes at positions 4 and 7, in a
        // yyyy-MM-dd layout.
        if (as_date.Substring(4, 1) != "-" || as_date.Substring(7, 1) != "-")
            return false;
        try
        {
            // A round trip through DateTime rejects impossible days, such as the thirtieth of the
            // second month, which fail to parse. It also rejects any string that reformats to
            // different text.
            if (Convert.ToDateTime(as_date).ToString("yyyy-MM-dd") != as_date)
                return false;
        }
        catch
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 字符串是不是数字情况
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public bool IsNum(string str)
    {
        // A null str throws here.
        str = str.Trim();
        int decimal2 = 0;
        int digits = 0;
        for (int i = 0; i < str.Length; i++)
        {
            // A minus sign is accepted only as the first character after trimming, so "1-" fails.
            if (i == 0)//第一位
            {
                if (str.Substring(i, 1) == "-")
                {
                    continue;
                }
            }
            // Only the first dot is skipped; a second dot reaches IsNumber and fails, so "1.2.3"
            // returns false.
            if (str.Substring(i, 1) == "." && decimal2 == 0)
            {
                decimal2++;
                continue;
            }
            // char.IsNumber accepts any Unicode numeric character, not only ASCII 0-9, and a
            // leading + is rejected.
            if (!char.IsNumber(str, i))
                return false;
            digits++;
        }


        // At least one digit is required, so "", "-", "." and "-." return false, while "-1.5" and
        // ".5" return true.
        return digits > 0;
    }
    /// <summary>
    /// 处理时间格式
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string parseTime(string data)
    {
        // data is a column or expression, not a value, so it is embedded unquoted. Trim runs
        // before the empty check, so data must not be null.
        data = data.Trim();
        if (!string.IsNullOrEmpty(data)) data = data.Replace("'", "’");
        if (Dbtype == "ORACLE")
        {
            // Oracle's hh24:mi:ss mask gives 24-hour HH:MM:SS text.
            return "to_char(" + data + ",'hh24:mi:ss')";
        }
        else if (Dbtype == "SQL")
        {
            // Style 24 gives hh:mi:ss; varchar(8) fits exactly those eight characters.
            return "convert(varchar(8)," + data + ",24)";
        }
        else if (Dbtype == "MYSQL")
        {
            // In MySQL, %T is the 24-hour HH:MM:SS time.
            return "DATE_FORMAT(" + data + ",'%T')";
        }
        else return data;
    }

    /// <summary>
    /// 分页方法
    /// </summary>
    /// <param name="pageindex">当前页码</param>
    /// <param name="pagesize">每页大小</param>
    /// <param name="sqlstr"></param>
    /// <param name="idname">order by 字段</param>
    /// <returns></returns>
    public string datapagerSql(int pageindex, int pagesize, string sqlstr, string idname)
    {
        string retstr = "";
        if (string.IsNullOrEmpty(sqlstr))
        {
            // A null or empty query is returned as it is.
            return sqlstr;
        }
        // pageindex is 1-based. For pageindex 3 and pagesize 20, the inner query keeps rownum up
        // to 60 and the outer one keeps r above 40, giving rows 41 to 60. The extra column r
        // appears in the result.
        if (Dbtype == "ORACLE" && pageindex > 0 && pagesize > 0)
        {
            return retstr = "select * from (select rownum r, ZZZZ.* from (" + sqlstr + ") ZZZZ where rownum <= " + (pageindex * pagesize).ToString()
              + ") zzz where zzz.r > " + ((pageindex - 1) * pagesize).ToString() + "";
        }
        else if (Dbtype == "SQL" && pageindex > 0 && pagesize > 0 && !string.IsNullOrEmpty(idname))
        {
            // This branch needs idname to build ROW_NUMBER ordering. With pageindex 3 and pagesize
            // 20 it keeps ROWNUM_tmp between 41 and 60. The alias names must not clash with
            // columns in sqlstr.
            return retstr = "select TMPTABLE2.* from (select TMPTABLE1.*,ROW_NUMBER() OVER(ORDER BY TMPTABLE1." + idname + ") ROWNUM_tmp from (" + sqlstr +
                ") TMPTABLE1) TMPTABLE2 where TMPTABLE2.ROWNUM_tmp between " + ((pageindex - 1) * pagesize + 1).ToString() + " and " + (pageindex * pagesize).ToString();
        }
        else if (Dbtype == "MYSQL" && pageindex > 0 && pagesize > 0)
        {
            // LIMIT takes offset then count, so pageindex 3 and pagesize 20 gives LIMIT 40,20.
            return retstr = "select * from (" + sqlstr + ") ZZZZ LIMIT " + ((pageindex - 1) * pagesize).ToString() + "," + pagesize.ToString() + "";
        }
        else return sqlstr;
    }
    /// <summary>
    /// This builds one SQL string-concatenation expression from raw items, which are inserted
    /// unquoted, so callers pass column names or already-quoted literals.
    /// </summary>
    public string AppendStringInSql(string[] data)
    {
        StringBuilder sbuilder = new StringBuilder();
        if (Dbtype == "MYSQL")
        {
            sbuilder.Append("CONCAT(");
            foreach (string s in data)
            {
                sbuilder.Append(s + ",");
            }
            // For a non-empty array, this drops the comma after the last item before the closing
            // bracket.
            if (sbuilder.Length > 6)
                sbuilder.Length = sbuilder.Length - 1;
            sbuilder.Append(")");
        }
        else
            foreach (string s in data)
            {
                // Oracle joins items with ||, and SQL Server with +. For any other Dbtype nothing
                // is appended, so the result is an empty string.
                if (Dbtype == "ORACLE")
                {
                    sbuilder.Append((sbuilder.Length == 0 ? "" : " || ") + s);
                }
                else if (Dbtype == "SQL")
                {
                    sbuilder.Append((sbuilder.Length == 0 ? "" : " + ") + s);
                }
            }
        return sbuilder.ToString();
    }
    /// <summary>
    /// This returns the dialect's current-time expression. MYSQL and other types get null, so
    /// callers must handle a missing expression.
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
        else return null;
    }
    /// <summary>
    /// 计算上月日期
    /// </summary>
    /// <param name="month"></param>
    /// <returns></returns>
    public string MonthLastDay(DateTime month)
    {
        // Despite its summary, this returns a subquery for the last day of the month that contains
        // the given date, as yyyy-mm-dd text on Oracle.
        if (Dbtype == "ORACLE")
        {
            // The literal is written in a dd-MM月-yy pattern with no explicit mask, so Oracle
            // parses it by its session date format.
            return "(select to_char(last_day('" + month.ToString("dd-MM月-yy") + "'), 'yyyy-mm-dd') from dual)";
        }
        else if (Dbtype == "SQL")
        {
            // The date is embedded through DateTime's default, culture-dependent ToString.
            // DATEDIFF from day 0 plus one month gives the first day of the next month, and
            // subtracting 3 ms lands on this month's last moment before the cast to date.
            return "(select CONVERT(date,(Select dateadd(ms,-3,DATEADD(mm, DATEDIFF(m,0,'" + month + "')+1, 0))),111))";
        }
        else return null;
    }

    /// <summary>
    /// current is the number of statements run so far in TransRunQuery, and max is the total in the
    /// batch.
    /// </summary>
    public delegate void TransProgress(int current, int max);
}   
