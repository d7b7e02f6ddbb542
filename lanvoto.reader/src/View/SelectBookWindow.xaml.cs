/*
 * Lets the user pick one textbook by narrowing a book list with three single-choice filters:
 * school stage (LstXD), subject (LstXK) and publisher (LstPublisher). On load it fills these lists
 * from either authorized data or all constant data, loads the books into mALlTextBookInfo,
 * preselects the constructor's values and builds LstBook through FilterBookData. Each radio click
 * reruns FilterBookData, and a stage click first rebuilds the subject list through RefreshXKsByXD.
 * The current choice in every list lives in the Selected flag of its items, and the result leaves
 * the window only through GetBookInfoCallBack before it closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Windows;

using lanvoto.reader.ViewModel;

using SELMELIO.WpfConverters;

namespace lanvoto.reader.View
{
    /// <summary>
    /// SelectBookWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectBookWindow : Window
    {
        /// <summary>
        /// Source of the full book list, read once when the window loads.
        /// </summary>
        private TextBookInfoDataAccess mBookInfoDA = new TextBookInfoDataAccess();
        private ConstDatasHelper constDataOper = new ConstDatasHelper();

        /// <summary>
        /// Initial selections from the constructor; they are matched by Id against the loaded lists
        /// only once, in SelectBookWindow_Loaded.
        /// </summary>
        private string mInitXd;
        private string mInitXk;
        private string mInitPublisher;
        private string mInitBook;
        /// <summary>
        /// Always overwritten by the constructor argument, whose default is true.
        /// </summary>
        private bool mOnlyAuthorize = false;

        /// <summary>
        /// Every loaded book with spaces stripped from its name; FilterBookData copies from it, so
        /// it stays the unfiltered source and never shrinks.
        /// </summary>
        private List<TextBookInfoModel> mALlTextBookInfo = new List<TextBookInfoModel>();
        //所有的学科
        private MetaList mAllXK = new MetaList();

        /// <summary>
        /// The bound lists carry no separate selection value: the code finds the current choice by
        /// taking the first item whose Selected flag is set.
        /// </summary>
        public static readonly DependencyProperty LstXDProperty =
            DependencyProperty.Register("LstXD", typeof(MetaList),
                typeof(SelectBookWindow), new PropertyMetadata(new MetaList()));

        public MetaList LstXD
        {
            get { return (MetaList)GetValue(LstXDProperty); }
            set { SetValue(LstXDProperty, value); }
        }
        public static readonly DependencyProperty LstXKProperty =
            DependencyProperty.Register("LstXK", typeof(MetaList),
                typeof(SelectBookWindow), new PropertyMetadata(new MetaList()));

        public MetaList LstXK
        {
            get { return (MetaList)GetValue(LstXKProperty); }
            set { SetValue(LstXKProperty, value); }
        }
        public static readonly DependencyProperty LstPublisherProperty =
            DependencyProperty.Register("LstPublisher", typeof(MetaList),
                typeof(SelectBookWindow), new PropertyMetadata(new MetaList()));

        public MetaList LstPublisher
        {
            get { return (MetaList)GetValue(LstPublisherProperty); }
            set { SetValue(LstPublisherProperty, value); }
        }
        /// <summary>
        /// Replaced by a new collection on every FilterBookData call rather than edited in place.
        /// </summary>
        public static readonly DependencyProperty LstBookProperty =
            DependencyProperty.Register("LstBook", typeof(ObservableCollection<TextBookInfoModel>),
                typeof(SelectBookWindow), new PropertyMetadata(new ObservableCollection<TextBookInfoModel>()));

        public ObservableCollection<TextBookInfoModel> LstBook
        {
            get { return (ObservableCollection<TextBookInfoModel>)GetValue(LstBookProperty); }
            set { SetValue(LstBookProperty, value); }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="xd">学段</param>
        /// <param name="xk">学科</param>
        /// <param name="publisher">出版社</param>
        /// <param name="bookid">教材</param>
        public SelectBookWindow(string xd, string xk, string publisher, string bookid, bool authorizeFlg = true)
        {
            InitializeComponent();
            mInitXd = xd;
            mInitXk = xk;
            mInitBook = bookid;
            mInitPublisher = publisher;
            mOnlyAuthorize = authorizeFlg;
            // Data loading waits for Loaded, so the lists are filled after InitializeComponent has
            // built the controls.
            Loaded += SelectBookWindow_Loaded;
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        private void SelectBookWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // In authorized mode every list is limited to the authorized entries held by
                // CommonParamter, using the same list codes as the unrestricted branch.
                if (mOnlyAuthorize)
                {
                    LstXD = CommonHandle.GetAuthorizeConstDataReal(1007, CommonParamter.Instance.lstAuthorizeXD);
                    mAllXK = CommonHandle.GetAuthorizeConstDataReal(1009, CommonParamter.Instance.lstAuthorizeXK);
                    LstPublisher = CommonHandle.GetAuthorizeConstDataReal(1012, CommonParamter.Instance.lstAuthorizePublisher);
                    mBookInfoDA.GetAllTextBookInfo()?.ForEach(a =>
                   {
                       // If the authorized Id list is null the comparison is false, so no book is
                       // added.
                       if (CommonParamter.Instance.lstAuthorizeBookIds?.Contains(a.Id) == true)
                       {
                           // Both Replace calls strip space characters from the displayed name; a
                           // null name stays null.
                           a.Name = a.Name?.Replace(" ", "")?.Replace(" ", "");
                           mALlTextBookInfo.Add(a);
                       }
                   });
                }
                else
                {
                    LstXD = CommonHandle.GetConstDataReal(1007, "学段");
                    LstPublisher = CommonHandle.GetConstDataReal(1012, "出版社");
                    var listBookInfo = mBookInfoDA.GetAllTextBookInfo();
                    // In the initTest branch the subject list is two hard-coded entries instead of
                    // constant data.
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.initTest)//初试题库
                    {
                        mAllXK.Add(new MetaModel { Id = "52", Value = "信息技术" });
                        mAllXK.Add(new MetaModel { Id = "55", Value = "信息科技" });

                        // Keeps only 13-character Ids whose stage code (index 1) is "4" and
                        // subject code (indices 2–3) is "52"; an Id with "452" at indices 1–3
                        // passes, one with "455" does not, so no book of the second subject entry
                        // is loaded here.
                        listBookInfo?.Where(a => a.Id.Length == 13 && a.Id.Substring(1, 1) == "4" && a.Id.Substring(2, 2) == "52")?.ToList()?.ForEach(a =>
                           {
                               a.Name = a.Name?.Replace(" ", "")?.Replace(" ", "");
                               mALlTextBookInfo.Add(a);
                           });
                    }
                    else
                    {
                        mAllXK = CommonHandle.GetConstDataReal(1009, "学科");

                        listBookInfo?.ForEach(a =>
                        {
                            a.Name = a.Name?.Replace(" ", "")?.Replace(" ", "");
                            mALlTextBookInfo.Add(a);
                        });
                    }
                }
                //匹配学段
                var matchXD = LstXD?.Where(a => a.Id == mInitXd)?.FirstOrDefault();
                // If mInitXd matches no stage, nothing is selected and RefreshXKsByXD receives a
                // null Id, which shows every subject.
                if (matchXD != null)
                {
                    matchXD.Selected = true;
                }
                //匹配学科
                RefreshXKsByXD(matchXD?.Id, mAllXK, mInitXk);

                //匹配出版社
                LstPublisher = LstPublisher ?? new MetaList();
                // The "-100" entry stands for all publishers; the filter and the OK handler skip
                // it by Id, so it never narrows the list or leaves the window.
                LstPublisher.Insert(0, new MetaModel { Id = "-100", Value = "全部" });
                // When an initial publisher is given but not found, no radio is selected;
                // FilterBookData then applies no publisher filter, the same as choosing the "-100"
                // entry.
                if (!string.IsNullOrEmpty(mInitPublisher))
                {
                    var matchPublisher = LstPublisher?.Where(a => a.Id == mInitPublisher)?.FirstOrDefault();
                    if (matchPublisher != null)
                    {
                        matchPublisher.Selected = true;
                    }
                }
                else
                {
                    LstPublisher[0].Selected = true;
                }

                // Filtering must follow the stage, subject and publisher selection because it
                // reads their Selected flags, and the book must be matched afterwards because
                // FilterBookData clears every book's flag and replaces LstBook.
                FilterBookData();
                //匹配教材
                var matchBook = LstBook?.Where(a => a.Id == mInitBook)?.FirstOrDefault();
                if (matchBook != null)
                {
                    matchBook.Selected = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"初始化选择教材数据失败：{ex}。");
            }
        }
        /// <summary>
        /// 拖动窗口
        /// </summary>
        private void TitleBor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        /// <summary>
        /// 确定
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //选中的教材
                var selectBook = LstBook?.Where(a => a.Selected)?.FirstOrDefault();
                // Only a book is required; an unselected stage, subject or publisher is passed to
                // the callback as null.
                if (null == selectBook)
                {
                    CustomMessageBox.Info("请选中教材", "确定", "", this, WindowStartupLocation.CenterOwner);
                    return;
                }

                //选中的学段
                var selectXD = LstXD.Where(a => a.Selected)?.FirstOrDefault();
                //选中的学科
                var selectXK = LstXK.Where(a => a.Selected)?.FirstOrDefault();
                //选中的出版社
                var selectPublisher = LstPublisher.Where(a => a.Selected && a.Id != "-100")?.FirstOrDefault();
                // The fifth argument is always an empty string here.
                GetBookInfoCallBack?.Invoke(selectBook.Id, selectBook.Name, selectXD?.Id, selectXK?.Id, string.Empty, selectPublisher?.Id);
                // The window closes only after the callback returns; an exception in the callback
                // is logged and the window stays open.
                BtnClose_Click(sender, e);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"选择教材确定处理失败：{ex}。");
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"关闭教材选择画面失败。{ex}");
            }
        }
        /// <summary>
        /// 教材查询处理
        /// </summary>
        private void FilterBookData()
        {
            gridNoData.Visibility = Visibility.Hidden;
            // Clearing every flag means a book chosen before a filter change is no longer selected
            // afterwards, even if it still passes the filters.
            mALlTextBookInfo?.ForEach(a => { a.Selected = false; });
            var dicBooks = new List<TextBookInfoModel>(mALlTextBookInfo);
            string selectXD = LstXD?.Where(a => a.Selected)?.FirstOrDefault()?.Id;
            if (!string.IsNullOrEmpty(selectXD))
            {
                // Book Ids are read as fixed-position codes: index 1 is the stage, indices 2–3 the
                // subject, indices 4–6 the publisher. With stage "3", subject "05" and publisher
                // "012" selected, an Id starting "13050120" passes all three. Substring throws on
                // Ids shorter than the positions read, and the calling handler logs the exception.
                dicBooks = dicBooks.Where(a => a.Id.Substring(1, 1) == selectXD).ToList();
            }
            string selectXK = LstXK?.Where(a => a.Selected)?.FirstOrDefault()?.Id;
            if (!string.IsNullOrEmpty(selectXK))
            {
                dicBooks = dicBooks.Where(a => a.Id.Substring(2, 2) == selectXK).ToList();
            }
            // The "-100" entry is excluded, so choosing it yields a null Id and no publisher
            // filtering.
            string selectPublisher = LstPublisher.Where(a => a.Selected && a.Id != "-100")?.FirstOrDefault()?.Id;
            if (!string.IsNullOrEmpty(selectPublisher))
            {
                dicBooks = dicBooks.Where(a => a.Id.Substring(4, 3) == selectPublisher).ToList();
            }

            // The no-data panel, hidden at the start of each call, is shown again only when the
            // filtered list is empty.
            LstBook = new ObservableCollection<TextBookInfoModel>(dicBooks);
            if (LstBook.Count == 0)
            {
                gridNoData.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 切换学段刷新学科数据
        /// </summary>
        /// <param name="xdId">学段</param>
        /// <param name="allXK">所有的学科</param>
        /// <param name="curXkId">当前学科</param>
        public void RefreshXKsByXD(string xdId, MetaList allXK, string curXkId)
        {
            // The subject list is always rebuilt from scratch, so it never keeps entries from the
            // previous stage.
            LstXK = new MetaList();
            if (null == allXK)
            {
                return;
            }
            // Every subject's Selected flag is cleared, so callers must read the current subject
            // before the call and pass its Id as curXkId, as radioXd_Click does.
            foreach (var item in allXK)
            {
                item.Selected = false;
            }
            var mapXDXK = this.constDataOper.GetXDs();
            // Without a stage, or for a stage the map does not contain, every subject is shown.
            if (string.IsNullOrEmpty(xdId) || null == mapXDXK || !mapXDXK.ContainsKey(xdId))
            {
                LstXK = new MetaList();
                foreach (var item in allXK)
                {
                    LstXK.Add(item);
                }
            }
            else
            {
                // Only subjects whose Id is a key of this stage's cascade map are shown; a null
                // map leaves the list empty.
                var xkOfxd = this.constDataOper.GetXDCascadeXK(xdId);
                foreach (var item in allXK)
                {
                    if (null != xkOfxd && xkOfxd.ContainsKey(item.Id))
                    {
                        LstXK.Add(item);
                    }
                }


                // Outside initTest, subject "91" is appended when the stage's map lacks it,
                // provided allXK contains it.
                if (SdkConstants.PROJECT_BRANCH_TYPE != ProjectBranchEnum.initTest) //初试题库无幼儿园及学习中心教材
                {
                    var xk = allXK.Where(o => o.Id == "91")?.FirstOrDefault();
                    if (!LstXK.Any(a => a.Id == "91") && null != xk)
                    {
                        LstXK.Add(xk);
                    }
                }
            }
            //匹配学科
            var matchXK = LstXK.Where(a => a.Id == curXkId)?.FirstOrDefault();
            // If the previous subject is not offered for the new stage, none stays selected and
            // FilterBookData applies no subject filter.
            if (matchXK != null)
            {
                matchXK.Selected = true;
            }
        }
        /// <summary>
        /// 学段单选框状态改变
        /// </summary>
        private void radioXd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The subject is read before the refresh because RefreshXKsByXD clears every
                // subject's Selected flag.
                var selectXD = LstXD.Where(a => a.Selected)?.FirstOrDefault();
                var selectXK = LstXK.Where(a => a.Selected)?.FirstOrDefault();
                RefreshXKsByXD(selectXD?.Id, mAllXK, selectXK?.Id);
                FilterBookData();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"学段筛选教材数据失败：{ex}。");
            }
        }
        /// <summary>
        /// 学科单选框状态改变
        /// </summary>
        private void radioXk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A subject click leaves the subject list unchanged and only refilters the books.
                FilterBookData();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"学科筛选教材数据失败：{ex}。");
            }
        }
        /// <summary>
        /// 出版社单选框状态改变
        /// </summary>
        private void radioPublisher_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FilterBookData();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"出版社筛选教材数据失败：{ex}。");
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reset hands the caller empty strings for every value rather than null, then closes
            // the window.
            GetBookInfoCallBack?.Invoke(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,string.Empty);
            BtnClose_Click(sender, e);
        }

        /// <summary>
        /// Receives book Id, book name, stage Id, subject Id, an empty string and publisher Id, in
        /// that order; when unset, OK and Reset only close the window.
        /// </summary>
        public GetBookInfo GetBookInfoCallBack { get; set; }
    }
}
