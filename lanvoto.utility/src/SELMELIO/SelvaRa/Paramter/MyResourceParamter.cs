using System.Collections.Generic;

namespace SELMELIO.SelvaRa.Paramter
{
    /// <summary>
    /// 我的资源功能调用对象类
    /// </summary>
    public class MyResourceParamter
    {
        /// <summary>
        /// 是否是默认生产的分组绘本即：默认的系统生产的分组
        /// </summary>
        public bool IsInnerFlg { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 区分托拽和分组名称更改flg
        /// </summary>
        public bool IsDrag { get; set; }

        /// <summary>
        /// 分组页ID列表
        /// </summary>
        public List<string> LstChapteID { get; set; }

        /// <summary>
        ///教材ID
        /// </summary>
        public string BookID { get; set; }

        /// <summary>
        /// 资源格式
        /// </summary>
        public string ZyFormate { get; set; }

        /// <summary>
        /// 资源类别
        /// </summary>
        public string ZyLb { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword { get; set; }

        /// <summary>
        /// 绘本分组ID
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// 教材/学科/学段/教师 等查询条件 (由阅读器传入)
        /// </summary>
        public string TMK { get; set; }
        public string XdId { get; set; }
        public string CourseTea { get; set; }
        public string skUrl { get; set; }
        public string cloudUrl { get; set; }

        /// <summary>
        /// 当前用户
        /// </summary>
        public string uid { get; set; }
        public string realName { get; set; }
        public string userId { get; set; }

        /// <summary>
        /// 是否走易校本 ("yes"/"no")
        /// </summary>
        public string IsEzApply { get; set; } = "no";

        /// <summary>
        /// 分页与检索
        /// </summary>
        public int Page { get; set; } = 1;
        public string SearchKey { get; set; }
        public string SearchType { get; set; }
        public string SortType { get; set; }

        /// <summary>
        /// 教材, 教材类型, 章节
        /// </summary>
        public string bookId { get; set; }
        public string bookType { get; set; }
        public string chapterId { get; set; }
    }
}
