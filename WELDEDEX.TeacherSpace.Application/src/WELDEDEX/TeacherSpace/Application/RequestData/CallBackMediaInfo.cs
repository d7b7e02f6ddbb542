namespace WELDEDEX.TeacherSpace.Application.RequestData
{
    /// <summary>
    /// 资源反馈到服务器的数据
    /// </summary>
    public class CallBackMediaInfo
    {
        /// <summary>
        /// 数据库的ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string filePath { get; set; }

        /// <summary>
        /// 媒体类型
        /// </summary>
        public string mediaType { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string fileSize { get; set; }

        /// <summary>
        /// 文件宽度-视频时的高度
        /// </summary>
        public string fileWidth { get; set; }

        /// <summary>
        /// 文件高度-视频才使用
        /// </summary>
        public string fileHeight { get; set; }

        /// <summary>
        /// 视频封面文件ID
        /// </summary>
        public string coverFileId { get; set; }

        /// <summary>
        /// 视频时长
        /// </summary>
        public string duration { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }

        /// <summary>
        /// 创建者用户ID
        /// </summary>
        public string createUserId { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateTime { get; set; }

        /// <summary>
        /// 更新者ID
        /// </summary>
        public string updateUserId { get; set; }

        /// <summary>
        /// 有效标识,有效传1，无效传0。默认话为1。
        /// </summary>
        public int validFlag { get; set; }

        /// <summary>
        /// 文件hash
        /// </summary>
        public string fileHash { get; set; }

        /// <summary>
        /// 文件存储类型。 用于区分不同方式的文件存储方式，如7牛和OSS等。不同方式会使用不同的fileId前缀
        /// </summary>
        public int ossTypeId { get; set; }

        /// <summary>
        /// 媒体转码状态。是否存在转码，如果存在转码则增加转码完成状态
        /// </summary>
        public string mediaStatus { get; set; }

        /// <summary>
        /// 文件媒体是否需要转码。1:转码中  2:转码失败  3：转码成功
        /// </summary>
        public string transcodeFlag { get; set; }
    }

}
