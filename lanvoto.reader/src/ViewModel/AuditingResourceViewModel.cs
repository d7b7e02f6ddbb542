/*
 * Holds the state behind the merged-resource audit list: sort flags, paging numbers and the bound
 * AuditViewList. A refresh posts the textbook id to the audit service on a background task. It
 * then clears and refills the list on the UI thread with the chapters of the first returned
 * textbook, in Id order. Each refresh takes a new batch number, and UI updates from an older batch
 * are dropped, so overlapping refreshes do not mix their results. The public RefreshResourceData
 * overload stores the textbook and page context before it refreshes.
 */
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Utilities;
using lanvoto.dao;
using lanvoto.models;
using lanvoto.reader.Common;
using lanvoto.utility;
using lanvoto.utility.Paramter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace lanvoto.reader.ViewModel
{
    /// <summary>
    /// 融合资源审核视图
    /// </summary>
    public class AuditingResourceViewModel : BaseModel
    {
        /// <summary>
        /// 每页显示条数
        /// </summary>
        public static readonly int PAGESIZE = 20;

        /// <summary>
        /// 教材ID
        /// </summary>
        public string TextBookId { get; set; }

        /// <summary>
        /// Left and right textbook page numbers and the double-page flag; the public
        /// RefreshResourceData overload sets all three.
        /// </summary>
        public int CurrentTextBookPageNum { get; set; }

        public int CurrentTextBookRightPageNum { get; set; }

        public bool IsDoubleSheet { get; set; } = true;

        /// <summary>
        /// 审核数据库操作类
        /// </summary>
        private AuditModelDataAccess mAuditModelDataAccess = new AuditModelDataAccess();

        #region attributes
        /// <summary>
        /// 标题升序
        /// </summary>
        private bool mTitleSortAsc = true;
        /// <summary>
        /// 标题降序
        /// </summary>
        private bool mTitleSortDesc;
        /// <summary>
        /// 总页码
        /// </summary>
        private int mTotlePage = 0;
        /// <summary>
        /// 当前页
        /// </summary>
        private int mCurPageNum = 1;
        /// <summary>
        /// 没有数据提示
        /// </summary>
        private bool mShowNoDataMessage;
        /// <summary>
        /// 创建时间升序
        /// </summary>
        private bool mTimeSortAsc;
        /// <summary>
        /// 创建时间降序
        /// </summary>
        private bool mTimeSortDesc;
        /// <summary>
        /// 文件大小升序
        /// </summary>
        private bool mSizeSortAsc;
        /// <summary>
        /// 文件大小降序
        /// </summary>
        private bool mSizeSortDesc;
        /// <summary>
        /// 审核列表数据绑定
        /// </summary>
        private AuditViewList mAuditModelList = new AuditViewList();
        /// <summary>
        /// 刷新批次号
        /// </summary>
        private int mRefreshVersion;
        #endregion

        #region properties

        public static void UpdateAuditData(string tbId)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() => { });
        }
        /// <summary>
        /// 同意对应的html页面中代码的当前页==List的index
        /// </summary>
        public int CurPageNum
        {
            get { return mCurPageNum; }
            // The setter raises change notification; RefreshResourceData writes mCurPageNum
            // directly, so its reset to 1 there does not notify.
            set
            {
                mCurPageNum = value;
                OnPropertyChanged(() => CurPageNum);
            }
        }

        /// <summary>
        /// 没有数据提示
        /// </summary>
        public bool ShowNoDataMessage
        {
            get { return mShowNoDataMessage; }
            set
            {
                mShowNoDataMessage = value;
                OnPropertyChanged(() => ShowNoDataMessage);
            }
        }

        /// <summary>
        /// 设置分页控件或根据需求取消
        /// </summary>
        public Action SetPagingControlCallBack { get; set; }

        /// <summary>
        /// 总页码
        /// </summary>
        public int TotlePage
        {
            get { return mTotlePage; }
            // Unlike the other properties, TotlePage raises no change notification.
            set
            {
                mTotlePage = value;
            }
        }

        /// <summary>
        /// 标题升序
        /// </summary>
        public bool TitleSortAsc
        {
            get { return mTitleSortAsc; }
            set
            {
                mTitleSortAsc = value;
                OnPropertyChanged(() => TitleSortAsc);
            }
        }
        /// <summary>
        /// 标题降序
        /// </summary>
        public bool TitleSortDesc
        {
            get { return mTitleSortDesc; }
            set
            {
                mTitleSortDesc = value;
                OnPropertyChanged(() => TitleSortDesc);
            }
        }

        /// <summary>
        /// 创建时间升序
        /// </summary>
        public bool TimeSortAsc
        {
            get { return mTimeSortAsc; }
            set
            {
                mTimeSortAsc = value;
                OnPropertyChanged(() => TimeSortAsc);
            }
        }

        /// <summary>
        /// 创建时间降序
        /// </summary>
        public bool TimeSortDesc
        {
            get { return mTimeSortDesc; }
            set
            {
                mTimeSortDesc = value;
                OnPropertyChanged(() => TimeSortDesc);
            }
        }

        /// <summary>
        /// 文件大小升序
        /// </summary>
        public bool SizeSortAsc
        {
            get { return mSizeSortAsc; }
            set
            {
                mSizeSortAsc = value;
                OnPropertyChanged(() => SizeSortAsc);
            }
        }

        /// <summary>
        /// 文件大小降序
        /// </summary>
        public bool SizeSortDesc
        {
            get { return mSizeSortDesc; }
            set
            {
                mSizeSortDesc = value;
                OnPropertyChanged(() => SizeSortDesc);
            }
        }
        /// <summary>
        /// 审核列表数据
        /// </summary>
        public AuditViewList AuditModelList
        {
            get { return mAuditModelList; }
            set
            {
                mAuditModelList = value;
                OnPropertyChanged(() => AuditModelList);
            }
        }
        #endregion

        #region interface
        /// <summary>
        /// 刷新资源列表
        /// </summary>
        internal void RefreshResourceData()
        {
            // The atomic increment gives this refresh a distinct batch number even when refreshes
            // start on different threads. Each UI callback compares its number with the latest one
            // before it touches the list.
            var version = System.Threading.Interlocked.Increment(ref mRefreshVersion);
            Task.Factory.StartNew(() =>{
                //--增加try catch，防止线程异常影响cef主线程
                try
                {
                    //资源总数
                    mTotlePage = 1;
                    // Both paging fields are reset through their backing fields, without
                    // notifications.
                    mCurPageNum = 1;
                    //清空原有的审核List数据
                    Application.Current.Dispatcher.Invoke((Action)(() => {
                        // Invoke waits, so the clear finishes before any chapter is queued; the
                        // list is cleared only if no newer refresh has started.
                        if (version == System.Threading.Volatile.Read(ref mRefreshVersion))
                            AuditModelList.Clear();
                    }));

                    // The request goes to the audit host's textbook-overview endpoint with tb_id
                    // and terminal_type "0", and passes SecurityConst.SecurityKey to HttpPost.
                    var targetUrl = string.Format("{0}{1}",
                        WebApiConstants.AuditHost,
                        WebApiConstants.AUDIT_TEXTBOOK_OVERVIEW);

                    var reqData = new System.Collections.Generic.Dictionary<string, string>();
                    reqData.Add("tb_id", TextBookId);
                    reqData.Add("terminal_type", "0");
                    var resData = SELMELIO.SelvaRa.Common.HttpHelper.HttpPost(targetUrl, reqData, null, SecurityConst.SecurityKey);

                    // An empty response ends the refresh without logging, leaving the list as the
                    // clear above left it.
                    if (string.IsNullOrEmpty(resData))
                    {
                        return;
                    }

                    var auditViewRoot = JsonHelper.Instance.JsonsDeserialize<AuditViewRoot>(resData);

                    // A missing body, or a result code other than AuditingHelper.SUCCESS_CODE, is
                    // logged together with the raw response.
                    if (auditViewRoot == null || auditViewRoot._APP_RESULT_OPT_CODE != AuditingHelper.SUCCESS_CODE)
                    {
                        LogHelper.Instance.Error("请求出错" + resData);
                        return;
                    }
                    // Only the first entry of textbook_list is used, because the break ends the
                    // loop after it. A null textbook_list or chapter_list throws, and the catch
                    // below logs it.
                    foreach (var t in auditViewRoot.textbook_list)
                    {
                        // Chapters are queued in ascending Id order, and BeginInvoke runs them in
                        // that order. Each add is dropped if a newer refresh has started.
                        foreach (var au in t.chapter_list.OrderBy((a => a.Id)))
                        {
                            //添加审核List数据并前端刷新状态
                            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                if (version == System.Threading.Volatile.Read(ref mRefreshVersion))
                                    AuditModelList.Add(au);
                            }));
                        }
                        break;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("请示出错" + ex.ToString());
                }
                return;
            });
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        internal void IniData()
        {
            // Resets to the first page, then refreshes using the TextBookId already stored.
            CurPageNum = 1;
            this.RefreshResourceData();
        }

        /// <summary>
        /// 刷新资源信息
        /// </summary>
        /// <param name="tbid"></param>
        public void RefreshResourceData(String tbId,int pageNumLeft, int pageNumRight,bool isDoubleSheet=true)
        {
            // Stores the textbook and page context, then reloads from page 1.
            TextBookId = tbId;
            CurrentTextBookPageNum = pageNumLeft;
            CurrentTextBookRightPageNum = pageNumRight;
            IsDoubleSheet = isDoubleSheet;
            CurPageNum = 1;
            RefreshResourceData();
        }
        #endregion
    }
}
