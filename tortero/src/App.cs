using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using SELMELIO;
using SELMELIO.Models;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using NLog;
using lanvoto.sdkContext;
using IxneRix.action;
using IxneRix.Common;
using IxneRix.WeldedexApplication;
using TE = WELDEDEX.TeacherSpace;

namespace IxneRix {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        private RunManager manager;

        public static string PIPENAME = "weldedex.pelromex.18888";
        private static NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public static ILogger Logger {
            get { return _logger; }
        }

        AuditingStoreService auditingStoreService = new AuditingStoreService();
        const string MUTEX_NAME = "weldedex.pelromex.F69B8261-3CAF-4D82-9494-819770E5404C";
        //进程唯一标识

        static Mutex lockInstance;
        //系统单一实例进程

        public App() {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }
        protected override void OnStartup(StartupEventArgs e) {
            _logger.Info("OnStartup " + AppConstants.VERSION);
            #region 单实例检查
            if (e.Args.Length == 0) {
                _ = MessageBox.Show("请从浏览器打开");
                Application.Current.Shutdown();
                return;
            }
            string param = e.Args[0];

            if (HasRunningApp()) {
                PipeClientHelper client = new PipeClientHelper(App.PIPENAME);
                if (!client.Connect(5000)) {
                    auditingStoreService.SaveAsync("教材插件启动异常，连接管道服务失败", string.Join("", e.Args), WeldedexModel.ELogLevel.Info);
                    _logger.Info("教材插件启动异常，连接管道服务失败，服务应该已经运行");
                    base.OnStartup(e);
                } else {
                    if (param.StartsWith("WELDEDEX-LANTEVAN",
                        StringComparison.OrdinalIgnoreCase)) {
                        var msgData = new OpenBookCmd {
                            BookUrl = param
                        }.ToMsgDataStr();
                        client.SendMsg(msgData);
                    }
                }
                Application.Current.Shutdown();
                return;
            }
            #endregion

            #region 管理员权限
            if (TE.Common.HelperCommon.AppHelper.NeedAdmin()) {
                _logger.Info("OnStartup " + AppConstants.VERSION);
                auditingStoreService.SaveAsync("需要提升用户权限", string.Join("", e.Args),
                    WeldedexModel.ELogLevel.Info);
                TE.Common.HelperCommon.AppHelper.RunAsAdmin(e.Args);
            }
            #endregion

            var startService = "StartService";
            if (param.StartsWith(startService,
                StringComparison.OrdinalIgnoreCase)) {
                RunManager.Instance.StartService();
            }
            else {


                if (param.StartsWith("WELDEDEX-LANTEVAN",
                    StringComparison.OrdinalIgnoreCase)) {
                    RunManager.Instance.Run(param);
                }
                else {
                    auditingStoreService.SaveAsync("不支持的协议", param, WeldedexModel.ELogLevel.Info);
                    Application.Current.Shutdown();
                }
            }
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e) {
            base.OnExit(e);
            Quit();
        }
        private void App_LoadCompleted(object sender, NavigationEventArgs e) {
            _logger.Info("App_LoadCompleted");
            Dispatcher.Invoke(new Action(() => {
                lanvoto.reader.View.Textbook.BaseBookReader.Instance.InitPdfSdkOnStartup();
            }));
        }
        //unhandledissue
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            e.Handled = true;
            _logger.Error(e.Exception, nameof(App_DispatcherUnhandledException));
            var errorCode = DateTime.Now.ToYMDHMSCode();
            auditingStoreService.SaveAsync("", "", e.Exception, errorCode);
            MessageBox.Show(e.Exception?.Message + "\n错误码：" + errorCode);
        }
        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e) {
            Exception ex = e.ExceptionObject as Exception;
            _logger.Error(ex, $"IsTerminating = {e.IsTerminating}");
            var errorCode = DateTime.Now.ToYMDHMSCode();
            auditingStoreService.SaveAsync($"IsTerminating = {e.IsTerminating}", "", ex, errorCode);
            MessageBox.Show(ex?.Message + "\n错误码：" + errorCode);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e) {
            string message = "";
            if (e.Exception != null) {
                message = e.Exception.Message;
                try {
                    foreach (Exception ex in e.Exception.InnerExceptions) {
                        message += ex.Message;
                    }
                }
                catch (Exception) {
                }
                var errorCode = DateTime.Now.ToYMDHMSCode();
                auditingStoreService.SaveAsync(message ?? "", "", e.Exception, errorCode);
                MessageBox.Show(e.Exception?.Message + "\n错误码：" + errorCode);
            }
            e.SetObserved();
        }
        private void Application_Startup(object sender, StartupEventArgs e) {

        }
        static bool HasRunningApp() {
            bool blnCreatedNew;
            lockInstance = new Mutex(true, MUTEX_NAME, out blnCreatedNew);
            return !blnCreatedNew;
        }
        /// <summary>
        /// 退出进程
        /// </summary>
        public static void Quit(string message = "") {
            _logger.Info("教材插件退出了 " + message);
            try {
                lockInstance.ReleaseMutex();
            }
            catch (Exception) {

            }
            try {
                SDKContext.Instance.Logout();
                SDKContext.Instance.Dispose();
            }
            catch (Exception e) {
                _logger.Error(e, "Logout 出错");
            }
            try {
                TE.Common.HelperCommon.AppHelper.KillProcess("SELMELIO.Subprocess");
            }
            catch (Exception e) {
                _logger.Error(e, "KillProcess SELMELIO.Subprocess 出错");
            }
            try {
                var closed = System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                if (!closed) {
                    _logger.Info("App Quit");
                }
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception e) {
                _logger.Error(e, " App Quit 退出程序出错");
            }
        }
    }
}
