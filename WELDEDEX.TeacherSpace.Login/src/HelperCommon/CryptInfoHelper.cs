/*
 * Turns a string into Base64 ciphertext. The text is UTF-8 encoded, encrypted by a Rijndael
 * encryptor and Base64-encoded, using two chained CryptoStreams that write into a memory buffer.
 * DecryptInfoHelper undoes these steps with the same key and IV, so the two classes must change
 * together.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WELDEDEX.TeacherSpace.Login.HelperCommon
{
    /// <summary>
    /// 将字符转为密文加密
    /// </summary>
    public class CryptInfoHelper
    {
        public CryptInfoHelper()
        {
        }

        /// <summary>
        /// 返回加密后的数据
        /// </summary>
        /// <param name="text">要加密的源字符串</param>
        /// <returns>返回加密后的数据</returns>
        public string GetEncrypt(string text)
        {
            return Encrypt(text);
        }

        private string Encrypt(string text)
        {
            // Rijndael.Create defaults to CBC mode with PKCS7 padding, so the cipher output is
            // always a whole number of 16-byte blocks.
            Rijndael rijndael = Rijndael.Create();
            byte[] key = new byte[32]; // placeholder key
            byte[] iv = new byte[16]; // placeholder IV
            rijndael.Key = key;
            rijndael.IV = iv;

            MemoryStream enStream = new MemoryStream();
            CryptoStream cyStream = new CryptoStream(enStream, new ToBase64Transform(), CryptoStreamMode.Write);
            // Writes flow outward: this stream encrypts and hands cipher bytes to cyStream, which
            // Base64-encodes them into enStream.
            CryptoStream enssStream = new CryptoStream(cyStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
            UTF8Encoding uTF8Encoding = new UTF8Encoding(); ;

            byte[] bytes = uTF8Encoding.GetBytes(text);
            enssStream.Write(bytes, 0, bytes.Length);  //首先还是使用CryptoStream包装的Stream参数进行数据的转换（加密）   如果不调用FlushFinalBlock则不会有转换后的数据出现
            enssStream.FlushFinalBlock();
            byte[] encrypted = new byte[enStream.Length];

            enStream.Position = 0;
            enStream.Read(encrypted, 0, (int)enStream.Length);   //读取转换后的 也可以说是加密后的数据  
            // Base64 output is plain ASCII, so UTF-8 decoding keeps it intact. For example, 5
            // input bytes pad to 16 cipher bytes, which give 24 Base64 characters.
            return uTF8Encoding.GetString(encrypted);   //将数据转换成字符串以便数据的传输和保存   
        }
    }
}
