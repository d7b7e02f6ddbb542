/*
 * Manages the on-disk side of downloaded textbooks: a per-textbook record file holding the
 * server's last write time, the zip name chosen from the book's subject, file names for page
 * resources, and deletion of the folders a textbook owns. TextBookFileHelper keeps the textbook id
 * given to its constructor and derives the record path and password from it. DownloadPath builds
 * each folder as Root, a fixed subfolder, then the textbook id. IsUpdate compares against what
 * WriteFile last stored, and DeleteTextbookFiles also removes the record, so IsUpdate then returns
 * true.
 */
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using lanvoto.models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIO.SelvaRa.Common
{
    public class TextBookFileHelper
    {
        /// <summary>
        /// This data access object is read by GetTextBookZipName to fetch the book row.
        /// </summary>
        private TransferChaptersDataAccess mTransChaptersDAOper = new TransferChaptersDataAccess();
        private int mTextBookUId;

        /// <summary>
        /// Leaves mTextBookUId at 0, so RecordFile points at tbnum/0.txt and PassWord is derived
        /// from "0".
        /// </summary>
        public TextBookFileHelper()
        {
        }

        /// <summary>
        /// textBookUId feeds PassWord, RecordFile, Exists, IsUpdate and WriteFile.
        /// </summary>
        public TextBookFileHelper(int textBookUId, DeviceFlags deviceFlg)
        {
            mTextBookUId = textBookUId;
        }

        /// <summary>
        /// 教材压缩包的密码
        /// </summary>
        public string PassWord
        {
            // Builds a new EncryptorHelper on every read and passes the id as a decimal string.
            get { return new EncryptorHelper().GetTextBookPwd(mTextBookUId.ToString()); }
        }

        /// <summary>
        /// 已下载教材的记录文件 (内容为服务端文件的修改时间)
        /// </summary>
        private string RecordFile
        {
            // For id 42 this is <folderPath>/textbooks/tbnum/42.txt, and DeletePageTBNum builds
            // the same path from a string id.
            get { return System.IO.Path.Combine(DownloadPath.Root, "tbnum", mTextBookUId + ".txt"); }
        }

        public bool Exists()
        {
            return System.IO.File.Exists(RecordFile);
        }

        /// <summary>
        /// 服务端文件比记录的新 (或未记录) 时需要更新
        /// </summary>
        public bool IsUpdate(string lastWriteTime)
        {
            // Compares for inequality, not order, so an older server time also counts as an
            // update; null is treated as "" to match what WriteFile stores for null.
            return !Exists() || System.IO.File.ReadAllText(RecordFile) != (lastWriteTime ?? "");
        }

        public void WriteFile(string lastWriteTime)
        {
            // File.WriteAllText fails with DirectoryNotFoundException when the tbnum folder is
            // missing, so the folder is created first; CreateDirectory does nothing if it already
            // exists.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(RecordFile));
            // Overwrites any earlier record with the new time.
            System.IO.File.WriteAllText(RecordFile, lastWriteTime ?? "");
        }

        private void DeletePageTBNum(string tbId)
        {
            // Removing this record makes Exists false for that id.
            IOHelper.DeletePath(System.IO.Path.Combine(DownloadPath.Root, "tbnum", tbId + ".txt"));
        }
        public string GetTextBookZipName(string textBookId)
        {
            string zipName = string.Empty;

            // Flag mask of the subjects whose books get the name examples.zip.
            var exampleSubject = SubjectAndGrade.MathAll | SubjectAndGrade.MathPrimaryPts | SubjectAndGrade.MathSecondPts | SubjectAndGrade.PhysicPts | SubjectAndGrade.ChemisPts
                                 | SubjectAndGrade.BiologyAll | SubjectAndGrade.BiologyPts | SubjectAndGrade.HistoryAll | SubjectAndGrade.HistoryPts | SubjectAndGrade.GeoAll | SubjectAndGrade.GeoPts;
            eBookRow eBookRow = mTransChaptersDAOper.GetEntityBook(textBookId);

            if (eBookRow != null)
            {
                // True when every bit of SubjectID lies inside the mask: MathAll alone gives
                // examples.zip, while a SubjectID with any bit outside the mask gives
                // textbooks.zip. A SubjectID with no bits set also passes.
                if ((exampleSubject & eBookRow.SubjectID) == eBookRow.SubjectID)
                {
                    zipName = "examples.zip";
                }
                else
                {
                    zipName = "textbooks.zip";
                }
            }

            // Stays empty when no book row is found for textBookId.
            return zipName;
        }

        public IEnumerable<ResourcesModel> GetPageResources(int pageNum, IEnumerable<ResourcesModel> lstResources)
        {
            // This is a deferred LINQ filter: items are tested when the result is enumerated, so
            // later changes to lstResources show up in it.
            return lstResources.Where(o => o.PageNo == pageNum);
        }

        public string GetResourceName(ResourcesModel resModel)
        {
            string title = resModel.Title;

            if (string.IsNullOrEmpty(resModel.Title))
            {
                title = "media";
            }

            string extensionName = "";
            //flv有同名的jpg
            if (!IsHtml5(resModel.ResType))
            {
                switch (resModel.InnerType)
                {
                    case InnerResourceType.Audio:
                        extensionName = "mp3";
                        break;
                    case InnerResourceType.Image:
                        extensionName = "png";
                        break;
                    case InnerResourceType.Video:
                        extensionName = "mp4";
                        break;
                    case InnerResourceType.PresetAudio:
                        extensionName = "mp3";
                        break;
                    case InnerResourceType.PresetImage:
                        extensionName = "png";
                        break;
                    default:
                        extensionName = "mp4";
                        break;
                }
            }

            //避免出现：D_awt39c6e75c8ea489e9.mp3.mp3这样的名称
            if (resModel.LivePath.IndexOf(".") > 0)
            {
                // Reached when LivePath has a dot after its first character: with ResId 7, an flv
                // Video and LivePath "abc.mp4", the name is D_7.mp4.
                return string.Format("D_{0}.{1}", resModel.ResId, extensionName);
            }
            else
            {
                // Reached when LivePath has no dot or starts with one: LivePath "abc" with the
                // same resource gives D_7.abc.mp4.
                return string.Format("D_{0}.{1}.{2}", resModel.ResId, resModel.LivePath, extensionName);
            }
        }

        private bool IsHtml5(string fileExt)
        {
            // This is an exact, case-sensitive match: only "flv" returns false and gets an
            // extension from InnerType, while "FLV" or any other type returns true.
            if (fileExt == "flv")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void DeleteTextbookFiles(string tbId)
        {
            // Runs the record removal first, then each folder delete, and each delete logs its own
            // Info line.
            DeletePageTBNum(tbId);
            DeleteThumbnail(tbId);
            DeleteTextBookPages(tbId);
            DeleteEmbeddedResources(tbId);
            DeletePresetResources(tbId);
            DeletePageAnswerRes(tbId);
        }

        public void DeleteThumbnail(string tbId)
        {
            IOHelper.DeletePath(DownloadPath.BuildThumbnailPath(tbId));
            LogHelper.mLoggerDev.Write(LogLevel.Info, string.Format("Delete Thumbnail Successed, tbId = {0}", tbId));
        }

        public void DeleteTextBookPages(string tbId)
        {
            IOHelper.DeletePath(DownloadPath.BuildPagePath(tbId));
            LogHelper.mLoggerDev.Write(LogLevel.Info, string.Format("Delete textbook page Successed, tbId = {0}", tbId));
        }

        public void DeleteEmbeddedResources(string tbId)
        {
            IOHelper.DeletePath(DownloadPath.BuildTextBookEmbeddedResRootPath(tbId));
            LogHelper.mLoggerDev.Write(LogLevel.Info, string.Format("Delete embedded resources Successed, tbId = {0}", tbId));
        }

        public void DeletePresetResources(string tbId)
        {
            IOHelper.DeletePath(DownloadPath.BuildPresetResDownloadPath(tbId));
            LogHelper.mLoggerDev.Write(LogLevel.Info, string.Format("Delete preset resources Successed, tbId = {0}", tbId));
        }

        public void DeletePageAnswerRes(string tbId)
        {
            IOHelper.DeletePath(DownloadPath.BuildPageAnswerResRootPath(tbId));
            LogHelper.mLoggerDev.Write(LogLevel.Info, string.Format("Delete page answer resources Successed, tbId = {0}", tbId));
        }
    }

    /// <summary>
    /// 教材下载文件的目录 (Util.folderPath 之下)
    /// </summary>
    public static class DownloadPath
    {
        /// <summary>
        /// Recomputed on each access from LogTools.Util.folderPath, so every path below follows
        /// that value.
        /// </summary>
        public static string Root
        {
            get { return System.IO.Path.Combine(SELMELIO.Logs.LogTools.Util.folderPath, "textbooks"); }
        }

        /// <summary>
        /// Each builder returns Root, a fixed subfolder, then tbId; for example,
        /// BuildPagePath("12") gives Root/pages/12.
        /// </summary>
        public static string BuildThumbnailPath(string tbId) { return System.IO.Path.Combine(Root, "thumbnail", tbId); }
        public static string BuildPagePath(string tbId) { return System.IO.Path.Combine(Root, "pages", tbId); }
        public static string BuildTextBookEmbeddedResRootPath(string tbId) { return System.IO.Path.Combine(Root, "embedded", tbId); }
        public static string BuildPresetResDownloadPath(string tbId) { return System.IO.Path.Combine(Root, "preset", tbId); }
        public static string BuildPageAnswerResRootPath(string tbId) { return System.IO.Path.Combine(Root, "pageanswer", tbId); }
    }
}
