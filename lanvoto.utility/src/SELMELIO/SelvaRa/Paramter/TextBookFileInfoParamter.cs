namespace SELMELIO.SelvaRa.Paramter
{
    /// <summary>
    /// 教材页解码请求参数
    /// </summary>
    public class TextBookFileInfoParamter
    {
        /// <summary>
        /// 教材ID
        /// </summary>
        public string BookID { get; set; }

        /// <summary>
        /// 教材pdf路径
        /// </summary>
        public string PdfFileName { get; set; }

        /// <summary>
        /// 教材页页码
        /// </summary>
        public int PageNum { get; set; }
    }
}
