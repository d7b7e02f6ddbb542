/*
 * Computes MD5 digests as 32-character lowercase hex strings from a string in a chosen encoding,
 * from a UTF-8 string, or from a file's contents. The methods share no state and each creates its
 * own hasher. They differ in how they report failure.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public class MD5Helper
    {
        public static string GetMD5(string encypStr, string charset)
        {
            string retStr;
            MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();

            byte[] inputBye;
            byte[] outputBye;

            //使用指定编码方式把字符串转化为字节数组，失败时使用GB2312．
            try
            {
                // An unknown charset name makes GetEncoding throw, and the bytes are then taken
                // with GB2312 instead.
                inputBye = Encoding.GetEncoding(charset).GetBytes(encypStr);
            }
            catch (Exception ex)
            {
                inputBye = Encoding.GetEncoding("GB2312").GetBytes(encypStr);
            }
            outputBye = m5.ComputeHash(inputBye);
            m5.Clear();

            retStr = System.BitConverter.ToString(outputBye);
            // BitConverter gives pairs such as "D4-1D"; removing the dashes and lowercasing gives
            // the same format as the other overloads.
            retStr = retStr.Replace("-", "").ToLower();
            return retStr;
        }

        //32位加密
        public static string GetMD5(string str)
        {
            try
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] t = Encoding.UTF8.GetBytes(str);
                byte[] s = md5.ComputeHash(t);
                md5.Clear();

                string ret = "";
                for (int i = 0; i < s.Length; i++)
                {
                    // "X" yields uppercase hex with no padding (10 gives "A"), so PadLeft makes it
                    // "0A"; the result is lowercased afterwards.
                    ret += s[i].ToString("X").PadLeft(2, '0');
                }
                str = ret.ToLower();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("GetMD5 " + ex.Message);
            }
            // On any exception, such as a null input, the input string is returned unchanged
            // instead of a digest.
            return str;
        }

        public static string GetFileMd5(string fileName)
        {
            try
            {
                // FileShare.ReadWrite lets hashing run while another process still has the file
                // open for writing.
                var file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                MD5 md5 = new MD5CryptoServiceProvider();
                var retVal = md5.ComputeHash(file);
                file.Close();
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    builder.Append(retVal[i].ToString("x2"));
                }

                return builder.ToString();
            }
            catch (Exception)
            {
            }
            // Any failure, such as a missing file, yields an empty string.
            return string.Empty;
        }
    }
}
