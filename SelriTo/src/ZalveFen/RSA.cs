/*
 * Sign loads and parses the configured private key on every call, then feeds the UTF-8 bytes of
 * content to a BouncyCastle SHA1withRSA signer.
 */
using System;
using System.Configuration;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace SelriTo.ZalveFen
{
    /// <summary>
    /// 请求签名：用appSettings HM_private_key（base64的PKCS#1或PKCS#8私钥，可带PEM头尾）做SHA1withRSA，返回base64
    /// </summary>
    public static class RSA
    {
        public static string Sign(string content)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(true, ReadPrivateKey(ConfigurationSettings.AppSettings["HM_private_key"]));
            byte[] data = Encoding.UTF8.GetBytes(content);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        private static AsymmetricKeyParameter ReadPrivateKey(string keyText)
        {
            StringBuilder sb = new StringBuilder();
            // Dropping lines that start with ----- removes the PEM header and footer, and Trim
            // removes the \r of CRLF line ends before the base64 is joined.
            foreach (string line in keyText.Split('\n'))
            {
                if (!line.StartsWith("-----"))
                {
                    sb.Append(line.Trim());
                }
            }
            Asn1Sequence seq = Asn1Sequence.GetInstance(Convert.FromBase64String(sb.ToString()));
            // A PKCS#1 RSAPrivateKey has nine elements (version, modulus, two exponents, two
            // primes, two prime exponents, coefficient), while a PKCS#8 PrivateKeyInfo has three
            // or four, so fewer than nine means PKCS#8.
            if (seq.Count < 9)
            {
                return PrivateKeyFactory.CreateKey(PrivateKeyInfo.GetInstance(seq));
            }
            RsaPrivateKeyStructure k = RsaPrivateKeyStructure.GetInstance(seq);
            return new RsaPrivateCrtKeyParameters(k.Modulus, k.PublicExponent, k.PrivateExponent, k.Prime1, k.Prime2, k.Exponent1, k.Exponent2, k.Coefficient);
        }
    }
}
