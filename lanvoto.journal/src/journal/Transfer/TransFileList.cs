/*
 * Keeps a shared list of transfer files and a pool of worker threads that drain it. StartTrans
 * queues a file under a lock and adds a worker while the pool is below its limit. Each worker
 * wakes once a second and claims the first Pending file when at most one transfer is running. It
 * then hands the file to a TransferHelper to upload or download it. AbortTrans raises the shared
 * abort flag and aborts every listed worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using lanvoto.utility;
using SELMELIO.Models;
using SELMELIO.Utilities;

namespace lanvoto.journal.Transfer
{
    internal class TransFileList
    {
        #region Parameters
        /// <summary>
        /// Upper bound on worker threads; defaults to 7 unless the constructor with a count
        /// replaces it.
        /// </summary>
        private int mMaxThreadCount = 7;
        private List<Thread> mWorkThreads = new List<Thread>();
        /// <summary>
        /// Guards both the transfer list and the worker list, which callers and workers touch from
        /// different threads.
        /// </summary>
        private object objLock = new object();
        private object mTransHelper = null;
        private object mLstTransFiles = new TransferFileModelList();
        /// <summary>
        /// Shared stop flag read by every worker loop; once true, each worker leaves its loop at
        /// the next check.
        /// </summary>
        private bool mIsAbort = false;
        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnTransFileFinished;
        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnTransFileFailed;
        internal TransferFileModelList LstTransFiles
        {
            get { return (this.mLstTransFiles as TransferFileModelList); }
        }
        public bool IsAbort
        {
            set { this.mIsAbort = value; }
        }
        #endregion Parameters

        #region Functions
        internal TransFileList()
        {
            this.Init();
        }
        internal TransFileList(int threadCount)
        {
            this.mMaxThreadCount = threadCount;
            this.Init();
        }
        private void Init()
        {
            TransferHelper helper = TransferHelper.Create(Guid.NewGuid().ToString("N"));
            helper.OnFinished += (sender, file) => this.OnTransFileFinished?.Invoke(this, file);
            helper.OnFailed += (sender, file) => this.OnTransFileFailed?.Invoke(this, file);
            this.mTransHelper = helper;
        }
        #region Operation
        internal void StartTrans(TransferFileModel transFile)
        {
            // A file already in the list is not added a second time.
            lock (this.objLock) { if (false == this.LstTransFiles.Contains(transFile)) this.LstTransFiles.Add(transFile); else { } }
            // With the default limit of 7, the eighth call only queues its file, and running
            // workers pick it up.
            if (this.mMaxThreadCount > this.mWorkThreads.Count)
            {
                Thread transThread = new Thread(ThreadFunc);
                lock (this.objLock) { this.mWorkThreads.Add(transThread); }
                // Start thread
                transThread.Start();
            }
        }
        internal void SuspendTrans()
        {
        }
        internal void ResumeTrans()
        {
        }
        internal void AbortTrans()
        {
            lock (this.objLock) { if ((this.mLstTransFiles as TransferFileModelList).Count(a => a.State != TransferState.Finished) == 0) return; }
            // The flag is raised before aborting so workers that are still running also exit their
            // loops.
            this.IsAbort = true;
            if (null == this.mWorkThreads) return;
            // Stop work threads
            for (int i = (this.mWorkThreads.Count - 1); 0 <= i; i--)
            {
                Thread transThread = this.mWorkThreads[i];
                if (null == transThread) continue;
                transThread.Abort();
                transThread = null;
            }
            // Clear threads collection
            this.mWorkThreads.Clear();
        }
        #endregion Operation

        #region Event handler
        /// <summary>
        /// Runs on each worker thread until the abort flag is set, then removes its own Thread from
        /// the worker list.
        /// </summary>
        private void ThreadFunc()
        {
          while (false == this.mIsAbort)
          {
              Thread.Sleep(1000);
              if (true == this.mIsAbort) break;
              // Counts transfers in progress; a new one is only started when zero or one is
              // running, otherwise the worker sleeps again.
              int transingCount = this.LstTransFiles.Count(a => a.State == TransferState.Transing);
              // Filter other thread is handling
              if ((transingCount == 0) || (transingCount == 1))
              {
                  TransferFileModel transFile = this.LstTransFiles.FirstOrDefault(a => a.State == TransferState.Pending);
                  if (null == transFile) continue;
                  TransferFileModel transFilenow = null;
                  // Looks the file up again by Id under the lock and goes on only if it is still
                  // Pending.
                  lock (this.objLock) { transFilenow = this.LstTransFiles.FirstOrDefault(a => a.Id == transFile.Id && a.State == TransferState.Pending); }
                  if (null == transFilenow) continue;
                  // Find one pending file and handle it
                  switch ((TransferType)transFile.Type)
                  {
                      case TransferType.Upload:
                          TransferHelper.Create((this.mTransHelper as TransferHelper).Id).UploadFile(transFile);  //Support multi-thread to handle the files
                          break;
                      case TransferType.Download:
                          TransferHelper.Create((this.mTransHelper as TransferHelper).Id).DownloadFile(transFile);//Support multi-thread to handle the files
                          break;
                  }
                  transFile = null;
              }
          }
          // Remove current transThread from collection
          lock (this.objLock) { this.mWorkThreads.Remove(this.mWorkThreads.FirstOrDefault(a => a == Thread.CurrentThread)); }
        }
        #endregion Event handler
        private void LogTransInfo(TransferFileModel transFile)
        {
        }
        #endregion Functions
    }
}
