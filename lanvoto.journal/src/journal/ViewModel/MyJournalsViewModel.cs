/*
 * Keeps the shelf's list of journal reports and drives their downloads. ReloadMyTextBooks loads
 * every stored report from the data service, optionally keeps one year, sorts by ReportNo into
 * TextbookList and rebuilds the year choices; the other methods then find reports in that list by
 * ReportID or GUID. The update check runs on a BackgroundWorker: it sends all GUIDs to the service
 * as one comma-joined string, parses the JSON reply and copies NeedUpdate and NewVersion onto
 * matching entries. Transfers go through the shared DownloadManager keyed by GUID, and start
 * requests and start/pause toggles can be queued through two ActionBlocks whose work ends in calls
 * back into this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


using System.ComponentModel;
using System.Reflection;

using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SELMELIO.Common;
using SELMELIO.Models;
using SELMELIO.Data;
using SELMELIO.Data.Config;
using SELMELIO.Windows;
using SELMELIO.Download;
using SELMELIO.Controls;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Common.Utils;
using SELMELIO.Logs;

using lanvoto.utility;
using lanvoto.journal;

namespace lanvoto.journal.ViewModel
{
    internal partial class MyJournalsViewModel : BaseModel
    {
        #region  xShelfReportList xCallBack
        /// <summary>
        /// Resolved once from the declaring type and passed to every trace call, so log entries
        /// name this class.
        /// </summary>
        static readonly object mClassPath = SELMELIO.Common.Utils.System.GetClassPath(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion  xShelfReportList xCallBack

        #region PublicProperties

        public SetPagingControl SetPagingControlCallBack { get; set; }

        public ObservableCollection<string> YearsObservableCollection { get; set; }

        public string SelectYear { get; set; }

        public string Keyword { get; set; }

        public int CurPageNum { get; set; }
        public int TotlePage { get; set; }

        /// <summary>
        /// Count of reports the last update check flagged as needing an update; reset to zero on
        /// every reload and increased once per flagged report.
        /// </summary>
        internal int mUpdateTextbookNumber = 0;

        /// <summary>
        /// Replaced with a new collection on each reload rather than cleared; the setter raises no
        /// change notification itself.
        /// </summary>
        private ObservableCollection<TransferJournalModel> _TextbookList;
        public ObservableCollection<TransferJournalModel> TextbookList
        {
            get { return _TextbookList; }
            set { _TextbookList = value; }
        }

        /// <summary>
        /// Holds the full list as returned by the data service, narrowed to the chosen year when
        /// one is given.
        /// </summary>
        public List<TransferJournalModel> TextbookListAll { get; set; }

        /// <summary>
        /// 无数据时显示的信息
        /// </summary>
        private Visibility _ShowNoDataMessage;
        /// <summary>
        /// Collapsed at the start of each reload and set Visible only when the reload leaves
        /// TextbookList empty.
        /// </summary>
        public Visibility ShowNoDataMessage
        {
            get { return _ShowNoDataMessage; }
            set { _ShowNoDataMessage = value; }
        }

        /// <summary>
        /// StartPauseDownloadTB posts to the first block and AddNewDownloadTB to the second; an
        /// ActionBlock runs posted items one at a time unless configured otherwise.
        /// </summary>
        private ActionBlock<TransferJournalModel> mStartPauseQueue;
        private ActionBlock<DownloadJournalPara> mDownloadQueue;

        public DelJournalFinish DelBookFinishCallBack { get; set; }
        #endregion

        #region Object JsHelper
        /// <summary>
        /// Any non-null value makes CheckTextBooksUpdate return at once.
        /// </summary>
        private object mJsHelper = null;

        #endregion

        #region Methodes

        void Init()
        {
        }

        /// <summary>
        /// 初始化年份下来菜单的选项信息
        /// </summary>
        /// <param name="selectedYear">选中的年度</param>
        void InitComboxData(string selectedYear = "")
        {
            //初始化年份的选中值
            this.SelectYear = "";
            // The year list is rebuilt as a fresh collection on every call, with All first and
            // fixed years in descending order.
            this.YearsObservableCollection = new ObservableCollection<string>();
            this.YearsObservableCollection.Add("All");
            this.YearsObservableCollection.Add("2017");
            this.YearsObservableCollection.Add("2016");
            this.YearsObservableCollection.Add("2015");
            this.YearsObservableCollection.Add("2014");
            this.YearsObservableCollection.Add("2013");
            this.YearsObservableCollection.Add("2012");
            this.YearsObservableCollection.Add("2011");
            this.YearsObservableCollection.Add("2010");
            this.YearsObservableCollection.Add("2009");
            this.YearsObservableCollection.Add("2008");
            this.YearsObservableCollection.Add("2007");
            this.YearsObservableCollection.Add("2006");
            this.YearsObservableCollection.Add("2005");
            this.YearsObservableCollection.Add("2004");
            this.YearsObservableCollection.Add("2003");
            this.YearsObservableCollection.Add("2002");
            this.YearsObservableCollection.Add("2001");
            this.YearsObservableCollection.Add("2000");
            // A blank or whitespace-only year selects All; any other text, even one not in the
            // list, is kept as given.
            if (string.IsNullOrWhiteSpace(selectedYear)) this.SelectYear = "All";
            else
            {
                this.SelectYear = selectedYear;
            }
        }

        /// <summary>
        /// checkBookUpdate is not read; the call only reloads for the given year.
        /// </summary>
        internal void Refresh(bool checkBookUpdate = false, string year = "")
        {
            this.ReloadMyTextBooks(year);
        }

        void ReloadMyTextBooks(string year = "")
        {
            this.ShowNoDataMessage = Visibility.Collapsed;
            this.mUpdateTextbookNumber = 0;
            this.TextbookList = new ObservableCollection<TransferJournalModel>();
            try
            {
                // The full list is loaded before the year choices are rebuilt, so a failed load
                // skips InitComboxData and leaves SelectYear unchanged.
                TextbookListAll = DataService.Instance.ReportHelper.GetReportListAll();

                InitComboxData(year);

                // Empty or All means no year filter; otherwise only reports whose ReportYear
                // equals the text exactly are kept, e.g. 2016 keeps reports with ReportYear 2016.
                if (string.IsNullOrEmpty(year) == false && year != "All")
                {
                    TextbookListAll = TextbookListAll.Where(y => y.ReportYear == year).ToList();
                }

                // Sorts by ReportNo ascending; the query is deferred and only runs when the loop
                // below enumerates it.
                var list = from tb in TextbookListAll
                           orderby tb.ReportNo ascending
                           select tb;

                if (string.IsNullOrEmpty(year) == false && year != "All")
                    list = from tb in TextbookListAll
                           where tb.ReportYear==year
                           orderby tb.ReportNo ascending
                           select tb;

                foreach (TransferJournalModel book in list)
                {
                    UILogProxy.Add(
                    "Load My Textbook List:"
                     + book
                     + "@"
                     + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 172));
                     // Each report's transfer state is reloaded from configuration before it is
                     // added to the visible list.
                     ConfigurationManager.Instance.ReloadTransTBSates(book);
                    TextbookList.Add(book);
                }

                if (TextbookList.Count == 0)
                {
                    this.ShowNoDataMessage = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // On failure the log records whether the report list file exists in the data
                // folder; an exception with an inner exception is only logged, while any other
                // failure starts the update check.
                Logger.Log("dose textbooks xml exists：" + File.Exists(Path.Combine(DataService.Instance.DataFolder, "JRY2xml")));
                UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 185));
                if (ex.InnerException != null)
                {
                    Logger.Error(ex.Message + ",进入重载我的课本列表，Don't Break To Next");
                }
                else
                {
                    this.CheckTextBooksUpdate();
                }
            }
        }

        /// <summary>
        /// 检查我的课本更新
        /// </summary>
        void CheckTextBooksUpdate()
        {
            //防止重复检查
            if (null != this.mJsHelper)
                return;
            // Test configuration skips the service call entirely.
            if (AppConfig.Instance.isTest)
            {
                return;
            }
            // The check runs on a thread-pool worker so the caller returns without waiting for the
            // service.
            BackgroundWorker bgTBKCheckUpdate = new BackgroundWorker();
            bgTBKCheckUpdate.WorkerReportsProgress = false;
            bgTBKCheckUpdate.WorkerSupportsCancellation = false;
            bgTBKCheckUpdate.DoWork += new DoWorkEventHandler(this.CheckTextBooksUpdateDoWork);
            bgTBKCheckUpdate.RunWorkerAsync();
        }

        void CheckTextBooksUpdateDoWork(object sender, DoWorkEventArgs e)
        {
                try
                {
                    // Blocks this worker thread until the async query finishes; GetTBIsUpdate
                    // catches its own errors and returns whatever it collected, possibly an empty
                    // list.
                    List<TBIsUpdateModel> tbJsonList = GetTBIsUpdate().Result;

                    // Inner join on GUID: only reports present both on the shelf and in the reply
                    // are touched, and reply GUIDs not on the shelf are dropped.
                    var list = from a in TextbookList
                               join b in tbJsonList on a.GUID equals b.GUID
                               select new
                               {
                                   GUID = b.GUID,
                                   NeedUpdate = b.NeedUpdate,
                                   NewVersion = b.NewVersion
                               };

                    foreach (var book in list)
                    {
                        // The join only yields GUIDs taken from TextbookList, so First finds the
                        // matching entry.
                        TransferJournalModel tb = TextbookList.First(t => t.GUID == book.GUID);

                        tb.NeedUpdate = book.NeedUpdate;
                        tb.NewVersion = book.NewVersion;

                        if (book.NeedUpdate == true)
                        {
                            mUpdateTextbookNumber++;
                        }

                        tb.DispatcherInvoke(m =>
                        {
                    }, null, false);
                    }
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    SELMELIO.Common.Utils.UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 372));
                }
        }

        async Task<List<TBIsUpdateModel>> GetTBIsUpdate()
        {
            List<TBIsUpdateModel> tbIsUpdateList = new List<TBIsUpdateModel>();
            // If no report has a non-empty GUID, the service is not called and an empty list is
            // returned.
            if (null == TextbookList.FirstOrDefault(t => false == string.IsNullOrEmpty(t.GUID)))
            {
                return tbIsUpdateList;
            }
            try
            {
                List<string> listGUID = new List<string>();
                // Every GUID is sent, empty ones included, joined with commas; e.g. A and B become
                // A,B.
                TextbookList.ForEach(t =>
                {
                    listGUID.Add(t.GUID);
                });
                string strGUID = string.Join(",", listGUID);

                string strResult = await DA.RetrieveTextbooksNewNameV2Async(strGUID);

                // A null reply is turned into an empty string before parsing; any reply that does
                // not yield a JSON object ends in the catch below.
                JObject objData = JsonConvert.DeserializeObject(null == strResult ? string.Empty : strResult) as JObject;
                // Each top-level property name is taken as a GUID, and its value holds that
                // report's fields.
                foreach (var obj in objData)
                {
                    JsonReader _reader = obj.Value.CreateReader();
                    string strNewVersion = string.Empty;
                    bool bNeedUpdate = false;
                    // The reader walks every token of the value; when a token equals a wanted
                    // property name, the next Read moves onto its value, so nested properties with
                    // the same name also match and the last one read wins.
                    while (_reader.Read())
                    {
                        if (true == "NewVersion".Equals(_reader.Value))
                        {
                            _reader.Read();
                            strNewVersion = Convert.ToString(_reader.Value);
                        }
                        if (true == "NeedUpdate".Equals(_reader.Value))
                        {
                            _reader.Read();
                            // NeedUpdate is read as an integer: 0 gives false and any other number
                            // gives true, e.g. 1 or 2 both mean an update.
                            bNeedUpdate =  Convert.ToInt32(_reader.Value) == 0 ? false : true;
                        }
                    }
                    // A GUID whose value lacks either field still gets an entry, with an empty
                    // version and no update.
                    tbIsUpdateList.Add(new TBIsUpdateModel()
                    {
                        GUID = obj.Key,
                        NeedUpdate = bNeedUpdate,
                        NewVersion = strNewVersion,
                    });

                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the partial list is returned rather than thrown.
                UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 395)); ;
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();

            return tbIsUpdateList;
        }

        public void SortMyTextBook()
        {
        }

        /// <summary>
        /// 章节右键--开始下载
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="downType"></param>
        /// <param name="isDownloadResource"></param>
        internal void StartDownloadTextBookById(string tbId, int downType, bool isDownloadResource = true)
        {
            int nStateFlg = 7; //已下载的课本 包含课本所有的状态(除7以外) 用于免dcf验证或已经下载好的课本dcf验证
            // A missing report is still passed on as null, and DownloadTextBooks then returns
            // without doing anything.
            var tb = TextbookList.FirstOrDefault(s => s.ReportID == tbId);
            UILogProxy.Error(" StartDownloadTextBookById On MyJournalsVM Starting on:tb.Id=" + tb?.ReportID+" downType="+downType+" isDownloadResource="+ isDownloadResource + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 2144));
            if (tb != null && tb.Data != null)
            {
                // Only a report already playing from local storage changes the flag: completed
                // gives 5, otherwise 0; every other case keeps 7.
                if (tb.Data._JournalState == JournalState.PlayByLocal)
                {
                    ////已下载的课本 免DCF验证
                    nStateFlg = tb.Data.IsCompleted ? 5 : 0;
                }
            }

            this.DownloadTextBooks(tbId, downType, tb, isDownloadResource, nStateFlg);
        }

        private bool CheckUserCanDownloadBook(string bookId, string userId)
        {
            return true;
        }

        /// <summary>
        /// 下载课本
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="downType">课本类型</param>
        /// <param name="transTb"></param>
        /// <param name="isDownloadRes"></param>
        /// <param name="nStateFlg">0：全部验证，1：免DCF验证，2：dcf验证，3：校验，4：解密</param>
        private void DownloadTextBooks(string tbId, int downType, TransferJournalModel transTb, bool isDownloadRes = true, int nStateFlg = 0)
        {
            if (transTb == null) return;

            string strGuid = transTb.GUID;
            UILogProxy.Add("DownloadTextBooks Starting:"
                + "Name=" + transTb.Name + " GUID=" + transTb.GUID+ TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 456));
            // Any existing transfer for this GUID is paused and removed before the data object is
            // rebuilt.
            DownloadManager.Instance.Pause(strGuid);
            DownloadManager.Instance.Remove(strGuid);

            // The old data object is disposed only when it was playing locally, just before it is
            // replaced.
            if (null != transTb.Data && JournalState.PlayByLocal == transTb.Data._JournalState)
            {
                transTb.Data.Dispose();
            }

            // A new data object is always created from GUID and ReportID and linked both ways with
            // the model.
            transTb.Data = DataService.Instance.CreateTransferJournalData(transTb.GUID, transTb.ReportID, GlobalConfig.LIB_RES_FLAG.ELET);
            transTb.Data._DownloadType = downType;
            transTb.Data.Model = transTb;

            // If the new data already reports local playback, nothing is queued.
            if (transTb.Data._JournalState == JournalState.PlayByLocal)
            {
                return;
            }

            // Reports with IsSD set are never queued; others are added with an empty local path
            // and update flag.
            if (transTb.IsSD == false)
            {
                string strLocalDownloadPath = string.Empty;
                string strUpdateFlg = string.Empty;
                DownloadManager.Instance.Add(strGuid, strLocalDownloadPath, strUpdateFlg, isDownloadRes);
            }
        }

        /// <summary>
        /// 刷新课本缩略图
        /// </summary>
        /// <param name="tbid"></param>
        /// <param name="strFilePath"></param>
        private void RefreshThumb(string tbid, string strFilePath)
        {
            // An empty path leaves all thumbnails unchanged.
            if (strFilePath.Length <= 0) return;

            // Every entry with a matching GUID gets the file's bytes, and the file is read again
            // for each match; a read failure reaches the caller.
            foreach (var book in TextbookList)
            {
                if (book.GUID != tbid)
                {
                    continue;
                }

                byte[] bytes = File.ReadAllBytes(strFilePath);
                book.Thumbnail = bytes;
            }
        }

        /// <summary>
        /// 添加我的课本里 
        /// </summary>
        /// <param name="transTB"></param>
        internal void AddMyTextBook(TransferJournalModel transTB)
        {
            // IsSD reports are never added to the shelf.
            if (transTB.IsSD == true)
            {
                return;
            }
            if (this.TextbookList == null)
            {
                this.Init();
            }
            else
            {
                // A GUID already on the shelf is not added twice.
                TransferJournalModel existBook = this.TextbookList.FirstOrDefault(b => b.GUID == transTB.GUID);
                if (existBook != null)
                {
                    return;
                }
            }

            // New reports go to the top, ahead of the ReportNo order that a reload produces.
            this.TextbookList.Insert(0, transTB);
        }

        /// <summary>
        /// 暂停 开始下载
        /// </summary>
        /// <param name="strId"></param>
        internal void StartPauseDownloadTB(string strId)
        {
            // Looks up by ReportID and refreshes Data from the data service by GUID before
            // queuing.
            TransferJournalModel book = this.TextbookList.FirstOrDefault(tb => tb.ReportID == strId);
            book.Data = DataService.Instance[book.GUID];

            if (book.Data != null)
            {
                // Sets the bit worth 2 on the download type before the toggle is queued, e.g. 1
                // becomes 3.
                book.Data._DownloadType = book.Data._DownloadType | 2;
                this.mStartPauseQueue.Post(book);
            }
        }

        private void HandleStartPauseAction(TransferJournalModel book)
        {
            int downType = book.Data._DownloadType;

            {
                {
                    // When all Download bits are set, the transfer resumes; otherwise it pauses
                    // and its pause state is verified. Either way the type is first masked with
                    // 253, which keeps bits 0 and 2 to 7 and clears bit 1 and every bit above 7,
                    // and then the chosen flag is OR'd in; e.g. 7 becomes 5 before the OR.
                    if ((downType & (int)TransferJournalType.Download) == (int)TransferJournalType.Download)
                    {
                        book.Data._DownloadType = (book.Data._DownloadType & 253) | (int)TransferJournalType.Download;
                        DownloadManager.Instance.Resume(book.GUID);
                    }
                    else
                    {
                        book.Data._DownloadType = (book.Data._DownloadType & 253) | (int)TransferJournalType.Pause;
                        DownloadManager.Instance.Pause(book.GUID);
                        DownloadManager.Instance.VerificatePauseState(book.GUID);
                    }

                }
            }
        }
        #endregion

        #region Login&Logout
        internal void Login()
        {
            foreach (var textbook in TextbookList)
            {
                // Masking with 2 keeps only the bit worth 2, e.g. 7 becomes 2 and 5 becomes 0.
                textbook._DownloadType = textbook._DownloadType & 2;

                // Only reports whose data exists and is not completed are restarted, reusing the
                // download type stored on their data object.
                if (textbook.Data != null && false == textbook.Data.IsCompleted)
                {
                    this.DownloadTextBooks(textbook.ReportID, textbook.Data._DownloadType, textbook);
                }
            }
        }

        internal void Logout()
        {
        }
        #endregion

        #region Downloadwork

        /// <summary>
        /// Turns a queued request back into a StartDownloadTextBookById call with the same three
        /// values.
        /// </summary>
        private void ConsumeBookQueue(DownloadJournalPara book)
        {
            this.StartDownloadTextBookById(book.Id, book.DownloadType, book.IsDownloadResource);
        }

        /// <summary>
        /// Posting only queues the request; the download itself starts later, when the queued item
        /// is consumed.
        /// </summary>
        internal void AddNewDownloadTB(string tbId, int downType, bool isDownloadResource = true)
        {
            try
            {
                this.mDownloadQueue.Post(new DownloadJournalPara
                {
                    Id = tbId,
                    DownloadType = downType,
                    IsDownloadResource = isDownloadResource
                });
            }
            catch (Exception ex)
            {
                SELMELIO.Common.Utils.UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 800));
            }
        }

        /// <summary>
        /// Carries one queued start request; IsDownloadResource defaults to true, matching the
        /// default of AddNewDownloadTB.
        /// </summary>
        private class DownloadJournalPara
        {
            public string Id { get; set; }
            public int DownloadType { get; set; }
            public bool IsDownloadResource { get; set; } = true;
        }
        #endregion

        /// <summary>
        /// 删除 子方法
        /// </summary>
        /// <param name="tbModel"></param>
        internal void DeleteTextBook(TransferJournalModel tbModel)
        {
            //检查该课本是否正在下载，如果进行下载，则取消
            CancelDownloadTextBookByTBId(tbModel.ReportID, false);

            string guid = tbModel.GUID;

            // Removes the stored record by GUID before the shelf entry, then reports success
            // through DelBookFinishCallBack, which must be set before this method is called.
            DataService.Instance.ReportHelper.DeleteReportList(guid);

            this.TextbookList.Remove(tbModel);

            SELMELIO.Common.Utils.UILogProxy.Add("我的课本信息已经删除，GUID：" + guid.ToString() + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 865));

            this.DelBookFinishCallBack(tbModel, FileDeleteResult.Success);

        }

        /// <summary>
        /// Errors from the manager are logged and swallowed; bShowMessage is not read.
        /// </summary>
        internal void CancelDownloadTextBookByTBId(string tbId, bool bShowMessage = true)
        {
            try
            {
                DownloadManager.Instance.Cancel(tbId);
            }
            catch (Exception ex)
            {
                SELMELIO.Common.Utils.UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 904));
            }
        }

        /// <summary>
        /// 重新下载课本
        /// </summary>
        /// <param name="tbId"></param>
        internal void ContinueDownloadTextBook(string tbId)
        {
            try
            {    
                // Restarts with the download type already stored on the report's data and always
                // includes resources; a missing report or data ends in the catch.
                TransferJournalModel tb = this.TextbookList.FirstOrDefault(s => s.ReportID == tbId);
                StartDownloadTextBookById(tbId, tb.Data._DownloadType, true);
            }
            catch (Exception ex)
            {
                SELMELIO.Common.Utils.UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 934));
            }
        }

        internal void UpdateTextBook(string tbId)
        {
            try
            {
                // Order: move the old files aside, drop the transfer, clear every download-type
                // bit except the one worth 2, point the data folder at the report's own folder,
                // then restart.
                TransferJournalModel tb = TextbookList.FirstOrDefault(t => t.GUID == tbId);

                //put old file to  bak folder
                BackUpData(tbId);
                RemoveDownloadFailTB(tbId);
                tb.Data._DownloadType = tb.Data._DownloadType & 2;

                TransferJournalModel tbModel = this.TextbookList.First(t => t.GUID == tbId);
                string dirName = tbModel.ReportID;

                // Reset data path   
                DataService.Instance.DetachProceedingsDataFolder();
                // The new data folder is the library folder, then the GUID, then the ReportID.
                DataService.Instance.DataFolder = Path.Combine(AppConfig.Instance.LibDataFolder, tbId, dirName);

                this.StartDownloadTextBookById(tb.ReportID, tb.Data._DownloadType, true);

                tb.DispatcherInvoke(m =>
                {
                }, null, false);               
            }
            catch (Exception ex)
            {
                SELMELIO.Common.Utils.UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 983));
            }
        }

        //func " backup data "
        private void BackUpData(string tbId)
        {
            try
            {
                // Only three characters are kept, taken from just before the last one: e.g. an id
                // ending in ABCD gives ABC, and an id shorter than four characters throws into the
                // catch.
                tbId = tbId.Substring(tbId.Length - 4, 3);

                string strFolder = Path.Combine(DataService.Instance.FilesFolder, tbId); //课本解密后目录

                //指定新的待解压课本的文件夹
                string strNewFolder = Path.Combine(AppConfig.Instance.LibDataFolder, tbId); //存放解压后所有目录的主目录

                // Nothing is moved when the extracted folder does not exist.
                if (Directory.Exists(strFolder))
                {
                    MoveFolderData(strFolder, strNewFolder);
                }
            }
            catch (Exception ex)
            {
                SELMELIO.Common.Utils.UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 1017));
            }
        }

        /// <summary>
        /// Creates the backup folder when it is absent, then moves the source folder; any I/O error
        /// reaches the caller's catch.
        /// </summary>
        private void MoveFolderData(string strFolder, string strBakFolder)
        {
            if (!Directory.Exists(strBakFolder))
            {
                Directory.CreateDirectory(strBakFolder);
            }

            Directory.Move(strFolder, Path.Combine(strBakFolder, Path.GetFileName(strFolder)));
        }

        /// <summary>
        /// 移除正在下载的课本
        /// </summary>
        /// <param name="tbId"></param>
        private void RemoveDownloadFailTB(string tbId)
        {
            // Removal errors are logged, so UpdateTextBook still goes on to the restart.
            try
            {
                DownloadManager.Instance.Remove(tbId);
            }
            catch (Exception ex)
            {
                SELMELIO.Common.Utils.UILogProxy.Error(ex.Message + TraceEntity.MethodOn(mClassPath, System.Reflection.MethodInfo.GetCurrentMethod().Name, 1066));
            }
        }
    }
}
