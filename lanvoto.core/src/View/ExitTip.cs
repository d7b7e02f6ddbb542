/*
 * Shows a modal prompt that reports unfinished textbook transfers and lets the user stay or leave.
 * Window_Loaded fills the labels from the transfer records and the online flag. The Ok button
 * 执行AborTransfer，将决定交给调用方设置的ExitHandleCallBack，并以DialogResult为true关闭；
 * Cancel按钮使
 * ShowDialog return false. AborTransfer is the shutdown sequence: it flags exit, aborts the worker
 * threads, settles the states of running and waiting cached files, then records the book and
 * writes the cache list. The button captions come from two dependency properties that the window's
 * markup binds to.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.Transfer;
using lanvoto.core.Controller;
using System;
using System.Linq;
using lanvoto.utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace lanvoto.core.View
{
    /// <summary>
    /// ExitTip.xaml 的交互逻辑
    /// </summary>
    public partial class ExitTip : Window
    {
        /// <summary>
        /// 设置/获取是否退出资源下载界面委托
        /// </summary>
        public ExitHandle ExitHandleCallBack { get; set; }

        /// <summary>
        /// Composite format string whose {0} placeholder is filled with the current book code in
        /// Window_Loaded.
        /// </summary>
        private string _lantevanClassExitMsg =  // "退出资源下载界面
             @"<FlowDocument xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""  xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">" +

                 @" <Paragraph  LineHeight=""40"">" +
                @"  关闭{0}只保存已经完成的资源内容，是否退出？"+
                 " </Paragraph>"+
                @" <Paragraph  FontSize=""18"" LineHeight=""32"">" +
                @"  关闭教材后，未完成的资源下次登录会继续下载。" +
                " </Paragraph>" +
                
             @" </FlowDocument>";
        /// <summary>
        /// 传输对象
        /// </summary>
        SELMELIO.SelvaRa.Transfer.TransTextBooksRecords mTransTBRecords = new SELMELIO.SelvaRa.Transfer.TransTextBooksRecords();
        /// <summary>
        /// 是否联网信息状态
        /// </summary>
        public bool IsOnline { get; set; }

        public ExitTip()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 点击取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is what ShowDialog hands back to the caller, so false means the
            // user chose to stay.
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// 点击确认按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // 结束运行中的传输，由调用方决定退出的处理(已设置ExitHandleCallBack时)，
            // 然后以DialogResult为true关闭
            AborTransfer();
            this.ExitHandleCallBack?.Invoke();
            ExitFunc();
        }
        /// <summary> 加载窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var book = SELMELIO.Reader.SelvaRa.BookMgr.GetInstance().BookCode;
            var message = string.Format(this._lantevanClassExitMsg, book);
            // The info label shows the incomplete-resource summary from the transfer records;
            // AborTransfer later compares this same text against the completed message.
            lblInfo.Text = mTransTBRecords.GetIncompleteMsg();
            var doc = (FlowDocument)System.Windows.Markup.XamlReader.Parse(message);
            lblMsg.Text = new TextRange(doc.ContentStart, doc.ContentEnd).Text.Trim();
            if (!IsOnline)//没有连接网络
            {
                // Assigning Content directly replaces the ElementName bindings, so when offline
                // the captions swap. The click handlers stay the same, so btnOk still runs the
                // exit callback.
                btnOk.Content = CancelContent;
                btnCancel.Content = OkContent;
                lblInfo.Text = "资源未下载完成，请连接网络。";
            }

        }
        /// <summary>
        /// 放弃下载线程
        /// </summary>
        private void AborTransfer()
        {
            //标记用户退出。
            LantevanTransferManager.SetExit();
            //断开下载连接
            foreach (var thread in RetaThreadThread.GetInstance().Retar_Threads)
            {
                LantevanTransferManager.AbortThread(thread);
            }
            //清除所有状态为"正在下载的任务，后面的重新下载时原因
            var cachedTranFileModels = LantevanTransferManager.GetCachedList();
            // The running tasks are taken into a list here, so the loops below can change their
            // states without changing this selection.
            var cachedTran1 = cachedTranFileModels.Where(t => t.TransferState == TransferState.DownLoading).ToList();
            //暂停的任务
            var isDownType = LantevanTransferManager.TBDownloadType.Where(o => o.Value == TBDownloadOperate.Down).ToList();
            // Running files are only settled when at least one book is still in the Down
            // operation.
            if (isDownType != null && isDownType.Count() > 0 && cachedTran1!=null && cachedTran1.Count() > 0)
            {
                foreach (var item in cachedTran1)
                {
                    // The lookup returns the first cached model with the same save path. That is
                    // the item itself unless two entries share a path.
                    var dy1 = cachedTranFileModels.FirstOrDefault(o => o.FileSavePath ==item.FileSavePath);
                    if (dy1!=null)
                    {
                        //更改状态为错误
                        dy1.TransferState = TransferState.Error;
                        // Example: with total 2048 and transferred 2048 the file becomes Completed
                        // at 100; with 1024 transferred it stays Error.
                        if (dy1.FileTotalSize == dy1.FileTransferedSize)
                        {
                            dy1.Progress = 100;
                            dy1.TransferState = TransferState.Completed;
                        }
                    }
                   
                 }
            }
            var cachedTran2 = cachedTranFileModels.Where(t => t.TransferState == TransferState.Waiting).ToList();
            //等待中的任务
            var isDownType2 = LantevanTransferManager.TBDownloadType.Where(o => o.Value == TBDownloadOperate.Waiting).ToList();

            // Waiting files get the same treatment, but only when some book is in the Waiting
            // operation.
            if (isDownType2 != null && isDownType2.Count() > 0 && cachedTran2 != null && cachedTran2.Count() > 0)
            {
                foreach (var item in cachedTran2)
                {
                    var dy1 = cachedTranFileModels.FirstOrDefault(o => o.FileSavePath == item.FileSavePath);
                    if (dy1 != null)
                    {
                        //更改状态为错误
                        dy1.TransferState = TransferState.Error;
                        if (dy1.FileTotalSize == dy1.FileTransferedSize)
                        {
                            dy1.Progress = 100;
                            dy1.TransferState = TransferState.Completed;
                        }
                    }

                }
            }
            
            // When the label reads the completed message, the book record and the XML save are
            // skipped.
            if(lblInfo.Text == "已下载完成")
            {
                // The timer stops only if every collected file is now Completed or both lists are
                // empty. A file left DownLoading because its branch above did not run keeps the
                // timer alive.
                if (!cachedTran1.Any(t => t.TransferState == TransferState.Error || (t.TransferState == TransferState.Waiting || t.TransferState == TransferState.DownLoading))
                        && !cachedTran2.Any(t => t.TransferState == TransferState.Error || (t.TransferState == TransferState.Waiting || t.TransferState == TransferState.DownLoading)))
                    LantevanTransferManager.StopTbStateTimerTask();
                return;
            }                
             //保存下载数据
            var bookMgr = SELMELIO.Reader.SelvaRa.BookMgr.GetInstance();
            if (!Updater.DownloadListData.downLoadCompleteBookList.ContainsKey(bookMgr.BookId)) 
                Updater.DownloadListData.downLoadCompleteBookList.Add(bookMgr.BookId, bookMgr.BookName);
            // Persists the states set above, so the next session sees which files are Error and
            // which are Completed.
            LantevanTransferManager.SaveCacheListToXml();
            LantevanTransferManager.SetExit();
            
        }
        /// <summary>
        /// 退出登录
        /// </summary>
        static private void ExitLogin()
        {
            lanvoto.user.UserManager.ExitLogin();
        }
        /// <summary>
        /// 退出当前页面
        /// </summary>
        private void ExitFunc()
        {
            // A true DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
           
        }



        #region 取消，确认按钮自定义
        /// <summary>
        /// The default caption for the cancel button is "继续"; the markup binds btnCancel.Content to
        /// this property through the root element name.
        /// </summary>
        public static readonly DependencyProperty CancelContentProperty =
          DependencyProperty.Register("CancelContent", typeof(string), typeof(ExitTip),
            new PropertyMetadata("继续"));
        /// <summary>
        /// The default caption for the ok button is "退出", bound to btnOk.Content the same way.
        /// </summary>
        public static readonly DependencyProperty OkContentProperty =
          DependencyProperty.Register("OkContent", typeof(string), typeof(ExitTip),
            new PropertyMetadata("退出"));
        /// <summary>
        /// 取消按钮内容
        /// </summary>
        public string CancelContent
        {
            get { return (string)GetValue(CancelContentProperty); }
            set { SetValue(CancelContentProperty, value); }
        }
        /// <summary>
        /// 确认按钮内容
        /// </summary>
        public string OkContent
        {
            get { return (string)GetValue(OkContentProperty); }
            set { SetValue(OkContentProperty, value); }
        }
        #endregion
    }
}
