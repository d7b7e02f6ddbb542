/*
 * Drives the export-course dialog: the estimated export size, the list of flagged resources, and
 * whether the textbook can be exported with the course. OnDialogOpened first puts the dialog into
 * a loading state with OK disabled. It then merges any prefilled instance passed under "ViewModel"
 * and hands itself to an optional "ViewModelOpened" callback. UpdateState is the only shown code
 * that clears IsLoading and enables OK. The size status is recomputed whenever CanExportTextBook
 * or CheckedExportType changes. GetDialogParam returns this instance under "ViewModel", so the
 * close result carries the user's choices.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// 导出课程
    /// </summary>
    public class ExportCourseViewModel : LayoutWindowViewModel
    {
        /// <summary>
        /// Prompt written into TextbookInfo whenever HasExportTextBook is set to true.
        /// </summary>
        private readonly string HasTextBookInfo = "若上课使用的电脑上无本教材，推荐您导出教材 ";
        /// <summary>
        /// This initializer value is replaced by the empty string in the constructor.
        /// </summary>
        private string courseTitle="课程标题";

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExportCourseViewModel() : base()
        {
            // Creates empty collections so that the AddRange calls in OnDialogOpened and
            // UpdateState have non-null targets.
            Title = "导出课程";
            HasForbiddenRes = false;
            HasHomework = false;
            HasExportTextBook = false;
            CourseTitle = "";
            ForbiddenItems = new ObservableCollection<CommonItem>();
            AllForbiddenItems = new List<CommonItem>();
        }

        public string ChapterId { get; set; }
        /// <summary>
        /// 课程标题
        /// </summary>
        public string CourseTitle { get => courseTitle; set => SetProperty(ref courseTitle, value); }
        /// <summary>
        /// 是否有违法资源
        /// </summary>
        private bool hasForbiddenRes;
        public bool HasForbiddenRes { get => hasForbiddenRes; set => SetProperty(ref hasForbiddenRes, value); }

        /// <summary>
        /// 课件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// Sizes that UpdateFileSizeStatus adds to FileSize when the textbook is exported: BookSize
        /// for the whole book, ChapterSize for a chapter.
        /// </summary>
        public long BookSize { get; set; }

        public long ChapterSize { get; set; }

        /// <summary>
        /// 授课教辅
        /// </summary>
        private bool hasHomework;
        public bool HasHomework { get => hasHomework; set => SetProperty(ref hasHomework, value); }

        /// <summary>
        /// 显示更多
        /// </summary>
        private bool canShowMore;
        public bool CanShowMore { get => canShowMore; set => SetProperty(ref canShowMore, value); }

        /// <summary>
        /// 教材提示语
        /// </summary>
        private string textbookInfo;
        public string TextbookInfo { get => textbookInfo; set => SetProperty(ref textbookInfo, value); }

        private string textbookTitle;
        /// <summary>
        /// 教材导出标题
        /// </summary>
        public string TextbookTitle { get => textbookTitle; set => SetProperty(ref textbookTitle, value); }

        /// <summary>
        /// 是否支持导出教材
        /// </summary>
        private bool hasExportTextBook;
        /// <summary>
        /// Setting true writes HasTextBookInfo into TextbookInfo. Setting false writes the book
        /// name plus a not-supported note, but only when BookName passes the IsNullOrEmpty check;
        /// otherwise TextbookInfo keeps its previous text. TextbookInfo changes before this
        /// property's own notification, and the text uses BookName as it is at assignment time, so
        /// BookName must be set first.
        /// </summary>
        public bool HasExportTextBook
        {
            get => hasExportTextBook;
            set
            {
                if (value)
                {
                    this.TextbookInfo = HasTextBookInfo;
                }
                else
                {
                    var bname = this.BookName;
                    if (!bname.IsNullOrEmpty())
                    {
                        this.TextbookInfo = bname + " 暂不支持导出";
                    }
                }
                SetProperty(ref hasExportTextBook, value);
            }
        }

        private string bookName;
        /// <summary>
        /// 教材名称
        /// </summary>
        public string BookName { get => bookName; set => SetProperty(ref bookName, value); }

        private bool canExportTextBook;
        /// <summary>
        /// 是否导出教材
        /// </summary>
        public bool CanExportTextBook
        {
            get => canExportTextBook;
            set
            {
                SetProperty(ref canExportTextBook, value);
                // Recalculates the status after storing the flag, using the current export type.
                UpdateFileSizeStatus(value, this.CheckedExportType);
            }
        }

        private bool canExportChapter;
        /// <summary>
        /// 是否导出章节
        /// </summary>
        public bool CanExportChapter { get => canExportChapter; set => SetProperty(ref canExportChapter, value); }

        private int checkedExportType;
        /// <summary>
        /// 导出类型
        /// </summary>
        public int CheckedExportType
        {
            get => checkedExportType;
            set
            {
                // The new type is passed in directly, so the status is correct even though the
                // field is only stored on the next line.
                UpdateFileSizeStatus(this.CanExportTextBook, value);
                SetProperty(ref checkedExportType, value);
            }
        }

        private string textBookName;
        /// <summary>
        /// 导出教材标题
        /// </summary>
        public string TextBookNameInfo { get => textBookName; set => SetProperty(ref textBookName, value); }

        private string chapterName;
        /// <summary>
        /// 导出章节标题
        /// </summary>
        public string ChapterNameInfo { get => chapterName; set => SetProperty(ref chapterName, value); }

        /// <summary>
        /// 违规项
        /// </summary>
        private ObservableCollection<CommonItem> forbiddenItems;
        /// <summary>
        /// The displayed list of flagged items. When data arrives it receives the source's
        /// ForbiddenItems and then the contents of AllForbiddenItems.
        /// </summary>
        public ObservableCollection<CommonItem> ForbiddenItems { get => forbiddenItems; set => SetProperty(ref forbiddenItems, value); }
        public List<CommonItem> AllForbiddenItems { get; set; }

        private double scrollHeight;
        /// <summary>
        /// Height of the flagged-items list area, set from the item count in OnDialogOpened and
        /// UpdateState.
        /// </summary>
        public double ScrollHeight { get => scrollHeight; set => SetProperty(ref scrollHeight, value); }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // The loading message and disabled OK stay in place until UpdateState runs, even when
            // a prefilled instance is passed below.
            this.IsLoading = true;
            this.CanOK = false;
            this.Status = "正在加载课程资源,请稍后...";

            // The null-conditional access lets the dialog open with no parameters at all; the
            // loading state set above then remains.
            var vmodel = parameters?.GetValue<ExportCourseViewModel>("ViewModel");
            if (vmodel != null)
            {
                vmodel.CopyTo(this);
                ForbiddenItems.AddRange(vmodel.ForbiddenItems);
                AllForbiddenItems.AddRange(vmodel.AllForbiddenItems);

                ForbiddenItems.AddRange(AllForbiddenItems);
                // Assigning through the property runs its setter, which rebuilds TextbookInfo from
                // the BookName just copied in.
                HasExportTextBook = vmodel.HasExportTextBook;

                Status = "预计文件大小 " + FileHelper.GetFileSizeStr(this.FileSize);
                // More than six items caps the height at 141; otherwise each item adds 25. For
                // example, 4 items give 100, 6 give 150, and 7 give 141.
                if (AllForbiddenItems.Count > 6)
                {
                    ScrollHeight = 141;
                }
                else
                {
                    ScrollHeight = AllForbiddenItems.Count * 25;
                }
            }

            // The callback runs after the merge above, so it sees the prefilled values.
            var action = parameters?.GetValue<Action<ExportCourseViewModel>>("ViewModelOpened");
            action?.Invoke(this);
        }

        public void UpdateState(ExportCourseViewModel courseVM)
        {
            // A null argument is treated as a failed load: loading stops, OK stays disabled, and
            // the status asks the user to retry.
            if (courseVM == null)
            {
                this.IsLoading = false;
                this.CanOK = false;
                this.Status = "没有获取到课程信息，请重试.";
                return;
            }


            // Same merge and height rule as OnDialogOpened, followed by leaving the loading state
            // and enabling OK.
            courseVM.CopyTo(this);
            this.ForbiddenItems.AddRange(courseVM.ForbiddenItems);
            this.AllForbiddenItems.AddRange(courseVM.AllForbiddenItems);
            this.ForbiddenItems.AddRange(AllForbiddenItems);
            this.HasExportTextBook = courseVM.HasExportTextBook;

            // This status reflects FileSize alone. The book or chapter size is added only when
            // CanExportTextBook or CheckedExportType is set afterwards.
            Status = "预计文件大小 " + FileHelper.GetFileSizeStr(this.FileSize);
            if (AllForbiddenItems.Count > 6)
            {
                ScrollHeight = 141;
            }
            else
            {
                ScrollHeight = AllForbiddenItems.Count * 25;
            }
            this.IsLoading = false;
            this.CanOK = true;

            this.TextbookTitle = "数字教材";
        }


        /// <summary>
        /// 命令名称
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteCommandName()
        {
            return true;
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        /// <returns></returns>
        public override IDialogParameters GetDialogParam()
        {
            // The base Close, No and Yes commands all attach this result, so the opener can read
            // the user's selections from whichever close result it receives.
            DialogParameters param = new DialogParameters();
            param.Add("ViewModel", this);
            return param;
        }

        /// <summary>
        /// 更新文件大小状态
        /// </summary>
        /// <param name="exportBook"></param>
        /// <param name="selType"></param>
        public void UpdateFileSizeStatus(bool exportBook, int selType)
        {
            // Adds BookSize when selType is 0 and ChapterSize for any other value, but only if
            // exportBook is true. For example, with FileSize 100, BookSize 50 and ChapterSize 20:
            // type 0 gives 150, type 1 gives 120, and 100 when the book is not exported.
            var wholeSize = this.FileSize;
            if (exportBook)
            {
                if (selType == 0)
                {
                    wholeSize += this.BookSize;
                }
                else
                {
                    wholeSize += this.ChapterSize;
                }
            }

            Status = "预计文件大小 " + FileHelper.GetFileSizeStr(wholeSize);
        }
    }
}
