using System;
using System.Windows;
using Prism.Events;
using WELDEDEX.TeacherSpace.CefSharp.Tools;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// 承载注册页（带 RegisterBoundObject 的 CefSharpView），页面通知完成时关闭
    /// </summary>
    public partial class RegisterView : Window
    {
        private readonly IEventAggregator _ea;

        public RegisterView(IEventAggregator ea)
        {
            InitializeComponent();
            _ea = ea;
            _ea.GetEvent<RegisterCloseEvent>().Subscribe(OnRegisterClose);
        }

        // 页面从浏览器线程调用
        private void OnRegisterClose()
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _ea.GetEvent<RegisterCloseEvent>().Unsubscribe(OnRegisterClose);
            (ReigsterControl.Content as IDisposable)?.Dispose();
        }
    }
}
