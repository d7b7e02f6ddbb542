namespace SELMELIO.Reader.SelvaRa
{
    /// <summary>
    /// 当前打开的教材
    /// </summary>
    public class BookMgr
    {
        private static readonly BookMgr instance = new BookMgr();

        public static BookMgr GetInstance()
        {
            return instance;
        }

        public string BookId { get; set; }
        public string BookCode { get; set; }
        public string BookName { get; set; }
    }
}
