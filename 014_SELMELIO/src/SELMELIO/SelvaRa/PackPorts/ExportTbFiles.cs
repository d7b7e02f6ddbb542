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
                string bookStateJsonStr = mJsonOper.TableToJSON(dtBookState);

                //导出
                mPackOper.ClearAllLog(Path.Combine(destPath,"BookStateInfo.json"));
                result = mPackOper.WriteJsonFile(destPath, "BookStateInfo.json", bookStateJsonStr);

            }
            catch (Exception ex)
            {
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
                string bookInfoJsonStr = mJsonOper.ModelToString(model);

                //导出
                mPackOper.ClearAllLog(Path.Combine(destPath,"BookInfo.json"));
                result = mPackOper.WriteJsonFile(destPath, "BookInfo.json", bookInfoJsonStr);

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
                result = mPackOper.WriteJsonFile(destPath, "TbInfo.json", chaptersJsonStr);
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
                result = mPackOper.WriteJsonFile(destPath, "ChaptersDownloadInfo.json", chaptersStateJsonStr);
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

                List<AnswerResources> answerResList = new List<AnswerResources>();
                foreach (var item in resList)
                {
                    AnswerResources book = new AnswerResources(item, mTopicResourceDA);
                    answerResList.Add(book);
                }


                string resJsonStr = mJsonOper.ListToJson(answerResList);



                //导出
                mPackOper.ClearAllLog(Path.Combine(destPath , "PageAnswerInfo.json"));
                if (mPackOper.WriteJsonFile(destPath, "PageAnswerInfo.json", resJsonStr))
                {
                    //导出资源JSON数据===目前无序转换直接导出数据库的保存数据
                    this.ExportResourcesInfo(bookId, destPath);
                }
            }
            catch (Exception ex)
            {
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
                DataTable dt = mResDAOper.GetResOfTb(bookId, destPath);
                string resJsonStr = mJsonOper.TableToJSON(dt);

                mPackOper.WriteJsonFile(destPath, "PageInfo.json", resJsonStr);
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
                string userJsonStr = mJsonOper.ListToJson(lstSelectedUserRes);
                mPackOper.WriteJsonFile(destPath, "UserResourceInfo.json", userJsonStr);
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
                string lstSelectedUserResJsonStr = mJsonOper.ListToJson(lstSelectedUserRes);
                mPackOper.WriteJsonFile(destPath, "UserBookMarkInfo.json", lstSelectedUserResJsonStr);
            }
            catch (Exception ex)
            {
                OperLogs.SaveLog(OperLogs.LogLevel.Fatal, " ExportTbFiles.ExportUserResesInfo:" + ex.Message);
            }
        }
    }
}
