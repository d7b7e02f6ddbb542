using System;
using System.Windows;
using System.Windows.Threading;

namespace SELMELIO.Utilities
{
    public static class DispatcherHelper
    {
        /// <summary>应用的界面调度器（没有Application时为当前线程的）</summary>
        public static Dispatcher UIDispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        /// <summary>在界面线程上直接执行action，在其他线程上则排队到界面线程</summary>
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
