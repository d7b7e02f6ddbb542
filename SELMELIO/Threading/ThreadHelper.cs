using System;
using System.Windows;

namespace SELMELIO.Threading
{
    public static class ThreadHelper
    {
        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>Waits while the work is paused; throws OperationCanceledException once it is stopped.</summary>
        public static void CheckPauseAndStop(ThreadProcInfo info)
        {
            if (info == null)
            {
                return;
            }
            while (info.IsPause && !info.IsStop)
            {
                System.Threading.Thread.Sleep(100);
            }
            if (info.IsStop)
            {
                throw new OperationCanceledException();
            }
        }
    }
}
