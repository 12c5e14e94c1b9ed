/*
 * Runs one parameterised query through the SQL service and checks both the returned DataTable and
 * its XML form. It then sends a query that names an unknown column and expects the database error
 * to come back as a SOAP fault.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using Statement_Nightjob.SqlDB;
using Xunit;

namespace Tests.Wcf
{
    // SqlDB's SqlDBClient against the SQL-over-WCF stand-in (stubs/SqlDB on 127.0.0.1:8111, database accessment).
    public class SqlDBTests
    {
        [Fact]
        public void GetXmlTable_AnswersTheRowsOfTheStatementWithItsParameter_AndReportsAMistake()
        {
            var client = new SqlDBClient(new BasicHttpBinding(), new EndpointAddress(
                (Environment.GetEnvironmentVariable("SQLDB_URL") ?? "http://127.0.0.1:8111/") + "SqlDB.svc"));
            string xml;
            // The dsParams entry supplies F2 for the ? placeholder, and exactly one store, S201,
            // is expected back.
            DataTable table = client.GetXmlTable("select EB_STORE_ID, EB_DESC from EB_STORE where EB_FLOOR_ID = ?",
                new[] { new dsParams { paramsname = "floor", paramsvalue = "F2" } }, null, "", out xml);
            Assert.Equal("S201", Assert.Single(table.Rows.Cast<DataRow>())["EB_STORE_ID"]);
            Assert.Contains("<EB_STORE_ID>S201</EB_STORE_ID>", xml);

            var fault = Assert.ThrowsAny<FaultException>(() => client.GetXmlTable("select EB_NONE from EB_STORE", null, null, "", out xml));
            Assert.Contains("Unknown column 'EB_NONE'", fault.Message);
        }
    }
}
