/*
 * Process-level helpers for a Windows desktop client. They test whether the program folder is
 * writable, relaunch the current executable elevated, check a named mutex for another running
 * instance, and run a shell command to capture its output. RunAsAdmin rebuilds its command line
 * through QuoteArg so that each original argument reaches the elevated copy as one token. The
 * methods share no state and can be called in any order. RunAsAdmin ends the current process
 * whenever it is not already elevated.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public class AppHelper
    {
        /// <summary>
        /// Returns true when a probe file cannot be created or deleted in the application base
        /// directory, which is taken as the sign that elevation is needed; any exception counts as
        /// true, not only a denied access.
        /// </summary>
        public static bool NeedAdmin()
        {
            try
            {
                var testTempFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestTemp.data");
                // A probe file left by an earlier run is only deleted, which still tests delete
                // rights on the folder.
                if (File.Exists(testTempFile))
                {
                    File.Delete(testTempFile);
                }
                else
                {
                    File.Create(testTempFile).Close();
                    File.Delete(testTempFile);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return true;
            }
            return false;
        }

        public static void RunAsAdmin(string[] args)
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            var isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            Console.WriteLine($"isAdmin {isAdmin}");
            // When not elevated, this starts an elevated copy with the same arguments and then
            // exits. The exit happens even if the user declines the prompt or the start throws,
            // because the catch swallows the error.
            if (!isAdmin)
            {
                try
                {
                    ProcessStartInfo runInfo = new ProcessStartInfo();
                    var fileName = Process.GetCurrentProcess().MainModule.FileName;
                    runInfo.FileName = fileName;
                    runInfo.Arguments = string.Join(" ", Array.ConvertAll(args, QuoteArg));
                    // The runas verb requests elevation when the process is started.
                    runInfo.Verb = "runas";
                    runInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    Process.Start(runInfo); //以管理员身份运行
                }
                catch (Exception ex)
                {

                }
                Environment.Exit(0);
            }
        }



        /// <summary>
        /// 作为单个命令行参数：为空或含空白、引号时加引号并转义
        /// </summary>
        public static string QuoteArg(string arg)
        {
            // A non-empty argument with no space, tab or quote passes through unchanged; an empty
            // argument becomes a pair of quotes so it is not lost.
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return arg;
            var sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (var c in arg)
            {
                // Backslashes are counted rather than written, because how many to write depends
                // on what follows. Before a quote they are doubled plus one, so the quote is
                // escaped; before any other character they are written as they are.
                if (c == '\\') { backslashes++; continue; }
                if (c == '"') sb.Append('\\', backslashes * 2 + 1);
                else sb.Append('\\', backslashes);
                sb.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped. For example, a
            // b\ becomes "a b\\", and say "hi" becomes "say \"hi\"".
            sb.Append('\\', backslashes * 2);
            return sb.Append('"').ToString();
        }

        public static bool IsAppRun(string mutexName)
        {
            bool result = false;

            // createdNew is true only when no other handle holds this name, so the mutex is
            // released and closed at once and false is returned. Otherwise another holder exists
            // and the result is true.
            Mutex mutex = new Mutex(true, mutexName, out bool s);
            if (s)
            {
                mutex.ReleaseMutex();
                mutex.Close();

            }
            else
            {
                result = true;
            }

            return result;

        }

        public static string ExcuteCmd(string cmd)
        {
            var processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = "cmd.exe";
            processStartInfo.Arguments = $"/C {cmd}";
            processStartInfo.UseShellExecute = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.RedirectStandardInput = true;
            processStartInfo.RedirectStandardOutput = true;

            using (var process = new Process { StartInfo = processStartInfo })
            {
                process.Start();
                // Standard error is drained asynchronously while standard output is read to its
                // end before WaitForExit, so neither redirected pipe fills up while waiting. Only
                // standard output is returned.
                process.BeginErrorReadLine();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }


    }
}
