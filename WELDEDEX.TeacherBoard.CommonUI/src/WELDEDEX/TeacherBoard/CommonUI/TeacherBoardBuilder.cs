/*
 * Opens and manages the teacher whiteboard, which is a floating tool window owned by a maximized,
 * borderless, transparent board window. Both windows are resolved from the Prism container and
 * registered with the shared BoardManager singleton, which the view models later read. The tool
 * window's pen settings are copied into the board settings. Once shown, the pair can be hidden,
 * re-shown or closed through the other methods, and these do nothing until a board exists. Opening
 * the board also sends a usage event to the big-data service.
 */
using Prism.Ioc;
using System;
using System.Windows;
using TeacherBoard.ViewModels;
using TeacherBoard.Views;
using WELDEDEX.TeacherBoard.CommonUI.Controls;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherBoard.CommonUI
{
    public class TeacherBoardBuilder
    {
        /// <summary>
        /// Container used to resolve both windows and the big-data service.
        /// </summary>
        private IContainerExtension _container;

        /// <summary>
        /// Null until the first ShowTeacherBoarder(string) call and again after
        /// CloseTeacherBoarder.
        /// </summary>
        public BoardWindow BoardWnd { get; private set; }

        public ToolWindow ToolWnd { get; private set; }

        public TeacherBoardBuilder(IContainerExtension container)
        {
            _container = container;
        }

        /// <summary>
        /// Must run before CloseCodeWnd, which dereferences ToolWnd without a null check.
        /// </summary>
        public void ShowTeacherBoarder(string code)
        {
            // The code is stored in a static property rather than passed to a window, so any later
            // PhoneCodeWindow reads it.
            PhoneCodeWindow.PhoneCode = code;
            var wnd = _container.Resolve<ToolWindow>();

            ToolWnd = wnd;
            // Registered globally so other view models, such as the countdown restart command, can
            // reach the tool window through BoardManager.
            global::TeacherBoard.ViewModels.BoardManager.GetInstance().MainToolWnd = wnd;

            var vm = wnd.DataContext as ToolWindowViewModel;
            if (vm != null)
            {
                // The board starts with the tool window's current pen colour, width and eraser
                // width. PenHeight also takes PenWidth, so the pen tip starts with equal height
                // and width.
                global::TeacherBoard.ViewModels.BoardManager.GetInstance().BoardSet.Color = vm.PenSet.PenColor;
                global::TeacherBoard.ViewModels.BoardManager.GetInstance().BoardSet.PenWidth = vm.PenSet.PenWidth;
                global::TeacherBoard.ViewModels.BoardManager.GetInstance().BoardSet.PenHeight = vm.PenSet.PenWidth;
                global::TeacherBoard.ViewModels.BoardManager.GetInstance().BoardSet.EraserWidth = vm.PenSet.EraserWidth;
            }

            // The tool window is shown before the board, and it is only given an owner after the
            // board has been shown.
            wnd.Show();

            var boardWnd = _container.Resolve<BoardWindow>();

            BoardWnd = boardWnd;

            boardWnd.AllowsTransparency = true;
            boardWnd.WindowStyle = WindowStyle.None;
            boardWnd.WindowState = WindowState.Maximized;

            boardWnd.Show();
            // WPF refuses an Owner that has not yet been shown, so this must stay after
            // boardWnd.Show(). Once owned, the tool window stays above the board and closes along
            // with it.
            wnd.Owner = boardWnd;

            // Clearing first leaves this board window as the only entry in AllBoard.
            global::TeacherBoard.ViewModels.BoardManager.GetInstance().AllBoard.Clear();
            global::TeacherBoard.ViewModels.BoardManager.GetInstance().AllBoard.Add(boardWnd);
            // Editing mode None means nothing is drawn until a tool is picked.
            global::TeacherBoard.ViewModels.BoardManager.GetInstance().BoardSet.InkModel = System.Windows.Controls.InkCanvasEditingMode.None;
            global::TeacherBoard.ViewModels.BoardManager.GetInstance().UpdateBoard(null);

            // Resolving the service and sending the usage event run on a thread-pool thread, so
            // the UI thread is not held up.
            System.Threading.Tasks.Task.Run(() =>
            {

                string eventId = "teacher_click_newwhiteboard";
                var messageager = _container.Resolve<IBigDataService>();
                BigMessage message = DataManager.Instance.GetMessageInfo(eventId, "", "");
                messageager.SendMessageAsync(message);

            });
        }

        /// <summary>
        /// Closing the owner also closes the owned tool window. BoardWnd is nulled, so
        /// ShowTeacherBoarder(bool) becomes a no-op until a new board is opened.
        /// </summary>
        public void CloseTeacherBoarder()
        {
            if (BoardWnd != null)
            {
                BoardWnd.Close();
                BoardWnd = null;
            }

        }

        /// <summary>
        /// Shows or hides both windows together. Any exception from Show or Hide is swallowed.
        /// </summary>
        public void ShowTeacherBoarder(bool visible)
        {
            try
            {
                if (BoardWnd != null)
                {
                    if (visible)
                    {
                        BoardWnd.Show();
                        ToolWnd?.Show();
                    }
                    else
                    {
                        BoardWnd.Hide();
                        ToolWnd?.Hide();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Hands the close request on to the tool window's view model. Nothing happens if its
        /// DataContext is not a ToolWindowViewModel.
        /// </summary>
        public void CloseCodeWnd()
        {
            var vm = ToolWnd.DataContext as ToolWindowViewModel;
            if (vm != null)
            {
                vm.CloseCodeWnd();
            }
        }

    }
}
