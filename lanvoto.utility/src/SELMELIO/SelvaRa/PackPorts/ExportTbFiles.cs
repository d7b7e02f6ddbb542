/*
 * Exports one textbook's local data as JSON files into a destination folder, using the data-access
 * objects and the PackHelper created in the constructor, whose properties supply each file name.
 * ExportBookFiles runs the book-state, book, chapter and chapter-download exports in that order
 * and stops at the first one that returns false. Only when all four succeed does it run the
 * page-answer export, which writes the resources file only if its own write succeeds. Every step
 * catches its own exceptions and logs them, so a caller learns of failure only through the boolean
 * from the four required steps. The user-resource and bookmark exports are separate entry points
 * that serialize lists supplied by the caller.
 */
using System;
using System.Collections.Generic;
using SELMELIO.Models;
using System.Data;
using System.IO;
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.CalveNix;
using SELMELIO.Utilities;
using SELMELIO.Data.DataModels;

namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 导出方式
    /// </summary>
    public enum ExportTpEnum
    {
        Normal
    }

    /// <summary>
    /// 教材包导出处理
    /// </summary>
    public class ExportTbFiles
    {
        /// <summary>
        /// 教材业务操作
        /// </summary>
        private TextbooksDataAccess mTbDAOper;

        /// <summary>
        /// 章节业务操作
        /// </summary>
        private ChaptersDataAccess mChapterDAOper;

        /// <summary>
        /// 资源操作业务类
        /// </summary>
        private ResourcesDataAccess mResDAOper;

        /// <summary>
        /// 教材下载状态操作业务类
        /// </summary>
        private TransferTextBookDataAccess mTransTbDAOper;

        /// <summary>
        /// 章节下载状态操作业务类
        /// </summary>
        private TransferChaptersDataAccess mTransChapterDAOper;

        /// <summary>
        /// 页与学科知识主题图关系
        /// </summary>
        private TopicResourceDataAccess mTopicResourceDA;


        /// <summary>
        /// Json处理公共方法类
        /// </summary>
        private JsonHelper mJsonOper;


        /// <summary>
        /// 打包组件
        /// </summary>
        private PackHelper mPackOper;

        /// <summary>
        /// Each exporter gets its own data-access objects and PackHelper, while JsonHelper comes
        /// from its shared Instance.
        /// </summary>
        public ExportTbFiles()
        {
            mTbDAOper = new TextbooksDataAccess();
            mChapterDAOper = new ChaptersDataAccess();
            mResDAOper = new ResourcesDataAccess();
            mTransTbDAOper = new TransferTextBookDataAccess();
            mTransChapterDAOper = new TransferChaptersDataAccess();
            mTopicResourceDA = new TopicResourceDataAccess();
            mJsonOper = JsonHelper.Instance;
            mPackOper = new PackHelper();
        }

        /// <summary>
        /// 导出一本教材的数据文件 (教材状态、教材、目录、章节下载状态、答疑与资源) 到 destPath
        /// </summary>
        public bool ExportBookFiles(string bookId, string destPath, ExportTpEnum exportType = ExportTpEnum.Normal, string versionId = null)
        {
            // The && chain evaluates left to right and short-circuits. For example, if
            // ExportBookInfo fails, the chapter and chapter-download files are not written, but
            // the book-state file already written stays in destPath.
            bool result = ExportBookStateInfo(bookId, destPath) && ExportBookInfo(bookId, destPath)
                && ExportChaptersInfo(bookId, destPath) && ExportChaptersDownloadInfo(bookId, destPath);
            if (result)
            {
                // This step returns void, so its failure never changes result. It runs only after
                // all four required files have been written.
                ExportPageAnswerResInfo(bookId, destPath);
            }
            return result;
        }

        /// <summary>
        /// 导出教材状态表JSON数据
        /// </summary>
        /// <param name="destPath">导出路径</param>
        /// <returns>导出结果</returns>
        public bool ExportBookStateInfo(string bookId, string destPath)
        {
            bool result;
            try
            {
                //存储导出信息
                DataTable dtBookState = mTransTbDAOper.GetBookTransferInfo(bookId);
                // The transfer-state table is serialized as a whole, whatever number of rows
                // GetBookTransferInfo returns.
                string bookStateJsonStr = mJsonOper.TableToJSON(dtBookState);

                //导出
                mPackOper.ClearAllLog(Path.Combine(destPath, mPackOper.BookStateJson));
                // ClearAllLog is given the full target file path before the write. The chapter and
                // chapter-download exports write without this call.
                result = mPackOper.WriteJsonFile(destPath, mPackOper.BookStateJson, bookStateJsonStr);

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, at Fatal level. Returning false here makes
                // ExportBookFiles skip every later step.
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, " ExportTbFiles.ExportBookStateInfo:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 导出教材信息
        /// </summary>
        /// <param name="destPath">导出路径</param>
        /// <returns></returns>
        public bool ExportBookInfo(string bookId, string destPath)
        {
            bool result;
            try
            {
                //存储教材信息
                TextBook model = mTbDAOper.GetModel(bookId);
                // The single TextBook model goes through ModelToString, unlike the other exports,
                // which serialize a DataTable or a list.
                string bookInfoJsonStr = mJsonOper.ModelToString(model);

                //导出
                mPackOper.ClearAllLog(Path.Combine(destPath, mPackOper.BookJson));
                result = mPackOper.WriteJsonFile(destPath, mPackOper.BookJson, bookInfoJsonStr);

            }
            catch (Exception ex)
            {
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, " ExportTbFiles.ExportBookInfo:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 导出章节JSON数据
        /// </summary>
        /// <param name="destPath">导出路径</param>
        /// <returns>导出结果</returns>
        public bool ExportChaptersInfo(string bookId, string destPath)
        {
            bool result;
            try
            {

                DataTable dtChapter = mChapterDAOper.GetTbSectionList(bookId);
                String chaptersJsonStr = mJsonOper.TableToJSON(dtChapter);
                // The return value of WriteJsonFile becomes the method's result, so a failed write
                // stops the ExportBookFiles chain just as an exception does.
                result = mPackOper.WriteJsonFile(destPath, mPackOper.ChaptersJson, chaptersJsonStr);
            }
            catch (Exception ex)
            {
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, "ExportTbFiles.ExportChaptersInfo:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 导出章节下载JSON数据
        /// </summary>
        /// <param name="destPath">导出路径</param>
        /// <returns>导出结果</returns>
        public bool ExportChaptersDownloadInfo(string bookId, string destPath)
        {
            bool result;
            try
            {
                DataTable dtChapterState = mTransChapterDAOper.GetTransferState(bookId);
                string chaptersStateJsonStr = mJsonOper.TableToJSON(dtChapterState);
                // Like the chapters file, this one is written without a preceding ClearAllLog
                // call.
                result = mPackOper.WriteJsonFile(destPath, mPackOper.ChaptersStateJson, chaptersStateJsonStr);
            }
            catch (Exception ex)
            {
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, "  ExportTbFiles.ExportChaptersDownloadInfo:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 导出教材页标答信息
        /// </summary>
        /// <param name="destPath">目标路径</param>
        /// <returns></returns>
        public void ExportPageAnswerResInfo(string bookId, string destPath)
        {
            try
            {
                //存储资源
                List<Resources> resList = mResDAOper.GetPageAnswerResBook(bookId);

                // Each Resources item is wrapped one-to-one in an AnswerResources, in query order.
                // If the query returns an empty list, an empty list is still serialized and
                // written.
                List<AnswerResources> answerResList = new List<AnswerResources>();
                foreach (var item in resList)
                {
                    // Every wrapper is constructed with the same shared topic-resource data-access
                    // instance.
                    AnswerResources book = new AnswerResources(item, mTopicResourceDA);
                    answerResList.Add(book);
                }


                string resJsonStr = mJsonOper.ListToJson(answerResList);



                //导出
                mPackOper.ClearAllLog(Path.Combine(destPath, mPackOper.PageAnswerResJson));
                // The general resources export depends on this write. If the page-answer file
                // cannot be written, the resources file is skipped without any log entry.
                if (mPackOper.WriteJsonFile(destPath, mPackOper.PageAnswerResJson, resJsonStr))
                {
                    //导出资源JSON数据===目前无序转换直接导出数据库的保存数据
                    this.ExportResourcesInfo(bookId, destPath);
                }
            }
            catch (Exception ex)
            {
                // The error is logged through the single-argument SaveLog overload and then
                // swallowed, so ExportBookFiles still reports success.
                OperLogs.SaveLog("ExportTbFiles:ExportPageAnswerResInfo:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出教材资源JSON数据
        /// </summary>
        /// <param name="destPath">导出路径</param>
        /// <returns>导出结果</returns>
        public void ExportResourcesInfo(string bookId, string destPath)
        {
            try
            {
                // destPath is passed to the resource query as well as being used as the output
                // folder.
                DataTable dt = mResDAOper.GetResOfTb(bookId, destPath);
                string resJsonStr = mJsonOper.TableToJSON(dt);

                // The boolean from WriteJsonFile is discarded, so a failed write shows up only if
                // it throws and gets logged.
                mPackOper.WriteJsonFile(destPath, mPackOper.ResourcesJson, resJsonStr);
            }
            catch (Exception ex)
            {
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, "  ExportTbFiles.ExportPageInfo:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出教材资源JSON数据
        /// </summary>
        /// <param name="destPath">导出路径</param>
        /// <returns>导出结果</returns>
        public void ExportUserResesInfo(string destPath, List<UserResourceModel> lstSelectedUserRes)
        {
            try
            {
                // The caller's selection is serialized exactly as given; no filtering by book
                // happens here.
                string userJsonStr = mJsonOper.ListToJson(lstSelectedUserRes);
                mPackOper.WriteJsonFile(destPath, mPackOper.UserResourcesJson, userJsonStr);
            }
            catch (Exception ex)
            {
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, "  ExportTbFiles.ExportUserResesInfo:" + ex.Message);
            }
        }

        /// <summary>
        /// 导出教材页标签JSON数据
        /// </summary>
        /// <param name="destPath">导出路径</param>
        /// <returns>导出结果</returns>
        public void ExportUserBookMarkInfo(string destPath, List<BookMarkModel> lstSelectedUserRes)
        {
            try
            {
                // The bookmark list is serialized exactly as passed in and written to the
                // UserBookMarkJson file in the same folder.
                string lstSelectedUserResJsonStr = mJsonOper.ListToJson(lstSelectedUserRes);
                mPackOper.WriteJsonFile(destPath, mPackOper.UserBookMarkJson, lstSelectedUserResJsonStr);
            }
            catch (Exception ex)
            {
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, " ExportTbFiles.ExportUserResesInfo:" + ex.Message);
            }
        }
    }
}
