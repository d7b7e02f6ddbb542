/*
 * Serves as the view model for a textbook reader page. It tracks the left and right page numbers,
 * single or double page mode and, for internal use only, which audit indicators are shown. Its
 * query methods pass straight through to the textbook, chapter and resource data-access objects.
 * SaveCapture turns an image file into a user-resource record, stores it locally and then hands it
 * to the upload callback on another thread. SaveUserResInfo rewrites a resource's page position
 * locally and, for cloud resources, posts it to the web API. GetTextBookAuditInfo fetches page
 * audit states on a background task and fills the left and right summaries that the bottom-of-file
 * types describe.
 */
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using Newtonsoft.Json;
using lanvoto.reader.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Action = System.Action;

namespace lanvoto.reader.ViewModel
{
    /// <summary>
    /// The page-index setters read IsDoubleSheet and TotalCount as they stand at that moment, so
    /// the visibility flags depend on the order in which these properties are assigned.
    /// </summary>
    public class TextbookViewModel : BaseModel
    {
        #region 事件
        /// <summary>
        /// Raised from the background audit task, not from the UI thread, once the left and right
        /// summaries have been filled; subscribers must marshal to the dispatcher themselves.
        /// </summary>
        public Action WhenDataBackHandler;
        /// <summary>
        /// Receives a message when the audit request returns nothing, returns a non-success code,
        /// or throws; it is also raised from the background task.
        /// </summary>
        public Action<string> WhenDataBackErrorHandler;
        #endregion

        /// <summary>
        /// Each data-access object is created once per view model and reused by the pass-through
        /// methods below.
        /// </summary>
        private TextbooksDataAccess mTbDA = new TextbooksDataAccess();
        private UserResourceDataAccess mUserResDA = new UserResourceDataAccess();
        private ResourcesDataAccess mResDA = new ResourcesDataAccess();
        private ChaptersDataAccess mChapterDA = new ChaptersDataAccess();

        private int totalCount;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                // Only RightPageAuditVisibility is recomputed here. For example, with internal
                // use, double pages, RightPageIndex 121 and TotalCount 120, the right indicator
                // becomes Hidden because that page is past the end.
                totalCount = value;
                RightPageAuditVisibility = CommonParamter.Instance.IsInternalUse ? (IsDoubleSheet ? (RightPageIndex > totalCount ? Visibility.Hidden : Visibility.Visible) : Visibility.Hidden) : Visibility.Hidden;
            }
        }

        private int mLeftPageIndex;
        /// <summary>
        /// 左页码
        /// </summary>
        public int LeftPageIndex
        {
            get { return mLeftPageIndex; }
            set
            {
                // The left indicator is hidden for page 0 and always hidden outside internal use.
                mLeftPageIndex = value;
                LeftPageAuditVisibility = CommonParamter.Instance.IsInternalUse ? (mLeftPageIndex == 0 ? Visibility.Hidden : Visibility.Visible) : Visibility.Hidden;
                if (!IsDoubleSheet)
                {
                    // In single-page mode the left page decides whether the whole book can be
                    // marked audited. For example, LeftPageIndex 120 with TotalCount 120 gives
                    // Visible.
                    SetAllPageAuditedVisibility = CommonParamter.Instance.IsInternalUse ? (LeftPageIndex >= TotalCount ? Visibility.Visible : Visibility.Hidden) : Visibility.Hidden;
                }
            }
        }

        private int mRightPageIndex;
        /// <summary>
        /// 右页码
        /// </summary>
        public int RightPageIndex
        {
            get { return mRightPageIndex; }
            set
            {
                mRightPageIndex = value;
                // Uses the property getters, so TotalCount and IsDoubleSheet must already hold
                // their new values for the result to be current.
                RightPageAuditVisibility = CommonParamter.Instance.IsInternalUse ? (IsDoubleSheet ? (RightPageIndex > TotalCount ? Visibility.Hidden : Visibility.Visible) : Visibility.Hidden) : Visibility.Hidden;
                if (IsDoubleSheet)
                {
                    // In double-page mode the right page is the last one shown, so it alone
                    // decides this flag. For example, RightPageIndex 120 with TotalCount 120 gives
                    // Visible.
                    SetAllPageAuditedVisibility = CommonParamter.Instance.IsInternalUse ? (RightPageIndex >= TotalCount ? Visibility.Visible : Visibility.Hidden) : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Starts in double-page mode.
        /// </summary>
        private bool isDoubleSheet = true;
        /// <summary>
        /// 是否是双页
        /// </summary>
        public bool IsDoubleSheet
        {
            get { return isDoubleSheet; }
            set
            {
                isDoubleSheet = value;

                // Outside internal use both indicators are forced hidden. Inside, only the right
                // indicator follows the mode, without the comparison against TotalCount that the
                // page setters apply, and SetAllPageAuditedVisibility is left untouched.
                if (CommonParamter.Instance.IsInternalUse)
                {
                    if (isDoubleSheet)
                    {
                        RightPageAuditVisibility = Visibility.Visible;
                    }
                    else
                    {
                        RightPageAuditVisibility = Visibility.Hidden;
                    }
                }
                else
                {
                    LeftPageAuditVisibility = Visibility.Hidden;
                    RightPageAuditVisibility = Visibility.Hidden;
                }
                OnPropertyChanged(() => IsDoubleSheet);
            }
        }

        /// <summary>
        /// Written only by the LeftPageIndex and RightPageIndex setters, depending on which page is
        /// the last one visible in the current mode.
        /// </summary>
        private Visibility mSetAllPageAuditedVisibility = Visibility.Hidden;
        public Visibility SetAllPageAuditedVisibility
        {
            get { return mSetAllPageAuditedVisibility; }
            set
            {
                mSetAllPageAuditedVisibility = value;
                OnPropertyChanged(() => SetAllPageAuditedVisibility);
            }
        }

        private Visibility mLeftPageAuditVisibility = Visibility.Hidden;
        /// <summary>
        /// 左页面审核
        /// </summary>
        public Visibility LeftPageAuditVisibility
        {
            get { return mLeftPageAuditVisibility; }
            set
            {
                mLeftPageAuditVisibility = value;
                OnPropertyChanged(() => LeftPageAuditVisibility);
            }
        }

        private Visibility mRightPageAuditVisibility= Visibility.Hidden;
        /// <summary>
        /// 右页面审核
        /// </summary>
        public Visibility RightPageAuditVisibility
        {
            get { return mRightPageAuditVisibility; }
            set
            {
                mRightPageAuditVisibility = value;
                OnPropertyChanged(() => RightPageAuditVisibility);
            }
        }

        private int mState;
        /// <summary>
        /// 左页面审核状态
        /// 0：未审核
        /// 1：已审核
        /// </summary>
        public int State
        {
            get { return mState; }
            set
            {
                // Reset to 0 at the start of every audit request, then set from the matching page
                // entry on the UI dispatcher.
                mState = value;
                OnPropertyChanged(() => State);
            }
        }

        private int mRightState;
        /// <summary>
        /// 右页面审核状态
        /// 0：未审核
        /// 1：已审核
        /// </summary>
        public int RightState
        {
            get { return mRightState; }
            set
            {
                mRightState = value;
                OnPropertyChanged(() => RightState);
            }
        }

        /// <summary>
        /// Rebuilt on each audit request on the background task; every entry carries the page
        /// number stamped on it there.
        /// </summary>
        public List<AuditRes_List> CurrentPageAuditResList { get; set; } = new List<AuditRes_List>();

        /// <summary>
        /// Cleared on the background task but refilled through dispatcher callbacks, so entries
        /// appear only after the UI thread runs them.
        /// </summary>
        public List<AuditPage_List> CurrentPageAuditList { get; set; } = new List<AuditPage_List>();

        /// <summary>
        /// The audit request overwrites this object's properties in place rather than assigning a
        /// new instance, so bindings to the instance stay attached.
        /// </summary>
        private AuditNQResDetail mLeftAuditNQResDetail = new AuditNQResDetail();

        /// <summary>
        /// 左页非全部已审核资源详细
        /// </summary>
        public AuditNQResDetail LeftAuditNQResDetail
        {
            get { return mLeftAuditNQResDetail; }
            set
            {
                mLeftAuditNQResDetail = value;
                OnPropertyChanged(() => LeftAuditNQResDetail);
            }
        }

        private AuditNQResDetail mRightAuditNQResDetail = new AuditNQResDetail();
        /// <summary>
        /// 右页非全部已审核资源详细
        /// </summary>
        public AuditNQResDetail RightAuditNQResDetail
        {
            get { return mRightAuditNQResDetail; }
            set
            {
                mRightAuditNQResDetail = value;
                OnPropertyChanged(() => RightAuditNQResDetail);
            }
        }

        /// <summary>
        /// 获取教材
        /// </summary>
        /// <returns></returns>
        public virtual TextbookModel GetBookModel(string strBookID)
        {
            // Virtual so a derived view model can supply the book another way; this version only
            // queries the textbook data access by ID.
            return mTbDA.GetTexbooksInfoByID(strBookID);
        }

        /// <summary>
        /// 获取用户资源列表
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="strTbId"></param>
        /// <returns></returns>
        public List<UserResourceModel> GetUserResList(string strUserID, string strTbId)
        {
            return mUserResDA.GetUserResourcesList(strUserID, strTbId);
        }

        /// <summary>
        /// 获取资源列表
        /// </summary>
        /// <param name="strTbId"></param>
        /// <param name="strSort"></param>
        /// <returns></returns>
        public ResourcesModelList GetResourcesInfoByTbid(string strTbid, string strSort)
        {
            return mResDA.GetResourcesInfoByTbid(strTbid, strSort);
        }

        /// <summary>
        /// 获取章节信息
        /// </summary>
        /// <param name="strTbID"></param>
        /// <param name="nPageNum"></param>
        /// <returns>章节ID, 章节名称, 章节关键字 </returns>
        public Tuple<string, string, string> GetChapterInfo(string strTbID, int nPageNum)
        {
            Tuple.Create<string, string, string>(string.Empty, string.Empty, string.Empty);

            // Returns null rather than a tuple of empty strings when no chapter covers the page;
            // callers such as SaveUserResInfo read the items with the null-conditional operator.
            ChaptersModel chapter = mChapterDA.GetChaptersByPageNum(strTbID, nPageNum);
            if (chapter == null)
            {
                return null;
            }
            return Tuple.Create<string, string, string>(chapter.ID, chapter.Name, chapter.Keywords);
        }

        public UploadData UploadDataCallback { get; set; }

        /// <summary>
        /// 保存截屏图像到用户资源
        /// </summary>
        /// <param name="strBookID">当前教材ID</param>
        /// <param name="strTitle">资源标题</param>
        /// <param name="pageNum">当前页码</param>
        /// <param name="strChapterID">所属章节ID</param>
        /// <param name="strChapterName">所属章节名称</param>
        /// <param name="strFilePath">图片路径</param>
        /// <param name="dzwjlxID">电子文件类型ID</param>
        /// <param name="nrlxID">资源类型ID</param>
        /// <returns></returns>
        public UserResourceModel SaveCapture(string strBookID, string strTitle, int pageNum, string strChapterID, string strChapterName,
            string strFilePath, string dzwjlxID, string nrlxID, string strPos = null)
        {
            // Nothing is stored, and null is returned, unless the file exists and the book ID is
            // exactly 13 characters.
            if (!File.Exists(strFilePath) || string.IsNullOrEmpty(strBookID) || strBookID.Length != 13)
            {
                return null;
            }

            ConstantsDataAccess conDA = new ConstantsDataAccess();
            string strUserID = CommonParamter.Instance.LoginUserId;
            string strCreator = CommonParamter.Instance.UserShowName;
            string strTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            UserResourceModel userResModel = new UserResourceModel();
            userResModel.PageNum = pageNum;
            userResModel.Tbid = strBookID;
            userResModel.TbName = SELMELIO.SelvaRa.Common.TextBookInfoDataHelper.Instance.GetTextBookName(strBookID);
            userResModel.OriTreeCode = strChapterID;
            userResModel.OriTreeName = strChapterName;
            userResModel.Title = strTitle;
            // The ID is the chapter ID followed by the current time converted by SdkConstants. A
            // null chapter ID concatenates as empty, leaving only the time part.
            userResModel.ID = userResModel.OriTreeCode + SdkConstants.ConvertDateTimeToInt(DateTime.Now).ToString();
            int freYear;
            // Year is set only when the looked-up value parses as an integer; otherwise it keeps
            // the model's default.
            if (int.TryParse(conDA.GetContentEnum(1011, DateTime.Now.Year.ToString(),
                string.Empty, true), out freYear))
            {
                userResModel.Year = freYear;
            }

            string extension = Path.GetExtension(strFilePath);
            userResModel.Dzwjlx = dzwjlxID;
            userResModel.ExZynrlID = nrlxID;

            // The TSGAllow branch reads both display names from a different pair of lookup
            // categories; both branches pass the ID as the fallback argument.
            if (SdkConstants.PROJECT_BRANCH_TYPE == SELMELIO.Enums.ProjectBranchEnum.TSGAllow)
            {
                userResModel.DzwjlxName = conDA.GetContentEnum(2002, dzwjlxID, dzwjlxID, false);
                userResModel.ExZynrlName = conDA.GetContentEnum(2001, nrlxID, nrlxID, false);
            }
            else
            {
                userResModel.DzwjlxName = conDA.GetContentEnum(1014, dzwjlxID, dzwjlxID, false);
                userResModel.ExZynrlName = conDA.GetContentEnum(1020, nrlxID, nrlxID, false);
            }

            userResModel.Yhlx = conDA.GetContentEnum(1016, "教师", "A02", true);
            // The extension is looked up without its leading dot, while FileFormat below keeps the
            // dot.
            userResModel.Mtgslx = conDA.GetContentEnum(1017, extension.TrimStart('.'), string.Empty, true);
            userResModel.SourceApp = "web01";
            string filename = Path.GetFileName(strFilePath);
            // For example, OrgsPath "x", user "u1" and file "cap.png" give
            // "/my_cloud/x/u1/sys/resuser/cap.png".
            userResModel.FilePath = String.Format("/my_cloud/{0}/{1}/sys/resuser/{2}", CommonParamter.Instance.OrgsPath, strUserID, filename);
            userResModel.FileFormat = extension;
            userResModel.State = 100;

            // Always true here, because the guard at the top already required 13 characters. Rkxd
            // takes index 1, Zxxkc indexes 2–3, Nj is Rkxd followed by index 7, and Fascicule
            // indexes 8–9.
            if (userResModel.Tbid.Length == 13)
            {
                userResModel.Rkxd = userResModel.Tbid.Substring(1, 1);
                userResModel.Zxxkc = userResModel.Tbid.Substring(2, 2);
                userResModel.Nj = userResModel.Rkxd + userResModel.Tbid.Substring(7, 1);
                userResModel.Fascicule = userResModel.Tbid.Substring(8, 2);
            }

            userResModel.Creator = strUserID;
            userResModel.CreatorName = strCreator;
            userResModel.CreateTime = strTime;
            userResModel.Modifier = strUserID;
            userResModel.ModifierName = strCreator;
            userResModel.ModifyTime = strTime;
            // PosType 1 marks the record as local, so IsCloudRes reports false for a freshly
            // captured resource.
            userResModel.PosType = 1;

            userResModel.FullPath = strFilePath;
            userResModel.FileSize = UtilityHelper.GetFileSize(strFilePath);

            //文件MD5值
            Md5Helper md5 = new Md5Helper();
            userResModel.FileMd5 = md5.GetFileMd5Value(strFilePath);

            userResModel.OriTreePos = strPos;

            // The local insert happens before the background work, so the record exists locally
            // even if the upload or copy fails.
            mUserResDA.InsertUserResurce(userResModel);

            // The upload callback and file copy run on another thread, so the model is returned
            // before they finish.
            ThreadEx.Run(() =>
            {
                UploadDataCallback?.Invoke(userResModel.ID, userResModel.ExZynrlID);
                UtilityHelper.CopyFileToReference(userResModel);
            });

            return userResModel;
        }

        public void SaveUserResInfo(string Id, string tbId, int nPageNum, float left, float top, float right, float bottom)
        {
            // Missing IDs end the call before anything is written locally or remotely.
            if (string.IsNullOrEmpty(Id) || string.IsNullOrEmpty(tbId)) return;

            Tuple<string, string, string> chapterInfo = GetChapterInfo(tbId, nPageNum);

            // The page is padded to three digits. For example, page 5 with 0.1, 0.2, 0.5, 0.6
            // gives "a,005,0.1,0.2,0.5,0.6"; page 1234 keeps all four digits.
            string oriTreePos = "a," + nPageNum.ToString().PadLeft(3, '0') + "," + left + "," + top + "," + right + "," + bottom;
            string strTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            //更新本地的
            UserResourceModel model = new UserResourceModel()
            {
                ID = Id,
                OriTreePos = oriTreePos,
                OriTreeCode = chapterInfo?.Item1,
                OriTreeName = chapterInfo?.Item2,
                Keywords = chapterInfo?.Item3,
                PageNum = nPageNum,
                ModifyTime = strTime
            };
            // Always updated first, so the local position changes even when the cloud post below
            // fails.
            mUserResDA.UpdateLocalResourcePos(model);

            try
            {
                // Only records with no local copy, or with PosType 2, are posted to the server.
                if (IsCloudRes(Id))
                {
                    List<UserResourceJsonPart3Model> part3 = new List<UserResourceJsonPart3Model>();
                    part3.Add(new UserResourceJsonPart3Model()
                    {
                        ID = model.ID,
                        ModifyTime = strTime,
                        OriTreePos = oriTreePos,
                        OriTreeCode = chapterInfo?.Item1,
                        OriTreeName = chapterInfo?.Item2,
                        Keywords = chapterInfo?.Item3
                    });
                    // The server receives a one-element list serialized to JSON under the
                    // "resList" form key.
                    string part3Json = new JsonHelper().ListToJson<UserResourceJsonPart3Model>(part3);
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("resList", part3Json);
                    //保存用户资源
                    WebRequestHelper.HttpPostRequest(lanvoto.utility.WebApiConstants.SAVE_RESOURCE_URL, dict, 30000);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; the caller is not told that the cloud copy is
                // out of date.
                LogHelper.Instance.Error("更新云端资源数据失败。" + ex);
            }
            
        }

        /// <summary>
        /// 是否是云端资源
        /// </summary>
        /// <param name="resId"></param>
        /// <returns></returns>
        public bool IsCloudRes(string resId)
        {
            UserResourceModel local = mUserResDA.GetUserResourcesById(resId);
            // A resource missing from the local store is also treated as cloud-held.
            if (local == null || local?.PosType == 2)
            {
                return true;
            }
            return false;
        }

        public void GetTextBookAuditInfo(string textbookId, int pageNum, int rightPageNum)
        {
            // Outside internal use no request is made, and neither handler fires.
            if (!CommonParamter.Instance.IsInternalUse)
            {
                return;
            }

            // Each call takes a new version number. The dispatcher callbacks below compare against
            // the latest value, so page entries from a superseded call are dropped instead of
            // being mixed into the current pages.
            int requestVersion = System.Threading.Interlocked.Increment(ref mAuditRequestVersion);
            Task.Factory.StartNew(() =>
            {
                // The lock object is static, so audit requests from every instance run one at a
                // time on their worker threads.
                lock (AuditStateListLocker)
                {
                    try
                    {
                        State = 0;
                        RightState = 0;

                        CurrentPageAuditList.Clear();
                        CurrentPageAuditResList.Clear();
                        Dictionary<string, string> paramDict = new Dictionary<string, string>();

                        paramDict.Add("tb_id", textbookId);
                        paramDict.Add("tbId", textbookId);
                        // Both pages go in one field. For example, pageNum 10 and rightPageNum 11
                        // give "10,11"; the textbook ID is sent under two key spellings.
                        paramDict.Add("page", $"{pageNum},{rightPageNum}");
                        paramDict.Add("terminal_type", "0");
                        string result = HttpHelper.HttpPost(Path.Combine(lanvoto.utility.WebApiConstants.AuditHost,
                        lanvoto.utility.WebApiConstants.REVIEW_TEXTBOOK_INFO), paramDict, null, lanvoto.utility.Paramter.SecurityConst.SecurityKey);
                        if (string.IsNullOrEmpty(result))
                        {
                            LogHelper.Instance.Error("请示教材审核情况时返回空");
                            WhenDataBackErrorHandler?.Invoke("请示教材审核情况时返回空");
                            return;
                        }

                        TextBookAuditInfoRoot tbAuditInfo = JsonHelper.Instance.JsonsDeserialize<TextBookAuditInfoRoot>(result);
                        // A response that fails to deserialize counts as an error just like a
                        // non-success code; both paths report the raw result text.
                        if (tbAuditInfo == null || tbAuditInfo._APP_RESULT_OPT_CODE != AuditingHelper.SUCCESS_CODE)
                        {
                            LogHelper.Instance.Error("请示教材审核情况时返回错误:" + result);
                            WhenDataBackErrorHandler?.Invoke("请示教材审核情况时返回错误:" + result);
                            return;
                        }

                        //数据整理
                        if (tbAuditInfo.textbook != null && tbAuditInfo.textbook.page_list != null)
                        {
                            foreach (var page in tbAuditInfo.textbook.page_list)
                            {
                                // Page entries and page states are applied on the UI thread; the
                                // resource entries below are added synchronously on the worker
                                // thread.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (requestVersion != System.Threading.Volatile.Read(ref mAuditRequestVersion)) return;
                                    CurrentPageAuditList.Add(page);
                                    // A page matching both numbers only sets State, because the
                                    // left page is checked first.
                                    if (page.page == pageNum)
                                    {
                                        State = page.state;
                                    }
                                    else if (page.page == rightPageNum)
                                    {
                                        RightState = page.state;
                                    }
                                }));

                                foreach (var res in page.res_list)
                                {
                                    // The page number is copied onto each resource because it is
                                    // excluded from JSON and would otherwise stay 0.
                                    res.page = page.page;
                                    CurrentPageAuditResList.Add(res);
                                }
                            }

                            LeftAuditNQResDetail.IsLeftPage = true;

                            // State 0 means not audited, 2 in progress and 1 audited. For example,
                            // left-page resources with states 0, 1, 1, 2 give TotalResCount 4,
                            // UnCheckedResCount 1, NotAuditedResCount 1 and AuditedResCount 2.
                            LeftAuditNQResDetail.ResUnChecked = CurrentPageAuditResList.Where(r => r.page == pageNum && r.state == 0).ToList();
                            LeftAuditNQResDetail.ResNoAudited = CurrentPageAuditResList.Where(r => r.page == pageNum && r.state == 2).ToList();
                            LeftAuditNQResDetail.TotalResCount = CurrentPageAuditResList.Where(r => r.page == pageNum).Count();
                            LeftAuditNQResDetail.UnCheckedResCount = CurrentPageAuditResList.Where(r => r.page == pageNum && r.state == 0).Count();
                            LeftAuditNQResDetail.NotAuditedResCount = CurrentPageAuditResList.Where(r => r.page == pageNum && r.state == 2).Count();
                            LeftAuditNQResDetail.AuditedResCount = CurrentPageAuditResList.Where(r => r.page == pageNum && r.state == 1).Count();

                            // The right summary uses the same filters keyed on rightPageNum; if
                            // the right page has no resources, all its counts become 0 and its
                            // lists empty.
                            RightAuditNQResDetail.IsLeftPage = false;

                            RightAuditNQResDetail.ResUnChecked = CurrentPageAuditResList.Where(r => r.page == rightPageNum && r.state == 0).ToList();
                            RightAuditNQResDetail.ResNoAudited = CurrentPageAuditResList.Where(r => r.page == rightPageNum && r.state == 2).ToList();
                            RightAuditNQResDetail.TotalResCount = CurrentPageAuditResList.Where(r => r.page == rightPageNum).Count();
                            RightAuditNQResDetail.UnCheckedResCount = CurrentPageAuditResList.Where(r => r.page == rightPageNum && r.state == 0).Count();
                            RightAuditNQResDetail.NotAuditedResCount = CurrentPageAuditResList.Where(r => r.page == rightPageNum && r.state == 2).Count();
                            RightAuditNQResDetail.AuditedResCount = CurrentPageAuditResList.Where(r => r.page == rightPageNum && r.state == 1).Count();

                            // Called on the worker thread while the lock is still held.
                            WhenDataBackHandler?.Invoke();
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception in the request, parsing or summarizing is logged and
                        // passed to the error handler, and the lock is released as the block
                        // exits.
                        LogHelper.Instance.Error("请示教材审核情况时发生错误：" + ex);
                        WhenDataBackErrorHandler?.Invoke("请示教材审核情况时返回错误：" + ex);
                    }
                }
            });
        }

        /// <summary>
        /// Shared by all view model instances, unlike the per-instance version counter below.
        /// </summary>
        private static object AuditStateListLocker = new object();

        /// <summary>
        /// Incremented with Interlocked and read with Volatile, because it is written on the
        /// calling thread and read in dispatcher callbacks.
        /// </summary>
        private int mAuditRequestVersion;
    }

    /// <summary>
    /// Deserialized from the audit response; GetTextBookAuditInfo accepts it only when
    /// _APP_RESULT_OPT_CODE equals AuditingHelper.SUCCESS_CODE, and reads the pages from textbook.
    /// </summary>
    public class TextBookAuditInfoRoot
    {
        /// <summary>
        /// 请求结果编码
        /// </summary>
        public int _APP_RESULT_OPT_CODE { get; set; }

        /// <summary>
        /// 教材信息
        /// </summary>
        public AuditTextbook textbook { get; set; }
    }

    /// <summary>
    /// 教材信息
    /// </summary>
    public class AuditTextbook
    {
        /// <summary>
        /// 教材id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 教材状态:0：未全部审核；1：全部已审核
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// 教材每页列表
        /// </summary>
        public AuditPage_List[] page_list { get; set; }
    }

    /// <summary>
    /// 教材页码信息
    /// </summary>
    public class AuditPage_List
    {
        /// <summary>
        /// 教材页码数
        /// </summary>
        public int page { get; set; }

        /// <summary>
        /// 该页状态：0：未全部审核；1：全部已审核
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// 资源列表
        /// </summary>
        public AuditRes_List[] res_list { get; set; }
    }

    /// <summary>
    /// 资源信息
    /// </summary>
    public class AuditRes_List
    {
        /// <summary>
        /// 资源标识：ex_zyid（扩展资源ID）或 zyl_cl_id（资源列表中cl_id）
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 资源类型：1：教材资源；2：用户资源
        /// </summary>
        public int res_type { get; set; }
        /// <summary>
        /// 资源状态：0：资源未审核；1：资源已审核；2：资源审核中
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 章节id：这四个字段只有教材资源有
        /// </summary>
        public string chapter_id { get; set; }

        /// <summary>
        /// 章节标题
        /// </summary>
        public string chapter_name { get; set; }

        /// <summary>
        /// 资源树id
        /// </summary>
        public string parent_id { get; set; }

        /// <summary>
        /// 资源范围
        /// </summary>
        public string position { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        [JsonIgnore]
        public int page { get; set; }

        /// <summary>
        /// 扩展资源使用sort排序，客户端根据该字段排序
        /// </summary>
        public int ex_linksort { get; set; }
    }

    /// <summary>
    /// 资源审核详细情况
    /// </summary>
    public class AuditNQResDetail : BaseModel
    {
        /// <summary>
        /// 是否是左页
        /// </summary>
        public bool IsLeftPage { get; set; } = true;
        /// <summary>
        /// 本页未审核资源列表
        /// </summary>
        public List<AuditRes_List> ResUnChecked { get; set; }

        /// <summary>
        /// 本页审核中资源列表
        /// </summary>
        public List<AuditRes_List> ResNoAudited { get; set; }

        /// <summary>
        /// The four counts raise change notifications, but the two resource lists above are plain
        /// properties, so a view reading those lists relies on a count notification to refresh
        /// them.
        /// </summary>
        private int mTotalResCount;
        /// <summary>
        /// 总资源数
        /// </summary>
        public int TotalResCount
        {
            get => mTotalResCount;
            set
            {
                mTotalResCount = value;
                OnPropertyChanged(() => TotalResCount);
            }
        }

        private int mUnCheckedResCount;
        /// <summary>
        /// 未审核资源数
        /// </summary>
        public int UnCheckedResCount
        {
            get => mUnCheckedResCount;
            set
            {
                mUnCheckedResCount = value;
                OnPropertyChanged(() => UnCheckedResCount);
            }
        }

        private int mNotAuditedResCount;
        /// <summary>
        /// 审核中资源数
        /// </summary>
        public int NotAuditedResCount
        {
            get => mNotAuditedResCount;
            set
            {
                mNotAuditedResCount = value;
                OnPropertyChanged(() => NotAuditedResCount);
            }
        }

        private int mAuditedResCount;
        /// <summary>
        /// 已审核资源数
        /// </summary>
        public int AuditedResCount
        {
            get => mAuditedResCount;
            set
            {
                mAuditedResCount = value;
                OnPropertyChanged(() => AuditedResCount);
            }
        }
    }
}
