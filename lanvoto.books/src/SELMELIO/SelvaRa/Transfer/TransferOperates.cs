using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using SELMELIO.Common;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using lanvoto.models.BooksStructure.LantevanBookChapters;
using lanvoto.utility.QueryCondition;
using lanvoto.utility.Services;

namespace SELMELIO.SelvaRa.Transfer
{
    /// <summary>教材下载的文件夹：ResourceDir\&lt;user&gt;\&lt;textbook&gt;(appSettings "ResourceDir")</summary>
    public static class AppClientConfig
    {
        public static string ResourceDir { get; set; } = ConfigurationManager.AppSettings["ResourceDir"]
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SELMELIO", "Resources");
    }

    /// <summary>教材下载的提示消息</summary>
    internal static class ProjectResources
    {
        internal const string TransferServiceGetTextbookInfoError = "获取教材信息失败";
        internal const string TransferServiceChapterInfoError = "获取教材目录信息失败";
        internal const string TransferServiceNoChapterInfo = "教材没有目录信息";
        internal const string SingleUserMax = "单个用户最多同时下载";
        internal const string BookCount = "本教材";
        internal const string DownTBContenFail = "下载教材内容失败";
    }

    /// <summary>教材下载期间保留的章节状态(AppGlobal.TbDownloads)</summary>
    internal static class WCSDHelper
    {
        internal static void StopSchedule(string tbId)
        {
            TbDownloadInfo info;
            AppGlobal.TbDownloads.TryRemove(tbId, out info);
        }
    }

    /// <summary>正在下载的教材(各一个TBDownloadOperate)及尚需获取资源的章节</summary>
    internal class TransferTBRecordOperate
    {
        private readonly ConcurrentDictionary<string, TBDownloadOperate> mOperates = new ConcurrentDictionary<string, TBDownloadOperate>();

        internal bool Exist(string userId, string tbId, int type)
        {
            TBDownloadOperate oper = GetTBOperate(tbId);
            return oper != null && oper.TransInfo.UserID == userId && oper.TransInfo.TransType == type;
        }

        internal TransferTextbookModel GetTimeStampByTBId(string userId, string tbId, int type)
        {
            return Exist(userId, tbId, type) ? GetTBOperate(tbId).TransInfo : null;
        }

        internal TBDownloadOperate GetTBOperate(string tbId)
        {
            TBDownloadOperate oper;
            return tbId != null && mOperates.TryGetValue(tbId, out oper) ? oper : null;
        }

        /// <summary>保留教材的下载(新建或正在运行的)，并将其选中章节记为尚需获取</summary>
        internal object SaveTransInfo(string tbId, IEnumerable<ChaptersModel> chapters, TransferTextbookModel transTb)
        {
            var oper = mOperates.AddOrUpdate(tbId, id => new TBDownloadOperate(id, transTb, chapters), (id, old) => old.Reset(transTb, chapters));
            DAO<TransferChaptersModel>.DeleteBy(c => c.UserId == transTb.UserID && c.TBId == tbId);
            foreach (var chapter in TBDownloadOperate.CheckedChapters(chapters))
            {
                DAO<TransferChaptersModel>.Insert(new TransferChaptersModel { UserId = transTb.UserID, TBId = tbId, tbCnChapterId = chapter.id, OperatType = 1 });
            }
            return oper;
        }

        internal List<TransferChaptersModel> GetDownloadingChapters(string tbId)
        {
            string userId = AppGlobal.CurrUserId;
            var chapters = new List<TransferChaptersModel>();
            var oper = GetTBOperate(tbId);
            foreach (var chapter in TBDownloadOperate.CheckedChapters(oper == null ? null : oper.Chapters))
            {
                var record = DAO<TransferChaptersModel>.FindFirstBy(c => c.UserId == userId && c.TBId == tbId && c.tbCnChapterId == chapter.id && c.OperatType != 0);
                if (record != null)
                {
                    chapters.Add(record);
                }
            }
            return chapters;
        }

        internal void RemoveDownloadingChapter(string tbId, string chapterId)
        {
            DAO<TransferChaptersModel>.DeleteBy(c => c.TBId == tbId && c.tbCnChapterId == chapterId && c.OperatType == 0);
        }

        internal int GetDownloadingCount()
        {
            return mOperates.Values.Count(o => o.IsDownloading);
        }

        /// <summary>停止并移除下载，保存的记录保留(暂停)</summary>
        internal bool SuspendDownloadTextBook(string userId, string tbId, int type, bool bSaveTransInfo)
        {
            var oper = GetTBOperate(tbId);
            if (oper == null)
            {
                return false;
            }
            oper.SuspendDownloadTB();
            if (bSaveTransInfo)
            {
                TransInfoTBStateChanged(userId, tbId, (int)TransferState.Paused);
            }
            return true;
        }

        /// <summary>停止下载并删除其记录</summary>
        internal bool CancelDownloadTextbookByTbId(string userId, string tbId, int type)
        {
            return DeleteDownloadedTextbook(userId, tbId, type, true);
        }

        internal bool DeleteDownloadedTextbook(string userId, string tbId, int type, bool stop)
        {
            TBDownloadOperate oper;
            if (mOperates.TryRemove(tbId, out oper) && stop)
            {
                oper.SuspendDownloadTB();
            }
            DAO<TransferChaptersModel>.DeleteBy(c => c.UserId == userId && c.TBId == tbId);
            return DAO<TransferTextbookModel>.DeleteBy(t => t.UserID == userId && t.TBId == tbId && t.TransType == type) > 0;
        }

        internal void TransInfoTBStateChanged(string userId, string tbId, int state)
        {
            DAO<TransferTextbookModel>.UpdateBy(t => t.UserID == userId && t.TBId == tbId, t => t.State = state);
        }

        internal void AbortTBAsync(string tbId, ref TBDownloadOperate oper)
        {
            oper.SuspendDownloadTB();
            TBDownloadOperate removed;
            mOperates.TryRemove(tbId, out removed);
        }
    }

    /// <summary>用户的教材传输记录(表TransferTextbook)，每本教材每种传输一条</summary>
    internal class TransferTBOperate : TransferTextBookDataAccess
    {
        internal bool Exist(string userId, string tbId, int type)
        {
            return GetTBTransferInfoByTBIdAndType(userId, tbId, type) != null;
        }

        internal TransferTextbookModel GetTBTransferInfoByTBIdAndType(string userId, string tbId, int type)
        {
            return SQLiteHelper.SqliteConn.Table<TransferTextbookModel>().Where(t => t.UserID == userId && t.ID == tbId && t.TransType == type).FirstOrDefault();
        }

        /// <summary>按状态与传输类型为用户保存教材，返回保存的模型</summary>
        internal object AddOrEditTransferInfo(string userId, TransferTextbookModel model, int state, int type)
        {
            model.UserID = userId;
            model.UserId = userId;
            model.ID = model.ID ?? model.TBId;
            model.State = state;
            model.TransType = type;
            model.AddTime = model.AddTime ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            UpdateTB(model);
            return model;
        }
    }

    internal class ChaptersOperate : ChaptersDataAccess
    {
        /// <summary>保存教材的章节树(新章节添加，已有的替换)，完成时返回1</summary>
        internal int AddOrUpdateChaptersInfo(string tbId, List<ChaptersModel> chapters)
        {
            var all = new ChaptersModelList(TBDownloadOperate.AllChapters(chapters));
            foreach (var chapter in all)
            {
                chapter.TbId = tbId;
                chapter.pkId = chapter.pkId ?? chapter.ID;
            }
            UpdateChapters(new ChaptersModelList(all.Where(c => CheckChapters(c.pkId))));
            AddChapters(new ChaptersModelList(all.Where(c => !CheckChapters(c.pkId))));
            return 1;
        }
    }

    internal class ResourcesOperate : ResourcesDataAccess
    {
        /// <summary>获取并保存章节的资源列表，返回资源数</summary>
        internal int DownResRecord(string tbId, string chapterId)
        {
            var result = ServiceUtil.Post<List<ResourcesModel>, PostWrap<RootWrap>>(ServiceFactory.FindResourcesUrl,
                new PostWrap<RootWrap> { data = new RootWrap { tbid = tbId, pid = chapterId, deepLevel = "-1", type = "0" } });
            if (!result.status.Equals("200") || result.data == null)
            {
                return 0;
            }
            foreach (var res in result.data)
            {
                res.VBOOKID = tbId;
                res.ChapterID = chapterId;
                AddResources(res);
            }
            return result.data.Count;
        }

        /// <summary>将章节资源的文件下载到教材文件夹，直到stopFlag置位</summary>
        internal void DownLoadingResources(string tbId, string chapterId, ref bool stopFlag)
        {
            var helper = new SELMELIO.SelvaRa.Common.TransFileCommonHelper();
            string dir = Path.Combine(TBDownloadOperate.GetBookDir(AppGlobal.CurrUserId, tbId), chapterId);
            foreach (var res in GetResourcesByBookId(tbId).Where(r => r.ChapterID == chapterId && !string.IsNullOrEmpty(r.URL)))
            {
                if (stopFlag)
                {
                    return;
                }
                Directory.CreateDirectory(dir);
                if (!helper.DownloadFile(res.URL, dir, null))
                {
                    throw new IOException("资源下载失败: " + res.URL);
                }
            }
        }

        /// <summary>给章节的资源记下其下载时间</summary>
        internal void UpdDownResInfoAsDownloaded(string tbId, string chapterId)
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            foreach (var res in GetResourcesByBookId(tbId).Where(r => r.ChapterID == chapterId))
            {
                res.DOWNTIMESTAMP = now;
                UpdateResources(res);
            }
        }
    }

    internal class TransferChaptersOperate
    {
        internal int Delete(Func<TransferChaptersModel, bool> condition)
        {
            return DAO<TransferChaptersModel>.DeleteBy(condition);
        }

        /// <summary>教材是否还有章节的资源待获取</summary>
        internal bool QueryDownLoadingChapters(string userId, string tbId)
        {
            return DAO<TransferChaptersModel>.LongCount(c => c.UserId == userId && c.TBId == tbId && c.OperatType != 0) > 0;
        }
    }

    internal class OpenBookHistoryOperate : OpenBookHistoryDataAccess
    {
        internal int DeleteByTBId(string userId, string tbId)
        {
            return SQLiteHelper.SqliteConn.Execute("DELETE FROM OpenBookHistory WHERE TbID = ? AND UsreID = ?", tbId, userId);
        }
    }

    /// <summary>教材已下载文件的记录(表TransferChapters)</summary>
    internal class TbFileOperate
    {
        internal int FileDeleteByTbID(string userId, string tbId)
        {
            return SQLiteHelper.SqliteConn.Execute("DELETE FROM TransferChapters WHERE TbId = ? AND UserJn = ?", tbId, userId);
        }
    }
}
