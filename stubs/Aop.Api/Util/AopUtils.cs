// Stand-in for AopUtils of Alipay's OpenAPI SDK (Aop.Api): RSA signing of the sorted request
// parameters with the merchant's PKCS#1 or PKCS#8 private key, through BouncyCastle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Aop.Api.Util
{
    public static class AopUtils
    {
        /// <summary>
        /// Signs "k=v&amp;..." of the non-empty parameters sorted by key (without "sign"):
        /// signType "RSA2" with SHA256withRSA, otherwise ("RSA") with SHA1withRSA; returns base64.
        /// </summary>
        public static string SignAopRequest(IDictionary<string, string> parameters, string privateKeyPem, string charset, bool keyFromFile, string signType)
        {
            string content = string.Join("&", parameters
                .Where(kv => kv.Key != "sign" && !string.IsNullOrEmpty(kv.Value))
                .OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .Select(kv => kv.Key + "=" + kv.Value));

            string keyText = keyFromFile ? File.ReadAllText(privateKeyPem) : privateKeyPem;
            ISigner signer = SignerUtilities.GetSigner(signType == "RSA2" ? "SHA256withRSA" : "SHA1withRSA");
            signer.Init(true, ReadPrivateKey(keyText));
            byte[] data = Encoding.GetEncoding(string.IsNullOrEmpty(charset) ? "utf-8" : charset).GetBytes(content);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        /// <summary>
        /// Reads a base64 RSA private key (PEM armour optional), PKCS#8 or PKCS#1.
        /// </summary>
        private static AsymmetricKeyParameter ReadPrivateKey(string keyText)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string line in keyText.Split('\n'))
            {
                if (!line.StartsWith("-----"))
                {
                    sb.Append(line.Trim());
                }
            }
            byte[] der = Convert.FromBase64String(sb.ToString());
            Asn1Sequence seq = Asn1Sequence.GetInstance(der);
            if (seq.Count < 9)
            {
                return PrivateKeyFactory.CreateKey(PrivateKeyInfo.GetInstance(seq));
            }
            RsaPrivateKeyStructure k = RsaPrivateKeyStructure.GetInstance(seq);
            return new RsaPrivateCrtKeyParameters(k.Modulus, k.PublicExponent, k.PrivateExponent, k.Prime1, k.Prime2, k.Exponent1, k.Exponent2, k.Coefficient);
        }
    }
}
