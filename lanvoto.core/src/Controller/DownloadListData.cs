using System.Collections.Generic;

namespace lanvoto.core.Updater
{
    public static class DownloadListData
    {
        /// <summary>
        /// 已下载的教材：ID → 名称
        /// </summary>
        public static Dictionary<string, string> downLoadCompleteBookList { get; } = new Dictionary<string, string>();
    }
}
