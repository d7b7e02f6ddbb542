/*
 * Holds the state behind an exam toolbar whose page runs in a CefSharp browser. Two commands step
 * the page font size by 6 within 14 to 60, and a third toggles answer display; each works by
 * running a script function in the page. The view model keeps its own font size and answer flag
 * and pushes each new value through window.setFontSize or window.setFlag, without reading either
 * value back from the page.
 */
using CefSharp;
using Prism.Commands;
using Prism.Mvvm;
using System;
using WELDEDEX.TeacherSpace.Course.Views;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class ExamBarViewModel : BindableBase
    {
        /// <summary>
        /// Starts at 34 and changes only through the two font commands, so it tracks what was last
        /// sent, not what the page shows.
        /// </summary>
        private int fontSize = 34;//默认大小
        /// <summary>
        /// Because 34 is not reachable from either bound in steps of 6, the limits actually reached
        /// are 16 and 58, not 14 and 60.
        /// </summary>
        private Tuple<int, int> scopeFontSize = new Tuple<int, int>(14, 60);//字体大小范围，现设定为14px~60px

        #region 属性
        private bool showAnswer = false;//以及显示答案
        #endregion

        #region 构造函数
        public ExamBarViewModel()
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
                var para = parameter as ExamBarView;
                var browser = para.BrowserView;
                var cefSharpView = browser as CefSharp.Views.CefSharpView;
                // Nothing happens unless the view's BrowserView is a CefSharpView.
                if (cefSharpView != null)
                {
                    // From 34 the shrink steps are 28, 22 and 16; the next one, 10, is below 14
                    // and is refused.
                    if (fontSize - 6 < scopeFontSize.Item1) return;
                    // ExecuteScriptAsync does not wait for the script to finish, so the counter
                    // moves as soon as the call is issued.
                    cefSharpView.Browser.ExecuteScriptAsync(string.Format("window.setFontSize({0})", (fontSize - 6)));
                    fontSize -= 6;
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
                var para = parameter as ExamBarView;
                var browser = para.BrowserView;
                var cefSharpView = browser as CefSharp.Views.CefSharpView;
                if (cefSharpView != null)
                {
                    // From 34 the steps are 40, 46, 52 and 58; the next one, 64, exceeds 60 and is
                    // refused.
                    if (fontSize + 6 > scopeFontSize.Item2) return;
                    cefSharpView.Browser.ExecuteScriptAsync(string.Format("window.setFontSize({0})", (fontSize + 6)));
                    fontSize += 6;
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
                var para = parameter as ExamBarView;
                var browser = para.BrowserView;
                var cefSharpView = browser as CefSharp.Views.CefSharpView;
                if (cefSharpView != null)
                {
                    // The flag changes only when a browser is found, so the first successful call
                    // sends 1.
                    showAnswer = !showAnswer;
                    // This bar sends 1 or 0, whereas the discussion bar's version sends true or
                    // false.
                    string flag = showAnswer ? "1" : "0";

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
