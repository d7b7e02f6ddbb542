/*
 * Checks the locally stored textbooks for updates on the server and updates each one the server
 * flags. It reads the local list, adds the chapter ids recorded for each book, and posts all
 * versions in one JSON request. Then, for each book marked as updated, it calls the SDK update.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Utilities;
using lanvoto.books.Common;
using lanvoto.sdkContext;
using lanvoto.transfer.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxneRix.action
{
    public class BookResourceChecker
    {

        #region 教材更新检测
        public void CheckTextBooksUpdateDoWork()
        {
            JsonHelper jsonhelper = new JsonHelper();
            List<TransferTextbookModel> temp = SDKContext.Instance.GetLocalMyTextbookList();
            // A null local list ends the check before any request is sent.
            if (temp == null) return;
            List<string> boolids = temp.Select(a => a.TextBookId).ToList();
            Dictionary<string, string> updateInfo = TBUpdateHelper.GetDownloadChapterId(boolids);
            List<TBVersionParameterModel> tblist = new List<TBVersionParameterModel>();
            foreach (TransferTextbookModel tbbookModel in temp)
            {
                string chapterids = string.Empty;
                // If the whole map is null, the call is skipped and ChapterIds stays an empty
                // string. If only this book is missing, TryGetValue sets it to null.
                updateInfo?.TryGetValue(tbbookModel.TextBookId, out chapterids);

                tblist.Add(new TBVersionParameterModel()
                {
                    Tbid = tbbookModel.TextBookId,
                    ChapterIds = chapterids,
                    TBVersion = tbbookModel.TbVersion,
                    ResVersion = tbbookModel.ResVersion
                });
            }

            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            dicParam["tb_list"] = jsonhelper.ListToJson(tblist);
            // All books go in one request under the single tb_list parameter.
            string result = WebRequestHelper.HttpPostRequest("textbook/check_tbrenew.json", dicParam, 10000, 0, false);

            // A blank or whitespace response ends the check quietly, with no log.
            if (string.IsNullOrWhiteSpace(result)) return;


            TBIsUpdateResultModel resultModel = jsonhelper.JsonsDeserialize<TBIsUpdateResultModel>(result);
            // Only a Result of "110" leads to updates. Any other value, or a null model, is
            // ignored.
            if (resultModel != null && resultModel.Result == "110")
            {
                List<TBIsUpdateModel> lstTbUpdate = resultModel.LstTbUpdate;
                foreach (TBIsUpdateModel model in lstTbUpdate)
                {
                    if (model.IsUpdate)
                    {
                        try
                        {
                            // Each textbook is updated on its own, so one failure is logged and
                            // the loop goes on to the next.
                            SDKContext.Instance.UpdateTextBook(model.Tbid);
                        }
                        catch (Exception e)
                        {
                            SELMELIO.Logs.LogHelper.Instance.Error("教材更新失败。" + e);
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }
        #endregion

    }
}
