/*
 * Downloads one textbook-like item for one user and keeps its local database rows, progress and
 * state in step. The constructor takes the transfer model and chapter tree. Work then prepares
 * picture-book resource lists, wires two BackgroundWorker instances (cover and common files),
 * starts them, and walks the checked chapters to register each resource for download. Progress
 * lives in the transfer model as a 0–100 value in which chapter or common-file progress weighs 5%
 * and resources weigh 95%, and a timer reports it through callbacks. Pause, resume, cancel and the
 * completion check in DeleteTBDownloadResFiles all turn on the shared mIsCancel flag, the two
 * success flags and TransferState, and completion then starts the next queued book.
 */
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Exceptions;
using SELMELIO.HttpProxy;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Logic;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows.MessageBoxEx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using lanvoto.models;
using lanvoto.transfer;
using lanvoto.utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VoiceApp7.SDK;
using VoiceApp7.SDK.Constant;
using VoiceApp7.SDK.Model;
using TransferState = SELMELIO.Models.TransferState;
using ResourcesModel = SELMELIO.Models.ResourcesModel;

namespace SELMELIO.SelvaRa.Transfer
{
    /// <summary>
    /// 教材资源下载操作封装类。
    /// </summary>
    internal class TBDownloadOperate
    {
        /// <summary>
        /// Holds the joined dotted path "SELMELIO.SelvaRa.Transfer.TBDownloadOperate".
        /// </summary>
        private static readonly object mClassPath = string.Join(".", new string[] { "SELMELIO", "SelvaRa", "Transfer", "TBDownloadOperate" });
        #region internal data member

        /// <summary>
        /// 获取当前整本下载信息的进度值。
        /// </summary>
        internal int TransProgress
        {
            get
            {
                return this.mTransProgress;
            }
        }

        /// <summary>
        /// 获取当前整本下载信息的下载状态。
        /// </summary>
        internal TransferState TransState
        {
            get
            {
                return this.mTransState;
            }
        }

        private int mTransProgress = 0;
        /// <summary>
        /// Starts as Finish, so a new instance reports finished until Work sets Transfers. Abort
        /// and SuspendDownloadTb set Paused, and DeleteTBDownloadResFiles sets Finish when the book
        /// completes.
        /// </summary>
        private TransferState mTransState = TransferState.Finish;
        /// <summary>
        /// Set true by CancelDownloadTextBookByTBId, or after the cover worker has used up its
        /// retries. Each download loop checks it and stops early, and DeleteTBDownloadResFiles
        /// returns early while it is set.
        /// </summary>
        private bool mIsCancel = false;

        private TbFileOperate mTBFileOper = new TbFileOperate();
        private TransFileOperate mTransFileOper = new TransFileOperate();

        private TbDAO mTbDAOper = new TbDAO();
        private ResourceDAO mResDAOper = new ResourceDAO();
        private TransferTextbookDAO mTransTbDAOper = new TransferTextbookDAO();
        private ChaptersDAO mTransChaptersDAOper = new ChaptersDAO();
        private UserResDAO mUserResDAOper = new UserResDAO();

        /// <summary>
        /// Holds the same value as mTransTB.TransferID after construction; SaveResourcesInfo
        /// overwrites it with the id it is given.
        /// </summary>
        private string mTextBookID = null;
        private TransferTextbookModel mTransTB = null;
        private IEnumerable<ChaptersModel> mBookChapters;
        /// <summary>
        /// Handed to TransFileCommonHelper, and checked for Mathdiagramtools entries when deciding
        /// whether the GGB component is needed.
        /// </summary>
        private List<ResourcesModel> mLstResMdl = new List<ResourcesModel>();

        private TransferRecordsDAO mTansBookRecordsOper = new TransferRecordsDAO();

        private SchoolbookInfoMgr mTBInfoMgr = SchoolbookInfoMgr.GetInstance();
        #endregion

        /// <summary>
        /// Static, so it serialises the DownloadType changes in StartDownLoadTextBookThumb across
        /// every instance of this class; the common-file path uses the separate mCommonFileLock.
        /// </summary>
        private static readonly object objLock = new object();

        /// <summary>
        /// Both workers are created by InitDownloadWorker and get their DoWork handlers in
        /// StartDownLoadTextBookThumb and StartDownloadResCommonsFiles. Work starts them, and the
        /// suspend and delete paths call CancelAsync on them.
        /// </summary>
        private BackgroundWorker mDownloadThumbWorker = null;
        private BackgroundWorker mDownloadCommonFileWorker = null;

        /// <summary>
        /// Set by the worker handlers once their part finishes with no pending cancellation.
        /// GetDownloadFinish, CheckTBIsSuccess and UpdateDownloadedProcess need both flags set
        /// before they judge the book complete.
        /// </summary>
        private bool mDownloadThumbSuccessFlg = false;
        private bool mDownloadCommonFileSuccessFlg = false;

        /// <summary>
        /// A one-second timer is created on each common-file start. Its tick compares finished
        /// bytes against mBeforFinishSize, where a value of zero means no sample has been taken
        /// yet.
        /// </summary>
        private LantevanTimer mSpeedTimer = null;
        private long mBeforFinishSize;
        private static readonly object mCommonFileLock = new object();

        /// <summary>
        /// 获取或设置当前公共文件的下载类型。
        /// </summary>
        internal int DownloadType { get; set; }

        /// <summary>
        /// 获取是否已取消教材下载。
        /// </summary>
        internal bool IsCancel
        {
            get { return this.mIsCancel; }
        }

        /// <summary>
        /// 获取或设置教材数据文件路径。
        /// </summary>
        internal string TbZipPath { get; set; }

        /// <summary>
        /// 获取或设置教材封面文件路径。
        /// </summary>
        internal string TbThumbPathName { get; set; }

        /// <summary>
        /// 获取或设置开关值，是否更新封面。
        /// </summary>
        internal bool IsUpdate { get; set; }

        /// <summary>
        /// 获取或设置回调函数，刷新教材缩略图。
        /// </summary>
        internal RefreshThumb RefreshThumbCallBack { get; set; }

        /// <summary>
        /// 获取或设置回调函数，下载成功后会议资料超10次，本地中不能删除教材。
        /// </summary>
        internal RemoveTBFromMyTextBook RemoveTBFromMyTextBookCallBack { get; set; }

        /// <summary>
        /// 获取或设置回调函数，通知教材下载次数统计。
        /// </summary>
        internal NotifyDownloadCount NotifyDownloadCountCallBack { get; set; }

        /// <summary>
        /// 获取或设置回调函数，通知下载提示信息。
        /// </summary>
        internal NotifyDownloadMessage NotificationMessageCallBack { get; set; }

        /// <summary>
        /// 获取或设置回调函数，通过该方法通知教材下载进度改变。
        /// </summary>
        internal NotifyDownloadProgress NotificationDownloadProgressCallBack { get; set; }

        /// <summary>
        /// 获取或设置回调函数，通知教材下载失败后是否重试。
        /// </summary>
        internal QuestionRetryDownloadFail QuestionRetryDownloadFailCallBack { get; set; }

        /// <summary>
        /// 获取或设置回调函数，通知教材资源下载失败后是否重试。
        /// </summary>
        internal QuestionRetryResourceDownloadFail QuestionRetryResourceDownloadFailCallBack { get; set; }

        /// <summary>
        /// Forwards a message to NotificationMessageCallBack when one is set, using Error as the
        /// default level; with no callback the message is dropped.
        /// </summary>
        private void NotifyDownloadMessageFun(string tbid, string msg,
            DownloadMsgEnum downloadMsgEnum = DownloadMsgEnum.Error)
        {
            if (this.NotificationMessageCallBack != null)
            {
                this.NotificationMessageCallBack(tbid, msg, downloadMsgEnum);
            }
        }

        /// <summary>
        /// 构造函数，初始化教材下载封装类的实例对象。
        /// </summary>
        /// <param name="tranTb">传输类型为教材的教材信息实体类。</param>
        /// <param name="chaptersTree">目录树信息。</param>
        internal TBDownloadOperate(TransferTextbookModel tranTb, IEnumerable<ChaptersModel> chaptersTree)
        {
            // Preconditions are a model with a TransferID and a non-null chapter tree. If either
            // is missing, construction fails with SelvaRaException before any state is stored.
            if (tranTb == null || tranTb.TransferID == null)
            {
                throw new SelvaRaException("TBDownloadOperate::TBDownloadOperate()::最初始下载任务信息集object无效！");
            }

            if (chaptersTree == null)
            {
                throw new SelvaRaException("TBDownloadOperate::TBDownloadOperate()::目录树信息集object无效！");
            }

            this.mTransTB = tranTb;
            this.mBookChapters = chaptersTree;
            this.mTextBookID = tranTb.TransferID;

            // Stores a serialized snapshot of the model in its own TransferContent, taken before
            // the Md5 update. The text includes whatever TransferContent held before this
            // assignment.
            tranTb.TransferContent = JsonConvert.SerializeObject(tranTb);

            this.mTbDAOper.UpdateTextBookMd5(this.mTextBookID);
        }

        /// <summary>
        /// 初始化教材封面和公共文件的后台处理线程。
        /// </summary>
        private void InitDownloadWorker()
        {
            this.mDownloadThumbWorker = new BackgroundWorker();
            this.mDownloadCommonFileWorker = new BackgroundWorker();
        }

        /// <summary>
        /// 启动教材或绘本资源下载作业。
        /// </summary>
        internal void Work()
        {
            //设置Book状态
            this.mTransState = TransferState.Transfers;

            // The workers must exist before StartDownLoadTextBookThumb and
            // StartDownloadResCommonsFiles set options and attach handlers on them further down.
            this.InitDownloadWorker();

            bool repeatStartDownCommonFlg;
            string backResLstStr;

            //如果是绘本
            if (this.mTransTB.ResourceType == ResourceType.Picbook)
            {
                //判断上次下载是否是从index文件下载的普通教材
                repeatStartDownCommonFlg = this.mUserResDAOper.ExistsResByTbId(this.mTransTB.UserID, this.mTransTB.TransferID);
                //如果不是，进行backup这次从全量json里面拿的资源信息
                if (!repeatStartDownCommonFlg)
                {
                    // Blocks on the async fetch through Result. On a first picture-book download,
                    // the resources read from the full chapter JSON are saved as both the resource
                    // list and the download list, and the resource version is recorded, but only
                    // when the list is not empty.
                    var downReslst = this.GetUpdateResData(this.mTransTB.TransferID,
                        string.Empty,
                        this.mTransTB.TextbookVersion,
                        this.mTransTB.TextbookResVersion).Result;

                    if (downReslst != null && downReslst.Count > 0)
                    {
                        backResLstStr = JsonConvert.SerializeObject(downReslst);
                        this.mUserResDAOper.SaveResData(this.mTransTB.UserID, this.mTransTB.TransferID, backResLstStr, string.Empty);
                        this.mUserResDAOper.SaveResDownData(this.mTransTB.UserID, this.mTransTB.TransferID, backResLstStr, string.Empty);
                        this.mTransTbDAOper.UpdateTranTextBookResVersion(this.mTransTB.UserID, this.mTransTB.TransferID, this.mTransTB.TextbookResVersion);
                    }
                }
                //如果该绘本是下载后更新
                else if (this.mTransTB.TextbookDisplayVersion > 0 || this.mTransTB.TextbookVersion > 0)
                {
                    //则进入这个判断：从错误信息表拿出更新的资源信息

                    //取出更新列表
                    var newResList = this.GetUpdateResData(
                        this.mTransTB.TransferID,
                        string.Empty,
                        this.mTransTB.TransferVersion,
                        this.mTransTB.VersionResources).Result;

                    //从backup表取上次的资源信息列表
                    var allBackResList = this.BackupUpdateResData();
                    // Merge path for an update. Entries in newResList replace backup entries with
                    // the same ResourceId, compared as strings, and new ids are appended. Example:
                    // backup {A1,B1} and new {B2,C2} give {A1,B2,C2}. With an empty backup the new
                    // list is saved as is, even when empty; a null new list saves nothing.
                    bool isRepeatDown = allBackResList.Count > 0;

                    //如果backup里有数据
                    if (isRepeatDown)
                    {
                        //如果有更新列表，把该资源信息替换掉原来的资源信息
                        if (newResList != null && newResList.Count > 0)
                        {
                            //把这次的跟上次的合成一个新的列表
                            newResList.ForEach(res =>
                            {
                                int index = allBackResList.FindIndex(item => (item.ResourceId.ToString() == res.ResourceId.ToString()));
                                if (index >= 0)
                                {
                                    allBackResList[index] = res;
                                }
                                else
                                {
                                    allBackResList.Add(res);
                                }
                            });
                            backResLstStr = JsonConvert.SerializeObject(allBackResList);
                            this.mUserResDAOper.SaveResData(this.mTransTB.UserID, this.mTransTB.TransferID, backResLstStr, string.Empty);
                            this.mUserResDAOper.SaveResDownData(this.mTransTB.UserID, this.mTransTB.TransferID, backResLstStr, string.Empty);
                        }
                    }
                    //如果backup里没有数据
                    else
                    {
                        if (newResList != null)
                        {
                            backResLstStr = JsonConvert.SerializeObject(newResList);
                            this.mUserResDAOper.SaveResData(this.mTransTB.UserID, this.mTransTB.TransferID, backResLstStr, string.Empty);
                            this.mUserResDAOper.SaveResDownData(this.mTransTB.UserID, this.mTransTB.TransferID, backResLstStr, string.Empty);
                        }
                    }
                    // The resource version is recorded after either merge path, whether or not
                    // anything was saved.
                    this.mTransTbDAOper.UpdateTranTextBookResVersion(this.mTransTB.UserID, this.mTransTB.TransferID, this.mTransTB.TextbookResVersion);
                }
            }

            // The cover worker gets its handler only for a fresh download. During an update it is
            // still started below with no handler attached, so mDownloadThumbSuccessFlg stays
            // false for that run.
            if (!this.mTransTB.IsUpdate)
            {
                this.StartDownLoadTextBookThumb(this.mTransTB.TransferID);
            }

            // Work starts common files only for Lantevan and Song books being updated, and for
            // Mooc books with no cached resource rows. Other types get no common-file start from
            // Work.
            if (this.mTransTB.ResourceType == ResourceType.Lantevan || this.mTransTB.ResourceType == ResourceType.Song)
            {
                if (this.mTransTB.IsUpdate)
                {
                    this.StartDownloadResCommonsFiles();
                }
            }
            else if (this.mTransTB.ResourceType == ResourceType.Mooc)
            {
                //判断上次下载是否是从index文件下载的普通教材（mooc）
                var repeatStartDownCommonFlgMooc = this.mUserResDAOper.ExistsResByTbId(this.mTransTB.UserID, this.mTransTB.TransferID);
                //如果不是，进行backup这次从全量json里面拿的资源信息
                if (!repeatStartDownCommonFlgMooc)
                {
                    this.StartDownloadResCommonsFiles();
                }
            }

            // The IsBusy guard avoids a second RunWorkerAsync, which BackgroundWorker rejects with
            // InvalidOperationException while it is running.
            if (!this.mDownloadThumbWorker.IsBusy)
            {
                this.mDownloadThumbWorker.RunWorkerAsync();
            }

            if (!this.mDownloadCommonFileWorker.IsBusy)
            {
                this.mDownloadCommonFileWorker.RunWorkerAsync();
            }

            // Runs on the calling thread after both workers are started, so chapter registration
            // overlaps the cover and common-file work.
            this.StartDownloadResources();
        }
        private CancellationTokenSource cts;

        /// <summary>
        /// ctDownloadApps gates the picture-book cleanup loop in StartDownloadResources. The loop
        /// starts only when this token can be canceled and ends once cancellation is requested;
        /// downloadApps holds that task.
        /// </summary>
        private CancellationToken ctDownloadApps;
        private Task downloadApps;

        /// <summary>
        /// 开启教材资源下载作业。
        /// </summary>
        private void StartDownloadResources()
        {
            // Both maps are passed by ref through every chapter, so duplicates are caught across
            // the whole tree: one records page numbers already updated, the other Dir paths
            // already seen.
            IDictionary<int, int> dicPageInDownloadProc = new Dictionary<int, int>();
            Dictionary<string, object> dicPathForDownload = new Dictionary<string, object>();

            if (this.mBookChapters == null)
            {
                this.ExceptionHandleFun(new SelvaRaException("TBDownloadOperate.StartDownloadResources()::章节列表数据不能为空！"));
                return;
            }

            // A picture book with no positive TransferVersion registers nothing. Progress is
            // refreshed and its cached user resource rows are removed before returning.
            if (this.mTransTB.ResourceType == ResourceType.Picbook)
            {
                if (this.mTransTB.TransferVersion <= 0)
                {
                    this.UpdateDownloadedProcess();
                    this.mUserResDAOper.DeleteUserResDataByTbId(this.mTransTB.UserID, this.mTransTB.TransferID, false);
                    return;
                }
            }

            // 下载教材资源文件。
            this.DownLoadCheckedChaptersFiles(this.mBookChapters,
                ref dicPageInDownloadProc, ref dicPathForDownload);

            //老播音版本不具备含有播音应用的绘本，通过这种方法更新包含播音应用的绘本
            if (this.mTransTB.ResourceType == ResourceType.Picbook)
            {
                // Background loop for picture books. Every 100 ms it asks the resource DAO to
                // delete unneeded files. When a fresh download has finished and the download queue
                // is empty, each pass waits an extra 5 s, because the queue is emptied elsewhere.
                // It exits only when the token reports cancellation, which is checked after each
                // pass.
                if (this.ctDownloadApps.CanBeCanceled)
                {
                    this.downloadApps = Task.Factory.StartNew(() =>
                    {
                        while (true)
                        {
                            var blank = false;
                            if (this.mTBFileOper != null)
                            {
                                var queue = this.mTBFileOper.GetTbDownloadQueue(this.mTransTB.TransferID);
                                if (queue == null || queue.Count == 0)
                                {
                                    blank = true;
                                }
                            }
                            if (this.mTransTB.IsUpdate == false && this.mTransTB.TransferVersion != 0
                                //停止条件：下载完成并且下载队列中清空，这里由于下载队列的清空不在这里控制，因此做个延迟等待
                                && blank && this.mTransState == TransferState.Finish)
                            {
                                Thread.Sleep(5000);
                            }
                            this.mResDAOper.DeleteResFilesUnNecessary(this.mTextBookID);
                            Thread.Sleep(100);
                            if (this.ctDownloadApps.IsCancellationRequested)
                            {
                                break;
                            }
                        }
                    }, this.ctDownloadApps);
                }
            }

            // Chapter states are saved after registration, so they include the states set while
            // walking the tree.
            this.mTransChaptersDAOper.SaveTextbookChapterState(this.mBookChapters);
        }

        /// <summary>
        /// 取消教材下载作业。
        /// </summary>
        public void Abort()
        {
            // 操作完成后重名下载目录和更新目录树信息。
            try
            {
                // CancelDownloadTextBook only logs when mIsCancel is already set and never sets
                // it. CancelDownloadTextBookByTBId is the member that sets the flag the loops
                // check. A SelvaRaException raised here is handled locally, and the state still
                // becomes Paused.
                this.CancelDownloadTextBook();
            }
            catch (SelvaRaException selvaRaEx)
            {
                selvaRaEx.ExceptionHandleMethod();
            }

            this.mTransState = TransferState.Paused;
        }

        /// <summary>
        /// 取消下载教材整本文件；event canceled function.
        /// </summary>
        private void CancelDownloadTextBook()
        {
            if (this.mIsCancel)
            {
                JConsole.WriteLine("User cancel download textbook work by textbookID:{0}.", this.mTextBookID);
            }
        }

        /// <summary>
        /// 下载教材数据文件。
        /// </summary>
        /// <param name="tbId">String type  教材唯一标识ID。</param>
        internal void DownLoadTextBookZip(string tbId)
        {
            // check param instance.
            if (string.IsNullOrEmpty(tbId))
            {
                // Only validates the id and clears TbZipPath and TbThumbPathName; those two
                // properties are later passed to the common-file and VoiceApp7 downloads.
                throw new SelvaRaException("TBDownloadOperate::DownLoadTextBookZip()::tbId参数为空！");
            }
            this.TbZipPath = null;
            this.TbThumbPathName = null;
        }

        /// <summary>
        /// 下载教材文件公共文件（目录索引或对照文件）
        /// </summary>
        private void StartDownloadResCommonsFiles()
        {
            // DownloadType works as a one-shot gate. Unknown or any other value becomes Zip and
            // the method goes on, while a value already at Zip returns at once, so a second call
            // on the same instance does nothing. Example: Work calls the cover start first, which
            // sets Thumb; this method then changes Thumb to Zip and continues.
            lock (mCommonFileLock)
            {
                switch ((TransferResDownloadType)this.DownloadType)
                {
                    case TransferResDownloadType.Unknown:
                        this.DownloadType = (int)TransferResDownloadType.Zip;
                        break;
                    case TransferResDownloadType.Zip:
                        return;
                    default:
                        this.DownloadType = (int)TransferResDownloadType.Zip;
                        break;
                }
            }

            int chapterCount;
            int totalPageCount;
            int totalSize;
            // For these series types the explanation count is folded into UnitSize and then
            // zeroed, and the total comes from AllResourceSize. Example: UnitSize 10 and
            // ExplanationSize 4 give chapterCount 4, totalPageCount 4, UnitSize 14 and
            // ExplanationSize 0. The DownloadType gate above keeps this fold from running twice.
            if (this.mTransTB.ResourceType == ResourceType.LantevanXilie || this.mTransTB.ResourceType == ResourceType.SzxwJskc
                || this.mTransTB.ResourceType == ResourceType.SzxwYdwj)
            {
                totalSize = (int)this.mTransTB.AllResourceSize;
                chapterCount = this.mTransTB.ExplanationSize;
                totalPageCount = this.mTransTB.ExplanationSize;
                this.mTransTB.UnitSize += this.mTransTB.ExplanationSize;
                this.mTransTB.ExplanationSize = 0;
            }
            else
            {
                totalSize = (int)this.mTransTB.UnitSize;
                chapterCount = this.mTransTB.LessonSize;
                totalPageCount = this.mTransTB.UnitSize;
            }

            // The handler is attached on each start. The Mooc branch below detaches it again, so
            // that worker's later run does no work.
            this.mDownloadCommonFileWorker.WorkerSupportsCancellation = true;
            this.mDownloadCommonFileWorker.WorkerReportsProgress = true;
            this.mDownloadCommonFileWorker.DoWork += this.MDownloadCommonFileWorker_DoWork;

            // Each call builds a fresh timer wired to SpeedTimerOnTick and passes it to
            // TransFileCommonHelper, together with the worker and the totals computed above.
            this.mSpeedTimer = new LantevanTimer();
            this.mSpeedTimer.Interval = TimeSpan.FromSeconds(1);
            this.mSpeedTimer.OnTick += this.SpeedTimerOnTick;

            TransFileCommonHelper trnasHelper = new TransFileCommonHelper
            (
                this.mTransTB.ResourceType.ToString(),
                this.mTransTB.TransferID,
                this.mTransTB.UserID,
                this.mLstResMdl,
                this.OnDownloadItemCompleted,
                this.mDownloadCommonFileWorker,
                this.mSpeedTimer,
                totalSize,
                totalPageCount,
                chapterCount
            );

            // For Mooc, the resources are fetched through MoocApiClient into lstFileModel, and
            // that list is then cached as the book's resource data.
            if (this.mTransTB.ResourceType == ResourceType.Mooc)
            {
                this.mDownloadCommonFileWorker.DoWork -= this.MDownloadCommonFileWorker_DoWork;

                var lstFileModel = new List<TransferFileModel>();
                MoocApiClient.DownloadMoocRes(this.mTransTB.TransferID, this.mTransTB.UserID, lstFileModel, trnasHelper);

                this.mUserResDAOper.SaveResData<TransferFileModel>(this.mTransTB.UserID, this.mTransTB.TransferID, lstFileModel, lstFileModel);
            }
            else if (this.mTransTB.ResourceType == ResourceType.LantevanVoiceApp7)
            {
                // VoiceApp7 books with an AllResourceSize of at least 5 * 1024 = 5120 take the
                // voice-resource path. Smaller ones only go through DownloadGGBTool.
                if (this.mTransTB.AllResourceSize >= (long)5 * 1024)
                {
                    this.DownloadVoiceApp7BookVoiceRes(trnasHelper);
                }
                else
                {
                    this.DownloadGGBTool(trnasHelper);
                }
            }
            else
            {
                // Other types run the index zip, then the GGB tool, then the character tool. After
                // an index or character-tool failure, tryTimes allows one retry of the whole
                // sequence, and a second failure returns. A GGB failure returns without retrying.
                // Cancellation is checked once, before the loop.
                bool tryTimes = false;
                bool downGGBFlag = false;
                if (this.mIsCancel)
                {
                    return;
                }

                while (true)
                {
                    //获取普通资源的依赖项
                    List<string> lstRelys = this.GetResRelyComponents();
                    if (lstRelys != null)
                    {
                        // The GGB tool is flagged only when the dependency list names GgbTool by
                        // its enum text.
                        if (lstRelys.Contains(ResourceType.GgbTool.ToString()))
                        {
                            downGGBFlag = true;
                        }
                    }

                    if (!DownLoadResCommonsFiles(lstRelys))
                    {
                        if (tryTimes)
                        {
                            return;
                        }
                        tryTimes = true;
                        continue;
                    }

                    if (!trnasHelper.DownloadGGBTool(this.mTransTB.TransferID, this.mTransTB.UserID, downGGBFlag))
                    {
                        return;
                    }

                    if (!trnasHelper.DownloadCharacterTool(this.mTransTB.TransferID, this.mTransTB.UserID))
                    {
                        if (tryTimes)
                        {
                            return;
                        }
                        tryTimes = true;
                        continue;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// 下载教材公共文件后台处理线程执行函数。
        /// </summary>
        /// <param name="sender">object type  消息发送方。</param>
        /// <param name="e">DoWorkEvnetArgs type  DoWorkEvnetArgs实例对象。</param>
        private void MDownloadCommonFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A cancelled book marks the worker run as cancelled. Otherwise, with no pending
            // cancel request, the common files count as done and the speed baseline is reset to
            // zero, so the next timer tick samples again.
            if (this.mIsCancel)
            {
                this.mDownloadCommonFileWorker.CancelAsync();
                e.Cancel = true;
                return;
            }

            //下载默认完成。
            if (!this.mDownloadCommonFileWorker.CancellationPending)
            {
                this.mDownloadCommonFileSuccessFlg = true;
                e.Cancel = false;

                this.mBeforFinishSize = 0;
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 创建下载资源所依赖的组件
        /// </summary>
        /// <returns></returns>
        private List<String> GetResRelyComponents()
        {
            // The dependency list comes from the RelyComponents of the first cached index model;
            // later models are ignored. When none are cached, a resource list containing
            // Mathdiagramtools yields a single Ggb entry, which is cached for the next call.
            // Otherwise null is returned and nothing is stored.
            List<string> lstRelys = null;

            //从缓存表获取索引文件信息
            string filesInfo = this.mUserResDAOper.ExistsResZipByTbId(this.mTransTB.UserID, this.mTransTB.TransferID);

            if (!string.IsNullOrWhiteSpace(filesInfo))
            {
                //如果存在则反序列化依赖组件列表
                var models = JsonConvert.DeserializeObject<List<TransferFileModel>>(filesInfo);
                if (models != null && models.Count > 0)
                {
                    if (models[0].RelyComponents != null && models[0].RelyComponents.Count > 0)
                    {
                        lstRelys = models[0].RelyComponents.ToList();
                    }
                }
            }

            //如果依赖组件列表为空
            if (lstRelys == null || lstRelys.Count == 0)
            {
                //当这些资源为mathdiagramtools时，加入Ggb组件
                if (this.mLstResMdl != null)
                {
                    if (this.mLstResMdl.Any(p => p.ResourceType == ResourceType.Mathdiagramtools))
                    {
                        lstRelys = new List<string>() { ResourceType.Ggb.ToString() };
                    }
                }

                //如果有特殊组件，则存储资源依赖组件信息
                if (lstRelys != null)
                {
                    var resFileModel = new TransferFileModel() { RelyComponents = new LimitedQueue<string>(lstRelys) };
                    var lstFileModel = new List<TransferFileModel>() { resFileModel };
                    this.mUserResDAOper.SaveResData(this.mTransTB.UserID, this.mTransTB.TransferID, JsonConvert.SerializeObject(lstFileModel), this.mLstResMdl);
                }
            }

            return lstRelys;
        }

        /// <summary>
        /// 下载资源所依赖的组件文件
        /// </summary>
        /// <param name="lstRelys"></param>
        /// <returns></returns>
        private bool DownLoadResCommonsFiles(List<string> lstRelys)
        {
            //只下载IsRoot标示为false的文件（即依赖文件），必须第一个下载
            TransferFileModel transferModel = new TransferFileModel()
            {
                IsRoot = false,
                ResourceType = this.mTransTB.ResourceType,
                ResourceId = this.mTransTB.TransferID,
                ResFileType = TransferResFileType.IndexResources,
                IDLocal = this.mTransTB.TransferID + @"\" + TransferResFileType.IndexResources.ToString().ToLower() + ".zip",
                IdRemote = this.mTransTB.TransferID + @"/" + TransferResFileType.IndexResources.ToString().ToLower() + ".zip"
            };

            // 先下载教材的目录索引文件。
            int indexZipFileSize = 0;
            // Index zip paths are built from the lower-cased enum name: local
            // "<id>\indexresources.zip" and remote "<id>/indexresources.zip". The success flag
            // from DownLoadTextBookCommonFile is returned unchanged.
            bool bDownLoadFlag = this.mTBFileOper.DownLoadTextBookCommonFile(
                this.mTransTB.TransferID,
                this.mTransTB.UserID,
                transferModel,
                null,
                this.TbZipPath,
                this.TbThumbPathName,
                ref indexZipFileSize,
                (sender, e) =>
                {
                    if (!this.mDownloadCommonFileWorker.CancellationPending)
                    {
                        if (lstRelys != null)
                        {
                            // Only when dependencies were found and the book is Xilie or
                            // LantevanXilie does each progress report add its AllByteSize to
                            // AllResourceSize. The total therefore grows with every callback that
                            // carries a size.
                            if (this.mTransTB.ResourceType == ResourceType.Xilie || this.mTransTB.ResourceType == ResourceType.LantevanXilie)
                            {
                                if (e.AllByteSize != null)
                                {
                                    this.mTransTB.AllResourceSize += (long)e.AllByteSize;
                                }
                            }
                        }

                        int iPercentage = 0;

                        // Progress takes 5% from chapter progress and 95% from ResourceRatio.
                        // Example: ProcessCompleted 20, UnitSize 40 and ResourceRatio 60 give
                        // 20*5/40 = 2.5 plus 60*0.95 = 57, so 59.5, stored as 59. In the series
                        // branch ResourceRatio is truncated to int before scaling, and nothing is
                        // computed while AllResourceSize is zero, which leaves 0.
                        if (
                            this.mTransTB.ResourceType == ResourceType.Xilie ||
                            this.mTransTB.ResourceType == ResourceType.LantevanXilie ||
                            this.mTransTB.ResourceType == ResourceType.SzxwJskc ||
                            this.mTransTB.ResourceType == ResourceType.SzxwYdwj
                        )
                        {
                            if (this.mTransTB.AllResourceSize != 0)
                            {
                                //总进度=资源进度*0.95+目录进度*0.05
                                double chapterCompleted = e.ProcessCompleted * (double)5 / this.mTransTB.UnitSize;
                                double resourceCompleted = (int)this.mTransTB.ResourceRatio * 0.95;
                                double AllCompleted = chapterCompleted + resourceCompleted;
                                iPercentage = (int)(Math.Round(AllCompleted, 2));
                            }
                        }
                        else
                        {
                            //总进度=资源进度*0.95+目录进度*0.05
                            int allFinishResSize = (int)(e.ProcessCompleted * (double)5 / this.mTransTB.UnitSize + this.mTransTB.ResourceRatio * 0.95);

                            iPercentage = (int)Math.Round((double)allFinishResSize, 2);
                        }

                        //更新进度
                        this.mTransTB.TransProgress = iPercentage;
                        this.mDownloadCommonFileWorker.ReportProgress(iPercentage);

                        // The byte count is cast to int and stored per book, so the cached row
                        // tracks how much of the common file has been downloaded so far.
                        this.mUserResDAOper.UpdateUserResCommonFileSizeByTbId(this.mTransTB.UserID, this.mTransTB.TransferID, (int)e.ByteCompleted);
                    }
                    else
                    {
                        // Setting e.Cancel inside the callback lets the file layer stop once the
                        // worker has a pending cancel.
                        e.Cancel = true;
                    }

                });

            return bDownLoadFlag;
        }

        private void DownloadVoiceApp7BookVoiceRes(TransFileCommonHelper trnasHelper)
        {
            // Makes two deep copies. tbAllResLst only feeds the null check; dealResLst is the one
            // rewritten and saved.
            List<SELMELIO.Models.ResourcesModel> tbAllResLst = JSONHelper.DeepCopy<List<SELMELIO.Models.ResourcesModel>>(this.mTransTB.ResourceList);
            List<SELMELIO.Models.ResourcesModel> dealResLst = JSONHelper.DeepCopy<List<SELMELIO.Models.ResourcesModel>>(tbAllResLst);
            if (tbAllResLst == null)
            {
                this.ExceptionHandleFun(new SelvaRaException("教材对象为空"));
                return;
            }

            int courseType = CourseType.HaveAnswers;

            // The Where predicate has a side effect. ToList forces it over every item, so each
            // Dialogue entry in dealResLst is rewritten to Pdf, and any such entry switches
            // courseType from HaveAnswers to NoAnswers.
            var cList = dealResLst.Where((res) =>
            {
                if (res.ResourceType == SELMELIO.Enums.ResourceType.Dialogue)
                {
                    res.ResourceType = SELMELIO.Enums.ResourceType.Pdf;
                    return true;
                }
                return false;
            }).ToList();
            if (cList.Count > 0)
            {
                courseType = CourseType.NoAnswers;
            }

            // The order is: content version and paths, cached resource list, GGB tool (always
            // requested here), book app, character tool. The helper calls' return values are not
            // used in this method.
            VAppApiClient.VoiceApiGetContentVersion(this.mTransTB.TransferID, this.mTBFileOper, this.TbZipPath, this.TbThumbPathName);
            this.mUserResDAOper.SaveResData(this.mTransTB.UserID, this.mTransTB.TransferID, JSONHelper.Serialize(dealResLst), dealResLst);
            trnasHelper.DownloadGGBTool(this.mTransTB.TransferID, this.mTransTB.UserID, true);
            VAppApiClient.VoiceApiGetBookApp(this.mTransTB.TransferID);
            trnasHelper.DownloadCharacterTool(this.mTransTB.TransferID, this.mTransTB.UserID);

            // A modal Yes/No box gates the analysis. On Yes, each item returned by DownloadApp for
            // the "<id>/<id>" path is written to the console.
            if (MessageBoxExResult.Yes == MessageBoxEx.Show("是否开始分析语音板块信息？", WindowUtil.GetActiveWindow(), MsgBoxDisplayButton.YesNo, null))
            {
                foreach (var s in VAppApiClient.DownloadApp(this.mTransTB.TransferID + "/" + this.mTransTB.TransferID, courseType))
                {
                    JConsole.WriteLine(s.context);
                }
            }
        }

        private void DownloadGGBTool(TransFileCommonHelper trnasHelper)
        {
            // Requests GGB only when a Mathdiagramtools resource is present, and returns without
            // setting the success flag if the helper fails. On success with no pending cancel, it
            // marks common files done, resets the speed baseline and reports one download to the
            // statistics endpoint.
            bool downGGBFlag = false;
            if (this.mLstResMdl != null)
            {
                if (this.mLstResMdl.Any(p => p.ResourceType == ResourceType.Mathdiagramtools))
                {
                    downGGBFlag = true;
                }
            }
            if (!trnasHelper.DownloadGGBTool(this.mTransTB.TransferID, this.mTransTB.UserID, downGGBFlag))
            {
                return;
            }
            //下载默认完成。
            if (!this.mDownloadCommonFileWorker.CancellationPending)
            {
                this.mDownloadCommonFileSuccessFlg = true;

                this.mBeforFinishSize = 0;
                // 统计下载数量
                RestHelper.StatisticsDownload(this.mTransTB.UserID, new JObject
                {
                    {
                        "textBookID",
                        this.mTransTB.TransferID
                    }
                });
            }
        }

        private void DownloadCharacterTool(TransFileCommonHelper trnasHelper)
        {
            // Same completion steps as DownloadGGBTool, but gated on the character-tool result.
            if (!trnasHelper.DownloadCharacterTool(this.mTransTB.TransferID, this.mTransTB.UserID))
            {
                return;
            }
            //下载默认完成。
            if (!this.mDownloadCommonFileWorker.CancellationPending)
            {
                this.mDownloadCommonFileSuccessFlg = true;

                this.mBeforFinishSize = 0;
                // 统计下载数量
                RestHelper.StatisticsDownload(this.mTransTB.UserID, new JObject
                {
                    {
                        "textBookID",
                        this.mTransTB.TransferID
                    }
                });
            }
        }

        /// <summary>
        /// 下载选中目录列表对应的资源文件。
        /// </summary>
        /// <param name="treeChapters">目录树数据对象。</param>
        /// <param name="dicPageInDownloadProc">下载队列防止重复的信息集。</param>
        /// <param name="dicPathDownload">当前下载目录信息。</param>
        private void DownLoadCheckedChaptersFiles(IEnumerable<ChaptersModel> treeChapters, ref IDictionary<int, int> dicPageInDownloadProc, ref Dictionary<string, object> dicPathDownload)
        {
            // Only chapters with IsChecked true are processed, in tree order. A SelvaRaException
            // from any chapter stops the loop and goes to ExceptionHandleFun. The null-tree
            // exception above is thrown outside the try, so it reaches the caller.
            if (treeChapters == null)
            {
                throw new SelvaRaException("TBDownloadOperate.DownLoadTextBookResFile()::treeChapters参数不能为空！");
            }

            try
            {
                // all checked chapter.
                var itemChapter = from node in treeChapters where node.IsChecked == true select node;

                // download file by item action.
                foreach (var item in itemChapter)
                {
                    this.DownLoadChapterFiles(item, item.Resources, ref dicPageInDownloadProc, ref dicPathDownload);
                }
                // Picture books without a positive version have their cached user resource rows
                // removed after registration.
                if (this.mTransTB.ResourceType == ResourceType.Picbook)
                {
                    if (this.mTransTB.TransferVersion <= 0)
                    {
                        this.mUserResDAOper.DeleteUserResDataByTbId(this.mTransTB.UserID, this.mTransTB.TransferID);
                    }
                }
            }
            catch (SelvaRaException selvaRaEx)
            {
                this.ExceptionHandleFun(selvaRaEx);
            }
        }

        /// <summary>
        /// 下载章节列表中的资源文件。
        /// </summary>
        /// <param name="chapterModel">目录树数据对象。</param>
        /// <param name="lstResources">章节的资源列表。</param>
        /// <param name="dicPageInDownloadProc">下载队列防止重复的信息集。</param>
        /// <param name="dicPathDownload">当前下载目录信息。</param>
        internal void DownLoadChapterFiles(ChaptersModel chapterModel, IEnumerable<ResourcesModel> lstResources,
            ref IDictionary<int, int> dicPageInDownloadProc, ref Dictionary<string, object> dicPathDownload)
        {
            // A null list returns before the page-state update at the end, so that chapter's page
            // is not marked.
            if (lstResources == null)
            {
                return;
            }

            ResourcesModel resMdl;

            if (!this.mIsCancel)
            {
                foreach (var t in lstResources)
                {
                    resMdl = t;

                    // NQResFile entries are skipped. Dir entries are recorded once per PathName
                    // and never downloaded. A cancel seen at a Dir entry ends the loop but still
                    // reaches the page update below.
                    if (resMdl.ResourceType == ResourceType.NQResFile)
                    {
                        continue;
                    }

                    if (resMdl.ResourceType == ResourceType.Dir)
                    {
                        if (!this.mIsCancel)
                        {
                            if (dicPathDownload.ContainsKey(resMdl.PathName))
                            {
                                continue;
                            }
                            dicPathDownload.Add(resMdl.PathName, null);
                        }
                        else
                        {
                            break;
                        }
                        continue;
                    }

                    // Resources already registered for this user and book are skipped, so running
                    // Work again only adds missing ones. For a new resource, a crashed partial
                    // file is removed first.
                    if (!mTransChaptersDAOper.CheckChapterResourceIsExsitsByTbid(this.mTransTB.UserID, this.mTransTB.TransferID, resMdl.ResourceId))
                    {
                        //检测是否存在损坏文件
                        this.mTransFileOper.DeleteCrashTransFile(this.mTransTB.UserID, resMdl.ResourcePath);
                        // Resources with ResType "nq" are fetched directly through
                        // DownloadNQResFile. They are saved with the ResType and ResPath it filled
                        // in, and skip the queued-download registration below.
                        if (resMdl.ResType == "nq")
                        {
                            this.DownloadNQResFile(resMdl, chapterModel);
                            this.mTransChaptersDAOper.SaveResource(JSONHelper.DeepCopy<ResourcesModel>(resMdl), this.mTransTB.UserID, chapterModel.ChapterID, this.mTransTB.TransferID);
                            continue;
                        }

                        // ResourceSize must be an integer string, otherwise int.Parse throws
                        // FormatException, which the SelvaRaException catch in
                        // DownLoadCheckedChaptersFiles does not handle.
                        var transFileModel = new TransferFileModel
                        {
                            IdRemote = resMdl.ResourcePath,
                            IDLocal = resMdl.ResourcePath,
                            ResourceId = resMdl.ResourceId,
                            ResourceSize = int.Parse(resMdl.ResourceSize)
                        };

                        // A cancel or a blank path returns from the whole method, not just this
                        // item, and skips the page-state update.
                        if (this.mIsCancel)
                        {
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(transFileModel.IDLocal))
                        {
                            return;
                        }

                        bool fileFlag;
                        // Once the common files are done, a resource whose file already exists at
                        // this path is marked Downloaded before it is saved.
                        if (this.mDownloadCommonFileSuccessFlg)
                        {
                            fileFlag = this.mUserResDAOper.ExistsFileByFilePathName(this.mTransTB.UserID, transFileModel.IDLocal);
                            if (fileFlag)
                            {
                                resMdl.State = ResourceState.Downloaded;//资源下载成功
                            }
                        }

                        // Registers the resource as a pending download with the book's metadata,
                        // then stores a deep copy of the resource under its chapter.
                        this.mUserResDAOper.InsertResAsDownFile(this.mTransTB.UserID,//教材标识
                            this.mTransTB.TransferID, this.mTransTB.TransferName, resMdl.ResourcePath, resMdl.ResourceType,
                            this.mTransTB.Subject, this.mTransTB.Stage, this.mTransTB.Grade, this.mTransTB.Version,
                            this.mTransTB.Term, this.mTransTB.ResourceType, resMdl.ResourceSize, resMdl.ResourceName, chapterModel.ChapterID,
                            resMdl.ResourceId);

                        this.mTransChaptersDAOper.SaveResource(JSONHelper.DeepCopy<ResourcesModel>(resMdl),
                            this.mTransTB.UserID, chapterModel.ChapterID, this.mTransTB.TransferID);
                    }
                }
            }

            //更新教材资源完整性
            if (!dicPageInDownloadProc.ContainsKey(chapterModel.PageNum) || dicPageInDownloadProc[chapterModel.PageNum] != 1)
            {
                // 更新检索到的章节的下载状态
                this.mTransChaptersDAOper.UpdateChapterTransferStateResByPageNum(this.mTransTB.UserID, this.mTextBookID, chapterModel.PageNum);
                // A value of 1 marks a page as updated. Example: two chapters both on page 5
                // trigger one UpdateChapterTransferStateResByPageNum call; the second finds 1 and
                // skips it.
                dicPageInDownloadProc[chapterModel.PageNum] = 1;
            }
        }

        private void DownloadNQResFile(ResourcesModel resMdl, ChaptersModel chapterModel)
        {
            // Works on a deep copy of the book, so the domain and download directory are read
            // without touching mTransTB. Precondition: ResourcePath contains a '/'. With the path
            // "a/b/c", the folder is "<id>\nqres\a/b" and the file stem is "c".
            TransferTextbookModel cloneTrans = JSONHelper.DeepCopy<TransferTextbookModel>(this.mTransTB);
            TransferFileModel downloadTransferModel = new TransferFileModel()
            {
                IDLocal = resMdl.ResourcePath,
                IdRemote = (cloneTrans.FileDomain ?? string.Empty) + "/" + resMdl.ResourcePath
            };

            var path = Path.Combine(cloneTrans.TransferID, "nqres", downloadTransferModel.IDLocal.Substring(0, downloadTransferModel.IDLocal.LastIndexOf("/")));
            string fileName = downloadTransferModel.IDLocal.Substring(downloadTransferModel.IDLocal.LastIndexOf("/") + 1);
            string remoteBase = downloadTransferModel.IdRemote;

            // Each candidate extension is tried in order until a download reports no Error. That
            // file is unzipped into the folder, and its path and extension are written back to
            // resMdl. If the local file cannot be created, the book's chapters are marked Error
            // and no further extensions are tried.
            string[] exts = TransferFileModel.Extensions(resMdl.ResourceType, resMdl.ResType);

            if (exts != null)
            {
                string foundExt;

                #region program for use fixed download file extension
                for (int i = 0; i < exts.Length; i++)
                {
                    foundExt = exts[i];
                    downloadTransferModel.RootDirectory = null;
                    //获取Trans对象初始信息。
                    downloadTransferModel.DownloadDirectory = null;

                    downloadTransferModel.ResourceId = resMdl.ResourceId;
                    downloadTransferModel.ResourceSize = int.Parse(resMdl.ResourceSize);
                    downloadTransferModel.IdRemote = remoteBase + "." + foundExt;
                    downloadTransferModel.IDLocal = Path.Combine(path, fileName + "." + foundExt);

                    if (!LocalFileHelper.CheckAndCreateFile(downloadTransferModel.IDLocal))
                    {
                        this.mTransChaptersDAOper.UpdateChapterTransferStateRes(this.mTextBookID, TransferState.Error);
                        break;
                    }

                    downloadTransferModel.Error = null;

                    this.mTransFileOper.UpdateTransFileInfo(this.mTransTB.UserID, downloadTransferModel, false);

                    if (downloadTransferModel.Error == null)
                    {
                        LocalFileHelper.DecompressZipFile(Path.Combine(cloneTrans.DownloadDirectory, downloadTransferModel.IDLocal), Path.Combine(cloneTrans.DownloadDirectory, path));
                        resMdl.ResPath = downloadTransferModel.IDLocal;
                        resMdl.ResType = foundExt;
                        break;
                    }
                }
                #endregion
            }

            //已经存储过相关信息，删除这个Transresource，下次直接从本地获取
            LocalStorageUtil.DeleteTransferRes(cloneTrans.UserID, downloadTransferModel.IdRemote, true);
        }

        /// <summary>
        /// A null chapter counts as success; otherwise any state except Error does.
        /// </summary>
        internal bool CheckChapterIsDownloadSuccess(ChaptersModel chapterModel)
        {
            if (chapterModel == null)
            {
                return true;
            }
            return chapterModel.State != TransferState.Error;
        }

        /// <summary>
        /// 创建下载教材封面文件的后台处理线程。
        /// </summary>
        /// <param name="textBookId">String type  教材唯一标识ID。</param>
        private void StartDownLoadTextBookThumb(string textBookId)
        {
            // Same one-shot gate as the common-file start, but for Thumb. An existing Thumb
            // returns; any other value becomes Thumb and the handler is attached.
            lock (objLock)
            {
                switch ((TransferResDownloadType)this.DownloadType)
                {
                    case TransferResDownloadType.Unknown:
                        this.DownloadType = (int)TransferResDownloadType.Thumb;
                        break;
                    case TransferResDownloadType.Thumb:
                        //服务器端某些封面由于各种原因一直为null,此处不再尝试时，直接返回
                        return;
                    default:
                        this.DownloadType = (int)TransferResDownloadType.Thumb;
                        break;
                }
            }

            this.mDownloadThumbWorker.WorkerSupportsCancellation = true;
            this.mDownloadThumbWorker.WorkerReportsProgress = true;
            this.mDownloadThumbWorker.DoWork += this.MDownloadThumbWorker_DoWork;
        }

        /// <summary>
        /// 下载教材封面文件后台处理线程执行函数。
        /// </summary>
        /// <param name="sender">object type  消息发送方。</param>
        /// <param name="e">DoWorkEvnetArgs type  DoWorkEvnetArgs实例对象。</param>
        private void MDownloadThumbWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Allows up to four attempts. The first failure sets retryTime to 1, and retries go on
            // through 3, so the fourth failure (retryTime 4) gives up: it flags the book as an
            // update and sets mIsCancel. Cancellation is checked before each attempt and marks the
            // model Error.
            int retryTime = 0;

            while (true)
            {
                if (this.mIsCancel)
                {
                    this.mTransTB.State = TransferState.Error;
                    this.mDownloadThumbWorker.CancelAsync();
                    e.Cancel = true;
                    return;
                }

                if (!this.DownLoadTextBookThumb(this.mTransTB.TransferID))
                {
                    ++retryTime;

                    if (retryTime <= 3)
                    {
                        // continue to download thumb.
                        continue;
                    }

                    this.mTransTB.IsUpdate = true;
                    e.Cancel = true;
                    this.mIsCancel = true;
                    return;
                }

                //下载默认完成。
                if (!this.mDownloadThumbWorker.CancellationPending)
                {
                    // RefreshThumbCallBack is invoked without a null check, so it must be set
                    // before Work starts the worker.
                    this.mTransTB.Thumb = ThumbHelper.GetTbThumb(this.mTextBookID);
                    this.RefreshThumbCallBack(this.mTransTB.TransferID, this.mTransTB.Thumb);

                    this.mDownloadThumbSuccessFlg = true;
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
                return;
            }
        }

        /// <summary>
        /// 调用后台模块文件下载操作。
        /// </summary>
        /// <param name="textBookId">String type  教材文件对象。</param>
        /// <returns>Boolean type  是否已经成功下载教材封面文件。</returns>
        internal bool DownLoadTextBookThumb(string textBookId)
        {
            bool flag = false;

            // Throws when no thumb model is ready. A blank IdRemote returns false, which the
            // worker counts as a failed attempt.
            TransferFileModel textBookThumbModel = this.mTbDAOper.GetReadyDownloadTbThumbFileModel(textBookId);
            if (textBookThumbModel == null)
            {
                throw new SelvaRaException("TBDownloadOperate::DowmLoadTextBookThumb()::传输的教材资源对象为null！");
            }

            if (!string.IsNullOrWhiteSpace(textBookThumbModel.IdRemote))
            {
                string thumbPath = LocalPathManager.GetCoverByTextBoodId(textBookId);
                this.mTransFileOper.UpdateTransFileInfo(this.mTransTB.UserID, textBookThumbModel, false);

                // On success, the cached record's version is aligned and the thumb path and
                // version are saved. Only when that save succeeds is the model reserialized into
                // TransferContent, yet the result is true either way.
                if (textBookThumbModel.Error == null)
                {
                    // 刷新数据上下文直接获取对象新的版本ID想象
                    this.mTbDAOper.GetOnlyTextbookRecord(this.mTransTB.TransferID).TextbookVersion = this.mTransTB.TextbookVersion;

                    var saveRltFlg = this.mTbDAOper.UpdateTextBookThumbOrResetVersion(this.mTransTB.UserID,
                        this.mTransTB.TransferID, thumbPath, this.mTransTB.TextbookVersion);

                    flag = true;

                    if (saveRltFlg)
                    {
                        this.mTransTB.TransferContent = JsonConvert.SerializeObject(this.mTransTB);
                        this.mTransTbDAOper.UpdateTransTbContent(this.mTransTB.UserID,
                            this.mTransTB.TransferID, this.mTransTB.TransferContent);
                    }
                }
                else
                {
                    // On failure, reports a ResourceUpdateException naming the cover path, marks
                    // the book's other state Error and returns false.
                    var msg = string.Format("封面资源文件【{0}】{1},请您重试。",
                        thumbPath,
                        "下载失败");

                    this.ExceptionHandleFun(new ResourceUpdateException(msg, textBookThumbModel.Error));
                    this.mTransTbDAOper.UpdateTransTbOtherState(this.mTextBookID, TransferState.Error);
                    return false;
                }
            }

            return flag;
        }

        /// <summary>
        /// 刷新下载文件进度信息。
        /// </summary>
        internal void UpdateDownloadedProcess()
        {
            // Mooc types skip progress entirely. Example: common files done (100) and resources at
            // 60 give 5 + 57 = 62. Without the cover done, with a positive version and a type
            // other than Pdf or Picture, this becomes round(62 * 0.95) = 59. Common progress
            // counts only for the listed types; others stay at 0.
            if (this.mTransTB.ResourceType == ResourceType.LantevanMooc || this.mTransTB.ResourceType == ResourceType.Mooc)
            {
                return;
            }

            int transCommonProgress = 0;
            int transResProgress = 0;

            //教材公共文件。
            if (this.mDownloadCommonFileSuccessFlg)
            {
                if (this.mTransTB.ResourceType == ResourceType.Lantevan || this.mTransTB.ResourceType == ResourceType.Song ||
                    this.mTransTB.ResourceType == ResourceType.LantevanXilie || this.mTransTB.ResourceType == ResourceType.Xilie
                    || this.mTransTB.ResourceType == ResourceType.SzxwJskc || this.mTransTB.ResourceType == ResourceType.SzxwYdwj)
                {
                    transCommonProgress = 100;
                }
                else
                {
                    transCommonProgress = 0;
                }
            }

            //教材资源文件。
            transResProgress = this.GetDownloadFinish() ? 100 : (int)this.mTransTB.ResourceRatio;

            int allFinishSize;
            //总进度为目录的进度 + 资源的进度
            allFinishSize = (int)(transCommonProgress * 0.05 + transResProgress * 0.95);

            int allProgress = (int)Math.Round((double)allFinishSize, 2);
            //判断 需要 《加上资源文件的进度》，且《不为图片或视频类型的资源》
            if (this.mDownloadThumbSuccessFlg == false && this.mTransTB.TransferVersion > 0 &&
                this.mTransTB.ResourceType != ResourceType.Pdf && this.mTransTB.ResourceType != ResourceType.Picture)
            {

                //如果教材有封面，则总进度为目录的进度 + 资源的进度 + 封面进度
                allProgress = (int)(Math.Round(allFinishSize * 0.95));
            }

            //需要判定该教材不存在下载失败的资源的标志
            if (transCommonProgress == 100 && transResProgress == 100 && this.GetDownloadFinish() && !this.IsExistsFailed())
            {
                // 100 is set only when both parts reach 100, the finish check passes and no file
                // has failed. Otherwise a computed 100 is held at 99, so the bar never shows
                // complete for a book with failures.
                this.mTransTB.TransProgress = 100;
                this.mTransTB.ResourceCompletedSize = this.mTransTB.AllResourceSize;
            }
            else
            {
                if (allProgress == 100)
                {
                    allProgress = 99;
                }

                //刷新界面进度条
                this.mTransTB.TransProgress = allProgress;
            }
        }

        /// <summary>
        /// 后台线程，刷新教材下载进度线程。
        /// </summary>
        /// <param name="sender">object type  消息发送方。</param>
        /// <param name="e">DoWorkEvnetArgs type  DoWorkEvnetArgs实例对象。</param>
        private void UpdateDownloadedProgress(object sender, DoWorkEventArgs e)
        {
            // Wrapper in DoWork form. Only LantevanMessageException is caught and routed to
            // ExceptionHandleFun.
            try
            {
                this.UpdateDownloadedProcess();
            }
            catch (LantevanMessageException mex)
            {
                this.ExceptionHandleFun(mex);
            }
        }

        /// <summary>
        /// 处理下载失败教材的后续操作流程。
        /// </summary>
        /// <param name="bRemoveFlg">输出参数-是否有删除行为。</param>
        /// <returns>Boolean type 返回是否有删除处理的标识。</returns>
        private bool DealFailTB(ref bool bRemoveFlg)
        {
            // Retry budget: count + 1 > limit means every allowed retry is used, so the book is
            // moved to history, its textbook row deleted and bRemoveFlg set. Otherwise the count
            // grows by one and the Error state is persisted. An empty TransferID does nothing and
            // returns false.
            if (!this.mTransTB.TransferID.Equals(string.Empty))
            {
                //控制下载教材最大次数
                if (this.mTransTB.DownloadRetyCount + 1 > GlobalConsts.LIMITED_TRANSTB_DOWN_RETRY)
                {
                    LocalStorageUtil.MoveTransferTbToHis(this.mTextBookID, this.mTransTB);
                    this.mTbDAOper.DeleteOnlyTextbook(this.mTextBookID);
                    bRemoveFlg = true;
                    return true;
                }

                this.mTransTB.TransState = TransferState.Error;
                this.mTransTB.DownloadRetyCount += 1;
                this.mTransTB.TransferContent = JSONHelper.Serialize(this.mTransTB);
                this.mTransTbDAOper.UpdateTransState(this.mTransTB);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 重新下载教材处理。
        /// </summary>
        private void RetryDownload()
        {
            // Cancels this instance first so its loops stop, then queues a fresh start for the
            // same book through the pool.
            this.CancelDownloadTextBookByTBId(this.mTextBookID);
            TransferPoolManager.GetInstance(this.mTransTB.UserID).AddTransTextBookOperate(this.mTransTB.TransferID, TransActionEnums.StartOper);
        }

        /// <summary>
        /// 处理教材下载中资源文件失败的情况。
        /// </summary>
        private bool DealDownloadFailedFiles()
        {
            // The finished size is queried only when the total is non-zero.
            long allResSize = this.GetChaptersResourcesTotalSize();
            long allResFinishedSize = allResSize == 0 ? 0 : this.GetChaptersResourcesFinishedSize();

            // For non-Pdf books, a failed file sets the chapters to Error, calls the retry
            // callback and returns false. That check is skipped after a cancel or for version 0,
            // and a version of zero or below counts as complete at 100.
            if (!this.mTransTB.ResourceType.Equals(ResourceType.Pdf))
            {
                //整本失败后，停止发射失败信号，下载一个摸一个
                if (!this.mIsCancel && this.mTransTB.TransferVersion != 0)
                {
                    if (this.IsExistsFailed())
                    {
                        //把章节表的状态改成失败
                        this.mTransChaptersDAOper.UpdateTextBookTransferStateRes(this.mTextBookID, TransferState.Error);

                        //下载资源失败的处理方式。
                        this.QuestionRetryResourceDownloadFailCallBack();

                        return false;
                    }
                }

                if (this.mTransTB.TransferVersion <= 0)
                {
                    this.mTransTB.TransProgress = 100;
                    return true;
                }

                // Non-Pdf progress is recomputed through UpdateDownloadedProcess, then the
                // completed size is read back from the chapters table.
                this.UpdateDownloadedProcess();

                //计算己下载资源的数据大小。
                var allResCompleteFileSize = this.mTransChaptersDAOper.GetChaptersRegistedResourceCompletedSize(this.mTransTB.UserID,
                    this.mTransTB.TransferID);

                this.mTransTB.ResourceCompletedSize = allResCompleteFileSize;
            }
            else
            {
                // For Pdf, ratio = completed * 100 / total, rounded to two places. Example: 300 of
                // 1200 bytes gives 25.00 and TransProgress 25.
                if (allResSize != 0)
                {
                    //当前进度
                    this.mTransTB.ResourceCompletedSize = allResFinishedSize;
                    this.mTransTB.ResourceRatio = Math.Round(this.mTransTB.ResourceCompletedSize * (double)100 / allResSize, 2);
                }

                if (this.GetDownloadFinish())
                {
                    this.mTransTB.ResourceCompletedSize = this.mTransTB.AllResourceSize;
                }

                this.mTransTB.TransProgress = (int)this.mTransTB.ResourceRatio;
            }

            return true;
        }

        /// <summary>
        /// 判断教材下载是否完成
        /// </summary>
        /// <returns></returns>
        private bool GetDownloadFinish()
        {
            // Both DAO queries must return false and both worker flags must be true for the book
            // to count as finished.
            bool flag1 = this.mResDAOper.GetExistsTransResNum(this.mTransTB.UserID, this.mTransTB.TransferID);

            var flag2 = this.mTransChaptersDAOper.GetResourceCompletedState(this.mTransTB.UserID, this.mTransTB.TransferID);

            return !flag1 && !flag2 && this.mDownloadThumbSuccessFlg && this.mDownloadCommonFileSuccessFlg;
        }

        /// <summary>
        /// 获取教材资源总字节数。
        /// </summary>
        /// <returns>Long type  教材资源总字节数。</returns>
        private long GetChaptersResourcesTotalSize()
        {
            return this.mTransChaptersDAOper.GetChaptersRegistedResourceTotalSize(this.mTransTB.UserID, this.mTransTB.TransferID);
        }

        /// <summary>
        /// 获取教材已完成资源总字节数。
        /// </summary>
        /// <returns>Long type  教材已完成资源总字节数。</returns>
        private long GetChaptersResourcesFinishedSize()
        {
            return this.mTransChaptersDAOper.GetChaptersRegistedResourceCompletedSize(this.mTransTB.UserID, this.mTransTB.TransferID);
        }

        /// <summary>
        /// 判断当前教材的资源下载中是否有失败的情况。
        /// </summary>
        /// <returns>Boolean type  true-存在资源下载失败  false-不存在资源下载失败。</returns>
        private bool IsExistsFailed()
        {
            int iFailedCount = this.CountTransFailedFiles();
            return iFailedCount > 0;
        }

        /// <summary>
        /// 统计transfiles表中失败的文件总数量
        /// </summary>
        /// <returns></returns>
        private int CountTransFailedFiles()
        {
            return this.mResDAOper.GetResourceErrorCountByTbId(this.mTransTB.UserID, this.mTransTB.TransferID);
        }

        /// <summary>
        /// 完成教材整本资源文件下载后，判断当前是否成功完成下载。
        /// </summary>
        /// <returns>Boolean type  true-成功 false-失败。</returns>
        private bool CheckTBIsSuccess()
        {
            // Unlike GetDownloadFinish, looks only at the two worker flags.
            return this.mDownloadThumbSuccessFlg && this.mDownloadCommonFileSuccessFlg;
        }

        /// <summary>
        /// 保存当前章节列表中的可下载资源的状态值。
        /// </summary>
        /// <param name="treeChapters">目录树数据对象。</param>
        private void SaveDownloadedChaptersStateToLocal(IEnumerable<ChaptersModel> treeChapters)
        {
            // A null tree, or a tree of at most one node whose first name is blank, counts as
            // empty and saves nothing. Otherwise each node's State is saved by page number.
            if (treeChapters == null)
            {
                return;
            }

            // for blank tree.
            if (treeChapters.Count() <= 1
                && string.IsNullOrWhiteSpace(treeChapters.FirstOrDefault()?.ChapterName))
            {
                return;
            }

            // 遍历目录树中所有本地存在的资源保存信息。
            treeChapters.ExecuteAction(item => SaveChapterState(item));
        }

        /// <summary>
        /// 保存当前章节列表中的可下载资源的状态值。
        /// </summary>
        /// <param name="chapterMdl">目录树数据对象。</param>
        private void SaveChapterState(ChaptersModel chapterMdl)
        {
            var chapter = chapterMdl;

            // check param instance.
            if (chapter == null)
            {
                return;
            }

            this.mTransChaptersDAOper.UpdateChapterTransferStateByPageNum(
                this.mTransTB.UserID,
                this.mTextBookID,
                chapter.PageNum,
                chapter.State
            );
        }

        /// <summary>
        /// 根据教材唯一标识，同步教材下载队列中该教材的下载状态信息。
        /// </summary>
        /// <param name="userId">String type  用户账号唯一标识</param>
        /// <param name="nTransProgress">Int32 type  进度值。</param>
        public void UpdateTransStateTypeByID(string userId, int nTransProgress)
        {
            // Pushes this instance's state and the given progress to the user's transfer pool; a
            // missing pool is ignored.
            TransferPoolManager transPool = TransferPoolManager.GetInstance(userId);
            if (transPool == null)
            {
                return;
            }
            transPool.UpdateTransTbPropertyOperate(this.mTextBookID, this.mTransState, nTransProgress);
        }

        /// <summary>
        /// 取消下载指定标识的教材。
        /// </summary>
        /// <param name="tbId">String type  教材唯一标识ID。</param>
        internal bool CancelDownloadTextBookByTBId(string tbId)
        {
            // A blank id returns false. When already cancelled it returns true without calling
            // again, so the file-layer cancel runs at most once per instance.
            if (string.IsNullOrWhiteSpace(tbId))
            {
                return false;
            }
            if (this.mIsCancel)
            {
                return this.mIsCancel;
            }

            this.mIsCancel = true;

            //调用取消下载操作。
            this.mTBFileOper.CancelDownloadTextBook(tbId);

            return this.mIsCancel;
        }

        /// <summary>
        /// 获取下载队列中等待有效的批量全部启动的教材作业对象。
        /// </summary>
        /// <returns>TBDownloadOperate type  整本下载资源等待有效作业对象</returns>
        private TBDownloadOperate GetNextDownloadBookOperate()
        {
            return TransferPoolManager.GetInstance(this.mTransTB.UserID).GetBatchDownloadWaitOperater();
        }

        /// <summary>
        /// 启动下一个批量出入到任务的教材处理。
        /// </summary>
        private void StartNextTBDownload()
        {
            // The next waiting batch book's Work runs synchronously on this thread, after this
            // book's own completion handling.
            TBDownloadOperate operNextDownLoadBook = this.GetNextDownloadBookOperate();
            if (operNextDownLoadBook != null)
            {
                operNextDownLoadBook.Work();
            }
        }

        /// <summary>
        /// 删除教材下载的文件。
        /// </summary>
        internal void DeleteTBDownloadResFiles()
        {
            // The workers are asked to cancel first; a cancelled book then stops here without
            // starting the next one. Past that, the chapter tree is reloaded from the database
            // before the checks.
            if (this.mDownloadThumbWorker.IsBusy)
            {
                this.mDownloadThumbWorker.CancelAsync();
            }

            if (this.mDownloadCommonFileWorker.IsBusy)
            {
                this.mDownloadCommonFileWorker.CancelAsync();
            }

            if (this.mIsCancel)
            {
                return;
            }

            //同步目录树内容和章节列表内容状态。 need to sync.
            this.mBookChapters = mTransChaptersDAOper.GetChaptersTree(this.mTransTB.UserID/*教材标识*/, this.mTransTB.TransferID/*用户标识*/, out _);

            //计算下载状态
            if (!this.mResDAOper.GetExistsTransResNum(this.mTransTB.UserID, this.mTransTB.TransferID))
            {
                // Reached only when no transfer rows remain, and it has three outcomes. A normal
                // finish needs a positive version and no uncompleted chapter resources. Removal
                // happens when the version is missing and retries have hit the limit. If both
                // worker flags are set, a final pass reconciles resource rows and handles
                // failures. Anything else calls the retry callback.
                this.mIsCancel = false;
                //判断是否下载完成，完成则更教材状态。
                //realize finish to record answers for down.
                if (this.mDownloadCommonFileSuccessFlg
                    && this.mTransTB.TransferVersion > 0
                    && this.mTransChaptersDAOper.GetResourceUnCompletedState(this.mTransTB.UserID, this.mTransTB.TransferID) == false)
                {
                    this.mTransTB.TransState = TransferState.Finish;
                    this.mTransState = TransferState.Finish;
                    this.mTransTB.TransProgress = 100;
                    if (this.mTransTB.TransState == TransferState.Finish)
                    {
                        // The update bookkeeping is cleared, and the local folder and download
                        // count are refreshed, before the state is saved.
                        this.CheckAndRemoveBackupData();

                        this.mTransTB.TransferLocalFolderDirectory = FileProcessing.Folder(LocalPathManager.GetSchoolbookPathByUserid(this.mTransTB.UserID, mTransTB.TransferID));

                        this.NotifyDownloadCountCallBack();
                    }
                    this.mTransTbDAOper.UpdateTransState(this.mTransTB);
                }
                else if ((this.mTransTB.TransferVersion <= 0 || this.mTransTB.TransferVersion == null) && this.mTransTB.DownloadRetyCount == GlobalConsts.LIMITED_TRANSTB_DOWN_RETRY)
                {
                    // A missing authorised version at the retry limit is shown to the user. The
                    // transfer row, textbook row and list entry are removed, with exceptions
                    // reported; the saved files are deleted, and the method returns without
                    // starting the next book.
                    this.NotifyDownloadMessageFun(this.mTransTB.TransferID, "下载授权版本未找到!");
                    try
                    {
                        this.mTransTbDAOper.DeleteTransfecTbByTbidAndUserid(this.mTransTB.UserID, this.mTransTB.TransferID);
                        this.mTbDAOper.DeleteTBByID(this.mTransTB.TransferID);
                        this.RemoveTBFromMyTextBookCallBack(this.mTransTB);
                    }
                    catch (Exception exception)
                    {
                        this.ExceptionHandleFun(exception);
                    }

                    LocalStorageUtil.DeleteTextBookSaveFile(this.mTextBookID);
                    return;
                }
                else if (this.CheckTBIsSuccess())
                {
                    UpdateDownloadedProcess();
                    this.mTransTB.TransState = TransferState.Finish;
                    this.mTransState = TransferState.Finish;

                    // Leftover user resource rows are pruned. For Lantevan and Song books, the
                    // right-trans data is rebuilt from the non-null download entries.
                    var dbRightRes = this.mUserResDAOper.DeleteUnNecessaryUserResDataByTbId(this.mTransTB.UserID, this.mTransTB.TransferID);
                    var rightRes = this.mUserResDAOper.GetUserResAsTransRes(this.mTransTB.UserID, this.mTransTB.TransferID);
                    var fileInfos = this.mUserResDAOper.GetAllResDownData(this.mTransTB.UserID, this.mTransTB.TransferID);

                    if ((this.mTransTB.ResourceType == ResourceType.Lantevan || this.mTransTB.ResourceType == ResourceType.Song) && fileInfos != null)
                    {
                        UserTransferLogic.GenerateRightTrans(this.mTransTB.UserID, dbRightRes, fileInfos.Where(p => p != null).ToList(), rightRes);
                    }

                    bool bRomovedFlg = false;
                    //判断下载错误做相应处理
                    if (this.IsExistsFailed() && this.DealFailTB(ref bRomovedFlg))
                    {
                        if (false == bRomovedFlg)
                        {
                            return;
                        }
                    }

                    //获取教材对象
                    var transTbModel = this.mTransTbDAOper.GetOnlyTransferTextBookModel(this.mTransTB.UserID, this.mTransTB.TransferID);
                    if (transTbModel != null)
                    {
                        this.mTransTB = transTbModel;
                    }

                    this.mTransTB.TransferLocalFolderDirectory = FileProcessing.Folder(LocalPathManager.GetSchoolbookPathByUserid(this.mTransTB.UserID, mTransTB.TransferID));
                    //一本教材下载完成后，设置标志为true，后续资源单个全部下载完成前都不需要更新
                    this.mTransTB.NeedUpdate = true;
                    this.mTransTbDAOper.UpdateTransfecTextBook(this.mTransTB);
                }
                else
                {
                    this.QuestionRetryResourceDownloadFailCallBack();
                }
            }

            StartNextTBDownload();
        }

        /// <summary>
        /// 如果是更新则去获取本地数据
        /// </summary>
        private void CheckAndRemoveBackupData()
        {
            // Runs only for updates. Example: const keys {A,B,C}, update.json {A,B}, current book
            // B. Removing B leaves {A}, so B and C are dropped from the const data. read.json
            // receives {A}, and update.json is reset to an empty object.
            if (this.mTransTB.IsUpdate)
            {
                JObject userConstData = RestHelper.GetUserConstData(this.mTransTB.UserID /*用户标识*/);
                JObject readData = LocalFileHelper.GetJsonDataFromLocalFileByFileName("update.json",
                    this.mTransTB.UserID /*用户标识*/);

                // A missing update.json skips the file rewrite, but SetUserConstData is still
                // called.
                if (null != readData)
                {
                    readData.Remove(this.mTransTB.TransferID);
                    var list = (from item in userConstData
                                where readData[item.Key] == null
                                select item.Key).ToList();
                    foreach (var item in list)
                    {
                        userConstData.Remove(item);
                    }
                    LocalFileHelper.WriteJsonDataToLocalFileByFileName(userConstData.ToString(),
                        "read.json", this.mTransTB.UserID /*用户标识*/);
                    LocalFileHelper.WriteJsonDataToLocalFileByFileName(new JObject().ToString(),
                        "update.json", this.mTransTB.UserID /*用户标识*/);

                }

                RestHelper.SetUserConstData(this.mTransTB.UserID/*用户标识*/);
            }
        }

        internal void CheckAndRevertBackupData()
        {
            // Reverses CheckAndRemoveBackupData for updates. Each key now in the const data is
            // moved from read.json into the update set, the current book's old const value is
            // added, and the rest of read.json is written back. A missing read.json leaves both
            // files untouched.
            if (this.mTransTB.IsUpdate)
            {
                JObject jsonData = RestHelper.GetUserConstData(this.mTransTB.UserID);
                JObject oldconstData = new JObject(jsonData);
                JObject resultData = new JObject();
                JObject readData = LocalFileHelper.GetJsonDataFromLocalFileByFileName("read.json",
                    this.mTransTB.UserID /*用户标识*/);
                if (readData == null)
                {
                    return;
                }

                foreach (var key in jsonData.Properties().Select(q => q.Name).ToList())
                {
                    resultData.Add(key, readData[key]);
                    readData.Remove(key);
                }
                resultData.Add(this.mTransTB.TransferID, oldconstData[this.mTransTB.TransferID].ToString());
                LocalFileHelper.WriteJsonDataToLocalFileByFileName(readData.ToString(),
                    "read.json", this.mTransTB.UserID /*用户标识*/);
                LocalFileHelper.WriteJsonDataToLocalFileByFileName(resultData.ToString(),
                    "update.json", this.mTransTB.UserID /*用户标识*/);

            }
        }

        internal bool CheckIsUpdate()
        {
            // Compares server display versions with the locally stored const data in server order
            // and returns on the first decisive entry. A key missing locally gives true, the
            // current book's own key gives false, and a larger server number gives true. Example:
            // server "5" against local "3" returns true. The values must parse as int.
            JSchoolbookUpdateInfoArray joSchools = RestHelper.GetTextbookUpdateCheckFromService(this.mTransTB.UserID, this.mTransTB.TransferID);
            if (joSchools != null)
            {
                var restmodel = joSchools.FirstOrDefault();
                if (restmodel == null)
                    return false;
                var restdic = restmodel.DisplayMatching;
                var readJo = (JObject)RestHelper.GetUserConstData(this.mTransTB.UserID);
                if (readJo == null) return false;
                var readdic = readJo.ToObject<Dictionary<string, string>>();
                foreach (var l in restdic)
                {
                    string str;
                    if (readdic.TryGetValue(l.Key, out str))
                    {
                        if (l.Key == this.mTransTB.TransferID)
                        {
                            return false;
                        }
                        int rv = int.Parse(l.Value);
                        int lv = int.Parse(str);
                        if (rv > lv)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 保存资源信息
        /// </summary>
        /// <param name="tbId">教材id</param>
        private bool SaveResourcesInfo(string tbId)
        {
            // Changes mTextBookID to the given id, then saves a deep copy of every resource in
            // every chapter returned by the API. Chapters without resources are skipped, and a
            // null result returns false.
            this.mTextBookID = tbId;
            RequestResult<ChaptersModel> bookInfo = RestHelper.GetChaptersByTextBookIDByApi(tbId, (int)this.mTransTB.ResourceType);
            if (bookInfo == null || bookInfo.Result == null)
            {
                return false;
            }
            IEnumerable<ChaptersModel> treeChapters = bookInfo.Result;

            // 保存章节中的资源信息
            foreach (var chapter in treeChapters)
            {
                if (chapter.Resources == null)
                {
                    continue;
                }

                foreach (var res in chapter.Resources)
                {
                    this.mTransChaptersDAOper.SaveResource(JSONHelper.DeepCopy<ResourcesModel>(res),
                        this.mTransTB.UserID, chapter.ChapterID, tbId);
                }
            }
            return true;
        }

        /// <summary>
        /// 暂停教材下载。
        /// </summary>
        internal void SuspendDownloadTb()
        {
            // The model is marked Paused at once, but only an active transfer is cancelled and has
            // its instance state moved to Paused. Busy workers get a cancel request either way.
            this.mTransTB.TransState = TransferState.Paused;
            if (this.mTransState == TransferState.Transfers)
            {
                this.CancelDownloadTextBookByTBId(this.mTextBookID);
                this.mTransState = TransferState.Paused;
            }

            if (this.mDownloadThumbWorker.IsBusy)
            {
                this.mDownloadThumbWorker.CancelAsync();
            }
            if (this.mDownloadCommonFileWorker.IsBusy)
            {
                this.mDownloadCommonFileWorker.CancelAsync();
            }
        }

        /// <summary>
        /// 恢复教材下载。
        /// </summary>
        internal void ResumeDownloadTb()
        {
            // For one fixed id literal, the instance state is set to Paused first. The restart
            // itself is queued through the pool using only the book id.
            if (this.mTextBookID.Equals("h75de"))
            {
                this.mTransState = TransferState.Paused;
            }

            this.mTransTB.TransState = TransferState.Transfers;
            TransActionEnums transAction = TransActionEnums.StartOper;
            TransferTextbookModel tbTrans = new TransferTextbookModel()
            {
                TransferID = this.mTextBookID,
                UserID = this.mTransTB.UserID
            };

            TransferPoolManager.GetInstance(this.mTransTB.UserID).AddTransTextBookOperate(tbTrans.TransferID, transAction);
        }

        /// <summary>
        /// 下载速度计时器回调，刷新下载进度。
        /// </summary>
        /// <param name="sender">object type  消息发送方。</param>
        private void SpeedTimerOnTick(object sender)
        {
            // The first tick after a reset only samples the finished size. Later ticks, unless
            // cancelled or in NoStart, push the model's TransProgress through the progress
            // callback and keep the new sample as the next baseline.
            if (this.mBeforFinishSize == 0)
            {
                this.mBeforFinishSize = this.GetChaptersResourcesFinishedSize();
            }
            else
            {
                if (!this.mIsCancel && this.mTransState != TransferState.NoStart)
                {
                    var finishedSize = this.GetChaptersResourcesFinishedSize();

                    if (this.NotificationDownloadProgressCallBack != null)
                    {
                        this.NotificationDownloadProgressCallBack(this.mTransTB.TransferID, this.mTransTB.TransProgress);
                    }

                    this.mBeforFinishSize = finishedSize;
                }
            }
        }

        /// <summary>
        /// 获取昨天的教材资源表内的更新对象
        /// </summary>
        /// <param name="tbid"></param>
        /// <param name="chapterIds"></param>
        /// <param name="tbVersion"></param>
        /// <param name="resVersion"></param>
        /// <returns></returns>
        private async Task<List<ResourcesModel>> GetUpdateResData(string tbid, string chapterIds, long tbVersion, long resVersion)
        {
            // Returns null on an empty response or a failed parse. Otherwise it collects every
            // chapter's resources and appends one entry for the book itself. That entry gets
            // suffix .pdf for Pdf, .zip for Picbook and null otherwise, path "<id>\<id>.pdf", and
            // state Downloaded when tbVersion is 0. The list is also saved as resource data before
            // it is returned.
            string strBookChapters = await RestHelper.GetChaptersByTextBookIDByApi(tbid, chapterIds, (int)this.mTransTB.ResourceType);
            if (string.IsNullOrWhiteSpace(strBookChapters))
            {
                return null;
            }

            lanvoto.models.Chapters bookChapters = JsonConvert.DeserializeObject<lanvoto.models.Chapters>(strBookChapters);
            if (bookChapters == null)
            {
                return null;
            }

            List<ResourcesModel> resStcs = new List<ResourcesModel>();

            foreach (lanvoto.models.Chapter child in bookChapters.ChaptersArray)
            {
                resStcs.AddRange(child.Resources);
            }

            resStcs.Add(new ResourcesModel
            {
                ResourceId = this.mTransTB.TransferID,
                Suffix = (this.mTransTB.ResourceType == ResourceType.Pdf ? ".pdf" : (this.mTransTB.ResourceType == ResourceType.Picbook ? ".zip" : null)),
                ResExpand = JsonConvert.SerializeObject(this.mTransTB.ResExpand),
                VersionId = this.mTransTB.TransferVersion,
                VersionResources = resVersion,
                VerifyVersion = this.mTransTB.VerifyVersion,
                ResourceName = this.mTransTB.TransferName,
                ResourceType = this.mTransTB.ResourceType,
                ResourcePath = this.mTransTB.TransferID + @"\" + this.mTransTB.TransferID + ".pdf",
                State = (tbVersion == 0) ? lanvoto.utility.ResourceState.Downloaded : lanvoto.utility.ResourceState.NoDownload,
                TimeModified = this.mTransTB.TransferCreatedTime
            });

            this.mUserResDAOper.SaveResData(this.mTransTB.UserID, this.mTransTB.TransferID, JsonConvert.SerializeObject(resStcs), resStcs);
            return resStcs;
        }

        /// <summary>
        /// 获取备份的昨天的教材资源表内的更新对象
        /// </summary>
        /// <returns></returns>
        private List<ResourcesModel> BackupUpdateResData()
        {
            // Never returns null; an empty list stands for no backup, which Work uses to choose
            // its merge path.
            var userResAsBackup = this.mUserResDAOper.GetUserResAsBackup(this.mTransTB.UserID, this.mTransTB.TransferID);

            if (userResAsBackup != null && userResAsBackup.Count() > 0)
            {
                return userResAsBackup.ToList();
            }

            return new List<ResourcesModel>();
        }

        /// <summary>
        /// Maps each requested book id to a comma-joined string of chapter ids. Only ids found in
        /// the local history list are sent to the service. With none, or with an empty reply, each
        /// requested id maps to an empty string, and duplicate ids then make ToDictionary throw.
        /// </summary>
        internal static Dictionary<string, string> GetDownloadChapterId(List<string> lstTbid)
        {
            var lstReTbidLocal = new List<string>() { };
            // The shared pool lock guards the history list while it is filtered.
            lock (TransferPoolManager.LockLocalTransferRes)
            {
                lstReTbidLocal = LocalData.Instance.LocalTransferHisTextbooks.
                    Where(c => c.TransferID != null && lstTbid.Contains(c.TransferID)).
                    Select(c => c.TransferID).ToList();
            }

            var strBookChapters = lstReTbidLocal.Count() == 0 ? null :
                RestHelper.GetChaptersTextBookIDs("", lstReTbidLocal);
            Dictionary<string, string> mapTbidChapterId;

            if (string.IsNullOrWhiteSpace(strBookChapters))
            {
                mapTbidChapterId = lstTbid.Select(
                    (string tbid) => new KeyValuePair<string, string>(tbid, String.Empty)
                ).ToDictionary((tbChapterIds) => tbChapterIds.Key, tbChapterIds => tbChapterIds.Value);
            }
            else
            {
                // Reply keys become the map keys. Example:
                // {"t1":[{"chapterId":"c1"},{"chapterId":"c2"},5]} gives t1 -> "c1,c2". Non-object
                // items and blank ids are dropped, and a non-array value maps to null.
                JObject JoTextbookChapters = (JObject)JsonConvert.DeserializeObject(strBookChapters);
                mapTbidChapterId = JoTextbookChapters.Select(
                    (KeyValuePair<string, JToken> tbChapterIds) => new KeyValuePair<string, string>(
                        tbChapterIds.Key,
                        tbChapterIds.Value == null || tbChapterIds.Value.Type != JTokenType.Array ? null :
                        string.Join(",", ((JArray)tbChapterIds.Value).Select(
                            (JToken idChapters) => idChapters.Type != JTokenType.Object ? null :
                            (JObject)idChapters
                        ).Select(
                            (JObject idChapters) => idChapters == null || idChapters["chapterId"] == null ? null : idChapters["chapterId"].Value<string>()
                        ).Where(
                            (string idChapters) => !string.IsNullOrWhiteSpace(idChapters)
                        )))
                ).ToDictionary(tbChapterIds => tbChapterIds.Key, tbChapterIds => tbChapterIds.Value);
            }
            return mapTbidChapterId;
        }
    }
}
