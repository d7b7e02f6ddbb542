/*
 * Fetches a textbook's info, chapter list and resource list from a remote service, deserializes
 * each reply into a TextBookDownloadResult, and merges the results into local stores: records
 * found by pkId are updated and the rest are added. It also turns a flat chapter list into a
 * parent/child tree and computes each chapter's download size from the book's resources. Leaf
 * chapters sum scan-page groups of ten plus their other resources, and parent chapters sum their
 * children. The data-access fields carry no state between calls, because every method that uses
 * one first assigns it a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELMELIO.Models;
using SELMELIO.Data;
using SELMELIO.CalveNix;
using SELMELIO.DataAnalytics;
using SELMELIO.Utilities;

using lanvoto.models;
using lanvoto.urlManager;

namespace SELMELIO.SelvaRa.Transfer
{
    public class TransTBInfos
    {
        JsonHelper mJsonOperate;
        /// <summary>
        /// Each of these is reassigned by the methods that use it, and nested calls such as
        /// GetContentChaptersByTbId or GetResourcesByTbid replace it again mid-method.
        /// </summary>
        TextbooksDataAccess mTextbookDataOperate;
        ChaptersDataAccess mChaptersDataOperate;
        ResourcesDataAccess mResourcesDataOperate;

        /// <summary>
        /// Returns the whole deserialized result; the chapter and resource getters below take only
        /// one list from the same result type.
        /// </summary>
        internal TextBookDownloadResult GetTextbookInfoFromWeb(string tbId)
        {
            return DeserializeTbInfos(RequestTextbookInfo(tbId));
        }

        internal List<ChaptersModel> GetChaptersInfoFromWeb(string tbId)
        {
            // A missing ChapterInfoList becomes an empty list, and ToList gives the caller a new
            // list separate from the deserialized one.
            TextBookDownloadResult result = DeserializeTbInfos(RequestChaptersInfo(tbId));
            return (result.ChapterInfoList ?? new List<ChaptersModel>()).ToList<ChaptersModel>();
        }


        internal List<ResourcesModel> GetResourcesInfoFromWeb(string tbId)
        {
            // Same pattern as chapters: a missing ResourceInfoList yields an empty list, and the
            // caller gets a new list.
            TextBookDownloadResult result = DeserializeTbInfos(RequestResourcesInfo(tbId));
            return (result.ResourceInfoList ?? new List<ResourcesModel>()).ToList<ResourcesModel>();
        }


        /// <summary>
        /// In the USA region the host is overridden with EcsHostname; elsewhere Hostname stays as
        /// constructed. A session id is attached every time, and the three Request methods differ
        /// only in which RequestTBContents call they make.
        /// </summary>
        private string RequestTextbookInfo(string tbId)
        {
            ManagerURLData mgrURLData = new ManagerURLData();
            if (DownloadUrlManager.SupportedRegion == DownloadUrlManager.Region.USA)
            {
                mgrURLData.Hostname = DownloadUrlManager.EcsHostname;
            }

            mgrURLData.Session_id = DownMethodUtil.GetSessionId();
            return lanvoto.transfer.RequestTBContents.GetTextbookXMLResult(null
                , "", mgrURLData
                , tbId);
        }


        private string RequestChaptersInfo(string tbId)
        {
            ManagerURLData mgrURLData = new ManagerURLData();
            if (DownloadUrlManager.SupportedRegion == DownloadUrlManager.Region.USA)
            {
                mgrURLData.Hostname = DownloadUrlManager.EcsHostname;
            }

            mgrURLData.Session_id = DownMethodUtil.GetSessionId();
            return lanvoto.transfer.RequestTBContents.GetTextbookChapterXMLResult(null
                , "", mgrURLData
                , tbId);
        }


        private string RequestResourcesInfo(string tbId)
        {
            ManagerURLData mgrURLData = new ManagerURLData();
            if (DownloadUrlManager.SupportedRegion == DownloadUrlManager.Region.USA)
            {
                mgrURLData.Hostname = DownloadUrlManager.EcsHostname;
            }

            mgrURLData.Session_id = DownMethodUtil.GetSessionId();
            return lanvoto.transfer.RequestTBContents.GetTextbookResourceXMLResult(null
                , "", mgrURLData
                , tbId);
        }


        /// <summary>
        /// The DialogResultInfo produced by the helper is not examined; only the deserialized
        /// result is returned.
        /// </summary>
        private TextBookDownloadResult DeserializeTbInfos(string resultContent)
        {
            TextBookDownloadResult result = new TextBookDownloadResult();
            DialogResultInfo info;
            result = TransUtils.DeserializeXMLBase64.DeserializeTextbookDownloadInfoFromResult(resultContent, out info);
            return (result);
        }


        /// <summary>
        /// Upsert keyed on tbModel.pkId: TextbookInfoAccess checks whether the record exists, and
        /// TextbooksDataAccess does the write.
        /// </summary>
        internal void SaveTextbook(TextbookModel tbModel)
        {
            mTextbookDataOperate = new TextbooksDataAccess();
            TextbookInfoAccess tbInfoOpt = new TextbookInfoAccess();
            if (tbInfoOpt.CheckTextbookExists(tbModel.pkId) == true)
            {
                mTextbookDataOperate.UpdateTextbook(tbModel);
            }
            else
            {
                mTextbookDataOperate.AddTextbook(tbModel);
            }
        }


        /// <summary>
        /// Copies the incoming chapters into new objects before saving, so the saved list does not
        /// share instances with the caller's sequence.
        /// </summary>
        internal void SaveChaptersByTbid(string strTbid, IEnumerable<ChaptersModel> srcLstChapters)
        {
            ChaptersModelList chapterList = ConvertToChaptersModelList(srcLstChapters);
            SaveChaptersByTbid(strTbid, chapterList);
        }


        /// <summary>
        /// Merges incoming chapters into the stored ones. If nothing is stored, every chapter is
        /// added in one batch. Otherwise each is matched by pkId: with stored {A,B} and incoming
        /// {A,C}, C is added, A goes to update or add depending on CheckChapters, and B is left
        /// untouched, since nothing is deleted.
        /// </summary>
        internal void SaveChaptersByTbid(string strTbid, ChaptersModelList lstAllChapters)
        {
            mChaptersDataOperate = new ChaptersDataAccess();
            ChaptersDataAccess chapOprateData = new ChaptersDataAccess();

            // The lookup goes through the textbook record, so an id with no stored textbook
            // returns an empty list and every chapter is added.
            ChaptersModelList lstChapters = GetContentChaptersByTbId(strTbid);
            if (lstChapters == null || lstChapters.Count == 0)
            {
                mChaptersDataOperate.AddChapters(lstAllChapters);
                return;
            }

            ChaptersModelList lstNewAddChapters = new ChaptersModelList();
            ChaptersModelList lstUpdateChapters = new ChaptersModelList();

            foreach (ChaptersModel chapter in lstAllChapters)
            {
                ChaptersModel dstChapter = lstChapters.FirstOrDefault(c => c.pkId == chapter.pkId);
                if (dstChapter == null || dstChapter.pkId.Length == 0)
                {
                    lstNewAddChapters.Add(chapter);
                    continue;
                }

                //如果已经存在，并替换相同信息
                ReplaceChapterManageInfo(ref dstChapter, chapter);
                // The store is asked again by pkId, so a chapter matched in memory is updated only
                // when CheckChapters confirms it exists; otherwise it is added.
                if (chapOprateData.CheckChapters(chapter.pkId) == true)
                    lstUpdateChapters.Add(chapter);
                else
                    lstNewAddChapters.Add(chapter);
            }

            // Adds run before updates, and both calls are made even when a list is empty.
            mChaptersDataOperate.AddChapters(lstNewAddChapters);
            mChaptersDataOperate.UpdateChapters(lstUpdateChapters);
        }

        /// <summary>
        /// Overwrites only VID and VNAME on the stored chapter object in memory; nothing is written
        /// to the store here.
        /// </summary>
        private void ReplaceChapterManageInfo(ref ChaptersModel dstChapter, ChaptersModel namedChapter)
        {
            dstChapter.VID = namedChapter.VID;
            dstChapter.VNAME = namedChapter.VNAME;
        }

        /// <summary>
        /// Copies resources into new objects first, the same way chapters are handled.
        /// </summary>
        internal void SaveResources(string tbId, IEnumerable<ResourcesModel> srcLstResources)
        {
            ResourcesModelList lstResModModel = ConvertToResourcesModelList(srcLstResources);
            SaveResources(tbId, lstResModModel);
        }


        /// <summary>
        /// Validation runs before any write, so one resource with a different VBOOKID aborts the
        /// whole save. With nothing stored, each resource goes through SaveResources; otherwise a
        /// pkId match is updated and the rest are added. Stored resources missing from the incoming
        /// list remain.
        /// </summary>
        internal void SaveResources(string tbId, ResourcesModelList resModelList)
        {
            mResourcesDataOperate = new ResourcesDataAccess();

            bool blValid = blValidTbResourcesData(tbId, resModelList);
            if (blValid == false) throw new System.Exception("服务器数据异常");
            ResourcesModelList lstExistTbResources = GetResourcesByTbid(tbId);
            if (lstExistTbResources == null || lstExistTbResources.Count == 0)
            {
                foreach (ResourcesModel resModModel in resModelList)
                {
                    mResourcesDataOperate.SaveResources(resModModel);
                }
                return;
            }

            foreach (ResourcesModel resModModel in resModelList)
            {
                ResourcesModel dstRecord = lstExistTbResources.FirstOrDefault(res => res.pkId == resModModel.pkId);
                if (dstRecord == null || dstRecord.pkId.Length <= 0)
                {
                    mResourcesDataOperate.AddResources(resModModel);
                }
                else
                {
                    mResourcesDataOperate.UpdateResources(resModModel);
                }
            }
        }

        /// <summary>
        /// Stops at the first VBOOKID that differs from tbId by exact string comparison. An empty
        /// list counts as valid.
        /// </summary>
        private bool blValidTbResourcesData(string tbId, ResourcesModelList resModelList)
        {
            foreach (ResourcesModel resModel in resModelList)
            {
                if (resModel.VBOOKID != tbId) return false;
            }

            return true;
        }

        /// <summary>
        /// Copies download-related fields from incoming resources onto already-stored ones and
        /// saves them. An incoming ResourcesModelList is used as is rather than copied. If nothing
        /// is stored for the book, nothing changes, and stored resources with no incoming pkId
        /// match are skipped.
        /// </summary>
        internal void SetResourcesMoreInfos(string tbId, IEnumerable<ResourcesModel> lstResModel)
        {
            mResourcesDataOperate = new ResourcesDataAccess();
            ResourcesModelList resModelList = (lstResModel as ResourcesModelList);
            if (resModelList == null) resModelList = ConvertToResourcesModelList(lstResModel);

            bool blValid = blValidTbResourcesData(tbId, resModelList);
            if (blValid == false) throw new System.Exception("服务器数据异常");

            ResourcesModelList lstExistTbResources = GetResourcesByTbid(tbId);
            if (lstExistTbResources == null || lstExistTbResources.Count == 0)
            {
                return;
            }

            foreach (ResourcesModel resModModel in lstExistTbResources)
            {
                ResourcesModel resModel = resModelList.FirstOrDefault(o => o.pkId == resModModel.pkId);
                if (resModel == null) continue;
                resModModel.size = resModel.size;
                resModModel.DOWNTIMESTAMP = resModel.DOWNTIMESTAMP;
                // VTYPE is uppercased before comparing, so "mp4" and "MP4" both count as media;
                // only these types also receive WIDTH, HEIGHT and SCREENSHOT_SIZE.
                if (resModModel.VTYPE.ToUpper() == "MP4" || resModModel.VTYPE.ToUpper() == "MP3" ||
                    resModModel.VTYPE.ToUpper() == "MPG" || resModModel.VTYPE.ToUpper() == "MID"
                    || resModModel.VTYPE.ToUpper() == "OGG")
                {
                    resModModel.WIDTH = resModel.WIDTH;
                    resModModel.HEIGHT = resModel.HEIGHT;
                    resModModel.SCREENSHOT_SIZE = resModel.SCREENSHOT_SIZE;
                }
                resModModel.EXTRA2 = resModel.EXTRA2;
                mResourcesDataOperate.SaveResources(resModModel);
            }
        }

        /// <summary>
        /// Copies the listed fields into new objects; fields not listed, such as size, VSubChapters
        /// and BeginPageNumber, are not carried over.
        /// </summary>
        internal ChaptersModelList ConvertToChaptersModelList(IEnumerable<ChaptersModel> srcLstChapters)
        {
            ChaptersModelList lstChapters = new ChaptersModelList();
            foreach (ChaptersModel chap in srcLstChapters)
            {
                ChaptersModel temp = new ChaptersModel();
                temp.VSTRINGID = chap.VSTRINGID;
                temp.VBOOKID = chap.VBOOKID;
                temp.VPARENTID = chap.VPARENTID;
                temp.pkId = chap.pkId;
                temp.VTYPEID = chap.VTYPEID;
                temp.LEVEL = chap.LEVEL;
                temp.VID = chap.VID;
                temp.VNAME = chap.VNAME;
                temp.VTYPENAME = chap.VTYPENAME;
                temp.VALIAS = chap.VALIAS;
                temp.IORDER = chap.IORDER;
                temp.NVALID = chap.NVALID;
                lstChapters.Add(temp);
            }

            return (lstChapters);
        }

        /// <summary>
        /// Field-by-field copy into new ResourcesModel objects, so later edits to the copies do not
        /// reach the caller's objects.
        /// </summary>
        internal ResourcesModelList ConvertToResourcesModelList(IEnumerable<ResourcesModel> srcLstResources)
        {
            ResourcesModelList lstResources = new ResourcesModelList();
            foreach (ResourcesModel res in srcLstResources)
            {
                ResourcesModel tempRes = new ResourcesModel();
                tempRes.VBOOKID = res.VBOOKID;
                tempRes.VCHAPTERSID = res.VCHAPTERSID;
                tempRes.VSECTIONSID = res.VSECTIONSID;
                tempRes.pkId = res.pkId;
                tempRes.VRESTYPEID = res.VRESTYPEID;
                tempRes.VNAME = res.VNAME;
                tempRes.VTYPE = res.VTYPE;
                tempRes.IORDER = res.IORDER;
                tempRes.URL = res.URL;
                tempRes.PASSWORD = res.PASSWORD;
                tempRes.VALIAS = res.VALIAS;
                tempRes.WIDTH = res.WIDTH;
                tempRes.HEIGHT = res.HEIGHT;
                tempRes.packageTimestamp = res.packageTimestamp;
                tempRes.resTimestamp = res.resTimestamp;
                tempRes.RELATIVEPATH = res.RELATIVEPATH;
                tempRes.SCREENSHOT_URL = res.SCREENSHOT_URL;
                tempRes.SCREENSHOT_SIZE = res.SCREENSHOT_SIZE;
                tempRes.EXTRA1 = res.EXTRA1;
                tempRes.EXTRA2 = res.EXTRA2;
                tempRes.size = res.size;
                tempRes.DOWNTIMESTAMP = res.DOWNTIMESTAMP;
                lstResources.Add(tempRes);
            }

            return (lstResources);
        }

        /// <summary>
        /// Queries chapters by the id exactly as given, unlike GetContentChaptersByTbId, which
        /// resolves the textbook record first.
        /// </summary>
        internal ChaptersModelList GetChaptersByTbId(string strTbId)
        {
            mChaptersDataOperate = new ChaptersDataAccess();
            return (mChaptersDataOperate.GetChaptersByBookID(strTbId));
        }

        /// <summary>
        /// Returns an empty list when no textbook record exists for the id; otherwise queries by
        /// the stored textbook's pkId.
        /// </summary>
        internal ChaptersModelList GetContentChaptersByTbId(string strTbId)
        {
            TextbookInfoAccess tbInfoOpt = new TextbookInfoAccess();
            TextbookModel tbInfoModel = tbInfoOpt.GetTextbookById(strTbId);
            if (tbInfoModel == null) return new ChaptersModelList();
            mChaptersDataOperate = new ChaptersDataAccess();
            return (mChaptersDataOperate.GetChaptersByBookID(tbInfoModel.pkId));
        }

        internal ResourcesModelList GetResourcesByTbid(string strTbId)
        {
            mResourcesDataOperate = new ResourcesDataAccess();
            return (mResourcesDataOperate.GetResourcesByBookId(strTbId));
        }

        /// <summary>
        /// Consumes lstChapters, which ends empty, and returns every chapter in a flat list, with
        /// children also linked under their parent's VSubChapters. Parents are matched by
        /// VSTRINGID. Example: [C under P, P root]: C is requeued, P is output, then C finds P,
        /// joins P.VSubChapters and is output, giving [P, C].
        /// </summary>
        internal ChaptersModelList GetChaptersListTree(ChaptersModelList lstChapters)
        {
            ChaptersModelList lstSortList = new ChaptersModelList();
            ChaptersModel subItem;
            int requeueCount = 0;
            foreach (ChaptersModel item in lstChapters)
            {
                // An empty parent id is rewritten to "0" on the input objects themselves, so such
                // chapters are treated as roots.
                if (item.VPARENTID.Length <= 0)
                {
                    item.VPARENTID = "0";
                }
            }

            while (lstChapters.Count > 0)
            {
                // Takes items from the front of the list; requeued items go to the back.
                subItem = lstChapters[0];
                lstChapters.RemoveAt(0);
                //如果有父级节点，则找到父级节点，讲当前节点加入到父级节点的子列表中，并将本身加入到顺序字列表
                if (subItem.VPARENTID != "0")
                {
                    ChaptersModel newAddParent = GetParentChapterByPId(lstSortList, subItem.VPARENTID);
                    // requeueCount counts consecutive requeues. Once it exceeds the remaining
                    // count, the item is output without a parent, which ends the loop for orphans.
                    // Example: a lone orphan is requeued once (0 <= 0), then added with no parent
                    // (1 <= 0 fails).
                    if (newAddParent == null && requeueCount <= lstChapters.Count)
                    {
                        requeueCount++;
                        lstChapters.Add(subItem);
                        continue;
                    }

                    // Any item that reaches the output resets the count, so the remaining items
                    // get a fresh round of requeues.
                    requeueCount = 0;
                    if (newAddParent != null) newAddParent.VSubChapters.Add(subItem);
                    lstSortList.Add(subItem);
                    continue;

                }

                requeueCount = 0;
                lstSortList.Add(subItem);
            }

            return (lstSortList);
        }

        /// <summary>
        /// Linear search of the chapters placed so far; returns the first VSTRINGID match, or null.
        /// </summary>
        internal ChaptersModel GetParentChapterByPId(ChaptersModelList chapterList, string strPId)
        {
            ChaptersModel parentChapter = chapterList.FirstOrDefault(o => o.VSTRINGID == strPId);
            return parentChapter;
        }



        /// <summary>
        /// Sets size only on the chapters in the given sequence; subchapters get a size only if
        /// they are also in it.
        /// </summary>
        internal void SetChaptersTreeResourcesSize(IEnumerable<ChaptersModel> lstChapters, ResourcesModelList lstTbRes)
        {
            SetChaptersResourcesSize(new ChaptersModelList(lstChapters), lstTbRes);
        }

        /// <summary>
        /// Recursive: a leaf gets its own resource size, and a parent gets only the sum of its
        /// children. Example: children of 100 and 250 give 350, and the parent's own resources are
        /// not counted.
        /// </summary>
        internal long GetChapterResourcesSizeById(ChaptersModel chapter, ResourcesModelList lstTbRes)
        {
            if (chapter.VSubChapters.Count == 0)
            {
                return GetChapterResourcesSize(chapter, lstTbRes);
            }

            long result = chapter.VSubChapters.Sum(subChapter => GetChapterResourcesSizeById(subChapter, lstTbRes));
            return result;
        }

        internal void SetChaptersResourcesSize(ChaptersModelList lstChapters, ResourcesModelList lstTbRes)
        {
            foreach (ChaptersModel chapter in lstChapters)
            {
                chapter.size = GetChapterResourcesSizeById(chapter, lstTbRes);
            }
        }


        /// <summary>
        /// Matches scan resources whose page number falls in the same group of ten as pageNum by
        /// integer division: pageNum 20 covers pages 20 to 29.
        /// </summary>
        private long GetPageResourcesSize(int pageNum, ResourcesModelList lstTbRes)
        {
            IEnumerable<ResourcesModel> lstFindResources =
                from res in lstTbRes
                where res.VRESTYPEID == ResourcesTypeCategory.TRESSCAN && DownMethodUtil.GetResourcesPageNumber(res) / 10 == pageNum / 10
                select res;

            long result = lstFindResources.Sum(res => res.size);
            return result;

        }

        /// <summary>
        /// Scan resources link to the chapter through VID, and other resources through pkId. The
        /// end page is BeginPageNumber plus the highest page-type index minus 2, and whole groups
        /// of ten are counted. Example: begin 23, index 15 gives end 36, so groups 20–29 and 30–39
        /// are summed.
        /// </summary>
        private long GetChapterResourcesSize(ChaptersModel chapterModel, ResourcesModelList lstTbRes)
        {
            List<string> lstChapterPageResources =
                (from res in lstTbRes
                 where res.VCHAPTERSID == chapterModel.VID && res.VRESTYPEID == ResourcesTypeCategory.TRESSCAN
                 select res.VTYPE).ToList();

            // With no scan resources the chapter's size is 0, and its other resources are not
            // added.
            if (lstChapterPageResources == null || lstChapterPageResources.Count == 0)
            {
                return 0;
            }

            // Picks the VTYPE with the largest page-type value; First has at least one item
            // because the empty case returned above.
            string pageTypeMaxOrder =
                (from pageType in lstChapterPageResources
                 orderby DownMethodUtil.GetResourcesPageType(pageType)
                 descending
                 select pageType).First();

            int pageType_index = DownMethodUtil.GetResourcesPageType(pageTypeMaxOrder);
            int chapterBeginPage = chapterModel.BeginPageNumber;
            int chapterEndPage = chapterBeginPage + pageType_index - 2;

            long pageSumSize = 0;
            long tempSize = 0;
            int endSumPage = chapterEndPage / 10 + 1;
            // The loop runs from begin/10 through end/10 inclusive; GetPageResourcesSize receives
            // each group's first page.
            for (int i = chapterBeginPage / 10; i < endSumPage; i++)
            {
                tempSize = GetPageResourcesSize(i * 10, lstTbRes);
                pageSumSize += tempSize;
            }

            // Adds the sizes of the chapter's non-scan resources, matched by pkId rather than VID.
            long otherResourcesSize =
                (from res in lstTbRes
                 where res.VCHAPTERSID == chapterModel.pkId && res.VRESTYPEID != ResourcesTypeCategory.TRESSCAN
                 select res.size).Sum();

            return (pageSumSize + otherResourcesSize);
        }
    }
}
