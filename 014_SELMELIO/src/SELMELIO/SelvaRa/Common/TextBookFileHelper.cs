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
        private TransferChaptersDataAccess mTransChaptersDAOper;
        public string GetTextBookZipName(string textBookId)
        {
            string zipName = string.Empty;

            var exampleSubject = SubjectAndGrade.MathAll | SubjectAndGrade.MathPrimaryPts | SubjectAndGrade.MathSecondPts | SubjectAndGrade.PhysicPts | SubjectAndGrade.ChemisPts
                                 | SubjectAndGrade.BiologyAll | SubjectAndGrade.BiologyPts | SubjectAndGrade.HistoryAll | SubjectAndGrade.HistoryPts | SubjectAndGrade.GeoAll | SubjectAndGrade.GeoPts;
            eBookRow eBookRow = mTransChaptersDAOper.GetEntityBook(textBookId);

            if (eBookRow != null)
            {
                if ((exampleSubject & eBookRow.SubjectID) == eBookRow.SubjectID)
                {
                    zipName = "examples.zip";
                }
                else
                {
                    zipName = "textbooks.zip";
                }
            }

            return zipName;
        }

        public IEnumerable<ResourcesModel> GetPageResources(int pageNum, IEnumerable<ResourcesModel> lstResources)
        {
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
                return string.Format("D_{0}.{1}", resModel.ResId, extensionName);
            }
            else
            {
                return string.Format("D_{0}.{1}.{2}", resModel.ResId, resModel.LivePath, extensionName);
            }
        }

        private bool IsHtml5(string fileExt)
        {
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
}
