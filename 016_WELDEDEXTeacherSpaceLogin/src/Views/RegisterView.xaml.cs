using System;
using System.Windows;
using Prism.Events;
using WELDEDEX.TeacherSpace.CefSharp.Tools;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// Hosts the registration page (a CefSharpView with RegisterBoundObject); closes when the page says it is done.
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

        // The page calls from the browser's thread.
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
