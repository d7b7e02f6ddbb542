/*
 * Builds the chapter list for the current reader view: the chapter of the left page and, in
 * double-page mode, the chapter of the right page when it differs. It returns an empty list when
 * no document is open or no page resolves to a chapter, and never more than two entries.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using lanvoto.reader.View.Textbook;
using lanvoto.reader.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace lanvoto.reader.Helpers
{
    /// <summary>
    /// 单元Info
    /// </summary>
    internal class ChapterInfoHelpers
    {
        /// <summary>
        /// 获取教材单元信息
        /// </summary>
        internal static List<ChapterInfoModel> GetChapterInfo(string textbookId)
        {
            var list = new List<ChapterInfoModel>();
            if (BaseBookReader.Instance == null || !BaseBookReader.Instance.IsDocOpened)
            {
                return list;
            }
            {
                // The return value of this call is discarded.
                TextBookInfoDataHelper.Instance.GetTextBookName(textbookId);
                var vm = new TextbookViewModel();
                //获取左侧页
                var leftPageNum = BaseBookReader.Instance.TextbookHelper.GetCurPageNum();

                // GetCurPageNum returns -1 for an unmapped index, and such a page adds no left
                // chapter.
                if (leftPageNum > 0)
                {
                    var leftTupleInfo = vm.GetChapterInfo(textbookId, leftPageNum);
                    if (leftTupleInfo != null)
                    {
                        list.Add(new ChapterInfoModel
                        {
                            ChapterID = leftTupleInfo.Item1,
                            ChapterName = leftTupleInfo.Item2
                        });    
                    }
                }

                //获取右侧页                
                if (BaseBookReader.Instance.IsDoubleSheet())
                {
                    var rightPageNum = BaseBookReader.Instance.TextbookHelper.GetDoubleRightPageNum();

                    var tupleInfo = vm.GetChapterInfo(textbookId, rightPageNum);
                    // The right chapter is added only when its id differs from the left one; for
                    // example, two facing pages in one chapter yield a single entry.
                    if (tupleInfo != null && list.All(a => a.ChapterID != tupleInfo.Item1))
                    {
                        list.Add(new ChapterInfoModel
                        {
                            ChapterID = tupleInfo.Item1,
                            ChapterName = tupleInfo.Item2
                        });
                    }
                }
            }
            return list;
        }
    }
}
