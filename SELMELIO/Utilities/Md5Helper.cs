using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SELMELIO.Utilities
{
    /// <summary>MD5，小写十六进制</summary>
    public class Md5Helper
    {
        public string GetMd5(string text)
        {
            return GetStringMd5Value(text);
        }

        public string GetStringMd5Value(string text)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        /// <summary>文件内容的MD5；文件不存在时为空字符串</summary>
        public string GetFileMd5Value(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return string.Empty;
            }
            using (var md5 = MD5.Create())
            using (var fs = File.OpenRead(filePath))
            {
                return ToHex(md5.ComputeHash(fs));
            }
        }

        private static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
