// Example: a caller of SqlDB's SqlDBClient. Runs two statements with parameters and one with a mistake
// through the SQL-over-WCF service (App.config: its stand-in stubs/SqlDB on 127.0.0.1:8111) and prints the
// rows, the XML and the server's report of the mistake.
using System;
using System.Data;
using System.ServiceModel;
using System.Text;
using Statement_Nightjob.SqlDB;

static class Program
{
    static void Main()
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        var client = new SqlDBClient("SqlDB");
        Run(client, "select EB_STORE_ID, EB_DESC from EB_STORE where EB_FLOOR_ID = ? order by EB_STORE_ID", "F1");
        Run(client, "select i.EB_DESC, o.EB_DESC, o.EB_SCORE from EB_MANAGEMENT_ITEM i join EB_ITEM_OPTION o on o.EB_ITEM_ID = i.EB_ITEM_ID"
            + " where i.EB_TYPE_ID = ? and o.EB_SCORE < ? order by o.EB_OPTION_ID", "T01", "0");
        Run(client, "select EB_DESC from EB_STORE where EB_FLOR_ID = ?", "F2");
        client.Close();
    }

    static void Run(SqlDBClient client, string sql, params string[] values)
    {
        Console.WriteLine("> " + sql + "  with " + string.Join(", ", values));
        var ps = new dsParams[values.Length];
        for (int i = 0; i < values.Length; i++) ps[i] = new dsParams { paramsname = "p" + i, paramsvalue = values[i] };
        try
        {
            string xml;
            DataTable table = client.GetXmlTable(sql, ps, null, "", out xml);
            foreach (DataRow row in table.Rows) Console.WriteLine("  row: " + string.Join(" | ", row.ItemArray));
            Console.WriteLine("  xml: " + xml.Replace("\r", "").Replace("\n", "").Replace("  ", ""));
        }
        catch (FaultException ex)
        {
            Console.WriteLine("  server reports: " + ex.Message);
        }
    }
}
