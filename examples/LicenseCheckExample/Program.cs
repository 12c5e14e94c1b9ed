// Example: a caller of LicenseCheck's TT_Check_V2Client. Sends one licence to the licence server
// (App.config: its stand-in stubs/LicenseServer on 127.0.0.1:8112) and asks for its time; prints both answers.
using System;
using System.Text;
using LicenseCheck.DBService;

static class Program
{
    static void Main()
    {
        var client = new TT_Check_V2Client("TT_Check_V2");
        bool accepted = client.UpData(Encoding.UTF8.GetBytes("host=" + Environment.MachineName), "EXAMPLE-LICENCE");
        Console.WriteLine("UpData: " + accepted + (accepted ? " (licence accepted)" : " (the licence server refuses the licence)"));
        Console.WriteLine("CheckTime: " + client.CheckTime());
        client.Close();
    }
}
