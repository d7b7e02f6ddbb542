using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Utilities;
using lanvoto.sdkContext;
using IxneRix.WeldedexApplication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxneRix.action
{
    public class BookResourceChecker
    {
        public static void CheckTextBooksUpdateDoWork()
        {
            AuditingStoreService auditingStoreService = new AuditingStoreService();
            JsonHelper json = new JsonHelper();
            var localTextbooks = SDKContext.Instance.GetLocalMyTextbookList();
            //获取已下载章节
            var downloadsChepter = lanvoto.books.Common.TBUpdateHelper.GetDownloadChapterId(localTextbooks.Select(a => a.TextBookId).ToList());
            //需要判断的课本列表
            List<TBVersionParameterModel> paramList = new List<TBVersionParameterModel>();
            foreach (TransferTextbookModel item in localTextbooks)
            {
                var chapter = string.Empty;
                downloadsChepter?.TryGetValue(item.TextBookId, out chapter);
                paramList.Add(new TBVersionParameterModel()
                {
                    Tbid = item.TextBookId,
                    ChapterIds = chapter,
                    TBVersion = item.TbVersion,//课本的版本
                    ResVersion = item.ResVersion,//课本的资源版本
                });
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["tb_list"] = json.ListToJson(paramList);
            string resultStr = WebRequestHelper.HttpPostRequest("textbook/check_tbrenew.json", dic, 10000, 0, false);
            if (string.IsNullOrWhiteSpace(resultStr))
            {
                return;
            }
            var tbisUpdateResult = json.JsonsDeserialize<TBIsUpdateResultModel>(resultStr);
            if (tbisUpdateResult.Result == "110")
            {
                foreach (var tbIsUpdate in tbisUpdateResult.LstTbUpdate)
                {
                    if (tbIsUpdate.IsUpdate)
                    {
                        try
                        {
                            SDKContext.Instance.UpdateTextBook(tbIsUpdate.Tbid);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Instance.Error("教材更新失败。" + ex);
                            auditingStoreService.SaveAsync("", "教材更新失败", ex, "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新单个未下载的课本
        /// </summary>
        /// <param name="bookId"></param>
        /// <returns></returns>
        public static bool CheckTextBooksUpdateDoWorkSingle(string bookId)
        {
            AuditingStoreService auditingStoreService = new AuditingStoreService();
            JsonHelper json = new JsonHelper();
            var localTextbooks = SDKContext.Instance.GetLocalMyTextbookList().Where(p => p.TextBookId.Equals(bookId)).ToList();
            //获取已下载章节
            var downloadsChepter = lanvoto.books.Common.TBUpdateHelper.GetDownloadChapterId(localTextbooks.Select(a => a.TextBookId).ToList());
            //需要判断的课本列表
            List<TBVersionParameterModel> paramList = new List<TBVersionParameterModel>();
            foreach (var item in localTextbooks)
            {
                var chapter = string.Empty;
                downloadsChepter?.TryGetValue(item.TextBookId, out chapter);
                paramList.Add(new TBVersionParameterModel()
                {
                    Tbid = item.TextBookId,
                    ChapterIds = chapter,
                    TBVersion = item.TbVersion,//课本的版本
                    ResVersion = item.ResVersion,//课本的资源版本
                });
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["tb_list"] = json.ListToJson(paramList);
            string resultStr = WebRequestHelper.HttpPostRequest("textbook/check_tbrenew.json", dic, 10000, 0, false);
            if (string.IsNullOrWhiteSpace(resultStr))
            {
                return false;
            }
            var tbisUpdateResult = json.JsonsDeserialize<TBIsUpdateResultModel>(resultStr);
            if (tbisUpdateResult.Result == "110")
            {
                foreach (var tbIsUpdate in tbisUpdateResult.LstTbUpdate)
                {
                    if (tbIsUpdate.IsUpdate)
                    {
                        try
                        {
                            SDKContext.Instance.UpdateTextBook(tbIsUpdate.Tbid);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Instance.Error("教材更新失败。" + ex);
                            auditingStoreService.SaveAsync("", "教材更新失败", ex, "");
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }
    }
}
