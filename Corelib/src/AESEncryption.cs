/*
 * Encrypts text and reverses it. AESEncrypt gzip-compresses the input through ZipHelper, encrypts
 * the UTF-8 bytes of that Base64 text with Rijndael and returns Base64, and AESDecrypt undoes
 * those steps in reverse order. Both methods must keep the same mode, padding and key from getKey,
 * or stored values stop decrypting. Null or empty input is returned unchanged, and any inner
 * failure is replaced by a generic Exception with a fixed message.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Corelib
{
    public class AESEncryption
    {
        private static byte[] _key1 = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

        public static string AESEncrypt(string plainText)
        {
            if (!string.IsNullOrEmpty(plainText))
            {
                try
                {
                    // Compressing first yields Base64 text, which never contains a zero byte, so
                    // AESDecrypt can safely trim trailing zeros.
                    plainText = ZipHelper.Compress(plainText);
                    var rDel = Rijndael.Create();
                    byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);
                    // The Key setter accepts only 16, 24 or 32 bytes, so the string from getKey
                    // must encode to one of those lengths or this throws into the generic failure
                    // below.
                    rDel.Key = Encoding.UTF8.GetBytes(getKey());
                    rDel.IV = _key1;
                    rDel.BlockSize = 128; //AES是分组密码，以分组为单位处理数据，所以，在加密或解密的过程中，为保证敏感数据不被破解，还要将该过程末尾不足一个分组长度的报文按照某种规则填充。
                    // Zero padding stores no length marker, so decryption cannot remove it and the
                    // caller trims trailing zeros instead.
                    rDel.Padding = PaddingMode.Zeros;
                    rDel.Mode = CipherMode.ECB;

                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, rDel.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(inputByteArray, 0, inputByteArray.Length);
                            cs.FlushFinalBlock();
                        }
                        byte[] endByteArray = ms.ToArray();
                        plainText = Convert.ToBase64String(endByteArray);
                    }
                }
                catch
                {
                    throw new Exception("加密失败");
                }
            }
            return plainText;
        }

        public static string AESDecrypt(string cipherText)
        {
            if (!string.IsNullOrEmpty(cipherText))
            {
                try
                {
                    byte[] encryptedData = Convert.FromBase64String(cipherText);
                    var rDel = Rijndael.Create();
                    rDel.Key = Encoding.UTF8.GetBytes(getKey());
                    rDel.IV = _key1;
                    rDel.BlockSize = 128;
                    rDel.Padding = PaddingMode.Zeros;
                    rDel.Mode = CipherMode.ECB;

                    // Base64 uses 4 characters per 3 bytes, so this buffer is at least as long as
                    // the decrypted data; for example, 32 cipher bytes give 44 characters, which
                    // leaves 12 or more trailing zero bytes.
                    byte[] byteTemp = new byte[cipherText.Length];
                    using (MemoryStream ms = new MemoryStream(encryptedData))
                    {
                        using (CryptoStream cs = new CryptoStream(ms, rDel.CreateDecryptor(), CryptoStreamMode.Read))
                        {
                            cs.Read(byteTemp, 0, byteTemp.Length);
                        }
                        cipherText = Encoding.UTF8.GetString(byteTemp);
                        // Trimming removes both the zero padding and the unused buffer tail before
                        // the Base64 text goes to decompression.
                        cipherText = ZipHelper.Decompress(cipherText.TrimEnd('\0'));
                    }
                }
                catch
                {
                    throw new Exception("解密失败");
                }
            }
            return cipherText;
        }

        /// <summary>
        /// 获取约定的密钥值
        /// </summary>
        /// <returns></returns>
        private static string getKey()
        {
            var a = Math.Abs(System.Math.Sin(4.205));
            var y = System.Math.Abs(System.Math.Sinh(a));
            var x = System.Math.Abs(System.Math.Truncate(y));
            var b = Math.Abs(System.Math.Tanh(x));    //约定密钥值
            return ((y.ToString() + a.ToString() + x.ToString() + b.ToString()).Replace(".", "").Substring(2, 32));
        }

        /// <summary>
        /// 解密处理过时间字符串
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeString(string time) {
            return AESDecrypt(time);
        }

    }
}
