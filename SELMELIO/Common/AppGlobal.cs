using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using SELMELIO.Models;

namespace SELMELIO.Common
{
    /// <summary>当前登录用户及设备信息，随下载一起上报</summary>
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

    /// <summary>章节树中一个章节的下载状态</summary>
    public class ChapterStateInfo
    {
        public string Id { get; set; }

        public int tbCnChapterState { get; set; }
    }

    /// <summary>正在下载的一本教材的各章节状态，按章节id</summary>
    public class TbDownloadInfo
    {
        public Dictionary<string, int> States { get; } = new Dictionary<string, int>();
    }

    public static class MainView
    {
        /// <summary>教材书架单元格需要重新显示的内容</summary>
        public enum TransanferCellRefresh
        {
            DownloadFail
        }
    }

    /// <summary>教材客户端的全局状态（当前用户、下载计数、界面上下文）</summary>
    public static class AppGlobal
    {
        public static string CurrUserId { get; set; }

        public static CurrUserInfo CurrUserInfo { get; set; } = new CurrUserInfo();

        public static string CurrPlatformName { get; set; }

        /// <summary>正在下载的教材数</summary>
        public static int DownloadingTBCount { get; set; }

        /// <summary>下载队列中的教材数</summary>
        public static int BTSCount { get; set; }

        /// <summary>状态变化投递到的界面上下文（为null时就地执行）</summary>
        public static SynchronizationContext SynchronizationContext { get; set; }

        private static readonly ConcurrentDictionary<string, ChapterStateInfo> mChaptersInfo = new ConcurrentDictionary<string, ChapterStateInfo>();

        /// <summary>正在下载的教材的章节状态，按教材id</summary>
        public static ConcurrentDictionary<string, TbDownloadInfo> TbDownloads { get; } = new ConcurrentDictionary<string, TbDownloadInfo>();

        /// <summary>书架单元格需要重新显示某教材的传输状态时触发</summary>
        public static event Action<MainView.TransanferCellRefresh, TransferTextbookModel> TransInfoTBChanged;

        public static void AddChaptersInfo(string chapterId)
        {
            mChaptersInfo.TryAdd(chapterId, new ChapterStateInfo { Id = chapterId });
        }

        /// <summary>用AddChaptersInfo记下的章节，没有则为null</summary>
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
