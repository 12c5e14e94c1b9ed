/*
 * Provides one database gateway, DataAccess, which opens a single SQL Server, OLE DB or ODBC
 * connection when it is built and runs every query on that connection until Dispose,
 * DataAccessClose or the finalizer closes it. Two settings drive it. Contype picks which ADO.NET
 * provider, and so which connection field, each query method uses. Dbtype picks the SQL dialect
 * that the string helpers (parse, parseTime, datapagerSql, AppendStringInSql, ParseGetdate,
 * MonthLastDay) produce. Query methods take parameters as dsParams lists, and TransRunQuery runs
 * TransParams pairs of statement and parameters in one transaction while raising ProgressEvent.
 * Failures are rethrown as plain Exceptions whose text comes partly from ExPrompt.
 */
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text;
using System.Configuration;
using System.Reflection.Emit;


/// <summary>
/// Each instance holds an open connection from construction onward, so create it in a using block
/// or call Dispose to release the connection.
/// </summary>
public class DataAccess : IDisposable
{
    /// <summary>
    /// Only the connection field that matches Contype is ever assigned; the other two stay null for
    /// the object's whole life.
    /// </summary>
    private SqlConnection Sqlcon;
    private OleDbConnection OleDbcon;
    private OdbcConnection Odbccon;
    private string ConnectString = ""; //指定连接字符串
        //你可以从配置文件里读取，也可以用Access数据库文件的绝对或相对地址；
        //Data Source: SQLSERVER时是指服务器名，ACCESS时是指文件名、ORACEL时是指服务器名
        /*
         * 连接sql用SQL,连接access用OLEDB,ORACLE用ODBC
         * 
         * 数据库连接字符串举例：
            SQL:                Data Source=localhost;Initial Catalog=northwind;
            ACCESS:             Provider=Microsoft.Jet.OLEDB.4.0;Data Source=..\LicenseInfo.MDB;
            mysql:              server=ip地址;Database=数据库名称;username=数据库用户名;password=数据库密码
        */

    private string Contype;//数据库类型,SQL=sqlserver,OLEDB=ACCESS
    /// <summary>
    /// The SQL-building helpers compare this case-sensitively to "ORACLE", "SQL" and "MYSQL". It
    /// has no effect on which provider or connection is used.
    /// </summary>
    private string Dbtype;//数据库名称，默认数据库类型,可以改成 ORACLE,MYSQL

    #region  进度条事件
    /// <summary>
    /// Receives the number of statements executed so far and the total number of statements in the
    /// batch.
    /// </summary>
    public delegate void TransProgress(int current, int max);
    /// <summary>
    /// Raised only by TransRunQuery(List&lt;TransParams&gt;): once after every 5000 statements and
    /// once more after the last statement.
    /// </summary>
    public event TransProgress ProgressEvent; //进度方法
    #endregion

    /// <summary>
    /// 连接数据库
    /// </summary>
    /// <param name="_Dbtype">默认数据库类型</param>
    /// <param name="_Contype">数据库连接类型</param>
    /// <param name="_ConnectString">数据库连接</param>
    public DataAccess(string _Dbtype = null, string _Contype = null, string _ConnectString = null)
    {
        // Null arguments fall back to the appSettings keys DbType, DbConnectionType and
        // DbConnectionString. Config values for the two types are upper-cased, but passed
        // arguments are used exactly as given, so a passed "sql" matches no provider and throws. A
        // missing config key makes ToUpper fail on null, and the catch below rewraps that error.
        try
        {
            Dbtype = _Dbtype == null ? ConfigurationManager.AppSettings["DbType"].ToUpper() : _Dbtype; 
            Contype = _Contype == null ? ConfigurationManager.AppSettings["DbConnectionType"].ToUpper() : _Contype; 
            ConnectString = _ConnectString == null ? ConfigurationManager.AppSettings["DbConnectionString"] : _ConnectString; 

            // The connection is opened here and stays open for the object's life. Every query
            // method relies on it being open and never opens it again.
            if (Contype == "SQL")
            {
                this.Sqlcon = new SqlConnection(ConnectString);
                Sqlcon.Open();
            }
            else if (Contype == "OLEDB")
            {
                this.OleDbcon = new OleDbConnection(ConnectString);
                OleDbcon.Open();
            }
            else if (Contype == "ODBC")
            {
                this.Odbccon = new OdbcConnection(ConnectString);
                Odbccon.Open();
            }
            else
            {
                throw new Exception("没有此连接类型！");
            }
        }
        catch (System.Exception e)
        {
            // Rethrows as a plain Exception that carries only the message, so callers cannot catch
            // provider-specific types such as SqlException from the constructor.
            throw new Exception(e.Message);
        }
    }

    public void Dispose()
    {
        DataAccessClose();
    }

    /// <summary>
    /// 关闭数据库
    /// </summary>
    public void DataAccessClose()
    {
        // Acts only on the connection selected by Contype: it closes the connection if it is not
        // already closed, then disposes it.
        if (Contype == "SQL")
        {
            if (Sqlcon != null)
            {
                if (Sqlcon.State != ConnectionState.Closed)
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
                if (OleDbcon.State != ConnectionState.Closed)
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
                if (Odbccon.State != ConnectionState.Closed)
                {
                    Odbccon.Close();
                }
                Odbccon.Dispose();
            }
        }
    }
    /// <summary>
    /// 析构方法，关闭连接
    /// </summary>
    ~DataAccess()
    {
        DataAccessClose();
    }

    #region 表读取方法

    /// <summary>
    /// 执行一条SELECT [转为DataTable]
    /// </summary>
    /// <param name="sqlstring">查询语句</param>
    /// <param name="l_dp">列表格式datasql参数[List<dsParams> l_per = new List<dsParams>()]</param>
    /// <param name="dt">
    /// 要填的表：
    /// 1)空:生成一个新表; 
    /// 2)有数据的表：查询内容追加到表;
    /// </param>
    /// <returns>DataTable 返回的数据表</returns>
    public DataTable GetTable(string sqlstring, List<dsParams> l_dp = null, DataTable dt = null, CommandType cmdtype = CommandType.Text)
    {
        try
        {
            // Fill appends rows to dt. Passing a table that already holds data therefore
            // accumulates results, while a null dt gets a fresh table. The same table object is
            // returned.
            if (dt == null)
            {
                dt = new DataTable();
            }
            if (Contype == "SQL")
            {

                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            // Each dsParams is bound by name, and its database type is inferred
                            // from the value. SQL Server matches each one to the @name placeholder
                            // in sqlstring.
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    using (SqlDataAdapter sdda = new SqlDataAdapter(cmd))
                    {
                        // Sqlcon is already open, so Fill uses it as found and leaves it open
                        // afterwards.
                        sdda.Fill(dt);
                        return dt;
                    }
                }

            }
            else if (Contype == "OLEDB")
            {
                using (var cmd = new OleDbCommand(sqlstring, OleDbcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            // OLE DB binds parameters by position, so the list order must match
                            // the order of the ? markers in sqlstring; the names play no part in
                            // matching.
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    using (OleDbDataAdapter oda = new OleDbDataAdapter(cmd))
                    {
                        oda.Fill(dt);
                        return dt;
                    }
                }
            }
            else if (Contype == "ODBC")
            {
                using (var cmd = new OdbcCommand(sqlstring, Odbccon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            // ODBC also binds by position to ? markers, so the list order must
                            // follow the statement and not the names.
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }
                    using (OdbcDataAdapter oda = new OdbcDataAdapter(cmd))
                    {
                        oda.Fill(dt);
                        return dt;
                    }
                }
            }
            // Reached only when Contype names none of the three providers.
            return null;
        }
        catch (Exception ex)
        {
            // The message joins the raw SQL text and ExPrompt's reading of the error, in the form
            // "SQL : <statement> | <explanation>".
            throw new System.Exception("SQL : " + sqlstring + " | " + ExPrompt(ex, sqlstring));
        }
    }
    #endregion

    #region 数据集读取方法
    /// <summary>
    /// 执行一条SELECT，读取到数据集
    /// </summary>
    /// <param name="sqlstring">查询语句</param>
    /// <param name="l_dp">列表格式datasql参数[List<dsParams> l_per = new List<dsParams>()]</param>
    /// <param name="cmdtype">sqlstring类型（默认为执行语句Text）</param>
    /// <returns></returns>
    public DataSet GetDataset(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        try
        {
            // Fill adds one DataTable per result set. A batch or procedure that returns two
            // SELECTs therefore yields Tables[0] and Tables[1].
            DataSet ds = new DataSet();
            if (Contype == "SQL")
            {
                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    using (SqlDataAdapter sdda = new SqlDataAdapter(cmd))
                    {
                        sdda.Fill(ds);
                        return ds;
                    }
                }
            }
            // These are separate if statements rather than else-if, but every branch returns, so
            // at most one branch runs.
            if (Contype == "OLEDB")
            {

                using (var cmd = new OleDbCommand(sqlstring, OleDbcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的trxsqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    using (OleDbDataAdapter oda = new OleDbDataAdapter(cmd))
                    {
                        oda.Fill(ds);
                        return ds;
                    }
                }

            }
            if (Contype == "ODBC")
            {
                using (var cmd = new OdbcCommand(sqlstring, Odbccon))
                {
                    cmd.CommandType = cmdtype;//代表执行的sqlstring是一个存储过程，默认为text

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    using (OdbcDataAdapter oda = new OdbcDataAdapter(cmd))
                    {
                        oda.Fill(ds);
                        return ds;
                    }

                }
            }
            return null;
        }
        catch (System.Exception ex)
        {
            throw new Exception("SQL : " + sqlstring + " | " + ExPrompt(ex,sqlstring));
        }
    }
    #endregion

    #region 执行sqlstring语句不返回数据

    #region ArrayList执行多条sqlstring plus
    /// <summary>
    /// 执行一组SQL查询并返回成功与否
    /// </summary>
    /// <param name="arr">Sql语句集合</param>
    /// <returns>true 成功；false 失败</returns>
    public bool TransRunQuery(ArrayList arr, CommandType cmdtype = CommandType.Text)
    {
        try
        {
            //赋延迟初始值,不会为null
            List<TransParams> l_tp = new List<TransParams>();
            // Every element must be a string. Any other element makes the foreach cast throw, and
            // the catch below rewraps that error.
            foreach (string str in arr)
            {
                //一行数组带一个空参数dsParams，实际不带参数
                l_tp.Add(new TransParams(str, null));
            }
            // Delegates to the list overload, so these statements also run inside one transaction
            // with ProgressEvent reporting, and none of them carries parameters.
            return TransRunQuery(l_tp, cmdtype);
        }
        catch (System.Exception ex)
        {
            // ExPrompt gets no SQL here, so its comma-before-where check is skipped and only the
            // message check applies.
            throw new Exception(ExPrompt(ex));
        }
    }
    #endregion

    #region 事务List<TransParams>执行sqlstring
    /// <summary>
    /// 事务执行无数据返回
    /// </summary>
    /// <param name="l_tp">范型列表，tp对象包含 语句+语句列表参数</param>
    /// <returns>true/fail</returns>
    public bool TransRunQuery(List<TransParams> l_tp, CommandType cmdtype = CommandType.Text)
    {
        if (Contype == "SQL")
        {
            // BeginTransaction sits outside the try. A failure to start the transaction therefore
            // propagates as the provider's own exception, with no rollback and no rewrapping.
            using (var tran = Sqlcon.BeginTransaction())
            {
                try
                {
                    // One command object is reused for every statement. Clearing its parameters
                    // before each statement keeps values from the previous statement from carrying
                    // over.
                    using (var cmd = new SqlCommand())
                    {
                        cmd.Connection = Sqlcon;
                        cmd.Transaction = tran;
                        cmd.CommandType = cmdtype; //代表执行的trxsqlstring是一个存储过程, 

                        //添加参数
                        int _progress = 0;
                        foreach (TransParams tp in l_tp)
                        {
                            cmd.Parameters.Clear();
                            if (tp.l_dp != null)
                            {
                                foreach (dsParams dp in tp.l_dp)
                                {
                                    cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                                }
                            }  

                            cmd.CommandText = tp.sql;
                            cmd.ExecuteNonQuery();

                            _progress++;
                            // With 12,000 statements the event reports 5000, then 10000, and the
                            // call after the loop reports 12000. An empty list reports (0, 0),
                            // commits an empty transaction and returns true.
                            if (_progress % 5000 == 0)
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(_progress, l_tp.Count);//进度方法
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(_progress, l_tp.Count);//进度方法
                        }
                        // Commit is reached only when every statement has succeeded; the first
                        // failure jumps to the catch before this line.
                        tran.Commit();
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure in any statement undoes all earlier statements in the batch. The
                    // new exception text carries the exception's Source and Message but not the
                    // SQL text.
                    if (tran.Connection.State == ConnectionState.Open) tran.Rollback();
                    throw new Exception("SQL : " + ex.Source + " | " + ex.Message);
                }
            }
        }
        else if (Contype == "OLEDB")
        {
            // Follows the SQL Server branch step for step, using the OLE DB connection,
            // transaction and command types.
            using (var tran = OleDbcon.BeginTransaction())
            {
                try
                {
                    using (var cmd = new OleDbCommand())
                    {
                        cmd.Connection = OleDbcon;
                        cmd.Transaction = tran;
                        cmd.CommandType = cmdtype; //代表执行的trxsqlstring是一个存储过程, 

                        //添加参数
                        int _progress = 0;
                        foreach (TransParams tp in l_tp)
                        {
                            cmd.Parameters.Clear();
                            if (tp.l_dp != null)
                            {
                                foreach (dsParams dp in tp.l_dp)
                                {
                                    cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                                }
                            }
                            cmd.CommandText = tp.sql;
                            cmd.ExecuteNonQuery();

                            _progress++;
                            if (_progress % 5000 == 0)
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(_progress, l_tp.Count);//进度方法
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(_progress, l_tp.Count);//进度方法
                        }
                        tran.Commit();
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    if (tran.Connection.State == ConnectionState.Open) tran.Rollback();
                    throw new Exception("SQL : " + ex.Source + " | " + ex.Message);
                }
            }
        }
        else if (Contype == "ODBC")
        {
            // Follows the SQL Server branch step for step, using the ODBC connection, transaction
            // and command types.
            using (var tran = Odbccon.BeginTransaction())
            {
                try
                {
                    using (var cmd = new OdbcCommand())
                    {
                        cmd.Connection = Odbccon;
                        cmd.Transaction = tran;
                        cmd.CommandType = cmdtype; //代表执行的trxsqlstring是一个存储过程, 

                        //添加参数
                        int _progress = 0;
                        foreach (TransParams tp in l_tp)
                        {
                            cmd.Parameters.Clear();
                            if (tp.l_dp != null)
                            {
                                foreach (dsParams dp in tp.l_dp)
                                {
                                    cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                                }
                            }
                            cmd.CommandText = tp.sql;
                            cmd.ExecuteNonQuery();

                            _progress++;
                            if (_progress % 5000 == 0)
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(_progress, l_tp.Count);//进度方法
                                }
                            }
                        }

                        if (ProgressEvent != null)
                        {
                            ProgressEvent(_progress, l_tp.Count);//进度方法
                        }
                        tran.Commit();
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    if (tran.Connection.State == ConnectionState.Open) tran.Rollback();
                    throw new Exception("SQL : " + ex.Source + " | " + ex.Message);
                }
            }
        }
        // Returns false only when Contype matches no provider; failures throw instead of returning
        // false.
        return false;
    }
    #endregion

    #region 执行sqlstring语句,带参数和返回值
    /// <summary>
    /// 执行一条sqlstring语句
    /// </summary>
    /// <param name="sqlstring">sqlstring语句</param>
    /// <param name="l_dp">参数列表</param>
    /// <returns>bool 执行成功/失败</returns>
    public bool RunQuery(string sqlstring,List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        try
        {
            if (Contype == "SQL")
            {

                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    // Returns true only when at least one row was affected. An UPDATE that matches
                    // nothing returns false, and so does any statement for which the provider
                    // reports -1, such as DDL on SQL Server.
                    int i = cmd.ExecuteNonQuery();
                    if (i > 0)
                        return true;
                    else
                        return false;
                }

            }
            else if (Contype == "OLEDB")
            {

                using (var cmd = new OleDbCommand(sqlstring, OleDbcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的trxsqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    int i = cmd.ExecuteNonQuery();
                    if (i > 0)
                        return true;
                    else
                        return false;
                }

            }
            else if (Contype == "ODBC")
            {
                using (var cmd = new OdbcCommand(sqlstring, Odbccon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    cmd.CommandText = sqlstring;
                    int i = cmd.ExecuteNonQuery();
                    if (i > 0)
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }
        catch (Exception ex)
        {
            throw new System.Exception("SQL : " + sqlstring + " | " + ExPrompt(ex, sqlstring));
        }
    }
    #endregion

    #region 执行sqlstring返回第一行第一列的值
    /// <summary>
    /// 返回一个值
    /// </summary>
    /// <param name="sqlstring">查询语句</param>
    /// <param name="cmdtype"></param>
    /// <returns>string 返回的值</returns>
    public string GetStringValue(string sqlstring,List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        try
        {
            if (Contype == "SQL")
            {
                using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    //添加参数
                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    // ExecuteScalar returns the first column of the first row and ignores
                    // everything else; it returns null when there are no rows.
                    object obj = cmd.ExecuteScalar();
                    // A database NULL arrives as DBNull.Value, which passes this check, but
                    // DBNull's ToString is empty. Both a no-row result and a NULL result therefore
                    // give "".
                    if (object.Equals(obj, null))
                    {
                        return "";
                    }
                    return obj.ToString();
                }

            }
            else if (Contype == "OLEDB")
            {
                using (var cmd = new OleDbCommand(sqlstring, OleDbcon))
                {
                    cmd.CommandType = cmdtype; //代表执行的trxsqlstring是一个存储过程, 

                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }


                    object obj = cmd.ExecuteScalar();
                    if (object.Equals(obj, null))
                    {
                        return "";
                    }
                    return obj.ToString();

                }
            }
            else if (Contype == "ODBC")
            {
                using (var cmd = new OdbcCommand(sqlstring, Odbccon))
                {
                    cmd.CommandType = cmdtype; //代表执行的sqlstring是一个存储过程, 

                    if (l_dp != null)
                    {
                        foreach (var dp in l_dp)
                        {
                            cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                        }
                    }

                    object obj = cmd.ExecuteScalar();
                    if (object.Equals(obj, null))
                    {
                        return "";
                    }
                    return obj.ToString();

                }
            }
            return "";
        }
        catch (System.Exception ex)
        {
            throw new Exception("SQL : " + sqlstring + " | " + ExPrompt(ex, sqlstring));
        }
    }
    #endregion
    #endregion 

    #region 其他方法
    /// <summary>
    /// 数据解析，会自动判断是否需要跟to_date
    /// </summary>
    /// <param name="data">要解析的数据</param>
    /// <returns>解析后的单引号的字符串（或是带to_date的字符）</returns>
    public string parse(string data)
    {
        // Turns a raw value into SQL text for inlining into a statement. Null or empty input
        // yields '' (an empty literal); any other input is trimmed and then quoted.
        if (!string.IsNullOrEmpty(data))
        {
            data = data.Trim();
            // For ORACLE and SQL, any text that Convert.ToDateTime accepts under the current
            // culture becomes a date expression instead of a quoted string, so values that merely
            // look like dates change form.
            if (Dbtype == "ORACLE")
            {
                try
                {
                    // 如果能转换成时间格式
                    DateTime dt = Convert.ToDateTime(data);
                    return "to_date('" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
                }
                catch
                {
                    // ASCII apostrophes are swapped for the typographic ’ so the value cannot
                    // close the surrounding quotes; for example it's becomes 'it’s'. The stored
                    // text therefore differs from the input.
                    return "'" + data.Replace("'", "’") + "'";
                }
            }
            else if (Dbtype == "SQL")
            {
                try
                {
                    // 如果能转换成时间格式
                    DateTime dt = Convert.ToDateTime(data);
                    // The emitted expression is a varchar holding the yyyy-MM-dd HH:mm:ss text,
                    // and the server converts it wherever a date is needed.
                    return "CONVERT(varchar(20),'" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "',20)";
                }
                catch
                {
                    return "'" + data.Replace("'", "’") + "'";
                }
            }
            else
            {
                // Every other Dbtype value, MYSQL included, gets a plain quoted literal with no
                // date detection.
                return "'" + data.Replace("'", "’") + "'";
            }
        }
        else
        {
            return "''";
        }
    }



    /// <summary>
    /// 判断字符串是否是日期格式,yyyy-MM-dd
    /// </summary>
    /// <param name="as_date"></param>
    /// <returns></returns> 
    public bool CheckDateString(string as_date)
    {
        // Accepts only the exact yyyy-MM-dd shape. The trimmed text must be 10 characters long,
        // with hyphens at positions 4 and 7, and must format back to the same text after parsing.
        // An out-of-range day fails to parse and returns false, and so does text that parses but
        // reformats differently.
        as_date = as_date.Trim();
        if (as_date.Length != 10) return false;
        if (as_date.Substring(4, 1) != "-" || as_date.Substring(7, 1) != "-") return false;
        try
        {
            if (Convert.ToDateTime(as_date).ToString("yyyy-MM-dd") != as_date) return false;
        }
        catch
        { return false; }
        return true;
    }

    /// <summary>
    /// 判断一个字符串是否是数值类型，正负、整小数都应该算
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public bool IsNum(string str)
    {
        // Accepts an optional leading minus, at most one decimal point anywhere, and otherwise
        // only characters that Char.IsNumber accepts, with at least one such digit required.
        // "-12.5" gives true with 3 digits. "-" and "." give false, "1.2.3" fails at the second
        // point, and "+5" and "1e3" fail. Char.IsNumber also accepts non-ASCII numerals such as
        // superscript digits.
        str = str.Trim();
        int i = 0;//小数点计数
        int digits = 0;
        for (int ii = 0; ii < str.Length; ii++)
        {
            if (ii == 0 && str.Substring(ii, 1) == "-")
            {
                continue;
            }
            else if (str.Substring(ii, 1) == "." && i == 0)
            {
                i++; continue;
            }
            else
            {
                if (!Char.IsNumber(str, ii)) return false;
                digits++;
            }
        }
        return digits > 0;
    }

     
    /// <summary>
    /// 解析时间
    /// datetime字段的值转成hh:mm:ss形式
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string parseTime(string data)
    {
        // data is a column or expression, not a value. It is inserted unquoted inside the
        // dialect's time-formatting call after apostrophes are replaced with ’. With SQL, for
        // example, col becomes convert(varchar(8),col,24), where style 24 gives hh:mi:ss.
        data = data.Trim();
        #region//防sql语句注入
        if (!string.IsNullOrEmpty(data))
            data = data.Replace("'", "’");
        #endregion
        if (Dbtype == "ORACLE")
        {
            return "to_char(" + data + ",'hh24:mi:ss')";
        }
        else if (Dbtype == "SQL")
        {
            return "convert(varchar(8)," + data + ",24)";
        }
        else if (Dbtype == "MYSQL")
        {
            return "DATE_FORMAT(" + data + ",'%T')";
        }
        // Any other Dbtype gets the expression back unchanged, with no time formatting.
        return data;
    }

    /// <summary>
    /// 根据sql和页数和页面大小加入分页SQL
    /// </summary>
    /// <param name="pageindex"></param>
    /// <param name="pagesize"></param>
    /// <param name="sqlstr"></param>
    /// <returns></returns>
    public string datapagerSql(int pageindex, int pagesize, string sqlstr, string idname)
    {
        // pageindex is 1-based. With pageindex 3 and pagesize 20, ORACLE keeps rownum <= 60 and
        // then r > 40, SQL numbers the rows by idname and takes 41 to 60, and MYSQL appends LIMIT
        // 40,20. All three select rows 41 to 60.
        string str = "";
        if (!string.IsNullOrEmpty(sqlstr))
        {
            if (Dbtype == "ORACLE" && pageindex > 0 && pagesize > 0)
            {
                str = "select * from (select rownum r, ZZZZ.* from ("
                    + sqlstr + ") ZZZZ where rownum <= "
                    + (pageindex * pagesize).ToString()
                    + ") zzz where zzz.r > "
                    + ((pageindex - 1) * pagesize).ToString();
            }
            else if (Dbtype == "SQL" && pageindex > 0 && pagesize > 0 && !string.IsNullOrEmpty(idname))
            {
                // SQL Server needs idname to order ROW_NUMBER. Without it, with a non-positive
                // page value or with an unknown Dbtype, str stays empty and the original sqlstr
                // comes back unpaged. The wrappers add a column to each row: r for ORACLE and
                // ROWNUM_tmp for SQL.
                str = "select TMPTABLE2.* from (select TMPTABLE1.*,ROW_NUMBER() OVER(ORDER BY TMPTABLE1." + idname + ") ROWNUM_tmp from (" + sqlstr + ") TMPTABLE1) TMPTABLE2 where TMPTABLE2.ROWNUM_tmp between "
                    + ((pageindex - 1) * pagesize + 1).ToString()
                    + " and "
                    + (pageindex * pagesize).ToString();
            }
            else if (Dbtype == "MYSQL" && pageindex > 0 && pagesize > 0)
            {
                str = "select * from (" + sqlstr
                    + ") TMPTABLE LIMIT "
                    + ((pageindex - 1) * pagesize).ToString()
                    + ","
                    + pagesize.ToString();
            }
        }
        //返回
        return str == "" ? sqlstr : str;
    }

    /// <summary>
    /// 数据合并字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string AppendStringInSql(string[] data)
    {
        // Items are SQL expressions joined raw, with no quoting. {"a","b"} becomes a || b for
        // ORACLE, a + b for SQL and CONCAT(a,b) for MYSQL, and any other Dbtype yields an empty
        // string.
        StringBuilder str = new StringBuilder();
        if (Dbtype != "MYSQL")
        {
            foreach (var item in data)
            {
                if (Dbtype == "ORACLE")
                {
                    str.Append((str.Length == 0 ? "" : " || ") + item);
                }
                else if (Dbtype == "SQL")
                {
                    str.Append((str.Length == 0 ? "" : " + ") + item);
                }
            }
        }
        else
        {
            str.Append("CONCAT(");
            foreach (var item in data)
            {
                str.Append(item + ",");
            }
            // Removes the comma left after the last item before the closing parenthesis is added.
            if (str.Length > 6)
                str.Length -= 1;
            str.Append(")");
        }
        return str.ToString();
    }

    /// <summary>
    /// 返回取数据库时间的语句
    /// </summary>
    /// <returns></returns>
    public string ParseGetdate()
    {
        // Returns null for any Dbtype other than ORACLE or SQL, MYSQL included, so callers must
        // handle null before concatenating the result.
        if (Dbtype == "ORACLE")
        {
            return "sysdate";
        }
        else if (Dbtype == "SQL")
        {
            return "getdate()";
        }
        return null;
    }

    /// <summary>
    /// 取得每月月底日期的语句字符串
    /// </summary>
    /// <returns></returns>
    public string MonthLastDay(DateTime month)
    {
        // Returns a parenthesized subquery that gives the last day of the given date's month as
        // text, or null for other Dbtype values.
        if (Dbtype == "ORACLE")
        {
            return "(select to_char(last_day('" + month.ToString("dd-MM月-yy") + "'), 'yyyy-mm-dd') from dual)";
        }
        else if (Dbtype == "SQL")
        {
            // DATEDIFF from day 0 counts whole months. Adding 1 and applying DATEADD back from 0
            // gives the first day of the next month, and subtracting 3 ms lands on the last moment
            // of the wanted month, which CONVERT to date reduces to that day. month is inlined
            // through its default ToString, so the server must be able to parse that culture's
            // date format.
            return "(select CONVERT(date,(Select dateadd(ms,-3,DATEADD(mm, DATEDIFF(m,0,'" + month + "')+1, 0))),111))";

        }
        return null;
    }

    /// <summary>
    /// 把错误代码解读为中文
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="sql"></param>
    /// <returns></returns>
    public string ExPrompt(Exception ex, string sql = null)
    {
        // Maps known errors to Chinese hints. If the SQL with spaces removed contains ",where", it
        // returns a note that a comma precedes WHERE, and this takes precedence over the
        // exception. If the message contains the unique-constraint phrase, it returns "this row
        // already exists". Otherwise it returns the original message.
        if (sql != null)
        {
            // The check is case-sensitive: only a lowercase where is detected.
            if (sql.Replace(" ", "").IndexOf(",where") > 0)
            {
                return "SQL语句中where前面出现逗号，请检查语法";
            }
        }
        if (ex.Message.IndexOf("违反唯一约束") > 0)
        {
            return "已存在该行";
        }
        return ex.Message;
    }
    #endregion
}

#region 参数列表类
/// <summary>
/// sql参数列表
/// </summary>
public class dsParams
{
    public string paramsname = string.Empty;
    /// <summary>
    /// Handed as-is to AddWithValue, so the parameter's database type is inferred from this value's
    /// runtime type.
    /// </summary>
    public object paramsvalue = null;
    public dsParams(string _paramsname, object _paramsvalue)
    {
        paramsname = _paramsname;
        paramsvalue = _paramsvalue;
    }
}

/// <summary>
/// 事务参数列表类
/// </summary>
public class TransParams
{
    public string sql = string.Empty;
    /// <summary>
    /// The constructor replaces this initializer with its argument, so l_dp can be null;
    /// TransRunQuery treats null as no parameters.
    /// </summary>
    public List<dsParams> l_dp = new List<dsParams>();
    public TransParams(string _sql, List<dsParams> _l_dp)
    {
        sql = _sql;
        l_dp = _l_dp;
    }
}
#endregion
