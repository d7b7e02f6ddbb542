using System;
using System.Threading;

namespace SELMELIO.Threading
{
    public static class ThreadEx
    {
        /// <summary>Starts the work on a new background thread and returns it.</summary>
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
