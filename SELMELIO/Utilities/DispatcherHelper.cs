using System;
using System.Windows;
using System.Windows.Threading;

namespace SELMELIO.Utilities
{
    public static class DispatcherHelper
    {
        /// <summary>The application's UI dispatcher (the current thread's when there is no Application).</summary>
        public static Dispatcher UIDispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        /// <summary>Runs the action now on the UI thread, or queues it there from another thread.</summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (action == null)
            {
                return;
            }
            var dispatcher = UIDispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
