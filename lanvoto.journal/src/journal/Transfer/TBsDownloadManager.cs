/*
 * Keeps a local download queue for textbooks in step with the server and the disk.
 * SaveTextbookInfo and SaveChaptersInfo fetch chapter data from the server and store it,
 * InsertTansferTextBookInfo writes the textbook transfer row, and the DownloadTextBookFiles
 * overloads turn that row and a chapter tree into per-file transfer rows for the cover, the book
 * and the chapter SDF files. Several readers apply one query to the queue: download rows with
 * state at least 4 and not 5, sorted by state then id. Suspend, resume, remove and delete act on
 * both the download queue object and the transfer-chapter rows, and resume and remove lock the
 * same shared object. All DAO and helper fields are typed as object and cast at each use, and most
 * methods leave the last DAO result in the shared mResultOfAccessDB field.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SELMELIO.Models;
using lanvoto.journal.MyTextbook;
using SELMELIO.Utilities.Helper;
using lanvoto.models;
using lanvoto.journal.DAO;
using lanvoto.journal.DAO.ODBC;
using SELMELIO.Utilities;
using SELMELIO.Threading;
using SELMELIO.Logs;

namespace lanvoto.journal.Transfer
{
    /// <summary>
    /// 电子教材下载处理
    /// </summary>
    internal partial class TBsDownloadManager
    {
        /// <summary>
        /// 操作日志日志打印使用，当前类的名称空间
        /// </summary>
        private static readonly object mClassPath = Singleton.Get<LogHelper>().GetClassPath(MethodBase.GetCurrentMethod().ReflectedType.FullName);
        /// <summary>
        /// 电子教材UIItem管理对象
        /// </summary>
        private object mTBInfoMgr = null;
        /// <summary>
        /// 传输电子教材的操作对象
        /// </summary>
        private object mTransTBsRecords = null;
        /// <summary>
        /// 传输电子教材记录的DAO
        /// </summary>
        private object mTransTBDAOper = null;
        /// <summary>
        /// 传输章节记录的DAO
        /// </summary>
        private object mTransChaptersDAOper = null;
        /// <summary>
        /// 电子教材的DAO
        /// </summary>
        private object mTbDAOper = null;
        /// <summary>
        /// 章节的DAO
        /// </summary>
        private object mChaptersDAOper = null;
        /// <summary>
        /// 资源的DAO
        /// </summary>
        private object mResDAOper = null;
        /// <summary>
        /// 用户资源的DAO
        /// </summary>
        private object mUserResDAOper = null;
        /// <summary>
        /// 打开电子教材历史的DAO
        /// </summary>
        private object mOpenBookHistoryOper = null;
        /// <summary>
        /// 电子教材书签记录的DAO
        /// </summary>
        private object mBookmarkDA = null;
        /// <summary>
        /// 电子教材文件操作对象（含XML,JS等）
        /// </summary>
        private object mTbFileOper = null;
        /// <summary>
        /// JsonHelper对象
        /// </summary>
        private object mjsonHelper = null;

        /// <summary>
        /// 电子教材下载,回调事件(下载完成时刷新界面)
        /// </summary>
        internal RefreshThumb RefreshThumbCallBack { get; set; }

        /// <summary>
        /// 电子教材下载,回调事件(添加教材到我的教材列表)
        /// i-classpad 版本使用,点击"下载"按钮时将教材信息添加到教材列表中
        /// </summary>
        internal lanvoto.journal.AddMyTextBook AddMyTextBookCallBack { get; set; }

        /// <summary>
        /// 电子教材下载,回调事件(从教材列表(在线)中删除电子教材)
        /// i-classpad 版本使用,教材下载完成后从教材列表中删除该教材
        /// </summary>
        internal lanvoto.journal.RemoveTBFromMyTextBook RemoveTBFromMyTextBookCallBack { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TBsDownloadManager()
        {
            // The info manager and the transfer-record holder come from Singleton.Get, so their
            // state is shared with every other user of those singletons. That includes
            // mDownloadingLock, which ResumeDownloadTextBook and RemoveDownloadBook both lock. The
            // DAOs below are new instances owned by this manager.
            this.mTBInfoMgr = Singleton.Get<TBsInfoManager>();
            this.mTransTBsRecords = Singleton.Get<TransTBsRecords>();

            // Each field is stored as object and cast back to the exact type created here at every
            // call site. Assigning a different type to any of these fields makes those casts throw
            // InvalidCastException at run time.
            this.mTransTBDAOper = new TransTBRecordDao();
            this.mTransChaptersDAOper = new TransChaptersRecordsDao();
            this.mTbDAOper = new TextBooksDao();
            this.mChaptersDAOper = new ChapterDao();
            this.mResDAOper = new ResourcesDao();
            this.mUserResDAOper = new UserResourcesDao();
            this.mOpenBookHistoryOper = new OpenTBHistoryDao();
            this.mBookmarkDA = new BookmarkDao();
            // The file helper reads the stored chapter tree, writes chapter states and deletes
            // resource files. The null checks in GetContentChaptersTree, SetChapterState and
            // DeleteDownloadedTextBook guard against this factory result being null.
            this.mTbFileOper = TBFileProcessFactory.Get<TBFilesOper>();

            // The serializer turns the server's JSON replies into chapter models in
            // SaveTextbookInfo and SaveChaptersInfo.
            this.mjsonHelper = new JSonSerializer();
        }

        #region "保存电子教材信息"

        /// <summary>
        /// 保存电子教材到本地数据库中
        /// </summary>
        /// <param name="tbId">电子教材ID</param>
        /// <returns>Tuple(成功否,传输对象,错误码,错误消息)</returns>
        internal Tuple<bool, TransferJournalModel, string, string> SaveTextbookInfo(string tbId)
        {
            //获取当前资源版本
            string strCurResVersion = ((TextBooksDao)this.mTbDAOper).GetResVersionByTbId(tbId);

            //在线时获取的服务器端最新的章节(只到资源ID的层次)
            ReaderSvrProcess mReaderSvrProcess = Singleton.Get<ReaderSvrProcess>();

            // The same JSON string is both inserted into the local chapters table and deserialized
            // below, so the stored rows and the in-memory chapter list come from one server reply.
            string strContentTable = mReaderSvrProcess.GetServerTextbookChapter2(tbId);
            //添加到本地SQlite数据库中
            GlobalResult gbResult = ((ChapterDao)this.mChaptersDAOper).AddChapterMdls(strContentTable, false);
            // Any nonzero code from the chapter insert ends the save with TSS_SQL_ERROR before a
            // transfer row is written.
            if (0 != gbResult.Code)
            {
                string msg = string.Format("保存服务器返回的章节信息到本地数据库的chapters,errcode:{0}", gbResult.Code);
                return Tuple.Create(false, (TransferJournalModel)null, lanvoto.journal.DAO.ODBC.ErrCode.TSS_SQL_ERROR, msg);
            }

            //开始保存电子教材信息
            SELMELIO.Models.ChaptersModelList serverChapterList = new SELMELIO.Models.ChaptersModelList();
            ((JSonSerializer)this.mjsonHelper).DeserializeObject(strContentTable, ref serverChapterList);
            // Only the first entry of the reply is used; its TbId, UserId, ChptrIds, ChapterTitle
            // and BookChptr drive every later step. The reply must hold at least one chapter,
            // because nothing checks the count before this index.
            SELMELIO.Models.ChaptersModel chaptMdl = (SELMELIO.Models.ChaptersModel)serverChapterList[0];

            //准备下载电子教材
            int nState = 0;
            // Type 1 is the download direction written to the transfer row, and state 0 is the
            // initial state for a newly queued textbook.
            int nType = 1;
            TransferJournalModel textbookInfo;
            // Looks up the stored textbook root by the id from the server reply.
            // TSS_FILE_BOOK_EMPTY is the case where the book is not stored yet, and is handled
            // below; every other nonzero code ends the save with TSS_SQL_ERROR.
            gbResult = ((ChapterDao)this.mChaptersDAOper).GetBookChapters(chaptMdl.TbId, out textbookInfo);
            if (0 != gbResult.Code)
            {
                if (gbResult.Code != ErrCode.TSS_FILE_BOOK_EMPTY)
                {
                    string msg = string.Format("获取本地数据库chapters的电子教材根节点信息出错！errcode:{0}", gbResult.Code);
                    return Tuple.Create(false, (TransferJournalModel)null, lanvoto.journal.DAO.ODBC.ErrCode.TSS_SQL_ERROR, msg);
                }
            }

            // dataChanged marks the path where a textbook already exists locally and is being
            // replaced by a newer resource version.
            bool dataChanged = false;
            if (textbookInfo != null)
            {
                // A stored textbook whose TBResVer equals the current resource version, or whose
                // content type is CONTENT_FREE, is reported with false and BS_TB_EXIST. Nothing is
                // queued in that case.
                if (textbookInfo.TBResVer == strCurResVersion || GlobalConst.CONTENT_FREE == textbookInfo.ContentType)
                {
                    return Tuple.Create(false, (TransferJournalModel)null, MsgCode.BS_TB_EXIST, string.Empty);
                }

                dataChanged = true;
                //更新章节中更新过的内容
                mResultOfAccessDB = ((ChapterDao)this.mChaptersDAOper).UpdateReadFlgAndCphtTitle(chaptMdl.TbId, chaptMdl.ChptrIds, chaptMdl.ChapterTitle);
                // If resetting read flags and chapter titles fails, the save ends with
                // TSS_SQL_ERROR and returns the DAO's code and description in the message.
                if (0 != mResultOfAccessDB.Code)
                {
                    string msgstr = string.Format("待更新电子教材，将其章节中对应的已读状态为未读,errcode:{0},errStr:{1}", mResultOfAccessDB.Code, mResultOfAccessDB.Desc);
                    return Tuple.Create(false, (TransferJournalModel)null, lanvoto.journal.DAO.ODBC.ErrCode.TSS_SQL_ERROR, msgstr);
                }
            }

            // A textbook with no stored info has nothing to copy into a transfer row, so the save
            // ends with TSS_SQL_ERROR.
            if (textbookInfo == null)
            {
                return Tuple.Create(false, (TransferJournalModel)null, lanvoto.journal.DAO.ODBC.ErrCode.TSS_SQL_ERROR, "本地没有电子教材信息");
            }
            // Returns the model that carries the computed local cover and book paths, which
            // DownloadTextBookFiles reads later.
            textbookInfo = this.InsertTansferTextBookInfo(chaptMdl.UserId, chaptMdl.TbId, nState, nType, textbookInfo);
            if (dataChanged)
            {
                //开始更新在线和本地数据库中的章节阅读阅读状态
                string strChptr = string.Format("{{\"bkcptr\":{0}}}", chaptMdl.BookChptr);
                // For an updated textbook, the open-book history for its chapter is deleted so
                // reading restarts. The key is a JSON object built from BookChptr; for example,
                // BookChptr "12" gives {"bkcptr":"12"} and an unquoted 12 gives {"bkcptr":12}. A
                // failed delete is only logged, and the save still reports success.
                bool bFlage = Singleton.Get<lanvoto.journal.operation.GetBookHistoryTasker>().DeleteOpenBookHistory(chaptMdl.UserId, new string[] { strChptr });
                if (!bFlage)
                {
                    logger.Instance().Info("删除本地阅读状态失败");
                }
            }
            // Success returns true, the transfer model and MsgCode.SUCCESSED with an empty
            // message.
            return Tuple.Create(true, textbookInfo, MsgCode.SUCCESSED, string.Empty);
        }

        /// <summary>
        /// 保存电子教材下载时的所有章节信息
        /// <note>Update:电子教材部分既是新下载电子教材也有可能是继续 上次没有传输完的电子教材.需要根据标识来区分</note>
        /// </summary>
        /// <param name="tbId">教材ID</param>
        internal bool SaveChaptersInfo(string tbId)
        {
            bool bRetFlg = false;
            string strServerChapters = string.Empty;
            ReaderSvrProcess mReaderSvrProcess = Singleton.Get<ReaderSvrProcess>();

            // Fetches the chapter list at the resource level for the textbook as a JSON string.
            strServerChapters = mReaderSvrProcess.GetServerTextbookChapterInfoUnderres(tbId);

            ResultOfGetChaptersInfo rtGetChaptersInfo = null;
            ((JSonSerializer)this.mjsonHelper).DeserializeObject(strServerChapters, out rtGetChaptersInfo);
            // Continues only when the result code is 200 and at least one chapter came back;
            // otherwise false is returned and nothing is written.
            if (rtGetChaptersInfo.Result.Code != 200 || 0 >= rtGetChaptersInfo.ResData.Count)
            {
                return false;
            }

            List<ChaptersModel> lstChapters = rtGetChaptersInfo.ResData;
            foreach (ChaptersModel item in lstChapters)
            {
                // Each BookChptr is trimmed and wrapped in double quotes before storage, so " 3.1
                // " becomes "3.1". This matches the quoted form that SaveTextbookInfo embeds into
                // its history key.
                item.BookChptr = "\"" + item.BookChptr.Trim() + "\"";
            }

            // Chapters are stored under the currently logged-on user, not under a user id taken
            // from the server reply.
            string strCurUser = Singleton.Get<GlobalParamMgr>().LogonUser.UserId;
            GlobalResult gbResult = ((ChapterDao)this.mChaptersDAOper).InsertChapterInfo(strCurUser, lstChapters);
            // The result is true only when InsertChapterInfo returns code 0.
            if (0 == gbResult.Code)
            {
                bRetFlg = true;
            }

            return bRetFlg;
        }

        /// <summary>
        /// 将电子教材信息添加到传输队列
        /// </summary>
        /// <param name="userId">学生用户ID</param>
        /// <param name="tbId">电子教材ID</param>
        /// <param name="type">下载/上传类型 下载为1  上传为0</param>
        /// <param name="state">当前状态</param>
        /// <param name="textbookInfo">电子教材信息</param>
        internal TransferJournalModel InsertTansferTextBookInfo(string userId, string tbId, int state, int type, TransferJournalModel textbookInfo)
        {
            // Builds a new transfer model instead of changing textbookInfo. Descriptive fields are
            // copied from textbookInfo, and Downloaded is reset to 0 so progress starts from zero.
            TransferJournalModel transInfo = new TransferJournalModel();
            try
            {
                transInfo.UserJn = userId;
                transInfo.ResId = textbookInfo.ResId;
                transInfo.TbId = tbId;
                transInfo.Downloaded = 0;
                transInfo.TransType = type;
                transInfo.State = state;

                transInfo.Img = textbookInfo.Img;
                transInfo.TBVerMaj = textbookInfo.TBVerMaj;
                transInfo.TBVerMin = textbookInfo.TBVerMin;
                transInfo.Name = textbookInfo.Name;
                transInfo.Author = textbookInfo.Author;
                transInfo.IsbnCode = textbookInfo.IsbnCode;
                transInfo.PubComp = textbookInfo.PubComp;
                transInfo.PubDate = textbookInfo.PubDate;
                transInfo.Isbn = textbookInfo.Isbn;
                transInfo.UpdateTime = textbookInfo.UpdateTime;
                transInfo.Pinyin = textbookInfo.Pinyin;
                transInfo.ResName = textbookInfo.ResName;

                // ResSize goes through Convert.ToInt32, so a value that cannot be converted
                // throws. The catch below then handles it, and AddRecord is not reached.
                // DownloadTextBookFiles may later add file counts to this total.
                transInfo.SizeTotal = Convert.ToInt32(textbookInfo.ResSize);
                transInfo.TBResVer = textbookInfo.TBResVer;

                // Local paths are joined by plain string concatenation as root + tbId + "\thumb\"
                // or "\book\" + file name, so ResTBThumPath and ResPath must end with a separator.
                // The book name is the encrypted ResId plus FILE_CONTENT_SDF_PLUS, and the cover
                // name comes from WebPicPathToSave(Img).
                string strLocalThum = Singleton.Get<GlobalParamMgr>().ResTBThumPath + tbId + "\\thumb\\" + WebPicPathToSave(textbookInfo.Img);
                string strLocalBook = Singleton.Get<GlobalParamMgr>().ResPath + tbId + "\\book\\" + Singleton.Get<AESLocal>().EncryptNAME(textbookInfo.ResId) + GlobalConst.FILE_CONTENT_SDF_PLUS;

                transInfo.TBImgLocalPath = strLocalThum;
                transInfo.TBImgUrl = textbookInfo.ImageUrl;

                transInfo.TBBookLocalPath = strLocalBook;
                transInfo.TBBookUrl = textbookInfo.BookUrl;

                // A null ResState defaults to FULL. DownloadTextBookFiles compares chapter states
                // with that same value when it chooses which file each chapter downloads.
                if (textbookInfo.ResState != null)
                {
                    transInfo.ResState = textbookInfo.ResState;
                }
                else
                {
                    transInfo.ResState = TBResourceState.FULL;
                }
                // The insert result is kept only in mResultOfAccessDB. The model is returned
                // whether or not the insert succeeded.
                this.mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).AddRecord(transInfo);
            }
            catch (Exception e)
            {
                // Exceptions are logged at Error and Debug and then swallowed. The partly filled
                // model is still returned.
                logger.Instance().Error(e.ToString());
                logger.Instance().Debug(e.ToString());
            }

            return transInfo;
        }

        /// <summary>
        /// 取的某个教材需要下载的章节结点
        /// </summary>
        /// <param name="tbId">电子教材ID</param>
        /// <returns>需下载的章节节点树</returns>
        internal ChaptersModelList GetContentChaptersTree(string tbId)
        {
            // Starts from an empty list, so a missing file helper yields an empty tree instead of
            // null.
            ChaptersModelList chaptList = new ChaptersModelList();
            //从本地文件加载-该教材的章节树结点表存储表中
            if (this.mTbFileOper != null)
            {
                chaptList = ((TBFilesOper)this.mTbFileOper).ReadTreeMainJsonResult(tbId);
            }
            else
            {
                logger.Instance().Error("电子教材文件操作对象为Null!");
                logger.Instance().Debug("电子教材文件操作对象为Null!");
            }

            return chaptList;
        }

        /// <summary>
        /// 将需要下载的资源插入到传输的章节记录中
        /// </summary>
        /// <param name="tbId">教材ID</param>
        /// <param name="nType">1为下载  0为上传</param>
        /// <param name="treeChapters">章节树结点</param>
        ///<param name="transTB">下载教材信息</param>
        ///<param name="isDownloadRes"> 是否要下载资源</param>
        ///<param name="nStateFlg">是否启动下载的指示符</param>
        internal void DownloadTextBookFiles(string tbId, int nType, IEnumerable<ChaptersModel> treeChapters, ref TransferJournalModel transTB, bool isDownloadRes = true, int nStateFlg = 0)
        {
            try
            {
                //书和封面的下载任务在每个教材添加下载的最终结尾加入队列
                TransferChapterModel bookInfo = new TransferChapterModel();
                TransferChapterModel thumbInfo = new TransferChapterModel();

                // bookInfo and thumbInfo describe the whole-book file and the cover, and they take
                // their state from the textbook row. They are queued only when isDownloadRes is
                // true.
                bookInfo.UserJn = Singleton.Get<GlobalParamMgr>().LogonUser.UserId;
                bookInfo.ResId = transTB.ResId;
                bookInfo.TbId = tbId;
                bookInfo.ResUrl = transTB.TBBookUrl;
                bookInfo.ResType = "undefined";
                bookInfo.TransType = nType;
                bookInfo.State = transTB.State;

                bookInfo.Img = string.Empty;
                bookInfo.Downloaded = 0;
                bookInfo.LocalPath = transTB.TBBookLocalPath;
                // ResName is the last segment after '/', so "a/b/book.sdf" gives "book.sdf". A
                // null TBBookUrl or TBImgUrl throws here, and the whole method then ends in the
                // catch with nothing queued.
                bookInfo.ResName = transTB.TBBookUrl.Split('/').Last();

                thumbInfo.UserJn = Singleton.Get<GlobalParamMgr>().LogonUser.UserId;
                thumbInfo.ResId = transTB.ResId;
                thumbInfo.TbId = tbId;
                thumbInfo.ResUrl = transTB.TBImgUrl;
                thumbInfo.ResType = "undefined";
                thumbInfo.TransType = nType;  //下载认为是1
                thumbInfo.State = transTB.State;

                // Img holds the full local cover path, built the same way as TBImgLocalPath in
                // InsertTansferTextBookInfo.
                thumbInfo.Img = Singleton.Get<GlobalParamMgr>().ResTBThumPath + tbId + "\\thumb\\" + WebPicPathToSave(transTB.Img);
                thumbInfo.Downloaded = 0;
                thumbInfo.LocalPath = transTB.TBImgLocalPath;
                thumbInfo.ResName = transTB.TBImgUrl.Split('/').Last();

                //SDK 下载全部资源的Sdf文件，其他应用程序工具从服务器上下载书签的Sdf
                string serverBookPath = transTB.TBBookUrl;
                // The server folder is everything before the last FILE_CONTENT_SDF_SPLIT marker in
                // the book URL. If the marker is absent, LastIndexOf returns -1 and Substring
                // throws, so the book URL must contain it.
                int nIsAS = serverBookPath.LastIndexOf(GlobalConst.FILE_CONTENT_SDF_SPLIT);
                string nAsPath = serverBookPath.Substring(0, nIsAS);
                List<TransferChapterModel> lstPrepreData = new List<TransferChapterModel>();
                List<TransferChapterModel> lstPreData = new List<TransferChapterModel>();
                // The root node, whose ChptrId equals tbId, is skipped. Every other node produces
                // one transfer item.
                foreach (ChaptersModel item in treeChapters)
                {
                    //根节点数据不作转出
                    if (item.ChptrId.Equals(tbId))
                    {
                        continue;
                    }

                    TransferChapterModel transferChapter = new TransferChapterModel();
                    transferChapter.UserJn = Singleton.Get<GlobalParamMgr>().LogonUser.UserId;

                    // A FULL chapter downloads nAsPath + ChptrAs + FILE_CONTENT_SDF_PLUS from the
                    // book's server folder. Any other state downloads the chapter's own
                    // SdfResourceId. The chosen string is used as both ResId and ResUrl.
                    if (item.ChptrState.Equals(TBResourceState.FULL))
                    {
                        transferChapter.ResId = nAsPath + item.ChptrAs + GlobalConst.FILE_CONTENT_SDF_PLUS;
                    }
                    else
                    {
                        //书签的SDF文件下载
                        transferChapter.ResId = item.SdfResourceId;
                    }

                    transferChapter.TbId = tbId;
                    transferChapter.ResUrl = transferChapter.ResId;
                    transferChapter.ResType = "undefined";
                    transferChapter.TransType = nType;
                    transferChapter.State = transTB.State;

                    transferChapter.Img = string.Empty;
                    transferChapter.Downloaded = 0;
                    // The local file goes under ResPath + tbId + "\book\" with ResId and
                    // FILE_CONTENT_SDF_PLUS appended.
                    transferChapter.LocalPath = Singleton.Get<GlobalParamMgr>().ResPath + tbId + "\\book\\" + transferChapter.ResId + GlobalConst.FILE_CONTENT_SDF_PLUS;
                    transferChapter.ResName = item.ChptrTitle;

                    int nsdfflg = transferChapter.LocalPath.LastIndexOf(".");
                    string str1 = transferChapter.LocalPath.Substring(0, nsdfflg);
                    transferChapter.LocalSdfPath = str1 + ".sdf";

                    // Only files that IsFileNeedsDownload reports as needed go into lstPreData.
                    // Chapters already on disk are therefore neither queued again nor counted in
                    // SizeTotal.
                    if (Singleton.Get<acs.sdk.FilePackage>().IsFileNeedsDownload(transferChapter.LocalPath, false))
                    {
                        lstPreData.Add(transferChapter);
                    }

                    if (ResourceType.SDFRES == transferChapter.ResType)
                    {
                        lstPrepreData.Add(transferChapter);
                    }
                }

                // Bit value 2 of nStateFlg turns on recounting. The cover and the book each add 1
                // unless their state is STATE_DOWNLOAD_FINISHED, and each needed chapter adds 1.
                // For example, an unfinished cover and book plus 5 needed chapters raise SizeTotal
                // by 7.
                if (0 != (nStateFlg & 2))
                {
                    transTB.SizeTotal += thumbInfo.State != (int)TransferState.STATE_DOWNLOAD_FINISHED ? 1 : 0;
                    transTB.SizeTotal += bookInfo.State != (int)TransferState.STATE_DOWNLOAD_FINISHED ? 1 : 0;
                    transTB.SizeTotal += lstPreData.Count();
                }

                // The textbook row is saved before any file rows are inserted, and this happens
                // even when bit 2 is off and the total is unchanged.
                this.mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).UpdateTransferTb(transTB);

                //下载电子教材的资源文件
                if (isDownloadRes)
                {
                    // The cover and then the book are appended to lstPrepreData and inserted as
                    // one batch before the regular chapter list.
                    lstPrepreData.Add(thumbInfo);
                    lstPrepreData.Add(bookInfo);

                    this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).InsertChapterDatas(lstPrepreData);
                }

                // Chapter items that need downloading are always inserted, even when isDownloadRes
                // is false and no cover or book item is queued.
                this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).InsertChapterDatas(lstPreData);
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, and rows inserted before the exception
                // stay in place.
                logger.Instance().Error(e.ToString());
                logger.Instance().Debug(e.ToString());
            }
        }

        /// <summary>
        /// 下载时将封面及书签SDF插入数据库
        /// </summary>
        /// <param name="transTb">传输对象实体</param>
        /// <param name="serverBookPath">教材书签URL</param>
        /// <param name="serverThumPath">教材URL</param>
        /// <param name="nStateFlg">是否启动下载的指示符</param>
        internal void DownloadTextBookFiles(TransferJournalModel transTb, string serverBookPath, string serverThumPath, int nStateFlg = 0)
        {
            // Does work only when bit value 1 of nStateFlg is set; otherwise the call returns with
            // no effect. This overload queues only the cover and the book, takes their URLs from
            // the caller and fixes TransType at 1.
            if (0 != (nStateFlg & 1))
            {
                //书和封面的下载任务在每个教材添加下载的最终结尾加入队列
                TransferChapterModel bookInfo = new TransferChapterModel();
                TransferChapterModel thumbInfo = new TransferChapterModel();

                bookInfo.UserJn = Singleton.Get<GlobalParamMgr>().LogonUser.UserId;
                bookInfo.ResId = transTb.ResId;
                // TbId and the cover folder both take transTb.ResId, so this overload files the
                // cover and the book under the resource id.
                bookInfo.TbId = transTb.ResId;
                bookInfo.ResUrl = serverBookPath;
                bookInfo.ResType = "undefined";
                bookInfo.TransType = 1;
                bookInfo.State = transTb.State;

                bookInfo.Img = string.Empty;
                bookInfo.Downloaded = 0;
                bookInfo.LocalPath = transTb.TBBookLocalPath;
                bookInfo.ResName = serverBookPath.Split('/').Last();

                thumbInfo.UserJn = Singleton.Get<GlobalParamMgr>().LogonUser.UserId;
                thumbInfo.ResId = transTb.ResId;
                thumbInfo.TbId = transTb.ResId;
                thumbInfo.ResUrl = serverThumPath;
                thumbInfo.ResType = "undefined";
                thumbInfo.TransType = 1;  //下载认为是1
                thumbInfo.State = transTb.State;

                thumbInfo.Img = Singleton.Get<GlobalParamMgr>().ResTBThumPath + transTb.ResId + "\\thumb\\" + WebPicPathToSave(transTb.Img);
                thumbInfo.Downloaded = 0;
                thumbInfo.LocalPath = transTb.TBImgLocalPath;
                thumbInfo.ResName = serverThumPath.Split('/').Last();

                List<TransferChapterModel> lstPrepreData = new List<TransferChapterModel>();
                lstPrepreData.Add(thumbInfo);
                lstPrepreData.Add(bookInfo);
                // The textbook row is updated before the two file rows are inserted. A failure in
                // either step is only logged, because the method has no return value.
                this.mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).UpdateTransferTb(transTb);
                if (0 != mResultOfAccessDB.Code)
                {
                    logger.Instance().Error("mTransTBDAOper:" + this.mResultOfAccessDB.Desc);
                    logger.Instance().Debug("mTransTBDAOper:" + this.mResultOfAccessDB.Desc);
                }
                //下载电子教材的资源文件
                this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).InsertChapterDatas(lstPrepreData);
                if (0 != mResultOfAccessDB.Code)
                {
                    logger.Instance().Error("mTransChaptersDAOper:" + this.mResultOfAccessDB.Desc);
                    logger.Instance().Debug("mTransChaptersDAOper:" + this.mResultOfAccessDB.Desc);
                }

                lstPrepreData = null;
            }
        }

        /// <summary>
        /// 取得下载电子教材完成后，下载中的数量
        /// </summary>
        private void SetDownloadingCount()
        {
            List<TransferJournalModel> transfers = new List<TransferJournalModel>();
            // Reads download textbook rows with state at least 4 and not 5, sorted by state and
            // then id. Only the first row is switched to STATE_DOWNLOADING_TEXTBOOK.
            this.mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).SelectBySql("transType = 1 AND state >= 4 AND state != 5 ORDER BY state ASC, id ASC", true, transfers);
            if (0 != this.mResultOfAccessDB.Code)
            {
                logger.Instance().Error("读取本地下载电子教材的数据出错了!");
                logger.Instance().Debug("读取本地下载电子教材的数据出错了!");
                return;
            }
            // An empty result changes nothing.
            if (transfers.Count > 0)
            {
                //获取第一位要下载的电子教材
                TransferJournalModel transferJn = transfers[0];

                //将电子教材设置为正在下载
                ((TransTBRecordDao)this.mTransTBDAOper).UpdateState(transferJn.TbId, TransferState.STATE_DOWNLOADING_TEXTBOOK);

                List<TransferChapterModel> chapters = new List<TransferChapterModel>();
                // Reads that textbook's chapter rows for the same user in insertion order (rowid).
                // UserJn and TbId go through EscapeSqlText because they sit inside double-quoted
                // SQL literals.
                this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).SelectBySql(string.Format("userId=\"{0}\" AND tbId=\"{1}\" AND transType = 1 ORDER BY rowid ASC", EscapeSqlText(transferJn.UserJn), EscapeSqlText(transferJn.TbId)), true, chapters);
                if (0 != this.mResultOfAccessDB.Code)
                {
                    logger.Instance().Error("读取本地下载电子教材下载章节数据出错了!");
                    logger.Instance().Debug("读取本地下载电子教材下载章节数据出错了!");
                    return;
                }
                if (chapters.Count > 0)
                {
                    // Only the first chapter row, matched by its ResId, is set to
                    // STATE_DOWNLOADING. A failure is logged and not returned.
                    this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).UpdateState(chapters[0].ResId, TransferState.STATE_DOWNLOADING);
                    if (0 != this.mResultOfAccessDB.Code)
                    {
                        logger.Instance().Error("mTransChaptersDAOper发生错误!" + this.mResultOfAccessDB.Desc);
                        logger.Instance().Debug("mTransChaptersDAOper发生错误!" + this.mResultOfAccessDB.Desc);
                    }
                }
            }
        }

        /// <summary>
        /// 判断树结点的下一级是否有选中的章节结点
        /// </summary>
        /// <param name="treeChapters">需要验证的章节树</param>
        internal bool IsExistCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            // Returns true at the first checked chapter. An empty sequence gives false, and a null
            // element met before any checked one also gives false.
            bool bRetFlg = false;

            foreach (ChaptersModel chapter in treeChapters)
            {
                if (chapter == null)
                {
                    logger.Instance().Error("章节的参数不正确！");
                    logger.Instance().Debug("章节的参数不正确！");
                    return false;
                }

                if (chapter.Checked)
                {
                    bRetFlg = true;
                    break;
                }
            }

            return bRetFlg;
        }

        /// <summary>
        /// 判断树结点的下一级是否全选了章节结点
        /// </summary>
        /// <param name="treeChapters">需要验证的章节树</param>
        internal bool IsAllCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            // Starts true for any non-null sequence, so an empty sequence counts as fully checked.
            // A null argument still reaches the foreach, and enumerating null throws
            // NullReferenceException.
            bool bRetFlg = null != treeChapters ? true : false;

            foreach (ChaptersModel chapter in treeChapters)
            {
                if (chapter == null)
                {
                    logger.Instance().Error("章节的参数不正确！");
                    logger.Instance().Debug("章节的参数不正确！");
                    return false;
                }

                // The first unchecked or null element makes the result false.
                if (!chapter.Checked)
                {
                    bRetFlg = false;
                    break;
                }
            }

            return bRetFlg;
        }

        /// <summary>
        /// 将页面中章节结点中下载完成的资源的状态写入章节树中,以便退出后下次登入还会得到最新的数据
        /// </summary>
        /// <param name="treeChapters">需要验证的章节树</param>
        /// <param name="strTBId">教材的ID</param>
        internal void SetChapterState(IEnumerable<ChaptersModel> treeChapters, string strTBId)
        {
            //不是全部的章节下载完了
            if (!this.IsAllCheckedChapters(treeChapters))
            {
                // State is written only when every chapter is checked, including the empty case.
                // With a partial selection the method returns without touching the stored tree.
                return;
            }

            if (this.mTbFileOper != null)
            {
                ((TBFilesOper)this.mTbFileOper).SetDataState(treeChapters, strTBId);
            }
            else
            {
                logger.Instance().Error("电子教材文件操作对象为Null!");
                logger.Instance().Debug("电子教材文件操作对象为Null!");
            }
        }

        /// <summary>
        /// 删除下载的电子教材
        /// </summary>
        /// <param name="transTB">电子教材传输对象</param>
        /// <param name="isOffline">true:表示下载的是离线电子教材不需要考虑版本问题</param>
        /// <returns>true:删除成功  false:删除失败</returns>
        internal bool DeleteDownloadedTextBook(TransferJournalModel transTB, bool isOffline = false)
        {
            // bRetCode starts true and is cleared by each failed cleanup step. After the two early
            // returns below, the remaining steps still run, so false means at least one step
            // failed.
            bool bRetCode = true;

            // A textbook that is open in the reader cannot be deleted unless isOffline is true.
            // The check matches SDEBook.CurrentTextBook.TextBookId against TbId.
            if (SDEBook.CurrentTextBook != null && SDEBook.CurrentTextBook.TextBookId == transTB.TbId && !isOffline)
            {
                logger.Instance().Info("正在阅读的教材无法删除的，教材[" + transTB.TbId + "]");
                return false;
            }

            //从传输队列中删除教材的所有章节
            if (!this.CancelDownloadTextBookByTBId(transTB))
            {
                // If cancelling the transfer fails, including the server-side cancel, the method
                // returns false before any file or record is deleted.
                return false;
            }

            try
            {
                //取得本地书签文件列表
                TextBookInfoBll bkBll = Singleton.Get<TextBookInfoBll>();
                // Bookmark files are listed for the user, role and textbook and deleted one by
                // one. A failed single delete is only logged at Debug and does not change the
                // result.
                List<TextBookInfo> rtBookMarkFiles = bkBll.LoadBookInfoByTbId(transTB.UserJn, transTB.UserRole, transTB.TbId);
                if (rtBookMarkFiles != null)
                {
                    //删除本地书签文件
                    foreach (TextBookInfo mdlBKInfo in rtBookMarkFiles)
                    {
                        if (bkBll.DeleteFromLocalByBKId(transTB.UserJn, transTB.UserRole, mdlBKInfo.Id, transTB.TbId))
                        {
                            logger.Instance().Debug(string.Format("取得本地书签文件列表,删除本地书签文件:{0}:TbId:{1}", mdlBKInfo.Id, transTB.TbId));
                        }
                        else
                        {
                            logger.Instance().Debug(string.Format("取得本地书签文件列表,删除本地书签文件:{0}:TbId:{1} 失败",
                                    mdlBKInfo.Id, transTB.TbId));
                        }
                    }
                }

                //删除本地书签记录表中的数据
                if (0 != ((BookmarkDao)this.mBookmarkDA).DeleteTextBookInfo(SqlCondition.USER_ID + " AND " + SqlCondition.TB_ID, transTB.UserJn, transTB.TbId).Code)
                {
                    string promptMsg = string.Format("书签In数据库挪除!{0}", this.mResultOfAccessDB.Desc);
                    promptMsg += "教材ID：" + transTB.TbId + "\r\n";
                    promptMsg += "书签ID：" + transTB.TbId + "\r\n";
                    logger.Instance().Debug(promptMsg);
                    logger.Instance().Debug(promptMsg);
                    // A failed delete of the bookmark records marks the result false, but the file
                    // and record cleanup below still runs.
                    bRetCode = false;
                }

                #region "删除用时间戳命名的电子教材文件夹"
                //删除电子教材文件目录
                if (this.mTbFileOper != null)
                {
                    // The chapter tree is read from the stored JSON and passed, together with the
                    // textbook id, to DelTBResFiles.
                    IEnumerable<ChaptersModel> lstCpt = ((TBFilesOper)this.mTbFileOper).ReadTreeMainJsonResult(transTB.TbId);
                    ((TBFilesOper)this.mTbFileOper).DelTBResFiles(transTB.TbId, lstCpt);
                }
                else
                {
                    logger.Instance().Error("电子教材文件操作对象为Null!");
                    logger.Instance().Debug("电子教材文件操作对象为Null!");
                    bRetCode = false;
                }
                #endregion

                #region "删除本地电子教材存储的JS相关文件"
                //删除章节JS文件
                mResultOfAccessDB = ((ChapterDao)this.mChaptersDAOper).SelectByTbId(transTB.TbId);

                // Only FULL chapters have a JS file, at ResTBImageForWeb + tbId + "/js/" + ChptrAs
                // + ".js". A failed chapter lookup marks the result false. A failed delete of a
                // single file is logged and skipped.
                if (mResultOfAccessDB.Code == 0
                    && null != mResultOfAccessDB.Data as ChaptersModelList)
                {
                    ChaptersModelList ctsLst = (ChaptersModelList)mResultOfAccessDB.Data;
                    foreach (ChaptersModel item in ctsLst)
                    {
                        if (lanvoto.utility.StringHelper.StringEquals(item.ChptrState,
                                TBResourceState.FULL))
                        {
                            //该情况下，需要删除文件夹中的文件
                            string strChapterJsFile = Singleton.Get<GlobalParamMgr>().ResTBImageForWeb + transTB.TbId + "/js/" + item.ChptrAs + ".js";

                            //检测也文件是否存在
                            if (System.IO.File.Exists(strChapterJsFile))
                            {
                                logger.Instance().Debug("删除教材SDK.js文件:File:" + strChapterJsFile);

                                try
                                {
                                    System.IO.File.Delete(strChapterJsFile);
                                }
                                catch (Exception exp)
                                {
                                    logger.Instance().Debug("删除章节js文件失败!TbId:" + transTB.TbId + ",chapter=" + item.ChptrId);
                                    logger.Instance().Error(exp.ToString());
                                    logger.Instance().Debug(exp.ToString());
                                }
                            }
                        }
                    }
                }
                else
                {
                    bRetCode = false;
                }

                #region "读取JS文件数据到内存,作成创建同名文件"

                //从资源文件夹读取js数据
                //策略:将本地电子教材同级目录(不是子目录)js目录下所有*.js同步磁盘到内存，然后再更名为"时间戳.Js"创建新的js文件
                //         2.根据当前登录用户的ID-->映射到指定的文件目录
                //		   3.根据当前被读取的教材ID-->映射到指定的文件目录

                //静态文件
                string strStaticJsFile = Singleton.Get<GlobalParamMgr>().ResTBImageForWeb + transTB.TbId + "\\js";
                // The static js folder is created if missing. A creation failure is only logged
                // and does not change the result.
                if (!Directory.Exists(strStaticJsFile))
                {
                    try
                    {
                        Directory.CreateDirectory(strStaticJsFile);
                    }
                    catch (Exception exp)
                    {
                        logger.Instance().Debug("创建js文件失败!TbId:" + transTB.TbId);
                        logger.Instance().Error(exp.ToString());
                        logger.Instance().Debug(exp.ToString());
                    }
                }

                //动态文件
                string strDynamicJsFile = Singleton.Get<GlobalParamMgr>().ResUserForIsolate
                                                    + Singleton.Get<AESLocal>().EncryptNAME(Encoding.UTF8.GetBytes(transTB.UserJn))
                                                    + "\\"
                                                    + Singleton.Get<AESLocal>().EncryptNAME(Encoding.UTF8.GetBytes(transTB.TbId))
                                                    + GlobalConst.FILE_CONTENT_STYLE_JS;

                // The dynamic target sits under ResUserForIsolate. Its folder is named from the
                // encrypted UTF-8 bytes of UserJn, and its file from the encrypted TbId bytes plus
                // FILE_CONTENT_STYLE_JS, so each user and textbook pair has its own file.
                if (!Directory.Exists(strStaticJsFile))
                {
                    logger.Instance().Debug("静态分析教材[" + transTB.TbId + "]的Js文件,发现不存在!");
                }
                else
                {
                    //取的教材静态目录下的js文件数组
                    DirectoryInfo di = new DirectoryInfo(strStaticJsFile);
                    FileInfo[] arrFileInfo = di.GetFiles();
                    //取js文件到内存变量
                    if (null != arrFileInfo)
                    {
                        foreach (FileInfo file in arrFileInfo)
                        {
                            //读取js文件
                            FileStream fs = File.OpenRead(file.FullName);
                            byte[] arrByte = new Byte[fs.Length];
                            string dataFile = string.Empty;
                            while (fs.Read(arrByte, 0, arrByte.Length) != 0)
                            {
                                dataFile = Encoding.UTF8.GetString(arrByte);
                            }
                            fs.Close();

                            //将内存中的js文件写入目标文件：第一个覆盖，其后接在末尾
                            FileStream fsw = new FileStream(strDynamicJsFile, file == arrFileInfo[0] ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.Read);
                            StreamWriter sw = new StreamWriter(fsw);
                            sw.WriteLine(dataFile);//从文件流STREAM中读取所有的内容    
                            sw.Flush();//清空资料中流的内容
                            sw.Close();//释放STREAM资源
                            fsw.Close();//释放文件流资源
                        }
                    }
                }
                #endregion

                #region "保存电子教材JS变动记录的文件到本地数据库"
                //保存电子教材JS变动记录到本地数据库中
                try
                {
                    // A separate ReaderSvrProcess instance returns two lists of JS change records
                    // for the user and textbook. The first list is applied with ShareFiles and the
                    // second with UnShareFiles.
                    ReaderSvrProcess mReaderSvrProcess = new ReaderSvrProcess();

                    IList<TbJsChgRecMdl> rtLstCounter;
                    IList<TbJsChgRecMdl> rtLstDeleter;
                    mReaderSvrProcess.GetAllJsChgRecordByTbId(transTB.UserJn, transTB.TbId, out rtLstCounter, out rtLstDeleter);

                    if (null != rtLstCounter && 0 < rtLstCounter.Count)
                    {
                        foreach (TbJsChgRecMdl item in rtLstCounter)
                        {
                            // The folder comes from each record's own user_jn, not from
                            // transTB.UserJn, so every record lands in the isolated folder of the
                            // user it belongs to.
                            string strPath = Singleton.Get<GlobalParamMgr>().ResUserForIsolate
                                    + Singleton.Get<AESLocal>().EncryptNAME(Encoding.UTF8.GetBytes(item.user_jn))
                                    + "\\"
                                    + Singleton.Get<AESLocal>().EncryptNAME(Encoding.UTF8.GetBytes(transTB.TbId))
                                    + GlobalConst.FILE_CONTENT_STYLE_JS;

                            logger.Instance().Info("从注册表中安装JS文件路径为:" + Path.GetDirectoryName(strPath));
                            try
                            {
                                // A failing record is logged, and the loop moves on to the next
                                // record.
                                lanvoto.utility.Utility.ShareFiles(Path.GetDirectoryName(strPath), item.chptr_res_id, item.chg_rec, item.user_jn);
                            }
                            catch (Exception exp)
                            {
                                logger.Instance().Debug("加载教材JS变化记录:" + exp.ToString());
                            }
                        }
                    }

                    if (null != rtLstDeleter && 0 < rtLstDeleter.Count)
                    {
                        foreach (TbJsChgRecMdl item in rtLstDeleter)
                        {
                            string strPath = Singleton.Get<GlobalParamMgr>().ResUserForIsolate
                                    + Singleton.Get<AESLocal>().EncryptNAME(Encoding.UTF8.GetBytes(item.user_jn))
                                    + "\\"
                                    + Singleton.Get<AESLocal>().EncryptNAME(Encoding.UTF8.GetBytes(transTB.TbId))
                                    + GlobalConst.FILE_CONTENT_STYLE_JS;

                            logger.Instance().Info("取消从注册表中安装JS文件路径为:" + Path.GetDirectoryName(strPath));
                            try
                            {
                                lanvoto.utility.Utility.UnShareFiles(Path.GetDirectoryName(strPath), item.chptr_res_id, item.chg_rec, item.user_jn);
                            }
                            catch (Exception exp)
                            {
                                logger.Instance().Debug("不加载教材JS变化记录:" + exp.ToString());
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Errors anywhere in the change-record step are only logged and do not affect
                    // the returned result.
                    logger.Instance().Debug("保存电子教材JS变动记录到本地数据库:" + exp.ToString());
                }

                #endregion
                #endregion


                #region "删除本地数据库中的数据"
                //删除传输队列中的Chapter数据
                this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).DeleteByTbID(transTB.TbId, transTB.TransType, true);
                //删除传输队列中的电子教材数据
                if (this.mResultOfAccessDB.Code == 0)
                {
                    // The database cleanup is a chain in which each step runs only when the
                    // previous stored result has code 0. The order is: transfer chapters, transfer
                    // textbook, chapters, resources, user resources and, in teach mode, the
                    // textbook row. Once one step fails, every later step is skipped and marks the
                    // result false.
                    this.mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).DeleteByTbID(transTB.TbId, transTB.TransType);
                }
                else
                {
                    bRetCode = false;
                }
                //清除电子教材的章节信息表
                if (this.mResultOfAccessDB.Code == 0)
                {
                    // Removes the textbook's chapter rows for the transfer's user.
                    this.mResultOfAccessDB = ((ChapterDao)this.mChaptersDAOper).DeleteBookChapters(transTB.TbId, transTB.UserJn);
                }
                else
                {
                    bRetCode = false;
                }
                //清除资源表中的教材记录
                if (this.mResultOfAccessDB.Code == 0)
                {
                    // Resource rows are matched by both user and textbook id through the combined
                    // SqlCondition clause.
                    this.mResultOfAccessDB = ((ResourcesDao)this.mResDAOper).DeleteResMdlByResId(SqlCondition.USER_JN + " AND " + SqlCondition.TB_ID
                                                , transTB.UserJn, transTB.TbId);
                }
                else
                {
                    bRetCode = false;
                }
                //清除用户资源表中的教材记录
                if (this.mResultOfAccessDB.Code == 0)
                {
                    UserResoures uRes = new UserResoures();
                    uRes.UserId = transTB.UserJn;
                    // Only UserId is set on the model passed to DeleteRecord. The first entry of
                    // the returned results feeds the chain.
                    this.mResultOfAccessDB = ((UserResourcesDao)this.mUserResDAOper).DeleteRecord(uRes)[0];
                }
                else
                {
                    bRetCode = false;
                }

                // The textbook row itself is removed only in MODE_TEACH logon mode; in other modes
                // it stays in the textbooks table.
                if (Singleton.Get<SELMELIO.Models.GlobalParamMgr>().LogonMode == GlobalConst.MODE_TEACH)
                {
                    if (this.mResultOfAccessDB.Code == 0)
                    {
                        this.mResultOfAccessDB = ((TextBooksDao)this.mTbDAOper).DeleteRecordById(transTB.TbId);
                    }
                    else
                    {
                        bRetCode = false;
                    }
                }
                #endregion
            }
            catch (Exception exp)
            {
                // An unexpected exception returns false. The warning logs the Desc of the last
                // stored DAO result, which may come from an earlier step.
                bRetCode = false;
                logger.Instance().Warn(this.mResultOfAccessDB.Desc);
                logger.Instance().Debug(this.mResultOfAccessDB.Desc);
                logger.Instance().Error(exp.ToString());
                logger.Instance().Debug(exp.ToString());
            }

            return bRetCode;
        }

        /// <summary>
        /// 强行删除传输中的教材的所有书签和SF文件
        /// </summary>
        /// <param name="transTB">当前处理的教材</param>
        /// <returns>成功否？</returns>
        internal bool CancelDownloadTextBookByTBId(TransferJournalModel transTB)
        {
            // A textbook already in STATE_DOWNLOADED has nothing to cancel and reports success
            // without touching the server or the queue.
            if (transTB.State == (int)TransferState.STATE_DOWNLOADED)
            {
                return true;
            }

            // When ServerStatus is 0, the server is told to drop the cancelled download first. A
            // nonzero result there returns false before the local rows are touched.
            if (0 == Singleton.Get<GlobalParamMgr>().ServerStatus)
            {
                this.mResultOfAccessDB = ((ReaderSvrProcess)this.mReaderSvrProcess).DeleteCancledDownload(transTB.TbId, transTB.ContentType);
                if (0 != this.mResultOfAccessDB.Code)
                {
                    logger.Instance().Debug(this.mResultOfAccessDB.Desc);
                    return false;
                }
            }

            //开始删除数据库中的传输队列
            ((TransChaptersRecordsDao)this.mTransChaptersDAOper).DeleteByTbID(transTB.TbId, transTB.TransType, true);

            // The local transfer-chapter rows are deleted with the third argument true. The result
            // of that delete is not checked, so the method returns true once the call is made.
            return true;
        }

        /// <summary>
        /// 强制删除所有帐户所有传输中的教材记录
        /// </summary>
        internal void AbortAllDownload(List<TransferJournalModel> books)
        {
            try
            {
                // For each textbook, its chapter rows are deleted before its textbook row, and
                // neither result is checked. An exception logs the last result and skips the
                // textbooks left in the list.
                foreach (TransferJournalModel details in books)
                {
                    logger.Instance().Debug("离线教材" + details.Name + "取消下载------");

                    this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).DeleteByTbID(details.TbId, details.TransType);
                    this.mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).DeleteByTbID(details.TbId, details.TransType);
                }
            }
            catch (Exception exp)
            {
                logger.Instance().Warn(this.mResultOfAccessDB.Desc);
                logger.Instance().Debug(this.mResultOfAccessDB.Desc);
                logger.Instance().Error(exp.ToString());
                logger.Instance().Debug(exp.ToString());
            }
        }

        /// <summary>
        /// 是否存在正在下载的记录
        /// </summary>
        internal bool IsExistTBDownloading()
        {
            List<TransferJournalModel> transfers = new List<TransferJournalModel>();
            // Uses the same queue filter as SetDownloadingCount. A read error returns true, the
            // same answer as an active download.
            this.mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).SelectBySql("transType = 1 AND state >= 4 AND state != 5 ORDER BY state ASC, id ASC", true, transfers);
            if (0 != this.mResultOfAccessDB.Code)
            {
                logger.Instance().Error("读取电子书下载队列发生错误!");
                logger.Instance().Debug("读取电子书下载队列发生错误!");
                return true;
            }
            if (transfers.Count <= 0)
            {
                return false;
            }

            // Only the first row, lowest state then lowest id, decides the answer.
            TransferJournalModel transferJn = transfers[0];

            bool blIsExist = false;

            // A paused first textbook counts only if a transfer row for its user and textbook can
            // still be selected. A null or empty selection gives false, and a query error gives
            // true.
            if (transferJn.State == (int)TransferState.STATE_PAUSED_TEXTBOOK)
            {
                string[] arg = { transferJn.UserJn, transferJn.TbId };
                mResultOfAccessDB = ((TransTBRecordDao)this.mTransTBDAOper).SelectBySql(SqlCondition.USER_JN + " AND " + SqlCondition.TB_ID, arg, true);
                //根据条件查询列表中是否还存在被暂停的教材
                if (0 != mResultOfAccessDB.Code)
                {
                    logger.Instance().Error("根据条件查询列表中是否还存在被暂停的教材发生错误!");
                    logger.Instance().Debug("根据条件查询列表中是否还存在被暂停的教材发生错误!");
                    return true;
                }

                if (null == mResultOfAccessDB.Data)
                {
                    //没有任何类型的下载记录
                    blIsExist = false;
                }
                else
                {
                    List<TransferJournalModel> lstTransData = (List<TransferJournalModel>)mResultOfAccessDB.Data;

                    if (0 >= lstTransData.Count)
                    {
                        //没有下载的记录
                        blIsExist = false;
                    }
                    else
                    {
                        //还有下载的记录
                        blIsExist = true;
                    }
                }
            }
            else
            {
                //存在传输记录
                //内容为 教材ID = -1, 说明这个帐户没有下载任何教材
                if (transferJn.TbId.Equals(SqlCondition.STR_NO_TB))
                {
                    // Any other first row counts as downloading except the placeholder whose TbId
                    // equals SqlCondition.STR_NO_TB.
                    blIsExist = false;
                }
                else
                {
                    blIsExist = true;
                }
            }


            return blIsExist;
        }

        /// <summary>
        /// 获取正在下载的记录数
        /// </summary>
        internal int GetTBDownloadingCount()
        {
            int nTBNumber = 0;

            List<TransferJournalModel> transfers = new List<TransferJournalModel>();
            // Uses the same queue filter, and a read error or an empty queue returns 0.
            GlobalResult gbResult = ((TransTBRecordDao)this.mTransTBDAOper).SelectBySql("transType = 1 AND state >= 4 AND state != 5 ORDER BY state ASC, id ASC", true, transfers);
            if (0 != gbResult.Code)
            {
                logger.Instance().Error("读取电子书下载队列发生错误!");
                logger.Instance().Debug("读取电子书下载队列发生错误!");
                return nTBNumber;
            }
            if (transfers.Count <= 0)
            {
                return nTBNumber;
            }

            // Counts leading rows in STATE_DOWNLOADING_TEXTBOOK, STATE_DOWNLOADING_PAUSE or
            // STATE_CONFIRM_DOWNLOAD and stops at the first row in any other state. For example,
            // states downloading, paused, other, downloading give 2.
            foreach (TransferJournalModel item in transfers)
            {
                if (item.State == (int)TransferState.STATE_DOWNLOADING_TEXTBOOK ||
                    item.State == (int)TransferState.STATE_DOWNLOADING_PAUSE ||
                    item.State == (int)TransferState.STATE_CONFIRM_DOWNLOAD)
                {
                    nTBNumber++; ;
                }
                else
                {
                    break;
                }
            }

            return nTBNumber;
        }

        /// <summary>
        /// 暂停下载的电子教材
        /// </summary>
        /// <param name="transTB">传输的对象</param>
        /// <param name="bSaveTransInfo">是否保存传输信息（trans_chapter表中的信息）</param>
        internal bool SuspendDownloadTextBook(TransferJournalModel transTB, bool bSaveTransInfo = true)
        {
            List<TransferChapterModel> chapters = new List<TransferChapterModel>();
            // Reads this textbook's download chapter rows in rowid order. A read error or an empty
            // result returns false, because the first row's ResId is needed for the queue call
            // below.
            this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).SelectBySql(string.Format("tbId=\"{0}\" AND transType = 1 ORDER By rowid ASC", EscapeSqlText(transTB.TbId)), true, chapters);
            if (0 != this.mResultOfAccessDB.Code)
            {
                logger.Instance().Error("读取传输章节发生错误!");
                logger.Instance().Debug("读取传输章节发生错误!");
                return false;
            }

            if (chapters.Count <= 0)
            {
                logger.Instance().Error("该电子书没有传输项!");
                logger.Instance().Debug("该电子书没有传输项!");
                return false;
            }

            bool bRetCode = true;
            // Asks the queue to suspend the item whose id is the ResId of the first chapter row.
            int iequeueOper = Singleton.Get<DownloadOper.DownloadQueueOper>().DSuspendFromQueue(chapters[0].ResId);
            if (ErrCode.TSS_1STHALF_CODE_NO_TASKITEM == iequeueOper)
            {
                // With no task item in the queue and no active tasker, nothing is running, and the
                // suspend reports success at once.
                if (!this.mbHaveTasker)
                {
                    return bRetCode;
                }

                // With an active tasker, a BookInfoContainer held in TransObject is stopped
                // directly.
                if (transTB.TransObject as mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer != null)
                {
                    ((mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer)transTB.TransObject).StopDownload();
                }
                ++iequeueOper;
            }
            //iequeueOper开始==1           
            if (ErrCode.TSS_FROMTASKER_TASKITEM_RUNNING == iequeueOper)
            {
            }
            else
            {
                logger.Instance().Error("将下载项从电子教材的下载队列中移除失败!");
                logger.Instance().Debug("将下载项从电子教材的下载队列中移除失败!");
                return false;
            }
            if (ErrCode.TSS_QUEUE_ITEM_NOT_REMOVED == iequeueOper)
            {
            }
            else
            {
                return false;
            }


            //暂停电子书项
            if (ErrCode.TSS_1STHALF_CODE_SUS_NOT_PROPER == iequeueOper)
            {
                ;
            }
            else
            {
                return false;
            }
            if (bSaveTransInfo)
            {
                // When bSaveTransInfo is true, every chapter row is rewritten with Downloaded
                // reset to 0. Rows in STATE_DOWNLOADING become STATE_DOWNLOADING_PAUSE when
                // mChapterStateSus is set. TSS_SQL_ITEM_NOT_FOUND is tolerated, while any other
                // error stops the loop and makes the result false.
                foreach (TransferChapterModel item in chapters)
                {
                    //更新状态
                    if (this.mChapterStateSus && (item.State == (int)TransferState.STATE_DOWNLOADING))
                    {
                        item.State = (int)TransferState.STATE_DOWNLOADING_PAUSE;
                    }
                    item.Downloaded = 0;
                    this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).UpdateRecordById(item);

                    if (ErrCode.SUCCESS != mResultOfAccessDB.Code && ErrCode.TSS_SQL_ITEM_NOT_FOUND != mResultOfAccessDB.Code)
                    {
                        bRetCode = false;
                        logger.Instance().Error("Gid发生错误!");
                        logger.Instance().Debug("Gid发生错误!");
                        break;
                    }
                }
            }
            // RunNext is called only when the queue code equals TSS_FROMTASKER_TASKITEM_RUNNING.
            if (iequeueOper == ErrCode.TSS_FROMTASKER_TASKITEM_RUNNING)
            {
                this.RunNext();
            }
            return bRetCode;
        }

        /// <summary>
        /// 继续下载被暂停的电子教材
        /// </summary>
        /// <param name="transTB">传输的对象</param>
        internal bool ResumeDownloadTextBook(TransferJournalModel transTB)
        {
            // The whole resume holds mDownloadingLock of the shared TransTBsRecords.
            // RemoveDownloadBook takes the same lock, so resuming a book and deleting its running
            // chapter row cannot overlap.
            lock (((TransTBsRecords)mTransTBsRecords).mDownloadingLock)
            {
                //开始在事务表中修改，被暂停的教材的状态为等待开始下载
                List<TransferChapterModel> transChapter = new List<TransferChapterModel>();
                // Reads every transfer-chapter row of the textbook without a transType filter. A
                // read error is only logged, and the loop below then works on whatever the list
                // holds.
                this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).SelectBySql("tbId = \"" + EscapeSqlText(transTB.TbId) + "\"", true, transChapter);
                if (0 != this.mResultOfAccessDB.Code)
                {
                    logger.Instance().Error("继续下载被暂停的电子教材发生错误!");
                    logger.Instance().Debug("继续下载被暂停的电子教材发生错误!");
                }

                bool bRetCode = true;
                bool blTransChapterFlag = true;
                
                GlobalResult transBooksResult;

                // Each row is rewritten with Downloaded 0, so progress restarts from zero. The
                // first failed update stops the loop and makes the result false.
                foreach (TransferChapterModel item in transChapter)
                {
                    item.Downloaded = 0;
                    transBooksResult = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).UpdateRecordById(item);
                    if (0 != transBooksResult.Code)
                    {
                        bRetCode = false;
                        logger.Instance().Error("继续下载被暂停的电子教材发生错误!");
                        logger.Instance().Debug("继续下载被暂停的电子教材发生错误!");
                        break;
                    }
                }

                // The branch depends on the stored result of the select above, not on the per-row
                // updates. TSS_SQL_ITEM_NOT_FOUND counts as success, and any other select error
                // leads to RunNext.
                if ((ErrCode.SUCCESS != this.mResultOfAccessDB.Code || !blTransChapterFlag) && ErrCode.TSS_SQL_ITEM_NOT_FOUND != this.mResultOfAccessDB.Code)
                {
                    logger.Instance().Info("判断是否启动电子教材下载任务的查询--Error" + this.mResultOfAccessDB.Desc);
                    this.RunNext();
                }
                else
                {
                    // mbHaveTasker is cleared first. Then the task item id for TASKER_KIND is
                    // fetched and DTaskCallBack is invoked, and an exception from either leaves
                    // mbHaveTasker false.
                    this.mbHaveTasker = false;
                    try
                    {
                        Singleton.Get<TasksManager>().FGetTaskItemId(TASKER_KIND, out this.miTaskItemId);
                        this.DTaskCallBack(itaskResult, iResponse);
                    }
                    catch (Exception exp)
                    {
                        this.mbHaveTasker = false;
                        logger.Instance().Debug(exp.Message);
                    }
                    if (this.mbHaveTasker)
                    {
                        return bRetCode;
                    }
                }

                return bRetCode;
            }
        }

        /// <summary>
        /// 强制转换状态
        /// </summary>
        /// <param name="transTB">当前的传输对象</param>
        internal void Abort(TransferJournalModel transTB)
        {
        }

        /// <summary>
        /// 删除教材传输中的SDF音频文件
        /// </summary>
        /// <param name="userId">当前用户ID</param>
        /// <param name="tbId">电子教材ID</param>
        internal void DeleteTbSDFFiles(string userId, string tbId)
        {
            //查询该教材章节的资源信息
            mResultOfAccessDB = (mChaptersDAOper as ChapterDao).SelectByTbId(tbId);
            // A failed chapter lookup or null data ends the method after logging, and nothing is
            // deleted.
            if (mResultOfAccessDB.Code != 0)
            {
                logger.Instance().Debug(mResultOfAccessDB.Desc);
                logger.Instance().Error(mResultOfAccessDB.Desc);
                return;
            }

            if (null == mResultOfAccessDB.Data)
            {
                logger.Instance().Debug("   mChaptersDAOper - SelectByTbId() ：Data为Null  ");
                logger.Instance().Error("   mChaptersDAOper - SelectByTbId() ：Data为Null  ");
                return;
            }

            //获取文件列表
            List<string> lstFiles = ((TBFilesOper)mTbFileOper).GetChapterFiles(mResultOfAccessDB.Data as ChaptersModelList, tbId);

            //删除所有资源
            foreach (string item in lstFiles)
            {
                // Each file name from GetChapterFiles is deleted under ResPath + tbId + "\book\".
                // File.Delete ignores a missing file when the folder exists. Any other IO error
                // propagates to the caller, because nothing catches it here.
                File.Delete(Singleton.Get<GlobalParamMgr>().ResPath + tbId + "\\book\\" + item);
            }

            return;
        }

        /// <summary>
        /// 移除正在下载或者暂停的item
        /// </summary>
        /// <param name="transTB">要删除的电子教材的传输对象</param>
        /// <returns>成功否？</returns>
        internal bool RemoveDownloadBook(TransferJournalModel transTB)
        {
            bool bRetCode = true;
            int iequeueOper;
            // Removes every queue item of the book. SUCCESS and TSS_QUEUE_ITEM_REMOVE_BUT_RUNNING
            // continue, and any other code returns false before anything else changes.
            iequeueOper = Singleton.Get<DownloadOper.DownloadQueueOper>().DRemoveFromQueueByBookId(transTB.TbId);
            if (ErrCode.TSS_QUEUE_ITEM_REMOVE_BUT_RUNNING == iequeueOper)
            {
            }
            else if (ErrCode.SUCCESS == iequeueOper)
            {
            }
            else
            {
                return false;
            }

            // With an active tasker, a BookInfoContainer held in TransObject is stopped so its
            // transfer halts.
            if (this.mbHaveTasker && null != transTB.TransObject as mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer)
            {
                ((mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer)transTB.TransObject).StopDownload();
            }


            List<TransferChapterModel> chapters = new List<TransferChapterModel>();
            // Chapter rows are read before CancelDownloadTextBookByTBId deletes them, so the first
            // row's Id is still known for the running-item cleanup below.
            this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).SelectBySql("tbId = \"" + EscapeSqlText(transTB.TbId) + "\"", true, chapters);
            if (0 != this.mResultOfAccessDB.Code)
            {
                logger.Instance().Error("mTransChaptersDAOper发生错误!" + this.mResultOfAccessDB.Desc);
                logger.Instance().Debug("mTransChaptersDAOper发生错误!" + this.mResultOfAccessDB.Desc);
                bRetCode = false;
            }

            // A failed cancel marks the result false, but the cleanup of a running item still
            // proceeds.
            if (!this.CancelDownloadTextBookByTBId(transTB))
            {
                bRetCode = false;
            }

            // When the removed item was still running, its first chapter row is deleted by Id
            // inside mDownloadingLock. This keeps the delete from overlapping with
            // ResumeDownloadTextBook.
            if (ErrCode.TSS_QUEUE_ITEM_REMOVE_BUT_RUNNING == iequeueOper)
            {
                //确保删除正在执行电子教材时不出现"Globalresult没有被初始化"的数据
                while (((TransTBsRecords)mTransTBsRecords).mDownloadingLock  == null )
                {
                    // Polls once a second until the shared lock object exists, because locking a
                    // null reference throws ArgumentNullException.
                    Thread.Sleep(1000);
                }
                lock (((TransTBsRecords)mTransTBsRecords).mDownloadingLock)
                {
                    if (chapters.Count > 0)
                    {
                        this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).DeleteById(chapters[0].Id);
                    }
                }
            }
            return bRetCode;
        }

        /// <summary>
        /// 转义SQL字符串中的双引号
        /// </summary>
        /// <param name="value">待转义的值</param>
        private static string EscapeSqlText(string value)
        {
            // Doubles each double quote so the value can sit inside a double-quoted SQL literal;
            // for example, ab"c becomes ab""c. Null becomes an empty string, which matches nothing
            // in the queries that use it.
            return value == null ? string.Empty : value.Replace("\"", "\"\"");
        }
        #endregion

    }

}
