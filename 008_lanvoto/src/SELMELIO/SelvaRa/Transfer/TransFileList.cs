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
        private int mMaxThreadCount;
        private List<Thread> mWorkThreads;
        private object objLock;
        private TransFileCommonHelper mTransHelper;
        private TransferFileModelList mLstTransFiles;
        private bool mIsAbort;

        internal TransferFileModelList LstTransFiles
        {
            get { return this.mLstTransFiles; }
        }

        internal bool IsAbort
        {
            set { this.mIsAbort = value; }
        }

        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnTransFileFinished;

        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnTransFileFailed;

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
                transFile.Size = FileUtil.GetFileSize(transFile.SavePath);
            }

            if (transFile.Permission < 4 && CommonConfigHelper.NeedDepreciation() == true)
            {
                if (!string.IsNullOrWhiteSpace(transFile.DepreciationPath))
                {
                    transFile.SavePath = transFile.DepreciationPath;
                }
            }

            var transThread = new Thread(() =>
            {
                try
                {
                    this.LstTransFiles.Add(transFile);

                    var willTransFile = this.LstTransFiles.FirstOrDefault(a => a.State == TransferState.Pending);
                    lock (this.objLock)
                    {
                        if (willTransFile != null)
                        {
                            willTransFile.State = TransferState.Transfering;
                            if (willTransFile.TransferType == TransferType.Download)
                            {
                                this.mTransHelper.DownloadedSize = willTransFile.DownloadedSize;
                                this.mTransHelper.DownloadFile(willTransFile.OriginalPath, willTransFile.SavePath, willTransFile.DepreciationPath);
                            }
                            else if (willTransFile.TransferType == TransferType.Upload)
                            {
                                this.mTransHelper.DownloadedSize = willTransFile.DownloadedSize;
                                this.mTransHelper.UploadFile(willTransFile.OriginalPath);
                            }
                            if (willTransFile.State == TransferState.Transfering)
                            {
                                willTransFile.State = File.Exists(willTransFile.SavePath) ? TransferState.Finished : TransferState.Failed;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    if (transFile.State == TransferState.Transfering)
                    {
                        transFile.State = TransferState.Failed;
                    }
                }
                finally
                {
                    var lstCarryingTransFiles = this.LstTransFiles.Where(a => a.State == TransferState.Transfering || a.State == TransferState.Pending);
                    var lstTransFiles = this.LstTransFiles.Where(a => a.State != TransferState.Transfering && a.State != TransferState.Pending);
                    if (lstTransFiles.Count() > 0 && this.OnTransFileFinished != null && lstCarryingTransFiles.Count() == 0)
                    {
                        foreach (var item in lstTransFiles)
                        {
                            if (item.State == TransferState.Finished)
                            {
                                this.OnTransFileFinished(item);
                            }
                            else if (item.State == TransferState.Failed || item.State == TransferState.Canceled)
                            {
                                var failedHandler = this.OnTransFileFailed;
                                if (failedHandler != null)
                                {
                                    failedHandler(item);
                                }
                            }
                        }
                        this.LstTransFiles.Clear();
                    }
                }
            });
            transThread.Start();
            this.mWorkThreads.Add(transThread);
        }

        internal void SuspendTrans()
        {
            List<DateTime> lstExpires = new List<DateTime>();
            foreach (var item in mTransHelper.LstDownloadServices)
            {
                lstExpires.Add(item.CookieExpires);
            }

            foreach (var item in mTransHelper.LstUploadServices)
            {
                lstExpires.Add(item.CookieExpires);
            }

            if (lstExpires.Any() == false)
            {
                return;
            }

            lstExpires.Sort();

            if (TransFileCommonHelper.Instance.GetDownloadStatus() == true)
            {
                TransFileCommonHelper.Instance.SuduceDownloadSpeed();
            }

            while (this.mIsAbort == false && DateTime.Now < lstExpires[0].AddMinutes(-2))
            {
                Thread.Sleep(1000);
            }

            if (this.mIsAbort == true)
            {
                return;
            }

            var carryingTransFiles = this.LstTransFiles.Where(tFile => tFile.State == TransferState.Transfering);
            foreach (var transFile in carryingTransFiles)
            {
                transFile.State = TransferState.Suspended;
            }
            this.AbortTrans();
        }

        internal void ResumeTrans()
        {
            var pausedTransFiles = this.LstTransFiles.Where(tFile => tFile.State == TransferState.Canceled || tFile.State == TransferState.Suspended);
            foreach (var transFile in pausedTransFiles)
            {
                transFile.State = TransferState.Pending;
            }
            this.mIsAbort = false;

            var willTransFile = this.LstTransFiles.FirstOrDefault(a => a.State == TransferState.Pending);
            lock (this.objLock)
            {
                if (willTransFile != null)
                {
                    if (willTransFile.TransferType == TransferType.Download)
                    {
                        this.mTransHelper.DownloadedSize = willTransFile.DownloadedSize;
                        this.mTransHelper.DownloadFile(willTransFile.OriginalPath, willTransFile.SavePath, willTransFile.DepreciationPath);
                    }
                    else if (willTransFile.TransferType == TransferType.Upload)
                    {
                        this.mTransHelper.DownloadedSize = willTransFile.DownloadedSize;
                        this.mTransHelper.UploadFile(willTransFile.OriginalPath);
                    }
                }
            }
        }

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
                foreach (var item in this.LstTransFiles.Where(a => a.State == TransferState.Finished && (a.SavePath ?? "").Contains(tbId)))
                {
                    item.FinishedSize = item.Size;
                }
            }
        }

        private void ThreadFunc()
        {

        }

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
