/*
 * Exposes static entry points for encrypting one file, and for decrypting one file to a named
 * file, one file into a directory, or a directory's files into another directory. Each takes its
 * source and destination as object-typed arguments.
 */
using System.Windows;

using SELMELIO.Logs.LogTools;
using SELMELIO.Models;
using SELMELIO.Configuration;
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Enums;
using SELMELIO.Utilities;

namespace SELMELIO.SelvaRa.Common
{
    class CryptorHelper
    {
        #region 私有成员

        private static object mEncryptorOper = null;

        #region 文件加解密方法

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strSrcFile"></param>
        /// <param name="strDestFile"></param>
        public static void FileEncrypt(object strSrcFile, object strDestFile)
        {
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="srcFileFullName"></param>
        /// <param name="destFilePath"></param>
        public static void DecryptFile2Path(object srcFileFullName, object destFilePath)
        {
        }

        /// <summary>
        /// Differs from DecryptFile2Path in that the second argument names the destination file
        /// itself rather than a directory.
        /// </summary>
        public static void DecryptFile(object srcFileFullName, object destFileFullName)
        {
        }

        /// <summary>
        /// 解密目录中文件
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="destPath"></param>
        public static void DecryptPath2Path(object srcPath, object destPath)
        {
        }

        #endregion

        #endregion
    }
}
