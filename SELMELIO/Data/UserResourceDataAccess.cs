using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>用户资源的读写（UserResource表）</summary>
    public class UserResourceDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>保存资源，替换ID相同的；返回保存的条数</summary>
        public int Add(IEnumerable<UserResourceModel> lstUserRes)
        {
            int count = 0;
            Conn.RunInTransaction(() =>
            {
                foreach (var model in lstUserRes)
                {
                    count += Conn.InsertOrReplace(model);
                }
            });
            return count;
        }

        public int InsertUserResurce(UserResourceModel model)
        {
            return Conn.Insert(model);
        }

        /// <summary>插入资源，或替换ID相同的已存资源</summary>
        public int SaveUserRes(UserResourceModel model)
        {
            return Conn.InsertOrReplace(model);
        }

        public int UpdateUserRes(UserResourceModel model)
        {
            return Conn.Update(model);
        }

        /// <summary>写入下载/上传列表中的资源（没有ID时以章节为键）；失败返回-1</summary>
        public int WriteUserResInfo(UserResourceModel model)
        {
            try
            {
                if (string.IsNullOrEmpty(model.ID))
                {
                    model.ID = model.chapterId;
                }
                return Conn.InsertOrReplace(model);
            }
            catch (SQLiteException)
            {
                return -1;
            }
        }

        public UserResourceModel GetUserResourcesById(string id)
        {
            return Conn.Find<UserResourceModel>(id);
        }

        /// <summary>用户创建的资源数</summary>
        public int GetUserResByCreatedID(string userId)
        {
            return Conn.Table<UserResourceModel>().Count(r => r.Creator == userId);
        }

        public List<UserResourceModel> GetUserResourcesList(string userId, string tbId)
        {
            return Conn.Table<UserResourceModel>().Where(r => r.Creator == userId && r.Tbid == tbId).ToList();
        }

        public UserResourceModelList GetAllUserResourcesByTbIdAndUserID(string tbId, string userId)
        {
            return new UserResourceModelList(Conn.Table<UserResourceModel>().Where(r => r.Tbid == tbId && r.Creator == userId));
        }

        /// <summary>用户在某教材中某私有类型的资源（"1"为笔记）</summary>
        public UserResourceModelList GetAllNotesByTbIdAndUserID(string tbId, string userId, string pvtbizType)
        {
            return new UserResourceModelList(Conn.Table<UserResourceModel>()
                .Where(r => r.Tbid == tbId && r.Creator == userId && r.PvtbizType == pvtbizType));
        }

        /// <summary>给定资源中已保存的那些</summary>
        public List<UserResourceModel> GetExistUserResources(IEnumerable<UserResourceModel> lstUserRes)
        {
            return lstUserRes.Where(r => r.ID != null && Conn.Find<UserResourceModel>(r.ID) != null).ToList();
        }

        public int TrueDelUserResources(string id)
        {
            return Conn.Delete<UserResourceModel>(id);
        }

        public int DelUserResByids(List<string> ids)
        {
            int count = 0;
            Conn.RunInTransaction(() =>
            {
                foreach (var id in ids)
                {
                    count += Conn.Delete<UserResourceModel>(id);
                }
            });
            return count;
        }

        public int UpdateResTitle(string id, string title, string modifyTime, bool updateModifyTime)
        {
            if (updateModifyTime)
            {
                return Conn.Execute("UPDATE UserResource SET Title = ?, ModifyTime = ? WHERE ID = ?", title, modifyTime, id);
            }
            return Conn.Execute("UPDATE UserResource SET Title = ? WHERE ID = ?", title, id);
        }

        /// <summary>保存资源在书中的位置（章节、位置、页码）</summary>
        public int UpdateResourcePos(UserResourceModel model, bool updateModifyTime)
        {
            string sql = "UPDATE UserResource SET OriTreeCode = ?, OriTreeName = ?, OriTreePos = ?, PageNum = ?, PosType = ?"
                + (updateModifyTime ? ", ModifyTime = ?" : "") + " WHERE ID = ?";
            var args = new List<object> { model.OriTreeCode, model.OriTreeName, model.OriTreePos, model.PageNum, model.PosType };
            if (updateModifyTime)
            {
                args.Add(model.ModifyTime);
            }
            args.Add(model.ID);
            return Conn.Execute(sql, args.ToArray());
        }

        public int UpdateLocalResourcePos(UserResourceModel model)
        {
            return UpdateResourcePos(model, true);
        }

        /// <summary>保存资源本地文件的加密方式、MD5、大小和路径</summary>
        public int UpdateResAesInfo(string id, string ecryType, string modifyTime, string fileMd5, long fileSize, string fullPath)
        {
            return Conn.Execute("UPDATE UserResource SET EcryType = ?, ModifyTime = ?, FileMd5 = ?, FileSize = ?, FullPath = ? WHERE ID = ?",
                ecryType, modifyTime, fileMd5, fileSize, fullPath, id);
        }

        /// <summary>笔记保存后记下标题和文件信息</summary>
        public int UpdateResNoteInfo(string id, string title, string modifyTime, string fileMd5, long fileSize)
        {
            return Conn.Execute("UPDATE UserResource SET Title = ?, ModifyTime = ?, FileMd5 = ?, FileSize = ? WHERE ID = ?",
                title, modifyTime, fileMd5, fileSize, id);
        }

        /// <summary>保存已下载教材各章节的出版社资源</summary>
        public bool InitSaveResources(List<ChaptersModel> chapters, TransferTextbookModel textbook)
        {
            Conn.RunInTransaction(() =>
            {
                foreach (var chapter in chapters.Where(c => c.Resources != null))
                {
                    foreach (var res in chapter.Resources)
                    {
                        res.VBOOKID = textbook.ID;
                        res.ChapterID = chapter.ID;
                        Conn.Execute("DELETE FROM Resources WHERE ID = ? AND VBOOKID = ?", res.ID, res.VBOOKID);
                        Conn.Insert(res);
                    }
                }
            });
            return true;
        }

        // 资源下载/上传列表

        /// <summary>下载/上传列表中的全部资源，最新的在前</summary>
        public List<UserResourceModel> GetMyUserResources()
        {
            return Conn.Table<UserResourceModel>().Where(r => r.chapterId != null).OrderByDescending(r => r.op_time).ToList();
        }

        /// <summary>教材在列表中的资源，按名称（sortType为1）或按时间排序</summary>
        public List<UserResourceModel> GetMyUserResources(string bookId, int sortType, bool descending)
        {
            var query = Conn.Table<UserResourceModel>().Where(r => r.chapterId != null && r.bookId == bookId);
            if (sortType == 1)
            {
                query = descending ? query.OrderByDescending(r => r.chapterName) : query.OrderBy(r => r.chapterName);
            }
            else
            {
                query = descending ? query.OrderByDescending(r => r.op_time) : query.OrderBy(r => r.op_time);
            }
            return query.ToList();
        }

        public List<UserResourceModel> GetUserResDownloadOperate(string chapterId)
        {
            return Conn.Table<UserResourceModel>().Where(r => r.chapterId == chapterId).ToList();
        }

        /// <summary>列表中仍需下载的资源</summary>
        public List<UserResourceModel> CheckedResState()
        {
            return Conn.Table<UserResourceModel>().Where(r => r.chapterId != null && r.IsDown == 0).ToList();
        }

        public int DelDownloadQueueInfo(string bookId, string chapterId)
        {
            return Conn.Execute("DELETE FROM UserResource WHERE bookId = ? AND chapterId = ?", bookId, chapterId);
        }

        public int DelUserResDownloadOperate(string tmk, int isbatch)
        {
            return Conn.Execute("DELETE FROM UserResource WHERE tmk = ? AND isbatch = ?", tmk, isbatch);
        }

        public int UpdateIsDownState(string chapterId, int isDown)
        {
            return Conn.Execute("UPDATE UserResource SET IsDown = ? WHERE chapterId = ?", isDown, chapterId);
        }

        public int UpdateIsUpLoadState(string chapterId, int isUpLoad)
        {
            return Conn.Execute("UPDATE UserResource SET IsUpLoad = ? WHERE chapterId = ?", isUpLoad, chapterId);
        }

        /// <summary>章节文件和小节下载（文件或目录）是否都在磁盘上</summary>
        public bool IsDownLoad(string chapterFilePath, string sectionPath)
        {
            return File.Exists(chapterFilePath) && (File.Exists(sectionPath) || Directory.Exists(sectionPath));
        }
    }
}
