/*
 * Holds the state behind a discussion toolbar. Two commands step a discussion view model's font
 * size by 6 and image width by 10 within 14 to 50, while private counters remember the last values
 * pushed. A third command toggles an answer flag and passes it to a script function in a CefSharp
 * browser page. Each command reads the controls it needs from the view passed as the command
 * parameter, and any exception inside a handler is caught and dropped.
 */
using CefSharp;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Course.Views;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class DiscussBarViewModel : BindableBase
    {
        /// <summary>
        /// Counters start at 32 px font and 42 px image width and change only through the two font
        /// commands, so they reflect what this instance last pushed, not what the discussion view
        /// model may currently hold.
        /// </summary>
        private int fontSize = 32;//默认大小
        private int imageWidth = 42;//默认图片宽度
        /// <summary>
        /// Item1 is the smallest and Item2 the largest font size the commands may reach.
        /// </summary>
        private Tuple<int, int> scopeFontSize = new Tuple<int, int>(14, 50);//字体大小范围，现设定为14px~50px

        #region 属性
        private bool showAnswer = false;//以及显示答案
        #endregion

        #region 构造函数
        public DiscussBarViewModel()
        {

        }
        #endregion

        #region 方法

        #region 缩小字体
        private DelegateCommand<object> _changeFontSizeChrinkCommand;

        public DelegateCommand<object> ChangeFontSizeChrinkCommand =>
            _changeFontSizeChrinkCommand ?? (_changeFontSizeChrinkCommand = new DelegateCommand<object>(ExecuteFontSizeChrinkCommand));

        void ExecuteFontSizeChrinkCommand(object parameter)
        {
            try
            {
                var para = parameter as DiscussBarView;
                CommonUI.Views.DiscussView view = para.DisussUserControl as CommonUI.Views.DiscussView;
                CommonUI.ViewModels.DiscussViewModel discuss = para.DiscussViewModel;
                // Nothing changes unless the bar's user control is a DiscussView, though the new
                // values are written to the view model the bar exposes.
                if (view != null)
                {
                    // From 32 the shrink steps are 26, 20 and 14, with widths 32, 22 and 12; a
                    // fourth shrink would give 8, below 14, so it is refused and nothing changes.
                    if (fontSize - 6 < scopeFontSize.Item1) return;
                    discuss.DiscussFontSize = fontSize - 6;
                    discuss.ImageWidth = imageWidth - 10;

                    // The counters move only after both values are assigned, so an exception
                    // during assignment leaves them as they were.
                    fontSize -= 6;
                    imageWidth -= 10;
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region 放大字体
        private DelegateCommand<object> _changeFontSizeBigCommand;

        public DelegateCommand<object> ChangeFontSizeBigCommand =>
            _changeFontSizeBigCommand ?? (_changeFontSizeBigCommand = new DelegateCommand<object>(ExecuteFontSizeBigCommand));

        void ExecuteFontSizeBigCommand(object parameter)
        {
            try
            {
                var para = parameter as DiscussBarView;
                CommonUI.Views.DiscussView view = para.DisussUserControl as CommonUI.Views.DiscussView;
                CommonUI.ViewModels.DiscussViewModel discuss = para.DiscussViewModel;
                if (view != null)
                {
                    // From 32 the steps are 38, 44 and 50, with widths 52, 62 and 72; the next
                    // step, 56, exceeds 50 and is refused.
                    if (fontSize + 6 > scopeFontSize.Item2) return;
                    discuss.DiscussFontSize = fontSize + 6;
                    discuss.ImageWidth = imageWidth + 10;
                    fontSize += 6;
                    imageWidth += 10;
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region 显示/隐藏答案
        private DelegateCommand<object> _showAnswerCommand;

        public DelegateCommand<object> ShowAnswerCommand =>
            _showAnswerCommand ?? (_showAnswerCommand = new DelegateCommand<object>(ExecuteShowAnswerCommand));

        void ExecuteShowAnswerCommand(object parameter)
        {
            try
            {
                // Reads the browser from an ExamBarView, not a DiscussBarView, so this command
                // needs that view as its parameter.
                var para = parameter as ExamBarView;
                var browser = para.BrowserView;
                var cefSharpView = browser as CefSharp.Views.CefSharpView;
                if (cefSharpView != null)
                {
                    // The flag flips only when a CefSharp view is found, so the first successful
                    // call sends true.
                    showAnswer = !showAnswer;
                    string flag = showAnswer ? "true" : "false";

                    //刷新参数
                    cefSharpView.Browser.ExecuteScriptAsync(string.Format("window.setFlag({0})", flag));

                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region 页面加载完成
        private DelegateCommand<object> _loadedCommand;

        public DelegateCommand<object> LoadedCommand =>
            _loadedCommand ?? (_loadedCommand = new DelegateCommand<object>(ExecuteLoadedCommand));
        #region 
        void ExecuteLoadedCommand(object parameter)
        {
        }
        #endregion
        #endregion

        #endregion
    }
}
