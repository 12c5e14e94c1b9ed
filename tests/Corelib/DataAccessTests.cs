using System;
using System.Collections.Generic;
using System.Data;
using Corelib;
using Xunit;

namespace Tests.Core
{
    public class DataAccessTests
    {
        static DataAccess Open(string table)
        {
            var da = Db.Corelib();
            da.RunQuery("drop table if exists " + table);
            da.RunQuery("create table " + table + " (id int primary key, name varchar(40), created datetime)");
            return da;
        }

        [Fact]
        public void PositionalParametersBindInEveryQueryMethod()
        {
            using (var da = Open("T_PARAMS"))
            {
                Assert.True(da.RunQuery("insert into T_PARAMS (id, name) values (?, ?)",
                    new List<dsParams> { new dsParams("", 1), new dsParams("", "O'Brien") }));
                da.RunQuery("insert into T_PARAMS (id, name) values (?, ?)",
                    new List<dsParams> { new dsParams("", 2), new dsParams("", "second") });

                DataTable dt = da.GetTable("select id, name from T_PARAMS where id > ? order by id", new List<dsParams> { new dsParams("", 0) });
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal("O'Brien", dt.Rows[0]["name"].ToString());
                Assert.Equal("second", da.GetStringValue("select name from T_PARAMS where id = ?", new List<dsParams> { new dsParams("", 2) }));
                Assert.Equal("", da.GetStringValue("select name from T_PARAMS where id = ?", new List<dsParams> { new dsParams("", 9) }));
            }
        }

        [Fact]
        public void TransRunQueryCommitsAllOrNothing()
        {
            using (var da = Open("T_TRANS"))
            {
                Assert.True(da.TransRunQuery(new List<TransParams>
                {
                    new TransParams("insert into T_TRANS (id, name) values (?, ?)", new List<dsParams> { new dsParams("", 1), new dsParams("", "a") }),
                    new TransParams("insert into T_TRANS (id, name) values (?, ?)", new List<dsParams> { new dsParams("", 2), new dsParams("", "b") })
                }));
                Assert.Equal("2", da.GetStringValue("select count(*) from T_TRANS"));

                Assert.ThrowsAny<Exception>(() => da.TransRunQuery(new List<TransParams>
                {
                    new TransParams("insert into T_TRANS (id, name) values (?, ?)", new List<dsParams> { new dsParams("", 3), new dsParams("", "c") }),
                    new TransParams("insert into T_TRANS (id, name) values (?, ?)", new List<dsParams> { new dsParams("", 1), new dsParams("", "duplicate key") })
                }));
                Assert.Equal("2", da.GetStringValue("select count(*) from T_TRANS"));
            }
        }

        [Fact]
        public void OracleDialectHelpersRunOnTheServer()
        {
            using (var da = Open("T_DIALECT"))
            {
                da.RunQuery("insert into T_DIALECT (id, name, created) values (1, " + da.parsetext("it's") + ", " + da.parsedate("2024-02-03 04:05:06") + ")");
                da.RunQuery("insert into T_DIALECT (id, name, created) values (2, " + da.parse("not a date") + ", " + da.parse("2024-03-01") + ")");
                da.RunQuery("insert into T_DIALECT (id, name, created) values (3, " + da.parsetext(null) + ", " + da.ParseGetdate() + ")");

                Assert.Equal("it’s", da.GetStringValue("select name from T_DIALECT where id = 1"));
                Assert.Equal("2024-02-03 04:05:06", Convert.ToDateTime(da.GetStringValue("select created from T_DIALECT where id = 1")).ToString("yyyy-MM-dd HH:mm:ss"));
                Assert.Equal("not a date", da.GetStringValue("select name from T_DIALECT where id = 2"));
                Assert.Equal("2024-03-01", da.GetStringValue("select " + da.date_to_char("created") + " from T_DIALECT where id = 2"));
                Assert.Equal("", da.GetStringValue("select name from T_DIALECT where id = 3"));
                Assert.Equal(DateTime.Now.Year, Convert.ToDateTime(da.GetStringValue("select created from T_DIALECT where id = 3")).Year);
                Assert.Equal("2-not a date", da.GetStringValue("select " + da.AppendStringInSql(new[] { "id", "'-'", "name" }) + " from T_DIALECT where id = 2"));

                DataTable page = da.GetTable(da.datapagerSql(2, 2, "select id from T_DIALECT order by id", "id"));
                Assert.Single(page.Rows);
                Assert.Equal("3", page.Rows[0]["id"].ToString());
            }
        }

        [Fact]
        public void UnknownConnectionTypeIsRefused()
        {
            var ex = Assert.ThrowsAny<Exception>(() => new DataAccess("ORACLE", "NONE", ""));
            Assert.Equal("没有此连接类型！", ex.Message);
        }

        [Fact]
        public void ZipHelperRoundTrips()
        {
            string text = "对账单 statement " + new string('x', 500);
            string packed = ZipHelper.Compress(text);
            Assert.NotEqual(text, packed);
            Assert.Equal(text, ZipHelper.Decompress(packed));
        }
    }
}
