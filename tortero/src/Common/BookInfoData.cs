using SELMELIO.Utilities;
using lanvoto.models;

namespace IxneRix.Common
{
    //书本信息
    public class BookInfoData
    {
        public string BookName { get; set; }
        public long BookSize { get; set; }

        public string ChapterName { get; set; }
        public string ChapterSize { get; set; }
        public bool HasDownloadAuth { get; set; }
        public string ErrorMsg { get; set; }
    }
}
