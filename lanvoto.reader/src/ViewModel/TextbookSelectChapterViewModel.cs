/*
 * Supports choosing a textbook by filtering it through three lists (XD, XK and LY) and then
 * picking a chapter from that book's chapter tree. InitData fills the three lists and their
 * selections first, then loads every textbook and filters it against those selections into
 * BookLst, then builds the chapter tree for SelectBookInfo. Each step reads the state the previous
 * one left behind, so the order matters. A 13-character textbook id holds the three filter keys at
 * fixed positions, read both when restoring a selection and when filtering. Every property raises
 * a change notification for a bound view, and the public methods let the view re-filter, refresh
 * XK after an XD change, rebuild chapters or restore a selection.
 */
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace lanvoto.reader.ViewModel
{
    /// <summary>
    /// 教材选教章节
    /// </summary>
    public class TextbookSelectChapterViewModel : BaseModel
    {
        public TextbookSelectChapterViewModel()
        {
            // Both collections start empty rather than null, so FilterTextBookData, SetChapterList
            // and GetChaptersByTbId can call Clear before InitData has loaded anything.
            mBookLst = new ObservableCollection<TextBookInfoModel>();
            mChapterList = new ChaptersModelList();
        }

        #region 属性
        /// <summary>
        /// 学段List
        /// </summary>
        private MetaList mXDLst = null;

        public MetaList XDLst
        {
            get { return mXDLst; }
            set
            {
                mXDLst = value;
                // Each setter assigns and then notifies, even when the new value equals the old
                // one, so a bound view always refreshes after an assignment.
                this.OnPropertyChanged(() => this.XDLst);
            }
        }

        /// <summary>
        /// 选中的学段
        /// </summary>
        private MetaModel mSelectXD = null;

        public MetaModel SelectXD
        {
            get { return mSelectXD; }
            set
            {
                mSelectXD = value;
                this.OnPropertyChanged(() => this.SelectXD);
            }
        }

        /// <summary>
        /// 学科List
        /// </summary>
        private MetaList mXKLst = null;

        public MetaList XKLst
        {
            get { return mXKLst; }
            set
            {
                mXKLst = value;
                this.OnPropertyChanged(() => this.XKLst);
            }
        }

        /// <summary>
        /// 选中的学科
        /// </summary>
        private MetaModel mSelectXK = null;

        public MetaModel SelectXK
        {
            get { return mSelectXK; }
            set
            {
                mSelectXK = value;
                this.OnPropertyChanged(() => this.SelectXK);
            }
        }

        /// <summary>
        /// 来源：依各省情况，可能是出版社，书商，地区
        /// </summary>
        private MetaList mLYLst = null;

        public MetaList LYLst
        {
            get { return mLYLst; }
            set
            {
                mLYLst = value;
                this.OnPropertyChanged(() => this.LYLst);
            }
        }

        /// <summary>
        /// 选择的出版社
        /// </summary>
        private MetaModel mSelectLY = null;

        public MetaModel SelectLY
        {
            get { return mSelectLY; }
            set
            {
                mSelectLY = value;
                this.OnPropertyChanged(() => this.SelectLY);
            }
        }

        /// <summary>
        /// 教材列表
        /// </summary>
        private ObservableCollection<TextBookInfoModel> mBookLst = null;

        public ObservableCollection<TextBookInfoModel> BookLst
        {
            get { return mBookLst; }
            set { mBookLst = value; this.OnPropertyChanged(() => this.BookLst); }
        }

        /// <summary>
        /// 选中的教材
        /// </summary>
        private TextBookInfoModel mSelectBookInfo = null;

        public TextBookInfoModel SelectBookInfo
        {
            get { return mSelectBookInfo; }
            set
            {
                mSelectBookInfo = value;
                this.OnPropertyChanged(() => this.SelectBookInfo);
            }
        }

        /// <summary>
        /// 章节目录
        /// </summary>
        private ChaptersModelList mChapterList = null;

        public ChaptersModelList ChapterList
        {
            get { return mChapterList; }
            set { mChapterList = value; this.OnPropertyChanged(() => this.ChapterList); }
        }

        /// <summary>
        /// 选中的章节
        /// </summary>
        private ChaptersModel mSelectChapter = null;

        public ChaptersModel SelectChapterInfo
        {
            get { return this.mSelectChapter; }
            set
            {
                mSelectChapter = value;
                this.OnPropertyChanged(() => this.SelectChapterInfo);
            }
        }
        #endregion

        /// <summary>
        /// 所有教材信息
        /// </summary>
        private List<TextBookInfoModel> mALlTextBookInfo = new List<TextBookInfoModel>();

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="strTbid">教材id</param>
        /// <param name="strChapterid">章节id</param>
        public void InitData(string strTbid, string strChapterid, bool onlyShowActivedXdXkLy = false, bool onlyShowActivedBook = false, List<string> activedbooksId = null)
        {
            // Order matters: textbook filtering reads SelectXD, SelectXK and SelectLY set by the
            // first call, and SetChapterList reads the SelectBookInfo chosen by the second.
            InitComboxData(strTbid, onlyShowActivedXdXkLy);
            InitTextbookData(strTbid, onlyShowActivedBook, activedbooksId);
            SetChapterList(strChapterid);
        }


        /// <summary>
        /// 初始化下拉框列表
        /// </summary>
        private void InitComboxData(string strTbid, bool onlyShowActivedXdXkLy)
        {
            string strInitXD = string.Empty;
            string strInitXK = string.Empty;
            string strInitLY = string.Empty;

            // Only a 13-character id is split. Substring(1,1) takes the second character as the XD
            // key, Substring(2,2) the third and fourth as XK, and Substring(4,3) the fifth to
            // seventh as LY. Any other length leaves all three keys empty.
            if (!string.IsNullOrEmpty(strTbid) && strTbid.Length == 13)
            {
                strInitXD = strTbid.Substring(1, 1);
                strInitXK = strTbid.Substring(2, 2);
                strInitLY = strTbid.Substring(4, 3);
            }

            // The user's own XD and XK act as defaults only in the authorized mode, and only when
            // the textbook id did not supply a key. LY has no such default.
            if (onlyShowActivedXdXkLy)
            {
                if (string.IsNullOrEmpty(strInitXD))
                {
                    strInitXD = CommonParamter.Instance.UserXD;
                }

                if (string.IsNullOrEmpty(strInitXK))
                {
                    strInitXK = CommonParamter.Instance.UserXK;
                }
            }


            #region 初始化学段List
            // In authorized mode the list is narrowed to CommonParamter's authorized XD ids;
            // otherwise the full list for the same constant type is loaded.
            if (onlyShowActivedXdXkLy)
            {
                XDLst = CommonHandle.GetAuthorizeConstData(1007, "学段", CommonParamter.Instance.lstAuthorizeXD);
            }
            else
            {
                XDLst = CommonHandle.GetConstData(1007, "学段");
            }


            // A key that is missing from the list falls back to the first entry, so an id from an
            // unauthorized XD still leaves some XD selected.
            if (!string.IsNullOrEmpty(strInitXD) && XDLst.Any(a => a.Id == strInitXD))
            {
                SelectXD = XDLst.Where(a => a.Id == strInitXD).FirstOrDefault();
            }
            else
            {
                SelectXD = XDLst.FirstOrDefault();
            }
            #endregion

            #region 初始化学科List
            // When a specific XD is selected, RefreshOnlyXKsByXD builds a cascaded XK list and may
            // already choose SelectXK. The selection below can then override it with the key from
            // the id. With the "-100" entry selected, the whole (or authorized) XK list is used
            // instead.
            if (SelectXD.Id != "-100")
            {
                RefreshOnlyXKsByXD(SelectXD.Id, onlyShowActivedXdXkLy);
            }
            else if (onlyShowActivedXdXkLy)
            {
                XKLst = CommonHandle.GetAuthorizeConstData(1009, "学科", CommonParamter.Instance.lstAuthorizeXK);
            }
            else
            {
                XKLst = CommonHandle.GetConstData(1009, "学科");
            }


            // This runs after the XK list is rebuilt, so the key from the id is only honoured if
            // it survived the XD cascade.
            if (!string.IsNullOrEmpty(strInitXK) && XKLst.Any(a => a.Id == strInitXK))
            {
                SelectXK = XKLst.Where(a => a.Id == strInitXK).FirstOrDefault();
            }
            else
            {
                SelectXK = XKLst.FirstOrDefault();
            }
            #endregion

            #region 初始化来源列表
            if (onlyShowActivedXdXkLy)
            {
                LYLst = CommonHandle.GetAuthorizeConstData(1012, "出版社", CommonParamter.Instance.lstAuthorizePublisher);
            }
            else
            {
                LYLst = CommonHandle.GetConstData(1012, "出版社");
            }


            // Same rule as XD and XK: an exact id match wins, otherwise the first entry is used.
            if (!string.IsNullOrEmpty(strInitLY) && LYLst.Any(a => a.Id == strInitLY))
            {
                SelectLY = LYLst.Where(a => a.Id == strInitLY).FirstOrDefault();
            }
            else
            {
                SelectLY = LYLst.FirstOrDefault();
            }
            #endregion
        }

        /// <summary>
        /// 初始化教材列表
        /// </summary>
        private void InitTextbookData(string strTbid, bool onlyShowActivedBook, List<string> activedbooksId)
        {
            #region 获取所有的教材信息
            TextBookInfoDataAccess textbookinfo = new TextBookInfoDataAccess();
            mALlTextBookInfo = textbookinfo.GetAllTextBookInfo();
            #endregion

            // A null result leaves an empty cache and returns before filtering, so BookLst and
            // SelectBookInfo keep whatever they held before this call.
            if (mALlTextBookInfo == null)
            {
                mALlTextBookInfo = new List<TextBookInfoModel>();
                return;
            }
            // For this project branch the fixed SdkConstants.ShowBookLst whitelist takes priority,
            // and onlyShowActivedBook and activedbooksId are ignored.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.宁夏教育厅)
            {
                mALlTextBookInfo = mALlTextBookInfo.Where(a => SdkConstants.ShowBookLst.Contains(a.Id)).ToList();
            }
            else if (onlyShowActivedBook)
            {
                // A null list of activated ids in activated-only mode means no textbook is shown
                // at all, not that every textbook is shown.
                if (activedbooksId == null)
                {
                    mALlTextBookInfo.Clear();
                }
                else
                {
                    mALlTextBookInfo = mALlTextBookInfo.Where(p => activedbooksId.Any(o => o == p.Id)).ToList();
                }
            }

            this.FilterTextBookData();

            // If strTbid is not among the filtered books, SelectBookInfo becomes null, and the
            // later SetChapterList then clears the chapters.
            if (!string.IsNullOrEmpty(strTbid))
            {
                SelectBookInfo = BookLst.Where(a => a.Id == strTbid).FirstOrDefault();
            }
            else
            {
                SelectBookInfo = BookLst.FirstOrDefault();
            }
        }

        /// <summary>
        /// 筛选教材
        /// </summary>
        public void FilterTextBookData()
        {
            // The list is copied so that the filters narrow the copy and the full cache in
            // mALlTextBookInfo survives for later re-filtering.
            List<TextBookInfoModel> lst = new List<TextBookInfoModel>(mALlTextBookInfo);
            // An XD, XK or LY selection of null or "-100" adds no filter. Otherwise the same fixed
            // positions used for parsing in InitComboxData must match, e.g. a book id whose second
            // character differs from SelectXD.Id is dropped.
            if (this.SelectXD != null && this.SelectXD.Id != "-100")
            {
                lst = lst.Where(a => a.Id.Substring(1, 1) == this.SelectXD.Id).ToList();
            }
            if (this.SelectXK != null && this.SelectXK.Id != "-100")
            {
                lst = lst.Where(a => a.Id.Substring(2, 2) == this.SelectXK.Id).ToList();
            }
            if (this.SelectLY != null && this.SelectLY.Id != "-100")
            {
                lst = lst.Where(a => a.Id.Substring(4, 3) == this.SelectLY.Id).ToList();
            }

            // A new collection is assigned rather than the old one refilled, so the view gets one
            // BookLst change notification, and the books are ordered by id.
            this.BookLst = new ObservableCollection<TextBookInfoModel>(lst.OrderBy(a => a.Id));

            // With no books left the chapter tree is cleared, but SelectBookInfo is not reset
            // here.
            if (this.BookLst.Count == 0)
            {
                this.ChapterList.Clear();
            }
        }

        /// <summary>
        /// 重设章节列表
        /// </summary>
        /// <param name="strInitChapterid">需选择的章节id</param>
        public void SetChapterList(string strInitChapterid = "")
        {
            // This reads the backing field directly. A null book leaves the chapter tree empty.
            if (this.mSelectBookInfo == null)
            {
                this.ChapterList.Clear();
                return;
            }
            GetChaptersByTbId(this.mSelectBookInfo.Id, strInitChapterid);
        }

        /// <summary>
        /// 获取特定教材的章节目录
        /// </summary>
        private void GetChaptersByTbId(string strTbId, string strInitChapterid)
        {
            // The tree is cleared before loading, so a failed or empty lookup never leaves the
            // previous book's chapters visible.
            this.ChapterList.Clear();

            ChaptersDataAccess chapter = new ChaptersDataAccess();
            ChaptersModelList chapterList = chapter.GetChaptersByTbId(strTbId);


            if (chapterList == null || chapterList.Count == 0)
            {
                this.ChapterList.Clear();
                return;
            }

            foreach (ChaptersModel item in chapterList)
            {
                // A chapter counts as a root when its PId is empty or "0". Only roots go into
                // ChapterList, after their descendants have been linked to them through
                // ParentChapter.
                if (string.IsNullOrEmpty(item.PId) || item.PId == "0")
                {
                    ForeachPropertyNode(chapterList, item, item.ID);

                    this.ChapterList.Add(item);
                }

                //初始化选中的章节
                if (!string.IsNullOrEmpty(strInitChapterid))
                {
                    // Selection is matched against every chapter, not only roots, so a nested
                    // chapter id can be marked IsSelected as well.
                    if (strInitChapterid == item.ID)
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }


        /// <summary>
        /// Walks the flat list depth-first. For each chapter whose PId equals id it sets
        /// ParentChapter to node and then recurses with that child's own ID, so a three-level chain
        /// A→B→C links B to A and C to B.
        /// </summary>
        private void ForeachPropertyNode(ChaptersModelList list, ChaptersModel node, string id)
        {
            if (list == null) return;

            List<ChaptersModel> clist = list.Where(x => x.PId == id).ToList<ChaptersModel>();
            if (clist.Count >= 0)
            {
                foreach (var item in clist)
                {
                    item.ParentChapter = node;
                    ForeachPropertyNode(list, item, item.ID);
                }
            }
        }

        /// <summary>
        /// 获取选中章节的ID以及子章节的ID
        /// </summary>
        public List<string> GetSelectedChapterAndChildIDs(ChaptersModel currentChapter)
        {
            // Returns an empty list for a null chapter or one with no ID, so callers never receive
            // null.
            List<string> ids = new List<string>();

            if (currentChapter == null || string.IsNullOrEmpty(currentChapter.ID))
            {
                return ids;
            }

            string id = currentChapter.ID;
            ids.Add(id);

            ChaptersModelList subChapterList = currentChapter.SubChaptersList;
            if (subChapterList.Count >= 0)
            {
                // Ids are collected pre-order through SubChaptersList: for A with children B
                // (which has child C) and D, the result is A, B, C, D.
                foreach (ChaptersModel item in subChapterList)
                {
                    List<string> cids = this.GetSelectedChapterAndChildIDs(item);
                    ids.AddRange(cids);
                }
            }
            return ids;
        }

        /// <summary>
        /// 清除章节数据
        /// </summary>
        public void ClearChapterInfo()
        {
            // Chapters are cleared only when no textbook is selected. With a book selected the
            // call does nothing.
            if (this.SelectBookInfo == null)
            {
                this.ChapterList.Clear();
            }
        }

        /// <summary>
        /// 根据学段刷新学科
        /// </summary>
        /// <param name="xdId">学段Id</param>
        /// <param name="onlyShowActivedXdXkLy"></param>
        public void RefreshOnlyXKsByXD(string xdId, bool onlyShowActivedXdXkLy)
        {
            //备份当前的学科列表(有授权的显示授权的)
            MetaList lstConstData = new MetaList();

            // The source list is loaded the same way as in InitComboxData, so in authorized mode
            // the cascaded result can only contain authorized XK entries.
            if (onlyShowActivedXdXkLy)
            {
                lstConstData = CommonHandle.GetAuthorizeConstData(1009, "学科", CommonParamter.Instance.lstAuthorizeXK);
            }
            else
            {
                lstConstData = CommonHandle.GetConstData(1009, "学科");
            }

            MetaList xks = new MetaList();

            ConstDatasHelper constdataHelper = new ConstDatasHelper();
            Dictionary<string, string> xds = constdataHelper.GetXDs();
            // Cascading happens only for a non-empty xdId that ConstDatasHelper knows. Otherwise
            // the unfiltered source list is used as is.
            if (!String.IsNullOrEmpty(xdId) && xds != null && xds.ContainsKey(xdId))
            {
                #region 添加头部学科
                // The "-100" entry is placed first, so it stays at the head of the cascaded list.
                var searchItem = lstConstData.Where(o => o.Id == "-100");
                if (searchItem != null && searchItem.Count() > 0)
                {
                    xks.Add(searchItem.First());
                }
                #endregion

                // The cascade dictionary decides which entries are kept, by key, while the result
                // keeps the order of the source list rather than the dictionary's order.
                Dictionary<string, string> items = constdataHelper.GetXDCascadeXK(xdId);
                if (items != null && items.Count > 0)
                {
                    foreach (MetaModel item in lstConstData)
                    {
                        if (items.ContainsKey(item.Id))
                        {
                            xks.Add(item);
                        }
                    }
                }

                #region 添加信息科技
                // The "91" entry is appended last whenever the source list has it, even if the
                // cascade left it out. The check before adding keeps it from appearing twice.
                var searchItem2 = lstConstData.Where(o => o.Id == "91");
                if (searchItem2 != null && searchItem2.Count() > 0)
                {
                    //判断是否已经添加，添加过不重复添加
                    //没添加则添加
                    if (xks.FirstOrDefault(m => m.Id == "91") == null)
                    {
                        xks.Add(searchItem2.First());
                    }
                }
                #endregion
            }
            else
            {
                xks = lstConstData;
            }

            // The current XK id is captured before XKLst is replaced, so a selection that still
            // exists in the new list is kept, and otherwise the first entry is chosen.
            string strCurid = this.SelectXK?.Id;
            var b = xks.Any(a => a.Id == strCurid);

            this.XKLst = xks;
            if (b)
            {
                this.SelectXK = xks.Where(a => a.Id == strCurid).FirstOrDefault();
            }
            else
            {
                this.SelectXK = xks.FirstOrDefault();
            }
        }

        public void RestInfo(string strTbid, string strChapterid)
        {
            // An id that is not exactly 13 characters resets every selection to its list's first
            // entry and reloads the chapters with nothing preselected.
            if (string.IsNullOrEmpty(strTbid) || strTbid.Length != 13)
            {
                this.SelectXD = XDLst.FirstOrDefault();
                this.SelectXK = XKLst.FirstOrDefault();
                this.SelectLY = LYLst.FirstOrDefault();

                this.SelectBookInfo = BookLst.FirstOrDefault();

                this.SetChapterList("");
                return;
            }

            //初始化学段
            string strInitXD = strTbid.Substring(1, 1);
            // Unlike InitComboxData, this only reselects within the current lists: XKLst is not
            // rebuilt for the new XD, so a key missing from the current XKLst falls back to its
            // first entry.
            if (XDLst.Any(a => a.Id == strInitXD))
            {
                this.SelectXD = XDLst.Where(a => a.Id == strInitXD).FirstOrDefault();
            }
            else
            {
                this.SelectXD = XDLst.FirstOrDefault();
            }

            //初始化学科
            string strInitXK = strTbid.Substring(2, 2);
            if (XKLst.Any(a => a.Id == strInitXK))
            {
                this.SelectXK = XKLst.Where(a => a.Id == strInitXK).FirstOrDefault();
            }
            else
            {
                this.SelectXK = XKLst.FirstOrDefault();
            }

            //初始化来源
            string strInitLY = strTbid.Substring(4, 3);
            if (LYLst.Any(a => a.Id == strInitLY))
            {
                this.SelectLY = LYLst.Where(a => a.Id == strInitLY).FirstOrDefault();
            }
            else
            {
                this.SelectLY = LYLst.FirstOrDefault();
            }


            //教材
            if (BookLst.Any(a => a.Id == strTbid))
            {
                this.SelectBookInfo = BookLst.Where(a => a.Id == strTbid).FirstOrDefault();
            }
            else
            {
                this.SelectBookInfo = BookLst.FirstOrDefault();
            }


            // BookLst is not re-filtered here, so the book is searched in the list left by the
            // last FilterTextBookData. If it is absent, the first book is used and the chapters
            // load for that book instead.
            this.SetChapterList(strChapterid);
        }
    }
}
