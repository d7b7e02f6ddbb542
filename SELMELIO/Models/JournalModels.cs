using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace SELMELIO.Models
{
    /// <summary>A magazine (journal) record kept by the journal library.</summary>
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

    /// <summary>A magazine on the user's shelf with its download state.</summary>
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

        /// <summary>Download data of the journal while it is on the shelf (not stored).</summary>
        [SQLite.Ignore, System.Xml.Serialization.XmlIgnore]
        public TransferJournalData Data { get; set; }

        /// <summary>The object that carries out the journal's transfer (not stored).</summary>
        [SQLite.Ignore, System.Xml.Serialization.XmlIgnore]
        public object TransObject { get; set; }

        public bool IsNewBook
        {
            get { return mIsNewBook; }
            set { mIsNewBook = value; RaisePropertyChanged(nameof(IsNewBook)); }
        }

        /// <summary>Cover picture bytes.</summary>
        public byte[] Thumbnail
        {
            get { return mThumbnail; }
            set { mThumbnail = value; RaisePropertyChanged(nameof(Thumbnail)); }
        }

        /// <summary>
        /// Runs the action with the parameter on the UI thread (directly when there is no WPF application),
        /// waiting for it unless isAsync is true.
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

    /// <summary>Where a journal on the shelf is read from.</summary>
    public enum JournalState
    {
        Online,
        PlayByLocal
    }

    /// <summary>Flags of a journal's download type.</summary>
    public enum TransferJournalType
    {
        Download = 1,
        Pause = 4
    }

    /// <summary>Download data of a journal: its state, download type and model.</summary>
    public class TransferJournalData : IDisposable
    {
        public JournalState _JournalState { get; set; }
        public int _DownloadType { get; set; }
        public bool IsCompleted { get; set; }
        public TransferJournalModel Model { get; set; }

        /// <summary>Drops the link to the model; the data is not used afterwards.</summary>
        public void Dispose()
        {
            Model = null;
        }
    }
}
