namespace lanvoto.reader
{
    /// <summary>
    /// 书签窗口所处理的书、页与用户
    /// </summary>
    public class BookMarkParamter
    {
        public string BookID { get; set; }
        public int PageNum { get; set; }
        public string PdfFileName { get; set; }
        public string UserID { get; set; }
    }

    /// <summary>
    /// 笔记同步(TransferListDataAccess.SyncNoteList)后保存的笔记，尚无成员被读取
    /// </summary>
    public class NoteModel
    {
    }
}
