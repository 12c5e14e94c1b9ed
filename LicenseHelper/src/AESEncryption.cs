/*
 * Encrypts strings to Base64 and decrypts them back with Rijndael in ECB mode with zero padding,
 * and separately gunzips Base64 or raw bytes. Both cipher directions build the same algorithm
 * setup from getKey and _key1, so text encrypted by AESEncrypt round-trips through either
 * AESDecryptToString overload. The decompression helpers are independent of the cipher path.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.IO.Compression;
using System.Web;
using System.Globalization;

namespace LicenseHelper
{
    class AESEncryption
    {
        /// <summary>
        /// Returns Base64 of the ciphertext; the UTF-8 input is zero-padded up to a multiple of the
        /// 16-byte block.
        /// </summary>
        public static string AESEncrypt(string plainText)
        {
            //建立加密演算法的物件
            SymmetricAlgorithm sa = Rijndael.Create();

            //把字串轉成位元陣列
            byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);
            string key = getKey();
            //設定金鑰及iv向量
            sa.Key = Encoding.UTF8.GetBytes(key);
            sa.IV = _key1;

            sa.BlockSize = 128;
            sa.Padding = PaddingMode.Zeros;
            sa.Mode = CipherMode.ECB;

            //存放加密後的byte陣列
            MemoryStream mStream = new MemoryStream();

            //建立加密轉換的物件
            CryptoStream cStream = new CryptoStream(mStream,
                sa.CreateEncryptor(), CryptoStreamMode.Write);

            //進行加密
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the last padded block; reading mStream before it would miss
            // that block.
            cStream.FlushFinalBlock();

            //宣告一個位元陣列，並存入加密後的內容
            byte[] cut = mStream.ToArray();

            //關閉CryptoStream
            cStream.Close();

            //關閉MemoryStream
            mStream.Close();

            //回傳加密後的Base64字串
            return Convert.ToBase64String(cut);
        }

        /// <summary>
        /// The output buffer is sized to the ciphertext length, which is enough because zero
        /// padding never makes plaintext longer than ciphertext. TrimEnd then strips the padding
        /// zeros, along with any NUL characters the original text ended with.
        /// </summary>
        public static string AESDecryptToString(byte[] cipherText)
        {
            //建立解密演算法的物件
            SymmetricAlgorithm sa = Rijndael.Create();

            //設定金鑰及iv向量
            sa.Key = Encoding.UTF8.GetBytes(getKey());
            sa.IV = _key1;
            sa.BlockSize = 128;
            sa.Padding = PaddingMode.Zeros;
            sa.Mode = CipherMode.ECB;

            //將解密後的資料放到data陣列裡
            byte[] data = new byte[cipherText.Length];

            //存放加密的位元資料
            MemoryStream mStream = new MemoryStream(cipherText);

            //建立解密轉換的物件
            CryptoStream cStream = new CryptoStream(mStream,
                sa.CreateDecryptor(),
                CryptoStreamMode.Read);

            //進行解密
            cStream.Read(data, 0, data.Length);

            //關閉CryptoStream
            cStream.Close();

            //關閉MemoryStream
            mStream.Close();

            //回傳解密後的資料
            return Encoding.UTF8.GetString(data).TrimEnd('\0');
        }

        /// <summary>
        /// Expects the Base64 text produced by AESEncrypt; invalid Base64 makes FromBase64String
        /// throw.
        /// </summary>
        public static string AESDecryptToString(string cipherText)
        {
            return AESDecryptToString(System.Convert.FromBase64String(cipherText)); ;
        }

        /// <summary>
        /// 解压缩byte[]
        /// </summary>
        public static byte[] Decompress(byte[] bytes)
        {
            using (var stream = new MemoryStream())
            {
                using (var sStream = new MemoryStream(bytes))
                {
                    using (var gzip = new GZipStream(sStream, CompressionMode.Decompress))
                    {
                        gzip.CopyTo(stream);
                        // Closing only the gzip stream leaves the outer stream readable, so
                        // ToArray still returns the full decompressed bytes.
                        gzip.Close();
                        return stream.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// 解压缩string
        /// </summary>
        public static string Decompress(string str)
        {
            // Reverses Base64 then GZip, and reads the result as UTF-8.
            return Encoding.UTF8.GetString(Decompress(System.Convert.FromBase64String(str)));
        }

        private static byte[] _key1 = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Builds the key text by chaining sin, sinh, truncate and tanh, concatenating the four
        /// results, dropping dots, and taking 32 characters starting at index 2. Invariant culture
        /// keeps '.' as the decimal separator, so the Replace works the same in every locale.
        /// Substring throws if fewer than 34 characters remain.
        /// </summary>
        private static string getKey()
        {
            double a = Math.Abs(Math.Sin(4.205));
            double b = Math.Abs(Math.Sinh(a));
            double c = Math.Abs(Math.Truncate(b));
            double d = Math.Abs(Math.Tanh(c));
            return (b.ToString(CultureInfo.InvariantCulture) + a.ToString(CultureInfo.InvariantCulture) + c.ToString(CultureInfo.InvariantCulture) + d.ToString(CultureInfo.InvariantCulture)).Replace(".", "").Substring(2, 32);
        }
    }
}
