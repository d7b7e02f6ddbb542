using System.Diagnostics;

namespace SELMELIO.Utilities
{
    public static class ProcessHelper
    {
        /// <summary>
        /// 不显示控制台窗口启动程序（如ffmpeg）；workingDirectory为空时沿用当前目录，给了verb（如"runas"）时经shell启动
        /// </summary>
        public static Process StartWithoutWindow(string fileName, string arguments, string workingDirectory, string verb)
        {
            var info = new ProcessStartInfo(fileName, arguments)
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = !string.IsNullOrEmpty(verb),
                Verb = verb ?? string.Empty,
            };
            if (!string.IsNullOrEmpty(workingDirectory))
            {
                info.WorkingDirectory = workingDirectory;
            }
            return Process.Start(info);
        }
    }
}
