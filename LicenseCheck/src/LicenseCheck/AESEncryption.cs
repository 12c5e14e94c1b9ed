/*
 * Wraps Rijndael in ECB mode with zero padding, using UTF-8 string keys, to encrypt text or bytes
 * and to decrypt them back. It also turns a received buffer into text: the buffer is decrypted
 * with a key computed at run time, and the resulting string is passed to ZipHelper.Decompress.
 * Each method creates and configures its own cipher object, so no state is shared between calls
 * apart from the static array assigned as IV. Zero padding cannot be told apart from data bytes,
 * so the byte-returning decryption keeps the padding zeros, while the string variant strips
 * trailing NUL characters.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Corelib;

namespace LicenseCheck
{
    class AESEncryption
    {
        private static byte[] _key1 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>  
        /// AES加密算法  
        /// </summary>  
        /// <param name="plainText">明文字符串</param>  
        /// <param name="strKey">密钥</param>  
        /// <returns>返回加密后的密文字节数组</returns>  
        public static byte[] AESEncrypt(string plainText, string strKey)
        {
            //分组加密算法  
            SymmetricAlgorithm des = Rijndael.Create();
            byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);//得到需要加密的字节数组   
            //设置密钥及密钥向量  
            des.Key = Encoding.UTF8.GetBytes(strKey);
            des.IV = _key1;
            des.BlockSize = 128;
            // Zero padding fills the last block with zero bytes. A 20-byte input gives 32 bytes of
            // ciphertext, and an input that is already a multiple of 16 bytes gets no extra block.
            des.Padding = PaddingMode.Zeros;
            des.Mode = CipherMode.ECB;
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock must run before ToArray so that the padded final block is written
            // into the stream.
            cs.FlushFinalBlock();
            byte[] cipherBytes = ms.ToArray();//得到加密后的字节数组  
            cs.Close();
            ms.Close();
            return cipherBytes;
        }

        /// <summary>  
        /// AES加密算法  
        /// </summary>  
        /// <param name="plainBytes">明文字节数组</param>  
        /// <param name="strKey">密钥</param>  
        /// <returns>返回加密后的密文字节数组</returns>  
        public static byte[] AESEncrypt(byte[] plainBytes, string strKey)
        {
            //分组加密算法  
            SymmetricAlgorithm des = Rijndael.Create();
            des.Key = Encoding.UTF8.GetBytes(strKey);
            des.IV = _key1;
            des.BlockSize = 128;
            des.Padding = PaddingMode.Zeros;
            des.Mode = CipherMode.ECB;
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(plainBytes, 0, plainBytes.Length);
            cs.FlushFinalBlock();
            byte[] cipherBytes = ms.ToArray();//得到加密后的字节数组  
            cs.Close();
            ms.Close();
            return cipherBytes;
        }

        /// <summary>  
        /// AES解密  
        /// </summary>  
        /// <param name="cipherText">密文字节数组</param>  
        /// <param name="strKey">密钥</param>  
        /// <returns>返回解密后的字节数组</returns>  
        public static byte[] AESDecrypt(byte[] cipherText, string strKey)
        {
            SymmetricAlgorithm des = Rijndael.Create();
            des.Key = Encoding.UTF8.GetBytes(strKey); ;
            des.IV = _key1;
            des.BlockSize = 128;
            des.Padding = PaddingMode.Zeros;
            des.Mode = CipherMode.ECB;
            // The output buffer is as long as the ciphertext, so any zero padding stays at the end
            // of the returned array.
            byte[] decryptBytes = new byte[cipherText.Length];
            MemoryStream ms = new MemoryStream(cipherText);
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Read);
            cs.Read(decryptBytes, 0, decryptBytes.Length);
            cs.Close();
            ms.Close();
            return decryptBytes;
        }
        /// <summary>  
        /// AES解密  
        /// </summary>  
        /// <param name="cipherText">密文字节数组</param>  
        /// <param name="strKey">密钥</param>  
        /// <returns>返回解密后的字符串</returns>  
        public static string AESDecryptToString(byte[] cipherText, string strKey)
        {
            SymmetricAlgorithm des = Rijndael.Create();
            des.Key = Encoding.UTF8.GetBytes(strKey); ;
            des.IV = _key1;
            des.BlockSize = 128;
            des.Padding = PaddingMode.Zeros;
            des.Mode = CipherMode.ECB;
            byte[] decryptBytes = new byte[cipherText.Length];
            MemoryStream ms = new MemoryStream(cipherText);
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Read);
            cs.Read(decryptBytes, 0, decryptBytes.Length);
            cs.Close();
            ms.Close();
            // TrimEnd('\0') removes the zero padding, but a plaintext that itself ended in NUL
            // characters loses those as well.
            return Encoding.UTF8.GetString(decryptBytes).TrimEnd('\0');
        }
        /// <summary>
        /// Builds the key text from Math results. The default string forms of the four numbers are
        /// joined, decimal points are removed, and 32 characters starting at index 2 are taken;
        /// Substring throws if the joined text is shorter than 34 characters. The result depends on
        /// how double.ToString formats numbers under the current culture.
        /// </summary>
        private static string getKey()
        {
            double a = Math.Abs(Math.Sin(4.205));
            double b = Math.Abs(Math.Sinh(a));
            double c = Math.Abs(Math.Truncate(b));
            double d = Math.Abs(Math.Tanh(c));
            return (b.ToString() + a.ToString() + c.ToString() + d.ToString()).Replace(".", "").Substring(2, 32);
        }
        
        /// <summary>
        /// Returns null for a null or empty buffer. Otherwise it decrypts with the computed key,
        /// trims the NUL padding, and returns whatever ZipHelper.Decompress makes of that string.
        /// </summary>
        public static string GetReceiveBytes(byte[] buffer)
        {
            if (buffer != null && buffer.Length > 0)
            {
                string str = AESEncryption.AESDecryptToString(buffer, getKey());
                return ZipHelper.Decompress(str);
            }
            else
                return null;
        }
    }
}
