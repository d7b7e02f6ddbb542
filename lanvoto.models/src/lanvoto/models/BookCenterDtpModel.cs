/*
 * Holds one book record from a paged resource-library list, with Newtonsoft attributes mapping
 * each JSON key to a property so that a response deserializes straight into it. Each property
 * pairs a private field with a setter that stores the value and then calls BaseModel's
 * RaisePropertyChanged with the property's name. Properties marked JsonIgnore are never read from
 * or written to JSON. Their values come only from other code. The two button flags among them
 * start as true. The nested ImagesArryModel carries the image file names as they arrive under the
 * "urls" key.
 */
using SELMELIO.Models;
using Newtonsoft.Json;
using System;

namespace lanvoto.models
{
    /// <summary>
    /// 教师教参类
    /// </summary>
    public class BookCenterDtpModel : BaseModel
    {
        /// <summary>
        /// Set the backing fields only through their setters; writing a field directly inside the
        /// class skips RaisePropertyChanged for that property.
        /// </summary>
        private string mId;
        /// <summary>
        /// 电子书包资源库-教材资源ID
        /// </summary>
        [JsonProperty("id")]
        public string ID
        {
            get { return mId; }
            // No comparison with the old value comes first, so every assignment reaches
            // RaisePropertyChanged, even one that sets the same ID again.
            set
            {
                mId = value;
                // The name is passed as a plain string literal, so renaming the property means
                // editing this literal too, or the raised name will no longer match the property.
                RaisePropertyChanged("ID");
            }
        }
        private string mName;
        /// <summary>
        /// 电子书包资源库-教材资源名称
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get { return mName; }
            set
            {
                mName = value;
                RaisePropertyChanged("Name");
            }
        }
        private string med;
        /// <summary>
        /// 电子书包资源库-教材资源Edition
        /// </summary>
        [JsonProperty("ed")]
        public string ED
        {
            get { return med; }
            set
            {
                med = value;
                RaisePropertyChanged("ED");
            }
        }
        /// <summary>
        /// msbHeading backs SubHeading; test it with string.IsNullOrWhiteSpace rather than for null
        /// alone, since the value may be blank or only spaces.
        /// </summary>
        private string msbHeading;
        /// <summary>
        /// 电子书包资源库-教材资源副标题，无则用空格隔开或为空
        /// </summary>
        [JsonProperty("sub_heading")]
        public string SubHeading
        {
            get { return msbHeading; }
            set
            {
                msbHeading = value;
                RaisePropertyChanged("SubHeading");
            }
        }
        /// <summary>
        /// ModifyTime and PublishTime stay strings exactly as the JSON supplies them; nothing here
        /// parses them as dates, so code that reads them must handle the format.
        /// </summary>
        private string mModifyTime;
        /// <summary>
        /// 电子书包资源库-最新修改时间
        /// </summary>
        [JsonProperty("s_modify_time")]
        public string ModifyTime
        {
            get { return mModifyTime; }
            set
            {
                mModifyTime = value;
                RaisePropertyChanged("ModifyTime");
            }
        }
        /// <summary>
        /// A nullable long keeps a missing or null "pc_size" as null instead of 0, so null means no
        /// size was sent while 0 is a real size.
        /// </summary>
        private long? mBookSize;
        /// <summary>
        /// 电子书包资源库-PC端大小
        /// </summary>
        [JsonProperty("pc_size")]
        public Nullable<long> BookSize
        {
            get { return mBookSize; }
            set
            {
                mBookSize = value;
                RaisePropertyChanged("BookSize");
            }
        }
        private long? mResSize;
        /// <summary>
        /// 电子书包资源库-RES端大小
        /// </summary>
        [JsonProperty("res_size")]
        public Nullable<long> ResSize
        {
            get { return mResSize; }
            set
            {
                mResSize = value;
                RaisePropertyChanged("ResSize");
            }
        }
        private string mIsbn;
        /// <summary>
        /// 电子书包资源库-ISBN编码
        /// </summary>
        [JsonProperty("isbn")]
        public string Isbn
        {
            get { return mIsbn; }
            set
            {
                mIsbn = value;
                RaisePropertyChanged("Isbn");
            }
        }
        private string mPublishTime;
        /// <summary>
        /// 电子书包资源库-出版时间
        /// </summary>
        [JsonProperty("publich_time")]
        public string PublishTime
        {
            get { return mPublishTime; }
            set
            {
                mPublishTime = value;
                RaisePropertyChanged("PublishTime");
            }
        }
        private string mFolio;
        /// <summary>
        /// 电子书包资源库-开本
        /// </summary>
        [JsonProperty("folio")]
        public string Folio
        {
            get { return mFolio; }
            set
            {
                mFolio = value;
                RaisePropertyChanged("Folio");
            }
        }
        private string mSeries;
        /// <summary>
        /// 电子书包资源库-系列类别
        /// </summary>
        [JsonProperty("series")]
        public string Series
        {
            get { return mSeries; }
            set
            {
                mSeries = value;
                RaisePropertyChanged("Series");
            }
        }
        /// <summary>
        /// The same null-versus-zero rule as BookSize applies to the download total and to ResCount
        /// below.
        /// </summary>
        private long? mDownloadTimes;
        /// <summary>
        /// 电子书包资源库-下载总数
        /// </summary>
        [JsonProperty("down_times")]
        public Nullable<long> DownloadTimes
        {
            get { return mDownloadTimes; }
            set
            {
                mDownloadTimes = value;
                RaisePropertyChanged("DownloadTimes");
            }
        }
        private long? mResCount;
        /// <summary>
        /// 电子书包资源库-资源条数
        /// </summary>
        [JsonProperty("res_count")]
        public Nullable<long> ResCount
        {
            get { return mResCount; }
            set
            {
                mResCount = value;
                RaisePropertyChanged("ResCount");
            }
        }
        private string mContent;
        /// <summary>
        /// 电子书包资源库-教材简介
        /// </summary>
        [JsonProperty("content")]
        public string Content
        {
            get { return mContent; }
            set
            {
                mContent = value;
                RaisePropertyChanged("Content");
            }
        }
        /// <summary>
        /// ImagesArryModel has plain auto-properties without notification, so changing HeadImage on
        /// the existing object raises nothing; only assigning a whole new object through ImageNames
        /// calls RaisePropertyChanged.
        /// </summary>
        private ImagesArryModel mImageNames;
        /// <summary>
        /// 电子书包资源库-书本图片数组
        /// </summary>
        [JsonProperty("urls")]
        public ImagesArryModel ImageNames
        {
            get { return mImageNames; }
            set
            {
                mImageNames = value;
                RaisePropertyChanged("ImageNames");
            }
        }
        /// <summary>
        /// The four JsonIgnore image strings are separate from ImageNames: deserialization leaves
        /// them null, and only code that assigns them fills them.
        /// </summary>
        private string mImageHead;
        /// <summary>
        /// 电子书包资源库-用户图片-Head
        /// </summary>
        [JsonIgnore]
        public string ImageHead
        {
            get { return mImageHead; }
            set
            {
                mImageHead = value;
                RaisePropertyChanged("ImageHead");
            }
        }
        private string mImageBody1;
        /// <summary>
        /// 电子书包资源库-用户图片-Body1
        /// </summary>
        [JsonIgnore]
        public string ImageBody1
        {
            get { return mImageBody1; }
            set
            {
                mImageBody1 = value;
                RaisePropertyChanged("ImageBody1");
            }
        }
        private string mImageBody2;
        /// <summary>
        /// 电子书包资源库-用户图片-Body2
        /// </summary>
        [JsonIgnore]
        public string ImageBody2
        {
            get { return mImageBody2; }
            set
            {
                mImageBody2 = value;
                RaisePropertyChanged("ImageBody2");
            }
        }
        private string mImageBody3;
        /// <summary>
        /// 电子书包资源库-用户图片-Body3
        /// </summary>
        [JsonIgnore]
        public string ImageBody3
        {
            get { return mImageBody3; }
            set
            {
                mImageBody3 = value;
                RaisePropertyChanged("ImageBody3");
            }
        }
        /// <summary>
        /// The field initializer runs before any deserialized values are applied, and JsonIgnore
        /// keeps JSON from touching this flag, so every instance shows the button until code sets
        /// false.
        /// </summary>
        private bool mShowDownloadBtn = true;
        /// <summary>
        /// 是否显示下载按钮，主要用于多个下载页面
        /// </summary>
        [JsonIgnore]
        public bool ShowDownloadBtn
        {
            get { return mShowDownloadBtn; }
            set
            {
                mShowDownloadBtn = value;
                RaisePropertyChanged("ShowDownloadBtn");
            }
        }
        /// <summary>
        /// The default-true rule of ShowDownloadBtn holds for this flag as well.
        /// </summary>
        private bool mShowJoinInBtn = true;
        /// <summary>
        /// 是否显示加入书架按钮，主要用于多个下载页面
        /// </summary>
        [JsonIgnore]
        public bool ShowJoinInBtn
        {
            get { return mShowJoinInBtn; }
            set
            {
                mShowJoinInBtn = value;
                RaisePropertyChanged("ShowJoinInBtn");
            }
        }
        /// <summary>
        /// Here the property name and the JSON key differ, so anything that serializes or reads
        /// this model sees the key "delete_state", not "DownloadBookRecord".
        /// </summary>
        private string mDownloadBookRecord;
        /// <summary>
        /// 表示是否下载过当前书本，因为删除的时候会利用DeleteState标识删除
        /// 因为存储在数据库中，所以此处映射需要改变，需要保证在5.2.1版本以后可以正常从DB中获取
        /// </summary>
        [JsonProperty("delete_state")]
        public string DownloadBookRecord
        {
            get { return mDownloadBookRecord; }
            set
            {
                // Any string, null included, is stored as given; the setter does not check what
                // the record value contains.
                mDownloadBookRecord = value;
                RaisePropertyChanged("DownloadBookRecord");
            }
        }
    }

    /// <summary>
    /// 图片模型
    /// </summary>
    public class ImagesArryModel
    {
        /// <summary>
        /// 加号文件名,头部文件名
        /// </summary>
        [JsonProperty("head")]
        public string HeadImage { get; set; }

        /// <summary>
        /// 加号文件名,Body1文件名
        /// </summary>
        [JsonProperty("body1")]
        public string Body1Image { get; set; }

        /// <summary>
        /// 加号文件名,Body2文件名
        /// </summary>
        [JsonProperty("body2")]
        public string Body2Image { get; set; }

        /// <summary>
        /// 加号文件名,Body3文件名
        /// </summary>
        [JsonProperty("body3")]
        public string Body3Image { get; set; }
    }
}
