/*
 * Exercises DataAccess against the test database: positional parameter binding in inserts, table
 * reads and scalar reads, all-or-nothing batches through TransRunQuery, and a ZipHelper
 * compress/decompress round trip. Each database test gets its connection from Open, which rebuilds
 * that test's own table first, and disposes the connection when its using block ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Corelib;
using Xunit;

namespace Tests.Core
{
    public class DataAccessTests
    {
        /// <summary>
        /// Drops and recreates the table so every run starts empty, whatever earlier runs left
        /// behind. The name is joined into the SQL text, so only literal table names from these
        /// tests should be passed. The caller owns the returned connection and must dispose it.
        /// </summary>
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
                // Values bind by position to the ? marks in list order, with every dsParams name
                // left empty. The apostrophe in O'Brien travels as a parameter value rather than
                // SQL text, and it is read back unchanged below.
                Assert.True(da.RunQuery("insert into T_PARAMS (id, name) values (?, ?)",
                    new List<dsParams> { new dsParams("", 1), new dsParams("", "O'Brien") }));
                da.RunQuery("insert into T_PARAMS (id, name) values (?, ?)",
                    new List<dsParams> { new dsParams("", 2), new dsParams("", "second") });

                DataTable dt = da.GetTable("select id, name from T_PARAMS where id > ? order by id", new List<dsParams> { new dsParams("", 0) });
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal("O'Brien", dt.Rows[0]["name"].ToString());
                Assert.Equal("second", da.GetStringValue("select name from T_PARAMS where id = ?", new List<dsParams> { new dsParams("", 2) }));
                // No row has id 9, and GetStringValue is expected to return an empty string here
                // rather than null or an exception.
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

                // The first insert (id 3) is valid, but the second repeats primary key 1, so the
                // batch throws. A count still of 2 afterwards shows that id 3 was not kept either.
                Assert.ThrowsAny<Exception>(() => da.TransRunQuery(new List<TransParams>
                {
                    new TransParams("insert into T_TRANS (id, name) values (?, ?)", new List<dsParams> { new dsParams("", 3), new dsParams("", "c") }),
                    new TransParams("insert into T_TRANS (id, name) values (?, ?)", new List<dsParams> { new dsParams("", 1), new dsParams("", "duplicate key") })
                }));
                Assert.Equal("2", da.GetStringValue("select count(*) from T_TRANS"));
            }
        }

        [Fact]
        public void ZipHelperRoundTrips()
        {
            // Mixes non-ASCII characters with 500 repeated x's, so the round trip checks both the
            // text encoding and a payload that compresses.
            string text = "对账单 statement " + new string('x', 500);
            string packed = ZipHelper.Compress(text);
            Assert.NotEqual(text, packed);
            Assert.Equal(text, ZipHelper.Decompress(packed));
        }
    }
}
