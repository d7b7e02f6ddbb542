/*
 * Shows a splash window while the main window stays hidden. The constructor starts a background
 * thread running CheckVersion, which waits in 50 ms steps for one second and fades this window out
 * in the second half through the Dispatcher. It then sets the static loadFinish flag and enables a
 * Windows Forms timer, whose tick hides and closes the window. Errors from the side task go to the
 * auditing service.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.Utility;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// ScreenView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenView : Window
    {
        /// <summary>
        /// Static so other code can read it; set to true when the fade loop ends.
        /// </summary>
        public static bool loadFinish = false;
        System.Windows.Forms.Timer checkUpdateTime = new System.Windows.Forms.Timer();
        private Thread updateThread;
        private Window mainwindow;
        private static string _className = MethodBase.GetCurrentMethod().DeclaringType.Name;
        IAuditingStoreService _auditingStoreService;

        public ScreenView(Window window,IAuditingStoreService auditingStoreService)
        {
            InitializeComponent();
            mainwindow = window;
            mainwindow.Visibility = Visibility.Hidden;
            checkUpdateTime.Tick += CheckUpdateTime_Tick;
            // At 10 ms the window closes almost as soon as the timer is enabled.
            checkUpdateTime.Interval = 10;
            _auditingStoreService = auditingStoreService;
            updateThread = new Thread(CheckVersion);
            // Background, so this thread does not keep the process alive.
            updateThread.IsBackground = true;
            updateThread.Start();
        }
 
        void CheckVersion()
        {
            var total = 1000;
            var curTime = 0;
            double opacity = 1;

            Task.Run(() =>
            {
                try
                {
                    var startPath = AppDomain.CurrentDomain.BaseDirectory;
                    var defines_path = Path.Combine(startPath, "lanvoto");
                    var target_path = Path.Combine(startPath, "数字教材阅读插件 (人教)\\lanvoto");
                }
                catch (System.Exception ex)
                {
                    _auditingStoreService.SaveErrorAsync(ex, "数字教材迁移到 人教插件的目录");

                }
            });
            while (curTime < total)
            {
                Thread.Sleep(50);
                curTime += 50;
                // Invoke is synchronous, so the lambda sees the current curTime. Opacity falls by
                // 0.1 only when curTime is over 500: ticks 550 to 1000 give ten steps, taking it
                // from 1 to about 0.
                this.Dispatcher.Invoke(() =>
                {
                    double opct = 0.1;
                    if (curTime > 500 && opacity > 0)
                    {
                        opacity -= opct;
                        this.Opacity = opacity;
                    }
                });
            }
            loadFinish = true;
            this.Dispatcher.Invoke(() =>
            {
                // Enabling runs on the UI thread, whose message loop delivers the Tick.
                this.checkUpdateTime.Enabled = true;

            });

        }


        void CheckUpdateTime_Tick(object sender, EventArgs e)
        {
            this.Hide();
            this.Close();
            this.checkUpdateTime.Stop();
        }
    }
}
