using SELMELIO.Utilities;

namespace lanvoto.core.StringExtens
{
    public static class MD5Helper
    {
        /// <summary>MD5 of the text as lower-case hex (signature of the course page addresses).</summary>
        public static string MD5Encrypt(string text)
        {
            return new Md5Helper().GetStringMd5Value(text);
        }
    }
}
