/*
 * Queues file transfer jobs in a shared list and drains them on background worker threads.
 * StartTrans fills in a missing save path and size, marks the job Pending and starts a worker, and
 * ResumeTrans re-queues suspended or canceled jobs and starts another worker. A worker takes the
 * first Pending job under objLock and marks it Transfering. mTransLock makes workers run the
 * downloads and uploads one after another through the shared helper. When a worker exits and no
 * job is left Pending, Transfering or Suspended, it raises the finished or failed event for each
 * remaining job and clears the list.
 */
namespace SELMELIO.SelvaRa.Transfer
{
    using SELMELIO.Models;
    using SELMELIO.Utilities;
    using SELMELIO.SelvaRa.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    public class TransFileList
    {
        /// <summary>
        /// Init replaces a zero or negative value with 5.
        /// </summary>
        private int mMaxThreadCount;
        /// <summary>
        /// Holds the workers started by StartTrans and ResumeTrans; AbortTrans joins or aborts them
        /// and then empties the list.
        /// </summary>
        private List<Thread> mWorkThreads;
        /// <summary>
        /// Guards the job list and the State changes that workers use to claim and release jobs.
        /// </summary>
        private object objLock;
        /// <summary>
        /// Held for a whole transfer, so workers never use mTransHelper and its DownloadedSize at
        /// the same moment.
        /// </summary>
        private readonly object mTransLock = new object();
        private TransFileCommonHelper mTransHelper;
        private TransferFileModelList mLstTransFiles;
        /// <summary>
        /// Workers check this at the top of each loop and again when claiming a job; SuspendTrans
        /// and AbortTrans set it, and ResumeTrans clears it.
        /// </summary>
        private bool mIsAbort;

        internal TransferFileModelList LstTransFiles
        {
            get { return this.mLstTransFiles; }
        }

        internal bool IsAbort
        {
            set { this.mIsAbort = value; }
        }

        /// <summary>
        /// Raised once for each Finished job, and only after the queue has drained.
        /// </summary>
        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnTransFileFinished;

        /// <summary>
        /// Raised in the same pass for each Failed or Canceled job.
        /// </summary>
        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnTransFileFailed;

        /// <summary>
        /// The shared object is built with the default constructor, so it gets the default count of
        /// 5.
        /// </summary>
        private static readonly TransFileList mInstance = new TransFileList();

        public static TransFileList GetInstance()
        {
            return mInstance;
        }

        public TransFileList()
        {
            this.Init();
        }

        public TransFileList(int threadCount)
        {
            this.mMaxThreadCount = threadCount;
            this.Init();
        }

        private void Init()
        {
            this.objLock = new object();
            // For example, TransFileList(0) or TransFileList(-2) gives 5, while TransFileList(8)
            // keeps 8.
            this.mMaxThreadCount = this.mMaxThreadCount <= 0 ? 5 : this.mMaxThreadCount;
            this.mWorkThreads = new List<Thread>();
            this.mTransHelper = TransFileCommonHelper.Instance;
            this.mLstTransFiles = new TransferFileModelList();
        }

        internal void StartTrans(TransferFileModel transFile)
        {
            if (string.IsNullOrWhiteSpace(transFile.SavePath))
            {
                transFile.SavePath = CommonConfigHelper.GetTransWorkPath();
            }

            if (transFile.Size <= 0)
            {
                // The size is read from the file at SavePath, which at this point may be the
                // configured work path.
                transFile.Size = FileUtil.GetFileSize(transFile.SavePath);
            }

            // This runs after the size lookup, so for a permission below 4 the path may change to
            // DepreciationPath while Size still comes from the earlier path.
            if (transFile.Permission < 4 && CommonConfigHelper.NeedDepreciation() == true)
            {
                if (!string.IsNullOrWhiteSpace(transFile.DepreciationPath))
                {
                    transFile.SavePath = transFile.DepreciationPath;
                }
            }

            lock (this.objLock)
            {
                transFile.State = TransferState.Pending;
                this.LstTransFiles.Add(transFile);
            }
            // Each call starts its own worker; a worker that finds no Pending job once mTransLock
            // is free leaves its loop.
            var transThread = new Thread(this.ThreadFunc) { IsBackground = true };
            transThread.Start();
            this.mWorkThreads.Add(transThread);
        }

        /// <summary>
        /// Running jobs are marked Suspended before the abort, so the worker's post-transfer check
        /// keeps them Suspended, and ResumeTrans can queue them again.
        /// </summary>
        internal void SuspendTrans()
        {
            lock (this.objLock)
            {
                this.mIsAbort = true;
                var carryingTransFiles = this.LstTransFiles.Where(tFile => tFile.State == TransferState.Transfering).ToList();
                foreach (var transFile in carryingTransFiles)
                {
                    transFile.State = TransferState.Suspended;
                }
            }
            this.AbortTrans();
        }

        internal void ResumeTrans()
        {
            lock (this.objLock)
            {
                // Jobs dropped by CancelTransFilesByTbId are no longer in the list, so only
                // canceled jobs still in the list return to Pending.
                var pausedTransFiles = this.LstTransFiles.Where(tFile => tFile.State == TransferState.Canceled || tFile.State == TransferState.Suspended);
                foreach (var transFile in pausedTransFiles)
                {
                    transFile.State = TransferState.Pending;
                }
            }
            // The flag is cleared before the new worker starts, so that worker's loop does not end
            // at once.
            this.mIsAbort = false;

            var transThread = new Thread(this.ThreadFunc) { IsBackground = true };
            transThread.Start();
            this.mWorkThreads.Add(transThread);
        }

        /// <summary>
        /// A thread whose state is exactly Background, meaning it is running, gets up to one second
        /// to join; a thread in any other state, such as one blocked on mTransLock, goes to Abort.
        /// </summary>
        internal void AbortTrans()
        {
            this.IsAbort = true;
            foreach (var item in this.mWorkThreads)
            {
                if (item.ThreadState == ThreadState.Background)
                {
                    item.Join(1000);
                }
                else
                {
                    item.Abort();
                }
            }
            this.mWorkThreads.Clear();
            TransFileCommonHelper.Instance.Abort();
        }

        /// <summary>
        /// No worker is started here, so the job waits until a worker from StartTrans or
        /// ResumeTrans picks it up.
        /// </summary>
        internal void Add(string proID, string ChapName, string ChapID, TransferFileModel fileInfo)
        {
            lock (this.objLock)
            {
                fileInfo.State = TransferState.Pending;
                this.LstTransFiles.Add(fileInfo);
            }
        }

        internal void CancelTransFilesByTbId(string tbId)
        {
            lock (this.objLock)
            {
                // A job matches on an exact Id, or when tbId appears anywhere in its SavePath;
                // ToList copies the matches first, so removing items does not disturb the loop.
                foreach (var item in this.LstTransFiles.Where(a => a.Id == tbId || (a.SavePath ?? "").Contains(tbId)).ToList())
                {
                    item.State = TransferState.Canceled;
                    this.LstTransFiles.Remove(item);
                }
            }
        }

        internal void RemoveByFileName(string key, string fileName)
        {
            lock (this.objLock)
            {
                // A null key becomes an empty string, which every path contains, so only the file
                // name then filters.
                foreach (var item in this.LstTransFiles.Where(a => a.FileName == fileName && (a.SavePath ?? "").Contains(key ?? "")).ToList())
                {
                    this.LstTransFiles.Remove(item);
                }
            }
        }

        internal void ChangeProgressForXjplayerData(string userId, string tbId, string prodId)
        {
            lock (this.objLock)
            {
                // For example, a Finished job with Size 2048 whose path contains tbId gets
                // FinishedSize 2048.
                foreach (var item in this.LstTransFiles.Where(a => a.State == TransferState.Finished && (a.SavePath ?? "").Contains(tbId)))
                {
                    item.FinishedSize = item.Size;
                }
            }
        }

        /// <summary>
        /// Claims and runs Pending jobs one at a time until none remain or the abort flag is set,
        /// then reports results if the queue has drained.
        /// </summary>
        private void ThreadFunc()
        {
            TransferFileModel willTransFile = null;
            try
            {
                while (this.mIsAbort == false)
                {
                    lock (this.mTransLock)
                    {
                        lock (this.objLock)
                        {
                            // The abort flag is checked again under the lock, so no job is claimed
                            // once SuspendTrans has set it.
                            willTransFile = this.mIsAbort ? null : this.LstTransFiles.FirstOrDefault(a => a.State == TransferState.Pending);
                            if (willTransFile == null)
                            {
                                // Leaves the while loop and releases both locks, then the finally
                                // block runs.
                                break;
                            }
                            willTransFile.State = TransferState.Transfering;
                        }
                        bool isSuccess = false;
                        if (willTransFile.TransferType == TransferType.Download)
                        {
                            // The helper gets the job's DownloadedSize before both downloads and
                            // uploads.
                            this.mTransHelper.DownloadedSize = willTransFile.DownloadedSize;
                            isSuccess = this.mTransHelper.DownloadFile(willTransFile.OriginalPath, willTransFile.SavePath, willTransFile.DepreciationPath);
                        }
                        else if (willTransFile.TransferType == TransferType.Upload)
                        {
                            this.mTransHelper.DownloadedSize = willTransFile.DownloadedSize;
                            isSuccess = this.mTransHelper.UploadFile(willTransFile.OriginalPath);
                        }
                        // A job that was suspended or canceled during the transfer keeps that
                        // state and is not overwritten with the result.
                        if (willTransFile.State == TransferState.Transfering)
                        {
                            willTransFile.State = isSuccess ? TransferState.Finished : TransferState.Failed;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any exception ends this worker's loop, and the claimed job is marked Failed
                // unless its state already changed.
                if (willTransFile != null && willTransFile.State == TransferState.Transfering)
                {
                    willTransFile.State = TransferState.Failed;
                }
            }
            finally
            {
                lock (this.objLock)
                {
                    // Both queries are lazy, so they are evaluated here inside the lock.
                    var lstCarryingTransFiles = this.LstTransFiles.Where(a => a.State == TransferState.Transfering || a.State == TransferState.Pending || a.State == TransferState.Suspended);
                    var lstTransFiles = this.LstTransFiles.Where(a => a.State != TransferState.Transfering && a.State != TransferState.Pending);
                    // For example, with two Finished jobs and one Suspended job nothing fires and
                    // the list is kept until the suspended job ends.
                    if (lstTransFiles.Count() > 0 && this.OnTransFileFinished != null && lstCarryingTransFiles.Count() == 0)
                    {
                        foreach (var item in lstTransFiles)
                        {
                            if (item.State == TransferState.Finished)
                            {
                                this.OnTransFileFinished(this, item);
                            }
                            else if (item.State == TransferState.Failed || item.State == TransferState.Canceled)
                            {
                                var failedHandler = this.OnTransFileFailed;
                                if (failedHandler != null)
                                {
                                    failedHandler(this, item);
                                }
                            }
                        }
                        // Clearing the list after notifying means each job is reported once; a
                        // later worker that exits finds an empty list and reports nothing.
                        this.LstTransFiles.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a one-line description of a transfer from its direction, size, local path and
        /// remote path.
        /// </summary>
        private void LogTransInfo(TransferFileModel transFile)
        {
            System.Text.StringBuilder msg = new System.Text.StringBuilder();
            if (transFile.TransferType == TransferType.Upload)
            {
                msg.AppendFormat("Copy Book File to ");
            }
            else if (transFile.TransferType == TransferType.Download)
            {
                msg.AppendFormat("Download Book File from ");
            }

            msg.Append($" size = {transFile.Size}, local = {transFile.SavePath}, tribook = {transFile.OriginalPath}.");
        }
    }
}
