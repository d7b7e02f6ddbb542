/*
 * Detects a duplicate instance by counting running processes named weldedex.
 */
using System.Diagnostics;
using System.Windows;

namespace IxneRix.utils
{
    public class ProcessUtils
    {
        /// <summary>
        /// Returns true only when more than one such process exists, so a count of 1 returns false
        /// and a count of 2 returns true.
        /// </summary>
        public static bool CheckRunning()
        {
            int count = 0;
            foreach (Process process in Process.GetProcessesByName("weldedex"))
                if (process.ProcessName == "weldedex")
                {
                    count++;
                }
            if (count > 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
