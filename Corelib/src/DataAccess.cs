/*
 * Wraps a single ADO.NET connection, picked at construction time as SQL Server, OLE DB, ODBC or
 * MySQL, and runs queries, scalar lookups, non-query statements and transactional batches through
 * it. The constructor reads the connection kind, the dialect and the connection string from its
 * arguments or from AppSettings, then opens the matching connection and keeps it open until
 * DataAccessClose, Dispose or the finalizer closes it. Every query method switches on the
 * connection kind and wraps provider errors in a new Exception whose message starts with "SQL : ".
 * A second setting, the dialect, drives the string helpers that build dialect-specific SQL
 * fragments such as quoted literals, date expressions, paging wrappers, concatenation and
 * current-time calls. dsParams and TransParams carry named parameter values and per-statement
 * batches into those methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Configuration;
using MySql.Data.MySqlClient;

namespace Corelib
{
    /// <summary>
    /// Holds one open connection for its lifetime and must be disposed to close it; methods called
    /// after closing use a closed connection.
    /// </summary>
    public class DataAccess : IDisposable
    {
        /// <summary>
        /// Only the connection matching Contype is created; the other three connection fields stay
        /// null for the life of the object.
        /// </summary>
        SqlConnection Sqlcon;

        OleDbConnection OleDbcon;

        OdbcConnection Odbccon;

        /// <summary>
        /// Connection kind ("SQL", "OLEDB", "ODBC" or "MYSQL"), compared case-sensitively by every
        /// method; any other value makes the query methods return null, false or an empty string.
        /// </summary>
        string Contype;

        /// <summary>
        /// SQL dialect for the text helpers ("ORACLE", "SQL", "MYSQL" or other); it is independent
        /// of Contype, so an ODBC connection can still produce Oracle-style fragments.
        /// </summary>
        string Dbtype;

        MySqlConnection MySqlcon;

        /// <summary>
        /// Single command created once in the constructor and reused by the MySQL branches of
        /// GetTable, GetDataset, RunQuery and GetStringValue, which only overwrite its CommandText;
        /// TransRunQuery builds its own command instead.
        /// </summary>
        MySqlCommand MySqlcmd;

        /// <summary>
        /// Receives the number of statements executed so far and the total in the batch.
        /// </summary>
        public delegate void TransProgress(int current, int max);

        /// <summary>
        /// Raised by TransRunQuery after every 5000th statement and once more after the last one,
        /// before the commit.
        /// </summary>
        public event TransProgress ProgressEvent;

        #region Functions

        string ConnectString = "";

        /// <summary>
        /// Each argument left null falls back to its AppSettings entry ("DbType",
        /// "DbConnectionType", "DbConnectionString"); the connection is opened here, so a bad
        /// connection string fails at construction.
        /// </summary>
        public DataAccess(string _Dbtype = null, string _Contype = null, string _ConnectString = null)
        {
            try
            {
                // Only values read from configuration are upper-cased; an explicit argument such
                // as "sql" stays lower-case and will not match the upper-case comparisons below.
                Dbtype = _Dbtype == null ? ConfigurationSettings.AppSettings["DbType"].ToUpper() : _Dbtype;

                Contype = _Contype == null ? ConfigurationSettings.AppSettings["DbConnectionType"].ToUpper() : _Contype;

                ConnectString = _ConnectString == null ? ConfigurationSettings.AppSettings["DbConnectionString"] : _ConnectString;

                // Opens exactly one connection; any Contype other than the four recognised values
                // throws.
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
                else if (Contype == "MYSQL")
                {
                    MySqlcon = new MySqlConnection(ConnectString);

                    // The command is bound to the connection before Open; it stays attached to
                    // MySqlcon for every later MySQL query.
                    MySqlcmd = MySqlcon.CreateCommand();

                    MySqlcon.Open();
                }

                else
                {
                    // Thrown inside the try, so it reaches the caller through the catch below as a
                    // new Exception with the same message.
                    throw (new Exception("没有此连接类型！"));
                }
            }
            catch (Exception ex)
            {
                // Rewraps every failure, including open errors, as a plain Exception that carries
                // only the original message text.
                throw (new Exception(ex.Message));
            }
        }
        /// <summary>
        /// Delegates to DataAccessClose; the finalizer also calls DataAccessClose, so closing code
        /// can run again later for the same object.
        /// </summary>
        public void Dispose()
        {
            DataAccessClose();
        }


        /// <summary>
        /// Closes and disposes only the connection selected by Contype; in the SQL, OLEDB and ODBC
        /// branches a null field is skipped and Close is called only when the state is not Closed.
        /// </summary>
        public void DataAccessClose()
        {
            if (Contype == "SQL")
            {
                if (Sqlcon != null)
                {
                    if (!(Sqlcon.State == ConnectionState.Closed))
                        Sqlcon.Close();
                    Sqlcon.Dispose();
                }
            }

            else if (Contype == "OLEDB")
            {
                if (OleDbcon != null)
                {
                    if (!(OleDbcon.State == ConnectionState.Closed))
                        OleDbcon.Close();
                    OleDbcon.Dispose();
                }
            }
            else if (Contype == "ODBC")
            {
                if (Odbccon != null)
                {
                    if (!(Odbccon.State == ConnectionState.Closed))
                        Odbccon.Close();
                    Odbccon.Dispose();
                }

            }
            else if (Contype == "MYSQL")
            {
                if (!(MySqlcon.State == ConnectionState.Open))
                    MySqlcon.Close();
                MySqlcon.Dispose();
            }
        }
        /// <summary>
        /// Finalizer path for objects that were never disposed; it runs the same close logic as
        /// Dispose.
        /// </summary>
        ~DataAccess()
        {
            DataAccessClose();
        }

        /// <summary>
        /// Fills the supplied table, or a new one when dt is null, and returns it; rows are
        /// appended to whatever dt already holds, and an unrecognised Contype returns null.
        /// </summary>
        public DataTable GetTable(string sqlstring, List<dsParams> l_dp = null, DataTable dt = null, CommandType cmdtype = CommandType.Text)
        {
            // Lets a caller pass a typed or pre-shaped DataTable to receive the rows; otherwise a
            // fresh table is used.
            if (dt == null)
            {
                dt = new DataTable();
            }

            if (Contype == "SQL")
            {
                try
                {
                    // A new command per call binds to the shared open connection; parameters are
                    // added by name with AddWithValue, so types are inferred from the .NET values.
                    using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                    {
                        cmd.CommandType = cmdtype;

                        if (l_dp != null)
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // Fill uses the already-open connection and leaves it open afterwards,
                            // because the adapter does not close a connection it did not open.
                            da.Fill(dt);

                            return dt;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message carries the SQL text followed by the provider message, e.g. "SQL
                    // : select * from t | Invalid object name 't'."
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                        {
                            da.Fill(dt);

                            return dt;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                        {
                            da.Fill(dt);

                            return dt;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
                }
            }
            else if (Contype == "MYSQL")
            {
                try
                {
                    // Sets only the text on the shared command, so the l_dp and cmdtype arguments
                    // take no part in this branch.
                    MySqlcmd.CommandText = sqlstring;
                    
                    MySqlDataAdapter ada = new MySqlDataAdapter(MySqlcmd);

                    DataSet ds = new DataSet();

                    ada.Fill(ds);

                    // Replaces dt with the first table of a new DataSet, so a table passed in by
                    // the caller is not the one returned here; a statement with no result set
                    // makes Tables[0] throw, which is rewrapped below.
                    dt = ds.Tables[0];

                    return dt;

                }
                catch (Exception ex)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
                }
            }

            else
                return null;
        }

        /// <summary>
        /// Same flow as GetTable but fills a new DataSet, so a batch returning several result sets
        /// yields one table per set; an unrecognised Contype returns null.
        /// </summary>
        public DataSet GetDataset(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
        {
            // Always a fresh DataSet; callers cannot supply one to fill.
            DataSet ds = new DataSet();

            if (Contype == "SQL")
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                    {
                        cmd.CommandType = cmdtype;

                        if (l_dp != null)
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        using (SqlDataAdapter ada = new SqlDataAdapter(cmd))
                        {
                            ada.Fill(ds);

                            return ds;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        using (OleDbDataAdapter ada = new OleDbDataAdapter(cmd))
                        {
                            ada.Fill(ds);

                            return ds;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        using (OdbcDataAdapter ada = new OdbcDataAdapter(cmd))
                        {
                            ada.Fill(ds);

                            return ds;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
                }
            }

            else if (Contype == "MYSQL")
            {
                try
                {
                    MySqlcmd.CommandText = sqlstring;

                    MySqlDataAdapter ada = new MySqlDataAdapter(MySqlcmd);
                    
                    ada.Fill(ds);

                    return ds;

                }
                catch (Exception ex)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + ex.Message));
                }
            }

            else
                return null;

        }

        /// <summary>
        /// Convenience overload for a list of plain SQL strings: each element becomes a TransParams
        /// with no parameters and the batch runs in one transaction through the overload below.
        /// </summary>
        public bool TransRunQuery(ArrayList arr, CommandType cmdtype = CommandType.Text)
        {
            List<TransParams> l_tp = new List<TransParams>();

            // Each element is cast to string as it is enumerated, so a non-string element throws
            // InvalidCastException before any statement runs.
            foreach (string sql in arr)
            {
                l_tp.Add(new TransParams(sql, null));
            }

            return TransRunQuery(l_tp, cmdtype);
        }

        /// <summary>
        /// Runs every statement in order on one transaction and commits only if all succeed;
        /// returns true after the commit, false for an unrecognised Contype, and throws after a
        /// rollback on the first failure.
        /// </summary>
        public bool TransRunQuery(List<TransParams> l_tp, CommandType cmdtype = CommandType.Text)
        {
            if (Contype == "SQL")
            {
                // BeginTransaction sits outside the try, so a failure to start the transaction
                // reaches the caller unwrapped and nothing is rolled back.
                using (SqlTransaction tran = Sqlcon.BeginTransaction())
                {
                    try
                    {

                        // One command is reused for the whole batch; connection, transaction and
                        // command type are set once and only the text and parameters change per
                        // statement.
                        using (SqlCommand cmd = new SqlCommand())
                        {
                            cmd.Connection = Sqlcon;
                            cmd.Transaction = tran;
                            cmd.CommandType = cmdtype;


                            int count = 0;

                            foreach (TransParams tp in l_tp)
                            {
                                // Clearing is required because the command is shared; otherwise
                                // parameters from the previous statement would be sent with this
                                // one.
                                cmd.Parameters.Clear();

                                if (tp.l_dp != null)
                                {
                                    foreach (dsParams dp in tp.l_dp)
                                        cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                                }

                                cmd.CommandText = tp.sql;

                                cmd.ExecuteNonQuery();

                                count++;

                                // Example: a 12000-statement batch raises progress at 5000 and
                                // 10000, then the final call below reports 12000 of 12000; a batch
                                // of exactly 10000 reports 10000 twice.
                                if (count % 5000 == 0)
                                {
                                    if (ProgressEvent != null)
                                    {
                                        ProgressEvent(count, l_tp.Count);
                                    }
                                }
                            }

                            // Final report, raised even for an empty batch, where it reports 0 of
                            // 0 before committing an empty transaction.
                            if (ProgressEvent != null)
                            {
                                ProgressEvent(count, l_tp.Count);
                            }


                            tran.Commit();

                            return true;
                        }

                    }
                    catch (Exception e)
                    {
                        // Rollback is attempted only while the connection is still open, because
                        // rolling back on a broken connection would throw and hide the original
                        // error.
                        if (tran.Connection.State == ConnectionState.Open) { tran.Rollback(); }
                        // Unlike the single-query methods, the message carries the exception
                        // Source rather than the failing SQL text, so the failing statement is not
                        // named.
                        throw (new Exception("SQL : " + e.Source + " | " + e.Message));
                    }
                }
            }
            else if (Contype == "OLEDB")
            {
                using (OleDbTransaction tran = OleDbcon.BeginTransaction())
                {
                    try
                    {
                        using (OleDbCommand cmd = new OleDbCommand())
                        {
                            cmd.Connection = OleDbcon;
                            cmd.Transaction = tran;
                            cmd.CommandType = cmdtype;

                            int count = 0;

                            foreach (TransParams tp in l_tp)
                            {
                                cmd.Parameters.Clear();

                                if (tp.l_dp != null)
                                {
                                    foreach (dsParams dp in tp.l_dp)
                                        cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                                }

                                cmd.CommandText = tp.sql;

                                cmd.ExecuteNonQuery();

                                count++;

                                if (count % 5000 == 0)
                                {
                                    if (ProgressEvent != null)
                                    {
                                        ProgressEvent(count, l_tp.Count);
                                    }
                                }
                            }

                            if (ProgressEvent != null)
                            {
                                ProgressEvent(count, l_tp.Count);
                            }


                            tran.Commit();

                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        if (tran.Connection.State == ConnectionState.Open) { tran.Rollback(); }

                        throw (new Exception("SQL : " + e.Source + " | " + e.Message));
                    }
                }
            }
            else if (Contype == "ODBC")
            {
                using (OdbcTransaction tran = Odbccon.BeginTransaction())
                {
                    try
                    {
                        using (OdbcCommand cmd = new OdbcCommand())
                        {
                            cmd.Connection = Odbccon;
                            cmd.Transaction = tran;
                            cmd.CommandType = cmdtype;

                            int count = 0;

                            foreach (TransParams tp in l_tp)
                            {
                                cmd.Parameters.Clear();

                                if (tp.l_dp != null)
                                {
                                    foreach (dsParams dp in tp.l_dp)
                                        cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                                }

                                cmd.CommandText = tp.sql;

                                cmd.ExecuteNonQuery();

                                count++;

                                if (count % 5000 == 0)
                                {
                                    if (ProgressEvent != null)
                                    {
                                        ProgressEvent(count, l_tp.Count);
                                    }
                                }
                            }

                            if (ProgressEvent != null)
                            {
                                ProgressEvent(count, l_tp.Count);
                            }


                            tran.Commit();

                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        if (tran.Connection.State == ConnectionState.Open) { tran.Rollback(); }

                        throw (new Exception("SQL : " + e.Source + " | " + e.Message));
                    }
                }

            }
            else if (Contype == "MYSQL")
            {
                // The MySQL branch builds its own command here instead of using the shared
                // MySqlcmd, so parameters and command type do apply in transactions.
                using (MySqlTransaction tran = MySqlcon.BeginTransaction())
                {
                    try
                    {
                        using (MySqlCommand cmd = new MySqlCommand())
                        {
                            cmd.Connection = MySqlcon;
                            cmd.Transaction = tran;
                            cmd.CommandType = cmdtype;

                            int count = 0;

                            foreach (TransParams tp in l_tp)
                            {
                                cmd.Parameters.Clear();

                                if (tp.l_dp != null)
                                {
                                    foreach (dsParams dp in tp.l_dp)
                                        cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                                }

                                cmd.CommandText = tp.sql;

                                cmd.ExecuteNonQuery();

                                count++;

                                if (count % 5000 == 0)
                                {
                                    if (ProgressEvent != null)
                                    {
                                        ProgressEvent(count, l_tp.Count);
                                    }
                                }
                            }

                            if (ProgressEvent != null)
                            {
                                ProgressEvent(count, l_tp.Count);
                            }

                            tran.Commit();

                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        if (tran.Connection.State == ConnectionState.Open) { tran.Rollback(); }

                        throw (new Exception("SQL : " + e.Source + " | " + e.Message));
                    }
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Returns true only when the statement reports at least one affected row; zero rows, or
        /// the -1 providers return for statements that do not count rows, gives false.
        /// </summary>
        public bool RunQuery(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
        {
            if (Contype == "SQL")
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                    {
                        cmd.CommandType = cmdtype;

                        if (l_dp != null)
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        // Example: an UPDATE matching 3 rows returns 3 and yields true; one
                        // matching none returns 0 and yields false.
                        int i = cmd.ExecuteNonQuery();

                        if (i > 0)
                            return true;
                        else
                            return false;
                    }
                }
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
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
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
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
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
                }
            }
            else if (Contype == "MYSQL")
            {
                try
                {
                    // Reuses the shared command and sets only its text, so l_dp and cmdtype are
                    // not applied in the MySQL branch.
                    MySqlcmd.CommandText = sqlstring;

                    if (MySqlcmd.ExecuteNonQuery() > 0)
                        return true;
                }
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
                }
            }
            // Reached by the MySQL branch when no rows were affected and for an unrecognised
            // Contype.
            return false;
        }

        /// <summary>
        /// Returns the first column of the first row as a string, or "" when the query yields no
        /// row or an unrecognised Contype is set.
        /// </summary>
        public string GetStringValue(string sqlstring, List<dsParams> l_dp = null, CommandType cmdtype = CommandType.Text)
        {
            if (Contype == "SQL")
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(sqlstring, Sqlcon))
                    {
                        cmd.CommandType = cmdtype;

                        if (l_dp != null)
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        // ExecuteScalar returns null when there is no row; a database NULL comes
                        // back as DBNull.Value, whose ToString is already the empty string.
                        object dt = cmd.ExecuteScalar();

                        // Example: "select count(*) from t" on a 42-row table gives the boxed
                        // integer 42, returned as "42".
                        return object.Equals(dt, null) ? "" : dt.ToString();
                    }
                }
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        object dt = cmd.ExecuteScalar();

                        return object.Equals(dt, null) ? "" : dt.ToString();
                    }
                }
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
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
                        {
                            foreach (dsParams dp in l_dp)
                            {
                                cmd.Parameters.AddWithValue(dp.paramsname, dp.paramsvalue);
                            }
                        }

                        object dt = cmd.ExecuteScalar();

                        return object.Equals(dt, null) ? "" : dt.ToString();
                    }
                }
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
                }
            }
            else if (Contype == "MYSQL")
            {
                try
                {
                    // Reads the scalar through a full DataSet fill on the shared command rather
                    // than ExecuteScalar.
                    MySqlcmd.CommandText = sqlstring;

                    MySqlDataAdapter ada = new MySqlDataAdapter(MySqlcmd);

                    DataSet ds = new DataSet();

                    ada.Fill(ds);

                    // An empty first table, or a first cell whose string form is empty, falls
                    // through to the "" return at the end.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(ds.Tables[0].Rows[0][0].ToString()))
                            return ds.Tables[0].Rows[0][0].ToString();
                    }

                }
                catch (Exception e)
                {
                    throw (new Exception("SQL : " + sqlstring + " | " + e.Message));
                }
            }
            // Shared fallback for empty MySQL results and for an unrecognised Contype.
            return "";
        }


        #endregion

        /// <summary>
        /// Turns a value into a single-quoted SQL literal by replacing each straight quote with the
        /// typographic ’ rather than doubling it, so the stored text differs from the input.
        /// </summary>
        public string parsetext(string data)
        {
            // A null input becomes the empty literal ''.
            data = data == null ? "" : data;

            // Under the MYSQL dialect backslashes are doubled first, because MySQL treats them as
            // escapes; example: O'Brien becomes 'O’Brien', and a\b becomes 'a\\b' for MySQL.
            return "'"+ (Dbtype == "MYSQL" ? data.Replace("\\", "\\\\") : data).Replace("'","’") +"'";
        }

        /// <summary>
        /// Produces a dialect-specific date expression when the text parses as a date, and a plain
        /// quoted literal otherwise.
        /// </summary>
        public string parsedate(string data)
        {
            DateTime result;

            string str = "";
            try
            {
                // Parsing follows the current culture; the parsed value is reformatted as
                // yyyy-MM-dd HH:mm:ss for Oracle and SQL Server.
                result = Convert.ToDateTime(data);

                // Example: "2011-07-01" gives to_date('2011-07-01 00:00:00','yyyy-MM-dd
                // hh24:mi:ss') for Oracle and CONVERT(varchar(20),'2011-07-01 00:00:00',20) for
                // SQL; the MySQL form embeds the original text, not the reformatted value.
                if (Dbtype == "ORACLE")
                    str = "to_date('" + result.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
                else if (Dbtype == "SQL")
                    str = "CONVERT(varchar(20),'" + result.ToString("yyyy-MM-dd HH:mm:ss") + "',20)";
                else if (Dbtype == "MYSQL")
                    str = "DATE_FORMAT('" + data + "','%Y-%m-%d %H:%i:%s')";
                else
                    str = "'" + data.Replace("'", "’") + "'";
            }
            catch
            {
                // Text that fails to parse as a date is returned as a quoted literal with straight
                // quotes replaced by ’.
                return "'" + data.Replace("'", "’") + "'";
            }

            return str;

        }

        /// <summary>
        /// Trims the value and quotes it for the current dialect, turning anything that parses as a
        /// date into a date expression; empty or null input gives ''.
        /// </summary>
        public string parse(string data)
        {
            // Whitespace-only input is not empty here, so it is trimmed to "" and ends up as the
            // literal '' through the fallback branches.
            if (!string.IsNullOrEmpty(data))
            {
                data = data.Trim();

                // Each dialect branch tries a date conversion first, so text such as "2011-07-01"
                // meant as a plain string still becomes a date expression.
                if (Dbtype == "ORACLE")
                {
                    try
                    {
                        DateTime result = Convert.ToDateTime(data);

                        return "to_date('" + result.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy-MM-dd hh24:mi:ss')";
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
                        DateTime result = Convert.ToDateTime(data);

                        return "CONVERT(varchar(20),'" + result.ToString("yyyy-MM-dd HH:mm:ss") + "',20)";
                    }
                    catch
                    {
                        return "'" + data.Replace("'", "’") + "'";
                    }
                }
                else if (Dbtype == "MYSQL")
                {
                    try
                    {
                        DateTime result = Convert.ToDateTime(data);

                        // The parsed value only confirms the text is a date; the trimmed input
                        // itself is placed in DATE_FORMAT, and unlike parsetext, backslashes are
                        // not doubled.
                        return "DATE_FORMAT('" + data + "','%Y-%m-%d %H:%i:%s')";
                    }
                    catch
                    {
                        return "'" + data.Replace("'", "’") + "'";
                    }
                }
                else
                    return "'" + data.Replace("'", "’") + "'";
            }
            else
                return "''";
        }

        /// <summary>
        /// Accepts only the exact form yyyy-MM-dd for a real calendar date; "2011-07-01" passes,
        /// "2011-7-1" fails on length and "2011-02-30" fails the conversion.
        /// </summary>
        public bool CheckDateString(string as_date)
        {
            as_date = as_date.Trim();

            // Ten characters is the only length yyyy-MM-dd can have, so this rejects most other
            // forms before parsing.
            if (as_date.Length != 10) return false;
            // Substring indexes 4 and 7 are where the two dashes of yyyy-MM-dd sit.
            if (as_date.Substring(4, 1) != "-" || as_date.Substring(7, 1) != "-") return false;

            try
            {
                // The round-trip check rejects text that parses but is not already in canonical
                // form.
                if (Convert.ToDateTime(as_date).ToString("yyyy-MM-dd") != as_date) return false;
            }
            catch
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Checks for an optionally signed decimal: at most one leading minus, at most one dot, and
        /// at least one digit; "-1.5" and ".5" pass, while "1.2.3", "-" and "" fail.
        /// </summary>
        public bool IsNum(string str)
        {
            str = str.Trim();

            // Counts dots seen; only the first dot is accepted, and a second one falls to the
            // digit test and fails.
            int dotIndex = 0;

            bool hasDigit = false;

            for (int i = 0; i < str.Length; i++)
            {
                // A minus is allowed only at index 0; elsewhere it fails the digit test below.
                if (i == 0 && str.Substring(i, 1) == "-")
                {
                }
                else if (str.Substring(i, 1) == "." && dotIndex == 0)
                {
                    // char.IsNumber also accepts other Unicode numeric characters, such as
                    // full-width digits, not only 0-9.
                    dotIndex++;
                }
                else if (!char.IsNumber(str, i))
                    return false;
                else
                    hasDigit = true;
            }

            // Requires a digit so that strings made only of a sign or dot, such as "-." or ".",
            // are rejected.
            return hasDigit;
        }

        /// <summary>
        /// Wraps a column or expression, not a literal, in the dialect's function that formats the
        /// time part as hours:minutes:seconds; other dialects get the trimmed input back.
        /// </summary>
        public string parseTime(string data)
        {
            data = data.Trim();

            // Straight quotes inside the expression are swapped for ’ before it is embedded
            // unquoted.
            if (!string.IsNullOrEmpty(data))
                data = data.Replace("'", "’");

            // Example: a column named t gives to_char(t,'hh24:mi:ss') for Oracle,
            // convert(varchar(8),t,24) for SQL and DATE_FORMAT(t,'%T') for MySQL.
            if (Dbtype == "ORACLE")
                return "to_char(" + data + ",'hh24:mi:ss')";
            else if (Dbtype == "SQL")
                return "convert(varchar(8)," + data + ",24)";
            else if (Dbtype == "MYSQL")
                return "DATE_FORMAT(" + data + ",'%T')";
            else
                return data;
        }


        /// <summary>
        /// Only Oracle gets the yyyy-mm-dd to_char wrapper; every other dialect returns the field
        /// name unchanged.
        /// </summary>
        public string date_to_char(string field)
        {
            if (Dbtype == "ORACLE")
                return "to_char(" + field + ",'yyyy-mm-dd')";
            else
                return field;
        }

        /// <summary>
        /// Wraps a query so it returns one page, with pageindex starting at 1; non-positive page
        /// values, empty SQL or an unrecognised dialect return sqlstr unchanged.
        /// </summary>
        public string datapagerSql(int pageindex, int pagesize, string sqlstr, string idname)// 如果是 sqlserver idname为主键字段名 用于排序
        {
            string resultString = sqlstr;

            if (!string.IsNullOrEmpty(sqlstr))
            {

                if (Dbtype == "ORACLE")
                {
                    // Example for page 3 of size 10: the inner query keeps rownum <= 30 and the
                    // outer one keeps r > 20, giving rows 21 to 30.
                    if (pageindex > 0 && pagesize > 0)
                        resultString = @"select * from (select rownum r, ZZZZ.* from (" + sqlstr + ") ZZZZ where rownum <= " + (pageindex * pagesize).ToString() + ") zzz where zzz.r > " + ((pageindex - 1) * pagesize).ToString();
                }
                else if (Dbtype == "SQL")
                {
                    // SQL Server paging needs idname for ROW_NUMBER ordering; without it no paging
                    // is applied. Page 3 of size 10 selects ROWNUM_tmp between 21 and 30.
                    if (pageindex > 0 && pagesize > 0 && !string.IsNullOrEmpty(idname))
                        resultString = @"select TMPTABLE2.* from (select TMPTABLE1.*,ROW_NUMBER() OVER(ORDER BY TMPTABLE1." + idname + ") ROWNUM_tmp from (" + sqlstr + ") TMPTABLE1) TMPTABLE2 where TMPTABLE2.ROWNUM_tmp between " + ((pageindex - 1) * pagesize + 1).ToString() + " and " + (pageindex * pagesize).ToString();
                }
                else if (Dbtype == "MYSQL")
                {
                    // LIMIT takes an offset then a count: page 3 of size 10 gives LIMIT 20,10.
                    if (pageindex > 0 && pagesize > 0)
                        resultString = @"select * from (" + sqlstr + ") TMPTABLE1 LIMIT " + ((pageindex - 1) * pagesize).ToString() + "," + pagesize.ToString();
                }
            }

            // Unpaged results keep the caller's original SQL text, including any ordering it had.
            return resultString;
        }

        /// <summary>
        /// Joins SQL expressions into one string expression in the current dialect; an unrecognised
        /// dialect yields "".
        /// </summary>
        public string AppendStringInSql(string[] data)
        {
            StringBuilder constr = new StringBuilder();

            // Oracle joins with ||, SQL Server with +, so {"a","b"} gives "a || b" or "a + b".
            if (Dbtype != "MYSQL")
            {
                foreach (string str in data)
                {
                    if (Dbtype == "ORACLE")
                    {
                        constr.Append((constr.Length == 0 ? "" : " || ") + str);
                    }
                    else if (Dbtype == "SQL")
                    {
                        constr.Append((constr.Length == 0 ? "" : " + ") + str);
                    }
                }
            }
            else
            {
                // MySQL uses a CONCAT call instead of an operator: {"a","b"} builds CONCAT(a,b,
                // and the trailing comma is removed below.
                constr.Append("CONCAT(");

                foreach (string str in data)
                {
                    constr.Append(str + ",");
                }

                // Drops the last character, the comma after the final argument, before the closing
                // parenthesis is added.
                if (constr.Length > 6) constr.Length -= 1;


                constr.Append(")");
            }

            return constr.ToString();
        }

        /// <summary>
        /// Returns the dialect's current date-time expression, or null for an unrecognised dialect,
        /// which callers concatenating SQL must handle.
        /// </summary>
        public string ParseGetdate()
        {
            if (Dbtype == "ORACLE")
                return "sysdate";
            else if (Dbtype == "SQL")
                return "getdate()";
            else if (Dbtype == "MYSQL")
                return "now()";
            else
                return null;
        }
        /// <summary>
        /// DataAccess.MonthLastDay用法
        /// string month_last_day = "(" + da.MonthLastDay(Convert.ToDateTime("2011-07-01")) + ")";  demo
        /// </summary>
        public string MonthLastDay(DateTime month)
        {
            // Each branch returns a parenthesised subquery that yields the last day of the given
            // month.
            if (Dbtype == "ORACLE")
            {
                // The date is written in a day-month-year pattern with a month marker for Oracle's
                // last_day, then the result is formatted as yyyy-mm-dd.
                return "(select to_char(last_day('" + month.ToString("dd-MM月-yy") + "'), 'yyyy-mm-dd') from dual)";
            }
            else if (Dbtype == "SQL")
            {
                // Counts whole months from day 0, adds one to get the first day of the next month,
                // subtracts 3 ms and converts to a date; for 2011-07-15 this gives 2011-07-31. The
                // DateTime is embedded using its default ToString format.
                return "(select CONVERT(date,(Select dateadd(ms,-3,DATEADD(mm, DATEDIFF(m,0,'" + month + "')+1, 0))),111))";
            }
            else if (Dbtype == "MYSQL")
            {
                // MySQL's last_day receives the DateTime's default string form, so the result
                // depends on that format being one the server accepts.
                return "(select last_day('" + month + "'))";
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Name and value pair handed to AddWithValue by the query methods; the value's .NET type
    /// decides the provider parameter type.
    /// </summary>
    public class dsParams
    {
        public string paramsname = string.Empty;

        /// <summary>
        /// A null value is passed to AddWithValue as is.
        /// </summary>
        public object paramsvalue = null;

        public dsParams(string _paramsname, object _paramsvalue)
        {
            paramsname = _paramsname;

            paramsvalue = _paramsvalue;
        }
    }

    /// <summary>
    /// One statement of a TransRunQuery batch together with its parameters.
    /// </summary>
    public class TransParams
    {
        public string sql = string.Empty;

        public List<dsParams> l_dp = new List<dsParams>();

        public TransParams(string _sql, List<dsParams> _l_dp)
        {
            sql = _sql;

            // Replaces the default empty list with the argument, so l_dp may be null;
            // TransRunQuery checks for null before adding parameters.
            l_dp = _l_dp;
        }
    }

}
