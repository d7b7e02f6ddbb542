/*
 * Imports one user's resources from an unpacked user pack: attached files, bookmarks and
 * annotation files, plus thin accessors over the pack's user-resource JSON. State comes either
 * from the four-argument constructor or from InitData, which reads the user, book id and book name
 * from the bookmark JSON. Both create the PackHelper that the other methods use. Imported
 * bookmarks are rewritten to this instance's book id and the logged-in user.
 */
using SELMELIO.Configuration;
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SELMELIO.SelvaRa.Paramter;

namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 导入用户资源数据文件
    /// </summary>
    public class ImportUserResesFiles
    {
        TextbooksDataAccess mTbDAOper = new TextbooksDataAccess();
        UserResourceDataAccess mUserResDA = new UserResourceDataAccess();
        PackHelper mPackOper;

        string mUserId;
        string mBasePath;

        public ImportUserResesFiles()
        {
        }

        /// <summary>
        /// 导入一个已解开的用户资源包
        /// </summary>
        /// <param name="bookId">教材ID</param>
        /// <param name="userId">包的用户ID</param>
        /// <param name="basePath">解开的包的文件夹</param>
        /// <param name="importPath">解包的临时文件夹</param>
        public ImportUserResesFiles(string bookId, string userId, string basePath, string importPath)
        {
            mBookId = bookId;
            mUserId = userId;
            mBasePath = basePath;
            // Here the helper is built on the pack folder, whereas InitData builds it on a JSON
            // file path.
            mPackOper = new PackHelper(basePath);
        }

        /// <summary>
        /// 把包中的附图、附件复制到用户资源位置
        /// </summary>
        public void ImportNeedSaveFileList(List<ResFilesModel> files)
        {
            foreach (ResFilesModel f in files)
            {
                // Relative resource paths are resolved under Paths.ImgResPath; rooted paths are
                // used as they are.
                string dest = Path.IsPathRooted(f.ResPath) ? f.ResPath : Path.Combine(Paths.ImgResPath, f.ResPath);
                // An existing file is kept unless the entry is marked ForceUpdate; otherwise its
                // folder is created and the file is copied with overwrite.
                if (File.Exists(dest) && f.UpdateType != UpdateResTypes.ForceUpdate)
                {
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(f.SrcPath, dest, true);
            }
        }

        /// <summary>
        /// 导入包中的书签 (userBookMark.json), 记在当前教材和当前用户下
        /// </summary>
        public void ImportBookMark(DoWorkEventArgs e, string source)
        {
            string json = Path.Combine(mBasePath, mPackOper.UserBookMarkJson);
            // A missing bookmark file imports nothing, and a cancel seen here also stops before
            // any insert.
            BookMarkModelList marks = File.Exists(json) ? mPackOper.GetPackUserBookMarkInfo(json) : null;
            if (marks == null || (e != null && e.Cancel))
            {
                return;
            }
            foreach (BookMarkModel m in marks)
            {
                // Every bookmark is reassigned to this book and the logged-in user before the
                // batch insert.
                m.TbID = mBookId;
                m.UsreID = CommonParamter.Instance.LoginUserId;
            }
            new BookmarkDataAccess().InsertBookMarks(marks);
        }

        /// <summary>
        /// 把 src 下 (含子文件夹) 的批注文件 (*.fdf, *.xfdf) 复制到 dest\bookId
        /// </summary>
        public void ImportAnnotation(DirectoryInfo src, DirectoryInfo dest, DoWorkEventArgs e, string bookId)
        {
            if (!src.Exists)
            {
                return;
            }
            string destDir = Path.Combine(dest.FullName, bookId);
            // The extension match ignores case, e.g. PAGE1.FDF matches. Subfolders are searched
            // but their structure is not kept: each file is copied straight into destDir by name,
            // with overwrite.
            foreach (FileInfo f in src.GetFiles("*", SearchOption.AllDirectories)
                .Where(x => x.Extension.ToLower() == ".fdf" || x.Extension.ToLower() == ".xfdf"))
            {
                // Cancel is checked before each copy, and files already copied stay.
                if (e != null && e.Cancel)
                {
                    return;
                }
                // The destination folder is created only when at least one matching file exists.
                Directory.CreateDirectory(destDir);
                f.CopyTo(Path.Combine(destDir, f.Name), true);
            }
        }

        public string SrcUserId
        {
            get { return mUserId; }
            set { mUserId = value; }
        }

        string mBookId;

        public string TextBookId
        {
            get { return mBookId; }
            set { mBookId = value; }
        }

        bool mbIsCancel = false;

        public bool IsCancel
        {
            get { return mbIsCancel; }
            set { mbIsCancel = value; }
        }

        string mTbName;

        public string TbName
        {
            get { return mTbName; }
            set { mTbName = value; }
        }

        /// <summary>
        /// 初始化 (Pack文件包导出时产生的json)
        /// </summary>
        /// <param name="bookStateJsonFile">教材状态JSON文件</param>
        /// <returns></returns>
        public bool InitData(string bookStateJsonFile)
        {
            // Replaces the helper, so later calls read from this JSON's pack.
            mPackOper = new PackHelper(bookStateJsonFile);

            BookMarkModelList mdl = mPackOper.GetPackUserBookMarkInfo();
            // Returns false and leaves the properties unchanged when the bookmark info cannot be
            // read.
            if (mdl == null)
                return false;
            this.SrcUserId = mdl.UserId;
            this.TextBookId = mdl.BookID;
            this.TbName = mdl.BookName;

            return true;
        }

        public UserResourceModelList GetPackUserResourcesInfo(string jsonFullName)
        {
            return mPackOper.GetPackUserReses(jsonFullName);
        }

        public BookMarkModelList GetPackUserBookMarkInfo(string jsonFullName)
        {
            return mPackOper.GetPackUserBookMarkInfo(jsonFullName);
        }

        public List<UserResourceModel> GetExistUserResources(UserResourceModelList lstPackUserReses)
        {
            return mUserResDA.GetExistUserResources(lstPackUserReses);
        }

        /// <summary>
        /// 1.7版新加的获取翻卡数据的文件夹
        /// </summary>
        /// <param name="parentPath">父目录</param>
        /// <returns></returns>
        public List<string> GetPageFdfFiles(string parentPath)
        {
            return mPackOper.GetPageFDFFilesPath(parentPath);
        }
    }
}
