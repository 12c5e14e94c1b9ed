/*
 * Builds ODBC connection strings for the local test database and hands out a new DataAccess in
 * ORACLE mode for a chosen database, defaulting to corelib; callers dispose what they get.
 */
using System;

namespace Tests
{
    // The private MariaDB that scripts/db.sh starts (sql_mode=ORACLE), reached through ODBC.
    public static class Db
    {
        public static string ConnectionString(string database)
        {
            // The DB_PORT environment variable overrides the port, which falls back to 3316 when
            // it is unset.
            return "Driver={MariaDB Unicode};Server=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("DB_PORT") ?? "3316")
                + ";Database=" + database + ";User=app;Password=app;Option=3;";
        }

        public static global::Corelib.DataAccess Corelib(string database = "corelib")
        {
            return new global::Corelib.DataAccess("ORACLE", "ODBC", ConnectionString(database));
        }
    }
}
