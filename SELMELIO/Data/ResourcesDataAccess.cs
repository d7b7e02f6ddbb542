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
    /// Reads and writes the publisher resources of the textbooks (table Resources) and the point-read
    /// resources of imported packages (table ResourceInfo).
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

        /// <summary>The resources of a textbook ordered by the named column (PageNum when it is not a known column).</summary>
        public ResourcesModelList GetResourcesInfoByTbid(string tbId, string sort)
        {
            string column = SortColumns.FirstOrDefault(c => string.Equals(c, sort, System.StringComparison.OrdinalIgnoreCase)) ?? "PageNum";
            return new ResourcesModelList(Conn.Query<ResourcesModel>(
                "SELECT * FROM Resources WHERE VBOOKID = ? ORDER BY " + column + ", rowid", tbId));
        }

        /// <summary>The resource with the given resource id (or row id), or null.</summary>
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

        /// <summary>Replaces the stored resource that has the same server key.</summary>
        public void UpdateResources(ResourcesModel model)
        {
            Conn.RunInTransaction(() =>
            {
                Conn.Execute("DELETE FROM Resources WHERE pkId = ?", model.pkId);
                Conn.Insert(model);
            });
        }

        /// <summary>Stores the resource, replacing one with the same server key.</summary>
        public void SaveResources(ResourcesModel model)
        {
            UpdateResources(model);
        }

        /// <summary>Resource id to download address for the resources of a chapter.</summary>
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

        /// <summary>Stores the download addresses (resource id to address) of a chapter's resources.</summary>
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

        /// <summary>The resources of a chapter whose address or local file is the given one.</summary>
        public List<ResourcesModel> GetResListByChapterIdAndUrl(string chapterId, string url, string parentPath)
        {
            string filePath = string.IsNullOrEmpty(parentPath) ? url : Path.Combine(parentPath, url);
            return Conn.Query<ResourcesModel>("SELECT * FROM Resources WHERE ChapterID = ? AND (URL = ? OR FilePath = ?)", chapterId, url, filePath);
        }

        /// <summary>Marks the resources of a textbook as not cached, so their local copies are made again.</summary>
        public void SetreCreationBackground(string bookId)
        {
            Conn.Execute("UPDATE Resources SET DownCache = 0 WHERE VBOOKID = ?", bookId);
        }

        // point-read resources of imported packages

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

        /// <summary>The point-read resources of a textbook that have answer data.</summary>
        public List<Resources> GetPageAnswerResBook(string bookId)
        {
            return Conn.Query<Resources>("SELECT * FROM ResourceInfo WHERE TextbookId = ? AND ResId IN (SELECT AnswerId FROM TopicResource)", bookId);
        }

        /// <summary>The point-read resources of a textbook as a table, for export to the package folder destPath.</summary>
        public DataTable GetResOfTb(string bookId, string destPath)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM ResourceInfo WHERE TextbookId = ?", bookId);
        }
    }
}
