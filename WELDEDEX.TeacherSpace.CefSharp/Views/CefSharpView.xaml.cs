using System;
using System.Windows.Controls;
using System.Windows.Threading;
using CefSharp;
using Prism.Events;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;

namespace WELDEDEX.TeacherSpace.CefSharp.Views
{
    /// <summary>
    /// 浏览器视图（DataContext 为 CefSharpViewModel）。StartLoad 监视页面直到 EndLoad（由页面的绑定对象或加载结束时调用）；
    /// 超过 LoadTimeout 仍在加载的页面会重新加载。StopCheck 关闭监视（本地页面）
    /// </summary>
    public partial class CefSharpView : UserControl, IDisposable
    {
        private const string JsObjectName = "boundAsync";
        private static readonly TimeSpan LoadTimeout = TimeSpan.FromSeconds(30);
        private readonly DispatcherTimer loadCheck = new DispatcherTimer { Interval = LoadTimeout };

        public CefSharpView(IEventAggregator ea)
        {
            BoundObject._ea = ea;
            InitializeComponent();
            DataContext = new CefSharpViewModel();
            loadCheck.Tick += (s, e) => Browser.Reload(true);
            Browser.LoadingStateChanged += (s, e) =>
            {
                if (!e.IsLoading)
                {
                    Dispatcher.BeginInvoke(new Action(EndLoad));
                }
            };
        }

        public bool StopCheck { get; set; }

        public string Address
        {
            get { return Browser.Address; }
            set
            {
                Browser.Address = value;
                StartLoad();
            }
        }

        public void RegisterObj(object obj)
        {
            Browser.JavascriptObjectRepository.Register(JsObjectName, obj, true);
        }

        public void StartLoad()
        {
            loadCheck.Stop();
            if (!StopCheck)
            {
                loadCheck.Start();
            }
        }

        public void EndLoad()
        {
            loadCheck.Stop();
        }

        public void Dispose()
        {
            loadCheck.Stop();
            Browser.Dispose();
        }
    }
}
