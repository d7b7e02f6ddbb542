using System;
using System.Windows.Controls;
using System.Windows.Threading;
using CefSharp;
using Prism.Events;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;

namespace WELDEDEX.TeacherSpace.CefSharp.Views
{
    /// <summary>
    /// A browser view (DataContext CefSharpViewModel). StartLoad watches the page until EndLoad (called by the page's
    /// bound object or at the end of loading); a page still loading after LoadTimeout is reloaded. StopCheck turns the
    /// watch off (local pages).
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
