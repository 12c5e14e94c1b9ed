/*
 * Encrypts and decrypts strings with Rijndael at its default settings (128-bit block, CBC mode,
 * PKCS7 padding). The key comes from the caller as UTF-8 text, and both methods share one fixed
 * IV. Text from AESEncrypt must be decrypted with the same key.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
namespace Runtime_Library
{
    /// <summary>
    /// 加密方式
    /// </summary>
    sealed class AESEncryption
    {
        static byte[] _key1 = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        #region 解密
        /// <summary>
        /// 解密
        /// </summary>
        public static string AESDecrypt(string cipherText, string strKey)
        {
            byte[] _encryted = Convert.FromBase64String(cipherText);

            SymmetricAlgorithm algorithm = Rijndael.Create();               //Rijndael加密
            // The UTF-8 key must be 16, 24 or 32 bytes long, e.g. 16 ASCII characters for a
            // 128-bit key; other lengths make this assignment throw.
            algorithm.Key = Encoding.UTF8.GetBytes(strKey);                 //秘钥，需同加密时相同
            algorithm.IV = _key1;                                           //偏移量，需同加密时相同
            // The buffer is sized by the Base64 text, which is longer than the bytes it decodes
            // to: 16 cipher bytes take 24 Base64 characters.
            byte[] decryted = new byte[cipherText.Length];
            MemoryStream ms = new MemoryStream(_encryted);

            CryptoStream cs = new CryptoStream(ms, algorithm.CreateDecryptor(), CryptoStreamMode.Read);
            cs.Read(decryted, 0, decryted.Length);
            cs.Close();
            ms.Close();

            return Encoding.UTF8.GetString(decryted);
        }
        #endregion

        #region 加密
        /// <summary>
        /// 字符串加密
        /// </summary>
        public static string AESEncrypt(string plainText, string strKey)
        {
            SymmetricAlgorithm des = Rijndael.Create();                     //Rijindael加密算法
            byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);      //得到需加密数据字节数组
            des.Key = Encoding.UTF8.GetBytes(strKey);                       //设置密钥
            des.IV = _key1;                                                 //设置初始向量

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);             //加密数据
            // FlushFinalBlock pads and writes the last block before the stream is read; e.g. 5
            // plaintext bytes give 16 cipher bytes and a 24-character Base64 string.
            cs.FlushFinalBlock();
            byte[] cipherBytes = ms.ToArray();

            cs.Close();
            ms.Close();
            return Convert.ToBase64String(cipherBytes, 0, cipherBytes.Length);
        }

        #endregion

    }
}
