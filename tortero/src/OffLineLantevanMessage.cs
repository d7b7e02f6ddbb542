namespace IxneRix
{
    //返回给离线SDK的消息体对象
    public class OffLineLantevanMessage
    {
        /// <summary>
        /// 教材名称
        /// </summary>
        public string BookName { get; set; }

        /// <summary>
        /// 教材大小
        /// </summary>
        public long BookSize { get; set; }
        /// <summary>
        /// 章节名称
        /// </summary>
        public string ChapterName { get; set; }
        /// <summary>
        /// 章节大小
        /// </summary>
        public string ChapterSize { get; set; }
        /// <summary>
        /// 是否有下载书籍的权限
        /// </summary>
        public bool HasDownloadAuth { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; set; }
    }
}
