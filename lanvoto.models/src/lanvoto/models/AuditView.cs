/*
 * Holds one chapter node of a textbook annotation view, as read from JSON. Each private field
 * backs a public property, and the property's JsonProperty attribute ties it to a snake_case key,
 * so the C# names can differ from the JSON names. The link to a parent is carried by Pid plus the
 * cascade id and name strings. Page ranges come in two numberings, reading pages and PDF pages.
 * The comma-joined NotPage and NGPage strings are also exposed as lists that are split on first
 * read, kept, and left out of JSON, while nonconforming resources nest as NgRes objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace lanvoto.models
{
    /// <summary>
    /// 标注实体类
    /// </summary>
    public class AuditView : SELMELIO.Models.BaseModel
    {
        private string id;
        private string name;
        /// <summary>
        /// Start of the reading-page range, paired with index_e; index_s_pdf and index_e_pdf hold
        /// the same kind of range in PDF page numbers, and nothing here checks that start is not
        /// after end.
        /// </summary>
        private int index_s;
        private int index_e;
        private string pid;
        private int level;
        private string cascade_ids;
        private string cascade_names;
        /// <summary>
        /// An int rather than a bool, so it takes whatever number the is_chapter key carries;
        /// nothing here limits it to 0 or 1.
        /// </summary>
        private int is_chapter;
        /// <summary>
        /// Backing field for Content, so the JSON key content is read into and written from this
        /// field.
        /// </summary>
        private string gw;
        private int sort_num;
        private string ex_anchor;
        private int index_s_pdf;
        private int index_e_pdf;
        private string ex_keywords;
        /// <summary>
        /// These counts are set from JSON independently of NotPage, NGPage and ng_res; nothing here
        /// keeps a count equal to the number of pages or entries.
        /// </summary>
        private int not_res_count;
        private int ng_res_count;
        /// <summary>
        /// Raw comma-joined page string from JSON; NotPageList is derived from it.
        /// </summary>
        private string not_page;
        /// <summary>
        /// Cache for NotPageList; it stays null until a read finds NotPage non-empty, and after
        /// that it is not rebuilt.
        /// </summary>
        private List<string> mNotPageList;
        /// <summary>
        /// Cache for NGPageList, filled from NGPage under the same rules as mNotPageList.
        /// </summary>
        private List<string> mNGPageList;
        private string ng_page;
        /// <summary>
        /// Stays null when the JSON has no ng_res key, because nothing here creates an empty list.
        /// </summary>
        private List<NgRes> ng_res;

        /// <summary>
        /// 主键
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// 章节名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string ChapterName
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// 阅读页起始页
        /// </summary>
        [JsonProperty(PropertyName = "index_s")]
        public int IndexStartPageNum
        {
            get
            {
                return index_s;
            }
            set
            {
                index_s = value;
            }
        }
        /// <summary>
        /// 阅读页结束页
        /// </summary>
        [JsonProperty(PropertyName = "index_e")]
        public int IndexEndPageNum
        {
            get
            {
                return index_e;
            }
            set
            {
                index_e = value;
            }
        }
        /// <summary>
        /// 父主键
        /// </summary>
        [JsonProperty(PropertyName = "pid")]
        public string Pid
        {
            get
            {
                return pid;
            }
            set
            {
                pid = value;
            }
        }
        /// <summary>
        /// 章节层级
        /// </summary>
        [JsonProperty(PropertyName = "level")]
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }
        /// <summary>
        /// 级联主键
        /// </summary>
        [JsonProperty(PropertyName = "cascade_ids")]
        public string CascadeIds
        {
            get
            {
                return cascade_ids;
            }
            set
            {
                cascade_ids = value;
            }
        }
        /// <summary>
        /// 级联章节名称
        /// </summary>
        [JsonProperty(PropertyName = "cascade_names")]
        public string CascadeNames
        {
            get
            {
                return cascade_names;
            }
            set
            {
                cascade_names = value;
            }
        }
        /// <summary>
        /// 是否为叶子节点
        /// </summary>
        [JsonProperty(PropertyName = "is_chapter")]
        public int IsChapter
        {
            get
            {
                return is_chapter;
            }
            set
            {
                is_chapter = value;
            }
        }
        /// <summary>
        /// 基础目次
        /// </summary>
        private string content
        {
            get
            {
                return gw;
            }
            set
            {
                gw = value;
            }
        }
        /// <summary>
        /// 基础目次
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        public string Content
        {
            // Reads and writes gw, the same field the JSON key content fills.
            get
            {
                return gw;
            }
            set
            {
                gw = value;
            }
        }
        /// <summary>
        /// 排序号
        /// </summary>
        [JsonProperty(PropertyName = "sort_num")]
        public int SortNum
        {
            get
            {
                return sort_num;
            }
            set
            {
                sort_num = value;
            }
        }
        /// <summary>
        /// 明锚点值
        /// </summary>
        [JsonProperty(PropertyName = "ex_anchor")]
        public string ExAnchor
        {
            get
            {
                return ex_anchor;
            }
            set
            {
                ex_anchor = value;
            }
        }
        /// <summary>
        /// pdf页码起始页
        /// </summary>
        [JsonProperty(PropertyName = "index_s_pdf")]
        public int IndexStartPdf
        {
            get
            {
                return index_s_pdf;
            }
            set
            {
                index_s_pdf = value;
            }
        }
        /// <summary>
        /// pdf页码结束页
        /// </summary>
        [JsonProperty(PropertyName = "index_e_pdf")]
        public int IndexEndPdf
        {
            get
            {
                return index_e_pdf;
            }
            set
            {
                index_e_pdf = value;
            }
        }
        /// <summary>
        /// 关键字
        /// </summary>
        [JsonProperty(PropertyName = "ex_keywords")]
        public string ExKeywords
        {
            get
            {
                return ex_keywords;
            }
            set
            {
                ex_keywords = value;
            }
        }
        /// <summary>
        /// 未标注资源数量
        /// </summary>
        [JsonProperty(PropertyName = "not_res_count")]
        public int NotAuditResCount
        {
            get
            {
                return not_res_count;
            }
            set
            {
                not_res_count = value;
            }
        }
        /// <summary>
        /// 不合格资源数量
        /// </summary>
        [JsonProperty(PropertyName = "ng_res_count")]
        public int NGResCount
        {
            get
            {
                return ng_res_count;
            }
            set
            {
                ng_res_count = value;
            }
        }
        /// <summary>
        /// 未标注资源所属页,拼接字符串
        /// 例如:"19,20,21"
        /// </summary>
        [JsonProperty(PropertyName = "not_page")]
        public string NotPage
        {
            get
            {
                return not_page;
            }
            set
            {
                not_page = value;
            }
        }
        /// <summary>
        /// 未标注资源页
        /// </summary>
        [JsonIgnore]
        public List<string> NotPageList
        {
            get
            {
                // The list is built only when nothing is cached and NotPage has text, so with
                // NotPage null or empty the getter returns null rather than an empty list, and
                // callers must check for null.
                if (null == mNotPageList && !string.IsNullOrEmpty(NotPage))
                {
                    // Splits on commas, drops empty pieces and trims nothing: "19,,21" gives
                    // ["19","21"], but "19, 20" gives ["19"," 20"], with the leading space kept.
                    mNotPageList = new List<string>(NotPage.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                }
                // Returns the cached list object itself, so edits made by callers persist, and
                // setting NotPage after the first successful read does not change what is
                // returned.
                return mNotPageList;
            }
            private set
            {
                mNotPageList = value;
            }
        }
        /// <summary>
        /// 不合格资源页
        /// </summary>
        [JsonIgnore]
        public List<string> NGPageList
        {
            get
            {
                // Same lazy rule as NotPageList: null when NGPage is null or empty, and built once
                // on the first read that finds text.
                if (null == mNGPageList && !string.IsNullOrEmpty(NGPage))
                {
                    // Same split as NotPageList: "3,,4" yields ["3","4"], and entries keep any
                    // spaces around them.
                    mNGPageList = new List<string>(NGPage.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                }
                // Hands back the shared cached list, which later NGPage assignments do not
                // refresh.
                return mNGPageList;
            }
            private set
            {
                mNGPageList = value;
            }
        }
        /// <summary>
        /// 不合格资源所属页,拼接字符串
        /// 例如:"19,20,21"
        /// </summary>
        [JsonProperty(PropertyName = "ng_page")]
        public string NGPage
        {
            get
            {
                return ng_page;
            }
            set
            {
                ng_page = value;
            }
        }
        /// <summary>
        /// 不合格资源
        /// </summary>
        [JsonProperty(PropertyName = "ng_res")]
        public List<NgRes> NGResEntity
        {
            get
            {
                return ng_res;
            }
            set
            {
                ng_res = value;
            }
        }
    }
}
