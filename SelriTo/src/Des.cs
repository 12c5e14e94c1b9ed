/*
 * Encrypts and decrypts strings with DES inside an ASP.NET request. DESEnCode URL-encodes the
 * text, encrypts its UTF-8 bytes with an 8-character key that also serves as the IV, and returns
 * uppercase hex. DESDeCode parses that hex, decrypts it and URL-decodes the result. Both read
 * HttpContext.Current, so they need a live request.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Web;

/// <summary>
/// DES 加解密
/// </summary>
public class Des
{
    //加密
    public static string DESEnCode(string pToEncrypt, string sKey)
    {
        // The key is forced to exactly 8 characters, the DES key size: longer keys are cut and
        // shorter ones padded with '0', so "abc" becomes "abc00000".
        if (sKey.Length > 8)
            sKey = sKey.Substring(0, 8);
        else if (sKey.Length < 8)
        {
            while (sKey.Length < 8)
            {
                sKey += "0";
            }
        }

        pToEncrypt = HttpContext.Current.Server.UrlEncode(pToEncrypt);//编码
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        byte[] byArrToEncrypt = (System.Text.Encoding.GetEncoding("UTF-8")).GetBytes(pToEncrypt);
        des.Key = Encoding.ASCII.GetBytes(sKey);
        des.IV = Encoding.ASCII.GetBytes(sKey);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(byArrToEncrypt, 0, byArrToEncrypt.Length);
        // Writes the padded final block; without it the stream would hold only the full blocks.
        cs.FlushFinalBlock();
        StringBuilder ret = new StringBuilder();
        foreach (byte b in ms.ToArray())
        {
            // Each byte becomes two uppercase hex digits, so 16 cipher bytes give a 32-character
            // string.
            ret.AppendFormat("{0:X2}", b);
        }
        return ret.ToString();

    }
    //解密
    public static string DESDeCode(string pToDecrypt, string sKey)
    {
        if (sKey.Length > 8)
            sKey = sKey.Substring(0, 8);
        else if (sKey.Length < 8)
        {
            while (sKey.Length < 8)
            {
                sKey += "0";
            }
        }

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // Each pair of hex characters becomes one byte, so "0A" gives 10; an odd trailing
        // character is dropped.
        byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
        for (int x = 0; x < pToDecrypt.Length / 2; x++)
        {
            int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
            inputByteArray[x] = (byte)i;
        }
        des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
        des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        cs.FlushFinalBlock();
        return System.Web.HttpContext.Current.Server.UrlDecode(System.Text.Encoding.Default.GetString(ms.ToArray()));
    }
}
