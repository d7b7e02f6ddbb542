/*
 * Imports one textbook's pack data into the local database from JSON files unpacked from a
 * point-read pack. InitData must run first: it builds the PackHelper that every other method reads
 * through, and it fills UserId, TextBookId and TbName from the pack's bookmark info.
 * ImportBookStateInfo checks whether the state JSON carries resource detail, and only then runs
 * ImportBookInfo. ImportBookInfo writes the textbook row, answer records, chapters, chapter
 * download state and resources in that order, and stops at the first step that returns false. The
 * chapter, download-state and resource loops return false once IsCancel is set, and they call the
 * shared pause/stop check before each record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using System.Configuration;
using SELMELIO.Threading;
using SELMELIO.Logs;

namespace SELMELIO.SelvaRa.PackPorts
{
    public class ImportTbFiles
    {
        /// <summary>
        /// Data-access objects for the textbook, chapter and resource tables are created with the
        /// instance and shared by all import steps.
        /// </summary>
        TextbooksDataAccess mTbDAOper = new TextbooksDataAccess();
        ChaptersDataAccess mChapterDAOper = new ChaptersDataAccess();
        ResourcesDataAccess mResDAOper = new ResourcesDataAccess();
        TransferTextBookDataAccess mTransTbDAOper = new TransferTextBookDataAccess();
        TransferChaptersDataAccess mTransChapterDAOper = new TransferChaptersDataAccess();
        TopicResourceDataAccess mTopicResourceDA = new TopicResourceDataAccess();
        /// <summary>
        /// Set only by InitData, and every other public method reads the pack through it, so
        /// InitData must be called before any of them.
        /// </summary>
        PackHelper mPackOper;

        string mUserId;

        public string UserId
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

        /// <summary>
        /// Polled once per record by the chapter, download-state and resource loops; setting it
        /// makes the running loop return false at its next record, and rows already written stay in
        /// place.
        /// </summary>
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
        /// 初始化
        /// </summary>
        /// <param name="bookStateJsonFile">点读包资源JSON文件</param>
        /// <returns></returns>
        public bool InitData(string bookStateJsonFile)
        {
            // Replaces any earlier helper, so a second InitData call switches this instance to
            // another pack.
            mPackOper = new PackHelper(bookStateJsonFile);

            // The identity comes from the pack's bookmark info, not from the state JSON; a null
            // result returns false and leaves the three properties unchanged.
            BookMarkModelList mdl = mPackOper.GetPackUserBookMarkInfo();
            if (mdl == null)
                return false;
            UserId = mdl.UserId;
            TextBookId = mdl.BookID;
            TbName = mdl.BookName;

            return true;
        }

        /// <summary>
        /// 导入的教材用户是否已经存在
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="bookId">教材bookid</param>
        /// <returns>true表示已经存在，false表示没有</returns>
        public bool IsImportExists(string userId, string bookId)
        {
            return mPackOper.IsImportBookExists(userId, bookId);
        }

        /// <summary>
        /// 查询点读包JSON文件中，是否含有资源的信息
        /// </summary>
        /// <param name="jsonFullName">JSON文件路径</param>
        /// <returns>true表示含有资源的信息，false则表示没有</returns>
        public bool CheckContainRes(string jsonFullName)
        {
            return mPackOper.CheckContainReses(jsonFullName);
        }

        /// <summary>
        /// 导入教材状态信息数据
        /// </summary>
        /// <param name="jsonFullName">导入教材数据的点读包，资源JSON文件的文件全路径</param>
        /// <param name="isContainRes">点读包JSON文件中，是否单独包含有资源的数据，
        /// 前期EBook应用制作的点读包，只含有教材状态数据，而不包含资源数据，需要单独读取资源数据表的信息</param>
        /// <returns></returns>
        public bool ImportBookStateInfo(string jsonFullName, ref bool isContainRes)
        {
            //得到点读包的资源状态JSON对象
            BookStateModel mdl = mPackOper.GetBookStateInfo(jsonFullName);
            // An unreadable state JSON is thrown as an exception rather than returned as false,
            // unlike the later failure cases.
            if (mdl == null)
            {
                throw new Exception("导入教材文件失败，文件数据不符合要求！");
            }
            //设置当前输出结果的信息
            TbName = mdl.BookInfo.BookName;

            //判断资源状态JSON是否包含资源明细信息
            //如果不包含，将从PackPort服务端下载资源状态信息，再导入；
            //但如果已经手动导入，或直接导入了最新版的点读包，将不会执行
            //该操作了
            if (mdl.Resource == null)
            {
                // Reports through the ref flag and returns true without touching the database, so
                // the caller must obtain a state JSON with resource detail and call this method
                // again with it.
                isContainRes = false;
                return true;
            }

            isContainRes = true;
            //导入教材数据
            return ImportBookInfo(jsonFullName);
        }

        /// <summary>
        /// 导入教材数据明细
        /// </summary>
        /// <param name="jsonFullName">导入教材的点读包文件资源状态JSON的文件全路径</param>
        /// <returns>处理成功返回true，失败则返回false或抛出异常信息</returns>
        public bool ImportBookInfo(string jsonFullName)
        {
            //得到点读包资源状态JSON数据对象
            BookStateModel mdl = mPackOper.GetBookStateInfo(jsonFullName);
            if (mdl == null)
            {
                throw new Exception("导入教材文件失败，文件数据不符合要求！");
            }

            //导入教材基本信息，因为导入没有直接关联到教材信息，也
            //没有加载在我的教材列表，如果是升级将不会导入信息
            if (!mTbDAOper.IsExistsTbByBookId(mdl.BookID))
            {
                TextbookModel tbMdl = mPackOper.GetTextbookInfoModel(mdl);
                if (tbMdl == null)
                    return false;

                // A null textbook model or a failed insert ends the import before any chapter data
                // is written.
                if (!mTbDAOper.Add(mdl.BookID, tbMdl.CoverPath,
                    tbMdl.OrderNum, tbMdl.BookName, tbMdl.ShortName))
                    return false;
            }

            //导入教材重点难点的信息
            if (!ImportAnswerInfo(mdl.BookID, jsonFullName))
                return false;

            //导入教材目录信息
            if (!ImportChaptersInfo(jsonFullName))
                return false;

            //导入教材下载状态信息
            if (!ImportChaptersDownloadInfo(jsonFullName))
                return false;

            //导入资源信息
            if (!ImportResourcesInfo(jsonFullName))
                return false;

            //为解决从网上下载时会从服务端下载资源状态信息的问题，标识已经ZIP文件
            //这时就不用再从了
            var isOk = ConfigurationManager.AppSettings["isOk"];
            // Unless the isOk app setting is exactly "Ok", the JSON file is rewritten by
            // Utility.ModifyJsonFileInfo after all rows are stored; a missing setting counts as
            // not Ok.
            if (string.IsNullOrEmpty(isOk) || isOk != "Ok")
            {
                LogHelper.WriteRecord("ok,从PackPort服务端获取到的资源状态JSON文件的资源真实地址：" + jsonFullName);
                Utility.ModifyJsonFileInfo(jsonFullName);
            }

            return true;
        }

        /// <summary>
        /// 导入答疑信息（重点、难点）
        /// </summary>
        /// <param name="bookid">教材id</param>
        /// <param name="jsonFullName">教材状态JSON文件路径</param>
        /// <returns></returns>
        public bool ImportAnswerInfo(string bookid, string jsonFullName)
        {
            // A null list means the answer data could not be read and fails the import; a list
            // with no entries succeeds with nothing written.
            BookAnswerModelList bookAnswerMdlList = mPackOper.GetBookIAnswerInfo(jsonFullName);
            if (bookAnswerMdlList == null)
                return false;

            if (bookAnswerMdlList.Data == null || bookAnswerMdlList.Data.Length == 0)
                return true;

            TopicResourceDataAccess mTopicResourceDA = new TopicResourceDataAccess();
            for (int i = 0; i < bookAnswerMdlList.Data.Length; ++i)
            {
                BookAnswerModel bookAnswerMdl = bookAnswerMdlList.Data[i];
                // Entries without an AnswerId use their MID as the key, and that key is written
                // back into the entry.
                if (bookAnswerMdl.AnswerId == null)
                    bookAnswerMdl.AnswerId = bookAnswerMdl.MID;

                // For an answer that already exists, only UpdateExtendInfo is called with its book
                // id and "all"; its data.json is not read again.
                if (mTopicResourceDA.Exist(bookAnswerMdl.AnswerId))
                    mTopicResourceDA.UpdateExtendInfo(bookAnswerMdl.AnswerId, bookAnswerMdl.BookId, "all");
                else
                {
                    LantevanPointReadResourcesInfoModel mdl = new LantevanPointReadResourcesInfoModel();
                    mdl.AnswerId = bookAnswerMdl.AnswerId;
                    mdl.BookID = bookAnswerMdl.BookId;
                    mdl.UnitId = "All";
                    mdl.MID = bookAnswerMdl.MID;
                    // A new answer is stored only when its key is a single folder name and that
                    // folder under the answer data root holds data.json; otherwise the entry is
                    // skipped and is not treated as a failure.
                    if (!IsPathSegment(bookAnswerMdl.AnswerId))
                        continue;
                    var str = mPackOper.Controls_answerdataJsonStr + "/" + bookAnswerMdl.AnswerId + "/data.json";
                    if (!File.Exists(str))
                        continue;
                    Data.LantevanPointReadAnswersInfoModelList answerMdl
                        = mPackOper.GetLantevanPointReadInfoByJsonFile<Data.LantevanPointReadAnswersInfoModelList>(mPackOper.Controls_answerdataJsonStr + "/" + bookAnswerMdl.AnswerId + "/data.json");

                    mdl.PointReadData = answerMdl;
                    // A failed insert stops the remaining answers and fails the whole import.
                    if (!mTopicResourceDA.Add(mdl))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 导入教材目录信息数据
        /// </summary>
        /// <param name="jsonFullName">导入教材的点读包文件教材状态JSON的文件全路径</param>
        /// <returns>处理成功返回true，失败则返回false或抛出异常信息</returns>
        public bool ImportChaptersInfo(string jsonFullName)
        {
            //从JSON文件得到目录数据对象
            List<ChapterModel> lst = mPackOper.GetChaptersInfoList(jsonFullName);

            // An empty chapter list counts as success.
            if (lst.Count == 0)
                return true;

            for (int i = 0; i < lst.Count; ++i)
            {
                if (mbIsCancel == true)
                    return false;

                ThreadHelper.CheckPauseAndStop(UpdateWin.ThreadProcUpdateInfo);

                ChapterModel chaptermodel = lst[i];

                // Chapters are matched by ChapterId together with TextbookId; a match is updated
                // with Adjust, whose result is not checked, while a failed Add ends the import.
                if (mChapterDAOper.IsExistCapterByChapterId(chaptermodel.ChapterId, chaptermodel.TextbookId))
                {
                    mChapterDAOper.Adjust(chaptermodel);
                }
                else
                {
                    if (!mChapterDAOper.Add(chaptermodel))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 到入教材状态信息数据
        /// </summary>
        /// <param name="jsonFullName">导入教材的点读包文件教材状态JSON的文件全路径</param>
        /// <returns>处理成功返回true，失败则返回false或抛出异常信息</returns>
        public bool ImportChaptersDownloadInfo(string jsonFullName)
        {
            BookStateModel mdl = mPackOper.GetBookStateInfo(jsonFullName);
            if (mdl == null)
            {
                throw new Exception("导入教材文件失败，文件数据不符合要求！");
            }

            if (mdl.Units == null || mdl.Units.Count == 0)
                return true;
            TransferChaptersFilesInfoModelList infoMdlList = new TransferChaptersFilesInfoModelList();
            // The array has one slot per unit, in the same order as mdl.Units; a slot stays null
            // when the unit id is not a single folder name or the unit folder has no data.json.
            // For example, three units with only the second file present give [null, model, null].
            infoMdlList.Data = new TransferChaptersFilesInfoModel[mdl.Units.Count];
            for (int i = 0; i < mdl.Units.Count; ++i)
            {
                string str = mPackOper.BookrDirList + "/" + mdl.Units[i].UnitId + "/data.json";
                if (IsPathSegment(mdl.Units[i].UnitId) && File.Exists(str))
                {
                    TransferChaptersFilesInfoModel infoMdl = mPackOper.GetLantevanPointReadInfoByJsonFile<TransferChaptersFilesInfoModel>(str);
                    infoMdlList.Data[i] = infoMdl;
                }
            }

            int n = infoMdlList.Data.Length;
            for (int i = 0; i < n; ++i)
            {
                if (mbIsCancel == true)
                    return false;

                ThreadHelper.CheckPauseAndStop(UpdateWin.ThreadProcUpdateInfo);

                TransferChaptersFilesInfoModel mdl1 = infoMdlList.Data[i];
                // Null slots are skipped, so units without a download-state file add nothing.
                if (mdl1 == null)
                    continue;
                // Download-state rows are keyed by ChapterId alone: an existing row is updated,
                // otherwise a row is added, and a failure of either returns false.
                if (mTransChapterDAOper.Exist(mdl1.ChapterId))
                {
                    if (!mTransChapterDAOper.Update(mdl1))
                        return false;
                }
                else
                {
                    if (!mTransChapterDAOper.Add(mdl1))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True for null, or for a name that contains no character listed by
        /// Path.GetInvalidFileNameChars and is not "." or "..". A name that passes can only be a
        /// single folder name, never a parent or nested path.
        /// </summary>
        private static bool IsPathSegment(string name)
        {
            return name == null
                || (name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..");
        }

        /// <summary>
        /// 导入资源信息数据
        /// </summary>
        /// <param name="jsonFullName">导入教材的点读包文件教材状态JSON的文件全路径</param>
        /// <returns>处理成功返回true，失败则返回false或抛出异常信息</returns>
        public bool ImportResourcesInfo(string jsonFullName)
        {
            //得到资源数据对象
            BookStateModel mdl = mPackOper.GetBookStateInfo(jsonFullName);
            if (mdl == null)
            {
                throw new Exception("导入教材文件失败，文件数据不符合要求！");
            }

            if (mdl.Units == null || mdl.Units.Count == 0)
                return true;

            // The first pass only flattens every unit's resource states into one list without
            // touching the database, so cancel takes effect only in the second pass.
            List<ResourceInfoModel> resInfoList = new List<ResourceInfoModel>();
            for (int i = 0; i < mdl.Units.Count; ++i)
            {
                UnitStateModel unitMdl = (UnitStateModel)(mdl.Units[i]);
                // Units with no resource entries add nothing.
                if (unitMdl.Data == null || unitMdl.Data.Length == 0)
                    continue;

                int n = unitMdl.Data.Length;
                for (int j = 0; j < n; ++j)
                {
                    ResourceStateModel resMdl = (ResourceStateModel)(unitMdl.Data[j]);
                    ResourceInfoModel resInfoMdl = new ResourceInfoModel();
                    resInfoMdl.ResId = resMdl.ResId;
                    resInfoMdl.TextbookId = unitMdl.BookId;
                    // ChapterId is the owning unit's UnitId, while UnitId comes from the
                    // resource's own UnitId; the textbook id also comes from the unit, not from
                    // the resource.
                    resInfoMdl.ChapterId = unitMdl.UnitId;
                    resInfoMdl.UnitId = resMdl.UnitId;
                    resInfoMdl.PageNum = resMdl.PageNum;
                    resInfoMdl.PicMd5 = resMdl.PicMd5;
                    resInfoMdl.IsPeriodic = resMdl.IsPeriodic;
                    resInfoMdl.PicUrl = resMdl.PicUrl;
                    resInfoMdl.Name = resMdl.MyName;
                    resInfoMdl.JsonMd5 = resMdl.JsonMd5;
                    resInfoMdl.JsonUrl = resMdl.JsonUrl;
                    // Imported rows start with no local JSON path and no bookmark links.
                    resInfoMdl.JsonLocalUrl = null;
                    resInfoMdl.MarkBookId = null;
                    resInfoMdl.MarkUnitId = null;
                    resInfoMdl.Author = resMdl.Author;
                    resInfoMdl.TypeFloor = resMdl.TypeFloor;
                    resInfoMdl.TypeThead = resMdl.TypeThead;

                    resInfoList.Add(resInfoMdl);
                }
            }

            int m = resInfoList.Count;
            for (int i = 0; i < m; ++i)
            {
                if (mbIsCancel == true)
                    return false;

                ThreadHelper.CheckPauseAndStop(UpdateWin.ThreadProcUpdateInfo);

                ResourceInfoModel resInfoMdl = resInfoList[i];
                // Resources are upserted by ResId alone: existing rows are overwritten with the
                // pack values, and a failed Update or Add stops at that resource.
                if (mResDAOper.IsExistReourcesByResId(resInfoMdl.ResId))
                {
                    if (!mResDAOper.Update(resInfoMdl))
                        return false;
                }
                else
                {
                    if (!mResDAOper.Add(resInfoMdl))
                        return false;
                }
            }

            return true;
        }
    }
}
