using System;
using System.Collections.Generic;
using SELMELIO.Common;

namespace SELMELIO.SelvaRa.Transfer
{
    internal partial class TBsDownloadManager
    {
        private readonly DownloadQueue _countDown = new DownloadQueue();

        /// <summary>排队下载的教材：每次Enqueue一本教材对应一次Dequeue</summary>
        private class DownloadQueue
        {
            private readonly Dictionary<string, int> mCounts = new Dictionary<string, int>();

            /// <summary>排队中的教材数</summary>
            internal int WaitingCount
            {
                get { lock (mCounts) return mCounts.Count; }
            }

            internal void Enqueue(string tbId)
            {
                lock (mCounts)
                {
                    int count;
                    mCounts.TryGetValue(tbId, out count);
                    mCounts[tbId] = count + 1;
                }
            }

            /// <summary>从队列中取出该教材的一项，返回其剩余项数</summary>
            internal int Dequeue(string tbId)
            {
                lock (mCounts)
                {
                    int count;
                    if (!mCounts.TryGetValue(tbId, out count) || count <= 1)
                    {
                        mCounts.Remove(tbId);
                        return 0;
                    }
                    mCounts[tbId] = count - 1;
                    return count - 1;
                }
            }
        }

        /// <summary>在客户端UI上下文(AppGlobal.SynchronizationContext)中执行UI操作，无上下文时直接执行</summary>
        private static class Dispatcher
        {
            internal static void Invoke(Action action)
            {
                var context = AppGlobal.SynchronizationContext;
                if (context == null)
                {
                    action();
                }
                else
                {
                    context.Send(o => action(), null);
                }
            }
        }
    }
}
