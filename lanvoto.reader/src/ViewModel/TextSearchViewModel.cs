/*
 * Holds the state behind a paged, sortable list of PDF text-search matches, and the type for one
 * match. The full match set lives in SearchResultList. RefreshDisplayUserRes copies it, sorts the
 * copy by whichever sort flag is set and cuts out one page of PAGESIZE items into
 * ShowSearchResultList on the UI dispatcher. It then recomputes TotlePage, which shows or hides
 * the paging controls, and invokes SetPagingControlCallBack. Clear resets every field, so the next
 * search starts on page one with no sort applied.
 */
using FoxitPDFSDKProLib;
using SELMELIO.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Linq;

namespace lanvoto.reader.ViewModel
{
    public class TextSearchViewModel : BaseModel
    {
        /// <summary>
        /// Items per displayed page, used both for the page count and for the offset of the current
        /// page.
        /// </summary>
        private const int PAGESIZE = 28;

        private string mTextInput;

        /// <summary>
        /// Page count written by RefreshDisplayUserRes; zero collapses the paging controls through
        /// the TotlePage setter.
        /// </summary>
        private int mTotlePage;

        /// <summary>
        /// Page numbers are one-based: page 1 maps to offset 0 in RefreshDisplayUserRes.
        /// </summary>
        private int mCurPageNum = 1;

        private Visibility mSearchTitleVisibility = Visibility.Collapsed;

        private Visibility mPageControlVisibility = Visibility.Collapsed;

        /// <summary>
        /// The four sort flags are checked in the order title ascending, title descending, position
        /// ascending, position descending, and only the first one set is applied.
        /// </summary>
        private bool mTitleSortAsc;

        private bool mTitleSortDesc;

        private bool mPosSortAsc;

        private bool mPosSortDesc;

        private string mHandledTextInput;

        private int mResultCount;

        /// <summary>
        /// Only the current page of results, refilled on the UI thread on each refresh.
        /// </summary>
        private ObservableCollection<PDFTextSearchResult> mShowSearchResultList = new ObservableCollection<PDFTextSearchResult>();

        /// <summary>
        /// The complete match set that sorting and paging read from.
        /// </summary>
        private ObservableCollection<PDFTextSearchResult> mSearchResultList = new ObservableCollection<PDFTextSearchResult>();

        /// <summary>
        /// Called with a null sender and null arguments at the end of every RefreshDisplayUserRes
        /// call.
        /// </summary>
        public EventHandler SetPagingControlCallBack { get; set; }

        /// <summary>
        /// Set back to false after a page is filled and by Clear.
        /// </summary>
        public bool IsUpdateHighLight { get; set; }

        public int TotlePage
        {
            get
            {
                return mTotlePage;
            }
            set
            {
                mTotlePage = value;
                // The page count decides whether the paging controls are shown: zero pages
                // collapses them, and any other value makes them visible.
                if (mTotlePage == 0)
                {
                    PageControlVisibility = Visibility.Collapsed;
                }
                else
                {
                    PageControlVisibility = Visibility.Visible;
                }
            }
        }

        public Visibility SearchTitleVisibility
        {
            get
            {
                return mSearchTitleVisibility;
            }
            set
            {
                mSearchTitleVisibility = value;
                OnPropertyChanged(() => SearchTitleVisibility);
            }
        }

        /// <summary>
        /// Empties both collections in place rather than replacing them, and clears every sort
        /// flag, which leaves results in their stored order.
        /// </summary>
        internal void Clear()
        {
            CurPageNum = 1;
            TotlePage = 0;
            ShowSearchResultList.Clear();
            SearchResultList.Clear();
            HandledTextInput = "";
            IsUpdateHighLight = false;
            TitleSortAsc = false;
            TitleSortDesc = false;
            PosSortAsc = false;
            PosSortDesc = false;
            TextInput = "";
            ResultCount = 0;
        }

        public Visibility PageControlVisibility
        {
            get
            {
                return mPageControlVisibility;
            }
            // Private, so the TotlePage setter is the only thing that drives this visibility.
            private set
            {
                mPageControlVisibility = value;
                OnPropertyChanged((() => PageControlVisibility));
            }
        }

        public int CurPageNum
        {
            get
            {
                return mCurPageNum;
            }
            set
            {
                mCurPageNum = value;
                OnPropertyChanged((() => CurPageNum));
            }
        }
        /// <summary>
        /// 标题升序
        /// </summary>
        public bool TitleSortAsc
        {
            get
            {
                return mTitleSortAsc;
            }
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
            get
            {
                return mTitleSortDesc;
            }
            set
            {
                mTitleSortDesc = value;
                OnPropertyChanged(() => TitleSortDesc);
            }
        }
        /// <summary>
        /// 位置升序
        /// </summary>
        public bool PosSortAsc
        {
            get
            {
                return mPosSortAsc;
            }
            set
            {
                mPosSortAsc = value;
                OnPropertyChanged(() => PosSortAsc);
            }
        }
        /// <summary>
        /// 位置降序
        /// </summary>
        public bool PosSortDesc
        {
            get
            {
                return mPosSortDesc;
            }
            set
            {
                mPosSortDesc = value;
                OnPropertyChanged(() => PosSortDesc);
            }
        }
        /// <summary>
        /// 输入框文字
        /// </summary>
        public string TextInput { get { return mTextInput; } set { mTextInput = value; OnPropertyChanged(() => TextInput); } }
        /// <summary>
        /// 已搜索输入框文字
        /// </summary>
        public string HandledTextInput { get { return mHandledTextInput; } set { mHandledTextInput = value; OnPropertyChanged(() => HandledTextInput); } }
        /// <summary>
        /// 已搜索匹配结果数量
        /// </summary>
        public int ResultCount
        {
            get
            {
                return mResultCount;
            }
            set
            {
                mResultCount = value;
                OnPropertyChanged(() => ResultCount);
            }
        }

        /// <summary>
        /// Rebuilds the visible page from the full result set using the current sort flags and
        /// CurPageNum.
        /// </summary>
        public void RefreshDisplayUserRes()
        {
            try
            {
                // Invoke is synchronous, so the page list is empty before sorting starts on the
                // calling thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The return here leaves only this lambda; the method then goes on to the
                    // result-set check.
                    if (mShowSearchResultList == null)
                    {
                        mShowSearchResultList = new ObservableCollection<PDFTextSearchResult>();
                        return;
                    }
                    mShowSearchResultList.Clear();
                }));
                // With no results it returns with the page list already cleared, and TotlePage is
                // left unchanged; the finally block still runs the callback.
                if (mSearchResultList == null || mSearchResultList.Count == 0)
                {
                    return;
                }

                // Sorting works on this copy, so the order of SearchResultList itself is never
                // changed.
                IEnumerable<PDFTextSearchResult> lstUserResTemp = mSearchResultList.ToList();
                if (TitleSortAsc)
                {
                    lstUserResTemp = lstUserResTemp.OrderBy(a => a.Text).ToList();
                }
                else if (TitleSortDesc)
                {
                    lstUserResTemp = lstUserResTemp.OrderByDescending(a => a.Text).ToList();
                }
                else if (PosSortAsc)
                {
                    lstUserResTemp = lstUserResTemp.OrderBy(a => a.TextPageIndex).ToList();
                }
                else if (PosSortDesc)
                {
                    lstUserResTemp = lstUserResTemp.OrderByDescending(a => a.TextPageIndex).ToList();
                }

                // Ceiling division by a remainder check: 60 results gives 60 % 28 = 4, so
                // TotlePage = 60 / 28 + 1 = 3, while 56 results gives exactly 2.
                var pageMod = lstUserResTemp.Count() % PAGESIZE;
                TotlePage = pageMod > 0 ? (lstUserResTemp.Count() / PAGESIZE + 1) : (lstUserResTemp.Count() / PAGESIZE);
                // CurPageNum of 1 or less, including zero or negatives, starts at offset 0; page 3
                // starts at (3 - 1) * 28 = 56.
                int index = CurPageNum <= 1 ? 0 : ((CurPageNum - 1) * PAGESIZE);
                // A page past the last one yields an empty slice; with 60 results, page 3 takes
                // the 4 items from offset 56. The query is deferred and runs in the foreach on the
                // dispatcher.
                lstUserResTemp = lstUserResTemp.Skip(index).Take(PAGESIZE);
                if (lstUserResTemp != null)
                {
                    // Items are added on the UI thread because ShowSearchResultList raises change
                    // notifications to bound controls.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (var item in lstUserResTemp)
                        {
                            ShowSearchResultList.Add(item);
                        }
                        IsUpdateHighLight = false;
                    }));
                }

            }
            finally
            {
                // Runs after every refresh, including the empty-result return and any exception.
                if (SetPagingControlCallBack != null)
                {
                    SetPagingControlCallBack(null, null);
                }
            }

        }


        /// <summary>
        /// Replacing the collection raises a change notification, while RefreshDisplayUserRes fills
        /// the existing instance instead.
        /// </summary>
        public ObservableCollection<PDFTextSearchResult> ShowSearchResultList
        {
            get { return mShowSearchResultList; }
            set
            {
                mShowSearchResultList = value;
                OnPropertyChanged((() => ShowSearchResultList));
            }
        }
        public ObservableCollection<PDFTextSearchResult> SearchResultList
        {
            get { return mSearchResultList; }
            set
            {
                mSearchResultList = value;
                OnPropertyChanged((() => SearchResultList));
            }
        }
    }

    /// <summary>
    /// One search match: the matched text, its page index, which the position sorts use, a page
    /// label, and the raw FindResult from the Foxit SDK.
    /// </summary>
    public class PDFTextSearchResult : BaseModel
    {
        private string mText;
        private int mTextPageIndex;
        private string mTextPage;
        /// <summary>
        /// The FindResult passed in for this match, stored without any changes.
        /// </summary>
        private FindResult mSearchResult;

        /// <summary>
        /// 搜索文字
        /// </summary>
        public string Text
        {
            get
            {
                return mText;
            }
            set
            {
                mText = value;
                OnPropertyChanged(() => Text);
            }
        }
        /// <summary>
        /// 搜索页码
        /// </summary>
        public int TextPageIndex
        {
            get
            {
                return mTextPageIndex;
            }
            set
            {
                mTextPageIndex = value;
                OnPropertyChanged(() => TextPageIndex);
            }
        }
        /// <summary>
        /// 搜索位置
        /// </summary>
        public string TextPage
        {
            get
            {
                return mTextPage;
            }
            set
            {
                mTextPage = value;
                OnPropertyChanged(() => TextPage);
            }
        }
        /// <summary>
        /// 搜索原始数据
        /// </summary>
        public FindResult SearchResult
        {
            get
            {
                return mSearchResult;
            }
            set
            {
                mSearchResult = value;
                OnPropertyChanged(() => SearchResult);
            }
        }
    }
}
