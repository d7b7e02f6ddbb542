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
    /// <summary>教师客户端启动：容器、模块、服务器地址、应用数据，然后是主窗口</summary>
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
                // 再次启动（如双击 .nbc 文件）时把文件交给已运行的客户端
                SendFileToRunningClient(e.Args.FirstOrDefault());
                Shutdown(0);
                return;
            }
            // 先设服务器地址：各服务在首次使用时确定基地址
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
            // 主窗口隐藏到托盘时仍保留标题（MainWindowViewModel.Title）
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
