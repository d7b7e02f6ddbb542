/*
 * Keeps one shared BoardManager instance that holds the open board windows, the tool window and
 * the current BoardSet. UpdateBoard and ClearBoard pass that state on to every board window in the
 * list.
 */
using System.Collections.Generic;
using TeacherBoard.Views;
using WELDEDEX.TeacherBoard.CommonUI.Models;

namespace TeacherBoard.ViewModels
{
    public class BoardManager
    {
        public static BoardManager BoardMgr = new BoardManager();
        public static BoardManager GetInstance()
        {
            return BoardMgr;
        }

        public List<BoardWindow> AllBoard { get; set; } = new List<BoardWindow>();
        public ToolWindow MainToolWnd { get; set; }

        public BoardSet BoardSet { get; set; } = new BoardSet();

        /// <summary>
        /// Passing null keeps the current BoardSet and applies it again, which refreshes every
        /// window without new settings.
        /// </summary>
        public void UpdateBoard(BoardSet data = null)
        {
            if (data != null)
            {
                BoardSet = data;
            }
            foreach (var item in AllBoard)
            {
                item.Update(BoardSet);
            }
        }

        public void ClearBoard()
        {
            foreach (var item in AllBoard)
            {
                item.Clear();
            }
        }
    }
}
