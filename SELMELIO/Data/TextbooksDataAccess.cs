using System.IO;
using SELMELIO.Data.DataModels;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>教材的读写（Textbooks表）</summary>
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

        /// <summary>教材作为教材包的导出记录</summary>
        public TextBook GetModel(string bookId)
        {
            return Conn.FindWithQuery<TextBook>("SELECT * FROM Textbooks WHERE TextbookId = ?", bookId);
        }

        public bool IsExistsTbByBookId(string bookId)
        {
            return Conn.Find<TextbookModel>(bookId) != null;
        }

        /// <summary>保存导入教材包的教材</summary>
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

        /// <summary>教材封面图片是否已存且在磁盘上</summary>
        public bool ExistsThumbForTBook(string tbId)
        {
            var model = Conn.Find<TextbookModel>(tbId);
            return model != null && !string.IsNullOrEmpty(model.CoverPath) && File.Exists(model.CoverPath);
        }

        /// <summary>设置用户该教材传输记录的传输类型和进度</summary>
        public int UpdateTransferBookStyleState(string tbId, int transType, int progress)
        {
            return Conn.Execute("UPDATE TransferTextbook SET TransType = ?, Progress = ? WHERE ID = ?", transType, progress, tbId);
        }
    }

    /// <summary>按教材id或服务器主键查找教材</summary>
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
