/*
 * Runs the program named by the first command-line argument with elevation while a progress window
 * is shown, then ends this process with an exit code reporting the outcome. A dispatcher timer
 * moves the bar toward 80 while a background task waits for that program. On its exit code 0 or 10
 * the bar is animated to 100. The program's exit code is passed on as this process's exit code; 2
 * means the user cancelled and 3 means no argument or a launch failure.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using System.Linq;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Setup
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        DownloadWindowViewModel DownloadVM = new DownloadWindowViewModel();
        DownloadWindow downloadWnd;
        private DispatcherTimer showProgress;
        /// <summary>
        /// Set by the background task once the program starts; the Closed handler reads it to kill
        /// that program on cancel.
        /// </summary>
        private Process ExeProcess;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length == 0)
                Environment.Exit(3);

            string plugInExe = e.Args[0];
            bool hideWindow = false;

            #region 检测隐藏参数
            var plugInArgList = new List<string>();
            // An argument containing both "hide" and "1" anywhere, such as "hide=1", only sets
            // hideWindow; every other argument is quoted and forwarded.
            for (int i = 1; i < e.Args.Length; i++)
            {
                var t = e.Args[i];
                if (t.Contains("hide") && t.Contains("1"))
                    hideWindow = true;
                else
                    plugInArgList.Add(t);
            }
            #endregion
            var plugInArgs = string.Join(" ", plugInArgList.Select(AppHelper.QuoteArg));
            downloadWnd = new DownloadWindow();
            downloadWnd.Closed += DownloadWnd_Closed;
            downloadWnd.DataContext = DownloadVM;
            showProgress = new DispatcherTimer();
            showProgress.Tick += ShowProgress_Tick;
            showProgress.Interval = TimeSpan.FromMilliseconds(100.0);
            showProgress.Start();
            // Waiting runs off the UI thread, so the timer and window keep updating; UI changes go
            // back through the dispatcher.
            Task.Run(() =>
            {
                try
                {
                    var PlugIn = new ProcessStartInfo(plugInExe)
                    {
                        UseShellExecute = true,
                        WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                        Verb = "runas",
                        Arguments = $"{plugInArgs}"
                    };
                    Process process = Process.Start(PlugIn);
                    ExeProcess = process;
                    // The timeout is one hour; if the program is still running then, reading
                    // ExitCode throws and the catch exits with 3.
                    process.WaitForExit(3600000);
                    if (process.ExitCode == 0 || process.ExitCode == 10)
                    {
                        showProgress.Stop();
                        float progress = DownloadVM.Progress;
                        var distance = 100 - DownloadVM.Progress;
                        var frames = 100;
                        // With the bar at 80, distance 20 gives step 0.2; 99 iterations reach
                        // 99.8, shown as 99, and the final dispatch sets 100.
                        var step = (float)distance / frames;
                        for (int i = 1; i < frames; i++)
                        {
                            Thread.Sleep(10);
                            progress += step;
                            // Each queued callback reads the shared progress variable when it
                            // runs, not when it is queued.
                            Current.Dispatcher.InvokeAsync(() =>
                            {
                                DownloadVM.Progress = (int)progress;
                            });
                        }
                        Thread.Sleep(100);
                    }
                    // Runs for every exit code, not only for 0 or 10.
                    Current.Dispatcher.InvokeAsync(() =>
                    {
                        DownloadVM.Progress = 100;
                        downloadWnd.Close();
                        Environment.Exit(process.ExitCode);
                    });
                }
                catch (Exception)
                {
                    // Reached when Process.Start throws, for example when elevation is declined.
                    Current.Dispatcher.InvokeAsync(() =>
                    {
                        Environment.Exit(3);
                    });
                }
            });
            DownloadVM.Title = "正在安装...";
            DownloadVM.DescribeIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/download_setup.png";
            DownloadVM.TitleIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/download_setup_icon.png";
            DownloadVM.Progress = 0;
            Current.Dispatcher.InvokeAsync(() =>
            {
                downloadWnd.Owner = WindowHelper.GetTopWindow();
                // When hidden, the window is shown once and then hidden, so it exists without
                // being visible.
                if (hideWindow)
                {
                    downloadWnd.Show();
                    downloadWnd.Hide();
                }
                else
                    downloadWnd.Show();
            });
        }
        private void DownloadWnd_Closed(object sender, EventArgs e)
        {
            // A normal Close from the background task does nothing here; that path exits on its
            // own.
            if (downloadWnd.IsCanceled)
            {
                //如果下载被取消
                try
                {
                    // The program may exit between the check and Kill, so errors from killing it
                    // are ignored.
                    if (ExeProcess != null && !ExeProcess.HasExited)
                        ExeProcess?.Kill();
                }
                catch (Exception)
                {
                }
                System.Environment.Exit(2);
            }
        }
        private void ShowProgress_Tick(object sender, EventArgs e)
        {
            // At one step per 100 ms tick, the bar reaches 80 after about 8 seconds and then waits
            // for the program.
            if (DownloadVM.Progress < 80)
                ++DownloadVM.Progress;
            else
                showProgress.Stop();
        }
    }
}
