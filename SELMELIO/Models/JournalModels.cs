using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace SELMELIO.Models
{
    /// <summary>杂志库保存的杂志记录</summary>
    public class JournalModel : BaseModel
    {
        public string ID { get; set; }
        public int Type { get; set; }
        public int State { get; set; }
        public string SavePath { get; set; }
        public string ResourceUrl { get; set; }
    }

    public class JournalModelList : List<JournalModel>
    {
        public JournalModelList()
        {
        }

        public JournalModelList(IEnumerable<JournalModel> items) : base(items)
        {
        }
    }

    /// <summary>用户书架上的杂志及其下载状态</summary>
    public class TransferJournalModel : BaseModel
    {
        private bool mIsNewBook;
        private byte[] mThumbnail;

        public string ID { get; set; }
        public string GUID { get; set; }
        public string ReportID { get; set; }
        public string ReportNo { get; set; }
        public string ReportYear { get; set; }
        public string TbId { get; set; }
        public string ResId { get; set; }
        public string UserJn { get; set; }
        public string UserRole { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public string Isbn { get; set; }
        public string IsbnCode { get; set; }
        public string PubComp { get; set; }
        public string PubDate { get; set; }
        public string Pinyin { get; set; }
        public string ContentType { get; set; }
        public string UpdateTime { get; set; }
        public int TBVerMaj { get; set; }
        public int TBVerMin { get; set; }
        public string TBResVer { get; set; }
        public string NewVersion { get; set; }
        public bool NeedUpdate { get; set; }
        public bool IsSD { get; set; }
        public int State { get; set; }
        public int TransType { get; set; }
        public int Downloaded { get; set; }
        public int SizeTotal { get; set; }
        public int _DownloadType { get; set; }
        public string ResName { get; set; }
        public string ResPath { get; set; }
        public string ResSize { get; set; }
        public string ResState { get; set; }
        public string Img { get; set; }
        public string ImageUrl { get; set; }
        public string BookUrl { get; set; }
        public string TBImgUrl { get; set; }
        public string TBImgLocalPath { get; set; }
        public string TBBookUrl { get; set; }
        public string TBBookLocalPath { get; set; }

        /// <summary>杂志在书架上时的下载数据（不保存）</summary>
        [SQLite.Ignore, System.Xml.Serialization.XmlIgnore]
        public TransferJournalData Data { get; set; }

        /// <summary>执行杂志传输的对象（不保存）</summary>
        [SQLite.Ignore, System.Xml.Serialization.XmlIgnore]
        public object TransObject { get; set; }

        public bool IsNewBook
        {
            get { return mIsNewBook; }
            set { mIsNewBook = value; RaisePropertyChanged(nameof(IsNewBook)); }
        }

        /// <summary>封面图片数据</summary>
        public byte[] Thumbnail
        {
            get { return mThumbnail; }
            set { mThumbnail = value; RaisePropertyChanged(nameof(Thumbnail)); }
        }

        /// <summary>
        /// 在界面线程上以参数执行action（没有WPF应用时直接执行），isAsync为false时等待执行完
        /// </summary>
        public void DispatcherInvoke(Action<object> action, object parameter, bool isAsync)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action(parameter);
            }
            else if (isAsync)
            {
                dispatcher.BeginInvoke(action, parameter);
            }
            else
            {
                dispatcher.Invoke(action, parameter);
            }
        }
    }

    /// <summary>书架上杂志的阅读来源</summary>
    public enum JournalState
    {
        Online,
        PlayByLocal
    }

    /// <summary>杂志下载类型的标记</summary>
    public enum TransferJournalType
    {
        Download = 1,
        Pause = 4
    }

    /// <summary>杂志的下载数据：状态、下载类型和模型</summary>
    public class TransferJournalData : IDisposable
    {
        public JournalState _JournalState { get; set; }
        public int _DownloadType { get; set; }
        public bool IsCompleted { get; set; }
        public TransferJournalModel Model { get; set; }

        /// <summary>断开与模型的关联；之后不再使用该数据</summary>
        public void Dispose()
        {
            Model = null;
        }
    }
}
