/*
 * Describes one page of prepared lesson resources: its identity and group, title, content object,
 * thumbnail and how to preview it, plus review, version, change, timestamp, state, source and
 * ordering values. Content is read and written through StringToObjectConverter, and PreviewImage
 * picks the image to show from the thumbnail and the preview type. IsSelected alone raises change
 * notification for bound views, and it is left out of JSON together with From. DeepClone returns a
 * field-by-field copy.
 */
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using lanvoto.models.LessonData.Card;
using System;
using System.Windows;

namespace lanvoto.models.LessonData
{
    /// <summary>
    /// 备课资源页信息
    /// </summary>
    public partial class CoursewarePageData : NotificationObject
    {
        private string _thumbnail;
        private PreviewResource _previewResourceType;
        private string _resGroupType;
        private bool _isSelected;
        private bool isFromPreviewFun;
        private int mAuditState;
        private int version;
        private bool isChanaged;
        private string modifyTime;
        private string createTime;
        private int mState;
        private int mPosType;
        private int mOrder;
        /// <summary>
        /// 资源页ID
        /// </summary>
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// 资源组的类型
        /// </summary>
        public string ResGroupType
        {
            get { return _resGroupType; }
            set { _resGroupType = value; }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        [JsonConverter(typeof(StringToObjectConverter)), JsonProperty("Content", NullValueHandling = NullValueHandling.Ignore)]
        public object Content { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string Thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }

        /// <summary>
        /// 预览图
        /// </summary>
        public string PreviewImage
        {
            get
            {
                // When the preview type is Image, the thumbnail itself is the preview. For any
                // other type, the thumbnail string is used as a key, looked up first in
                // VideoMosaicResourceThumbnail and, only if absent there, in
                // VideoResourceThumbnail.
                if (_previewResourceType == PreviewResource.Image)
                {
                    return _thumbnail;
                }
                else
                {
                    if (VideoMosaicResourceThumbnail.ContainsKey(_thumbnail))
                    {
                        return VideoMosaicResourceThumbnail[_thumbnail];
                    }
                    else
                    {
                        return VideoResourceThumbnail[_thumbnail];
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which branch PreviewImage takes; only PreviewResource.Image returns the
        /// thumbnail directly.
        /// </summary>
        public PreviewResource PreviewResourceType
        {
            get { return _previewResourceType; }
            set { _previewResourceType = value; }
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Raising the notification after storing the value lets a bound view re-read
                // IsSelected. The other setters here raise nothing, so views are not told of their
                // changes this way.
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string ResId { get; set; }
        /// <summary>
        /// 深度复制
        /// </summary>
        /// <returns></returns>
        public CoursewarePageData DeepClone()
        {
            // Assigning a property on the clone does not change the original. However, Content and
            // From still refer to the same objects, so changes made inside them show through both.
            return this.MemberwiseClone() as CoursewarePageData;
        }

        /// <summary>
        /// 可以使用该属性判断当前时候是使用的备课视频
        /// </summary>
        public bool IsFromPreviewFun
        {
            get { return isFromPreviewFun; }
            set { isFromPreviewFun = value; }
        }

        /// <summary>
        /// 来源
        /// </summary>
        [JsonIgnore]
        public CoursewareCatelog From { get; set; }


        /// <summary>
        /// 资源页审核状态
        /// </summary>
        public int AuditState
        {
            get { return mAuditState; }
            set { mAuditState = value; }
        }

        /// <summary>
        /// 资源页版本号
        /// </summary>
        public int Version
        {
            // When CoursewarePageDataJsonConverter reads JSON with no Version field, it stores -1
            // here.
            get { return version; }
            set { version = value; }
        }
        /// <summary>
        /// 备课资源页是否发生了变化
        /// </summary>
        public bool IsChanaged
        {
            get { return isChanaged; }
            set { isChanaged = value; }
        }
        /// <summary>
        /// 资源页最后修改时间
        /// </summary>
        public string ModifyTime
        {
            get { return modifyTime; }
            set { modifyTime = value; }
        }
        /// <summary>
        /// 资源页创建时间
        /// </summary>
        public string CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }
        /// <summary>
        /// 资源页的状态(资源页的状态不变，)
        ///        0 正常状态（正在制作的资源页状态）
        ///        1.更新（当后台发送更新的时候需要在资源页添加此状态。标明该资源页为新更新资源）
        ///        2 底层通知删除（系统定时任务自动删除，直接删除该资源页数据库信息及服务器存储相关信息,前台不进行处理）
        ///        3 删除资源
        ///        4 文件夹下移动（没有移动成功）
        ///        5 私有资源（当资源统改变了，非教师端修改的，教师在教师端查看的时候，需要知道为非已经自己私有的资源
        ///        6 前台自己添加的资源
        ///        7.已经添加资源页，但后台已经修改为其他资源
        ///        8 版本过人查询的资源
        /// </summary>
        public int State
        {
            // The values 0 to 8 listed above are meanings only; the setter stores any int without
            // checking it.
            get { return mState; }
            set { mState = value; }
        }
        /// <summary>
        /// 备课资源页类型
        /// 0,正常资源（完全是有老师自己创建的资源）；1,预约课资源（是通过预约课查询的资源，当备课资源页有更新的时候）；2,精品课资源（通过精品课查询的资源，当备课资源页有更新的时候）；
        /// </summary>
        public int PosType
        {
            // Likewise any int is accepted here; the summary lists 0, 1 and 2.
            get { return mPosType; }
            set { mPosType = value; }
        }
        /// <summary>
        /// 指定覆盖到正确的备课资源页
        /// </summary>
        public int Order
        {
            get { return mOrder; }
            set { mOrder = value; }
        }
    }
}
