/*
 * 以HTTP传输TransFileList中的一个Pending文件：从DownFileUrl下载到SavePath(经.tmp文件)，
 * 或将SrcFullName上传到DestPath。State先为Transing，再为Finished或Failed，并触发OnFinished/OnFailed。
 * 辅助对象按Id保存，同一列表的工作线程共用。
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using SELMELIO.Models;

namespace lanvoto.journal.Transfer
{
    internal class TransferHelper
    {
        /// <summary>
        /// Static and keyed by Id, so every Create call with the same id returns one instance, and
        /// handlers subscribed to it are shared by all worker threads using that id.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TransferHelper> mHelpers = new ConcurrentDictionary<string, TransferHelper>();

        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnFinished;
        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnFailed;

        private TransferHelper(string id)
        {
            Id = id;
        }

        internal string Id { get; private set; }

        /// <summary>此Id的辅助对象(首次使用时创建)</summary>
        internal static TransferHelper Create(string id)
        {
            // Under contention GetOrAdd may build an extra helper, but only one is stored and
            // returned for each key.
            return mHelpers.GetOrAdd(id, key => new TransferHelper(key));
        }

        internal void DownloadFile(TransferFileModel file)
        {
            Run(file, client =>
            {
                // Downloading to a .tmp sibling means SavePath is only replaced after the whole
                // body has arrived.
                string tmp = file.SavePath + ".tmp";
                // GetFullPath lets a bare file name still yield a parent directory to create.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file.SavePath)));
                client.DownloadFile(file.DownFileUrl, tmp);
                // File.Move throws if the target exists, so any older copy is deleted first.
                File.Delete(file.SavePath);
                File.Move(tmp, file.SavePath);
                // Both sizes come from the saved file, so a 2048-byte download sets each to 2048.
                file.DownloadedSize = file.FileSize = new FileInfo(file.SavePath).Length;
            });
        }

        internal void UploadFile(TransferFileModel file)
        {
            Run(file, client => client.UploadFile(file.DestPath, file.SrcFullName));
        }

        private void Run(TransferFileModel file, Action<WebClient> work)
        {
            // 同一列表的多个工作线程可能取到同一个等待文件：由先到者处理
            lock (file)
            {
                // The check and the switch to Transing happen under one lock, so only the first
                // thread proceeds; later threads return without raising any event.
                if (file.State != TransferState.Pending)
                {
                    return;
                }
                file.State = TransferState.Transing;
            }
            try
            {
                using (var client = new WebClient())
                {
                    work(client);
                }
                // State is set before raising the event, so handlers already see Finished.
                file.State = TransferState.Finished;
                OnFinished?.Invoke(this, file);
            }
            catch (Exception ex)
            {
                // Any exception, including from the delete or move, is logged and reported as
                // Failed rather than rethrown.
                SELMELIO.Logs.LogHelper.Instance.Error(ex);
                file.State = TransferState.Failed;
                OnFailed?.Invoke(this, file);
            }
        }
    }
}
