/*
 * Keeps one open ADO.NET connection and uses it for queries, scalar lookups, non-query commands
 * and multi-statement transactions, with helpers that build SQL text fragments. The connection is
 * SqlClient, OleDb or Odbc, chosen by a provider string. The constructor opens the connection, and
 * each query method branches on Contype to use the matching connection field. DataAccessClose,
 * reached from Dispose or the finalizer, closes it again. Contype only decides which ADO.NET
 * classes run a command, while Dbtype only changes the text the helper methods produce: quoting,
 * dates, paging and concatenation. Single-statement failures are rethrown as a plain Exception
 * carrying the SQL text and the provider's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Every method reuses the connection opened in the constructor, so all calls on one instance run
/// on one session. No method reopens the connection after DataAccessClose.
/// </summary>
public class DataAccess : IDisposable
{
    /// <summary>
    /// The constructor sets exactly one of these three fields, the one matching Contype. The other
    /// two stay null.
    /// </summary>
    private SqlConnection Sqlcon;
    private System.Data.OleDb.OleDbConnection OleDbcon;
    private System.Data.Odbc.OdbcConnection Odbccon;
    /// <summary>
    /// Provider selector: SQL, OLEDB or ODBC. Every method compares it case-sensitively.
    /// </summary>
    private string Contype;
    /// <summary>
    /// SQL dialect used by the helper methods. ORACLE, SQL and MYSQL get special handling, and any
    /// other value falls back to plain quoting, an unchanged expression or null.
    /// </summary>
    private string Dbtype;
    private string ConnectString = "";

    #region 构造函数
    /// <summary>
    /// Each null argument is read from appSettings: DbType, DbConnectionType or DbConnectionString.
    /// Only the values taken from config are upper-cased. An explicit _Dbtype or _Contype must
    /// therefore already be upper case: passing "sql" for _Contype reaches the unknown-type branch
    /// and throws.
    /// </summary>
    public DataAccess(string _Dbtype = null, string _Contype = null, string _ConnectString = null)
    {
        try
        {
            // A missing appSettings key yields null here, so ToUpper throws, and the catch below
            // turns that into a plain Exception.
            Dbtype = _Dbtype == null ? System.Configuration.ConfigurationSettings.AppSettings["DbType"].ToUpper() : _Dbtype;
            Contype = _Contype == null ? System.Configuration.ConfigurationSettings.AppSettings["DbConnectionType"].ToUpper() : _Contype;
            ConnectString = _ConnectString == null ?  System.Configuration.ConfigurationSettings.AppSettings["DbConnectionString"] : _ConnectString;
            // The connection is opened now and stays open until DataAccessClose, so every later
            // method assumes an open connection.
            if (Contype == "SQL")                //Sql
            {
                Sqlcon = new SqlConnection(ConnectString);        //由应用程序配置文件设置连接字符串
                Sqlcon.Open();                                    //使得数据连接停止后再打开能够继续出于连接状态
            }
            else if (Contype == "OLEDB")         //Oracle 或 ACCESS
            {
                OleDbcon = new System.Data.OleDb.OleDbConnection(ConnectString);        //由应用程序配置文件设置连接字符串
                OleDbcon.Open();
            }
            else if (Contype == "ODBC")          //ODBC RECCOUNT方法 对 DB2 的.net提供程序 在进行参数传递时是使用 ? 的，参数必须按顺序，这就可以适用于任何数据库发挥参数对象的优势  
            {
                Odbccon = new System.Data.Odbc.OdbcConnection(ConnectString);           //由应用程序配置文件设置连接字符串
                Odbccon.Open();
            }
            else
            {
                // Any other Contype makes construction fail. This is why the trailing return null
                // or return false in the query methods is not reached on a constructed instance.
                throw new Exception("没有此连接类型！");
            }
        }
        catch (Exception ex)
        {
            // Only the message survives; the original exception type, inner exception and stack
            // trace are dropped.
            throw new Exception(ex.Message);
        }
    }
    #endregion

    #region 析构函数
    /// <summary>
    ///  释放对象资源
    /// </summary>
    public void Dispose()
    {
        // Closes and releases the connection. After this no method can run a command, since
        // nothing reopens it.
        DataAccessClose();
    }
    /// <summary>
    /// DataAccessClose
    /// </summary>
    public void DataAccessClose()
    {
        // Only the connection matching Contype is touched. Close runs only if the connection is
        // not already closed, and Dispose then releases the provider object.
        if (Contype == "SQL")                               //Sql
        {
            if (Sqlcon != null)
            {
                if (Sqlcon.State != System.Data.ConnectionState.Closed)  //数据库连接没有关闭，则关闭之
                {
                    Sqlcon.Close();                                      //关闭数据连接         
                }
                Sqlcon.Dispose();                                        //释放数据连接对象
            }
        }
        else if (Contype == "OLEDB")                        //Oracle 或 ACCESS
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
        else if (Contype == "ODBC")                         //ODBC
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

    /// <summary>
    /// 析构函数
    /// </summary>
    ~DataAccess()
    {
        // Runs the same close path when the caller never disposed the object.
        DataAccessClose();
    }
    #endregion

    #region  查询返回结果集
    /// <summary>
    ///  查询 返回DataTable
    /// </summary>
    /// <param name="sqlstring"></param>
    /// <param name="l_dp"></param>
    /// <returns></returns>
    public DataTable GetTable(string sqlstring, List<dsParams> l_dp = null, DataTable dt = null, CommandType cmdtype = CommandType.Text)
    {
        // A table supplied by the caller is filled in place, so the new rows are appended to any
        // rows it already holds.
        if (dt == null)
        {
            dt = new DataTable();
        }
        #region SQL
        if (Contype == "SQL")                   //Sql
        {
            try
            {
                using (SqlCommand myCommand = new SqlCommand(sqlstring, Sqlcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            // Parameters are added by name, and SqlClient matches them to the
                            // @names in the command text, so their order in l_dp does not matter
                            // here.
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        // The connection is already open, so Fill uses it and leaves it open
                        // afterwards.
                        da.Fill(dt);                              //填充结果集到DataTable中
                        return dt;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failing SQL text is put in front of the provider message, as "SQL :
                // <statement> | <message>".
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        #region OLEDB
        else if (Contype == "OLEDB")            //Oracle + Access
        {
            try
            {
                using (System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(sqlstring, OleDbcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            // OleDb binds parameters by position, not by name, so l_dp must list
                            // them in the order their ? markers appear in sqlstring.
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    using (System.Data.OleDb.OleDbDataAdapter da = new System.Data.OleDb.OleDbDataAdapter(myCommand))
                    {
                        da.Fill(dt);                              //填充结果集到DataTable中
                        return dt;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        #region ODBC
        else if (Contype == "ODBC")             //ODBC RECCOUNT方法 对 DB2 的.net提供程序 在进行参数传递时是使用 ? 的，参数必须按顺序，这就可以适用于任何数据库发挥参数对象的优势             
        {
            try
            {
                using (System.Data.Odbc.OdbcCommand myCommand = new System.Data.Odbc.OdbcCommand(sqlstring, Odbccon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    using (System.Data.Odbc.OdbcDataAdapter da = new System.Data.Odbc.OdbcDataAdapter(myCommand))
                    {
                        da.Fill(dt);                              //填充结果集到DataTable中
                        return dt;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        // Reached only for an unrecognised Contype, which the constructor already rejects.
        return null;
    }

    /// <summary>
    /// 查询 返回DataSet
    /// </summary>
    public DataSet GetDataset(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        //Dataset
        DataSet ds = new DataSet();
        #region SQL
        if (Contype == "SQL")                   //Sql
        {
            try
            {
                using (SqlCommand myCommand = new SqlCommand(sqlstring, Sqlcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        // Each result set the command returns becomes its own table (Table,
                        // Table1, ...), so a batch of selects or a procedure returning several
                        // sets comes back in one DataSet.
                        da.Fill(ds);
                        return ds;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        #region OLEDB
        else if (Contype == "OLEDB")            //Oracle + Access
        {
            try
            {
                using (System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(sqlstring, OleDbcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    using (System.Data.OleDb.OleDbDataAdapter da = new System.Data.OleDb.OleDbDataAdapter(myCommand))
                    {
                        da.Fill(ds);
                        return ds;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        #region ODBC
        else if (Contype == "ODBC")             //ODBC RECCOUNT方法 对 DB2 的.net提供程序 在进行参数传递时是使用 ? 的，参数必须按顺序，这就可以适用于任何数据库发挥参数对象的优势  
        {
            try
            {
                using (System.Data.Odbc.OdbcCommand myCommand = new System.Data.Odbc.OdbcCommand(sqlstring, Odbccon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    using (System.Data.Odbc.OdbcDataAdapter da = new System.Data.Odbc.OdbcDataAdapter(myCommand))
                    {
                        da.Fill(ds);
                        return ds;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        return null;
    }
    #endregion

    #region 事务创建
    /// <summary>
    /// Receives the number of statements executed so far and the total number in the batch.
    /// </summary>
    public delegate void TransProgress(int current, int max);
    /// <summary>
    /// Raised synchronously on the calling thread inside TransRunQuery's try block. A handler that
    /// throws therefore aborts the batch and causes a rollback.
    /// </summary>
    public event TransProgress ProgressEvent;

    /// <summary>
    /// Wraps each element as a statement with no parameters and forwards to the list overload.
    /// Every element must be a string, or the foreach cast throws InvalidCastException before any
    /// transaction starts.
    /// </summary>
    public bool TransRunQuery(System.Collections.ArrayList arr, CommandType cmdtype = CommandType.Text)
    {
        List<TransParams> l_tp = new List<TransParams>();
        foreach (string item in arr)
        {
            l_tp.Add(new TransParams(item, null));
        }
        return TransRunQuery(l_tp, cmdtype);
    }

    /// <summary>
    /// SQL事务
    /// </summary>
    public bool TransRunQuery(List<TransParams> l_tp, CommandType cmdtype = CommandType.Text)
    {
        // All statements in l_tp run in order inside one transaction: they commit together, or
        // they roll back at the first failure. i counts executed statements. With 12000
        // statements, ProgressEvent fires at 5000 and 10000 inside the loop and once more with
        // 12000 after it. With exactly 10000 it reports 10000 twice. An empty list still raises
        // (0, 0) and commits.
        int i = 0;
        #region SQL
        if (Contype == "SQL")                   //Sql
        {
            // The transaction is begun before the try so the catch can roll it back, and using
            // disposes it after Commit or Rollback.
            using (SqlTransaction myTran = Sqlcon.BeginTransaction())
            {
                try
                {
                    // One command object serves every statement; only its text and parameters
                    // change between statements.
                    using (SqlCommand myCommand = new SqlCommand())
                    {
                        myCommand.Connection = Sqlcon;                  //sqlcommand的Connection
                        myCommand.Transaction = myTran;                 //事务
                        myCommand.CommandType = cmdtype;                //指令类型

                        foreach (TransParams mtp in l_tp)
                        {
                            // Clearing first stops the previous statement's parameters from being
                            // sent with this one.
                            myCommand.Parameters.Clear();
                            //参数
                            if (mtp.l_dp != null)
                            {
                                foreach (var p in mtp.l_dp)
                                {
                                    myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                                }
                            }
                            myCommand.CommandText = mtp.sql;            //SQL
                            myCommand.ExecuteNonQuery();
                            i++;
                            if (i % 5000 == 0)
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(i, l_tp.Count);
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(i, l_tp.Count);
                        }
                        // Commit happens only after every statement has succeeded and the final
                        // progress report has been raised.
                        myTran.Commit();
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Rollback needs an open connection, so it is attempted only while the
                    // connection is still open.
                    if (myTran.Connection.State == ConnectionState.Open)
                    {
                        myTran.Rollback();
                    }
                    // Unlike the single-statement methods, the message carries the exception
                    // Source rather than the statement text.
                    throw new Exception("SQL : " + e.Source + " | " + e.Message);
                }
            }
        }

        #endregion
        #region OLEDB
        else if (Contype == "OLEDB")            //Oracle + Access
        {
            using (System.Data.OleDb.OleDbTransaction myTran = OleDbcon.BeginTransaction())
            {
                try
                {
                    using (System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand())
                    {
                        myCommand.Connection = OleDbcon;                //sqlcommand的Connection
                        myCommand.Transaction = myTran;                 //事务
                        myCommand.CommandType = cmdtype;                //指令类型

                        foreach (TransParams mtp in l_tp)
                        {
                            myCommand.Parameters.Clear();
                            //参数
                            if (mtp.l_dp != null)
                            {
                                foreach (var p in mtp.l_dp)
                                {
                                    myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                                }
                            }
                            myCommand.CommandText = mtp.sql;            //SQL
                            myCommand.ExecuteNonQuery();
                            i++;
                            if (i % 5000 == 0)
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(i, l_tp.Count);
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(i, l_tp.Count);
                        }
                        myTran.Commit();
                        return true;
                    }
                }
                catch (Exception e)
                {
                    if (myTran.Connection.State == ConnectionState.Open)
                    {
                        myTran.Rollback();
                    }
                    throw new Exception("SQL : " + e.Source + " | " + e.Message);
                }
            }
        }
        #endregion
        #region ODBC
        else if (Contype == "ODBC")             //ODBC RECCOUNT方法 对 DB2 的.net提供程序 在进行参数传递时是使用 ? 的，参数必须按顺序，这就可以适用于任何数据库发挥参数对象的优势  
        {
            using (System.Data.Odbc.OdbcTransaction myTran = Odbccon.BeginTransaction())
            {
                try
                {
                    using (System.Data.Odbc.OdbcCommand myCommand = new System.Data.Odbc.OdbcCommand())
                    {
                        myCommand.Connection = Odbccon;                 //sqlcommand的Connection
                        myCommand.Transaction = myTran;                 //事务
                        myCommand.CommandType = cmdtype;                //指令类型

                        foreach (TransParams mtp in l_tp)
                        {
                            myCommand.Parameters.Clear();
                            //参数
                            if (mtp.l_dp != null)
                            {
                                foreach (var p in mtp.l_dp)
                                {
                                    myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                                }
                            }
                            myCommand.CommandText = mtp.sql;            //SQL
                            myCommand.ExecuteNonQuery();
                            i++;
                            if (i % 5000 == 0)
                            {
                                if (ProgressEvent != null)
                                {
                                    ProgressEvent(i, l_tp.Count);
                                }
                            }
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(i, l_tp.Count);
                        }
                        myTran.Commit();
                        return true;
                    }
                }
                catch (Exception e)
                {
                    if (myTran.Connection.State == ConnectionState.Open)
                    {
                        myTran.Rollback();
                    }
                    throw new Exception("SQL : " + e.Source + " | " + e.Message);
                }
            }
        }
        #endregion
        // Reached only for an unrecognised Contype. A successful batch returns true and a failed
        // one throws, so false never means a rolled-back batch.
        return false;
    }
    #endregion

    #region 查询
    /// <summary>
    /// 执行命令不返回值
    /// </summary>
    public bool RunQuery(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        #region SQL
        // Returns true only when ExecuteNonQuery reports at least one affected row. An UPDATE that
        // matches nothing returns false, and so does a statement for which the provider reports
        // -1, such as a SELECT. Errors throw rather than returning false.
        if (Contype == "SQL")
        {
            try
            {
                using (SqlCommand myCommand = new SqlCommand(sqlstring, Sqlcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    int rs = myCommand.ExecuteNonQuery();
                    if (rs > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        #region OLEDB
        else if (Contype == "OLEDB")
        {
            try
            {
                using (System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(sqlstring, OleDbcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    int rs = myCommand.ExecuteNonQuery();
                    if (rs > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion

        #region ODBC
        else if (Contype == "ODBC")
        {
            try
            {
                using (System.Data.Odbc.OdbcCommand myCommand = new System.Data.Odbc.OdbcCommand(sqlstring, Odbccon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    myCommand.CommandText = sqlstring;
                    int rs = myCommand.ExecuteNonQuery();
                    if (rs > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        return false;
    }

    /// <summary>
    /// 执行命令，返回Scalar
    /// </summary>
    public string GetStringValue(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
    {
        #region SQL
        if (Contype == "SQL")                   //Sql
        {
            try
            {
                using (SqlCommand myCommand = new SqlCommand(sqlstring, Sqlcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    // ExecuteScalar yields the first column of the first row, or null when there
                    // are no rows. A database NULL comes back as DBNull, whose ToString is the
                    // empty string, so both cases return "".
                    object result = myCommand.ExecuteScalar();
                    if (object.Equals(result, null))           //返回结果为空
                    {
                        return "";
                    }
                    else
                    {
                        return result.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        #region OLEDB
        else if (Contype == "OLEDB")            //Oracle + Access
        {
            try
            {
                using (System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(sqlstring, OleDbcon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    object result = myCommand.ExecuteScalar();
                    if (object.Equals(result, null))           //返回结果为空
                    {
                        return "";
                    }
                    else
                    {
                        return result.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        #region ODBC
        else if (Contype == "ODBC")             //ODBC RECCOUNT方法 对 DB2 的.net提供程序 在进行参数传递时是使用 ? 的，参数必须按顺序，这就可以适用于任何数据库发挥参数对象的优势  
        {
            try
            {
                using (System.Data.Odbc.OdbcCommand myCommand = new System.Data.Odbc.OdbcCommand(sqlstring, Odbccon))
                {
                    myCommand.CommandType = cmdtype;
                    //有参数
                    if (l_dp != null)
                    {
                        foreach (var p in l_dp)
                        {
                            myCommand.Parameters.AddWithValue(p.paramsname, p.paramsvalue);
                        }
                    }
                    object result = myCommand.ExecuteScalar();
                    if (object.Equals(result, null))           //返回结果为空
                    {
                        return "";
                    }
                    else
                    {
                        return result.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SQL : " + sqlstring + " | " + ex.Message);
            }
        }
        #endregion
        return "";
    }
    #endregion

    #region 公用函数
    /// <summary>
    /// 引号转义
    /// </summary>
    public string parsetext(string data)
    {
        // Builds a quoted literal. For MYSQL, backslashes are doubled first. Then every ASCII
        // apostrophe is replaced with the typographic ’, so the stored value changes: O'Brien
        // becomes 'O’Brien'. A null argument throws.
        return "'" + (Dbtype == "MYSQL" ? data.Replace("\\", "\\\\") : data).Replace("'", "’") + "'";
    }

    /// <summary>
    /// 日期转义
    /// </summary>
    public string parse(string data)
    {
        // Null or empty input gives the empty literal ''. Otherwise the input is trimmed and, for
        // ORACLE or SQL, parsed as a date using the current culture.
        if (!string.IsNullOrEmpty(data))
        {
            data = data.Trim();
            if (Dbtype == "ORACLE")
            {
                try
                {
                    DateTime d = Convert.ToDateTime(data);
                    // The parsed value is rewritten in a fixed yyyy-MM-dd HH:mm:ss layout and
                    // paired with the matching Oracle mask, so Oracle receives one layout whatever
                    // format the input used.
                    return "to_date('" + d.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
                }
                catch 
                {
                    // Text that does not parse as a date becomes a plain quoted literal, with
                    // apostrophes replaced as in parsetext.
                    return "'" + data.Replace("'", "’") + "'";
                }
            }
            else if (Dbtype == "SQL")
            {
                try
                {
                    DateTime d = Convert.ToDateTime(data);
                    // Style 20 is SQL Server's yyyy-mm-dd hh:mi:ss layout, matching the string
                    // built here. The result is varchar text, not a datetime.
                    return "CONVERT(varchar(20),'" + d.ToString("yyyy-MM-dd HH:mm:ss") + "',20)";
                }
                catch 
                {
                    return "'" + data.Replace("'", "’") + "'";
                }
            }
            else
            {
                return "'" + data.Replace("'", "’") + "'";
            }
        }
        else
        {
            return "''";
        }
    }

    /// <summary>
    /// 日期类型判断类型
    /// </summary>
    /// <param name="as_date"></param>
    /// <returns></returns>
    public bool CheckDateString(string as_date)
    {
        // Accepts only a strict yyyy-MM-dd date. The length must be 10, positions 4 and 7 must be
        // dashes, and formatting the parsed value back must reproduce the input exactly.
        // Single-digit months or days therefore fail, and so do days that do not exist in their
        // month. A null argument throws on Trim.
        as_date = as_date.Trim();
        if (as_date.Length != 10) return false;
        if (as_date.Substring(4, 1) != "-" || as_date.Substring(7, 1) != "-") return false;
        try
        {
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
    /// 数字类型判断
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public bool IsNum(string str)
    {
        // Accepts an optional leading minus, at most one decimal point and at least one digit.
        // "-12.5" and ".5" pass. "-" and "." fail because no digit is counted. "1.2.3" fails
        // because the second point falls through to the digit test. A null argument throws.
        str = str.Trim();
        int pointnum = 0;
        int digits = 0;
        for (int i = 0; i < str.Length; i++)
        {
            if (i == 0 && str.Substring(i, 1) == "-")
            {
                //第一位是负号，跳出
            }
            else if (str.Substring(i, 1) == "." && pointnum == 0)
            {
                pointnum ++;            
            }
            else if (!char.IsNumber(str, i))
                return false;
            else
                digits++;
        }
        return digits > 0;
    }

    /// <summary>
    /// 转义时间类型
    /// </summary>
    public string parseTime(string data)
    {
        // data is a SQL expression such as a column name, not a value. It is trimmed, its
        // apostrophes are swapped for ’, and it is wrapped in the dialect's time-of-day formatter,
        // which yields hh:mm:ss text. Any other Dbtype returns the expression unchanged. A null
        // argument throws on Trim.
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
        else if (Dbtype == "MYSQL")
        {
            return "DATE_FORMAT(" + data + ",'%T')";
        }
        else
            return data;
    }

    /// <summary>
    /// 处理在原sql的基础上分页
    /// </summary>
    public string datapagerSql(int pageindex, int pagesize, string sqlstr, string idname)
    {
        // Wraps sqlstr so that only page pageindex (1-based) of size pagesize is returned. With
        // pageindex 3 and pagesize 20, Oracle keeps rownum 41 to 60, SQL keeps ROW_NUMBER 41 to
        // 60, and MySQL gets LIMIT 40,20. The statement is returned unchanged when sqlstr is
        // empty, a page value is not positive, Dbtype is another value, or, for SQL, idname is
        // empty.
        string rs = sqlstr;
        if (!string.IsNullOrEmpty(sqlstr))
        {
            if (Dbtype == "ORACLE" && pageindex > 0 && pagesize > 0)
            {
                // Oracle assigns rownum as rows come out, so the upper bound is applied in the
                // inner query and the lower bound outside on the saved alias r. The extra column r
                // appears in the results.
                rs = "select * from (select rownum r, ZZZZ.* from (" + sqlstr + ") ZZZZ where rownum <= " + (pageindex * pagesize).ToString() + ") zzz where zzz.r > " + ((pageindex - 1) * pagesize).ToString();
            }
            else if (Dbtype == "SQL" && pageindex > 0 && pagesize > 0 && !string.IsNullOrEmpty(idname))
            {
                // idname orders the numbering, so page contents follow that column rather than any
                // ORDER BY inside sqlstr. The added ROWNUM_tmp column appears in the results.
                rs = "select TMPTABLE2.* from (select TMPTABLE1.*,ROW_NUMBER() OVER(ORDER BY TMPTABLE1." + idname + ") ROWNUM_tmp from ("
                    + sqlstr + ") TMPTABLE1) TMPTABLE2 where TMPTABLE2.ROWNUM_tmp between " + ((pageindex - 1) * pagesize + 1).ToString() + " and " + (pageindex * pagesize).ToString();
            }
            else if (Dbtype == "MYSQL" && pageindex > 0 && pagesize > 0)
            {
                rs = "select * from (" + sqlstr + ") TMPTABLE1 LIMIT " + ((pageindex - 1) * pagesize).ToString() + "," + pagesize.ToString();
            }
        }
        return rs;
    }

    /// <summary>
    /// 拼接字符串在SQL中
    /// </summary>
    public String AppendStringInSql(String[] data)
    {
        // Joins SQL expressions with the dialect's concatenation. For ["a","b","c"], ORACLE gives
        // a || b || c, SQL gives a + b + c and MYSQL gives CONCAT(a,b,c), while any other Dbtype
        // gives an empty string. Items are inserted as given, so literals must already be quoted,
        // for example through parsetext.
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        if (Dbtype != "MYSQL")
        {
            foreach (string item in data)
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
            foreach (string item in data)
            {
                str.Append(item + ",");
            }
            // Drops the comma left after the last item.
            if (str.Length > 6)
                str.Length -= 1;
            str.Append(")");
        }
        return str.ToString();
    }

    /// <summary>
    /// Gives the current-date expression for ORACLE or SQL. Any other Dbtype gets null, which
    /// callers must handle.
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

    /// <summary>
    /// Returns a scalar subquery for the last day of the month that contains month. Any Dbtype
    /// other than ORACLE or SQL gets null.
    /// </summary>
    public string MonthLastDay(DateTime month)
    {
        if (Dbtype == "ORACLE")
        {
            // last_day receives the date as text in a fixed layout, and its result is formatted
            // back as yyyy-mm-dd.
            return "(select to_char(last_day('"+month.ToString("dd-MM月-yy")+"'), 'yyyy-mm-dd') from dual)";
        }
        else if(Dbtype == "SQL")
        {
            // DATEDIFF(m,0,x)+1 months added to day 0 gives the first day of the next month.
            // Subtracting 3 ms lands on the last moment of month's month, which CONVERT(date, ...)
            // truncates to that day. month is embedded through its default ToString, so the text
            // follows the current culture.
            return "(select CONVERT(date,(Select dateadd(ms,-3,DATEADD(mm, DATEDIFF(m,0,'"+month+"')+1, 0))),111))";
        }
        else
            return null;
    }

    #endregion

}
