using System.Diagnostics;

namespace SELMELIO.Utilities
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Starts a program without a console window (e.g. ffmpeg); an empty workingDirectory keeps the current one,
        /// a verb (e.g. "runas") starts it through the shell.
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
