using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SELMELIO.Utilities
{
    /// <summary>
    /// 教材、资源和教材包的文件及文本加密：AES-256-CBC，随机IV写在密文前。
    /// 密钥为appSettings值"SELMELIO.EncryptKey"（默认"SELMELIO"）的SHA-256，密钥相同的安装之间可互换教材包
    /// </summary>
    public class EncryptorHelper
    {
        private const int BufferSize = 81920;

        public event ZipProgressHandle ZipProgressEvent;

        public event UnZipProgressHandle UnZipProgressEvent;

        private static string Passphrase => ConfigurationManager.AppSettings["SELMELIO.EncryptKey"] ?? "SELMELIO";

        /// <summary>教材PDF的密码：教材id加appSettings值"SELMELIO.TextBookPwdSalt"的MD5</summary>
        public string GetTextBookPwd(string bookId)
        {
            return new Md5Helper().GetStringMd5Value((bookId ?? string.Empty) + ConfigurationManager.AppSettings["SELMELIO.TextBookPwdSalt"]);
        }

        /// <summary>把Base64密文解密为文本</summary>
        public string Decryptor(string cipherBase64)
        {
            if (string.IsNullOrEmpty(cipherBase64))
            {
                return cipherBase64;
            }
            using (var src = new MemoryStream(Convert.FromBase64String(cipherBase64)))
            using (var dest = new MemoryStream())
            {
                Decrypt(src, dest);
                return Encoding.UTF8.GetString(dest.ToArray());
            }
        }

        /// <summary>把文件解密到内存</summary>
        public byte[] FileDecrypt(string srcFile)
        {
            using (var src = File.OpenRead(srcFile))
            using (var dest = new MemoryStream())
            {
                Decrypt(src, dest);
                return dest.ToArray();
            }
        }

        public void FileDecrypt(string srcFile, string destFile)
        {
            DecryptFileAES(srcFile, destFile);
        }

        public void EncryptFileAES(string srcFile, string destFile)
        {
            using (var src = File.OpenRead(srcFile))
            using (var dest = File.Create(destFile))
            using (var aes = CreateAes())
            {
                aes.GenerateIV();
                dest.Write(aes.IV, 0, aes.IV.Length);
                using (var cs = new CryptoStream(dest, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var buffer = new byte[BufferSize];
                    int count = (int)((src.Length + BufferSize - 1) / BufferSize);
                    int read, index = 0;
                    while ((read = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        cs.Write(buffer, 0, read);
                        ZipProgressEvent?.Invoke(++index, count);
                    }
                }
            }
        }

        public void DecryptFileAES(string srcFile, string destFile)
        {
            using (var src = File.OpenRead(srcFile))
            using (var dest = File.Create(destFile))
            {
                Decrypt(src, dest);
            }
        }

        /// <summary>解密此格式的字节（供FileDecryptedStream使用）</summary>
        internal static byte[] DecryptBytes(byte[] data)
        {
            using (var src = new MemoryStream(data))
            using (var dest = new MemoryStream())
            {
                new EncryptorHelper().Decrypt(src, dest);
                return dest.ToArray();
            }
        }

        private void Decrypt(Stream src, Stream dest)
        {
            using (var aes = CreateAes())
            {
                var iv = new byte[16];
                if (src.Read(iv, 0, iv.Length) != iv.Length)
                {
                    throw new CryptographicException("Encrypted data is too short.");
                }
                aes.IV = iv;
                long total = src.Length;
                using (var cs = new CryptoStream(src, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    var buffer = new byte[BufferSize];
                    int read;
                    while ((read = cs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dest.Write(buffer, 0, read);
                        UnZipProgressEvent?.Invoke(src.Position, total);
                    }
                }
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Passphrase));
            }
            return aes;
        }
    }
}
