namespace SELMELIO.SelvaRa.Paramter
{
    /// <summary>
    /// BaseBookReader打开教材PDF所需的参数(BaseBookReader.OpenTextbook.cs → OpenPDFByBookID)
    /// </summary>
    public class OpenPDFFileParamter
    {
        public string TextBookID { get; set; }
        public string UserID { get; set; }
        public string PDFFilePath { get; set; }
        public string FDFFilePath { get; set; }
        public bool IsSubscibe { get; set; }
        /// <summary>"00"：PDF已含封面与封底的空白页；否则由阅读器添加</summary>
        public string EncrpytionType { get; set; }
        public int BookPageIndexS { get; set; }
        public int BookPageIndexE { get; set; }
        public int BookFirstPageNum { get; set; }
    }

    /// <summary>
    /// 书签窗口(TextbookMarks)所处理的页
    /// </summary>
    public class BookMarkParamter
    {
        public string BookID { get; set; }
        public string UserID { get; set; }
        public int PageNum { get; set; }
        /// <summary>该页的PDF页索引(文本)</summary>
        public string PdfFileName { get; set; }
    }
}
