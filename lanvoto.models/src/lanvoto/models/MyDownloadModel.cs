/*
 * One downloaded package for one user, mapped to the "mydownload" table through the SELMELIO
 * attributes and to JSON through the JsonProperty names. The mapped members hold identity, title,
 * time, byte size, local path and progress. MaxProgress, IsProgressVisible, ProgressText and
 * IsChecked carry no Column or JsonProperty attribute and hold progress-bar and selection state.
 * PackageSize derives a readable size from FileSize, and Clone copies the settable members into a
 * new instance.
 */
using System;
using SELMELIO.Attributes;
using SELMELIO.Models;
using Newtonsoft.Json;

namespace lanvoto.models
{
    [Table("mydownload")]
    public class MyDownloadModel : SELMELIO.Models.BaseModel
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        private int? mID;
        /// <summary>
        /// ID is a nullable primary key marked JsonIgnore, so JSON never supplies or emits it; it
        /// stays null until assigned in code.
        /// </summary>
        [Column("id")]
        [NotNull]
        [Unique, PrimaryKey]
        [JsonIgnore]
        public int? ID
        {
            get { return this.mID; }
            set { this.mID = value; }
        }

        /// <summary>
        /// 对应下载项目标识
        /// </summary>
        private string mTbId;
        /// <summary>
        /// TbId is limited to 13 characters. TbId, UserID and Title are all marked NotNull, unlike
        /// the later columns.
        /// </summary>
        [MaxLength(13)]
        [Column("tbid")]
        [JsonProperty("tbid")]
        [NotNull]
        public string TbId
        {
            get { return this.mTbId; }
            set { this.mTbId = value; }
        }

        /// <summary>
        /// 当前用户标识
        /// </summary>
        private string mUserID;  
        [MaxLength(32)]
        [Column("user_id")]
        [JsonProperty("user_id")]
        [NotNull]
        public string UserID
        {
            get { return this.mUserID; }
            set { this.mUserID = value; }
        }

        /// <summary>
        /// 包的名称（不含版本号）
        /// </summary>
        private string mTitle;
        [JsonProperty("title")]
        [MaxLength(128)]
        [Column("title")]
        [NotNull]
        public string Title
        {
            get { return this.mTitle; }
            set { this.mTitle = value; }
        }

        /// <summary>
        /// 下载的时间
        /// </summary>
        private string mDownloadTime;
        /// <summary>
        /// The download time is kept as text of up to 32 characters, not as a DateTime, so its
        /// format is whatever the writer supplies.
        /// </summary>
        [MaxLength(32)]
        [JsonProperty("download_time")]
        [Column("download_time")]
        public string DownloadTime
        {
            get { return this.mDownloadTime; }
            set { this.mDownloadTime= value; }
        }

        /// <summary>
        /// 包的大小(单位byte)
        /// </summary>
        private long mSize;
        [Column("package_size")]
        [MaxLength(20)]
        [JsonProperty("package_size")]
        public long FileSize
        {
            get { return this.mSize; }
            set { this.mSize = value; }
        }

        /// <summary>
        /// 相对本地路径
        /// </summary>
        private string mFilePath;
        [JsonProperty("file_path")]
        [MaxLength(256)]
        [Column("file_path")]
        public string FilePath
        {
            get { return this.mFilePath; }
            set { this.mFilePath = value; }
        }

        private int progress;
        /// <summary>
        /// 下载进度(0-100)
        /// </summary>
        [JsonProperty("progress")]
        [Column("progress")]
        public int Progress
        {
            // The setter does not clamp, so values outside 0-100 or above MaxProgress are stored
            // as given.
            get { return this.progress; }
            set { this.progress = value; }
        }

        private int mMaxProgress;
        /// <summary>
        /// 下载进度的最大值
        /// </summary>
        public int MaxProgress
        {
            get { return this.mMaxProgress; }
            set { this.mMaxProgress=value; }       
        }

        private bool mIsProgressVisible;        
        /// <summary>
        /// 是否显示下载进度条
        /// </summary>
        public bool IsProgressVisible
        {
            get { return this.mIsProgressVisible; }
            set { this.mIsProgressVisible=value; }
        }

        private string mProgressText;
        /// <summary>
        /// 下载进度状态描述
        /// </summary>
        public string ProgressText
        {
            get { return this.mProgressText; }
            set { this.mProgressText=value; }
        }

        private string mPackageSize;
        /// <summary>
        /// 辅助属性 包的大小
        /// </summary>       
        public string PackageSize
        {
            get
            {
                // At or above 1048576 bytes the size is shown in MB with one decimal, otherwise in
                // KB. For example, 1572864 gives "1.5MB", 2048 gives "2KB", 0 gives "0KB", and
                // 1048575 rounds to 1024.0 and gives "1024KB". Math.Round uses banker's rounding
                // by default, and the number is formatted with the current culture's decimal
                // separator.
                if (FileSize >= 1048576)
                {
                    double k= Math.Round((double)FileSize/1048576, 1);
                    return k + "MB";
                }
                double v = Math.Round((double)FileSize/1024, 1);
                return v+"KB";
            }
            private set { this.mPackageSize= value; }           
        }

        private bool mIsChecked=false;
        /// <summary>
        /// 是否选择该项
        /// </summary>
        public bool IsChecked
        {
            get { return this.mIsChecked; }
            set { this.mIsChecked=value; }
        }

        /// <summary>
        /// Copies each settable property into a new instance, including ID, so the copy shares the
        /// same primary key. PackageSize needs no copy because it is recomputed from FileSize.
        /// String members are shared references, which is fine because strings are immutable.
        /// </summary>
        public MyDownloadModel Clone()
        {
            MyDownloadModel temp = new MyDownloadModel();
            temp.TbId = this.TbId;
            temp.ID = this.ID;
            temp.Title = this.Title;
            temp.UserID = this.UserID;
            temp.FileSize = this.FileSize;
            temp.FilePath = this.FilePath;
            temp.DownloadTime = this.DownloadTime;
            temp.Progress = this.progress;
            temp.IsChecked = this.IsChecked;
            temp.MaxProgress = this.mMaxProgress;
            temp.IsProgressVisible = this.IsProgressVisible;
            temp.ProgressText = this.ProgressText;
            return temp;
        }

    }
}
