/*
 * Builds a map from textbook id to a comma-separated list of that book's chapter ids whose origin
 * chapter is flagged as updated. It first asks ActiveObject.TrialBook which of the given books
 * carry chapter update info. It then fetches details for just those books in one comma-joined
 * request. Each result is merged with local textbook info through BookUtility.SerTrialBook, and
 * the flagged chapters are collected. Null comes back when either query fails or returns nothing,
 * or when no book has updates.
 */
using SELMELIO.HttpProxy;
using SELMELIO.Models;
using Newtonsoft.Json;
using lanvoto.books.ViewModel;
using lanvoto.models;
using lanvoto.utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace lanvoto.books.Common
{
    public class TBUpdateHelper
    {
        /// <summary>
        /// 处于升级状态的书籍列表
        /// </summary>
        public static Dictionary<String, String> GetDownloadChapterId(List<String> lstTbid)
        {
            //在有该书下章节更新的情况下查询教材和章节详情
            var tbListResult = ActiveObject.TrialBook.CheckUpdateChapter(lstTbid);
            if (tbListResult.errno == 0 && tbListResult.results != null && tbListResult.results.Length > 0)
            {
                List<String> lstTbidTextbook = (from n in tbListResult.results
                                                where n.lstChptUpdateInfo != null && n.lstChptUpdateInfo.Count > 0
                                                select n.tbid).ToList();
                // No queried book has update entries, so null is returned here, the same value as
                // for a failed query.
                if (lstTbidTextbook.Count == 0)
                {
                    return null;
                }
                // Example: ids "A" and "B" become "A,B", so one detail request covers every
                // updated book.
                String strTbids = string.Join(",", lstTbidTextbook.ToArray());
                var textbookListResult = ActiveObject.TrialBook.GetTextbookDetail(strTbids);
                if (textbookListResult.errno == 0 && textbookListResult.results != null && textbookListResult.results.Length > 0)
                {
                    Dictionary<String, String> dicChapterIds = new Dictionary<String, String>();
                    foreach (var item in textbookListResult.results)
                    {
                        if (item == null)
                            continue;
                        #region 获取教材信息
                        TransferTextbookModel tbInfo = null;
                        // Results with a blank tbid or with no local textbook info are skipped, so
                        // the map can hold fewer books than were queried.
                        if (String.IsNullOrWhiteSpace(item.tbid))
                        {
                            continue;
                        }
                        tbInfo = Public.GetTextbookInfo(item.tbid);
                        if (tbInfo == null)
                        {
                            continue;
                        }
                        #endregion
                        TransferTextbookModel currTextbookModel = BookUtility.SerTrialBook(item, tbInfo);

                        // Each flagged chapter is appended with a leading comma, e.g. ",c1,c3",
                        // and the first comma is stripped below to give "c1,c3". A book with no
                        // flagged chapters maps to an empty string.
                        String strChaptids = String.Empty;
                        for (int i = 0; i < currTextbookModel.bookList.Count; i++)
                        {
                            var chapterItem = currTextbookModel.bookList[i];
                            if (chapterItem.bIsUpdateOriginChap)
                            {
                                strChaptids += "," + chapterItem.chptid;
                            }

                        }
                        if (strChaptids.StartsWith(","))
                        {
                            strChaptids = strChaptids.Substring(1);
                        }
                        // Dictionary.Add throws ArgumentException if two results resolve to the
                        // same textbook id.
                        dicChapterIds.Add(tbInfo.tbid, strChaptids);
                    }
                    return dicChapterIds;
                }
            }
            return null;
        }


    }
}
