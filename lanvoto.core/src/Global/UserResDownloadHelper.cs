using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace lanvoto.core.Global
{
    /// <summary>
    /// 我的资源的同步：按资源的 fileurl 下载、上传（PUT）本地文件，删除本地文件。
    /// 本地文件放在 DataDirectory\UserRes\{tmk}\{chapterId}.pdf。
    /// </summary>
    public class UserResDownloadHelper
    {
        private static readonly UserResDownloadHelper instance = new UserResDownloadHelper();
        private List<UserResourceModel> mUserReses = new List<UserResourceModel>();

        /// <summary>
        /// 一个资源下载或上传完成
        /// </summary>
        public event Action<TransferFileModel> ResIsFinished;

        /// <summary>
        /// 一个资源的文件已删除
        /// </summary>
        public event Action<TransferFileModel> ResDelIsFinished;

        public static UserResDownloadHelper GetInstance()
        {
            return instance;
        }

        public SynchOperateType OperateType { get; private set; }

        public void Initialize(List<UserResourceModel> userReses, SynchOperateType operateType)
        {
            mUserReses = new List<UserResourceModel>(userReses ?? new List<UserResourceModel>());
            OperateType = operateType;
        }

        public void DownloadResource(Window owner)
        {
            Run(owner, model =>
            {
                string path = GetSectionDownloadPath(model);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var client = new WebClient())
                    client.DownloadFile(model.fileurl, path);
            }, () => ResIsFinished);
        }

        public void UploadResource(Window owner)
        {
            Run(owner, model =>
            {
                using (var client = new WebClient())
                    client.UploadFile(model.fileurl, "PUT", GetSectionDownloadPath(model));
            }, () => ResIsFinished);
        }

        public void DeleteResource(Window owner)
        {
            foreach (UserResourceModel model in mUserReses)
            {
                string path = GetSectionDownloadPath(model);
                if (File.Exists(path))
                    File.Delete(path);
                ResDelIsFinished?.Invoke(new TransferFileModel { model = model });
            }
        }

        /// <summary>
        /// 在后台逐个处理资源，每完成一个在界面线程触发完成事件；失败的记日志
        /// </summary>
        private void Run(Window owner, Action<UserResourceModel> work, Func<Action<TransferFileModel>> finished)
        {
            var reses = mUserReses;
            var dispatcher = owner?.Dispatcher ?? Application.Current?.Dispatcher;
            TaskEx.Run(() =>
            {
                foreach (UserResourceModel model in reses)
                {
                    try
                    {
                        work(model);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                        continue;
                    }
                    var file = new TransferFileModel { model = model };
                    if (dispatcher != null)
                        dispatcher.Invoke(() => finished()?.Invoke(file));
                    else
                        finished()?.Invoke(file);
                }
            });
        }

        /// <summary>
        /// 章节文件名
        /// </summary>
        public static string GetChapterFilePath(string tmk, string chapterId)
        {
            return chapterId + ".pdf";
        }

        /// <summary>
        /// 资源所在的本地文件夹
        /// </summary>
        public static string GetDownloadChapterPath(UserResourceModel model)
        {
            string tmk = string.IsNullOrEmpty(model.tmk) ? ReaderConfigure.UserResDownTmk : model.tmk;
            return Path.Combine(SQLiteHelper.DataDirectory, "UserRes", tmk);
        }

        /// <summary>
        /// 资源文件的本地路径
        /// </summary>
        public static string GetSectionDownloadPath(UserResourceModel model)
        {
            string fileName = string.IsNullOrEmpty(model.fileName) ? GetChapterFilePath(model.tmk, model.chapterId) : model.fileName;
            return Path.Combine(GetDownloadChapterPath(model), fileName);
        }

        /// <summary>
        /// 资源封面的本地文件夹
        /// </summary>
        public static string GetBookDownloadIconPath(UserResourceModel model)
        {
            return Path.Combine(GetDownloadChapterPath(model), "Icons");
        }

        /// <summary>
        /// PDF 的页数（数 /Type /Page 对象），文件不存在时为 0
        /// </summary>
        public static int GetChapterPdfPageSize(string pdfPath)
        {
            if (!File.Exists(pdfPath))
            {
                return 0;
            }
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(pdfPath));
            return Regex.Matches(text, @"/Type\s*/Page(?![a-zA-Z])").Count;
        }
    }
}
