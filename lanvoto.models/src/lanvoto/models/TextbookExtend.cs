/*
 * Extends TextbookModel with display strings for a textbook: four classification names, a cover
 * URL, a publisher and the time it was last opened. Each property passes straight through to its
 * field with no validation. Every field starts as string.Empty, so an unset value reads as an
 * empty string rather than null unless a caller assigns null.
 */
namespace lanvoto.models
{
    /// <summary>
    /// 教材扩展类
    /// </summary>
    public class TextbookExtend : SELMELIO.Models.TextbookModel
    {
        private string rkxd_name = string.Empty;//学段
        private string zxxkc_name = string.Empty;//学科
        private string fascicule_name = string.Empty;//册次
        private string nj_name = string.Empty;//年级

        private string cover_img_url = string.Empty;//封面URL
        private string press = string.Empty;//出版社

        /// <summary>
        /// Kept as a raw string that the class never parses or formats, so its format is whatever
        /// the caller stores and any comparison on it is textual.
        /// </summary>
        private string lastOpenTime = string.Empty; //最后打开时间

        /// <summary>
        /// 学段名称
        /// </summary>
        public string Rkxd_name
        {
            get { return rkxd_name; }
            set { rkxd_name = value; }
        }

        /// <summary>
        /// 学科名称
        /// </summary>
        public string Xk_name
        {
            // Backed by the zxxkc_name field rather than a field named after the property.
            get { return zxxkc_name; }
            set { zxxkc_name = value; }
        }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string NJ_name
        {
            get { return nj_name; }
            set { nj_name = value; }
        }

        /// <summary>
        /// 册次名称
        /// </summary>
        public string Fascicule_name
        {
            get { return fascicule_name; }
            set { fascicule_name = value; }
        }

        /// <summary>
        /// 封面Url
        /// </summary>
        public string CoverUrl
        {
            get { return cover_img_url; }
            set { cover_img_url = value; }
        }

        /// <summary>
        /// 出版社
        /// </summary>
        public string Press
        {
            get { return press; }
            set { press = value; }
        }

        /// <summary>
        /// 上次打开时间
        /// </summary>
        public string LastOpenTime
        {
            get { return lastOpenTime; }
            set { lastOpenTime = value; }
        }
    }
}
