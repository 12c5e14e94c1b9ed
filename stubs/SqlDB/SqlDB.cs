// Stand-in for the SQL-over-WCF service that SqlDB's SqlDBClient calls (contract ISqlDB as the client
// declares it): runs the statement with its parameters (positional ?) on the project's MariaDB through ODBC
// (Corelib.DataAccess), one page of it when LimitInfo names one, on the database Web.config gives the branch
// (imsbranch empty: DbConnectionString; else DbConnectionString.<imsbranch>), and answers the table and its
// XML. A statement the database refuses comes back to the caller as a fault with the database's message.
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.ServiceModel;
using Statement_Nightjob.SqlDB;

namespace SqlDBOperation
{
    public class SqlDB : ISqlDB
    {
        public DataTable GetXmlTable(string sqlstring, dsParams[] l_dp, LimitInfo limit, string imsbranch, out string strxml)
        {
            string connect = ConfigurationManager.AppSettings["DbConnectionString" + (string.IsNullOrEmpty(imsbranch) ? "" : "." + imsbranch)];
            if (connect == null) throw new FaultException("unknown branch: " + imsbranch);
            using (var db = new Corelib.DataAccess(null, null, connect))
            {
                if (limit != null) sqlstring = db.datapagerSql(limit.PageIndex, limit.PageLimit, sqlstring, null);
                var ps = new List<Corelib.dsParams>();
                foreach (dsParams p in l_dp ?? new dsParams[0]) ps.Add(new Corelib.dsParams(p.paramsname, p.paramsvalue));
                DataTable dt = db.GetTable(sqlstring, ps);
                dt.TableName = "Table";
                var xml = new StringWriter();
                dt.WriteXml(xml);
                strxml = xml.ToString();
                return dt;
            }
        }
    }
}
