/*
 * Moves one file of a TransFileList over HTTP: a download from DownFileUrl to SavePath (through a .tmp
 * file) or an upload of SrcFullName to DestPath, of a file still Pending. Its State goes Transing, then Finished or Failed,
 * and OnFinished/OnFailed are raised. Helpers are kept by Id, so the workers of one list share theirs.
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
        private static readonly ConcurrentDictionary<string, TransferHelper> mHelpers = new ConcurrentDictionary<string, TransferHelper>();

        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnFinished;
        internal event SELMELIO.Utilities.EventHandler<TransferFileModel> OnFailed;

        private TransferHelper(string id)
        {
            Id = id;
        }

        internal string Id { get; private set; }

        /// <summary>The helper with this Id (made on first use).</summary>
        internal static TransferHelper Create(string id)
        {
            return mHelpers.GetOrAdd(id, key => new TransferHelper(key));
        }

        internal void DownloadFile(TransferFileModel file)
        {
            Run(file, client =>
            {
                string tmp = file.SavePath + ".tmp";
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file.SavePath)));
                client.DownloadFile(file.DownFileUrl, tmp);
                File.Delete(file.SavePath);
                File.Move(tmp, file.SavePath);
                file.DownloadedSize = file.FileSize = new FileInfo(file.SavePath).Length;
            });
        }

        internal void UploadFile(TransferFileModel file)
        {
            Run(file, client => client.UploadFile(file.DestPath, file.SrcFullName));
        }

        private void Run(TransferFileModel file, Action<WebClient> work)
        {
            // Workers of one list may reach the same waiting file: the first one takes it.
            lock (file)
            {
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
                file.State = TransferState.Finished;
                OnFinished?.Invoke(this, file);
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error(ex);
                file.State = TransferState.Failed;
                OnFailed?.Invoke(this, file);
            }
        }
    }
}
