/*
 * Checks that the licence service refuses an upload and answers CheckTime within a minute of local
 * time.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using LicenseCheck.DBService;
using Xunit;

namespace Tests.Wcf
{
    // LicenseCheck's TT_Check_V2Client against the licence server's stand-in (stubs/LicenseServer on 127.0.0.1:8112).
    public class LicenseCheckTests
    {
        [Fact]
        public void UpData_IsRefused_AndCheckTime_IsTheServersClock()
        {
            // A LICENSESERVER_URL override must end with a slash, since the service file name is
            // appended without one.
            var client = new TT_Check_V2Client(new BasicHttpBinding(), new EndpointAddress(
                (Environment.GetEnvironmentVariable("LICENSESERVER_URL") ?? "http://127.0.0.1:8112/") + "TT_Check_V2.svc"));
            Assert.False(client.UpData(new byte[] { 1, 2, 3 }, "ANY-LICENCE"));
            // ParseExact throws on any other format, which fails the test.
            DateTime time = DateTime.ParseExact(client.CheckTime(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
    }
}
