using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SELMELIO.Data.DataModels;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>
    /// 教材出版社资源（Resources表）及导入教材包点读资源（ResourceInfo表）的读写
    /// </summary>
    public class ResourcesDataAccess
    {
        private static readonly string[] SortColumns = { "PageNum", "PageNo", "IORDER", "Title", "ResId", "ID" };

        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        public ResourcesModelList GetResourcesInfoByTbid(string tbId)
        {
            return GetResourcesInfoByTbid(tbId, null);
        }

        /// <summary>按指定列排序的教材资源（不是已知列时按PageNum）</summary>
        public ResourcesModelList GetResourcesInfoByTbid(string tbId, string sort)
        {
            string column = SortColumns.FirstOrDefault(c => string.Equals(c, sort, System.StringComparison.OrdinalIgnoreCase)) ?? "PageNum";
            return new ResourcesModelList(Conn.Query<ResourcesModel>(
                "SELECT * FROM Resources WHERE VBOOKID = ? ORDER BY " + column + ", rowid", tbId));
        }

        /// <summary>资源id（或行id）对应的资源，没有则为null</summary>
        public ResourcesModel GetResInfoByResId(string resId)
        {
            return Conn.FindWithQuery<ResourcesModel>("SELECT * FROM Resources WHERE ResId = ? OR ID = ?", resId, resId);
        }

        public ResourcesModelList GetResourcesByBookId(string bookId)
        {
            return GetResourcesInfoByTbid(bookId, null);
        }

        public void AddResources(ResourcesModel model)
        {
            Conn.Insert(model);
        }

        /// <summary>替换服务器主键相同的已存资源</summary>
        public void UpdateResources(ResourcesModel model)
        {
            Conn.RunInTransaction(() =>
            {
                Conn.Execute("DELETE FROM Resources WHERE pkId = ?", model.pkId);
                Conn.Insert(model);
            });
        }

        /// <summary>保存资源，替换服务器主键相同的资源</summary>
        public void SaveResources(ResourcesModel model)
        {
            UpdateResources(model);
        }

        /// <summary>章节各资源的资源id到下载地址</summary>
        public Dictionary<string, string> GetResAllUrl(string chapterId)
        {
            var result = new Dictionary<string, string>();
            foreach (var res in Conn.Table<ResourcesModel>().Where(r => r.ChapterID == chapterId))
            {
                if (res.ID != null && !string.IsNullOrEmpty(res.URL))
                {
                    result[res.ID] = res.URL;
                }
            }
            return result;
        }

        /// <summary>保存章节各资源的下载地址（资源id到地址）</summary>
        public void UpdateURLsForTransferResources(string chapterId, Dictionary<string, string> urls)
        {
            Conn.RunInTransaction(() =>
            {
                foreach (var pair in urls)
                {
                    Conn.Execute("UPDATE Resources SET URL = ? WHERE ChapterID = ? AND ID = ?", pair.Value, chapterId, pair.Key);
                }
            });
        }

        /// <summary>章节中地址或本地文件为给定值的资源</summary>
        public List<ResourcesModel> GetResListByChapterIdAndUrl(string chapterId, string url, string parentPath)
        {
            string filePath = string.IsNullOrEmpty(parentPath) ? url : Path.Combine(parentPath, url);
            return Conn.Query<ResourcesModel>("SELECT * FROM Resources WHERE ChapterID = ? AND (URL = ? OR FilePath = ?)", chapterId, url, filePath);
        }

        /// <summary>把教材资源标为未缓存，以便重新生成本地副本</summary>
        public void SetreCreationBackground(string bookId)
        {
            Conn.Execute("UPDATE Resources SET DownCache = 0 WHERE VBOOKID = ?", bookId);
        }

        // 导入教材包的点读资源

        public bool IsExistReourcesByResId(string resId)
        {
            return Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM ResourceInfo WHERE ResId = ?", resId) > 0;
        }

        public bool Add(ResourceInfoModel model)
        {
            return Conn.Insert(model, typeof(ResourceInfoModel)) == 1;
        }

        public bool Update(ResourceInfoModel model)
        {
            int count = 0;
            Conn.RunInTransaction(() =>
            {
                Conn.Execute("DELETE FROM ResourceInfo WHERE ResId = ?", model.ResId);
                count = Conn.Insert(model, typeof(ResourceInfoModel));
            });
            return count == 1;
        }

        /// <summary>教材中有答案数据的点读资源</summary>
        public List<Resources> GetPageAnswerResBook(string bookId)
        {
            return Conn.Query<Resources>("SELECT * FROM ResourceInfo WHERE TextbookId = ? AND ResId IN (SELECT AnswerId FROM TopicResource)", bookId);
        }

        /// <summary>教材的点读资源表，用于导出到教材包目录destPath</summary>
        public DataTable GetResOfTb(string bookId, string destPath)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM ResourceInfo WHERE TextbookId = ?", bookId);
        }
    }
}
