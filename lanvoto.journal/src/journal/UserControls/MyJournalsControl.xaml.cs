/*
 * Lists the user's textbooks in a paged ListBox that is backed by a MyJournalsViewModel, which
 * owns the collection, the paging numbers and the loading. Init builds the view model and a
 * BackgroundWorker, then loads the first data. Delete clicks run the view model's delete on that
 * worker, and the view model's DeleteTbProgressEvent removes the item from the list. SDK login and
 * logoff messages, purchase toasts and journal-content window messages reload or re-sort the list
 * through the same view model. Root_Unloaded undoes the subscriptions and drops the worker and
 * view model, so a later Init builds fresh ones.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.View;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.journal.ViewModel;
using lanvoto.models;
using lanvoto.reader.View.UserControls;
using lanvoto.utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace lanvoto.journal.UserControls
{
    /// <summary>
    /// MyJournalsControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyJournalsControl : UserControl
    {
        /// <summary>
        /// Source name passed to KuJiHelper.AddClassLog, built by joining the namespace parts with
        /// SdkConst.PathsSplitter.
        /// </summary>
        private static readonly string mClassPath = String.Join(SdkConst.PathsSplitter, "lanvoto", "journal", "UserControls", "MyJournalsControl");

        /// <summary>
        /// Raised with empty EventArgs right after a book is opened from its cover image.
        /// </summary>
        public EventHandler PlayAddOneActionHandler;
        /// <summary>
        /// Taken from the view model's Prgdah only when Init first creates the view model and this
        /// field is still null.
        /// </summary>
        private ProgressBox mPrgBox;
        private BackgroundWorker mImportBookWorker;
        MyJournalsViewModel mTBViewModel;
        /// <summary>
        /// Set on the first cover click; while it is true, further cover clicks open nothing.
        /// </summary>
        bool mIsOnAction = false;
        //当添加教材进来后添加
        public EventHandler OnAddTextbook;

        internal MyJournalsViewModel MTBViewModel
        {
            get { return mTBViewModel; }
            set { mTBViewModel = value; }
        }
      
        private void SysFDFBookMarkData(SdkMessage messaage)
        {
            // Invoke blocks the caller until the UI thread has run the delegate, because item
            // containers may only be touched on that thread.
            lstbMyJournals.Dispatcher.Invoke((Action)delegate
            {
                // Only the container at index 0 is checked; ContainerFromIndex gives null when
                // that container is not generated, and the null-conditional cast then leaves the
                // flag untouched.
                var view = lstbMyJournals.ItemContainerGenerator.ContainerFromIndex(0);
                SELMELIO.Models.TransferJournalModel selBook = (view as ListBoxItem)?.Content as TransferJournalModel;
                if (selBook != null)
                {
                    selBook.IsNewBook = false;
                }
            });
        }
        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            this.Init();
        }
        #region 搜索
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            lanvoto.reader.UserSearchView view = new lanvoto.reader.UserSearchView(searchControl.Text);
            view.Owner = this.Parent as Window;
            view.ShowDialog();
        }
        #endregion
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Cancels every worker the shared manager tracks, not just this control's workers;
                // a failure is logged under mClassPath and closing continues.
                MyBackGroundWorker.MWorkerManager.CancelAsyncAll();
            }
            catch (Exception ex)
            {
                KuJiHelper.AddClassLog(mClassPath, "Window_Closing", ex);
            }
        }
        private void Root_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mImportBookWorker != null)
            {
                // Removal needs the same target and method as the subscriptions in Init; after the
                // worker is nulled, Init builds and wires a new one.
                mImportBookWorker.DoWork -= MDelBookWorker_DoWork;
                mImportBookWorker.RunWorkerCompleted -= MDelBookWorker_RunWorkerCompleted;
                mImportBookWorker = null;
            }
            if (mTBViewModel != null)
            {
                mTBViewModel.DeleteTbProgressEvent -= new Action<TransferJournalModel>(DelBookFinish);
                mTBViewModel = null;
            }
            if (SingletonProVar.getInstance().MProConfiger != null)
            {
                // Clears the configuration held by the process-wide SingletonProVar instance.
                SingletonProVar.getInstance().MProConfiger = null;

            }
            if (SkdService.Instance != null)
            {
                SkdService.Instance.OnMessageReceived -= Instance_OnMessageReceived;
            }

        }
        private void Init()
        {
            // Each null check keeps repeated Init calls from adding duplicate handlers; LoadData
            // still runs on every call.
            if (mImportBookWorker == null)
            {
                mImportBookWorker = new BackgroundWorker();
                mImportBookWorker.DoWork += new DoWorkEventHandler(MDelBookWorker_DoWork);
                mImportBookWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MDelBookWorker_RunWorkerCompleted);
            }
            if (mTBViewModel == null)
            {
                this.mTBViewModel = new MyJournalsViewModel();
                this.DataContext = this.mTBViewModel;
                mTBViewModel.DeleteTbProgressEvent += new Action<TransferJournalModel>(DelBookFinish);
                ucPagingControl.PageIndexChanngedCallBack = ChangePage;
                if (mPrgBox == null)
                {
                    this.mPrgBox = mTBViewModel.Prgdah;
                }
            }
            this.LoadData();
        }


        #region   PagingComponent

        private void ChangePage(int nPagNum)
        {
            // The view model loads the requested page first, so SetPagingData copies the new page
            // numbers rather than the old ones.
            this.mTBViewModel.LoadData(nPagNum);
            SetPagingData();
        }
        #endregion

        #region 分页组件数据绑定
        private void SetPagingData()
        {
            // nPageCout, nCurrentPage and nP are copied straight from the view model; the paging
            // control keeps no count of its own.
            ucPagingControl.nTotalPage = mTBViewModel.nPageCout;
            ucPagingControl.nCurPageIndex = mTBViewModel.nCurrentPage;
            ucPagingControl.ucPageIndex.MaxPageCount = mTBViewModel.nP;
        }
        #endregion

        private static DependencyObject VisualUpwardSearch<T>(object source)
        {
            DependencyObject dep = source as DependencyObject;

            // Climbs parents from source itself, so a source that is already a T is returned
            // unchanged; null is returned when no ancestor is a T.
            while ((dep != null) && !(dep is T))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            return dep;
        }


        #region 删除
        private void btnDeleteTextBook_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the list item's model, inherited from the DataTemplate.
            TransferJournalModel tbModel = (sender as Button).DataContext as TransferJournalModel;
            if (tbModel != null)
            {
                if (mImportBookWorker != null)
                {
                    // Only one delete runs at a time; a click during a running delete is dropped,
                    // not queued.
                    if (mImportBookWorker.IsBusy)
                    {
                        return;
                    }
                    else
                    {
                        this.mImportBookWorker.RunWorkerAsync(tbModel);
                    }
                }

            }
        }

        private void MDelBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TransferJournalModel tbModel = (TransferJournalModel)e.Argument;
            // Runs on the worker thread, so the view model's delete runs off the UI thread.
            this.mTBViewModel.DelMyMetares(tbModel);
        }


        private void MDelBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lstbMyJournals.IsEnabled = true;
        }

        private void DelBookFinish(TransferJournalModel tbModel)
        {
            // Called through the view model's DeleteTbProgressEvent, not by the worker completing,
            // so this is the step that takes the book out of the shown collection.
            this.mTBViewModel.MyJournals.Remove(tbModel);
            lstbMyJournals.IsEnabled = true;
        }
        #endregion
        #region 打开教材
        private void TBImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!mIsOnAction)
            {
                mIsOnAction = true;
                Image img = (e.Source as Image);

                // The cover Image inherits the item's TransferJournalModel as its DataContext, and
                // its ID picks the book to open.
                TransferJournalModel tbModel = (TransferJournalModel)img.DataContext;
                this.OpenMyTextBook(tbModel.ID);
                PlayAddOneActionHandler?.Invoke(this, new EventArgs());
                mIsOnAction = false;
            }
        }

        private void Rectangle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        [System.Security.SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private void OpenMyTextBook(string id)
        {
            // 注意：教材查看器将抛出未处理的异常，其异常信息就是：Attempted to read or write protected memory. This is often an indication that other memory is corrupt。
            // 此异常出现在跳转到最后一页并另存为时。此一问题目前无法解决。所以使用Try/Catch将此异常截取。根据需求，此异常可以不做任务处理。
            try
            {
                InnerOpenMyTextBook(id);
            }
            catch { }
        }

        [System.Security.SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private void InnerOpenMyTextBook(string id)
        {
            // Any exception thrown by SkdService.Open propagates to the empty catch in
            // OpenMyTextBook.
            SkdService.Open(id, true, ViewMode.Magic);
        }
        #endregion
        #region 开始暂停下载
        private void btnStartPauseDownload_Click(object sender, RoutedEventArgs e)
        {
            // 无下载数据的期刊开始下载；有数据的暂停或继续
            TransferJournalModel tbModel = (TransferJournalModel)(sender as Button).DataContext;
            if (tbModel.Data == null) this.mTBViewModel.AddNewDownloadTB(tbModel.ReportID, (int)TransferJournalType.Download);
            else this.mTBViewModel.StartPauseDownloadTB(tbModel.ReportID);
        }
        #endregion
        #region 取消下载
        private void btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            this.mTBViewModel.CancelDownloadTextBookByTBId(((TransferJournalModel)(sender as Button).DataContext).ReportID);
        }
        #endregion
        #region 继续下载
        private void btnContinueDownload_Click(object sender, RoutedEventArgs e)
        {
            this.mTBViewModel.ContinueDownloadTextBook(((TransferJournalModel)(sender as Button).DataContext).ReportID);
        }
        #endregion

        #region 更新
        private void btnUpdateTextBook_Click(object sender, RoutedEventArgs e)
        {
            this.mTBViewModel.UpdateTextBook(((TransferJournalModel)(sender as Button).DataContext).GUID);
        }
        #endregion
       
        #region Imploement LoadData
        public void LoadData()
        {
            // Invoke runs the load synchronously on the UI thread whichever thread calls LoadData,
            // so the caller waits until the list, the paging control and the publisher text are
            // updated.
            DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
            {
                this.mTBViewModel.LoadData();


                SetPagingData();
                // Shows the view model's current publisher name as the filter text.
                comBoxLY.Text = mTBViewModel.PubName;
            }));
        }
        #endregion 

        #region 接收通知
        private void ReceiveToastInfo(ToastInfo info)
        {
            // Only a toast whose Action equals this literal triggers a reload; every other toast
            // is ignored.
            if (info.Action == "購買")
            {
                DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
                {
                    Refresh();
                }));

            }
        }


        private void HandleSdkMessage(SdkMessage message)
        {
            // Only login and logoff commands are handled; every other command falls through to the
            // empty default.
            switch (message.Command)
            {
                case SdkCommand.SDK_LOGIN:
                    HandleLogin();
                    break;
                case SdkCommand.SDK_LOGOFF:
                    HandleLogout();
                    break;
                default:
                    break;
            }


        }

        private void HandleLogin()
        {
            // A hidden control ignores the login.
            if (this.IsVisible == true)
            {
                Refresh();
            }
        }

        private void HandleLogout()
        {
            if (this.IsVisible == true)
            {
                // Runs only when IsOwtLogin is false: transfer journals are generated for an empty
                // publisher list and Init runs, whose LoadData is then followed by Refresh, so
                // this path loads the list twice.
                if (!LibManager.MyLibConfiger.IsOwtLogin)
                {
                    List<string> pubs = new List<string> { };
                    TestTransferJournalBiz.Current().GenerateTransferJournals(pubs);

                    Init();
                }

                Refresh();
            }
        }

        private void Instance_OnMessageReceived(object sender, WinMessageArgs e) => SwitchMessages(e.Message);

        private void SwitchMessages(string msg)
        {
            // A substring match, so any message that contains JournalContentMessage anywhere
            // triggers a re-sort.
            if (msg.Contains(SdkConst.JournalContentMessage))
            {
                SortTBList();
            }
        }

        #endregion
        #region 下载


        internal void TextBookDownload(string tbId, int downType, bool isDownloadResource = true)
        {
        }
        #endregion
        #region code behind wpf listbox sorting
        /// <summary>
        /// 伺服排序列表SDK的所有教材
        /// </summary>
        public void SortTBList()
        {
            // 这种涉及到集合的处理，最好使用try catch，以免因为集合变化（特别是迭代中移除对象，或者增加对象），运行异常
            try
            {
                // Sorting and the open-time update below are skipped while the SDK has no reader;
                // both swallow any exception and leave the list unchanged.
                if (SkdService.Instance?.Reader == null)
                {
                    return;
                }

                this.mTBViewModel?.SortJournalList();
            }
            catch { }
        }
        // 打开教材后更改列表中 教材的打开时间
        internal void UpdateTbListOpentime(string tbId, string strOpentime)
        {
            try
            {
                if (SkdService.Instance?.Reader == null)
                {
                    return;
                }

                mTBViewModel?.UpdateJournalOpenTime(tbId, strOpentime);
            }
            catch { }
        }
        #endregion

        #region If Failed to load image ,refesh the ListBox
        private void TBImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }
        [System.Security.SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Only access violations wrapped as the inner exception are handled; other exceptions
            // stay unhandled by this method.
            if (e.Exception?.InnerException is AccessViolationException)
            {
                // The failing BitmapImage is read from the inner exception's Data under the key
                // "Argument"; a missing or different value skips the reload.
                BitmapImage img = e.Exception.InnerException.Data["Argument"] as BitmapImage;
                if (img != null)
                {
                    // Takes the first listed book whose ResPath contains the image's local path.
                    TransferJournalModel tbModel = lstbMyJournals.Items.OfType<TransferJournalModel>().FirstOrDefault(p => p.ResPath != null && p.ResPath.Contains(img.BaseUri?.LocalPath));
                    if (tbModel != null)
                    {
                        // Rebuilds the cover path as ResPath plus the configured cover file name,
                        // and the failed image is re-initialized with that URI.
                        string imgFile = System.IO.Path.Combine(tbModel.ResPath, LibManager.AppConfiger.TextBookCoverName);
                        BitmapImage logo = new BitmapImage(new Uri(imgFile));
                        img.BeginInit();
                        img.UriSource = logo.UriSource;
                        img.EndInit();
                        logo = null;

                        // 在下面附加处理器来重新显示图片
                        lstbMyJournals.MouseLeftButtonUp -= LstbMyJournals_RelayoutOnMouseUp;
                        lstbMyJournals.MouseLeftButtonUp += LstbMyJournals_RelayoutOnMouseUp;
                    }
                }
                // Set for every access violation, even when no image or book was found.
                e.Handled = true;
            }
        }
        private void LstbMyJournals_RelayoutOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBox)?.UpdateLayout();
        }
        #region 同步数据库中得到的教材版本和下载的版本 用于向MyJournal类里的布尔属性提示更新
        private void root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
        #endregion

        #region 筛选
        private void comBoxXD_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseLeftButtonDown tunnels before the ComboBox handles the click, so the
            // publisher groups are refreshed before the drop-down opens.
            this.MTBViewModel.UpdatePublisherGroup();
        }
        #endregion

        #region ===切换新功能===
        private void Refresh()
        {
            // Unlike LoadData, this runs on the calling thread and leaves the publisher text
            // unchanged; it also regenerates download status after reloading.
            this.mTBViewModel.LoadData();

            SetPagingData();
            TestTransferJournalBiz.Current().GenerateTransferJournalDownStatus();
        }

        private void btnNewTextBook_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnAddTextbook != null)
            {
                // Raised with null event args.
                this.OnAddTextbook(this, null);
            }
        }
        #endregion

    }
}
