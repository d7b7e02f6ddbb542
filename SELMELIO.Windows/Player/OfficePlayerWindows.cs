namespace SELMELIO.Player
{
    /// <summary>The resource an office player shows; lets a caller find the player already open for it.</summary>
    public class PlayerResDataModel
    {
        public string ResId { get; set; }
    }

    /// <summary>
    /// Player of an office document converted for the web: a browser window on the document's index page, opened
    /// at the given page (handed to the page as "#page=N"; 0 or less: the first page).
    /// </summary>
    public class OfficePlayerWindow : WebResPreviewWin
    {
        private PlayerResDataModel mResInfo;

        protected OfficePlayerWindow(string indexUrl, int pageNum)
            : base(pageNum > 0 ? indexUrl + "#page=" + pageNum : indexUrl)
        {
        }

        public void SetResInfoData(PlayerResDataModel resInfo)
        {
            mResInfo = resInfo;
        }

        public PlayerResDataModel GetResInfoData()
        {
            return mResInfo;
        }
    }

    public class WordPlayerWindow : OfficePlayerWindow
    {
        public WordPlayerWindow(string indexUrl, int pageNum) : base(indexUrl, pageNum)
        {
        }
    }

    public class PPTPlayerWindow : OfficePlayerWindow
    {
        /// <summary>An empty title keeps the window's default one.</summary>
        public PPTPlayerWindow(string indexUrl, int pageNum, string title) : base(indexUrl, pageNum)
        {
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }
        }
    }

    public class ExcelPlayerWindow : OfficePlayerWindow
    {
        public ExcelPlayerWindow(string indexUrl) : base(indexUrl, 0)
        {
        }
    }

    public class PdfPlayerWindow : OfficePlayerWindow
    {
        public PdfPlayerWindow(string indexUrl, int pageNum) : base(indexUrl, pageNum)
        {
        }
    }
}
