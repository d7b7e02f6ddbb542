/*
 * The journal shelf's link to the program that hosts it: window messages, the open reader and the opening
 * of a downloaded journal, the library settings, the shelf's transfer data and its workers and logs.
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
        /// <summary>Part of a window message telling that journal content changed.</summary>
        public const string JournalContentMessage = "JournalContent";
    }

    internal enum ViewMode
    {
        Magic
    }

    /// <summary>A text message from the host window.</summary>
    internal class WinMessageArgs : EventArgs
    {
        public string Message { get; set; }
    }

    internal class SkdService
    {
        public static SkdService Instance { get; } = new SkdService();

        public event System.EventHandler<WinMessageArgs> OnMessageReceived;

        /// <summary>The journal file open in the reader (null while none is open).</summary>
        public string Reader { get; private set; }

        /// <summary>Passes a text message of the host window on to the shelf.</summary>
        public void ReceiveMessage(string message)
        {
            OnMessageReceived?.Invoke(this, new WinMessageArgs { Message = message });
        }

        /// <summary>Opens the downloaded book of the journal (ID or GUID) with the program the system gives its file.</summary>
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
            /// <summary>True while the user is logged on through the OWT platform.</summary>
            public bool IsOwtLogin { get; set; }

            /// <summary>File name of a journal's cover in its resource folder.</summary>
            public string TextBookCoverName { get; set; } = "cover.png";
        }
    }

    /// <summary>The transfer data of the shelf's journals.</summary>
    internal class TestTransferJournalBiz
    {
        private static readonly TestTransferJournalBiz mCurrent = new TestTransferJournalBiz();

        public static TestTransferJournalBiz Current()
        {
            return mCurrent;
        }

        /// <summary>Gives the stored journals of the publishers (all when none is named) their transfer data.</summary>
        public void GenerateTransferJournals(List<string> publishers)
        {
            foreach (TransferJournalModel journal in DataService.Instance.ReportHelper.GetReportListAll()
                .Where(j => publishers.Count == 0 || publishers.Contains(j.PubComp)))
            {
                journal.Data = DataService.Instance[journal.GUID] ?? DataService.Instance.CreateTransferJournalData(journal.GUID, journal.ReportID, GlobalConfig.LIB_RES_FLAG.ELET);
                journal.Data.Model = journal;
            }
        }

        /// <summary>Reads the download state of every journal with transfer data again from its record.</summary>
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

        /// <summary>Settings of the process kept while the shelf is shown.</summary>
        public object MProConfiger { get; set; }
    }

    /// <summary>Background workers of the shelf.</summary>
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
