using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>Reads and writes the user's resources (table UserResource).</summary>
    public class UserResourceDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>Stores the resources, replacing those with the same ID; returns how many were stored.</summary>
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

        /// <summary>Inserts the resource or replaces the stored one with the same ID.</summary>
        public int SaveUserRes(UserResourceModel model)
        {
            return Conn.InsertOrReplace(model);
        }

        public int UpdateUserRes(UserResourceModel model)
        {
            return Conn.Update(model);
        }

        /// <summary>Writes a resource of the download/upload list (keyed by chapter when it has no ID); -1 on failure.</summary>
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

        /// <summary>How many resources the user created.</summary>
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

        /// <summary>The user's resources of a textbook of one private type ("1" are notes).</summary>
        public UserResourceModelList GetAllNotesByTbIdAndUserID(string tbId, string userId, string pvtbizType)
        {
            return new UserResourceModelList(Conn.Table<UserResourceModel>()
                .Where(r => r.Tbid == tbId && r.Creator == userId && r.PvtbizType == pvtbizType));
        }

        /// <summary>Those of the given resources that are already stored.</summary>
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

        /// <summary>Stores where the resource sits in the book (chapter, position, page).</summary>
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

        /// <summary>Stores the encryption, hash, size and path of the resource's local file.</summary>
        public int UpdateResAesInfo(string id, string ecryType, string modifyTime, string fileMd5, long fileSize, string fullPath)
        {
            return Conn.Execute("UPDATE UserResource SET EcryType = ?, ModifyTime = ?, FileMd5 = ?, FileSize = ?, FullPath = ? WHERE ID = ?",
                ecryType, modifyTime, fileMd5, fileSize, fullPath, id);
        }

        /// <summary>Stores the title and file facts of a note after it was saved.</summary>
        public int UpdateResNoteInfo(string id, string title, string modifyTime, string fileMd5, long fileSize)
        {
            return Conn.Execute("UPDATE UserResource SET Title = ?, ModifyTime = ?, FileMd5 = ?, FileSize = ? WHERE ID = ?",
                title, modifyTime, fileMd5, fileSize, id);
        }

        /// <summary>Stores the publisher resources of the chapters of a downloaded textbook.</summary>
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

        // the resource download/upload list

        /// <summary>All resources of the download/upload list, newest first.</summary>
        public List<UserResourceModel> GetMyUserResources()
        {
            return Conn.Table<UserResourceModel>().Where(r => r.chapterId != null).OrderByDescending(r => r.op_time).ToList();
        }

        /// <summary>The list resources of a textbook sorted by name (sortType 1) or by time (otherwise).</summary>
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

        /// <summary>The list resources that still have to be downloaded.</summary>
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

        /// <summary>Whether the chapter file and the section download (file or folder) are both on disk.</summary>
        public bool IsDownLoad(string chapterFilePath, string sectionPath)
        {
            return File.Exists(chapterFilePath) && (File.Exists(sectionPath) || Directory.Exists(sectionPath));
        }
    }
}
