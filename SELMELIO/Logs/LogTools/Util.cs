using System;
using System.IO;

namespace SELMELIO.Logs.LogTools
{
    /// <summary>Download-side helpers: log lines, the data folder and the device kind.</summary>
    public class Util
    {
        /// <summary>True on the PC client (the only kind this build runs on).</summary>
        public static bool bIsPC { get; set; } = true;

        /// <summary>Data folder of the client, ending with a path separator.</summary>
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

    /// <summary>Older name of the same helpers: DUtility.Util.WriteLog / bIsPC.</summary>
    public static class DUtility
    {
        public class Util : LogTools.Util
        {
        }
    }
}
