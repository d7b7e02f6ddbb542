namespace lanvoto.reader
{
    /// <summary>
    /// The book, page and user a bookmark window works on.
    /// </summary>
    public class BookMarkParamter
    {
        public string BookID { get; set; }
        public int PageNum { get; set; }
        public string PdfFileName { get; set; }
        public string UserID { get; set; }
    }

    /// <summary>
    /// A note kept after a note sync (TransferListDataAccess.SyncNoteList); no member is read yet.
    /// </summary>
    public class NoteModel
    {
    }
}
