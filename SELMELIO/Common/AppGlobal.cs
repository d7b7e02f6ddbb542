using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using SELMELIO.Models;

namespace SELMELIO.Common
{
    /// <summary>The signed-in user and the device, as reported with downloads.</summary>
    public class CurrUserInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ClientID { get; set; }

        public string ParentApp { get; set; }

        public string TbVersion { get; set; }

        public string Brand { get; set; }

        public string Model { get; set; }

        public string OS { get; set; }

        public string OSVer { get; set; }
    }

    /// <summary>Download state of one chapter the client has seen in a chapter tree.</summary>
    public class ChapterStateInfo
    {
        public string Id { get; set; }

        public int tbCnChapterState { get; set; }
    }

    /// <summary>Chapter states of one textbook being downloaded, by chapter id.</summary>
    public class TbDownloadInfo
    {
        public Dictionary<string, int> States { get; } = new Dictionary<string, int>();
    }

    public static class MainView
    {
        /// <summary>What the shelf cell of a textbook has to show again.</summary>
        public enum TransanferCellRefresh
        {
            DownloadFail
        }
    }

    /// <summary>Process-wide state of the textbook client (current user, download counters, UI context).</summary>
    public static class AppGlobal
    {
        public static string CurrUserId { get; set; }

        public static CurrUserInfo CurrUserInfo { get; set; } = new CurrUserInfo();

        public static string CurrPlatformName { get; set; }

        /// <summary>Textbooks downloading now.</summary>
        public static int DownloadingTBCount { get; set; }

        /// <summary>Textbooks in the download queue.</summary>
        public static int BTSCount { get; set; }

        /// <summary>UI context to post state changes to (null: run them in place).</summary>
        public static SynchronizationContext SynchronizationContext { get; set; }

        private static readonly ConcurrentDictionary<string, ChapterStateInfo> mChaptersInfo = new ConcurrentDictionary<string, ChapterStateInfo>();

        /// <summary>Chapter states of the textbooks being downloaded, by textbook id.</summary>
        public static ConcurrentDictionary<string, TbDownloadInfo> TbDownloads { get; } = new ConcurrentDictionary<string, TbDownloadInfo>();

        /// <summary>Raised when a shelf cell has to show a textbook's transfer again.</summary>
        public static event Action<MainView.TransanferCellRefresh, TransferTextbookModel> TransInfoTBChanged;

        public static void AddChaptersInfo(string chapterId)
        {
            mChaptersInfo.TryAdd(chapterId, new ChapterStateInfo { Id = chapterId });
        }

        /// <summary>The chapter seen with AddChaptersInfo, or null.</summary>
        public static ChapterStateInfo GetChaptersInfo(string chapterId)
        {
            ChapterStateInfo info;
            return chapterId != null && mChaptersInfo.TryGetValue(chapterId, out info) ? info : null;
        }

        public static void TransInfoTBEvent(MainView.TransanferCellRefresh refresh, TransferTextbookModel textbook)
        {
            TransInfoTBChanged?.Invoke(refresh, textbook);
        }
    }
}
