/*
 * Runs a shared list of download and upload jobs on a fixed pool of background threads. The
 * constructor starts all threads at once, and each one polls the list: it claims the first waiting
 * job under a lock by marking it Transferring, runs the matching transfer, and then records
 * Success or Failed. StartTrans adds a new job, or re-queues a matching one, and starts a monitor
 * that polls until every job has reached a final state and then invokes AllIsFinishedCallBack.
 * SuspendTrans, ResumeTrans and AbortTrans only change a job's state, and the workers and the
 * monitor react to that state.
 */
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;


namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 传送文件列表处理类, 下载
    /// </summary>
    public partial class TransferListHelper
    {
        /// <summary>
        /// 待传输的文件列表
        /// </summary>
        private TransferFileModelList mTransFilesList;

        /// <summary>
        /// 最大传输线程数
        /// </summary>
        private int mMaxThreadCount;

        /// <summary>
        /// 传输文件的工作线程
        /// </summary>
        private List<Thread> mWorkThreads;
        /// <summary>
        /// Guards the moment a worker claims a job and the moment StartTrans adds or re-queues one,
        /// so two workers cannot take the same waiting item.
        /// </summary>
        private object objLock = new object();
        /// <summary>
        /// 是否所有任务都完成了
        /// </summary>     
        public AllIsFinished AllIsFinishedCallBack;
        /// <summary>
        /// 传输辅助类
        /// </summary>
        private TransFileCommonHelper mTransHelper;
        /// <summary>
        /// 队列是否完成后台线程
        /// </summary>
        private BackgroundWorker mIsAllFinishworker;

        /// <summary>
        /// 获取传输文件列表
        /// </summary>
        public TransferFileModelList WaitTransList
        {
            get
            {
                return mTransFilesList;
            }
        }

        /// <summary>
        /// The default thread count is twice the processor count with a floor of 4; for example 2
        /// cores give 4 threads and 8 cores give 16.
        /// </summary>
        public TransferListHelper()
            : this(Math.Max(Environment.ProcessorCount * 2, 4))
        { }

        /// <summary>
        /// All worker threads start inside the constructor and keep running for the life of the
        /// process, whether or not any job is queued.
        /// </summary>
        public TransferListHelper(int threadCount)
        {
            this.mMaxThreadCount = threadCount;
            this.mTransFilesList = new TransferFileModelList();
            this.mWorkThreads = new List<Thread>(this.mMaxThreadCount);
            this.mTransHelper = new TransFileCommonHelper();
            this.mIsAllFinishworker = new BackgroundWorker();
            this.mIsAllFinishworker.DoWork += MIsAllFinishworker_DoWork;
            Init();
        }

        /// <summary>
        /// 启动文件传输线程
        /// </summary>
        private void Init()
        {
            for (int i = 0; i < this.mMaxThreadCount; i++)
            {
                Thread workThread = new Thread(new ThreadStart(TransFileFunc));
                workThread.Priority = ThreadPriority.BelowNormal;
                // Background threads do not keep the process alive, which matters because the
                // worker loops never exit.
                workThread.IsBackground = true;
                this.mWorkThreads.Add(workThread);
                workThread.Start();
            }
        }

        /// <summary>
        /// 开始传输文件
        /// </summary>
        /// <param name="transFile">文件模型</param>
        public void StartTrans(TransferFileModel transFile)
        {
            var srcFile = transFile.SrcFilePath;
            var destDir = transFile.DestDir;
            // A job counts as a duplicate when the transfer type matches and the source path and
            // destination directory match ignoring case.
            var transList = WaitTransList.Where(t => t.TransType == transFile.TransType
                               && t.SrcFilePath.ToLower() == srcFile.ToLower()
                               && t.DestDir.ToLower() == destDir.ToLower()).FirstOrDefault();
            lock (objLock)
            {
                if (transList == null)
                {
                    transFile.TransState = TransferState.WaitTransfer;
                    this.WaitTransList.Add(transFile);
                }
                else
                {
                    // A matching job is reset to WaitTransfer whatever its current state,
                    // including Success, Failed or Abort, so it runs again; the object passed in
                    // is not added in this case.
                    transList.TransState = TransferState.WaitTransfer;
                }
                // The monitor starts again only if its previous run has finished, so one monitor
                // loop at most is active.
                if (!mIsAllFinishworker.IsBusy)
                {
                    mIsAllFinishworker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// 挂起文件传输
        /// </summary>
        /// <param name="transFile">文件模型</param>
        public void SuspendTrans(TransferFileModel transFile)
        {
            var transList = WaitTransList.Where(t => t.Equals(transFile)).FirstOrDefault();
            if (transList != null)
            {
                // Only a job that is currently Transferring can be suspended; a waiting job is
                // unaffected.
                if (transList.TransState == TransferState.Transferring)
                {
                    transList.TransState = TransferState.Suspend;
                }
            }
        }

        /// <summary>
        /// 继续传输文件
        /// </summary>
        /// <param name="transFile">文件模型</param>
        public void ResumeTrans(TransferFileModel transFile)
        {
            var transList = WaitTransList.Where(t => t.Equals(transFile)).FirstOrDefault();
            if (transList != null)
            {
                if (transList.TransState == TransferState.Suspend)
                {
                    // Putting the job back to WaitTransfer lets any worker claim it again on its
                    // next poll.
                    transList.TransState = TransferState.WaitTransfer;
                }
            }
        }

        /// <summary>
        /// 中断文件传输
        /// </summary>
        /// <param name="transFile">文件模型</param>
        public void AbortTrans(TransferFileModel transFile)
        {
            var transList = WaitTransList.Where(t => t.Equals(transFile)).FirstOrDefault();
            if (transList != null)
            {
                // Jobs that are already suspended, finished or failed keep their state.
                if (transList.TransState == TransferState.WaitTransfer
                    || transList.TransState == TransferState.Transferring)
                {
                    transList.TransState = TransferState.Abort;
                }
            }
        }


        /// <summary>
        /// 工作函数
        /// </summary>
        private void TransFileFunc()
        {
            while (true)
            {
                TransferFileModel transModel;
                lock (objLock)
                {
                    // Jobs are taken in list order; the first WaitTransfer entry wins.
                    transModel = this.WaitTransList.Where(t => t.TransState == TransferState.WaitTransfer).FirstOrDefault();
                    if (transModel != null)
                    {
                        transModel.TransState = TransferState.Transferring;
                    }
                }
                if (transModel != null)
                {
                    bool isSuccessful = false;
                    switch (transModel.TransType)
                    {
                        case TransferType.Download:

                            isSuccessful = this.mTransHelper.DownloadFile3(transModel);
                            break;
                        case TransferType.UpLoad:
                            isSuccessful = this.mTransHelper.UploadFile(transModel);
                            break;
                        default:
                            break;
                    }
                    // If Suspend or Abort changed the state during the transfer, that state is
                    // kept instead of being overwritten with Success or Failed.
                    if (transModel.TransState == TransferState.Transferring)
                    {
                        if (isSuccessful)
                        {
                            transModel.TransState = TransferState.Success;
                        }
                        else
                        {
                            transModel.TransState = TransferState.Failed;
                        }
                    }

                }
                else
                {//如果为空 为了不占用线程资源循环，延时1秒
                    // When nothing is waiting, the worker sleeps one second before polling again.
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// 监视列表是否完成的函数
        /// </summary>
        /// <param name="sender">后台线程对象</param>
        /// <param name="e">后台线程数据</param>
        private void MIsAllFinishworker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                // All returns true on an empty list, so the callback fires right away if no jobs
                // exist; Suspend is not a final state, so a suspended job keeps this loop polling.
                var result = this.WaitTransList.All(t => t.TransState == TransferState.Abort || t.TransState == TransferState.Failed
                        || t.TransState == TransferState.Success);
                if (result)
                {
                    if (this.AllIsFinishedCallBack != null)
                    {
                        // The callback runs on the BackgroundWorker's pool thread, not on the
                        // thread that called StartTrans.
                        this.AllIsFinishedCallBack();
                    }
                    break;
                }
                else
                {
                    Thread.Sleep(500);
                }
            }


        }



    }
}
