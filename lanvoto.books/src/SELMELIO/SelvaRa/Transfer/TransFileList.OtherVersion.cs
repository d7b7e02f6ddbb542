/*
 * Holds the shared list of file transfers and runs each waiting or resuming one on its own worker
 * thread, using a helper made per file by TransHelperFactory. StartTrans and ResumeTrans start
 * threads and then block until every thread this instance has ever started has ended. SuspendTrans
 * and AbortTrans walk the list and move matching files to PAUSE or ABORT. Each worker hooks its
 * helper's finish and failure callbacks, builds a log record through LogTransInfo and then raises
 * this class's own events, unless the abort flag is set. Callers and workers share the list and
 * the file states, so every read or change of the list happens under objLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SELMELIO.Models;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Utilities;
using SELMELIO.Threading;
using SELMELIO.SelvaRa.Common;
using SELMELIO.HttpProxy;
using SELMELIO.DataAnalytics;

namespace SELMELIO.SelvaRa.Transfer
{
    /// <summary>
    /// 维护当前正在传输的文件列表，监管其生命周期
    /// </summary>
    // synonmous with download and upload list
    public class TransFileList
    {
        /// <summary>
        /// Stays zero when the parameterless constructor is used.
        /// </summary>
        private int mMaxThreadCount;                       // 最大传输线程数
        /// <summary>
        /// Threads are added but never removed, so each join loop also waits on threads that have
        /// already ended, and those joins return at once.
        /// </summary>
        private List<Thread> mWorkThreads;                 // 线程列表
        private object objLock = new object();             // 同步锁
        /// <summary>
        /// Every ThreadFunc run reassigns this to the helper for its own file, and LogTransInfo
        /// reads the user info from whichever helper it holds at that moment.
        /// </summary>
        private TransFileCommonHelper mTransHelper = null; // 传输辅助类
        private TransferFileModelList mLstTransFiles = new TransferFileModelList(); // 传输文件列表
        /// <summary>
        /// Once true, helper callbacks return early, so no log record is built and no event is
        /// raised. Nothing in this class sets it back to false.
        /// </summary>
        private bool mIsAbort = false;                     // 传输是否终止
        private HashSet<TransferFileModel> mClaimedFiles = new HashSet<TransferFileModel>(); // 已被线程领取的文件

        internal TransferFileModelList LstTransFiles
        {
            get { return mLstTransFiles; }
        }
        // 外部传输高层实例用到的事件
        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnTransFileFinished, OnTransFileFailed;
        internal bool IsAbort
        {
            set { mIsAbort = value; }
        }

        #region Constructor and Initializer
        public TransFileList()
        {
            Init();
        }

        public TransFileList(int threadCount)
        {
            mMaxThreadCount = threadCount;

            Init();
        }

        private void Init()
        {
            mWorkThreads = new List<Thread>();
        }
        #endregion
        
        #region Methods invoked by upper class

        // 上面传过来的等待中的文件，加入列表并启动传输线程
        internal void StartTrans(TransferFileModel transFile)
        {
            // Only a file in the WAIT state is added and given a thread. In any other state the
            // method goes straight to the join loop.
            if (transFile.State == TransferState.WAIT)
            {
                // The thread is not handed this file. ThreadFunc takes the first WAIT or RESUME
                // file in the list, which may be an earlier file that is still waiting.
                var transThread = new Thread(ThreadFunc);
                mWorkThreads.Add(transThread);
                lock (objLock)
                {
                    // The file is added before Start so that the new thread can find it when it
                    // searches the list.
                    mLstTransFiles.ListItem.Add(transFile);
                }
                transThread.Start();
            }

            // 先等待线程退出
            for (int i = 0; i < mWorkThreads.Count; ++i)
            {
                // Each Join blocks the caller until that thread ends. How long a thread runs
                // depends on whether the helper's Trans or AsyncTrans returns before the transfer
                // is complete.
                mWorkThreads[i].Join();
            }
        }

        internal void SuspendTrans()
        {
            // 所有传输中的文件都暂停
            lock (objLock)
            {
                // OPENING files count as active, so they are paused as well.
                var query = mLstTransFiles.ListItem.Where(model => model.State == TransferState.TRANSING || model.State == TransferState.OPENING);
                foreach (var transFileModel in query)
                {
                    // A new helper is built from the model here instead of reusing the one
                    // ThreadFunc created for it.
                    TransHelperFactory.CreateTransHelper(transFileModel).SuspendTrans();
                    // 传输列表状态变为暂停
                    transFileModel.State = TransferState.PAUSE;
                    mClaimedFiles.Remove(transFileModel);
                }
            }
        }

        internal void ResumeTrans()
        {
            lock (objLock)
            {
                // This method leaves the state at PAUSE. A thread started here finds a file only
                // if one is in WAIT or RESUME when it searches; otherwise it returns at once.
                var query = mLstTransFiles.ListItem.Where(model => model.State == TransferState.PAUSE);
                foreach (var transFileModel in query)
                {
                    var transthread = new Thread(ThreadFunc);
                    mWorkThreads.Add(transthread);
                    TransHelperFactory.CreateTransHelper(transFileModel).ResumeTrans();
                    // The helper's ResumeTrans runs before the thread starts and searches the
                    // list.
                    transthread.Start();
                }
            }

            // 先等待线程退出
            for (int i = 0; i < mWorkThreads.Count; ++i)
            {
                mWorkThreads[i].Join();
            }
        }

        internal void AbortTrans()
        {
            // 所有传输中及暂停的文件都终止
            lock (objLock)
            {
                // PAUSE is included so that paused files are stopped too, not only running ones.
                var query = mLstTransFiles.ListItem.Where(model => model.State == TransferState.PAUSE || model.State == TransferState.TRANSING || model.State == TransferState.OPENING);
                foreach (var transFileModel in query)
                {
                    TransHelperFactory.CreateTransHelper(transFileModel).AbortTrans();
                    // 传输列表状态变为终止
                    transFileModel.State = TransferState.ABORT;
                }

                // The list is cleared after the states are set, so anyone still holding a model
                // sees ABORT. Later calls to SuspendTrans or ResumeTrans then find nothing to act
                // on.
                mLstTransFiles.ListItem.Clear();
                mClaimedFiles.Clear();
            }

            // 停止接收事件
            mIsAbort = true;
        }
        #endregion
        
        private void ThreadFunc()
        {
            TransferFileModel transFile = null;
            lock (objLock)
            {
                // The file is chosen by state, skipping files another thread has already taken.
                transFile = mLstTransFiles.ListItem.FirstOrDefault(model => (model.State == TransferState.WAIT || model.State == TransferState.RESUME) && !mClaimedFiles.Contains(model));
                if (transFile != null)
                {
                    mClaimedFiles.Add(transFile);
                }
            }

            if (transFile == null)
            {
                // Happens when no file is WAIT or RESUME, for example when resumed files are still
                // PAUSE.
                return;
            }

            // 执行传输文件
            mTransHelper = TransHelperFactory.CreateTransHelper(transFile);
            mTransHelper.OnTransFileFinished = (transSender, fileModel) => {
                // The flag is checked when the callback fires, so an abort that happens
                // mid-transfer still suppresses the log record and the event.
                if (mIsAbort)
                {
                    return;
                }
                LogTransInfo(fileModel);                    // 记录传输信息日志
                if (OnTransFileFinished != null)
                {
                    OnTransFileFinished(this, fileModel);
                }
            };
            mTransHelper.OnTransFileFailed = (transSender, fileModel) => {
                if (mIsAbort)
                {
                    return;
                }
                LogTransInfo(fileModel);                    // 记录传输信息日志
                if (OnTransFileFailed != null)
                {
                    OnTransFileFailed(this, fileModel);
                }
            };

            // The comparison is exact and case-sensitive. Any other value, including null, takes
            // the AsyncTrans path.
            if (transFile.TransProtocol == "ftp")
            {
                mTransHelper.Trans();
            }
            else
            {
                mTransHelper.AsyncTrans();
            }
        }

        private void LogTransInfo(TransferFileModel transFile)
        {
            // May be null. The user ID then becomes 0 and the real name an empty string.
            var userInfoModel = mTransHelper.UserInfoModel;
            var dataTransLogView = new DataTransLogView();
            dataTransLogView.Remote_Device = transFile.SourceInfo;
            dataTransLogView.Local_Device = transFile.DestinationInfo;
            dataTransLogView.Trans_File_Name = transFile.Name;
            dataTransLogView.Trans_File_Size = transFile.Size;
            dataTransLogView.Time = GeneralFuncHelper.GetCurrentServerTime();
            // The tenant ID is 0 when no current tenant info is set.
            dataTransLogView.TenantID = SelvaRaCommonHelper.CurrentTenentInfo == null ? 0 : SelvaRaCommonHelper.CurrentTenentInfo.ID;
            dataTransLogView.Sys_User_ID = userInfoModel == null ? 0 : userInfoModel.ID;
            dataTransLogView.SysUserRealName = userInfoModel == null ? "" : userInfoModel.RealName;
            // Any state other than FAILED counts as success, including ABORT.
            if (transFile.State == TransferState.FAILED)
            {
                dataTransLogView.IsSucces = false;
            }
            else
            {
                dataTransLogView.IsSucces = true;
            }
            
            if (transFile.TransType == TransferType.UPLOAD)
            {
                // UPLOAD maps to 0. Every other transfer type maps to 1 and uses the download
                // speed.
                dataTransLogView.Trans_Method = 0;
                dataTransLogView.Speed = SELMELIO.SelvaRa.Common.TransFileCommonHelper.GetUploadTransSpeed(transFile);
            }
            else
            {
                dataTransLogView.Trans_Method = 1;
                dataTransLogView.Speed = SELMELIO.SelvaRa.Common.TransFileCommonHelper.GetDownloadTransSpeed(transFile);
            }
            // Only these two exact direction strings select the PC-and-mobile type.
            if (transFile.TransOtp == "PC to Mobile" || transFile.TransOtp == "Mobile to PC")
            {
                dataTransLogView.Trans_Type = (int)ENUM_TRANSMIT_TYPE.LantevanLinkMove;
            }
            else
            {
                dataTransLogView.Trans_Type = (int)ENUM_TRANSMIT_TYPE.NormalMove;
            }

            // TransferMode 2 overrides the type chosen above, whatever the direction. For example,
            // "PC to Mobile" with mode 2 ends up as LantevanLinkMove_CrossNetSeg.
            if (transFile.TransferMode == 2)
            {
                dataTransLogView.Trans_Type = (int)ENUM_TRANSMIT_TYPE.LantevanLinkMove_CrossNetSeg;
            }
            if (dataTransLogView.IsSucces==false )
            {
                // erroInfo is copied only on failure. Successful records always get an empty
                // reason.
                dataTransLogView.FaildReason = transFile.erroInfo;
            }
            else
            {
                dataTransLogView.FaildReason = "";
            }
            dataTransLogView.Class_D_Rate = GeneralFuncHelper.GetClassDTransferRate(transFile);
        }
    }
}
