using System;
using System.Threading.Tasks;

namespace SELMELIO.Utilities.Helper
{
    /// <summary>在线程池上依次执行排队的工作</summary>
    public static class TaskProxy
    {
        private static readonly object mLock = new object();
        private static Task mLast = Task.CompletedTask;

        public static void AddTask(Action action)
        {
            lock (mLock)
            {
                mLast = mLast.ContinueWith(_ =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Logs.LogHelper.Instance.Error(ex);
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}
