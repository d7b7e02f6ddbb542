using System;
using System.Threading;

namespace SELMELIO.Threading
{
    public static class ThreadEx
    {
        /// <summary>在新的后台线程上启动工作并返回该线程</summary>
        public static Thread Run(ThreadStart start)
        {
            var thread = new Thread(start) { IsBackground = true };
            thread.Start();
            return thread;
        }

        public static void Delay(TimeSpan span)
        {
            Thread.Sleep(span);
        }
    }
}
