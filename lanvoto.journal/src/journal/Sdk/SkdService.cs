/*
 * 期刊书架与宿主程序的连接：窗口消息、打开的阅读器与已下载期刊的打开、
 * 库设置、书架的传输数据及其后台任务与日志
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;

namespace lanvoto.journal
{
    internal static class SdkConst
    {
        public const string PathsSplitter = ".";
        /// <summary>表示期刊内容已变化的窗口消息的一部分</summary>
        public const string JournalContentMessage = "JournalContent";
    }

    internal enum ViewMode
    {
        Magic
    }

    /// <summary>宿主窗口的文本消息</summary>
    internal class WinMessageArgs : EventArgs
    {
        public string Message { get; set; }
    }

    internal class SkdService
    {
        public static SkdService Instance { get; } = new SkdService();

        public event System.EventHandler<WinMessageArgs> OnMessageReceived;

        /// <summary>阅读器中打开的期刊文件(未打开时为null)</summary>
        public string Reader { get; private set; }

        /// <summary>将宿主窗口的文本消息转给书架</summary>
        public void ReceiveMessage(string message)
        {
            OnMessageReceived?.Invoke(this, new WinMessageArgs { Message = message });
        }

        /// <summary>用系统为其文件指定的程序打开期刊(ID或GUID)已下载的书</summary>
        public static void Open(string id, bool isLocal, ViewMode mode)
        {
            TransferJournalModel journal = DataService.Instance.AllData.Select(d => d.Model)
                .FirstOrDefault(m => m != null && (m.ID == id || m.GUID == id));
            if (journal == null || !File.Exists(journal.TBBookLocalPath))
            {
                return;
            }
            Instance.Reader = journal.TBBookLocalPath;
            Process.Start(journal.TBBookLocalPath);
        }
    }

    internal static class LibManager
    {
        public static LibConfiger MyLibConfiger { get; } = new LibConfiger();

        public static LibConfiger AppConfiger
        {
            get { return MyLibConfiger; }
        }

        internal class LibConfiger
        {
            /// <summary>用户经OWT平台登录时为true</summary>
            public bool IsOwtLogin { get; set; }

            /// <summary>期刊封面在其资源文件夹中的文件名</summary>
            public string TextBookCoverName { get; set; } = "cover.png";
        }
    }

    /// <summary>书架期刊的传输数据</summary>
    internal class TestTransferJournalBiz
    {
        private static readonly TestTransferJournalBiz mCurrent = new TestTransferJournalBiz();

        public static TestTransferJournalBiz Current()
        {
            return mCurrent;
        }

        /// <summary>给出版社(未指定时为全部)保存的期刊设传输数据</summary>
        public void GenerateTransferJournals(List<string> publishers)
        {
            foreach (TransferJournalModel journal in DataService.Instance.ReportHelper.GetReportListAll()
                .Where(j => publishers.Count == 0 || publishers.Contains(j.PubComp)))
            {
                journal.Data = DataService.Instance[journal.GUID] ?? DataService.Instance.CreateTransferJournalData(journal.GUID, journal.ReportID, GlobalConfig.LIB_RES_FLAG.ELET);
                journal.Data.Model = journal;
            }
        }

        /// <summary>从记录重新读取每个有传输数据的期刊的下载状态</summary>
        public void GenerateTransferJournalDownStatus()
        {
            foreach (TransferJournalData data in DataService.Instance.AllData.Where(d => d.Model != null).ToList())
            {
                TransferJournalModel journal = data.Model;
                journal.Data = DataService.Instance.CreateTransferJournalData(journal.GUID, journal.ReportID, GlobalConfig.LIB_RES_FLAG.ELET);
                journal.Data.Model = journal;
                journal.Data._DownloadType = data._DownloadType;
            }
        }
    }

    internal class SingletonProVar
    {
        private static readonly SingletonProVar mInstance = new SingletonProVar();

        public static SingletonProVar getInstance()
        {
            return mInstance;
        }

        /// <summary>书架显示期间保留的进程设置</summary>
        public object MProConfiger { get; set; }
    }

    /// <summary>书架的后台任务</summary>
    internal static class MyBackGroundWorker
    {
        public static WorkerManager MWorkerManager { get; } = new WorkerManager();

        internal class WorkerManager
        {
            public List<BackgroundWorker> Workers { get; } = new List<BackgroundWorker>();

            public void CancelAsyncAll()
            {
                Workers.Where(w => w.WorkerSupportsCancellation).ToList().ForEach(w => w.CancelAsync());
            }
        }
    }

    internal static class KuJiHelper
    {
        public static void AddClassLog(string classPath, string method, Exception ex)
        {
            LogHelper.Instance.Error(classPath + SdkConst.PathsSplitter + method + ": " + ex);
        }
    }
}
