/*
 * Downloads one textbook's resources and records how the transfer ends. The constructor prepares
 * the book directory, the data-access helpers and two background workers. Work marks the book as
 * transferring and calls StartDownloadResources, which walks the chapter tree, queues each
 * chapter's files and then checks the result. A failed check goes to RetryDownload, which asks the
 * user on the UI thread and then hands over to the next queued book; other errors mark the book
 * failed and report a fatal error. The thumbnail and common-file workers each set a success flag,
 * and both flags decide the final state written in BcWorker_RunWorkerCompleted. The cancel flag
 * set by Abort or CancelDownloadTextBookByTBId is polled by the download loops so they stop early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using DTP.DataPrase;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.HttpProxy;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Models.Exception;
using SELMELIO.Models.Interface;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Configuration;
using SELMELIO.SelvaRa.FileOpers;
using SELMELIO.SelvaRa.Params;
using SELMELIO.SelvaRa.View;
using SELMELIO.Utilities;
using lanvoto.utility;
using Timer = System.Threading.Timer;
using SELMELIO.Data;

namespace SELMELIO.SelvaRa.Transfer
{
    public partial class TBDownloadOperate
    {
        /// <summary>
        /// Prefix put on every log line and fatal-error message from this class; it is built once
        /// for all instances.
        /// </summary>
        private static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath("SELMELIO.SelvaRa.Transfer", "TBDownloadOperate", "");

        #region PropertySection
        private int mTransProgress = 0;
        private TransferState mTransState = TransferState.Waiting;
        /// <summary>
        /// Cancel flag set by Abort and CancelDownloadTextBookByTBId. The download loops read it to
        /// stop early, CheckAndRevertBackupData reads it to delete the download directory, and
        /// DealFailTB reads it to delete the failed record instead of retrying.
        /// </summary>
        private bool mIsCancel = false;
        public int TransProgress
        {
            get => mTransProgress;
        }
        public TransferState TransState { get => mTransState; }

        public int DownloadType { get; set; } = 0;
        public bool IsCancel { get => mIsCancel; }
        public string TbZipPath { get; set; }
        public string TbThumbPathName { get; set; }
        /// <summary>
        /// When true, DownLoadTextBookThumb skips a thumbnail that already exists,
        /// CheckAndRemoveBackupData rolls back common files, and CheckAndRevertBackupData reverts
        /// the backup instead of removing it.
        /// </summary>
        public bool IsUpdate { get; set; } = false;
        /// <summary>
        /// In DealFailTB, true (the default) deletes a failed book's transfer record, while false
        /// deletes its files and runs Work again. StartNextTBDownload copies this flag to the next
        /// book.
        /// </summary>
        public bool DownloadFailedDelMyBookFlg { get; set; } = true;
        /// <summary>
        /// Both callbacks are copied to the next book's operator in StartNextTBDownload, so they
        /// carry across the download queue.
        /// </summary>
        public RefreshThumb RefreshThumbCallBack { get; set; } = null;
        public RemoveTBFromMyTextBook RemoveTBFromMyTextBookCallBack { get; set; } = null;
        #endregion
        #region PriviteResourcesSection
        /// <summary>
        /// Per-book helpers are created in the constructor. mTransFileOper and mTansBookRecordsOper
        /// come from GetInstance rather than being created for each book.
        /// </summary>
        private TextBookFileHelper mTBFileOper = null;
        private TransFileList mTransFileOper = null;
        private JsonHelper mJsonOper = null;
        private TextbooksDataAccess mTbDAOper = null;
        private ResourcesDataAccess mResDAOper = null;
        private TransferTextBookDataAccess mTransTbDAOper = null;
        private TransferChaptersDataAccess mTransChaptersDAOper = null;
        private UserResourceDataAccess mUserResDAOper = null;
        private string mTextBookID = string.Empty;
        private TransferTextbookModel mTransTB = null;
        /// <summary>
        /// Top-level chapters only. DownLoadCheckedChaptersFiles and
        /// SaveDownloadedChaptersStateToLocal recurse into subChapters, but the size totals,
        /// DownloadCompleted and the chapter-info attachment in Work iterate just this level.
        /// </summary>
        private IEnumerable<ChaptersModel> mBookChapters = null;
        /// <summary>
        /// Read by GetResRelyComponents to decide which common scripts and tools the book needs.
        /// </summary>
        private ResourcesModelList mLstResMdl = null;
        private TransTextBooksRecords mTansBookRecordsOper = null;
        /// <summary>
        /// Per-chapter transfer state for this book ID. Every state change (Transferring,
        /// Transferred, Faied) is set here and then pushed to the rule engine through
        /// MDTransWrapper.
        /// </summary>
        private TransTBInfos mTBInfoMgr = null;

        /// <summary>
        /// Static, so every operator instance takes the same lock before adding to the transfer
        /// list in DownloadNQResFile.
        /// </summary>
        private static readonly object objLock = new object();

        /// <summary>
        /// Invoked in RetryDownload's non-retry branch and at the end of StartNextTBDownload, so
        /// listeners can refresh their download count.
        /// </summary>
        public NotifyDownloadCount NotifyDownloadCountCallBack = null;
        private BackgroundWorker mDownloadThumbWorker = null;
        private BackgroundWorker mDownloadCommonFileWorker = null;
        /// <summary>
        /// Set only by the worker DoWork handlers, and only when they return without throwing. If a
        /// handler throws, its flag keeps the previous value, which starts as false.
        /// </summary>
        private bool mDownloadThumbSuccessFlg = false;
        private bool mDownloadCommonFileSuccessFlg = false;
        private Timer mSpeedTimer = null;
        /// <summary>
        /// Finished byte total recorded by the previous SpeedTimerOnTick call; the reported speed
        /// is the difference from it.
        /// </summary>
        private long mBeforFinishSize = 0;
        private static readonly object mCommonFileLock = new object();
        private static readonly object mThumbFileLock = new object();
        #endregion
        internal TBDownloadOperate(TransferTextbookModel tranTb, IEnumerable<ChaptersModel> chaptersTree)
        {
            mTransTB = tranTb;
            mBookChapters = chaptersTree;
            mTBFileOper = new TextBookFileHelper(mTransTB);
            mTransFileOper = TransFileList.GetInstance();
            mJsonOper = new JsonHelper();
            // The book directory is created here. CheckAndRevertBackupData's missing-directory
            // branch therefore fires only if the directory is removed later, for example by
            // DeleteDownloadDir.
            mTBFileOper.CreateBookDir(mTransTB); //创建书籍下载目录
            mTbDAOper = new TextbooksDataAccess();
            mResDAOper = new ResourcesDataAccess();
            mTransTbDAOper = new TransferTextBookDataAccess();
            mTransChaptersDAOper = new TransferChaptersDataAccess();
            mUserResDAOper = new UserResourceDataAccess();
            mTansBookRecordsOper = TransTextBooksRecords.GetInstance();

            // State is keyed by the book ID, so the helper must exist before Work or
            // UpdateDownloadedProcess attach chapter models to it.
            mTBInfoMgr = new TransTBInfos(mTransTB.ID);
            InitDownloadWorker();
        }

        /// <summary>
        /// Each worker is created once per instance and is started only when not busy, because
        /// RunWorkerAsync throws InvalidOperationException on a busy BackgroundWorker.
        /// </summary>
        private void InitDownloadWorker()
        {
            mDownloadThumbWorker = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };
            mDownloadThumbWorker.DoWork += MDownloadThumbWorker_DoWork;
            mDownloadCommonFileWorker = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };
            mDownloadCommonFileWorker.DoWork += MDownloadCommonFileWorker_DoWork;
        }
        internal void Work()
        {
            // The book is marked Transferring before chapter info is attached and files are
            // queued. Any exception is logged and swallowed, so callers, including DealFailTB's
            // re-download, never see it.
            try
            {
                UpdateTransItemState(mTransTB, TransferState.Transferring);
                mTBInfoMgr.SetAllState(TransferState.Transferring);
                // Only top-level chapters get their model attached. A null info for an ID would
                // throw and end up in the catch below.
                mBookChapters.ToList().ForEach(chapterMdl => mTBInfoMgr.GetInfoByChapterId(chapterMdl.ID).ChapInfo = chapterMdl);
                StartDownloadResources();
            }
            catch(Exception ex)
            {
                TrackerUtils.CatchLog(mClassPath,  ex);
            }
            
        }

        private void StartDownloadResources()
        {
            try
            {
                // Acts only when the book is cancelled or its directory is missing; otherwise
                // nothing is changed.
                CheckAndRevertBackupData();
                // 创建下载目录结构
                mTBFileOper.CreateBookDirectoryStruct(mBookChapters); //创建目录结构，无结构的创建
                // dicPathDownload is passed by ref through the whole recursive chapter walk and
                // then written out by SaveOpenFileInfoToLocal.
                IDictionary<int, int> dicPageInDownloadProc = new Dictionary<int, int>();
                Dictionary<string, object> dicPathDownload = new Dictionary<string, object>();
                // Runs after the directory structure exists and before any file is queued; it does
                // anything only for updates.
                CheckAndRemoveBackupData();
                //记录下载列表数据
                DownLoadCheckedChaptersFiles(mBookChapters, ref dicPageInDownloadProc, ref dicPathDownload); //批量下载
                // Saves the state of every chapter, at any depth, whose DownloadState is
                // Transferred. A missing chapter record throws, which reaches the general catch
                // below and cancels the book.
                SaveDownloadedChaptersStateToLocal(mBookChapters);

                //保存打开书所需要的路径信息
                mTBFileOper.SaveOpenFileInfoToLocal(dicPathDownload);
                //这里下载前需要做判断：列表是否有子节点，有才进行下载
                if(GetDownloadFinish())
                {
                    // Progress is pushed before verification, so the stored progress reflects the
                    // download even if the checks below fail. The checks run only when
                    // GetDownloadFinish reports a non-zero total size; otherwise it sets progress
                    // to the upper value and all completion steps are skipped.
                    UpdateTransStateTypeByID(mTransTB.UserID, mTransTB.Progress);
                    // False when the book was cancelled, has failed files, is incomplete or fails
                    // both the local and remote checks. The book is then marked Faied and
                    // RetryDownloadNotifyException sends control to RetryDownload.
                    if(CheckTBIsSuccess() == false)
                    {
                        // 下载失败处理
                        mTBInfoMgr.SetAllState(TransferState.Faied);
                        // The rule engine receives the state manager so it can act on the Faied
                        // state just set.
                        ServiceLocator.GetService<IModelRuleEngine>().ExcuteRules(mTransTB, new MDTransWrapper(mTBInfoMgr.TransStateMgr), "TransWrapper");
                        throw new RetryDownloadNotifyException("书" + mTransTB.Name + "车架号：" + mTransTB.ID + "下载失败");
                    }
                    else
                    {
                        // 下载完成
                        if(DownloadCompleted(mTransTB.ID, mTransTB.UserID) == false)
                        {
                            mTBInfoMgr.SetAllState(TransferState.Faied);
                            throw new BaseException(GlobalParamUtil.GetResourceString("ValidateCodeNoExists"));
                        }
                        mTBInfoMgr.SetAllState(TransferState.Transferred);
                        ServiceLocator.GetService<IModelRuleEngine>().ExcuteRules(mTransTB, new MDTransWrapper(mTBInfoMgr.TransStateMgr), "TransWrapper");
                        // Refreshes the speed figure after the final state is set.
                        SpeedTimerOnTick(null);
                    }
                    //保存所有资源到文件
                    if(SaveResourcesInfo(mTransTB.ID) == false)
                    {
                        throw new RetryDownloadNotifyException("教材" + mTransTB.Name + "保存资源信息错误");
                    }
                    //教材下载完成，保存教材信息，不需要判断封面
                    SaveDownloadedTransTextBookInfo(mTransTB.UserID, mTransTB.ID, mBookChapters);

                    //删除下载文件夹中的文件
                    DeleteTBDownloadResFiles();
                }
            }
            catch(OperationCanceledException err)
            {
                // A cancel, such as the one from DownLoadTextBookZip, is only logged here; no
                // state change and no retry.
                LogUtil.WriteDebug(mClassPath + " >StartDownLoadTextBook ERR:" + err);
            }
            catch(RetryDownloadNotifyException err)
            {
                // The exception carries only the message; RetryDownload decides what happens next.
                RetryDownload();
            }
            catch(BaseException baseErr)
            {
                // BaseException and other exceptions get the same handling: mark the book failed
                // if it was in progress, then report fatally.
                CancelDownloadTextBook();
                NotifyFatalError(mClassPath + "  > StartDownLoadTextBook err", baseErr);
            }
            catch(Exception err)
            {
                CancelDownloadTextBook();
                NotifyFatalError(mClassPath + "  > StartDownLoadTextBook err", err);
            }
        }
        /// <summary>
        /// Only sets the flag. In-flight requests continue, and the loops stop at their next check.
        /// </summary>
        public void Abort()
        {
            mIsCancel = true;
        }
        private void CancelDownloadTextBook()
        {
            // Waiting books stay waiting and finished books stay Transferred. Only a book that is
            // transferring, or already failed, is set to Faied and reported.
            if(mTBInfoMgr.GetState() != TransferState.Waiting && mTBInfoMgr.GetState() != TransferState.Transferred)
            {
                mTBInfoMgr.SetAllState(TransferState.Faied);
                ServiceLocator.GetService<IModelRuleEngine>().ExcuteRules(mTransTB, new MDTransWrapper(mTBInfoMgr.TransStateMgr), "TransWrapper");
                SpeedTimerOnTick(null);
            }
        }
        internal void DownLoadTextBookZip(string tbId)
        {
            // The ranges come from the file length reported by the same request service; each
            // range is set on the service right before the file is fetched.
            string strTbUrl = ServiceLocator.GetService<LantevanHttpRequestHelper>().GetTextBookDownLoad(tbId, "tb");
            long lfileLen = ServiceLocator.GetService<LantevanHttpRequestHelper>().GetFileLengthUseCache();
            List<DownloadRange> downRanges = new DownloadRangesBuilder().GetDownloadRanges(lfileLen);
            // Ranges are fetched one after another. Cancel is checked only after each range
            // completes, so a cancel mid-range still finishes that range first.
            for(int i = 0; i < downRanges.Count; i++)
            {
                ServiceLocator.GetService<LantevanHttpRequestHelper>().SetRangeToRequest(downRanges[i]);
                ServiceLocator.GetService<LantevanHttpRequestHelper>().GetFileFromServer(this, false, true);
                if(mIsCancel)
                {
                    // StartDownloadResources catches this exception and only logs it.
                    throw new OperationCanceledException("教材压缩包下载被取消");
                }
            }
        }

        // 下载通用资源
        private void StartDownloadResCommonsFiles()
        {
            // The guard avoids RunWorkerAsync's exception on a busy worker; a second call while
            // busy is simply ignored.
            if(mDownloadCommonFileWorker.IsBusy == false)
            {
                mDownloadCommonFileWorker.RunWorkerAsync();
            }
        }
        private void MDownloadCommonFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // GetResRelyComponents already fetches the voice-role, Ggb and character tools
                // itself. Only the voice script list it returns feeds the success flag.
                List<string> lstRelys = GetResRelyComponents();
                mDownloadCommonFileSuccessFlg = DownLoadResCommonsFiles(lstRelys);
            }
            catch(Exception err)
            {
                // The success flag is not assigned on error, so BcWorker_RunWorkerCompleted later
                // sees its previous value.
                NotifyFatalError(mClassPath + ">StartDownloadResCommonsFiles", err);
            }
        }
        /// <summary>
        /// Builds the voice script list for the caller to download. The extra tool sets are
        /// downloaded synchronously inside this method, and their results are not returned.
        /// </summary>
        private List<string> GetResRelyComponents()
        {
            List<string> lstRelys = new List<string>();
            TransFileCommonHelper trnasHelper = new TransFileCommonHelper(mTransTB);
            if(HasVoiceToneRes(mLstResMdl))
            {
                // These two voice scripts are needed whenever any resource is a voice-tone one.
                lstRelys.Add(trnasHelper.GetCommonJsPath("Voice/js", "Recorder.js"));
                lstRelys.Add(trnasHelper.GetCommonJsPath("Voice/js", "VoiceTool.js"));
                DownloadVoiceApp7BookVoiceRes(trnasHelper);
            }
            if(HasGgbRes(mLstResMdl))
            {
                DownloadGGBTool(trnasHelper);
            }
            if(HasCharacterRes(mLstResMdl))
            {
                DownloadCharacterTool(trnasHelper);
            }
            return lstRelys;
        }

        /// <summary>
        /// Returns true without any request when the JSON helper reports that common resources
        /// already passed. Otherwise it returns false only when a cancel interrupts the loop.
        /// </summary>
        private bool DownLoadResCommonsFiles(List<string> lstRelys)
        {
            bool isSuccess = true;
            if(!mJsonOper.CheckDownloadCommonResIsSuccess())
            {
                LantevanHttpRequestHelper httHelper = ServiceLocator.GetService<LantevanHttpRequestHelper>();
                // Only the URL values are used; the keys of the map are ignored.
                Dictionary<string, string> dicUrl = httHelper.GetCommonResourceOcsURL(lstRelys);
                foreach(KeyValuePair<string, string> key in dicUrl)
                {
                    DownLoadCommonResServer(key.Value);
                    // Cancel stops the remaining URLs and leaves the success mark unsaved. With
                    // three URLs and a cancel after the first, one file is fetched and false is
                    // returned.
                    if(mIsCancel)
                    {
                        isSuccess = false;
                        break;
                    }
                }

                if(isSuccess)
                {
                    // Reached only when every URL was requested without a cancel.
                    mJsonOper.SaveDownloadCommonResSuccess(); //这里只是保存公共资源通过ocs质量检查成功的标志
                }
            }
            return isSuccess;
        }

        private void DownloadVoiceApp7BookVoiceRes(TransFileCommonHelper trnasHelper)
        {
            // Only products that ISVoiceRoleSEWay accepts need the extra role script.
            if(trnasHelper.ISVoiceRoleSEWay(mTransTB.ProductID))
            {
                List<string> lstRelys = new List<string>();
                lstRelys.Add(trnasHelper.GetOtherRoleJsPath());
                DownLoadResCommonsFiles(lstRelys);
            }
        }

        private void DownloadGGBTool(TransFileCommonHelper trnasHelper)
        {
            List<string> lstRelys = new List<string>();
            // A fixed relative path, requested through the same common-resource URL lookup as the
            // other tools.
            lstRelys.Add(@"Common/Debug/ggbtool.js");
            DownLoadResCommonsFiles(lstRelys);
        }

        private void DownloadCharacterTool(TransFileCommonHelper trnasHelper)
        {
            List<string> lstRelys = new List<string>();
            lstRelys.Add(trnasHelper.GetCommonCharacteJsPath());
            DownLoadResCommonsFiles(lstRelys);
        }

        private void DownLoadCheckedChaptersFiles(IEnumerable<ChaptersModel> treeChapters, ref IDictionary<int, int> dicPageInDownloadProc, ref Dictionary<string, object> dicPathDownload)
        {
            // Pre-order depth-first walk: a chapter's own files are queued before its
            // sub-chapters. After a cancel, each recursive call returns at once and the remaining
            // siblings make no requests.
            if(mIsCancel == false && treeChapters != null)
            {
                foreach(var chapterMdl in treeChapters)
                {
                    //下载当前元素资源
                    DownLoadChapterFiles(chapterMdl, chapterMdl.Resources, ref dicPageInDownloadProc, ref dicPathDownload);
                    DownLoadCheckedChaptersFiles(chapterMdl.subChapters, ref dicPageInDownloadProc, ref dicPathDownload);
                }
            }
        }

        /// <summary>
        /// Turns a chapter's selected resources into download entries in three cases: magazine
        /// pages, special files with thumbnail or text companions, and common files. Entries are
        /// deduplicated by Key, and one download is queued per key.
        /// </summary>
        internal void DownLoadChapterFiles(ChaptersModel chapterModel, IEnumerable<ResourcesModel> lstResources, ref IDictionary<int, int> dicPageInDownloadProc, ref Dictionary<string, object> dicPathDownload)
        {
            if(lstResources == null)
            {
                return;
            }
            // With a chapter present, the method goes on even when nothing is selected; the loop
            // then skips every resource.
            if(lstResources.Where(o => o.IsSelected).Count() == 0 && chapterModel == null)
            {
                return;
            }
            // The product ID falls back to the book's own when there is no chapter or the chapter
            // has no ProdID.
            string proID = chapterModel?.ProdID ?? mTransTB.ProductID;

            TransFileCommonHelper trnasHelper = new TransFileCommonHelper(mTransTB);
            List<ResourcesModel> lstSpecialRes = new List<ResourcesModel>();
            List<ResourcesModel> lstChapterRes = new List<ResourcesModel>();
            #region 特殊资源
            // The three flags are computed once over the whole list, so the per-file special check
            // below runs only when at least one such resource exists.
            bool hasAudio = HasBookAudioRes(lstResources);
            bool hasAgisRes = HasAgisRes(lstResources);
            bool hasGgb = HasGgbRes(lstResources);
            foreach(var resMdl in lstResources)
            {
                if(mIsCancel)
                {
                    break;
                }
                // Skips unselected items, thumbnails, and items that neither need a download nor
                // have a double file format.
                if(resMdl.IsSelected == false || resMdl.ValidName == "thumb" ||
                    (IsResNeedDownload(resMdl) == false && IsDoubleFileFormat(resMdl) == false))
                {
                    continue;
                }
                // Reset so DownCache stays true only when a branch below sets it.
                resMdl.DownCache = false;

                //手绘班会杂志
                if(IsChapterMagazines(mTransTB.ProductID ?? string.Empty))
                {
                    // For magazine products every resource ends at the continue below. Only names
                    // containing "/files/" are queued, with "/files/" swapped for "/t/" in the
                    // URL, so ".../files/p1.png" becomes ".../t/p1.png". These entries skip the
                    // on-disk check.
                    if(resMdl.ValidName.ToLower().Contains("/files/"))
                    {
                        // The original URL is kept because the text companion is built from the
                        // "/files/" path, not the "/t/" one.
                        string strPreUrl = resMdl.URL;
                        resMdl.DownCache = true;
                        resMdl.URL = resMdl.URL.Replace("/files/", "/t/");
                        lstChapterRes.Add(resMdl);
                        if(CheckPicIsIncloudThumbAndText(resMdl))
                        {
                            // For ".../files/p1.png" this adds ".../t/p1.thumb.jpg" and
                            // ".../files/p1.0.t.txt". Both copy the parent's ID, chapter and
                            // selection.
                            foreach (string url in new[] { resMdl.URL.Replace(".png", ".thumb.jpg"), strPreUrl.Replace(".png", ".0.t.txt") })
                            {
                                lstChapterRes.Add(new ResourcesModel()
                                {
                                    ProdID = resMdl.ProdID,
                                    ID = resMdl.ID,
                                    ChapterID = resMdl.ChapterID,
                                    ResFormat = resMdl.ResFormat,
                                    IsSelected = resMdl.IsSelected,
                                    ResType = resMdl.ResType,
                                    URL = url,
                                    DownCache = true
                                });
                            }
                        }
                    }
                    continue;
                }

                if(hasGgb || hasAgisRes || hasAudio)
                {
                    string resFile = resMdl.URL;
                    // IsSpecialResFile classifies the file by its URL; special directories are
                    // marked for cache download.
                    GetSpecialResType specialRes = trnasHelper.IsSpecialResFile(resFile);
                    if(specialRes.IsSpecialFile)
                    {
                        if(specialRes.IsSpecialDir)
                        {
                            resMdl.DownCache = true;
                        }
                        if(specialRes.ExistsThumb)
                        {
                            ResourcesModel thumbRes = new ResourcesModel()
                            {
                                ProdID = resMdl.ProdID,
                                ID = resMdl.ID,
                                ChapterID = resMdl.ChapterID,
                                ResFormat = resMdl.ResFormat,
                                IsSelected = resMdl.IsSelected,
                                ResType = resMdl.ResType,
                                URL = trnasHelper.GetThumbFile(resFile),
                                DownCache = true
                            };

                            // A thumbnail or text companion is queued only when it isn't already
                            // on disk for this product and chapter.
                            if(IsExistsResFile(proID, thumbRes.ChapterID, thumbRes.URL) == false)
                            {
                                lstSpecialRes.Add(thumbRes);
                            }
                        }
                        if(specialRes.ExistsTxtFile)
                        {
                            ResourcesModel txtRes = new ResourcesModel()
                            {
                                ProdID = resMdl.ProdID,
                                ID = resMdl.ID,
                                ChapterID = resMdl.ChapterID,
                                ResFormat = resMdl.ResFormat,
                                IsSelected = resMdl.IsSelected,
                                ResType = resMdl.ResType,
                                URL = trnasHelper.GetTxtFilePath(resFile),
                                DownCache = true
                            };
                            if(IsExistsResFile(proID, txtRes.ChapterID, txtRes.URL) == false)
                            {
                                lstSpecialRes.Add(txtRes);
                            }
                        }
                    }
                }
                #region 由特殊资源生成的通用资源
                // A copy is used so the semicolon escaping and the Audio-to-Voice rewrite below
                // leave the original model's URL unchanged.
                ResourcesModel commonRes = new ResourcesModel()
                {
                    ProdID = resMdl.ProdID,
                    ID = resMdl.ID,
                    ChapterID = resMdl.ChapterID,
                    ResFormat = resMdl.ResFormat,
                    IsSelected = resMdl.IsSelected,
                    ResType = resMdl.ResType,
                    URL = resMdl.URL,
                    DownCache = resMdl.DownCache
                };
                // The base file is skipped here, but any thumbnail or text companions already
                // added to lstSpecialRes are still downloaded.
                if(IsExitsSpecialRes(lstResources, commonRes))
                {
                    continue;
                }
                #endregion

                // Semicolons are escaped after trimming, so " a;b.mp3" becomes "a%3Bb.mp3".
                commonRes.URL = resMdl.URL.Trim().Replace(@";", @"%3B");
                // Voice files for this product and chapter type are fetched from the Voice folder,
                // so ".../Audio/x.mp3" becomes ".../Voice/x.mp3".
                if(trnasHelper.IsVoiceResFile(commonRes.URL, proID, chapterModel?.Type))
                {
                    commonRes.URL = commonRes.URL.Replace(@"Audio/", @"Voice/");
                }
                if(IsExistsResFile(proID, commonRes.ChapterID, commonRes.URL) == false)
                {
                    lstChapterRes.Add(commonRes);
                }
            }
            #endregion
            // Special companions are appended after the chapter files, so their keys come later in
            // the dispatch order.
            lstChapterRes.AddRange(lstSpecialRes);

            // GroupBy returns keys in order of first appearance, so downloads are queued in list
            // order, one per distinct key.
            var taskEnd = lstChapterRes.GroupBy(o => o.Key).Select(o => o.Key);
            foreach(string strKey in taskEnd)
            {
                if(mIsCancel)
                {
                    break;
                }
                var group = lstChapterRes.Where(o => o.Key == strKey);
                foreach(var chRes in group)
                {
                    // If any entry with this key is unselected, the key is skipped entirely.
                    // Otherwise only the first entry is downloaded and break ends the group.
                    if(group.Any(o => o.IsSelected == false))
                    {
                        continue;
                    }
                    DownloadNQResFile(chRes, chapterModel);
                    break;
                }
            }
        }

        private void DownloadNQResFile(ResourcesModel resMdl, ChaptersModel chapterModel)
        {
            // 资源后补URL获取所有地址
            if(chapterModel != null && string.IsNullOrEmpty(resMdl.URLs))
            {
                // When the resource has no URLs, its address is looked up first in the chapter's
                // database URL map.
                Dictionary<string, string> dicUrlAll = mResDAOper.GetResAllUrl(chapterModel.ID);

                if(dicUrlAll.ContainsKey(resMdl.ID))
                {
                    resMdl.URL = dicUrlAll[resMdl.ID];
                }
                else
                {
                    LocalResChecker resCheckMgr = new LocalResChecker(mTransTB);
                    RemoteResChecker remoteCheckerMgr = new RemoteResChecker(mTransTB);
                    // Fallback order is local checker, then remote checker. The remote one is
                    // asked only when the local map lacks this resource ID.
                    dicUrlAll = resCheckMgr.GetResAllUrl(chapterModel.ID);
                    if(dicUrlAll.ContainsKey(resMdl.ID) == false)
                    {
                        dicUrlAll = remoteCheckerMgr.GetResAllUrl(chapterModel.ID);
                    }
                    if(dicUrlAll.ContainsKey(resMdl.ID))
                    {
                        resMdl.URL = dicUrlAll[resMdl.ID];
                        // Persists the found map so the next database lookup for this chapter
                        // finds the address.
                        mResDAOper.UpdateURLsForTransferResources(chapterModel.ID, dicUrlAll);
                    }
                }
            }
            TransferFileModel transFile = new TransferFileModel(resMdl, mTransTB);
            // An empty address list is an error only for a selected resource that needs
            // downloading. When reached from StartDownloadResources, the exception ends in its
            // general catch, which cancels the book. Anything else is skipped quietly.
            if(transFile.RemoteURLs.Count() == 0)
            {
                if(resMdl.IsSelected == true && IsResNeedDownload(resMdl))
                {
                    throw new Exception($"资源{resMdl.Label}远程下载地址为空，下载失败");
                }
                else
                {
                    return;
                }
            }
            lock(objLock)
            {
                // The file is registered in the shared transfer list, under the lock, before it is
                // queued. Progress and size totals read these per-chapter lists.
                mTransFileOper.Add(proID: mTransTB.ProductID, ChapName: chapterModel?.Name ?? "", ChapID: resMdl.ChapterID, fileInfo: transFile);
            }
            StartDownloadResource.AddResourceDownload(transFile);
        }
        internal bool CheckChapterIsDownloadSuccess(ChaptersModel chapterModel)
        {
            bool bSuccess = true;
            // Only selected files count. A chapter with none counts as successful, and the first
            // missing file makes the result false.
            List<TransferFileModel> lstTransFile = GetChapterTransList(chapterModel).Where(o => o.IsSelected).ToList();
            if(lstTransFile.Count == 0)
                return true;
            foreach(TransferFileModel transFile in lstTransFile)
            {
                if(mTBFileOper.ExistsTransFile(transFile) == false)
                {
                    bSuccess = false;
                    break;
                }
            }
            return bSuccess;
        }
        public void StartDownLoadTextBookThumb()
        {
            // Same busy guard as the common-file worker; a repeat call while it runs is ignored.
            if(mDownloadThumbWorker.IsBusy == false)
            {
                mDownloadThumbWorker.RunWorkerAsync();
            }
        }
        private void MDownloadThumbWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The flag stays unchanged if DownLoadTextBookThumb throws; that method already
                // catches its own exceptions, so this catch handles only what escapes it.
                mDownloadThumbSuccessFlg = DownLoadTextBookThumb(mTransTB.ID);
            }
            catch(Exception err)
            {
                NotifyFatalError(mClassPath + "  > StartDownLoadTextBookThumb err", err);
            }
        }
        internal bool DownLoadTextBookThumb(string textBookId)
        {
            bool bRet = false;
            bool downThumb = true;
            // For an update whose thumbnail already exists, nothing is downloaded and the result
            // is true.
            if(mTbDAOper.ExistsThumbForTBook(textBookId) && IsUpdate)
            {
                downThumb = false;
            }
            if(downThumb)
            {
                try
                {
                    // When the source has no file needing decryption, the single resource is
                    // queued for silent download and true is returned at once, without waiting for
                    // the file.
                    if(HasFileInSourceNeedDec(mTransTB) == false)
                    {
                        LantevanHttpRequestHelper httpRequest = ServiceLocator.GetService<LantevanHttpRequestHelper>();
                        string strUrl = httpRequest.GetTBSingleResURL(textBookId, TransFileCommonHelper.GetAnand10EncryptPath(mTransTB.ProductID ?? ""));
                        // The file name is the last segment of the resource URL, taken with
                        // Path.GetFileName.
                        StartDownloadResource.AddResourceSilentDownload(new TransferFileModel("", "", "", strUrl, System.IO.Path.GetFileName(strUrl), textBookId, 0, EncryptV.ND, mTransTB.ID, mTransTB.ProductID ?? "", mTransTB.Version, true));
                        return true;
                    }

                    if(this.DownloadThumbFile(mTransTB.ID))
                    {
                        mTbDAOper.UpdateTransferBookStyleState(mTransTB.ID, 0, 100);
                    }
                    // True whether or not DownloadThumbFile succeeded; only an exception from the
                    // steps above leaves the result false.
                    bRet = true;
                }
                catch(BaseException baseEx)
                {
                    LogUtil.WriteError(string.Format("{0} DownLoadTextBookThumb > Message:{1},StackTrace:{2}", mClassPath, baseEx.Message, baseEx.StackTrace));
                }
                catch(Exception err)
                {
                    LogUtil.WriteError(string.Format("{0} DownLoadTextBookThumb > Message:{1},StackTrace:{2}", mClassPath, err.Message, err.StackTrace));
                }
            }
            else
            {
                bRet = true;
            }
            return bRet;
        }

        internal void UpdateDownloadedProcess()
        {
            // The state, the chapter info and the speed are refreshed synchronously before the
            // background recount starts.
            mTBInfoMgr.SetAllState(TransferState.Transferring);
            mBookChapters.ToList().ForEach(chapterMdl => mTBInfoMgr.GetInfoByChapterId(chapterMdl.ID).ChapInfo = chapterMdl);
            SpeedTimerOnTick(null);

            long lTotalSize = this.GetChaptersResourcesTotalSize();
            // Progress is finished bytes over total bytes, scaled by the upper value: 30 MB of 120
            // MB with an upper value of U gives (int)(0.25 × U). A zero total gives U directly.
            this.mTransTB.Progress = lTotalSize > 0 ? (int)(((double)this.GetChaptersResourcesFinishedSize()) / lTotalSize * TransParam.GetDownLoadFinishUpperValue) : TransParam.GetDownLoadFinishUpperValue;
            BackgroundWorker bcWorker = new BackgroundWorker();
            bcWorker.WorkerReportsProgress = true;
            bcWorker.DoWork += new DoWorkEventHandler(UpdateDownloadedProgress);
            bcWorker.RunWorkerCompleted += BcWorker_RunWorkerCompleted;
            bcWorker.RunWorkerAsync(mTransTB);
        }
        /// <summary>
        /// The state is written from the two worker flags as they stand now, without waiting for
        /// those workers. A worker still running, or one that failed, leaves its flag false, which
        /// yields Faied. Progress is then written as 100 in either case.
        /// </summary>
        private void BcWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(mDownloadThumbSuccessFlg == true && mDownloadCommonFileSuccessFlg == true)
            {
                mTransState = TransferState.Transferred;
            }
            else
            {
                mTransState = TransferState.Faied;
            }
            // 教材状态改为下载成功，需要检查封面下载是否成功，下载公共资源是否成功。
            mTransTbDAOper.UpdateTransferTextBooksInfoState(new TransferTextbookModel()
            {
                ID = mTransTB.ID,
                UserID = mTransTB.UserID,
                State = (int)mTransState
            });
            this.UpdateTransStateTypeByID(mTransTB.UserID, 100);
        }
        private void UpdateDownloadedProgress(object sender, DoWorkEventArgs e)
        {
            // After a cancel, the progress is not recalculated or stored.
            if(mIsCancel)
            {
                return;
            }

            if(!mIsCancel)
            {
                long lResFinishedSize = this.GetChaptersResourcesFinishedSize();
                long lResTotalSize = this.GetChaptersResourcesTotalSize();
                this.mTransTB.Progress = lResTotalSize > 0 ? (int)(((double)lResFinishedSize) / lResTotalSize * ((double)TransParam.GetDownLoadFinishUpperValue)) : TransParam.GetDownLoadFinishUpperValue;
                // Only progress strictly above 0 and not equal to 100 is written back with the
                // Transfer state; 0 and 100 leave the stored values alone.
                if(mTransTB.Progress > 0 && mTransTB.Progress != 100)
                {
                    mTransTB.State = (int)TransferState.Transfer;
                    this.UpdateTransStateTypeByID(mTransTB.UserID, mTransTB.Progress);
                }
            }
        }

        /// <summary>
        /// When failed files exist, the fail count goes up, the book is marked failed and
        /// bRemoveFlg is set. The book is then deleted or re-downloaded; the re-download calls Work
        /// synchronously on this thread. The return value is true on every path.
        /// </summary>
        private bool DealFailTB(ref bool bRemoveFlg)
        {
            LogUtil.WriteDebug(mClassPath + "开始下载失败文件---" + mTransTB.Name);
            //检查是否有下载失败的情况
            if(IsExistsFailed())
            {
                //标记下载失败书籍数加1 
                ++mTansBookRecordsOper.FailCount;
                // 数据状态置为下载失败
                mTBInfoMgr.SetStateInFailed();
                bRemoveFlg = true;
                // A manual cancel and the default delete flag both remove the failed record.
                // Otherwise the files are deleted and progress is reset so Work starts over.
                if(mIsCancel || DownloadFailedDelMyBookFlg)
                {
                    // 如果手动取消则从数据中删除掉该数据
                    mTransTbDAOper.DeleteTransferTextBooksInfoById(mTransTB.ID, mTransTB.UserID, TransferState.Faied);
                }
                else
                {
                    // 删除文件
                    mTBFileOper.DeleteDownloadFilesByIds("", mTransTB.ID);
                    // 重新下载文件
                    mTransTB.Progress = TransParam.cTransferInitProgress;
                    mTransTB.State = (int)TransferState.Transfer;
                    // 重新下载
                    Work();
                }
            }
            else
            {
                LogUtil.WriteDebug(mClassPath + "没有检查到失败的文件");
            }
            return true;
        }

        private void RetryDownload()
        {
            // 因为重试下载移到Bookoperation之前所有不存在目录数据被删除情况
            bool bBookIsRetry = false;
            // 重试
            ShowCustomMessageBoxView oView = new ShowCustomMessageBoxView();
            // Invoke is synchronous, so the dialog's answer is in bBookIsRetry before the check
            // below. A NO result selects the reset branch.
            Application.Current.Dispatcher.Invoke(new Action(delegate {
                if(oView.ShowMessageBoxOfSelectView(TipMessageParam.ResourceLoadErrMsg, 5000, "提示", new Window(), System.Windows.WindowStartupLocation.CenterScreen) == (int)ReturnResult.NO)
                {
                    bBookIsRetry = true;
                }
            }));
            if(bBookIsRetry)
            {
                // The reset branch restores the initial progress, re-adds the transfer record if
                // it is missing and trims the download files before moving on.
                mTransTB.Progress = TransParam.cTransferInitProgress;
                // 如果记录不存在，则添加
                mTransTbDAOper.AddTransferTextBooksInfo(mTransTB.Trans2TextBook());
                //删除下载文件夹中的文件
                DeleteTBDownloadResFiles();
                LogUtil.WriteDebug(mClassPath + " >StartNextTBDownload 教材被删除; 删除下载失败的教材");
                StartNextTBDownload(); //启动当前教材下载
            }
            else
            {
                // Both branches end in StartNextTBDownload; this one first tells listeners that
                // the download count changed.
                NotifyDownloadCountCallBack?.Invoke();
                LogUtil.WriteDebug(mClassPath + " >StartNextTBDownload 当前教材刷新再次下载");
                StartNextTBDownload(); //启动下一个教材下载
            }
            return;
        }
        private bool DealDownloadFailedFiles()
        {
            if(mIsCancel == false)
            {
                //检查是否有下载失败的情况
                int nReTryCount = 1;
                // With a count of 1 the loop runs once: if failures exist and this is the first
                // failure tip for the book, RetryDownload runs. The method returns true on every
                // path.
                for(int i = 0; i < nReTryCount; ++i)
                {
                    if(IsExistsFailed())
                    {
                        // 如果判断第一次下载失败则弹出重试对话框提示 
                        if(i == 0 && TransBookFormTipInfo.IsFristDLFailedTip(mTransTB.ID) == true)
                        {
                            RetryDownload();
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return true;
        }
        private bool GetDownloadFinish()
        {
            bool bRet = false;
            // A book whose chapters have no resource size counts as unfinished here, and its
            // progress is set straight to the upper value.
            if(GetChaptersResourcesTotalSize() > 0)
            {
                bRet = true;
            }
            else
            {
                // 教材没有进度资源显示更新进度
                mTransTB.Progress = TransParam.GetDownLoadFinishUpperValue;
            }
            return bRet;
        }
        private long GetChaptersResourcesTotalSize()
        {
            long chapterCount = 0;
            // Sums CalaOneChapterSize over the top-level chapters only.
            foreach(ChaptersModel chapter in mBookChapters)
            {
                chapterCount += CalaOneChapterSize(chapter);
            }

            return chapterCount;
        }
        private long GetChaptersResourcesFinishedSize()
        {
            long chapterCount = 0;
            foreach(ChaptersModel chapter in mBookChapters)
            {
                // Adds up FinishedSize of every transfer entry in each top-level chapter's list; a
                // null list adds nothing.
                var fileInfoList = GetChapterTransList(chapter);
                if(fileInfoList != null)
                {
                    foreach(TransferFileModel res in fileInfoList)
                    {
                        chapterCount += res.FinishedSize;
                    }
                }
            }

            return chapterCount;
        }
        private bool IsExistsFailed()
        {
            return mTansBookRecordsOper.IsExistsFailed(mTransTB.ID, mTransTB.UserID);
        }
        private int CountTransFailedFiles()
        {
            return mTansBookRecordsOper.CountTransFailedFiles(mTransTB.ID);
        }
        private bool CheckTBIsSuccess()
        {
            bool bRet = false;
            TransferDataAccess transDA = new TransferDataAccess(mTransTB);
            // All three must hold: not cancelled, no failed files and the transfer complete. Only
            // then are the style state and the success checks run.
            if((mIsCancel == false) && IsExistsFailed() == false && transDA.IsCompleted())
            {
                mTbDAOper.UpdateTransferBookStyleState(mTransTB.ID, 0, 100);
                bRet = transDA.CheckTBIsSuccess();
                // 如果没有检查到记录在检查远程的记录
                if(!bRet)
                {
                    LogUtil.WriteDebug(mClassPath + ">CheckTBIsSuccess 封面本地库没有检查到开始检查远程封面");
                    RemoteReader remoteReader = new RemoteReader(mTransTB.ID, mTransTB.Version, mTransTB.ProductID ?? "");
                    // The remote check on the resource root runs only when the local check fails.
                    bRet = remoteReader.CheckRemoteResource(mTransTB.TbResRootPath); //需要放在TransferDataAccess中
                }
            }
            return bRet;
        }
        private bool DownloadCompleted(string bookId, string userId)
        {
            bool redVal = false;
            int chapCount = 0, finishedCount = 0;

            foreach(var chaper in mBookChapters)
            {
                chapCount++;
                if(DownloadChapterCompleted(chaper.ID) == true)
                {
                    finishedCount++;
                }
            }

            // Every top-level chapter must be complete and there must be at least one, so a book
            // with no chapters returns false. With 4 chapters and 3 complete, the result is false.
            if(chapCount == finishedCount && finishedCount > 0)
            {
                mResDAOper.SetreCreationBackground(bookId);
                redVal = true;
            }

            return redVal;
        }
        private void SaveDownloadedChaptersStateToLocal(IEnumerable<ChaptersModel> treeChapters)
        {
            foreach(var chapterMdl in treeChapters)
            {
                SaveChapterState(chapterMdl);
                SaveDownloadedChaptersStateToLocal(chapterMdl.subChapters);
            }
        }
        private void SaveChapterState(ChaptersModel chapterMdl)
        {
            // Only chapters marked Transferred are saved. A failed save falls back to Faied when
            // the chapter row exists, and throws when it doesn't.
            if(chapterMdl.DownloadState == TransferState.Transferred)
            {
                if(mTransChaptersDAOper.SaveChapterState(chapterMdl.ID, TransferState.Transferred) == false)
                {
                    // 校验结合失败的，可能是考虑到为章节中没有资源的而都没有添加
                    if(mTransChaptersDAOper.IsExistsChapter(chapterMdl.ID))
                    {
                        mTransChaptersDAOper.SaveChapterState(chapterMdl.ID, TransferState.Faied);
                    }
                    else
                    {
                        throw new Exception("保存教材章节的状态信息失败");
                    }
                }
            }
        }
        public void UpdateTransStateTypeByID(string userId, int nTransProgress)
        {
            // The cached catalogue progress is updated synchronously. The database write runs
            // through delegate BeginInvoke, so this method returns before the row changes.
            mTransFileOper.ChangeProgressForXjplayerData(userId, mTransTB.ID, mTransTB.ProductID); //缓存教材目录的进度
            Action oActionUpdate = new Action(delegate () {
                mTransTbDAOper.UpdateTransferProgessById(new TransferTextbookModel() { UserID = userId, ID = mTransTB.ID, Progress = nTransProgress });
            });
            oActionUpdate.BeginInvoke(null, null);
        }

        //删除某一本书
        internal bool CancelDownloadTextBookByTBId(string tbId)
        {
            bool bRet = false;

            // Both branches cancel the queued files and delete the directory using this instance's
            // book ID; tbId is used only for the database lookup in the second branch.
            if(mTBInfoMgr.GetState() == TransferState.Transfer || mTBInfoMgr.GetState() == TransferState.Waiting)  //找到这本书,并且是它的状态是传输中
            {
                mTransFileOper.CancelTransFilesByTbId(mTransTB.ID);
                mIsCancel = true;
                mTBFileOper.DeleteDownloadDir();
                bRet = true;
            }
            else   //临时解决删除不掉处于等待状态的下一本书
            {
                TransferTextbookModel transModelTmp = mTransTbDAOper.GetTransferBookIsExists(tbId: tbId);
                // Covers a book whose in-memory state is neither Transfer nor Waiting but whose
                // database record is still Waiting.
                if(transModelTmp != null && transModelTmp.State == (int)TransferState.Waiting)
                {
                    mTransFileOper.CancelTransFilesByTbId(mTransTB.ID);
                    mIsCancel = true;
                    mTBFileOper.DeleteDownloadDir();
                    bRet = true;
                }
            }
            return bRet;
        }

        // 获取下一个书的下载
        private TBDownloadOperate GetNextDownloadBookOperate()
        {
            // A null ID or the StrObjNull marker means nothing is queued. A record without chapter
            // models also yields null. Building the operator creates that book's directory.
            TBDownloadOperate retVal = null;
            string strNextTBId = mTransTbDAOper.GetFirstTransTBId(mTransTB.UserID);
            if(strNextTBId != null && strNextTBId != TransParam.StrObjNull)
            {
                TransferTextbookModel transModel = mTransTbDAOper.GetTrasnTbByID(strNextTBId, mTransTB.UserID);
                if(transModel != null)
                {
                    IEnumerable<ChaptersModel> chapterModel = mTansBookRecordsOper.GetChapterModelById(transModel.ID);
                    if(chapterModel != null)
                    {
                        retVal = new TBDownloadOperate(transModel, chapterModel);
                    }
                }
            }
            return retVal;
        }

        //启动下一个书的下载
        private void StartNextTBDownload()
        {
            // 查看记录是否还存在
            if(mTransTbDAOper.IsExistsTransferBook(mTransTB.ID, mTransTB.UserID, TransferState.Faied, TransferState.Transferred))
            {
                // If the record still exists, its chapters and the book itself are marked
                // Transferred with the success progress before the queue moves on.
                mTransTB.Progress = TransParam.GetDownLoadSuccessValue;
                mTransTbDAOper.UpdateChaptersInfoState(mTransTB.ID, (int)TransferState.Transferred);
                // 教材状态改为下载成功，需要检查封面下载是否成功，下载公共资源是否成功。
                mTransTbDAOper.UpdateTransferTextBooksInfoState(new TransferTextbookModel()
                {
                    ID = mTransTB.ID,
                    UserID = mTransTB.UserID,
                    State = (int)TransferState.Transferred,
                    Progress = mTransTB.Progress
                });
            }


            // 查询当前用户是否需要更新的的数据
            TBDownloadOperate tnBook = GetNextDownloadBookOperate();
            // The next book is looked up before this book's task is removed. It inherits the
            // delete flag and both callbacks before it is registered.
            mTansBookRecordsOper.RemoveTBDownloadTask(mTransTB.ID);
            if(tnBook != null)
            {
                tnBook.DownloadFailedDelMyBookFlg = this.DownloadFailedDelMyBookFlg;
                tnBook.RefreshThumbCallBack = this.RefreshThumbCallBack;
                tnBook.RemoveTBFromMyTextBookCallBack = this.RemoveTBFromMyTextBookCallBack;
                mTansBookRecordsOper.AddTBDownloadTask(tnBook); //保存下一个教材
            }

            // Runs after the hand-over, so a cancelled or removed book has its backup restored or
            // cleared.
            CheckAndRevertBackupData();

            // 保存教材已经下载完成
            if((mTBInfoMgr.GetStateInTransferred() == true) && (SaveDownloadedTransTextBookInfo(mTransTB.UserID, mTransTB.ID, mBookChapters) == true))
            {
                // The success line is logged only when cache logging is on. Failed books are
                // logged separately below.
                if(ServiceLocator.GetService<TransferNetConfig>().IsCacheLog)
                {
                    LogUtil.WriteDebug(mClassPath + " >StartNextTBDownload 当前下载下一个教材:" + mTransTB.Name);
                }
            }
            else
            {
                if(mTBInfoMgr.GetStateInTransferred() == false)
                {
                    LogUtil.WriteDebug(mClassPath + ">StartNextTBDownload ERR 5 教材全部下载失败");
                }
            }
            NotifyDownloadCountCallBack?.Invoke();
        }

        // 删除本地记录主要是TXT和图片的文件
        internal void DeleteTBDownloadResFiles()
        {
            // With caching disabled, nothing is measured or deleted.
            if(TbConfigConstant.IsCachedEnabled == false)
            {
                return;
            }
            try
            {
                long dirSize = mTBFileOper.GetDownloadDirSize();

                // The directory size is added to a running total. When the add reports false, the
                // download directory is deleted and the total reset to 0. Errors are only logged.
                if(TransDownloadInfos.AddDownloadDirSize(dirSize) == false)
                {
                    mTBFileOper.DeleteDownloadDir();
                    TransDownloadInfos.SetDownloadDirSize(0);
                }
            }
            catch(BaseException baseErr)
            {
                LogUtil.WriteDebug(mClassPath + ">DeleteTBDownloadResFiles message->" + baseErr.Message);
            }
            catch(Exception err)
            {
                LogUtil.WriteDebug(mClassPath + ">DeleteTBDownloadResFiles message->" + err.Message);
            }
        }
        private void CheckAndRemoveBackupData()
        {
            // Only updates roll back common files, and a failure is logged without stopping the
            // download.
            if(IsUpdate)
            {
                try
                {
                    TransFileCommonHelper transHlper = new TransFileCommonHelper(mTransTB);
                    transHlper.RollbackRemoveCommon();
                }
                catch(Exception ex)
                {
                    TrackerUtils.CatchLog(mClassPath,  ex);
                }
            }
        }
        internal void CheckAndRevertBackupData()
        {
            // Acts when the book is cancelled or its directory is missing. An update reverts the
            // backup, a new download removes the backup directory, and a cancel also deletes the
            // download directory.
            if(mIsCancel || mTBFileOper.CheckBookDirIsExist() == false)
            {
                try
                {
                    TransFileCommonHelper transHlper = new TransFileCommonHelper(mTransTB);
                    if(IsUpdate)
                    {
                        transHlper.RevertRemoveCommon();
                    }
                    else
                    {
                        transHlper.RemoveBackCommonDirectory();
                    }
                    if(mIsCancel)
                    {
                        mTBFileOper.DeleteDownloadDir();
                    }
                }
                catch(Exception ex)
                {
                    TrackerUtils.CatchLog(mClassPath,  ex);
                }
            }
        }

        internal bool CheckIsUpdate()
        {
            return IsUpdate;
        }
        private bool SaveResourcesInfo(string tbId)
        {
            // Resources are saved from the top-level chapter list together with this book's model.
            return mUserResDAOper.InitSaveResources(mBookChapters.ToList(), mTransTB);
        }
        internal bool SuspendDownloadTb()
        {
            bool bRet = false;
            return bRet;
        }
        internal bool ResumeDownloadTb()
        {
            bool bRet = false;
            return bRet;
        }
        private void SpeedTimerOnTick(object sender)
        {
            // Speed is the finished-size change since the last call: from 4,000,000 to 4,500,000
            // bytes gives 500,000. The first call reports the whole finished size.
            var speed = GetChaptersResourcesFinishedSize() - mBeforFinishSize;
            mBeforFinishSize = GetChaptersResourcesFinishedSize();
            mTBInfoMgr.SetAllSpeed(speed);
        }

        private async Task<List<ResourcesModel>> GetUpdateResData(string tbid, string chapterIds, long tbVersion, long resVersion)
        {
            List<ResourcesModel> lstResources = new List<ResourcesModel>();
            TransferTextbookModel tbModel = mTransTbDAOper.GetTrasnTbByID(tbid, mTransTB.UserID);
            TransferFileOperation transferFileOper = new TransferFileOperation(tbModel);

            // The resource JSON is requested with the book's version, resource version and
            // encryption value, and is parsed only when it is not blank.
            string resJsonData = await ServiceLocator.GetService<IBookDataService>().GetTBResourceAddr(tbModel.ID, tbModel.Version, tbModel.ResVersion.ToString(), tbModel.AnandEncryption);
            if(!string.IsNullOrWhiteSpace(resJsonData))
            {
                BookDataManage.GetInstance().Save(tbModel.ID, resJsonData);
                LstResDataTransferMachine lstResDataOper = new LstResDataTransferMachine(tbModel.ID, tbModel.ProductID, tbModel.Category);
                lstResources = lstResDataOper.TransferLstDatas(chapterIds);
            }

            foreach(var resRow in lstResources)
            {
                // Each comma-separated URL is reported without its extension, so "a/b.mp3,c/d.png"
                // logs and notifies "a/b" and "c/d". A resource without URLs falls back to its
                // single URL.
                int urlCount = resRow.URLs?.Split(new string[] { @"," }, StringSplitOptions.RemoveEmptyEntries).Count() ?? 0;
                for(int i = 0; i < urlCount; i++)
                {
                    LogUtil.WriteDebug("扫描资源：" + resRow.URLs.Split(new string[] { @"," }, StringSplitOptions.RemoveEmptyEntries)[i].Substring(0, resRow.URLs.Split(new string[] { @"," }, StringSplitOptions.RemoveEmptyEntries)[i].LastIndexOf('.')));
                    NotifySelectedStr(StringParam.DataAnalysis + resRow.URLs.Split(new string[] { @"," }, StringSplitOptions.RemoveEmptyEntries)[i].Substring(0, resRow.URLs.Split(new string[] { @"," }, StringSplitOptions.RemoveEmptyEntries)[i].LastIndexOf('.')));
                }
                if(urlCount <= 0 && !string.IsNullOrEmpty(resRow.URL))
                {
                    LogUtil.WriteDebug("扫描资源：" + resRow.URL.Substring(0, resRow.URL.LastIndexOf('.')));
                    NotifySelectedStr(StringParam.DataAnalysis + resRow.URL.Substring(0, resRow.URL.LastIndexOf('.')));
                }
            }
            // Update resources are read from the temporary chapter file and added one at a time,
            // each awaited in turn. This runs even when the JSON was blank.
            List<ChapterResources> updateRes = new ChapterResources(tbModel.ID, BookOpenParam.ResChapterTempFile, tbModel.ProductID, new UserModel(), resVersion, tbModel.Category, true).GetResourceListFromPfv();
            foreach(var res in updateRes)
            {
                await transferFileOper.AddUpdateResFromFile(res);
            }
            UpdateResConfigFileModel updateRs = new UpdateResConfigFileModel(tbModel.ID, tbVersion, resVersion, tbModel.TempDir, tbModel.ResVersion, tbModel.Version);
            updateRs.Run();

            // Resources that the update config filters out for the given chapters are removed
            // before the list is returned.
            lstResources.RemoveAll(o => updateRs.FilterResDatas(o, chapterIds));

            return lstResources;
        }
        private List<ResourcesModel> BackupUpdateResData()
        {
            List<ResourcesModel> backupResList = new List<ResourcesModel>();
            // Non-update downloads return an empty list.
            if(this.IsUpdate)
            {
                BackupBookService backOper = new BackupBookService();
                List<TextBookUpdateDiffModel> backupDicts = backOper.GetChapterResList(BookOpenParam.ResConfigFilRemote, BookOpenParam.ResConfigFile);
                if(backupDicts != null)
                {
                    foreach(TextBookUpdateDiffModel backupModel in backupDicts)
                    {
                        // Each backed-up file is taken off the update transfer list by file name,
                        // and the matching resources for its chapter and local path are collected.
                        mTransFileOper.RemoveByFileName(new TransferFileOperation(mTransTB).UpdateKey, System.IO.Path.GetFileName(backupModel.Remote));
                        LogUtil.WriteDebug("RemoveByFileName :" + backupModel.Remote);
                        backupResList.AddRange(mResDAOper.GetResListByChapterIdAndUrl(backupModel.ChapterId, backupModel.Local,
                            TextBookFileHelper.GetTransFileParentPath(mTransTB.Category)));
                    }
                }
            }
            return backupResList;
        }
    }
}
