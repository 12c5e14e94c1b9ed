// Stand-in for the licence server that LicenseCheck's TT_Check_V2Client calls (contract ITT_Check_V2):
// it grants no licence (UpData answers false whatever it is sent) and answers CheckTime with its own clock.
using System;

namespace LicenseServer
{
    public class TT_Check_V2 : LicenseCheck.DBService.ITT_Check_V2
    {
        public bool UpData(byte[] bytes, string License)
        {
            return false;
        }

        public string CheckTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
