namespace SELMELIO.SelvaRa.Paramter
{
    /// <summary>
    /// What BaseBookReader needs to open a textbook's PDF (BaseBookReader.8.cs → OpenPDFByBookID).
    /// </summary>
    public class OpenPDFFileParamter
    {
        public string TextBookID { get; set; }
        public string UserID { get; set; }
        public string PDFFilePath { get; set; }
        public string FDFFilePath { get; set; }
        public bool IsSubscibe { get; set; }
        /// <summary>"00": the PDF has blank pages for cover and back; otherwise the reader adds them.</summary>
        public string EncrpytionType { get; set; }
        public int BookPageIndexS { get; set; }
        public int BookPageIndexE { get; set; }
        public int BookFirstPageNum { get; set; }
    }

    /// <summary>
    /// The page the bookmark window (TextbookMarks) works on.
    /// </summary>
    public class BookMarkParamter
    {
        public string BookID { get; set; }
        public string UserID { get; set; }
        public int PageNum { get; set; }
        /// <summary>The PDF page index of the page, as text.</summary>
        public string PdfFileName { get; set; }
    }
}
