/*
 * Encrypts text with a built-in RSA public key and returns it as Base64. The stored key is Base64
 * DER in the X.509 SubjectPublicKeyInfo form, which RSACryptoServiceProvider cannot import
 * directly. RSAPublicKeyXML therefore first unpacks it with BouncyCastle into the modulus and
 * exponent XML that FromXmlString accepts, and every call repeats this conversion.
 */
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using System;
using System.Security.Cryptography;
using System.Text;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public class RsaHelper
    {
        private static string privateKey = "<PRIVATE_KEY_PLACEHOLDER>";
        private static string publicKey = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCFYqnDAz/lZZNHytCcInrwMwBbUlMOs2JSYNDvoeV6AXWSRc85Fs/VNw9mnX9q9Ck39Ewt58ndQcXEIjl9rtb1hz34yDZXO0bKu03FCCGcmZ+y38Q1zTuYMu21OXiWIsXe+nImmwOU8fYoquP8o523YvSiU5wybXtDhkQqKGiIiQIDAQAB";


        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string RSAEncrypt(string content)
        {
            string publicKeyXml = RSAPublicKeyXML(publicKey);
            var rSACryptoService = new RSACryptoServiceProvider();
            rSACryptoService.FromXmlString(publicKeyXml);
            // false selects PKCS#1 v1.5 padding, so the UTF-8 input may be at most the modulus
            // size in bytes minus 11, and longer text throws CryptographicException. The padding
            // is random, so equal input gives different output on each call.
            var bytesEncrypt = rSACryptoService.Encrypt(Encoding.UTF8.GetBytes(content), false);
            return Convert.ToBase64String(bytesEncrypt);
        }


        /// <summary>
        /// java公钥转.net公钥
        /// </summary>
        public static string RSAPublicKeyXML(string Key)
        {
            var bytes = Convert.FromBase64String(Key);
            var keyParam = (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)PublicKeyFactory.CreateKey(bytes);
            return string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>",
                Convert.ToBase64String(keyParam.Modulus.ToByteArrayUnsigned()),
                Convert.ToBase64String(keyParam.Exponent.ToByteArrayUnsigned()));

        }

        /// <summary>
        /// 解密
        /// </summary>
        public static string RSADecrypt(string content)
        {
            string publicKeyXml = RSAPublicKeyXML(privateKey);

            var rSA = new RSACryptoServiceProvider();
            rSA.FromXmlString(publicKeyXml);
            var bytesDeCrypt = rSA.Decrypt(Convert.FromBase64String(content), false);
            return Encoding.UTF8.GetString(bytesDeCrypt);
        }

    }
}
