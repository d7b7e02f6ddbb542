using SELMELIO.LocalDB;
using SELMELIO.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace lanvoto.core.Controller
{
    /// <summary>
    /// 教材的下载操作
    /// </summary>
    public enum TBDownloadOperate
    {
        Down,
        Waiting,
        Pause
    }

    /// <summary>
    /// 缓存列表中的一个传输文件
    /// </summary>
    public class CachedTranFileModel
    {
        public string FileSavePath { get; set; }
        public long FileTotalSize { get; set; }
        public long FileTransferedSize { get; set; }
        public int Progress { get; set; }
        public TransferState TransferState { get; set; }
    }

    /// <summary>
    /// 课堂资源的传输：缓存列表（存为 XML）、各教材的下载操作、退出标记
    /// </summary>
    public static class LantevanTransferManager
    {
        private static List<CachedTranFileModel> mCachedList;

        /// <summary>
        /// 教材ID → 下载操作
        /// </summary>
        public static Dictionary<string, TBDownloadOperate> TBDownloadType { get; } = new Dictionary<string, TBDownloadOperate>();

        /// <summary>
        /// 用户已退出
        /// </summary>
        public static bool IsExit { get; private set; }

        /// <summary>
        /// 刷新教材状态的定时器
        /// </summary>
        public static Timer TbStateTimer { get; set; }

        private static string CacheListPath
        {
            get { return Path.Combine(SQLiteHelper.DataDirectory, "TransferCacheList.xml"); }
        }

        public static void SetExit()
        {
            IsExit = true;
        }

        public static void AbortThread(Thread thread)
        {
            if (thread != null && thread.IsAlive)
                thread.Abort();
        }

        /// <summary>
        /// 缓存列表（首次从 XML 读取）
        /// </summary>
        public static List<CachedTranFileModel> GetCachedList()
        {
            if (mCachedList == null)
            {
                mCachedList = new List<CachedTranFileModel>();
                if (File.Exists(CacheListPath))
                {
                    using (var stream = File.OpenRead(CacheListPath))
                        mCachedList = (List<CachedTranFileModel>)new XmlSerializer(typeof(List<CachedTranFileModel>)).Deserialize(stream);
                }
            }
            return mCachedList;
        }

        public static void SaveCacheListToXml()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CacheListPath));
            using (var stream = File.Create(CacheListPath))
                new XmlSerializer(typeof(List<CachedTranFileModel>)).Serialize(stream, GetCachedList());
        }

        public static void StopTbStateTimerTask()
        {
            TbStateTimer?.Dispose();
            TbStateTimer = null;
        }
    }

    /// <summary>
    /// 正在传输的线程
    /// </summary>
    public class RetaThreadThread
    {
        private static readonly RetaThreadThread instance = new RetaThreadThread();

        public static RetaThreadThread GetInstance()
        {
            return instance;
        }

        public List<Thread> Retar_Threads { get; } = new List<Thread>();
    }
}
