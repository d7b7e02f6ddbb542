/*
 * Code-behind for a maximized window that lists audit questions page by page in a data grid. On
 * load it copies the book and chapter ids from UrlParamsCache into a QuestionViewModel and
 * preselects that chapter in a TextbookSelectChapter picker. It then shows the first page and
 * subscribes to BookMessage. A chapter choice arrives as a MsgSelectChapter message, is run on the
 * UI thread, and updates the caption text and the view model's ids. Each page change queries the
 * view model and then rebuilds the pager from its question count and page size.
 */
using lanvoto.utility.View;
using lanvoto.utility;
using SELMELIO.Logs;
using lanvoto.utility.UserControls;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.View;
using lanvoto.reader.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using lanvoto.books.ViewModel;
using lanvoto.models;
using lanvoto.books.Common;
using SELMELIO.Controls;
using SELMELIO.Controls.ViewModel;
using lanvoto.reader.BookConfig;
using System;
using System.Windows.Media;
using System.Collections.Generic;
using lanvoto.reader;

namespace lanvoto.books.View
{
    /// <summary>
    /// AuditQuestionListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuditQuestionListWindow : SDKBaseWindow
    {
        /// <summary>
        /// Chapter picker, created on load only when both ids are present, otherwise on the first
        /// book-select click.
        /// </summary>
        TextbookSelectChapter mSelectChapterWin;
        QuestionViewModel questionViewModel = new QuestionViewModel();
        public AuditQuestionListWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(AuditQuestionListWindow_Loaded);
            // The pager gets a 1-pixel border on the left, right and bottom, none on top, in light
            // grey (236,236,236).
            ucPagingControl.BorderThickness = new System.Windows.Thickness(1, 0, 1, 1);
            ucPagingControl.BorderBrush = new SolidColorBrush(Color.FromRgb(0xec, 0xec, 0xec));
       
            ucPagingControl.myDataPager.VerticalAlignment = VerticalAlignment.Bottom;
            ucPagingControl.VerticalAlignment = VerticalAlignment.Bottom;

            // Combo-box and grade-level state are set up in the constructor, before Loaded runs
            // the first page query.
            questionViewModel.InitComboxState();
            questionViewModel.InitGradeLevel();
            this.WindowState = WindowState.Maximized;
        }

        void AuditQuestionListWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The caption is cached in BookConfigData. The first load stores the translated
            // default text there, and later loads show whatever is stored.
            if (string.IsNullOrWhiteSpace(BookConfigData.strFoxitSDKBookChapterInfo))
            {
                txtBookChapterInfo.Text = LanguageUtil.TranslateString("PAGE1_STATISTIC");
                BookConfigData.strFoxitSDKBookChapterInfo = txtBookChapterInfo.Text;
            }
            else
            {
                txtBookChapterInfo.Text = BookConfigData.strFoxitSDKBookChapterInfo;
            }

            questionViewModel.tbid = UrlParamsCache.BookID;
            questionViewModel.chaptid = UrlParamsCache.ChapterID;

            ActivityLog.WriteLog("已进入打开习题界面");
            // Preselection needs both ids. If either is blank, mSelectChapterWin stays null until
            // btnSelectBook_Click creates it.
            if (!string.IsNullOrWhiteSpace(questionViewModel.tbid) 
                && !string.IsNullOrWhiteSpace(questionViewModel.chaptid))
            {
                this.mSelectChapterWin = new TextbookSelectChapter();
                this.mSelectChapterWin.isLink = false;
                this.mSelectChapterWin.nType = 2;
                // The selection holds one textbook and one chapter keyed by its tbid, and the
                // chapter item has only its Id set.
                TextbookSelectModel textbookModel = new TextbookSelectModel()
                {
                    TextbookId = new List<string>(),
                    TextbookName = new List<string>(),
                    Chapters = new Dictionary<string, List<IdNameItem>>()
                };

                var tbInfo = questionViewModel.GetTextbookByTextbookId(questionViewModel.tbid);

                // If the id resolves to no textbook, the picker is still created but receives no
                // selection.
                if (tbInfo != null)
                {
                    textbookModel.TextbookId.Add(tbInfo.tbid);
                    textbookModel.TextbookName.Add(tbInfo.name);

                    var lstChapter = new List<IdNameItem>();
                    lstChapter.Add(new IdNameItem() { Id = questionViewModel.chaptid });
                    textbookModel.Chapters.Add(tbInfo.tbid, lstChapter);

                    mSelectChapterWin.SetSelectInfo(textbookModel);
                }
            }

            this.Closed += new EventHandler(mSelectChapterWin_Closed);
            this.PreviewKeyDown += SDKBaseWindow_KeyDown;
            ChangePage(ConstantUtility.first_page);
            // The SdkMessage travels as the sender, not in args. Anything else is ignored.
            // Dispatcher.Invoke runs the handling on this window's UI thread and waits for it, and
            // any exception from that handling is logged here.
            BookMessage.MessageReceived += (s, args) =>
            {
                var message = s as SdkMessage;
                if (message == null)
                    return;
                try
                {
                    // 执行该SDK消息
                    this.Dispatcher.Invoke(new Action(() => ExcuteSDKMessage(message)));
                }
                catch (System.Exception ex)
                {
                    ActivityLog.WriteLog(string.Format("AuditQuestionListWindow_Loaded() come exception:{0}", ex.ToString()));
                }
            };
        }

        private void SetPagingData()
        {
            if (ucPagingControl != null)
            {
                SELMELIO.Controls.ViewModel.IbemModelBase ibemModelBase = new SELMELIO.Controls.ViewModel.IbemModelBase
                {
                    PageCount = Public.GetPageCount(questionViewModel.DbQuestionCount, questionViewModel.pageSize),
                    PageChange = new Action<int>(ChangePage)
                };

                ucPagingControl.SetData(ibemModelBase);
            }
        }

        private void ChangePage(int nPagNum)
        {
            // With one argument, C# picks this single-parameter overload, which forwards to the
            // two-parameter one with fromout false.
            ChangePage(nPagNum, false);
        }

        private void ChangePage(int nPagNum, bool fromout = false)
        {
            // 查询翻页的数据。
            var ret = questionViewModel.GetQuestionListDataPaging(nPagNum);
            // A result of zero or less clears the grid but still rebuilds the pager from the view
            // model's current count.
            if (ret <= 0)
            {
                datagridLst.ItemsSource = null;
                SetPagingData();
                return;
            }

            datagridLst.ItemsSource = questionViewModel.lstAuditQuestionListModel;
            SetPagingData();
        }

        private void ExcuteSDKMessage(SdkMessage message)
        {
            Tuple<String, String, String, String, String> tupleInfo;
            // Only MsgSelectChapter changes anything. Close and mouse-move messages fall through
            // with no action.
            switch (message.MsgType)
            {
                case SdkMsgType.MsgSdkBaseFormClosed:
                    break;
                case SdkMsgType.MsgSdkBaseWindowMouseMove:
                    break;
                case SdkMsgType.MsgSelectChapter:
                    // The as cast yields null when MsgParm is not a five-string tuple, and
                    // SelectChapterInfo then returns without changes.
                    tupleInfo = message.MsgParm as Tuple<String, String, String, String, String>;
                    SelectChapterInfo(tupleInfo);
                    break;
                default:
                    break;
            }
        }

        private void btnSelectBook_Click(object sender, RoutedEventArgs e)
        {
            if (mSelectChapterWin == null)
            {
                mSelectChapterWin = new TextbookSelectChapter();
                mSelectChapterWin.isLink = false;
                mSelectChapterWin.nType = 2;
            }
            // The picker is reused across clicks and pointed at the current book each time.
            // Setting Owner keeps it above this window and minimizes it along with this window.
            mSelectChapterWin.SetTextbookId(questionViewModel.tbid);
            mSelectChapterWin.Owner = this;
            mSelectChapterWin.Show();
        }

        // 选中章节之后，查询所有的审核题目
        private void SelectChapterInfo(Tuple<String, String, String, String, String> tupleInfo)
        {
            if (null == tupleInfo)
            {
                return;
            }

            // Item1 is looked up as a textbook name and Item3 becomes the chapter id. All five
            // items go to the caption formatter.
            var tbInfo = questionViewModel.GetTextbookByTextbookName(tupleInfo.Item1);
            if (tbInfo != null)
            {
                // 以Markdown格式展示最小章节的信息。
                var chapterMd = ShowChapterInfoHelper.ShowChapterInfo(tupleInfo.Item1, tupleInfo.Item2, tupleInfo.Item3, tupleInfo.Item4, tupleInfo.Item5);

                // 清空文本框内容
                this.txtBookChapterInfo.Text = string.Empty;
                this.txtBookChapterInfo.Text = chapterMd;

                txtBookChapterInfo.Refresh();
                questionViewModel.tbid = tbInfo.tbid;
                // tbid is always replaced, but chaptid changes only when the found textbook has a
                // non-blank id.
                if (!string.IsNullOrWhiteSpace(tbInfo.tbid))
                {
                    questionViewModel.chaptid = tupleInfo.Item3;
                }
            }
        }

        private void mSelectChapterWin_Closed(object sender, EventArgs e)
        {

        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This sends a mouse-move message rather than handling one. ExcuteSDKMessage in this
            // class takes no action for that type.
            ExecSDKMessage(new SdkMessage(SdkMsgType.MsgSdkBaseWindowMouseMove, null));
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        
        private void SDKBaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Right arrow is only logged. The event is not marked handled, so the key still
            // reaches other handlers.
            if (e.Key == Key.Right)
            {
                ActivityLog.WriteLog("SDKBaseWindow_KeyDown");
                return;
            }
        }

        private void btnSelectBookAll_Click(object sender, RoutedEventArgs e)
        {
            // Two messages go out in order: close the paper first, then close the main audit form.
            var sdkMessage = new SdkMessage(SdkMsgType.MsgClosePaper, null);
            ExecSDKMessage(sdkMessage);
            sdkMessage = new SdkMessage(SdkMsgType.MsgCloseAuditFormMain, null);

            ExecSDKMessage(sdkMessage);
        }  
    }
}
