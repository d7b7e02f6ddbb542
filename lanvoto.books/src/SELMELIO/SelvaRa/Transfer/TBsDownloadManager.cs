/*
 * Downloads textbooks for the current user. It fetches book and chapter data from the server,
 * writes transfer records, and hands each book to a TBDownloadOperate obtained from the
 * TransferTBRecordOperate held in mTransTBsRecords. That operator downloads the book file, and in
 * the first DownloadTextBookFiles overload the chapter resources follow in DownloadResourcesFiles.
 * Work runs on thread-pool tasks, and UI updates go through the callback properties, Dispatcher
 * and AppGlobal.SynchronizationContext. Shared state lives in AppGlobal (DownloadingTBCount,
 * BTSCount, chapter caches) and in _countDown: both download overloads enqueue the book id there,
 * and DownloadResourcesFiles dequeues it. ReSetCallBack must run on an operator before its
 * download starts, and the cancel, suspend and delete paths suspend the operator before they
 * remove the book folder and its .tms file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SELMELIO.Common;
using SELMELIO.Common.BookMark;
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using lanvoto.models.BooksStructure.LantevanBookChapters;
using lanvoto.models.Helper;
using lanvoto.models.LantevanUserInfo;
using lanvoto.transfer;
using lanvoto.transfer.Common;
using lanvoto.utility.QueryCondition;
using lanvoto.utility.Services;

namespace SELMELIO.SelvaRa.Transfer
{
    #region

    internal partial class TBsDownloadManager
    {
        #region
        private static readonly object mClassPath;
        private object mTBInfoMgr;
        /// <summary>
        /// Held as object and cast back to TransferTBRecordOperate at every use. It is the source
        /// of the per-book TBDownloadOperate instances returned by SaveTransInfo and GetTBOperate,
        /// of the downloading-chapter lists and of the downloading count.
        /// </summary>
        private object mTransTBsRecords;

        /// <summary>
        /// Data handles for transfer records. mTransTBDAOper stores rows keyed by user, book and
        /// TransferType, which InsertTansferTextBookInfo reads with Exist and
        /// GetTBTransferInfoByTBIdAndType and writes with AddOrEditTransferInfo.
        /// mTransChaptersDAOper answers whether any chapter is still downloading and deletes
        /// chapter rows.
        /// </summary>
        private object mTransTBDAOper;
        private object mTransChaptersDAOper;

        private object mTbDAOper;
        private object mChaptersDAOper;
        private object mResDAOper;
        private object mUserResDAOper;

        /// <summary>
        /// Open-book history rows. The delete path, the downloading branch of cancel, suspend and
        /// DeleteTbSDFFiles clear them for a book, so a later download does not start with old
        /// reading history.
        /// </summary>
        private object mOpenBookHistoryOper;

        private object mBookmarkDA;

        /// <summary>
        /// File-list rows for a book. They are cleared by FileDeleteByTbID alongside the history
        /// rows in the delete, cancel and suspend paths.
        /// </summary>
        private object mTbFileOper;

        /// <summary>
        /// Callbacks set by the owner. ReSetCallBack copies them onto each download operator and
        /// puts stubs in place of the unset ones, and this class also invokes several of them
        /// directly with null checks.
        /// </summary>
        internal RefreshThumb RefreshThumbCallBack { get; set; }

        internal AddMyTextBook AddMyTextBookCallBack { get; set; }

        internal RemoveTBFromMyTextBook RemoveTBFromMyTextBookCallBack { get; set; }

        internal NotifyDownloadCount NotifyDownloadCountCallBack { get; set; }

        internal NotifyDownloadMessage NotificationMessageCallBack { get; set; }

        internal NotifyDownloadProgress NotificationDownloadProgressCallBack { get; set; }

        internal QuestionRetryDownloadFail QuestionRetryDownloadFailCallBack { get; set; }

        internal QuestionRetryResourceDownloadFail QuestionRetryResourceDownloadFailCallBack { get; set; }
        #endregion

        /// <summary>
        /// Each handle is stored as object and cast back to the same concrete type wherever it is
        /// used, so changing the type created here means changing every matching cast.
        /// </summary>
        public TBsDownloadManager()
        {
            mTransTBsRecords = new TransferTBRecordOperate();
            mTransTBDAOper = new TransferTBOperate();
            mTransChaptersDAOper = new TransferChaptersOperate();
            mChaptersDAOper = new ChaptersOperate();
            mResDAOper = new ResourcesOperate();
            mOpenBookHistoryOper = new OpenBookHistoryOperate();
            mTbFileOper = new TbFileOperate();
        }

        /// <summary>
        /// Fetches the book's server record, saves it through TransTBInfos and creates a transfer
        /// record with WaitDownload state and Download type through InsertTansferTextBookInfo. The
        /// tuple holds the success flag, the created record (null when none was made), and the
        /// trimmed server book and thumbnail paths. On a non-200 status only an error message is
        /// sent, nothing is stored, and both paths stay empty.
        /// </summary>
        internal Tuple<bool, TransferTextbookModel, string, string> SaveTextbookInfo(string tbId)
        {
            bool bRet = false;
            TransferTextbookModel trantb = null;
            //以教材id获取服务端教材信息
            var tbInfo = ServiceUtil.Post<TextbookModel, PostWrap<TbIdWrap>>(ServiceFactory.TextbookUrl,
                                                       new PostWrap<TbIdWrap> { data = new TbIdWrap { tbid = tbId } });

            // Both paths stay empty strings unless the call succeeds. Callers read them as Item3
            // and Item4.
            var serverBookPath = "";
            var serverThumPath = "";

            // Status is compared as a string, so any value other than "200" takes the error
            // branch.
            if (tbInfo.status.Equals("200"))
            {
                new TransTBInfos().SaveTextbook(tbInfo.data);
                trantb = InsertTansferTextBookInfo(AppGlobal.CurrUserId, tbId,
                                                        TransferState.WaitDownload.GetHashCode(),
                                                        TransferType.Download.GetHashCode(), null);

                // The new row is shown and counted only when AddMyTextBookCallBack is set. Without
                // that callback, DownloadingTBCount stays unchanged and no count notice is sent,
                // even though the record was saved.
                if (trantb != null && AddMyTextBookCallBack != null)
                {
                    AddMyTextBookCallBack(new TextbookItem(trantb));
                    ++AppGlobal.DownloadingTBCount;

                    NotifyDownloadCountCallBack?.Invoke(AppGlobal.DownloadingTBCount);
                }
                serverBookPath = tbInfo.data.path;

                serverThumPath = tbInfo.data.thumbPath;
                // Trailing backslashes are removed first, then trailing slashes. "books/12/"
                // becomes "books/12", and "books/12/\" also ends as "books/12". A backslash that
                // sits before a final slash remains, so "books/12\/" becomes "books/12\".
                serverBookPath = serverBookPath.TrimEnd('\\');
                serverBookPath = serverBookPath.TrimEnd('/');
                serverThumPath = serverThumPath.TrimEnd('\\');
                serverThumPath = serverThumPath.TrimEnd('/');
                bRet = true;
            }
            else
            {
                NotifyDownloadMessageFun(tbId, ProjectResources.TransferServiceGetTextbookInfoError, DownloadMsgEnum.Error);
            }
            return new Tuple<bool, TransferTextbookModel, string, string>(bRet, trantb, serverBookPath, serverThumPath);
        }

        /// <summary>
        /// Posts the book id to the chapter-tree service, registers each chapter id in AppGlobal,
        /// and runs TransChapterWithCheckState on every chapter before the list is stored for the
        /// book. A non-200 status or an empty chapter list sends an error message and returns false
        /// with nothing stored. Otherwise the result is true only when AddOrUpdateChaptersInfo
        /// returns exactly 1.
        /// </summary>
        internal bool SaveChaptersInfo(string tbId)
        {
            var chaptersInfo = ServiceUtil.Post<ChaptersModel,
                                                   PostWrap<TbIdWrap>>(ServiceFactory.FindChaptersTreeUrl, new PostWrap<TbIdWrap>
                                                                                                                     {
                                                                                                                         data =
                                                                                                                             new TbIdWrap
                                                                                                                                 { tbid = tbId }
                                                                                                                     });
            // The status check comes first, so an empty list is only reported for a successful
            // call.
            if (!chaptersInfo.status.Equals("200"))
            {
                NotifyDownloadMessageFun(tbId, ProjectResources.TransferServiceChapterInfoError, DownloadMsgEnum.Error);
                return false;
            }
            else if (chaptersInfo.data.Chapters.Count < 1)
            {
                NotifyDownloadMessageFun(tbId, ProjectResources.TransferServiceNoChapterInfo, DownloadMsgEnum.Error);
                return false;
            }

            foreach (var chapterModel in chaptersInfo.data.Chapters)
            {
                // Chapters with a null or empty id are not registered in AppGlobal, but they are
                // still transformed and stored with the rest.
                if (!string.IsNullOrEmpty(chapterModel.id))
                {
                    SELMELIO.Common.AppGlobal.AddChaptersInfo(chapterModel.id);
                }
                SELMELIO.Utilities.HandleChapters.TransChapterWithCheckState(chapterModel);
            }

            // The explicit cast requires the service's Chapters collection to be a
            // List<ChaptersModel>; any other collection type throws InvalidCastException here.
            return ((ChaptersOperate)mChaptersDAOper).AddOrUpdateChaptersInfo(tbId, (List<ChaptersModel>)chaptersInfo.data.Chapters) == 1;
        }


        /// <summary>
        /// Chooses which model to save as the transfer record for this user, book and type, writes
        /// it with AddOrEditTransferInfo and returns the stored model. A model known to
        /// mTransTBsRecords replaces the argument outright; otherwise a stored row of the same type
        /// is compared field by field. A stored Read row is then compared against whatever model is
        /// left. When no model remains, the book is fetched from the server instead, and the result
        /// is null if that fetch does not return status 200.
        /// </summary>
        internal TransferTextbookModel InsertTansferTextBookInfo(string userId, string tbId, int state, int type,
                                                                 TransferTextbookModel textbookInfo)
        {
            // When the records object knows this user, book and type, its model replaces the
            // caller's argument even if the argument was non-null. A null result there leaves the
            // server fetch below as the source.
            if (((TransferTBRecordOperate)mTransTBsRecords).Exist(userId, tbId, type))
            {
                TransferTextbookModel tmpTextbookInfo;
                tmpTextbookInfo = ((TransferTBRecordOperate)mTransTBsRecords).GetTimeStampByTBId(userId, tbId, type);
                textbookInfo = tmpTextbookInfo == null ? null : tmpTextbookInfo;
            }
            else if (((TransferTBOperate)mTransTBDAOper).Exist(userId, tbId, type))
            {
                TransferTextbookModel tmpTextbookInfo;
                tmpTextbookInfo = ((TransferTBOperate)mTransTBDAOper).GetTBTransferInfoByTBIdAndType(userId, tbId, type);
                if (tmpTextbookInfo != null)
                {
                    tmpTextbookInfo.IsNew = false;
                    TransferTextbookModel tmpTextbookInfo2;
                    // Fifteen fields are compared. If the caller passed null, the result is null.
                    // If every field equals the stored row, the stored row (with IsNew false) is
                    // used. Any difference keeps the caller's model so its values are written.
                    tmpTextbookInfo2 = textbookInfo == null
                                           ? null
                                           : ((textbookInfo.ModelName == tmpTextbookInfo.ModelName &&
                                               textbookInfo.TBName == tmpTextbookInfo.TBName &&
                                               textbookInfo.LatestVersion == tmpTextbookInfo.LatestVersion &&
                                               textbookInfo.SubjectCode == tmpTextbookInfo.SubjectCode &&
                                               textbookInfo.SubjectName == tmpTextbookInfo.SubjectName &&
                                               textbookInfo.PhaseCode == tmpTextbookInfo.PhaseCode &&
                                               textbookInfo.PhaseName == tmpTextbookInfo.PhaseName &&
                                               textbookInfo.PublisherCode == tmpTextbookInfo.PublisherCode &&
                                               textbookInfo.PublisherName == tmpTextbookInfo.PublisherName &&
                                               textbookInfo.Grade == tmpTextbookInfo.Grade &&
                                               textbookInfo.Volume == tmpTextbookInfo.Volume &&
                                               textbookInfo.Edition == tmpTextbookInfo.Edition &&
                                               textbookInfo.Path == tmpTextbookInfo.Path &&
                                               textbookInfo.ThumbNail == tmpTextbookInfo.ThumbNail &&
                                               textbookInfo.ThumbTimestamp == tmpTextbookInfo.ThumbTimestamp)
                                                  ? tmpTextbookInfo
                                                  : textbookInfo);
                    textbookInfo = tmpTextbookInfo2.IsNull() ? null : tmpTextbookInfo2;
                }
            }
            // This check runs after both branches above, so a stored Read-type row is compared
            // against the model they left, even when the requested type is Download. Its result
            // can again replace or null out that model.
            if (((TransferTBOperate)mTransTBDAOper).Exist(userId, tbId, TransferType.Read.GetHashCode()))
            {
                var tmpTextbookInfo =
                        ((TransferTBOperate)mTransTBDAOper).GetTBTransferInfoByTBIdAndType(userId, tbId,
                                                                                           TransferType.Read.GetHashCode
                                                                                               ());
                if (tmpTextbookInfo != null)
                {
                    tmpTextbookInfo.IsNew = false;
                    var tmpTextbookInfo2 = textbookInfo == null
                                               ? null
                                               : ((textbookInfo.ModelName == tmpTextbookInfo.ModelName &&
                                                   textbookInfo.TBName == tmpTextbookInfo.TBName &&
                                                   textbookInfo.LatestVersion == tmpTextbookInfo.LatestVersion &&
                                                   textbookInfo.SubjectCode == tmpTextbookInfo.SubjectCode &&
                                                   textbookInfo.SubjectName == tmpTextbookInfo.SubjectName &&
                                                   textbookInfo.PhaseCode == tmpTextbookInfo.PhaseCode &&
                                                   textbookInfo.PhaseName == tmpTextbookInfo.PhaseName &&
                                                   textbookInfo.PublisherCode == tmpTextbookInfo.PublisherCode &&
                                                   textbookInfo.PublisherName == tmpTextbookInfo.PublisherName &&
                                                   textbookInfo.Grade == tmpTextbookInfo.Grade &&
                                                   textbookInfo.Volume == tmpTextbookInfo.Volume &&
                                                   textbookInfo.Edition == tmpTextbookInfo.Edition &&
                                                   textbookInfo.Path == tmpTextbookInfo.Path &&
                                                   textbookInfo.ThumbNail == tmpTextbookInfo.ThumbNail &&
                                                   textbookInfo.ThumbTimestamp == tmpTextbookInfo.ThumbTimestamp)
                                                      ? tmpTextbookInfo
                                                      : textbookInfo);
                    textbookInfo = tmpTextbookInfo2.IsNull() ? null : tmpTextbookInfo2;
                }
            }

            if (textbookInfo != null)
            {
                // IDKey is set to the book id before saving, both here and for the model built
                // from server data below.
                textbookInfo.IDKey = textbookInfo.TBId;
                return (TransferTextbookModel)((TransferTBOperate)mTransTBDAOper).AddOrEditTransferInfo(userId,
                                                                                                         textbookInfo,
                                                                                                         state,
                                                                                                         type);
            }

            // Fallback when no model is left: the server's book data is fetched again and mapped
            // into a fresh TransferTextbookModel.
            var tbInfo = ServiceUtil.Post<TextbookModel, PostWrap<TbIdWrap>>(ServiceFactory.TextbookUrl,
                                                  new PostWrap<TbIdWrap> { data = new TbIdWrap { tbid = tbId } });

            if (tbInfo.status.Equals("200"))
            {
                var localTb = DAO<TextbookModel>.FindFirstBy(x => x.tbid.Equals(tbInfo.data.tbid));
                if (!localTb.IsNull())
                {
                    // When a local TextbookModel row with the same tbid exists, its Capacity
                    // overwrites the server value, so the saved record keeps the locally stored
                    // Capacity.
                    tbInfo.data.Capacity = localTb.Capacity;
                }

                var m = new TransferTextbookModel();
                m.MapFrom(tbInfo.data);
                m.IDKey = m.TBId;
                return (TransferTextbookModel)((TransferTBOperate)mTransTBDAOper).AddOrEditTransferInfo(userId, m, state, type);
            }
            // Null tells callers such as SaveTextbookInfo that no record was created; they skip
            // the UI row and count update in that case.
            return null;
        }

        /// <summary>
        /// Posts a root request for the book's content tree, with fixed pid, deepLevel and type
        /// values, and returns the service result unchanged. Unlike the other service calls here it
        /// does not check status, so callers must.
        /// </summary>
        internal ChaptersModelList GetContentChaptersTree(string tbId)
        {
            var data = new PostWrap<RootWrap>
            {
                data = new RootWrap()
                {
                    tbid = tbId,
                    pid = "",
                    deepLevel = "-1",
                    type = "0"
                }
            };

            return ServiceUtil.Post<ChaptersModelList,
                PostWrap<RootWrap>>(ServiceFactory.FindContentTreeUrl, data);

        }

        /// <summary>
        /// Common route for user messages. It does nothing when NotificationMessageCallBack is
        /// unset, and Error is the default level.
        /// </summary>
        private void NotifyDownloadMessageFun(string tbid, string msg, DownloadMsgEnum downloadMsgEnum = DownloadMsgEnum.Error)
        {
            if (NotificationMessageCallBack != null)
            {
                NotificationMessageCallBack(tbid, msg, downloadMsgEnum);
            }
        }

        /// <summary>
        /// Starts a full download of one book on a background task and returns at once, after a
        /// synchronous limit check. Unless nStateFlg equals the Update state, book and chapter data
        /// are fetched and saved again. When isDownloadRes is true, chapter resources follow once
        /// the book file task has finished. Failures inside the task surface only through messages,
        /// the DownloadFail event, the failure event call and the log.
        /// </summary>
        internal void DownloadTextBookFiles(string tbId, int nType,
                                            IEnumerable<ChaptersModel> treeChapters, ref TransferTextbookModel transTB,
                                            bool isDownloadRes = true, int nStateFlg = 0)
        {
            // Default limit on books queued at once. It is replaced by the user's
            // MaxDownloadTextbook setting when that setting exists. If the stored value does not
            // parse, TryParse sets the limit to 0, and every request is then refused below.
            var maxDownloadTB = 10;

            if (NstService.Class.Exist(AppGlobal.CurrUserInfo, NstServiceName.MaxDownloadTextbook,
                                           NstServiceVersion.V1_0))
            {
                var sMaxCount = NstService.Class.Get(AppGlobal.CurrUserInfo, NstServiceName.MaxDownloadTextbook,
                                                        NstServiceVersion.V1_0);
                int.TryParse(sMaxCount, out maxDownloadTB);
            }

            // The limit is checked before this book is enqueued. With a limit of 10 and 10 books
            // already waiting, the request is refused with an Info message and nothing is queued
            // or saved.
            if (_countDown.WaitingCount >= maxDownloadTB)
            {
                NotifyDownloadMessageFun(tbId, ProjectResources.SingleUserMax + maxDownloadTB.ToString() + ProjectResources.BookCount, DownloadMsgEnum.Info);
                return;
            }

            // A ref parameter cannot be captured by a lambda, so the record is copied to a local
            // first. Replacements made inside the task do not flow back to the caller's transTB.
            TransferTextbookModel transTb = transTB;
            // StartNew with an async lambda returns a Task<Task> that is not awaited, so this
            // method neither waits for nor observes the download.
            Task.Factory.StartNew(async () =>
            {
                TBDownloadOperate tbOper = null;
                try
                {
                    // The id enters _countDown before any other work, so WaitingCount includes
                    // this book in later limit checks. DownloadResourcesFiles dequeues it.
                    _countDown.Enqueue(tbId);
                    // Merges the chosen tree through ProcessChapters before SaveTransInfo builds
                    // the operator from treeChapters.
                    CheckedAllChapters(treeChapters);

                    // An nStateFlg of 0 records the Download state; any other value is stored as
                    // the state itself.
                    var textbookInfo = InsertTansferTextBookInfo(AppGlobal.CurrUserId, tbId,
                                                                 nStateFlg == 0
                                                                     ? TransferState.Download.GetHashCode()
                                                                     : nStateFlg, nType, transTb);

                    if (textbookInfo != null)
                    {
                        transTb = textbookInfo;
                    }
                    // The report tag depends only on whether nType is the Download type; every
                    // other type is reported with the reading tag.
                    var tbString = nType == TransferType.Download.GetHashCode() ? "DandReadText" : "ReadText";
                    BookReporter.Report(AppGlobal.CurrUserId, tbId, AppGlobal.CurrPlatformName, tbString, 1);

                    //判断是否保存教材信息
                    if (nStateFlg != TransferState.Update.GetHashCode())
                    {
                        // SaveTextbookInfo inserts the record again with WaitDownload state and
                        // may raise AddMyTextBook and the count. The record it returns replaces
                        // textbookInfo below when it is non-null.
                        var rstTB = SaveTextbookInfo(tbId);
                        // On failure the count is refreshed and the retry question is raised, and
                        // the task then ends without creating an operator or starting any file
                        // download.
                        if (!rstTB.Item1)
                        {
                            //下载失败,添加重试
                            NotifyDownloadCountCallBack?.Invoke(_countDown.WaitingCount);
                            QuestionRetryDownloadFailCallBack?.Invoke();
                            return;
                        }
                        //保存教材目录（导出包的 chapters.json 由此而来）
                        SaveChaptersInfo(tbId);

                        // Only textbookInfo is replaced. transTb, which SaveTransInfo receives
                        // below, keeps the record from the earlier insert, while textbookInfo
                        // supplies the Path for the file download and the fields for the event
                        // call.
                        if (rstTB.Item2 != null)
                        {
                            textbookInfo = rstTB.Item2;

                            var atm = textbookInfo.LatestVersion;

                            if (textbookInfo.LatestVersion.Contains("."))
                            {
                                var versions = textbookInfo.LatestVersion.Split('.');
                                if (versions.Count() == 3)
                                {
                                    atm = versions[0] + "." + versions[1] + "." + versions[2] + atm;
                                }
                            }

                            // Device details are copied onto the shared AppGlobal.CurrUserInfo,
                            // with nulls replaced by empty strings. The failure event calls in
                            // this class later read TbVersion from there.
                            var os = SELMELIO.Common.BookMark.BookMarkCommon.GetOperatingSystemInfo();

                            AppGlobal.CurrUserInfo.TbVersion = atm;
                            AppGlobal.CurrUserInfo.Brand = os.Brand ?? "";
                            AppGlobal.CurrUserInfo.Model = os.Model ?? "";
                            AppGlobal.CurrUserInfo.OS = os.Platform ?? "";
                            AppGlobal.CurrUserInfo.OSVer = os.OSVersion ?? "";
                            AppGlobal.CurrUserInfo.ClientID = os.ClientId ?? "";

                            // Any exception from the event call is swallowed, so it cannot stop
                            // the download that follows.
                            try
                            {
                                DynamicCompile.toCallEventDynamicInf("DtpDownLoadTB",
                                                                      AppGlobal.CurrUserInfo.Id == null
                                                                          ? ""
                                                                          : AppGlobal.CurrUserInfo.Id,
                                                                      AppGlobal.CurrUserInfo.Name == null
                                                                          ? ""
                                                                          : AppGlobal.CurrUserInfo.Name,
                                                                      textbookInfo.SubjectName == null
                                                                          ? ""
                                                                          : textbookInfo.SubjectName,
                                                                      textbookInfo.PhaseCode == null
                                                                          ? ""
                                                                          : textbookInfo.PhaseCode,
                                                                      textbookInfo.Grade == null
                                                                          ? ""
                                                                          : textbookInfo.Grade,
                                                                      textbookInfo.Volume == null
                                                                          ? ""
                                                                          : textbookInfo.Volume,
                                                                      textbookInfo.Edition == null
                                                                          ? ""
                                                                          : textbookInfo.Edition,
                                                                      textbookInfo.TBId == null
                                                                          ? ""
                                                                          : textbookInfo.TBId,
                                                                      textbookInfo.TBName == null
                                                                          ? ""
                                                                          : textbookInfo.TBName,
                                                                      textbookInfo.PublisherName == null
                                                                          ? ""
                                                                          : textbookInfo.PublisherName,
                                                                      textbookInfo.PublisherCode == null
                                                                          ? ""
                                                                          : textbookInfo.PublisherCode,
                                                                      textbookInfo.CreatedAt == null
                                                                          ? ""
                                                                          : textbookInfo.CreatedAt,
                                                                      textbookInfo.UploadUserId == null
                                                                          ? ""
                                                                          : textbookInfo.UploadUserId,
                                                                      "DtpPC端教学" + AppGlobal.CurrUserInfo.ParentApp,
                                                                      "DtpPC端" + AppGlobal.CurrUserInfo.ParentApp,
                                                                      AppGlobal.CurrUserInfo.Id == null
                                                                          ? ""
                                                                          : AppGlobal.CurrUserInfo.Id,
                                                                      AppGlobal.CurrUserInfo.Name == null
                                                                          ? ""
                                                                          : AppGlobal.CurrUserInfo.Name,
                                                                      DateTime.Now.ConvertToLongString().ReplaceNullWithEmptyString(),
                                                                      os.Brand,
                                                                      os.Model,
                                                                      os.Platform,
                                                                      os.OSVersion,
                                                                      os.ClientId == null
                                                                          ? ""
                                                                          : os.ClientId,
                                                                      atm);
                            }
                            catch { }

                        }
                    }
                    else
                    {
                        // Update path: book data is not fetched again. The shared count is raised
                        // from 0 to 1 so the update shows as an active download; a count that is
                        // already positive is left alone.
                        if (AppGlobal.DownloadingTBCount == 0)
                        {
                            ++AppGlobal.DownloadingTBCount;
                        }


                        // The change from WaitDownload to Downloading is posted to the captured
                        // SynchronizationContext when one exists, so bound UI sees it on its own
                        // thread. Without a context it is applied directly. Any other state is
                        // kept.
                        if (AppGlobal.SynchronizationContext != null)
                        {
                            AppGlobal.SynchronizationContext.Post(
                                o =>
                                transTb.OperatType = transTb.OperatType == TransferState.WaitDownload.GetHashCode()
                                                    ? TransferState.Downloading.GetHashCode()
                                                    : transTb.OperatType, null);
                        }
                        else
                        {
                            transTb.OperatType = transTb.OperatType == TransferState.WaitDownload.GetHashCode()
                                                     ? TransferState.Downloading.GetHashCode()
                                                     : transTb.OperatType;
                        }

                        // Dispatcher.Invoke blocks this task until the count callback has run on
                        // the dispatcher thread.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            NotifyDownloadCountCallBack?.Invoke(_countDown.WaitingCount);
                        }));
                    }


                    // SaveTransInfo returns the operator for this book, and ReSetCallBack then
                    // fills its callbacks. Both must precede the download call so the operator can
                    // report progress and failures.
                    tbOper = (TBDownloadOperate)((TransferTBRecordOperate)mTransTBsRecords).SaveTransInfo(tbId, treeChapters, transTb);
                    ReSetCallBack(tbOper);

                    // StopFlag is cleared so that a stop left over from an earlier run does not
                    // end this one at once. DownloadResourcesFiles checks it again between steps.
                    tbOper.StopFlag = false;
                    // Both branches download the book file with false as the last argument. With
                    // resources, the continuation starts DownloadResourcesFiles on another task
                    // and passes it the finished file task, whose status decides whether any
                    // chapter resources are fetched. The await here does not wait for that
                    // resource work.
                    if (!isDownloadRes)
                    {
                        var task = Task.Factory.StartNew(() => tbOper.DownloadTextbookFile(textbookInfo, textbookInfo.Path, false));
                        await task;
                    }
                    else
                    {
                        var task = Task.Factory.StartNew(() => tbOper.DownloadTextbookFile(textbookInfo, textbookInfo.Path, false));
                        task.ContinueWith(obj =>
                        {                            
                            new Task(() => DownloadResourcesFiles(textbookInfo.TBId, nType, obj, tbOper)).Start();
                        });
                        await task;
                    }
                }
                catch (Exception ex)
                {                    
                    // Failure handling runs on the dispatcher. The operator, if one was created,
                    // updates its state, the DownloadFail event is raised with transTb, and an
                    // error message carrying the exception text is shown.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (tbOper != null)
                        {
                            tbOper.TransInfoTBStateChanged();
                        }
                        SELMELIO.Common.AppGlobal.TransInfoTBEvent(MainView.TransanferCellRefresh.DownloadFail, transTb);
                        NotifyDownloadMessageFun(tbId, ProjectResources.DownTBContenFail + ":" + ex.Message,
                                                   DownloadMsgEnum.Error);
                    }));

                    // A failure event follows, using the same user and device fields plus the
                    // exception message and TbVersion. Errors from that call are ignored so that
                    // the log line below is still written.
                    var os = SELMELIO.Common.BookMark.BookMarkCommon.GetOperatingSystemInfo();
                    try
                    {
                        DynamicCompile.toCallEventDynamicInf("DtpDownLoadTBFail",
                                                      AppGlobal.CurrUserInfo.Id == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Id,
                                                      AppGlobal.CurrUserInfo.Name == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Name,
                                                      "DtpPC端教学" + AppGlobal.CurrUserInfo.ParentApp,
                                                      "DtpPC端" + AppGlobal.CurrUserInfo.ParentApp,
                                                      AppGlobal.CurrUserInfo.Id == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Id,
                                                      AppGlobal.CurrUserInfo.Name == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Name,
                                                      DateTime.Now.ConvertToLongString().ReplaceNullWithEmptyString(),
                                                      os.Brand,
                                                      os.Model,
                                                      os.Platform, os.OSVersion,
                                                      os.ClientId == null
                                                          ? ""
                                                          : os.ClientId,
                                                      ex == null
                                                          ? ""
                                                          : ex.Message,
                                                      AppGlobal.CurrUserInfo.TbVersion == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.TbVersion);
                    }
                    catch { }                    
                    
                    Logger.Error(ex.Message, ex);
                }
            });
        }

        /// <summary>
        /// Starts a download for a record the caller already holds, using the server book path it
        /// supplies and true as the last DownloadTextbookFile argument. No book or chapter data is
        /// fetched, no limit is checked and no resource phase follows. The record is saved again
        /// with state 0 and the Download type after the operator is created, and that saved model
        /// is what the file download receives.
        /// </summary>
        internal void DownloadTextBookFiles(TransferTextbookModel transTb, IEnumerable<ChaptersModel> treeChapters,
                                            string serverBookPath, string serverThumPath, int nStateFlg = 0)
        {
            var tbId = transTb.TBId;
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // The id is enqueued as in the other overload, so this book also counts toward
                    // WaitingCount while it runs.
                    _countDown.Enqueue(tbId);
                    CheckedAllChapters(treeChapters);
                    var tbOper = (TBDownloadOperate)((TransferTBRecordOperate)mTransTBsRecords).SaveTransInfo(tbId,
                                                                                                          treeChapters,
                                                                                                          transTb);

                    ReSetCallBack(tbOper);

                    transTb = (TransferTextbookModel)((TransferTBOperate)mTransTBDAOper).AddOrEditTransferInfo(
                        AppGlobal.CurrUserId, transTb, 0, TransferType.Download.GetHashCode());

                    await Task.Factory.StartNew(() => tbOper.DownloadTextbookFile(transTb, serverBookPath, true));
                }
                catch (Exception ex)
                {
                    // Errors show the raw exception message, without the DownTBContenFail prefix
                    // used by the other overload, and the operator is looked up by id here.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        ((TransferTBRecordOperate)mTransTBsRecords).GetTBOperate(tbId).TransInfoTBStateChanged();
                        NotifyDownloadMessageFun(tbId, ex.Message, DownloadMsgEnum.Error);
                    }));
                    Logger.Error(ex.Message, ex);
                }
            });
        }

        /// <summary>
        /// Copies the manager's callbacks onto the operator registered for the same book id, which
        /// is looked up again rather than taken from the argument. Each unset callback is replaced
        /// by a stub that does nothing, and the two retry questions by stubs that return false, so
        /// the operator can call them without null checks. Callbacks set on the manager later reach
        /// an operator only through another call here.
        /// </summary>
        private void ReSetCallBack(TBDownloadOperate oldTbDldOper)
        {
            var tbDldOper = ((TransferTBRecordOperate)mTransTBsRecords).GetTBOperate(oldTbDldOper.TransInfo.TBId);

            tbDldOper.RefreshThum = RefreshThumbCallBack == null ? (s, p) => { } : RefreshThumbCallBack;

            tbDldOper.AddMyTextBookToTransInfo = AddMyTextBookCallBack == null
                                                     ? s => { }
                                                     : AddMyTextBookCallBack;

            tbDldOper.RemoveTBFromMyTextBook = RemoveTBFromMyTextBookCallBack == null
                                                   ? s => { }
                                                   : RemoveTBFromMyTextBookCallBack;

            tbDldOper.NotifyDownloadCount = NotifyDownloadCountCallBack == null
                                                ? s => { }
                                                : NotifyDownloadCountCallBack;

            tbDldOper.NotificationMessage = NotificationMessageCallBack == null
                                                ? (s, s1, arg3) => { }
                                                : NotificationMessageCallBack;

            tbDldOper.NotificationDownloadProgress = NotificationDownloadProgressCallBack == null
                                                         ? s => { }
                                                         : NotificationDownloadProgressCallBack;

            tbDldOper.QuestionRetryDownloadFail = QuestionRetryDownloadFailCallBack == null
                                                      ? () => false
                                                      : QuestionRetryDownloadFailCallBack;

            tbDldOper.QuestionRetryResourceDownloadFail = QuestionRetryResourceDownloadFailCallBack == null
                                                              ? s => false
                                                              : QuestionRetryResourceDownloadFailCallBack;
        }

        /// <summary>
        /// Sends a count of zero through the count callback when one is set.
        /// </summary>
        private void SetDownloadingCount()
        {
            NotifyDownloadCountCallBack?.Invoke(0);
        }

        /// <summary>
        /// A null tree becomes an empty list, and the list is then merged by ProcessChapters.
        /// </summary>
        private void CheckedAllChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            var convertedData = new List<ChaptersModel>();
            var treeChaptersList = treeChapters == null ? convertedData : treeChapters.ToList();
            ProcessChapters(treeChaptersList);
        }

        /// <summary>
        /// Null, or a level with no checked node, gives false. Otherwise the result is true: a
        /// checked child level returns true early, and the loop also ends in true, so a checked
        /// node at the top level decides the result.
        /// </summary>
        internal bool IsExistCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            if (treeChapters == null)
            {
                return false;
            }

            //需要排查孙子节点，所以不用用食物链法则。直接一维数组递归循环。
            var results = from c in treeChapters where c.IsChecked == true select c;

            if (results.ToList().Count < 1)
            {
                return false;

                
            }
          
            foreach (var d in results)
            {
                var isExist = IsExistCheckedChapters(d.children);
                if (isExist == true)
                {
                    return isExist;
                }
            }
           
            return true;
        }

        /// <summary>
        /// Depth-first check that stops at the first node whose IsChecked is false. For a checked
        /// parent whose children are checked and then unchecked, it returns false on reaching the
        /// second child. An empty sequence counts as all checked, and a null argument throws
        /// because foreach needs a sequence.
        /// </summary>
        internal bool IsAllCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            var allChecked = true;

            foreach (var chapter in treeChapters)
            {
                if (chapter.IsChecked == false)
                {
                    return false;
                }

                if (chapter.children.IsNotNullAndAny())
                {
                    allChecked = IsAllCheckedChapters(chapter.children);

                    if (allChecked == false)
                    {
                        return allChecked;
                    }
                }
            }

            return allChecked;
        }

        /// <summary>
        /// Walks the tree and copies each chapter's state from AppGlobal.TbDownloads for this book
        /// onto the cached chapter info. Chapters missing from the cache are skipped, but their
        /// children are still visited.
        /// </summary>
        internal void SetChapterState(IEnumerable<ChaptersModel> treeChapters, string strTBId)
        {
            foreach (var chapter in treeChapters)
            {
                var chapterInfo = AppGlobal.GetChaptersInfo(chapter.id);
                if (!chapterInfo.IsNull())
                {
                    chapterInfo.tbCnChapterState = AppGlobal.TbDownloads[strTBId].States[chapter.id];
                }
                if (chapter.children.IsNotNullAndAny())
                {
                    SetChapterState(chapter.children, strTBId);
                }
            }
        }

        /// <summary>
        /// Deletes a book only when its OperatType is Downloaded; any other state returns false and
        /// changes nothing. The local folder and .tms file go first, then the file-list and history
        /// rows, then the record. The result is whatever DeleteDownloadedTextbook returns.
        /// </summary>
        internal bool DeleteDownloadedTextBook(TransferTextbookModel transTB, bool isOffline = false)
        {
            var bRet = false;

            if (transTB.OperatType == TransferState.Downloaded.GetHashCode())
            {
                try
                {
                    var sPath = AppClientConfig.ResourceDir + @"\" + AppGlobal.CurrUserId + @"\" + transTB.TBId;
                    if (!Directory.Exists(sPath))
                    { }
                    else
                    {
                        Directory.Delete(sPath, true);
                        var tmsPath = AppClientConfig.ResourceDir + @"\" + AppGlobal.CurrUserId + @"\" + transTB.TBId + ".tms";

                        
                        if (!File.Exists(tmsPath))
                        { }
                        else
                        {
                            File.Delete(tmsPath);
                        }

                        
                    }
                }
                catch
                { }

                //教材文件删除
                var jtFile = ((TbFileOperate)mTbFileOper).FileDeleteByTbID(AppGlobal.CurrUserId, transTB.TBId);
                var mhFile = ((OpenBookHistoryOperate)mOpenBookHistoryOper).DeleteByTBId(AppGlobal.CurrUserId, transTB.TBId);

                bRet = ((TransferTBRecordOperate)mTransTBsRecords).DeleteDownloadedTextbook(
                                                                                      AppGlobal.CurrUserId,
                                                                                      transTB.TBId,
                                                                                      TransferType.Download.GetHashCode(),
                                                                                      false);
                // The event call follows the deletion and its errors are ignored, so bRet is
                // unaffected.
                try
                {
                    DynamicCompile.toCallEventDynamicInf("DtpDownLoadTBDelete",
                                                                    AppGlobal.CurrUserInfo.Id == null
                                                                        ? ""
                                                                        : AppGlobal.CurrUserInfo.Id,
                                                                    AppGlobal.CurrUserInfo.Name == null
                                                                        ? ""
                                                                        : AppGlobal.CurrUserInfo.Name,
                                                                    transTB.TBId,
                                                                    transTB.TBName,
                                                                    transTB.SubjectName == null
                                                                        ? ""
                                                                        : transTB.SubjectName,
                                                                    transTB.PhaseCode == null
                                                                        ? ""
                                                                        : transTB.PhaseCode,
                                                                    transTB.Grade == null
                                                                        ? ""
                                                                        : transTB.Grade,
                                                                    transTB.Volume == null
                                                                        ? ""
                                                                        : transTB.Volume,
                                                                    transTB.Edition == null
                                                                        ? ""
                                                                        : transTB.Edition,
                                                                    transTB.TBId == null
                                                                        ? ""
                                                                        : transTB.TBId);
                }
                catch { }
            }
            return bRet;
        }

        /// <summary>
        /// Stops and clears one book through its operator; with no operator registered nothing is
        /// done and false is returned. Folder paths use transTB.UserId, while records and file rows
        /// use AppGlobal.CurrUserId. When chapters are still downloading, the record is cancelled
        /// and that call's result is returned. Otherwise the book is marked Downloaded, its record
        /// and chapter rows are deleted directly, and the result is false.
        /// </summary>
        internal bool CancelDownloadTextBookByTBId(TransferTextbookModel transTB)
        {
            var bRet = false;
            try
            {
                var tbOper = (TBDownloadOperate)((TransferTBRecordOperate)mTransTBsRecords).GetTBOperate(transTB.TBId);
                if (tbOper != null)
                {
                    var downloadingTransChapterFlg = ((TransferChaptersOperate)mTransChaptersDAOper).QueryDownLoadingChapters(AppGlobal.CurrUserId, transTB.TBId);
                    if (downloadingTransChapterFlg)
                    {
                        try
                        {
                            var sPath = string.Format(@"{0}\{1}\{2}", AppClientConfig.ResourceDir, transTB.UserId,
                                                      transTB.TBId);
                            // Suspend and file deletion run on a worker task, and Wait blocks
                            // until both finish, so the record changes below never run while the
                            // operator is still being stopped. A failure arrives wrapped in
                            // AggregateException and is swallowed by the empty catch.
                            Task.Factory.StartNew(() =>
                            {
                                //并发停止下载时， 由互斥信号的判断确保同一时刻只有一个删除操作（from AbortTBAsyn)
                                tbOper.SuspendDownloadTB();
                                if (!Directory.Exists(sPath))
                                { }
                                else
                                {
                                    Directory.Delete(sPath, true);
                                    var tmsPath = string.Format(@"{0}\{1}\{2}.tms", AppClientConfig.ResourceDir,
                                                                transTB.UserId,
                                                                transTB.TBId);

                                    
                                    if (!File.Exists(tmsPath))
                                    { }
                                    else
                                    {
                                        File.Delete(tmsPath);
                                    }
                                }
                            }).Wait();
                        }
                        catch
                        { }

                        bRet = ((TransferTBRecordOperate)mTransTBsRecords).CancelDownloadTextbookByTbId(AppGlobal.CurrUserId,
                                                                                              transTB.TBId,
                                                                                              TransferType.Download.
                                                                                                    GetHashCode());
                        //增加重新下载清空原课本阅读历史及课本文件资源文件处理。
                        //教材文件删除
                        var jtFile = ((TbFileOperate)mTbFileOper).FileDeleteByTbID(AppGlobal.CurrUserId, transTB.TBId);
                        var mhFile = ((OpenBookHistoryOperate)mOpenBookHistoryOper).DeleteByTBId(AppGlobal.CurrUserId, transTB.TBId);
                       
                    }
                    else
                    {
                        //已经下载完成的教材需要删除本地文件资源
                        try
                        {
                            var sPath = string.Format(@"{0}\{1}\{2}", AppClientConfig.ResourceDir, transTB.UserId,
                                                      transTB.TBId);
                            // Same sequence as the downloading branch: the operator is suspended
                            // and the folder and .tms file are removed before the records change.
                            Task.Factory.StartNew(() =>
                            {
                                //并发停止下载时， 由互斥信号的判断确保同一时刻只有一个删除操作（from AbortTBAsyn)
                                tbOper.SuspendDownloadTB();
                                if (!Directory.Exists(sPath))
                                { }
                                else
                                {
                                    Directory.Delete(sPath, true);
                                    var tmsPath = string.Format(@"{0}\{1}\{2}.tms", AppClientConfig.ResourceDir,
                                                                transTB.UserId,
                                                                transTB.TBId);

                                    
                                    if (!File.Exists(tmsPath))
                                    { }
                                    else
                                    {
                                        File.Delete(tmsPath);
                                    }
                                }
                            }).Wait();
                        }
                        catch
                        { }
                        ((TransferTBRecordOperate)mTransTBsRecords).TransInfoTBStateChanged(AppGlobal.CurrUserId,
                                                                                        tbOper.TransInfo.TBId,
                                                                                        TransferState.Downloaded.GetHashCode
                                                                                            ());
                        // This branch reports false even though it removes the book's transfer
                        // record and chapter rows through DAO.
                        bRet = false;
                        //教材删除掉。
                        DAO<TransferTextbookModel>.DeleteBy(i => i.UserId.Equals(AppGlobal.CurrUserId) && i.TBId.Equals(transTB.TBId));
                        DAO<TransferChaptersModel>.DeleteBy(i=>i.UserId.Equals(AppGlobal.CurrUserId)&&i.TBId.Equals(transTB.TBId));
                    }

                    // The pre-decrement lowers the shared count by exactly one, and only when it
                    // is above zero: 3 becomes 2, while 0 stays 0.
                    AppGlobal.DownloadingTBCount = AppGlobal.DownloadingTBCount > 0
                                                       ? --AppGlobal.DownloadingTBCount
                                                       : AppGlobal.DownloadingTBCount;
                }
            }
            catch(Exception ex)
            { }
            finally
            {
                // Runs even after a swallowed exception or when no operator was found, so the
                // count is forced to 0 whenever BTSCount is 0.
                if (AppGlobal.BTSCount == 0)
                {
                    try
                    {
                        //添加此行为了在多本教材同事下载到删除阶段时，防止DownloadingTBCount减为负数的情况。
                        AppGlobal.DownloadingTBCount = 0;
                    }
                    catch { }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Aborts each listed book that has an operator. AbortTBAsync takes the operator by ref,
        /// and the schedule for that id is stopped only if the operator is still non-null after the
        /// call. Books without an operator are skipped.
        /// </summary>
        internal void AbortAllDownload(List<TransferTextbookModel> books)
        {
            foreach (var textbook in books)
            {
                var tbId = textbook.TBId;
                var tbOpr = ((TBDownloadOperate)((TransferTBRecordOperate)mTransTBsRecords).GetTBOperate(tbId));

                if (tbOpr != null)
                {
                    ((TransferTBRecordOperate)mTransTBsRecords).AbortTBAsync(tbId, ref tbOpr);
                    if (tbOpr.IsNotNull())
                    {
                        WCSDHelper.StopSchedule(tbId);
                    }
                }
            }
        }

        /// <summary>
        /// True when the records report at least one book downloading.
        /// </summary>
        internal bool IsExistTBDownloading()
        {
            var bRet = false;
            var nDownloading = ((TransferTBRecordOperate)mTransTBsRecords).GetDownloadingCount();
            if (nDownloading > 0)
            {
                bRet = true;
            }

            return bRet;
        }

        internal int GetTBDownloadingCount()
        {
            return ((TransferTBRecordOperate)mTransTBsRecords).GetDownloadingCount();
        }

        /// <summary>
        /// Suspends one book's download. With bSaveTransInfo true, the operator is suspended and
        /// the local folder and .tms file are deleted first. With false, the operator is not
        /// suspended here and the files stay; the flag is passed on to the records'
        /// SuspendDownloadTextBook. Either way, the file-list and history rows are removed.
        /// </summary>
        internal bool SuspendDownloadTextBook(TransferTextbookModel transTB, bool bSaveTransInfo = true)
        {
            var bRet = false;

            try
            {
                var tbOper = (TBDownloadOperate)((TransferTBRecordOperate)mTransTBsRecords).GetTBOperate(transTB.TBId);

                if (tbOper != null)
                {
                    if (bSaveTransInfo)
                    {
                        try
                        {
                            var sPath = string.Format(@"{0}\{1}\{2}", AppClientConfig.ResourceDir, transTB.UserId,
                                                      transTB.TBId);
                            // The worker task and Wait keep the operator suspension and the folder
                            // removal ordered before the records are updated; errors from either
                            // are swallowed.
                            Task.Factory.StartNew(() =>
                            {
                                //并发停止下载时， 由互斥信号的判断确保同一时刻只有一个删除操作（from AbortTBAsyn)
                                tbOper.SuspendDownloadTB();
                                if (!Directory.Exists(sPath))
                                { }
                                else
                                {
                                    Directory.Delete(sPath, true);
                                    var tmsPath = string.Format(@"{0}\{1}\{2}.tms", AppClientConfig.ResourceDir,
                                                                transTB.UserId,
                                                                transTB.TBId);

                                   
                                    if (!File.Exists(tmsPath))
                                    { }
                                    else
                                    {
                                        File.Delete(tmsPath);
                                    }
                                }
                            }).Wait();
                        }
                        catch
                        { }
                    }

                    bRet = ((TransferTBRecordOperate)mTransTBsRecords).SuspendDownloadTextBook(AppGlobal.CurrUserId,
                                                                                          transTB.TBId,
                                                                                          TransferType.Download.
                                                                                              GetHashCode
                                                                                              (), bSaveTransInfo);
                    //增加重新下载清空原课本阅读历史及课本文件资源文件处理。
                    //教材文件删除
                    var jtFile = ((TbFileOperate)mTbFileOper).FileDeleteByTbID(AppGlobal.CurrUserId, transTB.TBId);
                    var mhFile = ((OpenBookHistoryOperate)mOpenBookHistoryOper).DeleteByTBId(AppGlobal.CurrUserId, transTB.TBId);
                }

                // The count is lowered even when no operator was found for the book. The finally
                // block then forces it to 0 when BTSCount is 0.
                if (AppGlobal.DownloadingTBCount > 0)
                {
                    --AppGlobal.DownloadingTBCount;
                }
            }
            catch(Exception ex)
            { }
            finally
            {
                if (AppGlobal.BTSCount == 0)
                {
                    try
                    {
                        AppGlobal.DownloadingTBCount = 0;
                    }
                    catch { }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Resumes through the book's operator. If the operator reports failure, the book is
        /// suspended with default arguments, which also deletes its local files. DownloadingTBCount
        /// is then set from BTSCount, also after an exception. With no operator, the count is left
        /// unchanged, the case is logged and false is returned.
        /// </summary>
        internal bool ResumeDownloadTextBook(TransferTextbookModel transTB)
        {
            var bRet = false;
            try
            {
                var tbOper = (TBDownloadOperate)((TransferTBRecordOperate)mTransTBsRecords).GetTBOperate(transTB.TBId);

                if (tbOper.IsNotNull())
                {
                    bRet = tbOper.ResumeDownloadTextbook(transTB);
                    if (!bRet)
                    {
                        SuspendDownloadTextBook(transTB);
                    }

                    AppGlobal.DownloadingTBCount = AppGlobal.BTSCount;
                }
                else
                {
                    try
                    {
                        // The log call is wrapped so a logging failure does not escape from this
                        // method.
                        ServiceUtil.Log.Error(string.Format("error:tbOper is null; TBId:{0}",
                                                            transTB.TBId));
                    }
                    catch { }
                }
            }
            catch(Exception ex)
            {
                AppGlobal.DownloadingTBCount = AppGlobal.BTSCount;
            }

            return bRet;
        }

        /// <summary>
        /// Single-book form of AbortAllDownload, with the same rule that the schedule is stopped
        /// only when AbortTBAsync leaves the operator non-null.
        /// </summary>
        internal void Abort(TransferTextbookModel transTB)
        {
            var tbId = transTB.TBId;
            var tbOpr = ((TBDownloadOperate)((TransferTBRecordOperate)mTransTBsRecords).GetTBOperate(tbId));

            if (tbOpr != null)
            {
                ((TransferTBRecordOperate)mTransTBsRecords).AbortTBAsync(tbId, ref tbOpr);
                if (tbOpr.IsNotNull())
                {
                    WCSDHelper.StopSchedule(tbId);
                }
            }
        }

        /// <summary>
        /// Removes the book's transfer-chapter rows, its folder under ResourceDir for the given
        /// user, the .tms file (only when the folder existed) and its open history. Nothing is
        /// caught, so a file error stops the method before the history is deleted and reaches the
        /// caller.
        /// </summary>
        internal void DeleteTbSDFFiles(string userId, string tbId)
        {

            ((TransferChaptersOperate)mTransChaptersDAOper).Delete(t => t.UserId == userId && t.TBId == tbId);

            var downloadingPath = string.Format(@"{0}\{1}\{2}", AppClientConfig.ResourceDir, userId, tbId);
            if (!Directory.Exists(downloadingPath))
            { }
            else
            {
                Directory.Delete(downloadingPath, true);
                var tmsPath = string.Format(@"{0}\{1}\{2}.tms", AppClientConfig.ResourceDir, userId, tbId);

                if (File.Exists(tmsPath))
                {
                    File.Delete(tmsPath);
                }
            }

            //删除历史
            ((OpenBookHistoryOperate)mOpenBookHistoryOper).DeleteByTBId(userId, tbId);
        }

        /// <summary>
        /// Deletes the book's physical folder from PathHelper and its .tms file. Success means the
        /// .tms file existed before deletion and the folder no longer exists. With no catch, an
        /// exception from either delete, such as Directory.Delete on a missing folder, still runs
        /// the finally check and then propagates; File.Delete on a missing file does not throw.
        /// </summary>
        internal bool RemoveDownloadBook(TransferTextbookModel transTB)
        {
            var rtn = false;
            var path = PathHelper.PhysicalPath(transTB);
            var tmsPath = false;
            try
            {
                Directory.Delete(path, true);
                //删除文件还在zip目录
                var tmppath = string.Format(@"{0}\{1}\{2}.tms", AppClientConfig.ResourceDir, transTB.UserId, transTB.TBId);
                tmsPath = File.Exists(tmppath);
                File.Delete(tmppath);
            }
            finally
            {
                if (tmsPath && !Directory.Exists(path))//.tms文件和资源都删除才算成功
                {
                    rtn = true;
                }
            }

            return rtn;
        }

        /// <summary>
        /// Runs after the book file task, once per chapter the records list as downloading. It
        /// refreshes the transfer record, and only when the file task ran to completion and
        /// StopFlag is clear, it replaces the chapter's image and resource rows with a fresh
        /// download. Every chapter, whatever the outcome, dequeues the book from _countDown in
        /// finally, and the book is finalised when that returns 0.
        /// </summary>
        private void DownloadResourcesFiles(string tbId, int nType,
                                            Task obj, TBDownloadOperate tbOper)
        {
            var nCount = 0;

            foreach (var chaps in ((TransferTBRecordOperate)mTransTBsRecords).GetDownloadingChapters(tbId))
            {
                //记在教材自身下载记录的类型下（按章节下载时教材记录仍为整本的类型）
                var textbookInfo = InsertTansferTextBookInfo(AppGlobal.CurrUserId, tbId,
                                                             TransferState.Waitting.GetHashCode(), tbOper.TransInfo.TransType,
                                                             new TransferTextbookModel());
                try
                {
                    // A faulted or cancelled file task, a null task or a set StopFlag skips this
                    // chapter's resources, but the chapter still goes through the finally block.
                    if (obj != null && obj.Status == TaskStatus.RanToCompletion && !tbOper.StopFlag)
                    {
                        // The chapter's old image and resource rows are deleted first, so rows
                        // from an earlier run are not kept. DownResRecord then yields the record
                        // count checked below.
                        nCount = DAO<ImagesModel>.DeleteBy(r => r.tbid == tbId && r.tbCnChapterId == chaps.tbCnChapterId);
                        nCount = DAO<ResourcesModel>.DeleteBy(r => r.tbid == tbId && r.tbCnChapterId == chaps.tbCnChapterId);
                        var nRecordCount = ((ResourcesOperate)mResDAOper).DownResRecord(tbId, chaps.tbCnChapterId);

                        // StopFlag is passed by ref, which requires it to be a field, so
                        // DownLoadingResources sees a stop set while it runs. Wait blocks this
                        // chapter until its resources finish.
                        var task1 = Task.Factory.StartNew(() => ((ResourcesOperate)mResDAOper).DownLoadingResources(tbId, chaps.tbCnChapterId, ref tbOper.StopFlag));
                        task1.Wait();

                        // The chapter's resources are marked downloaded only when records were
                        // found and no stop happened.
                        if (nRecordCount > 0 && !tbOper.StopFlag)
                        {
                            ((ResourcesOperate)mResDAOper).UpdDownResInfoAsDownloaded(tbId, chaps.tbCnChapterId);
                        }

                        // Only a chapter that finished without a stop is marked finished and
                        // removed from the downloading list, so a stopped chapter stays listed.
                        if (!tbOper.StopFlag)
                        {
                            chaps.FinishInit();
                            ((TransferTBRecordOperate)mTransTBsRecords).RemoveDownloadingChapter(tbId,
                                                                                                   chaps.tbCnChapterId);
                        }
                    }
                }
                catch(Exception ex)
                {
                    // A chapter failure updates the operator state and shows the message on the
                    // dispatcher. A failure event follows, and the loop goes on to the next
                    // chapter.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        tbOper.TransInfoTBStateChanged();
                        NotifyDownloadMessageFun(tbId, ProjectResources.DownTBContenFail + ":" + ex.Message,
                                                   DownloadMsgEnum.Error);
                    }));
                    var os = SELMELIO.Common.BookMark.BookMarkCommon.GetOperatingSystemInfo();
                    try
                    {
                        DynamicCompile.toCallEventDynamicInf("DtpDownLoadTBFail",
                                                      AppGlobal.CurrUserInfo.Id == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Id,
                                                      AppGlobal.CurrUserInfo.Name == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Name,
                                                      "DtpPC端教学" + AppGlobal.CurrUserInfo.ParentApp,
                                                      "DtpPC端" + AppGlobal.CurrUserInfo.ParentApp,
                                                      AppGlobal.CurrUserInfo.Id == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Id,
                                                      AppGlobal.CurrUserInfo.Name == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.Name,
                                                      DateTime.Now.ConvertToLongString().ReplaceNullWithEmptyString(),
                                                      os.Brand,
                                                      os.Model,
                                                      os.Platform, os.OSVersion,
                                                      os.ClientId == null
                                                          ? ""
                                                          : os.ClientId,
                                                      ex == null
                                                          ? ""
                                                          : ex.Message,
                                                      AppGlobal.CurrUserInfo.TbVersion == null
                                                          ? ""
                                                          : AppGlobal.CurrUserInfo.TbVersion);
                    }
                    catch { }
                }
                finally
                {

                    if (_countDown.Dequeue(tbId) == 0)//目录与资源都下载后队列才没有
                    {
                        // The folder and .tms paths use AppGlobal.CurrUserId. The .tms file is
                        // removed only when no TransferChaptersModel row of this book has a
                        // non-zero OperatType, and any error in that step is swallowed.
                        var downloadingPath = string.Format(@"{0}\{1}\{2}", AppClientConfig.ResourceDir,
                                                            AppGlobal.CurrUserId, tbId);
                        var tms = downloadingPath + ".tms";
                        try
                        {
                            //目录与资源都下载成功则删除tms文件
                            if (DAO<TransferChaptersModel>.LongCount(ic => ic.OperatType != 0 && ic.TBId.Equals(tbId)) == 0)
                            {
                                if (File.Exists(tms))
                                {
                                    File.Delete(tms);
                                    //服务化方存储了DAO，需要把数据库关闭。
                                    ServiceUtil.SqliteHelper.CloseConnection();
                                }
                            }
                        }
                        catch
                        { }

                        //下载完成把教材的路径存放进去
                        if (Directory.Exists(downloadingPath))
                        {
                            // If the folder exists, the record gets its path and the Downloaded
                            // state. This runs even when the .tms removal was skipped because
                            // chapter rows were still pending.
                            DAO<TransferTextbookModel>.UpdateBy(i => i.TBId.Equals(tbId) && i.UserId.Equals(AppGlobal.CurrUserId), k => { k.Path = downloadingPath; k.State = (int)TransferState.Downloaded; });
                        }
                    }
                    // The resource retry question is raised after every chapter, not only after
                    // failing ones, and its answer is not used here.
                    if (QuestionRetryResourceDownloadFailCallBack != null)
                    {
                        QuestionRetryResourceDownloadFailCallBack();
                    }
                }
            }
        }

        /// <summary>
        /// Wraps convertedData as Source together with an Expression and hands both to
        /// HandlChaptersByExpress. The Expression takes a chapter x and a list y. If y holds
        /// entries with x's id, their IsChecked takes x's value, their children whose id contains
        /// "View_" are removed, and x's children are processed again once per match. Otherwise x
        /// loses its "View_" children and is appended to y.
        /// </summary>
        private void ProcessChapters(IEnumerable<ChaptersModel> convertedData)
        {
            var cfgFgr = new HandleChapters
            {
                Source = convertedData,
                Expression = (x, y) =>
                {
                    var results = from c in y
                                  where c.id.Equals(x.id)
                                  select c;

                    if (results.ToList().Count > 0)
                    {
                        foreach (var res in results)
                        {
                            res.IsChecked = x.IsChecked;
                            if (res.children != null)
                            {
                                // Children are dropped by a substring test, so any id containing
                                // "View_" anywhere is removed, not only ids that start with it.
                                res.children.RemoveAll(r => r.id.Contains("View_"));
                            }
                            ProcessChapters(x.children);
                        }
                        return;
                    }
                    else
                    {
                        if (x.children != null)
                        {
                            x.children.RemoveAll(r => r.id.Contains("View_"));
                        }
                        y.Add(x);
                        return;
                    }
                }
            };
            HandleChapters.HandlChaptersByExpress(cfgFgr);
        }
    }
    #endregion
}
