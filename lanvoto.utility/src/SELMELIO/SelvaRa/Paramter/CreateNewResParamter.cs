namespace SELMELIO.SelvaRa.Paramter
{
    /// <summary>
    /// 创建新建我的资源Paramter类
    /// </summary>
    public class CreateNewResParamter
    {
        /// <summary>
        ///教材ID
        /// </summary>
        public string BookID { get; set; }

        /// <summary>
        /// 教材Name
        /// </summary>
        public string BookName { get; set; }

        /// <summary>
        /// 章节ID
        /// </summary>
        public string ChapterID { get; set; }

        /// <summary>
        /// 章节Name
        /// </summary>
        public string ChapterName { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 第几页
        /// </summary>
        public int PageNum { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        public string OriTreePos { get; set; }

        /// <summary>
        /// 右面关联资源ID
        /// </summary>
        public string RightPageChapterID { get; set; }

        /// <summary>
        /// 右面关联资源名称
        /// </summary>
        public string RightPageChapterName { get; set; }

        /// <summary>
        /// 右面关联资源关键字
        /// </summary>
        public string RightPageKeywords { get; set; }

        /// <summary>
        /// 右面关联资源第几页
        /// </summary>
        public int RightPageNum { get; set; }

        /// <summary>
        /// 右面关联资源路径
        /// </summary>
        public string RightPageOriTreePos { get; set; }

        /// <summary>
        /// 工具调用flg
        /// </summary>
        public bool WorkCallFlg { get; set; }

        /// <summary>
        /// 流程返回路径
        /// </summary>
        public string SelectFilePath { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
    }
}
