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

        /// <summary>
        /// 作为单个命令行参数：为空或含空白、引号时加引号并转义
        /// </summary>
        public static string QuoteArgument(string arg)
        {
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0) return arg;
            var sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\') { backslashes++; continue; }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
