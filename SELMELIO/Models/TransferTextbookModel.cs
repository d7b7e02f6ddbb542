using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELMELIO.Data.DataModels;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// 用户书架上的教材及其下载（传输）状态，存于 TransferTextbook 表，每个用户每本教材一行
    /// </summary>
    [Table("TransferTextbook")]
    public class TransferTextbookModel : BaseModel
    {
        private int mTransProgress;
        private int mTransState;
        private string mSpeed;
        private bool mIsShowContinue;
        private bool mIsShowUpdate;
        private string mCoverPath;
        private bool mIsMask;
        private string mMaskText;
        private bool mIsShowDownloading;
        private string mImageSource;
        private TransferState mTransferState = TransferState.NoStart;

        public TransferTextbookModel()
        {
        }

        /// <summary>按列名与属性名对应，从数据行填充模型</summary>
        public TransferTextbookModel(DataRow row)
        {
            foreach (DataColumn column in row.Table.Columns)
            {
                var property = typeof(TransferTextbookModel).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance);
                object value = row[column];
                if (property == null || !property.CanWrite || value == null || value is DBNull)
                {
                    continue;
                }
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (type == typeof(string) || type.IsPrimitive || type.IsEnum)
                {
                    property.SetValue(this, type.IsEnum ? Enum.ToObject(type, Convert.ToInt64(value)) : Convert.ChangeType(value, type));
                }
            }
        }

        // 标识
        // 同一样东西的各个名字共用一个值：表与 json 只存 ID、UserID、Name，其余名字不存
        public string ID { get; set; }
        [Ignore, JsonIgnore]
        public string Id { get { return ID; } set { ID = value; } }
        public string IDKey { get; set; }
        [Ignore, JsonIgnore]
        public string TBId { get { return ID; } set { ID = value; } }
        [Ignore, JsonIgnore]
        public string tbid { get { return ID; } set { ID = value; } }
        [Ignore, JsonIgnore]
        public string bookid { get { return ID; } set { ID = value; } }
        [Ignore, JsonIgnore]
        public string BookId { get { return ID; } set { ID = value; } }
        [Ignore, JsonIgnore]
        public string TextBookId { get { return ID; } set { ID = value; } }
        public string TransferID { get; set; }
        public string UserID { get; set; }
        [Ignore, JsonIgnore]
        public string UserId { get { return UserID; } set { UserID = value; } }
        public string UploadUserId { get; set; }
        public string ProductID { get; set; }

        // 描述
        public string Name { get; set; }
        [Ignore, JsonIgnore]
        public string TBName { get { return Name; } set { Name = value; } }
        [Ignore, JsonIgnore]
        public string BookName { get { return Name; } set { Name = value; } }
        [Ignore, JsonIgnore]
        public string bookTitle { get { return Name; } set { Name = value; } }
        public string ModelName { get; set; }
        public string ChineseName { get; set; }
        public string ChineseSingleNameClass { get; set; }
        public string ClassText { get; set; }
        public string Category { get; set; }
        public string BookCategories { get; set; }
        public string Barcode { get; set; }
        public string RemarkText { get; set; }
        public string Edition { get; set; }
        public string Volume { get; set; }
        public string Level { get; set; }
        public string Grade { get; set; }
        public string GradeId { get; set; }
        public string GradeText { get; set; }
        public string PhaseCode { get; set; }
        public string PhaseName { get; set; }
        public string SubjectCode { get; set; }
        public string SubjectId { get; set; }
        public string SubjectName { get; set; }
        public string SubjectText { get; set; }
        public string PublisherCode { get; set; }
        public string PublisherName { get; set; }
        public string PublishId { get; set; }
        public string PublishText { get; set; }
        public string XD { get; set; }
        public string XK { get; set; }
        public string LYCN { get; set; }
        public string DvXmlSource { get; set; }
        public string Come_in { get; set; }
        public string Come_in_ex { get; set; }
        public string Tag { get; set; }
        public bool IsAuthorizeBook { get; set; }
        public bool IsUseFreeResource { get; set; }
        public bool HasChild { get; set; }
        public string AnandEncryption { get; set; }

        // 版本与日期
        public int Version { get; set; }
        public int TbVersion { get; set; }
        public int ResVersion { get; set; }
        public string LatestVersion { get; set; }
        public string LastestTime { get; set; }
        public string CreatedAt { get; set; }
        public string AddTime { get; set; }
        public string DownloadTime { get; set; }
        public string opentime { get; set; }
        public string ThumbTimestamp { get; set; }
        public int CanUpdateFlag { get; set; }
        public bool IsNew { get; set; }

        // 文件
        public string Path { get; set; }
        public string DirPath { get; set; }
        public string TempDir { get; set; }
        public string DownloadDirectory { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbNail { get; set; }
        public string NdBackup { get; set; }
        public string TbResRootPath { get; set; }
        public string Thumb { get; set; }
        public string GitlabPath { get; set; }
        public string Parent { get; set; }
        public long SumSize { get; set; }
        public int pages { get; set; }
        public int DirSize_TotalJpgsNum { get; set; }
        public int DirSize_DownloadedCompletedJpgsNum { get; set; }

        public string CoverPath
        {
            get { return mCoverPath; }
            set { mCoverPath = value; RaisePropertyChanged(nameof(CoverPath)); }
        }

        // 传输状态
        public int State { get; set; }
        public int Progress { get; set; }
        public int TransType { get; set; }
        public int OperatType { get; set; }
        public int DownState { get; set; }
        public int CheckState { get; set; }
        public int DOrder { get; set; }
        public int IsDownloadResource { get; set; }
        public bool CacheRes { get; set; }
        public string DownloadState { get; set; }
        public int committype { get; set; }
        public int downtype { get; set; }
        public int pause { get; set; }
        public int pccache { get; set; }
        public string TransferContent { get; set; }
        public int DownloadType { get; set; }
        public bool IsNeedUpdate { get; set; }

        public int TransProgress
        {
            get { return mTransProgress; }
            set { mTransProgress = value; RaisePropertyChanged(nameof(TransProgress)); }
        }

        public int TransState
        {
            get { return mTransState; }
            set { mTransState = value; RaisePropertyChanged(nameof(TransState)); }
        }

        public string Speed
        {
            get { return mSpeed; }
            set { mSpeed = value; RaisePropertyChanged(nameof(Speed)); }
        }

        public bool IsShowContinue
        {
            get { return mIsShowContinue; }
            set { mIsShowContinue = value; RaisePropertyChanged(nameof(IsShowContinue)); }
        }

        public bool IsShowUpdate
        {
            get { return mIsShowUpdate; }
            set { mIsShowUpdate = value; RaisePropertyChanged(nameof(IsShowUpdate)); }
        }

        // 界面状态（不存表）
        [Ignore]
        public bool IsMask
        {
            get { return mIsMask; }
            set { mIsMask = value; RaisePropertyChanged(nameof(IsMask)); }
        }

        [Ignore]
        public string MaskText
        {
            get { return mMaskText; }
            set { mMaskText = value; RaisePropertyChanged(nameof(MaskText)); }
        }

        [Ignore]
        public bool IsShowDownloading
        {
            get { return mIsShowDownloading; }
            set { mIsShowDownloading = value; RaisePropertyChanged(nameof(IsShowDownloading)); }
        }

        /// <summary>书架上显示的封面图片路径</summary>
        [Ignore]
        public string ImageSource
        {
            get { return mImageSource; }
            set { mImageSource = value; RaisePropertyChanged(nameof(ImageSource)); }
        }

        // 关联对象（不存表）
        [Ignore]
        public TextbookModel TextbookModel { get; set; }

        [Ignore]
        public TextBook TextBook { get; set; }

        [Ignore]
        public ChaptersModelList ChapterModelList { get; set; }

        [Ignore]
        public List<ChaptersModel> bookList { get; set; }

        [Ignore]
        public List<TransferChapterModel> Chapters { get; set; }

        [Ignore]
        public ResourcesModelList Resources { get; set; }

        [Ignore]
        public List<TransferTextbookModel> Childs { get; set; }

        /// <summary>读取导入包的教材状态文件（JSON：导出的 TransferTextbook 行或单个对象），
        /// 返回第一行；文件不存在或为空时返回 null</summary>
        public static TransferTextbookModel GetBookState(string jsonFile)
        {
            if (string.IsNullOrEmpty(jsonFile) || !File.Exists(jsonFile))
            {
                return null;
            }
            JToken state = JToken.Parse(File.ReadAllText(jsonFile));
            state = state is JArray rows ? rows.FirstOrDefault() : state;
            return state == null || state.Type == JTokenType.Null ? null : state.ToObject<TransferTextbookModel>();
        }

        /// <summary>复制出值相同的新模型（开始新下载前使用）</summary>
        public static TransferTextbookModel ModeConverter(TransferTextbookModel source)
        {
            if (source == null)
            {
                return null;
            }
            var model = new TransferTextbookModel();
            model.RefreshModel(source);
            return model;
        }

        /// <summary>把另一模型的所有值复制到本模型并刷新绑定</summary>
        public void RefreshModel(TransferTextbookModel source)
        {
            if (source == null)
            {
                return;
            }
            foreach (var property in typeof(TransferTextbookModel).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(this, property.GetValue(source));
                }
            }
            mTransferState = source.mTransferState;
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>取用从服务器获取的教材描述</summary>
        public void MapFrom(TextbookModel textbook)
        {
            if (textbook == null)
            {
                return;
            }
            TextbookModel = textbook;
            TBId = textbook.TextbookId ?? textbook.Id;
            TBName = textbook.Name ?? textbook.BookName;
            Name = TBName;
            CoverPath = textbook.CoverPath;
            Path = textbook.path;
            ThumbNail = textbook.thumbPath;
            LatestVersion = textbook.VersionId ?? string.Empty;
        }

        /// <summary>本次下载对应的教材</summary>
        public TextbookModel Trans2TextBook()
        {
            return new TextbookModel
            {
                TextbookId = ID,
                Name = Name ?? TBName,
                BookName = BookName ?? Name ?? TBName,
                CoverPath = CoverPath,
                VersionId = Version.ToString()
            };
        }

        /// <summary>教材在书城显示后刷新绑定</summary>
        public void IsCenterState()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>教材在书架显示后刷新绑定</summary>
        public void IsShelfState()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>是否为点读（PN）教材，即产品编号以 "PN" 开头</summary>
        public bool IsPNTextbook()
        {
            return !string.IsNullOrEmpty(ProductID) && ProductID.StartsWith("PN", StringComparison.OrdinalIgnoreCase);
        }

        public TransferState GetTransferState()
        {
            return mTransferState;
        }

        public void Start(bool downloadResource)
        {
            CacheRes = downloadResource;
            SetTransferState(TransferState.Start);
        }

        public void Wait()
        {
            SetTransferState(TransferState.Wait);
        }

        public void Pause()
        {
            SetTransferState(TransferState.Pause);
        }

        public void Restart()
        {
            SetTransferState(TransferState.Wait);
        }

        /// <summary>新下载开始前清除上次下载留下的暂停</summary>
        public void SetStopFlagFalse()
        {
            if (mTransferState == TransferState.Pause)
            {
                SetTransferState(TransferState.NoStart);
            }
        }

        private void SetTransferState(TransferState state)
        {
            mTransferState = state;
            DownloadState = state.ToString();
            RaisePropertyChanged(nameof(DownloadState));
        }
    }

    public class TransferTextbookModelList : ObservableCollection<TransferTextbookModel>
    {
        public TransferTextbookModelList()
        {
        }

        public TransferTextbookModelList(IEnumerable<TransferTextbookModel> items) : base(items)
        {
        }
    }
}
