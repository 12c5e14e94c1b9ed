/*
 * Converts between text and gzip-compressed Base64. The string overloads wrap the byte overloads:
 * on the way in they encode UTF-8, then gzip, then Base64, and on the way out they reverse those
 * steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Corelib
{
    public class ZipHelper
    {
        public static string Compress(string str)
        {
            return Convert.ToBase64String(Compress(Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(str)))));
        }

        public static string Decompress(string str)
        {
            return Encoding.UTF8.GetString(Decompress(Convert.FromBase64String(str)));
        }

        public static byte[] Compress(byte[] bytes)
        {
            using (var ms = new MemoryStream())
            {
                GZipStream gs = new GZipStream(ms, CompressionMode.Compress);
                gs.Write(bytes, 0, bytes.Length);
                // Closing writes the final gzip block and footer into ms, and reading ms before
                // this would return truncated data. ToArray still works on the closed stream.
                gs.Close();
                return ms.ToArray();

            }
        }

        public static byte[] Decompress(byte[] bytes)
        {
            using (MemoryStream outS = new MemoryStream())
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    GZipStream gs = new GZipStream(ms, CompressionMode.Decompress);
                    gs.CopyTo(outS);
                    gs.Close();
                    return outS.ToArray();

                }
            }
        }


    }
}
