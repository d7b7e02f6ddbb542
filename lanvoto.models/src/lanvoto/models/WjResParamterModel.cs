/*
 * Describes the query part of a resource search request: chapter and textbook identifiers, a
 * title, type filters, a sort order and paging. Each property passes straight through to its
 * field. The JsonProperty attributes set the key written for each property, for example ChapterId
 * as ori_tree_code and Zynrlx as ex_zynrlx. WjSearchJsonModel carries an instance under its
 * content key.
 */
using SELMELIO.Models;
using Newtonsoft.Json;


namespace lanvoto.models
{
    public class WjResParamterModel
    {
        /// <summary>
        /// The string fields have no default and stay null until set; under Newtonsoft.Json's
        /// default settings they are then written as null values rather than left out.
        /// </summary>
        private string chapterId;//对象是章
        private string tbid;
        private string title;
        private string dzwjlx;
        private string zynrlx;
        private string orderBy;
        /// <summary>
        /// Paging defaults to page 1 with a page size of 1, so a request built without setting
        /// these fields asks for a single item.
        /// </summary>
        private int pageSize = 1;
        private int pageNo = 1;

        /// <summary>
        /// 查询条件对象
        /// </summary>
        [JsonProperty("ori_tree_code")]
        public string ChapterId
        {
            get { return chapterId; }
            set { chapterId = value; }
        }

        /// <summary>
        /// 教材ID
        /// </summary>
        [JsonProperty("tbId")]
        public string Tbid
        {
            get { return tbid; }
            set { tbid = value; }
        }

        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// 文件类型
        /// </summary>
        [JsonProperty("dzwjlx")]
        public string Dzwjlx
        {
            get { return dzwjlx; }
            set { dzwjlx = value; }//数字资源类型
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        [JsonProperty("ex_zynrlx")]
        public string Zynrlx
        {
            get { return zynrlx; }
            set { zynrlx = value; }
        }

        /// <summary>
        /// 排序方式
        /// </summary>
        [JsonProperty("orderby")]
        public string OrderBy
        {
            get { return orderBy; }
            set { orderBy = value; }
        }

        /// <summary>
        /// 每页条数
        /// </summary>
        [JsonProperty("pagesize")]
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        /// <summary>
        /// 第几页
        /// </summary>
        [JsonProperty("pageno")]
        public int PageNo
        {
            get { return pageNo; }
            set { pageNo = value; }
        }
    }
}
