using SELMELIO.Utilities;

namespace lanvoto.core.StringExtens
{
    public static class MD5Helper
    {
        /// <summary>文本的MD5，小写十六进制(课程页地址的签名)</summary>
        public static string MD5Encrypt(string text)
        {
            return new Md5Helper().GetStringMd5Value(text);
        }
    }
}
