using System.IO;
using SELMELIO.Data.DataModels;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>Reads and writes the textbooks (table Textbooks).</summary>
    public class TextbooksDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        public TextbookModel GetTexbooksInfoByID(string id)
        {
            return Conn.Find<TextbookModel>(id);
        }

        /// <summary>The textbook as the export record of a package.</summary>
        public TextBook GetModel(string bookId)
        {
            return Conn.FindWithQuery<TextBook>("SELECT * FROM Textbooks WHERE TextbookId = ?", bookId);
        }

        public bool IsExistsTbByBookId(string bookId)
        {
            return Conn.Find<TextbookModel>(bookId) != null;
        }

        /// <summary>Stores the textbook of an imported package.</summary>
        public bool Add(string bookId, string coverPath, int orderNum, string bookName, string shortName)
        {
            var model = new TextbookModel
            {
                TextbookId = bookId,
                CoverPath = coverPath,
                OrderNum = orderNum,
                BookName = bookName,
                Name = bookName,
                ShortName = shortName
            };
            return Conn.InsertOrReplace(model) == 1;
        }

        public void AddTextbook(TextbookModel model)
        {
            Conn.InsertOrReplace(model);
        }

        public void UpdateTextbook(TextbookModel model)
        {
            Conn.Update(model);
        }

        /// <summary>Whether the cover picture of the textbook is stored and on disk.</summary>
        public bool ExistsThumbForTBook(string tbId)
        {
            var model = Conn.Find<TextbookModel>(tbId);
            return model != null && !string.IsNullOrEmpty(model.CoverPath) && File.Exists(model.CoverPath);
        }

        /// <summary>Sets the transfer type and progress of the user's transfer records of a textbook.</summary>
        public int UpdateTransferBookStyleState(string tbId, int transType, int progress)
        {
            return Conn.Execute("UPDATE TransferTextbook SET TransType = ?, Progress = ? WHERE ID = ?", transType, progress, tbId);
        }
    }

    /// <summary>Looks textbooks up by their id or their server key.</summary>
    public class TextbookInfoAccess
    {
        public bool CheckTextbookExists(string pkId)
        {
            return GetTextbookById(pkId) != null;
        }

        public TextbookModel GetTextbookById(string id)
        {
            return SQLiteHelper.SqliteConn.FindWithQuery<TextbookModel>("SELECT * FROM Textbooks WHERE TextbookId = ? OR pkId = ?", id, id);
        }
    }
}
