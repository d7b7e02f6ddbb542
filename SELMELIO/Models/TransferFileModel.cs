using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELMELIO.Models
{
    /// <summary>
    /// 上传或下载队列中的一个文件：来源、去向及进度
    /// </summary>
    public class TransferFileModel : BaseModel
    {
        private TransferState mTransferState;
        private long mBytesReceived;
        private bool mIsUserSuspended;

        public TransferFileModel()
        {
        }

        /// <summary>把教材资源下载到教材的资源目录</summary>
        public TransferFileModel(ResourcesModel resource, TransferTextbookModel textbook)
        {
            var urls = (resource.URLs ?? resource.URL ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            Id = resource.ID;
            Name = resource.Title ?? resource.Label;
            ResourceID = resource.ResId;
            int type;
            int.TryParse(resource.ResType, out type);
            Type = type;
            Size = resource.size;
            TransType = TransferType.Download;
            TransferType = TransferType.Download;
            State = TransferState.Pending;
            RemoteURLs = urls;
            OriginalPath = urls.Length > 0 ? urls[0] : null;
            DownFileUrl = OriginalPath;
            FileName = OriginalPath == null ? null : System.IO.Path.GetFileName(new Uri(OriginalPath, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(OriginalPath).AbsolutePath : OriginalPath);
            string root = textbook.TbResRootPath ?? textbook.DirPath;
            if (root != null && FileName != null)
            {
                SavePath = System.IO.Path.Combine(root, resource.ChapterID ?? string.Empty, FileName);
            }
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string NewName { get; set; }
        public int Type { get; set; }
        public TransferType TransType { get; set; }
        public TransferType TransferType { get; set; }
        public TransferState State { get; set; }
        public TransferState TransState { get; set; }
        public DeviceFlags DeviceFlag { get; set; }
        public string ResourceID { get; set; }
        public string ResExtendObjectID { get; set; }
        public UserResourceModel UserRm { get; set; }
        public UserResourceModel model { get; set; }

        // 来源和目标
        public string SrcFullName { get; set; }
        public string SrcFilePath { get; set; }
        public string DestPath { get; set; }
        public string DestDir { get; set; }
        public string LocalPath { get; set; }
        public string SavePath { get; set; }
        public string OriginalPath { get; set; }
        public string DepreciationPath { get; set; }
        public string UrlPathName { get; set; }
        public string UploadSubjoinPath { get; set; }
        public string DownFileUrl { get; set; }
        public IEnumerable<string> RemoteURLs { get; set; } = new List<string>();
        public string FileFullName { get; set; }
        public string ZipFileFullName { get; set; }
        public string FileZipFullName { get; set; }
        public string DestConfigPath { get; set; }
        public string totalCfgName { get; set; }
        public bool IsOverride { get; set; } = true;
        public int Permission { get; set; }

        // 对象存储账号
        public string DestENDPOINT { get; set; }
        public string DestACCESSID { get; set; }
        public string DestACCESSKEY { get; set; }
        public string DestBUCKET { get; set; }
        public string SrvENDPOINT { get; set; }
        public string ClientENDPOINT { get; set; }
        public string ClientACCESSID { get; set; }
        public string ClientACCESSKEY { get; set; }
        public string ClientBUCKET { get; set; }
        public string Create { get; set; }
        public string FilePutType { get; set; }

        // 大小和进度
        public long Size { get; set; }
        public long FileSize { get; set; }
        public long FileLength { get; set; }
        public long FileZipLength { get; set; }
        public long TransferSize { get; set; }
        public long FinishedSize { get; set; }
        public long DownloadedSize { get; set; }
        public long bytesToReceive { get; set; }
        public int multiCount { get; set; }
        public string ETag { get; set; }
        public string ServerETag { get; set; }
        public bool HasGetEtag { get; set; }
        public string LastWriteTime { get; set; }
        public bool ShowSpeedFlg { get; set; } = true;
        public bool IsUserCancelled { get; set; }

        public TransferState TransferState
        {
            get { return mTransferState; }
            set { mTransferState = value; RaisePropertyChanged(nameof(TransferState)); }
        }

        public long BytesReceived
        {
            get { return mBytesReceived; }
            set { mBytesReceived = value; RaisePropertyChanged(nameof(BytesReceived)); }
        }

        public bool IsUserSuspended
        {
            get { return mIsUserSuspended; }
            set { mIsUserSuspended = value; RaisePropertyChanged(nameof(IsUserSuspended)); }
        }

        /// <summary>转换器使用的TransferState名称</summary>
        public TransferState TransferStatus
        {
            get { return TransferState; }
            set { TransferState = value; }
        }

        /// <summary>已接收bytesToReceive的百分比（0-100）；大小未知时为0</summary>
        public int DownloadingProcess
        {
            get { return bytesToReceive > 0 ? (int)(BytesReceived * 100 / bytesToReceive) : 0; }
        }
    }

    public class TransferFileModelList : ObservableCollection<TransferFileModel>
    {
        public TransferFileModelList()
        {
        }

        public TransferFileModelList(IEnumerable<TransferFileModel> items) : base(items)
        {
        }
    }
}
