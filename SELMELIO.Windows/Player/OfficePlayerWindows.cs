namespace SELMELIO.Player
{
    /// <summary>Office 播放器所显示的资源，供调用方查找已为其打开的播放器</summary>
    public class PlayerResDataModel
    {
        public string ResId { get; set; }
    }

    /// <summary>
    /// 转换为网页的 Office 文档播放器：打开文档首页的浏览器窗口，定位到指定页
    /// （以 "#page=N" 传给页面；小于等于 0 为第一页）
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
        /// <summary>title 为空时保留窗口默认标题</summary>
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
