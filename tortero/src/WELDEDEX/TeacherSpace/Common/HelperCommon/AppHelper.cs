/*
 * Holds startup helpers for privileges and processes. NeedAdmin tests whether the application's
 * base directory is writable by deleting, or creating and deleting, a temp file there. RunAsAdmin
 * checks the current Windows identity for the Administrators role; when it is missing, it
 * relaunches the current executable with the "runas" verb and the same quoted arguments, then
 * exits. KillProcess kills every running process whose name matches exactly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    //启动辅助类
    public class AppHelper
    {
        /// <summary>
        /// 判断是否需要管理员权限
        /// </summary>
        /// <returns>true 需要管理员权限,false 不需要</returns>
        public static bool NeedAdmin()
        {
            try
            {
                // Path.Combine with a single argument returns it unchanged, so this is just the
                // base directory.
                string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory);
                string testFileName = Path.Combine(directory, "TestTemp.data");
                // A leftover test file only needs deleting to prove write access; otherwise a file
                // is created, closed and deleted.
                if (File.Exists(testFileName))
                {
                    File.Delete(testFileName);
                }
                else
                {
                    File.Create(testFileName).Close();
                    File.Delete(testFileName);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

                // Any failure here, such as access denied, is reported as needing administrator
                // rights.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 以管理员权限启动应用程序
        /// </summary>
        /// <param name="args">命令行参数</param>
        public static void RunAsAdmin(string[] args)
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // Checks the current Windows identity for the built-in Administrators role.
            bool isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            Console.WriteLine(String.Format("isAdmin {0}", isAdmin));

            // When not an administrator, the process exits with code 0 whether or not the relaunch
            // started, including when Start throws, for example if the elevation prompt is
            // declined.
            if (!isAdmin)
            {
                try
                {
                    //创建启动对象
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    // 设置运行文件
                    Process process = System.Diagnostics.Process.GetCurrentProcess();
                    string fileName = process.MainModule.FileName;
                    startInfo.FileName = fileName;
                    //设置启动参数
                    startInfo.Arguments = string.Join(" ", Array.ConvertAll(args, SELMELIO.Utilities.ProcessHelper.QuoteArgument));
                    //设置启动动作,确保以管理员身份运行
                    startInfo.Verb = "runas";
                    //指定启动目录
                    startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;

                    //如果不是管理员，则启动UAC
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch (Exception)
                {
                    //ignore
                }
                //退出应用程序
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        ///关闭进程
        /// </summary>
        public static void KillProcess(string processName)
        {
            // ProcessName has no ".exe" suffix and the match is exact and case-sensitive. Kill
            // failures are ignored, and every Process object is disposed, whether it matched or
            // not.
            Process[] proc = Process.GetProcesses();//获取所有进程
            foreach (Process p in proc)
            {
                if (p.ProcessName == processName)//找到指定名称的进程
                {
                    try
                    {
                        p.Kill();//可以结束进程
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
                p.Dispose();
            }
        }
    }
}
