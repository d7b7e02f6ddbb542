using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Unity;
using WELDEDEX.TeacherBoard.CommonUI;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.Module;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Views;

namespace WELDEDEX.TeacherSpace
{
    /// <summary>The teacher client's start: container, modules, server address, app data, then the main window.</summary>
    public partial class App : System.Windows.Application
    {
        private static Mutex instanceMutex;
        private bool started;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            instanceMutex = new Mutex(true, "WELDEDEX.TeacherSpace.F2B6C1A4", out bool firstInstance);
            if (!firstInstance)
            {
                // A second start (e.g. a double-clicked .nbc) hands its file to the running client.
                SendFileToRunningClient(e.Args.FirstOrDefault());
                Shutdown(0);
                return;
            }
            // The server address first: the services fix their base address when first touched.
            AppVersion.SetLoginUrl(ConfigurationManager.AppSettings["webAddress"] ?? "http://127.0.0.1/");
            CefInit.Initialize();
            DataManager.Instance.Init();
            started = true;

            var container = new UnityContainerExtension();
            ViewModelLocationProvider.SetDefaultViewModelFactory(t => container.Instance.Resolve(t));
            container.Instance.RegisterSingleton<ILog, CommonLog>();
            container.Instance.RegisterInstance<NLog.ILogger>(NLog.LogManager.GetLogger("TeacherSpace"));
            var modules = new IModule[]
            {
                container.Resolve<ApplicationModule>(), container.Resolve<CommonUIModule>(),
                container.Resolve<BoardCommonUIModule>(), container.Resolve<CourseModule>()
            };
            foreach (var module in modules)
            {
                module.RegisterTypes(container);
            }
            foreach (var module in modules)
            {
                module.OnInitialized(container);
            }

            var main = container.Resolve<MainWindow>();
            MainWindow = main;
            main.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (started)
            {
                DataManager.Instance.UnInit();
            }
            base.OnExit(e);
        }

        private static void SendFileToRunningClient(string file)
        {
            if (string.IsNullOrEmpty(file) || !Path.GetExtension(file).ToLower().Contains("nbc"))
            {
                return;
            }
            // The main window keeps its title (MainWindowViewModel.Title) while hidden in the tray.
            var mainWindow = global::Win32.User32.FindWindow(null, "星光智慧教学平台");
            if (mainWindow == IntPtr.Zero)
            {
                return;
            }
            var data = Encoding.Default.GetBytes(file);
            var buffer = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.Copy(data, 0, buffer, data.Length);
                var copy = new Win32.COPYDATASTRUCT { cbData = data.Length, lpData = buffer };
                Win32.SendMessage(mainWindow, Win32.WM_COPYDATA, IntPtr.Zero, ref copy);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
