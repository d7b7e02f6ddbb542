using System;
using System.Collections.Generic;
using SELMELIO.Common;

namespace SELMELIO.SelvaRa.Transfer
{
    internal partial class TBsDownloadManager
    {
        private readonly DownloadQueue _countDown = new DownloadQueue();

        /// <summary>The textbooks queued for download: each Enqueue of a textbook waits for one Dequeue.</summary>
        private class DownloadQueue
        {
            private readonly Dictionary<string, int> mCounts = new Dictionary<string, int>();

            /// <summary>How many textbooks are queued.</summary>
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

            /// <summary>Takes one entry of the textbook off the queue; returns how many it still has.</summary>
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

        /// <summary>Runs UI work on the client's UI context (AppGlobal.SynchronizationContext), in place when there is none.</summary>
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
