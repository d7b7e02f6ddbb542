using System;
using System.IO;

namespace SELMELIO.Logs.LogTools
{
    /// <summary>下载端帮助类：写日志、数据目录和设备类型</summary>
    public class Util
    {
        /// <summary>PC客户端时为true（本构建只运行于PC）</summary>
        public static bool bIsPC { get; set; } = true;

        /// <summary>客户端的数据目录，以路径分隔符结尾</summary>
        public static string folderPath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SELMELIO") + Path.DirectorySeparatorChar;

        public static void WriteLog(string msg)
        {
            LogHelper.WriteLog(msg);
        }

        public static void WriteLog(Exception ex)
        {
            LogHelper.Instance.Error(ex);
        }
    }

    /// <summary>同一帮助类的旧名称：DUtility.Util.WriteLog / bIsPC</summary>
    public static class DUtility
    {
        public class Util : LogTools.Util
        {
        }
    }
}
