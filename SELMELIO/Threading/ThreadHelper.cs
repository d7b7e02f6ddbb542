using System;
using System.Windows;

namespace SELMELIO.Threading
{
    public static class ThreadHelper
    {
        /// <summary>在界面线程上执行action并等待完成</summary>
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

        /// <summary>工作暂停时等待；停止后抛出OperationCanceledException</summary>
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
