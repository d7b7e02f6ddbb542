using System.IO;
using System.Text;

namespace SELMELIO.Utilities
{
    /// <summary>获取文本文件的编码，以便按同一编码重写</summary>
    public static class EncodingTypeHelper
    {
        /// <summary>
        /// 按字节顺序标记判断（UTF-8、UTF-16 LE/BE）；没有标记时，是有效UTF-8则为UTF-8（无标记），否则为系统ANSI代码页
        /// </summary>
        public static Encoding GetType(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
            {
                return new UTF8Encoding(true);
            }
            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
            {
                return Encoding.Unicode;
            }
            if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode;
            }
            try
            {
                new UTF8Encoding(false, true).GetString(data);
                return new UTF8Encoding(false);
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default;
            }
        }
    }
}
