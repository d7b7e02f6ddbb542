using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SELMELIO.Utilities
{
    /// <summary>MD5 as lower-case hex.</summary>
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

        /// <summary>MD5 of a file's bytes; empty string when the file does not exist.</summary>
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
