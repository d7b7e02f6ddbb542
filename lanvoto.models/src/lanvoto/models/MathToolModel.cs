using System;
using Newtonsoft.Json;

namespace lanvoto.models
{
    /// <summary>
    /// 数理化工具提示信息实体类数据解析实体类
    /// </summary>
    public class MathToolModel
    {
        #region MathToolModel实体字段定义
        /// <summary>
        /// 唯一编号
        /// </summary>
        private int mId;
        /// <summary>
        /// 类型编号
        /// </summary>
        private int mType;
        /// <summary>
        /// 标题
        /// </summary>
        private string mTitle;
        /// <summary>
        /// 关键字
        /// </summary>
        private string mKeywords;
        /// <summary>
        /// 简介
        /// </summary>
        private string mResume;
        /// <summary>
        /// 相对本地路径
        /// </summary>
        private string mFilePath;
        /// <summary>
        /// 缩略图地址
        /// </summary>
        private string mThumbUrl;
        #endregion
        #region MathToolModel实体属性方法定义
        /// <summary>
        /// 唯一编号
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get { return mId; }
            set { mId = value; }
        }
        /// <summary>
        /// 类型编号
        /// </summary>
        [JsonProperty("type")]
        public int Type
        {
            get { return mType; }
            set { mType = value; }
        }
        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }
        /// <summary>
        /// 关键字
        /// </summary>
        [JsonProperty("keywords")]
        public string Keywords
        {
            get { return mKeywords; }
            set { mKeywords = value; }
        }
        /// <summary>
        /// 简介
        /// </summary>
        [JsonProperty("resume")]
        public string Resume
        {
            get { return mResume; }
            set { mResume = value; }
        }
        /// <summary>
        /// 相对本地路径
        /// </summary>
        [JsonProperty("file_path")]
        public string FilePath
        {
            get { return mFilePath; }
            set { mFilePath = value; }
        }
        /// <summary>
        /// 缩略图地址
        /// </summary>
        [JsonProperty("thumb_url")]
        public string ThumbUrl
        {
            get { return mThumbUrl; }
            set { mThumbUrl = value; }
        }
        #endregion
    }
    /// <summary>
    /// 数理化工具类型信息类
    /// </summary>
    public class MathToolType
    {
        /// <summary>
        /// 类型编号
        /// </summary>
        private int mType;
        /// <summary>
        /// 类型名称
        /// </summary>
        private string mCaption;
        /// <summary>
        /// 类型编号
        /// </summary>
        public int Type
        {
            get { return mType; }
            set { mType = value; }
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        public string Caption
        {
            get { return mCaption; }
            set { mCaption = value; }
        }
    }
}
