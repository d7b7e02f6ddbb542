using System.IO;
using System.Text;

namespace SELMELIO.Utilities
{
    /// <summary>Finds the encoding of a text file, so that it can be rewritten in the same encoding.</summary>
    public static class EncodingTypeHelper
    {
        /// <summary>
        /// By the byte-order mark (UTF-8, UTF-16 LE/BE); without one, UTF-8 (no mark) when the bytes are valid UTF-8,
        /// else the system's ANSI code page.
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
