/*
 * Recovers plain text from strings made by CryptInfoHelper. The input's UTF-8 bytes are
 * Base64-decoded, decrypted with the same Rijndael key and IV, collected in a memory buffer and
 * decoded as UTF-8.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WELDEDEX.TeacherSpace.Login.HelperCommon
{
    /// <summary>
    /// 将密文解密为字符文本
    /// </summary>
    public class DecryptInfoHelper
    {
        public DecryptInfoHelper()
        {
        }

        /// <summary>
        /// 返回解密后的数据
        /// </summary>
        /// <param name="text">要解密的密文</param>
        /// <returns>返回解密后的数据</returns>
        public string GetDecrypte(string text)
        {
            return Decrypt(text);
        }

        private string Decrypt(string text)
        {
            Rijndael rijndael = Rijndael.Create();
            byte[] key = new byte[32]; // placeholder key
            byte[] iv = new byte[16]; // placeholder IV
            rijndael.Key = key;
            rijndael.IV = iv;

            MemoryStream deStream = new MemoryStream(); //我们想把解密后的数据传入这一数据流  
            CryptoStream deyStream = new CryptoStream(deStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write);
            ICryptoTransform ct = new FromBase64Transform();
            // The stream order mirrors encryption: writes go to resStream, which Base64-decodes
            // into deyStream, which decrypts into deStream.
            CryptoStream resStream = new CryptoStream(deyStream, ct, CryptoStreamMode.Write);
            var utf8 = new UTF8Encoding(); ;
            byte[] decryptBytes = utf8.GetBytes(text); //创建一个字节数组用来接受被解密的编码数据       
            resStream.Write(decryptBytes, 0, decryptBytes.Length); //数据开始被解密  如果不调用FlushFinalBlock方法，数据也不会被输出，只有当调用FlushFinalBlock后，输出数据才有效 
            // Completing the final block removes the padding. Input that is not valid Base64, or
            // was not encrypted with the same key and IV, makes these calls throw, and nothing in
            // this class catches that.
            resStream.FlushFinalBlock();
            byte[] decrypt = new byte[deStream.Length];

            deStream.Position = 0;
            deStream.Read(decrypt, 0, (int)deStream.Length);
            return utf8.GetString(decrypt);
        }
    }
}
